using System;
using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary
{
    /// <summary>
    /// Podcast thumbnail data.
    /// </summary>
    public struct PodcastThumbnail
    {
        /// <summary>
        /// <see cref="Image.URL"/> If present, it specifies the URL of an image that can be used to visually represent the feed, for example if it is rendered on screen. The image URL SHOULD be a JPEG or PNG image.
        /// </summary>
        public Uri ImageUrl;
        /// <summary>
        /// <see cref="Image.Alt"/> Alt-text for markup serialization (HTML)
        /// </summary>
        public string Alt;
        /// <summary>
        /// <see cref="Image.alink"/> URL or part of URL to use within anchor tag in markup serialization (HTML).
        /// </summary>
        public Uri ImageAnchor;

        /// <summary>
        /// Initializes a new instance of the <see cref="PodcastThumbnail"/> struct.
        /// </summary>
        /// <param name="url">The URL of the thumb image.</param>
        /// <param name="alt">The tool-tip.</param>
        /// <param name="imageAnchor">The anchor URL.</param>
        public PodcastThumbnail(Uri url, string alt, Uri imageAnchor)
        {
            // Every field must be set in a struct constructor; null Uris and alt text are stored
            // as given.
            ImageUrl = url;
            Alt = alt;
            ImageAnchor = imageAnchor;
        }
    }
}
