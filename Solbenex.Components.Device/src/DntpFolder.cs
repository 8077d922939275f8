/*
 * Models a DNTP storage's folders as an in-memory tree of DntpFolder and DntpFile objects, filled
 * from the device's listing through AddFolder and AddFile. Lookups such as GetFiles or GetFolder
 * answer from that tree and never contact the device. Every folder and file of one storage locks
 * the same storage.FsLock, so the lists stay consistent while uploads, renames and deletes run on
 * other threads. New files go through DntpUploadStream, which streams the body of a PUT and adds
 * the file once the device has answered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// A folder of a DNTP device. Its children come from the device's file listing and are kept
    /// up to date by the changes made through them; each change is sent to the device first
    /// (fs/mkdir, fs/put, fs/delete, fs/rename, with the path as "path").
    /// </summary>
    public class DntpFolder : IFolder
    {
        private readonly DntpStorage storage;
        private DntpFolder parent;
        private string name;
        /// <summary>
        /// Subfolders and files are kept apart, and GetStorageObjects lists the folders first, then
        /// the files.
        /// </summary>
        private readonly List<DntpFolder> folders = new List<DntpFolder>();
        private readonly List<DntpFile> files = new List<DntpFile>();

        internal DntpFolder(DntpStorage storage, DntpFolder parent, string name)
        {
            this.storage = storage;
            this.parent = parent;
            this.name = name;
        }

        /// <summary>
        /// Renaming asks the device to rename the folder. The root's name is empty.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                storage.DntpDevice.SendWebRequest("fs/rename?path=" + HttpUtility.UrlEncode(FullPath) + "&name=" + HttpUtility.UrlEncode(value));
                lock (storage.FsLock)
                {
                    name = value;
                }
            }
        }

        /// <summary>
        /// "/" for the root, then "/Music", "/Music/Pop".
        /// </summary>
        public string FullPath
        {
            // The path is rebuilt from the parent chain on each call, so renaming a folder changes
            // the paths of everything beneath it.
            get { return parent == null ? "/" : JoinPath(parent.FullPath, name); }
        }

        public bool Hidden
        {
            get { return name.StartsWith("."); }
            set { }
        }

        public bool ReadOnly
        {
            get { return false; }
            set { }
        }

        public IStorage Storage
        {
            get { return storage; }
        }

        /// <summary>
        /// Adds a file of the listing to this folder, replacing a file of the same name.
        /// </summary>
        public DntpFile AddFile(string fileName, long size, DateTime modificationDate)
        {
            lock (storage.FsLock)
            {
                // Removing by name before adding keeps file names unique in the folder, so a
                // re-uploaded file replaces its old entry.
                files.RemoveAll(f => f.Name == fileName);
                DntpFile file = new DntpFile(storage, this, fileName, size, modificationDate);
                files.Add(file);
                return file;
            }
        }

        /// <summary>
        /// Adds a folder of the listing to this folder.
        /// </summary>
        public DntpFolder AddFolder(string folderName)
        {
            lock (storage.FsLock)
            {
                // No check for an existing name is made here; CreateFolder looks one up before
                // calling this method.
                DntpFolder folder = new DntpFolder(storage, this, folderName);
                folders.Add(folder);
                return folder;
            }
        }

        internal void Remove(DntpFile file)
        {
            lock (storage.FsLock)
            {
                files.Remove(file);
            }
        }

        internal void Remove(DntpFolder folder)
        {
            lock (storage.FsLock)
            {
                folders.Remove(folder);
            }
        }

        public void Delete()
        {
            storage.DntpDevice.SendWebRequest("fs/delete?path=" + HttpUtility.UrlEncode(FullPath));
            // The root has no parent, so deleting it only sends the request.
            if (parent != null)
            {
                parent.Remove(this);
            }
        }

        public IEnumerable<IStorageObject> GetStorageObjects()
        {
            lock (storage.FsLock)
            {
                // The returned lists here and below are copies made under the lock, so callers can
                // enumerate them while other threads change the folder.
                List<IStorageObject> objects = new List<IStorageObject>();
                objects.AddRange(folders.ConvertAll<IStorageObject>(f => f));
                objects.AddRange(files.ConvertAll<IStorageObject>(f => f));
                return objects;
            }
        }

        public IEnumerable<IFolder> GetFolders()
        {
            lock (storage.FsLock)
            {
                return folders.ConvertAll<IFolder>(f => f);
            }
        }

        public IEnumerable<IFile> GetFiles()
        {
            lock (storage.FsLock)
            {
                return files.ConvertAll<IFile>(f => f);
            }
        }

        public IEnumerable<IPlaylist> GetPlaylists()
        {
            return new List<IPlaylist>();
        }

        public IFolder GetFolder(string folderName)
        {
            lock (storage.FsLock)
            {
                // Names are compared with ==, which is ordinal and case-sensitive.
                return folders.Find(f => f.Name == folderName);
            }
        }

        public IFile GetFile(string fileName)
        {
            lock (storage.FsLock)
            {
                return files.Find(f => f.Name == fileName);
            }
        }

        public IFolder CreateFolder(string folderName)
        {
            // If a folder of that name already exists, it is returned as is and no request is
            // sent.
            IFolder folder = GetFolder(folderName);
            if (folder == null)
            {
                // mkdir receives the full child path, for example "/Music" when "Music" is created
                // in the root.
                storage.DntpDevice.SendWebRequest("fs/mkdir?path=" + HttpUtility.UrlEncode(JoinPath(FullPath, folderName)));
                folder = AddFolder(folderName);
            }
            return folder;
        }

        /// <summary>
        /// Returns the stream the file's content is sent through; the file is in this folder once
        /// the stream is disposed. A file of the same name is replaced.
        /// </summary>
        public Stream CreateFile(string fileName, long fileSize, FileFormat fileFormat)
        {
            return new DntpUploadStream(this, fileName, fileSize);
        }

        public Stream CreateFile(string fileName, long fileSize, IMetadata metadata)
        {
            // The metadata is not passed on, so the file is created like any other.
            return CreateFile(fileName, fileSize, FileFormat.Unknown);
        }

        public void WriteFile(string sourceFilePath, string sinkFileName, ProgressDelegate progress)
        {
            // The using statements dispose the sink before the source, and that disposal ends the
            // upload and adds the file here. The source length becomes the announced size, so an
            // empty source falls back to chunked sending.
            using (FileStream source = File.OpenRead(sourceFilePath))
            using (Stream sink = CreateFile(sinkFileName, source.Length, FileFormat.Unknown))
            {
                StreamUtility.CopyStream(source, sink, source.Length, progress);
            }
        }

        public IPlaylist CreatePlaylist(string playlistName)
        {
            throw new NotSupportedException();
        }

        internal static string JoinPath(string folderPath, string childName)
        {
            // Avoids a doubled slash after the root: ("/", "a.mp3") gives "/a.mp3", and ("/Music",
            // "a.mp3") gives "/Music/a.mp3".
            return folderPath.EndsWith("/") ? folderPath + childName : folderPath + "/" + childName;
        }

        /// <summary>
        /// Sends a new file's content to the device as the body of one fs/put request.
        /// </summary>
        private class DntpUploadStream : Stream
        {
            private readonly DntpFolder folder;
            private readonly string fileName;
            private readonly WebRequest request;
            private readonly Stream requestStream;
            /// <summary>
            /// Counts the bytes written so far. Length and Position report it, and it becomes the
            /// file's size in the listing.
            /// </summary>
            private long written;
            /// <summary>
            /// Makes sure Dispose finishes the request only once.
            /// </summary>
            private bool closed;

            public DntpUploadStream(DntpFolder folder, string fileName, long fileSize)
            {
                this.folder = folder;
                this.fileName = fileName;
                DntpDevice device = folder.storage.DntpDevice;
                request = device.CreateWebRequest("fs/put?path=" + HttpUtility.UrlEncode(JoinPath(folder.FullPath, fileName)), -1);
                request.Method = "PUT";
                HttpWebRequest httpRequest = request as HttpWebRequest;
                // With a known size, ContentLength announces the body and write buffering is
                // turned off, so the content streams to the device instead of being held in
                // memory. A size of zero or less uses chunked transfer instead.
                if (fileSize > 0)
                {
                    request.ContentLength = fileSize;
                    if (httpRequest != null)
                    {
                        httpRequest.AllowWriteStreamBuffering = false;
                    }
                }
                else if (httpRequest != null)
                {
                    httpRequest.SendChunked = true;
                }
                // Getting the request stream starts the request, so constructing this stream
                // already opens the connection to the device.
                requestStream = request.GetRequestStream();
            }

            public override bool CanRead
            {
                get { return false; }
            }

            public override bool CanSeek
            {
                get { return false; }
            }

            public override bool CanWrite
            {
                get { return true; }
            }

            public override long Length
            {
                get { return written; }
            }

            public override long Position
            {
                get { return written; }
                set { throw new NotSupportedException(); }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                // Bytes go straight into the request body, and count is added only after the
                // write, so a write that throws isn't counted.
                requestStream.Write(buffer, offset, count);
                written += count;
            }

            public override void Flush()
            {
                requestStream.Flush();
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotSupportedException();
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Ends the request and waits for the device's answer; the file joins the folder only
            /// when the device took it. A failed upload is not retried.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing && !closed)
                {
                    closed = true;
                    // The body must be closed before the answer is awaited, because only then is
                    // the upload complete on the wire.
                    requestStream.Close();
                    folder.storage.DntpDevice.SendWebRequest(request, 0);
                    // The listing records the bytes actually written and the local time of the
                    // upload, not the size passed to the constructor.
                    folder.AddFile(fileName, written, DateTime.Now);
                }
                base.Dispose(disposing);
            }
        }
    }
}
