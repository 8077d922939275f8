/*
 * Holds one copied set of media, with an optional device or playlist, under a fresh text key.
 * Drag-and-drop queries compare the drag's text with that key. When it matches, the stored items
 * are answered; otherwise the query falls back to dropped file paths or to a web link in the drag
 * data. Copy replaces all shared state under syncObject and returns the key that the caller puts
 * into the drag data. Every query starts with IsOwnData, which sets lastDragIsOwn, and Device and
 * Playlist read that flag. So those two properties reflect the drag most recently examined, not
 * simply the last copy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// Keeps the media of the last drag started in the program under a text key that is unique to
    /// that copy. The key travels as the drag's text data, so a drop finds the media again when
    /// the data holds the current key. Files dragged in from Explorer become file media.
    /// </summary>
    public class DTClipboard : IDTClipboard
    {
        /// <summary>
        /// Each copy's key is this prefix plus a 32-digit hex GUID, so outside plain text matches
        /// only if it equals the whole key.
        /// </summary>
        private const string KeyPrefix = "LanviRo.MediaItems:";
        private const string UrlFormat = "UniformResourceLocatorW";
        private const string AnsiUrlFormat = "UniformResourceLocator";

        /// <summary>
        /// Guards key, mediaItems, device, playlist and lastDragIsOwn, so a copy and a drag query
        /// never see a half-updated set.
        /// </summary>
        private readonly object syncObject = new object();
        private string key;
        private IList<IMedia> mediaItems = new List<IMedia>();
        private IDevice device;
        private IPlaylist playlist;
        /// <summary>
        /// Whether the drag data last examined held the current key. Device and Playlist describe
        /// only such a drag, not files or links dragged in from outside.
        /// </summary>
        private bool lastDragIsOwn;

        #region IDTClipboard Members

        /// <summary>
        /// Null unless the last IsOwnData check matched, so read it after a query such as
        /// ContainMediaItems on the same drag.
        /// </summary>
        public IDevice Device
        {
            get
            {
                lock (syncObject)
                    return lastDragIsOwn ? device : null;
            }
        }

        public IPlaylist Playlist
        {
            get
            {
                lock (syncObject)
                    return lastDragIsOwn ? playlist : null;
            }
        }

        public string CopyMediaItems(IEnumerable<IMedia> media)
        {
            return CopyMediaItems(media, null);
        }

        public string CopyMediaItems(IEnumerable<IMedia> media, IDevice mediaDevice)
        {
            return Copy(media, mediaDevice, null);
        }

        /// <summary>
        /// A playlist copy stores the playlist's media together with the playlist itself, and no
        /// device.
        /// </summary>
        public string CopyMediaItems(IPlaylist playlistToCopy)
        {
            if (playlistToCopy == null)
                throw new ArgumentNullException("playlistToCopy");
            return Copy(playlistToCopy.Media, null, playlistToCopy);
        }

        /// <summary>
        /// Any FileDrop path counts here, before anyone checks that the path still exists on disk.
        /// </summary>
        public bool ContainMediaItems(DragEventArgs e)
        {
            return IsOwnData(e) || DroppedFiles(e).Length > 0;
        }

        /// <summary>
        /// Builds the full filtered list and then stops at its first item, so a folder drop still
        /// walks every file below it.
        /// </summary>
        public bool ContainMediaItemsOfType(DragEventArgs e, IList<MediaType> mediaTypes)
        {
            foreach (IMedia media in ClipboardMediaItemsOfType(e, mediaTypes))
                return true;
            return false;
        }

        public IEnumerable<IMedia> ClipboardMediaItems(DragEventArgs e)
        {
            if (IsOwnData(e))
            {
                // Returns a copy, so the caller can enumerate it while a later Copy replaces the
                // list.
                lock (syncObject)
                    return new List<IMedia>(mediaItems);
            }
            return FileMediaItems(DroppedFiles(e));
        }

        public IEnumerable<IMedia> ClipboardMediaItemsOfType(DragEventArgs e, MediaType mediaType)
        {
            return ClipboardMediaItemsOfType(e, new[] {mediaType});
        }

        public IEnumerable<IMedia> ClipboardMediaItemsOfType(DragEventArgs e, IList<MediaType> mediaTypes)
        {
            var ofType = new List<IMedia>();
            foreach (IMedia media in ClipboardMediaItems(e))
            {
                if (mediaTypes.Contains(media.Type))
                    ofType.Add(media);
            }
            return ofType;
        }

        public Uri ContainsValidUri(DragEventArgs e)
        {
            // An own drag never counts as a link, so the key text is never parsed as a URI.
            if (IsOwnData(e))
                return null;

            string text = UrlText(e.Data);
            if (string.IsNullOrEmpty(text))
                return null;

            // Only the first line counts; browsers may add the page title on a second line.
            string firstLine = text.Split(new[] {'\r', '\n', '\0'}, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
            Uri uri;
            // Only absolute http or https addresses pass; a host name typed without a scheme is
            // not absolute and gives null.
            if (Uri.TryCreate(firstLine, UriKind.Absolute, out uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return uri;
            return null;
        }

        public Uri ContainsMediaUri(DragEventArgs e)
        {
            Uri uri = ContainsValidUri(e);
            // A valid web link is returned only when CreateDownloadItemCommand.CanImport accepts
            // it.
            return uri != null && CreateDownloadItemCommand.CanImport(uri) ? uri : null;
        }

        #endregion

        private string Copy(IEnumerable<IMedia> media, IDevice mediaDevice, IPlaylist playlistToCopy)
        {
            if (media == null)
                throw new ArgumentNullException("media");

            lock (syncObject)
            {
                // The sequence is enumerated now, so later changes to the caller's source don't
                // reach the stored items.
                mediaItems = new List<IMedia>(media);
                device = mediaDevice;
                playlist = playlistToCopy;
                // A new key on every call means the text of an earlier drag no longer matches, and
                // that drag is then treated as outside data.
                key = KeyPrefix + Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
                return key;
            }
        }

        private bool IsOwnData(DragEventArgs e)
        {
            string text = null;
            // UnicodeText is preferred and Text is the fallback; data that isn't a string leaves
            // text null.
            if (e.Data != null && e.Data.GetDataPresent(DataFormats.UnicodeText))
                text = e.Data.GetData(DataFormats.UnicodeText) as string;
            else if (e.Data != null && e.Data.GetDataPresent(DataFormats.Text))
                text = e.Data.GetData(DataFormats.Text) as string;

            lock (syncObject)
            {
                // Before any copy the key is null, so nothing matches, not even null text.
                lastDragIsOwn = key != null && key == text;
                return lastDragIsOwn;
            }
        }

        private static string[] DroppedFiles(DragEventArgs e)
        {
            // A missing format, or data that isn't a string array, gives an empty array, so
            // callers can test Length without a null check.
            if (e.Data == null || !e.Data.GetDataPresent(DataFormats.FileDrop))
                return new string[0];
            return e.Data.GetData(DataFormats.FileDrop) as string[] ?? new string[0];
        }

        /// <summary>
        /// A dropped folder stands for every file below it.
        /// </summary>
        private static IEnumerable<IMedia> FileMediaItems(IEnumerable<string> paths)
        {
            var media = new List<IMedia>();
            foreach (string path in paths)
            {
                // Folders are tested first; a path that is neither folder nor file is skipped
                // without error.
                if (Directory.Exists(path))
                {
                    // The pattern takes every file in all subfolders with no type filter, so every
                    // file becomes a FileMedia.
                    foreach (string file in FileSearcher.GetFiles(new DirectoryInfo(path), "*.*", SearchOption.AllDirectories))
                        media.Add(new FileMedia(file));
                }
                else if (File.Exists(path))
                {
                    media.Add(new FileMedia(path));
                }
            }
            return media;
        }

        /// <summary>
        /// Links come as the browser's URL format (a stream of text) or as plain text.
        /// </summary>
        private static string UrlText(IDataObject data)
        {
            if (data == null)
                return null;
            // The Unicode URL format wins, then the ANSI one read in the system's default code
            // page, then plain text.
            if (data.GetDataPresent(UrlFormat))
                return ReadText(data.GetData(UrlFormat), Encoding.Unicode);
            if (data.GetDataPresent(AnsiUrlFormat))
                return ReadText(data.GetData(AnsiUrlFormat), Encoding.Default);
            if (data.GetDataPresent(DataFormats.UnicodeText))
                return data.GetData(DataFormats.UnicodeText) as string;
            if (data.GetDataPresent(DataFormats.Text))
                return data.GetData(DataFormats.Text) as string;
            return null;
        }

        private static string ReadText(object value, Encoding encoding)
        {
            // A format may arrive as a Stream or as a string; disposing the reader closes the
            // stream.
            var stream = value as Stream;
            if (stream == null)
                return value as string;
            using (var reader = new StreamReader(stream, encoding))
                return reader.ReadToEnd();
        }
    }
}
