/*
 * Adapts a WPD resource's COM IStream to a .NET Stream so device files can be read and written
 * with ordinary stream code. Reads, writes and seeks go straight to the COM stream, while Length
 * and SetLength use the resource's total-size attribute instead of the stream. Flushing commits
 * the stream and marks the owning folder's cache dirty. Disposing flushes a writable stream, then
 * releases the COM objects, logging rather than throwing any failure.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using Solbenex.Components.Common;
using PortableDeviceApiLib;

namespace Solbenex.Components.Device
{
    public class WpdStream : Stream
    {
        // seek origins
        const uint STREAM_SEEK_SET = 0;
        /// <summary>
        /// These values are passed as the origin argument of IStream seeks.
        /// </summary>
        const uint STREAM_SEEK_CUR = 1;
        const uint STREAM_SEEK_END = 2;

        readonly IStream wpdStream;
        IPortableDeviceResources resources;
        readonly WpdValues resourceAttributes;
        readonly bool openForWrite;
        readonly WpdFolder parentFolder;

        public WpdStream(IStream wpdStream, IPortableDeviceResources resources, IPortableDeviceValues resourceAttributes, bool openForWrite, WpdFolder parentFolder)
        {
            this.wpdStream = wpdStream;
            this.resources = resources;
            this.resourceAttributes = new WpdValues(resourceAttributes);
            this.openForWrite = openForWrite;
            this.parentFolder = parentFolder;
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override void Flush()
        {
            wpdStream.Commit(0);
            // The parent folder is marked dirty after each commit, since the write may have
            // changed what it holds.
            parentFolder.CacheIsDirty = true;
        }

        public override long Length
        {
            // Taken from the resource attributes given to the constructor, with 0 when the
            // attribute is absent.
            get { return (long)resourceAttributes.GetULong(WpdTags.WPD_RESOURCE_ATTRIBUTE_TOTAL_SIZE, 0); }
        }

        public override long Position
        {
            get
            {
                // A seek of 0 from the current position moves nothing and returns where the stream
                // is.
                return Seek(0, SeekOrigin.Current);
            }
            set
            {
                Seek(value, SeekOrigin.Begin);
            }
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            _LARGE_INTEGER li;
            li.QuadPart = offset;
            _ULARGE_INTEGER pulNewPosition;
            wpdStream.RemoteSeek(li, SeekOriginToWpdSeek(origin), out pulNewPosition);
            return (long)pulNewPosition.QuadPart;
        }

        private uint SeekOriginToWpdSeek(SeekOrigin origin)
        {
            // Any origin other than Current or End maps to STREAM_SEEK_SET.
            uint seekOrigin = STREAM_SEEK_SET;
            if (origin == SeekOrigin.Current)
            {
                seekOrigin = STREAM_SEEK_CUR;
            }
            else if (origin == SeekOrigin.End)
            {
                seekOrigin = STREAM_SEEK_END;
            }
            return seekOrigin;
        }

        public override void SetLength(long value)
        {
            // Only the total-size value in resourceAttributes changes; the COM stream is not
            // resized here.
            resourceAttributes.SetULong(WpdTags.WPD_RESOURCE_ATTRIBUTE_TOTAL_SIZE, (ulong)value);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            uint numBytesRead;
            // Doing the &buffer[offset] magic is probably not somewhere I need to be
            wpdStream.RemoteRead(out buffer[offset], (uint) count, out numBytesRead);
            return (int) numBytesRead;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            uint numBytesWritten;
            // Doing the &buffer[offset] magic is probably not somewhere I need to be
            wpdStream.RemoteWrite(ref buffer[offset], (uint)count, out numBytesWritten);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Only streams opened for writing are committed on dispose; a failed commit is
                // logged and disposal continues.
                if (openForWrite)
                {
                    Flush();
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "");
            }

            try
            {
                if (disposing)
                {
                    // The stream is released before its attribute values and the resources object
                    // it came from.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wpdStream);
                    resourceAttributes.Dispose();
                    if (resources != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(resources);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "");
            }


            base.Dispose(disposing);
        }
    }
}
