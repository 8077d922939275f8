/*
 * Turns WPF drag-and-drop data into media for the application: dropped files become lazily scanned
 * FileMedia items, and a playlist drag is matched by name to a playlist in the shared media
 * library. ContainsSupportedMedia and UpdateCursor serve drag-over feedback by testing whether any
 * dropped item has an accepted media type and choosing a drop effect, while GetClipboardContent
 * builds the result on drop. Except ContainsValidUri, each public entry takes a plain EventArgs
 * and does nothing, or returns null or false, unless it is a DragEventArgs. In every path, a file
 * drop takes priority over the playlist format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using System.Collections;
using System.Windows.Interop;
using System.Windows.Controls;
using LanviRo.Model.Interfaces;
using LanviRo.Model.Implementation;
using Solbenex.Repository;
using Solbenex.Components.Common;

namespace LanviRo.Light.Command
{
    public static class ClipboardUtil
    {
        /// <summary>
        /// Name of the data format that is checked after FileDrop; DroppedPlaylist reads its data
        /// as a MemoryStream.
        /// </summary>
        const string ITUNESPPLAYLIST_DATAFORMAT = "iTunesObjectListName";
        /// <summary>
        /// Returns null when the args are not a drag or carry neither format. A file drop takes
        /// priority over a playlist drag. The dropped paths are read at once, but MediaItems is
        /// lazy, so files are scanned and filtered only when it is enumerated.
        /// </summary>
        public static ClipboardContent GetClipboardContent(System.EventArgs e, ICollection<MediaType> mediaTypes)
        {
            ClipboardContent content = null;
            var args = e as DragEventArgs;
            if (args != null)
            {
                if (args.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    content = new ClipboardContent() { MediaItems = ClipboardMediaItems(DroppedFiles(args.Data), mediaTypes) };
                }
                else if (args.Data.GetDataPresent(ITUNESPPLAYLIST_DATAFORMAT))
                {
                    content = new ClipboardContent() { Playlist = DroppedPlaylist(args.Data) };
                }
            }

            return content;
        }

        /// <summary>
        /// Lazily turns each path into media. Paths whose type is None are skipped, and a null
        /// mediaTypes accepts every audio, video or image item; for example, with mediaTypes
        /// {Audio}, a dropped folder of songs and pictures yields only the songs.
        /// </summary>
        static IEnumerable<IMedia> ClipboardMediaItems(IEnumerable<string> filesPath, ICollection<MediaType> mediaTypes)
        {
            foreach (var file in filesPath)
            {
                var mediaItem = CreateFileMedia(file);
                if (mediaItem is object)
                {
                    if (mediaTypes is null || mediaTypes.Contains(mediaItem.Type))
                    {
                        yield return mediaItem;
                    }
                }
            }
        }
        /// <summary>
        /// Only Audio, Video and Image paths become FileMedia, and None gives null so the caller
        /// skips the path. Any other MediaType value throws ArgumentOutOfRangeException, which
        /// surfaces while MediaItems is enumerated rather than inside GetClipboardContent.
        /// </summary>
        static IMedia CreateFileMedia(string path)
        {
            var fileMediaType = MetadataUtil.MediaTypeFromFile(path);
            switch (fileMediaType)
            {
                case MediaType.Audio:
                case MediaType.Video:
                case MediaType.Image:
                    return new FileMedia(path);
                case MediaType.None:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException("path");
            }
        }

        /// <summary>
        /// Drag-over check that uses the same format priority as GetClipboardContent and returns
        /// true as soon as any one item matches.
        /// </summary>
        public static bool ContainsSupportedMedia(System.EventArgs e, ICollection<MediaType> mediaTypes)
        {
            var args = e as DragEventArgs;
            if (args is null)
            {
                return false;
            }

            var result = false;
            if (args.Data.GetDataPresent(DataFormats.FileDrop))
            {
                result = ContainsSupportedMedia(DroppedFiles(args.Data), mediaTypes);
            }
            else if (args.Data.GetDataPresent(ITUNESPPLAYLIST_DATAFORMAT))
            {
                result = ContainsSupportedMedia(DroppedPlaylist(args.Data), mediaTypes);
            }

            return result;
        }

        /// <summary>
        /// Reads the plain-text drag data and parses it as an absolute URI. Data with no string
        /// format gives null, and so does a relative or malformed string, because TryCreate then
        /// leaves its out value null.
        /// </summary>
        public static Uri ContainsValidUri(System.Windows.DragEventArgs e)
        {
            if(e is null)
            { 
                throw new ArgumentNullException("e");
            }
            var uri = e.Data.GetData( DataFormats.StringFormat );
            if( uri != null)
            {
                Uri result;
                Uri.TryCreate((string)uri, UriKind.Absolute, out result);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Classifies each path through MetadataUtil directly, without building FileMedia, and
        /// returns at the first match, so a dropped folder is expanded only as far as needed.
        /// </summary>
        static bool ContainsSupportedMedia(IEnumerable<string> filePaths, ICollection<MediaType> mediaType)
        {
            if (filePaths is null)
            {
                return false;
            }

            foreach (var item in filePaths)
            {
                if (mediaType.Contains(MetadataUtil.MediaTypeFromFile(item)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same test as for files, but over an already resolved playlist's Media items, using each
        /// item's own Type.
        /// </summary>
        static bool ContainsSupportedMedia(IPlaylist playlist, ICollection<MediaType> mediaType)
        {
            if (playlist is null)
            {
                return false;
            }

            foreach (var item in playlist.Media)
            {
                if (mediaType.Contains(item.Type))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The dropped paths are read from the data object at once, while the drop is still under
        /// way. Folders are expanded recursively into every file under them, only when the result
        /// is enumerated. Other paths are passed through as they are, even if the file does not
        /// exist.
        /// </summary>
        static IEnumerable<string> DroppedFiles(IDataObject dataObject)
        {
            return DroppedFiles((string[])dataObject.GetData(DataFormats.FileDrop));
        }

        /// <summary>
        /// The folder search uses *.* across all subdirectories, so a dropped folder yields every
        /// nested file, and yield defers that disk access until enumeration.
        /// </summary>
        static IEnumerable<string> DroppedFiles(string[] fileDrops)
        {
            foreach (var path in fileDrops)
            {
                if (Directory.Exists(path))
                {
                    var fileList = FileSearcher.GetFiles(new DirectoryInfo(path), "*.*", SearchOption.AllDirectories);
                    foreach (var fi in fileList)
                    {
                        yield return fi;
                    }
                }
                else
                {
                    yield return path;
                }
            }

        }

        /// <summary>
        /// Resolves a playlist drag to a library playlist by name. Returns null when the stream
        /// holds no bytes past the header, when reading fails (the failure is logged), or when the
        /// name matches zero or more than one playlist.
        /// </summary>
        static IPlaylist DroppedPlaylist(IDataObject data)
        {
            using (var memStream = (System.IO.MemoryStream)data.GetData(ITUNESPPLAYLIST_DATAFORMAT))
            {
                //Space(16)playlistName
                const int OFFSET = 16;
                // A stream of exactly 16 bytes has the header but no name, so it is rejected
                // before seeking.
                if (memStream.Length <= OFFSET)
                {
                    return null;
                }

                memStream.Seek(OFFSET, SeekOrigin.Begin);
                // The remaining bytes are decoded as UTF-16 little-endian, and the whole rest of
                // the stream is taken as the name.
                using (var streamReader = new StreamReader(memStream, Encoding.Unicode))
                {
                    string playlistName;
                    try
                    {
                        playlistName = streamReader.ReadToEnd();
                        ErrorLog.Default.WriteMessage("Drag-n-drop of iTunes playlist: " + playlistName);
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Default.WriteError(ex, "Drag-n-drop from iTunes failed");
                        return null;
                    }

                    // The match is exact and case-sensitive under the current culture, so two
                    // playlists that share a name make the lookup ambiguous and it yields null.
                    var playlists = DtModel.Instance.MediaLibrary.GetFilteredPlaylists(new Predicate<IPlaylist>[] { playlist => playlist.Name.Equals(playlistName, StringComparison.CurrentCulture) }, null);
                    if (playlists.Count == 1)
                    {
                        return playlists[0];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// When allowed, picks the first effect the source permits, in the order Copy, Link, Move;
        /// if none of these is permitted, Effects is left unchanged and the event is not marked
        /// handled. When not allowed, the effect becomes None and the event is marked handled, so
        /// no drop is offered.
        /// </summary>
        public static void UpdateCursor(System.EventArgs e, bool allowed)
        {
            var args = e as DragEventArgs;
            if (args is null)
            {
                return;
            }

            if (allowed)
            {
                if ((args.AllowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy)
                {
                    args.Effects = DragDropEffects.Copy;
                    return;
                }
                if ((args.AllowedEffects & DragDropEffects.Link) == DragDropEffects.Link)
                {
                    args.Effects = DragDropEffects.Link;
                    return;
                }
                if ((args.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move)
                {
                    args.Effects = DragDropEffects.Move;
                    return;
                }
            }
            else
            {
                args.Effects = DragDropEffects.None;
                args.Handled = true;
            }
        }

        /// <summary>
        /// Marks a drag event handled so it stops routing; arguments that are not drag events are
        /// ignored.
        /// </summary>
        public static void HandleDragEvent(System.EventArgs e)
        {
            var args = e as DragEventArgs;
            if (args != null)
            {
                args.Handled = true;
            }
        }
    }

    /// <summary>
    /// Drop result carrying either MediaItems or Playlist, because GetClipboardContent sets only
    /// one of them.
    /// </summary>
    public class ClipboardContent
    {
        public IEnumerable<IMedia> MediaItems { get; set; }
        public IPlaylist Playlist { get; set; }
    }
}
