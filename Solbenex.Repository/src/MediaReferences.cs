/*
 * Represents playlists stored on a device. File playlists (ASX, M3U, PLA) are parsed and written
 * through DeviceFilePlaylist, and native device playlists are wrapped by DevicePlaylistAdapter.
 * File playlists keep their entries in mItems: Open clears the list and refills it through the
 * subclass's SerializeIn, and Save serializes it through SerializeOut into a memory stream that is
 * copied into the playlist's folder. Entries resolve to device files wrapped as DeviceMedia. On
 * write, ProxyMedia is unwrapped to its RealMedia, and media that does not lead to a DeviceMedia
 * is skipped. Assigning Media saves at once, and renaming also renames the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using D = Solbenex.Components.Device;
using DD = Solbenex.Components.DeviceUtilities;
using Mc = Solbenex.Components.Common;
using MediaType = Solbenex.Components.Common.MediaType;

namespace Solbenex.Repository
{
    /// <summary>
    /// Base for file-backed device playlists. The root folder anchors absolute entry paths. The
    /// parent folder is looked up from the file path's directory in the constructor and may stay
    /// null until Save creates it.
    /// </summary>
    internal abstract class DeviceFilePlaylist : IPlaylist, IIdHolder
    {
        protected IMediaRepository mMediaRepository;
        protected D.IFolder mRootFolder;
        protected D.IFolder mParentFolder;
        protected string mFilePath;
        protected string mName;
        /// <summary>
        /// When true, M3U output writes every entry relative to the playlist's folder.
        /// </summary>
        protected bool mRelativeEntries;

        protected IList<IMedia> mItems = new List<IMedia>();

        protected DeviceFilePlaylist(D.IFolder rootFolder, string name, string filePath, IMediaRepository mediaRepository, bool relativeEntries)
        {
            mMediaRepository = mediaRepository;
            mRootFolder = rootFolder;
            mFilePath = filePath;
            mName = name;
            mRelativeEntries = relativeEntries;

            mParentFolder = DD.DevicePath.GetFolder(mRootFolder, Path.GetDirectoryName(mFilePath));
        }

        protected abstract void SerializeIn(Stream stream);

        protected abstract void SerializeOut(Stream stream);

        public string Id
        {
            get
            {
                // A null or empty path is returned unchanged rather than passed to the regex.
                if (string.IsNullOrEmpty(mFilePath))
                {
                    return mFilePath;
                }

                // Leading slashes are removed before lowercasing, so /Music/Mix.m3u and
                // Music/Mix.m3u give the same id.
                string fId = Regex.Replace(mFilePath, "^/+", string.Empty, RegexOptions.CultureInvariant);
                return ProxyDatabase.ToLowerASCII(fId);
            }
        }

        public string Name
        {
            get { return mName; }
            set
            {
                mName = value;

                // The device file is looked up under the old path. If no file exists yet, only the
                // in-memory name changes.
                D.IFile file = DeviceFile;
                if (file != null)
                {
                    // Keeps the original extension, so a rename cannot change the playlist format.
                    // mFilePath then follows the new full path, so later Save and Open calls
                    // target the renamed file.
                    file.Name = Utilities.SanitizePlaylistName(value) + Path.GetExtension(mFilePath);
                    mFilePath = file.FullPath;
                }
            }
        }

        public DateTime CreatedDate { get; private set; }

        public DateTime ModifiedDate { get; private set; }

        public Mc.MediaCollectionType CollectionType { get; set; }

        public string Signature
        {
            get { return Name; }
        }

        public IList<IMedia> Media
        {
            get { return mItems; }

            set
            {
                mItems = value;
                // Setting the list writes it to the device immediately.
                Save();
            }
        }

        public virtual void Delete()
        {
            D.IFile file = DD.DevicePath.GetFile(mRootFolder, mFilePath);
            if (file != null)
            {
                file.Delete();
            }
        }

        public void Save()
        {
            // A list with no audio items is not written, which leaves any existing file as it was.
            if (AudioCount > 0)
            {
                // create the parent folder if it doesn't exist
                if (mParentFolder == null)
                {
                    // Backslashes in the directory part are turned into forward slashes for the
                    // device path.
                    mParentFolder = DD.DevicePath.CreateFolder(mRootFolder, Path.GetDirectoryName(mFilePath).Replace('\\', '/'));
                }

                MemoryStream stream = new MemoryStream();
                SerializeOut(stream);
                // Rewinds the stream so the copy starts from the first serialized byte.
                stream.Position = 0;
                DD.StreamUtility.CopyStream(stream, stream.Length, null, mParentFolder, Path.GetFileName(mFilePath), null);
            }
        }

        internal void Open()
        {
            // Starts from a fresh list so repeated Open calls do not append to earlier entries. A
            // missing file leaves the playlist empty.
            mItems = new List<IMedia>();

            D.IFile file = DeviceFile;
            if (file != null)
            {
                using (Stream stream = file.OpenRead())
                {
                    SerializeIn(stream);
                }
            }
        }

        /// <summary>
        /// Looked up anew on each access, so it always follows the current mFilePath.
        /// </summary>
        private D.IFile DeviceFile
        {
            get
            {
                return DD.DevicePath.GetFile(mRootFolder, mFilePath);
            }
        }

        private int AudioCount
        {
            get
            {
                int audioCount = 0;
                // Counts only Audio items; this count is what gates Save.
                foreach (IMedia media in mItems)
                {
                    if (media.Type == MediaType.Audio)
                    {
                        audioCount++;
                    }
                }
                return audioCount;
            }
        }

        public Mc.Thumbnail GetThumbnail(Mc.ThumbnailUpdated<IPlaylist> thumbnailUpdated)
        {
            throw new NotSupportedException();
        }

        public void SetThumbnail(Mc.Thumbnail t)
        {
            throw new NotSupportedException();
        }

        public int UnplayedMediaCount
        {
            get { throw new NotSupportedException(); }
        }

        public override string ToString()
        {
            return Id;
        }
    }

    /// <summary>
    /// ASX file playlist whose entries are root paths marked with a leading .. prefix.
    /// </summary>
    internal class AsxDeviceFilePlaylist : DeviceFilePlaylist
    {
        private readonly bool forceUpperCase;

        public AsxDeviceFilePlaylist(D.IFolder rootFolder, string name, string filePath, IMediaRepository mediaRepository, bool forceUpperCase)
            : base(rootFolder, name, filePath, mediaRepository, false)
        {
            this.forceUpperCase = forceUpperCase;
        }

        protected override void SerializeIn(Stream stream)
        {
            Asx asx = new Asx { Uppercase = forceUpperCase };
            asx.Read(stream);

            // reset playlist name from title if it's defined
            mName = string.IsNullOrEmpty(asx.Title) ? Path.GetFileNameWithoutExtension(mFilePath) : asx.Title;

            // read references
            foreach (Asx.Item item in asx.Items)
            {
                // Backslashes are normalized first, so an entry written as ..\Music\a.mp3 becomes
                // ../Music/a.mp3, and then /Music/a.mp3 after the two-character strip.
                string itemFilePath = item.FilePath.Replace('\\', '/');
                if (itemFilePath.StartsWith(".."))
                {
                    // strip off the SOLBENEX forward-relative path
                    itemFilePath = itemFilePath.Substring(2);
                }

                // Entries that no longer resolve to a device file are dropped from the list.
                D.IFile file = DD.DevicePath.GetFile(mRootFolder, itemFilePath);
                if (file != null)
                {
                    DeviceMedia media = new DeviceMedia(file, mMediaRepository);
                    mItems.Add(media);
                }
            }
        }

        protected override void SerializeOut(Stream stream)
        {
            // The title carries the playlist name, which SerializeIn reads back when it is
            // present.
            Asx asx = new Asx { Title = Name, Uppercase = forceUpperCase };

            // write references
            foreach (IMedia media in mItems)
            {
                if (media != null && media.Type == MediaType.Audio)
                {
                    DeviceMedia deviceMedia = media as DeviceMedia;
                    // ProxyMedia is unwrapped to reach its device file. Media that yields no
                    // DeviceMedia this way is skipped.
                    if (deviceMedia == null && media is ProxyMedia)
                    {
                        deviceMedia = (media as ProxyMedia).RealMedia as DeviceMedia;
                    }
                    if (deviceMedia != null)
                    {
                        D.IFile file = deviceMedia.DeviceFile;

                        // set SOLBENEX forward-relative path
                        string itemFilePath = ".." + file.FullPath.Replace('/', '\\');
                        asx.Items.Add(new Asx.Item(itemFilePath, ""));
                    }
                }
            }

            asx.Write(stream);
        }
    }

    /// <summary>
    /// Wraps a playlist the device keeps natively. Name changes and deletion go straight to the
    /// device playlist, and Save replaces its file list.
    /// </summary>
    internal class DevicePlaylistAdapter : IPlaylist, IIdHolder
    {
        private readonly D.IPlaylist mDevicePlaylist;
        private readonly IMediaRepository mMediaRepository;

        private IList<IMedia> mItems = new List<IMedia>();

        public DevicePlaylistAdapter(D.IPlaylist devicePlaylist, IMediaRepository mediaRepository)
        {
            mDevicePlaylist = devicePlaylist;
            mMediaRepository = mediaRepository;

            // The item list is built once here from the device playlist's files.
            foreach (D.IFile file in devicePlaylist.Files)
            {
                mItems.Add(new DeviceMedia(file, mMediaRepository));
            }
        }

        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(mDevicePlaylist.FullPath))
                {
                    return mDevicePlaylist.FullPath;
                }

                // Uses the same id rule as the file playlists: leading slashes are stripped, then
                // the path is lowercased.
                string fId = Regex.Replace(mDevicePlaylist.FullPath, "^/+", string.Empty, RegexOptions.CultureInvariant);
                return ProxyDatabase.ToLowerASCII(fId);
            }
        }

        public string Name
        {
            get { return mDevicePlaylist.Name; }
            set { mDevicePlaylist.Name = value; }
        }

        public DateTime CreatedDate { get; private set; }

        public DateTime ModifiedDate { get; private set; }

        public string Signature
        {
            get { return Name; }
        }

        public Mc.MediaCollectionType CollectionType { get; set; }

        public IList<IMedia> Media
        {
            get { return mItems; }

            set
            {
                mItems = value;
                Save();
            }
        }

        public virtual void Delete()
        {
            mDevicePlaylist.Delete();
        }

        public void Save()
        {
            // Unlike the file playlists, items are not filtered by media type here. Each item has
            // to resolve to a DeviceMedia, either directly or through ProxyMedia.
            List<D.IFile> files = new List<D.IFile>();
            foreach (IMedia media in mItems)
            {
                DeviceMedia deviceMedia = media as DeviceMedia;
                if (deviceMedia == null && media is ProxyMedia)
                {
                    deviceMedia = (media as ProxyMedia).RealMedia as DeviceMedia;
                }

                files.Add(deviceMedia.DeviceFile);
            }

            // The whole file list is assigned in one step.
            mDevicePlaylist.Files = files;
        }

        public Mc.Thumbnail GetThumbnail(Mc.ThumbnailUpdated<IPlaylist> thumbnailUpdated)
        {
            throw new NotSupportedException();
        }

        public void SetThumbnail(Mc.Thumbnail t)
        {
            throw new NotSupportedException();
        }

        public int UnplayedMediaCount
        {
            get { throw new NotSupportedException(); }

        }
    }

    /// <summary>
    /// M3U file playlist with a configurable path separator and with relative or absolute entries.
    /// </summary>
    internal class M3uDeviceFilePlaylist : DeviceFilePlaylist
    {
        /// <summary>
        /// An empty value means backslash, "/" leaves paths as they are, and any other string
        /// replaces each forward slash.
        /// </summary>
        private readonly string pathSeparator;

        public M3uDeviceFilePlaylist(D.IFolder rootFolder, string name, string filePath, IMediaRepository mediaRepository, string pathSeparator, bool relativeEntries)
            : base(rootFolder, name, filePath, mediaRepository, relativeEntries)
        {
            this.pathSeparator = pathSeparator;
        }

        protected override void SerializeIn(Stream stream)
        {
            List<Mc.M3u.Item> items = Mc.M3u.Read(stream);

            // reset playlist name to filename
            mName = Path.GetFileNameWithoutExtension(mFilePath);

            // read references
            foreach (Mc.M3u.Item item in items)
            {
                string itemFilePath = item.FilePath.Replace('\\', '/');
                // After normalization, entries starting with a slash resolve from the root, and
                // all other entries resolve from the playlist's folder.
                D.IFolder baseFolder = GetBaseFolder(itemFilePath);
                if (baseFolder != null)
                {
                    D.IFile file = DD.DevicePath.GetFile(baseFolder, itemFilePath);
                    if (file != null)
                    {
                        DeviceMedia media = new DeviceMedia(file, mMediaRepository);
                        mItems.Add(media);
                    }
                }
            }
        }

        protected override void SerializeOut(Stream stream)
        {
            List<Mc.M3u.Item> items = new List<Mc.M3u.Item>();

            // write references
            foreach (IMedia media in mItems)
            {
                if (media != null && media.Type == MediaType.Audio)
                {
                    DeviceMedia deviceMedia = media as DeviceMedia;
                    if (deviceMedia == null && media is ProxyMedia)
                    {
                        deviceMedia = (media as ProxyMedia).RealMedia as DeviceMedia;
                    }
                    if (deviceMedia != null)
                    {
                        D.IFile file = deviceMedia.DeviceFile;
                        if (file != null)
                        {
                            string itemFilePath = file.FullPath;
                            // An absolute path under the playlist's folder is written relative
                            // even when mRelativeEntries is false. IsSubPath checks the string
                            // prefix case-sensitively.
                            if (mRelativeEntries || (IsAbsolutePath(itemFilePath) && IsSubPath(itemFilePath)))
                            {
                                itemFilePath = GetRelativePath(itemFilePath);
                            }

                            // Example: /Music/a.mp3 with an empty separator becomes \Music\a.mp3.
                            if (string.IsNullOrEmpty(pathSeparator))
                            {
                                itemFilePath = itemFilePath.Replace("/", @"\");
                            }
                            else if (!pathSeparator.Equals("/"))
                            {
                                itemFilePath = itemFilePath.Replace("/", pathSeparator);
                            }

                            items.Add(new Mc.M3u.Item(itemFilePath, "", 0));
                        }
                    }
                }
            }

            Mc.M3u.Write(items, stream);
        }

        private static bool IsAbsolutePath(string path)
        {
            return path.StartsWith("/") || path.StartsWith(@"\");
        }

        private D.IFolder GetBaseFolder(string relativeOrAbsolutePath)
        {
            return IsAbsolutePath(relativeOrAbsolutePath) ? mRootFolder : mParentFolder;
        }

        private bool IsSubPath(string path)
        {
            // A relative path counts as inside the folder.
            return IsAbsolutePath(path) ? path.StartsWith(mParentFolder.FullPath) : true;
        }

        private string GetRelativePath(string path)
        {
            // check for null or empty path
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            // set up string collection for result
            StringCollection result = new StringCollection();

            // get path components
            string[] targetComps = DD.DevicePath.GetPathComponents(path);
            string[] parentComps = DD.DevicePath.GetPathComponents(mParentFolder.FullPath);

            // skip common path components
            int minCount = Math.Min(targetComps.Length, parentComps.Length);
            int idx = -1;
            for (int i = 0; i < minCount; ++i)
            {
                // Components are compared ignoring case, and idx ends at the last index where both
                // paths still agree.
                if (string.Compare(targetComps[i], parentComps[i], true) != 0)
                {
                    break;
                }
                idx = i;
            }

            // add relative link
            if (idx < 0)
            {
                // With no shared first component, the path is returned as it is.
                return path;
            }

            // add relative path
            for (int relativeIdx = idx + 1; relativeIdx < parentComps.Length; ++relativeIdx)
            {
                // Empty parent components add no .. step.
                if (parentComps[relativeIdx].Length > 0)
                {
                    result.Add("..");
                }
            }
            // Example: target components Music, Rock, a.mp3 against parent components Music,
            // Playlists give idx 0. That yields one .. for Playlists, then Rock and a.mp3, joined
            // as ../Rock/a.mp3.
            for (int relativeIdx = idx + 1; relativeIdx < targetComps.Length; ++relativeIdx)
            {
                result.Add(targetComps[relativeIdx]);
            }

            // format result as a file path
            string[] array = new string[result.Count];
            result.CopyTo(array, 0);
            return string.Join("/", array);
        }
    }

    /// <summary>
    /// PLA file playlist whose entries are root-relative paths with backslashes and no leading
    /// separator.
    /// </summary>
    internal class PlaDeviceFilePlaylist : DeviceFilePlaylist
    {
        public PlaDeviceFilePlaylist(D.IFolder rootFolder, string name, string filePath, IMediaRepository mediaRepository)
            : base(rootFolder,  name, filePath, mediaRepository, false)
        {
        }

        protected override void SerializeIn(Stream stream)
        {
            List<Pla.Item> tracks = Pla.Read(stream);

            // reset playlist name to filename
            mName = Path.GetFileNameWithoutExtension(mFilePath);

            // read references
            foreach (Pla.Item track in tracks)
            {
                string itemFilePath = track.FilePath.Replace('\\', '/');
                D.IFile file = DD.DevicePath.GetFile(mRootFolder, itemFilePath);
                if (file != null)
                {
                    DeviceMedia media = new DeviceMedia(file, mMediaRepository);
                    mItems.Add(media);
                }
            }
        }

        protected override void SerializeOut(Stream stream)
        {
            List<Pla.Item> tracks = new List<Pla.Item>();

            // write references
            foreach (IMedia media in mItems)
            {
                if (media != null && media.Type == MediaType.Audio)
                {
                    DeviceMedia deviceMedia = media as DeviceMedia;
                    if (deviceMedia == null && media is ProxyMedia)
                    {
                        deviceMedia = (media as ProxyMedia).RealMedia as DeviceMedia;
                    }
                    if (deviceMedia != null)
                    {
                        D.IFile file = deviceMedia.DeviceFile;
                        // Example: /Music/a.mp3 is written as Music\a.mp3. SerializeIn turns it
                        // back into Music/a.mp3 and resolves it from the root.
                        string itemFilePath = file.FullPath.Replace('/', '\\');
                        if (itemFilePath.StartsWith(@"\"))
                        {
                            itemFilePath = itemFilePath.Substring(1);
                        }
                        tracks.Add(new Pla.Item(itemFilePath));
                    }
                }
            }

            Pla.Write(tracks, stream);
        }
    }
}
