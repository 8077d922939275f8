/*
 * Builds the YouTube plugin the same way as the Flickr one. It accepts video only and declares
 * five metadata fields, one of which is a category restricted to a fixed list. It takes the
 * account links from the settings and the authenticator from the Ninject container under the
 * context variable Authenticator with value YouTube. It shares the attributes with a
 * YouTubePublisher whose addresses come from the settings at each use.
 */
using System;
using LanviRo.Model.Interfaces;
using LanviRo.Plugins.Common;
using LanviRo.Publishing.Plugins;
using LanviRo.Publishing.Plugins.Properties;
using Ninject.Core;
using Ninject.Core.Parameters;
using Solbenex.Components.Common;

namespace LanviRo.Publishing.YouTubePlugin
{
    /// <summary>
    /// Publishes videos to YouTube: a title, description and tags are required, a category is
    /// picked from YouTube's list, and a video may be kept private.
    /// </summary>
    public class YouTubeUploadPlugin : IPublishingPlugin
    {
        /// <summary>
        /// Copied in this order into the Category field's list options; the field's default,
        /// People, is one of them.
        /// </summary>
        private static readonly string[] Categories =
        {
            "Autos", "Comedy", "Education", "Entertainment", "Film", "Games", "Howto", "Music",
            "News", "Nonprofit", "People", "Animals", "Tech", "Sports", "Travel"
        };

        private readonly PluginAttributes attributes;
        private readonly IAuthenticator authenticator;
        private readonly IPublisher publisher;

        [Inject]
        public YouTubeUploadPlugin(IContainer container)
        {
            attributes = new PluginAttributes("YouTube", Resources.YouTubeIcon);
            attributes.SupportedMediaTypes.Add(MediaType.Video);
            // Ids 1 to 5 are the MetadataValues keys Upload reads, and the names become the form
            // field names; Tags has a lower bound of 2 where the other text fields use 1.
            attributes.SupportedMetadata.Add(new PublishableMetadata(1, "Title", MetadataType.Text, MetadataPrevalence.Many, true, 1, 100, string.Empty) { DefaultAsMediaName = true });
            attributes.SupportedMetadata.Add(new PublishableMetadata(2, "Description", MetadataType.Text, MetadataPrevalence.Many, true, 1, 5000, string.Empty));
            attributes.SupportedMetadata.Add(new PublishableMetadata(3, "Tags", MetadataType.Text, MetadataPrevalence.Many, true, 2, 120, string.Empty));
            // Unlike the other fields, this one uses MetadataPrevalence.One and list options;
            // whatever value the item carries is posted as text under the name Category.
            PublishableMetadata category = new PublishableMetadata(4, "Category", MetadataType.Text, MetadataPrevalence.One, true, 1, 100, "People");
            foreach (string name in Categories)
                category.ListOptions.Add(name);
            attributes.SupportedMetadata.Add(category);
            // Defaults to false, where Flickr's Public field defaults to true.
            attributes.SupportedMetadata.Add(new PublishableMetadata(5, "Private", MetadataType.Boolean, MetadataPrevalence.Many, false, 0, 0, false));
            attributes.CreateAccountUri = Settings.Default.YouTubeCreateAccountUri;
            attributes.ForgotPasswordUri = Settings.Default.YouTubeForgotPasswordUri;
            attributes.AuthenticationInstructions = Resources.YouTubeAuthenticationInstructions;

            // The context variable picks which IAuthenticator binding the container returns; the
            // same container and variable name with Flickr give that plugin's authenticator.
            authenticator = container.Get<IAuthenticator>(With.Parameters.ContextVariable("Authenticator", "YouTube"));
            publisher = new YouTubePublisher(attributes);
        }

        public IAttributes Attributes
        {
            get { return attributes; }
        }

        public IAuthenticator Authenticator
        {
            get { return authenticator; }
        }

        public IPublisher Publisher
        {
            get { return publisher; }
        }

        private class YouTubePublisher : HttpUploadPublisher
        {
            public YouTubePublisher(IAttributes attributes) : base(attributes)
            {
            }

            public override Uri ViewPage
            {
                get { return new Uri(Settings.Default.YouTubeViewPageUri); }
            }

            /// <summary>
            /// Read at each upload, like ViewPage, so an address changed in the settings takes
            /// effect on the next item without rebuilding the plugin.
            /// </summary>
            protected override Uri UploadUri
            {
                get { return new Uri(Settings.Default.YouTubeUploadUri); }
            }
        }
    }
}
