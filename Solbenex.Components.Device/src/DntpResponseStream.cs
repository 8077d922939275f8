using System;
using System.IO;
using System.Net;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// The body of a DNTP device's answer. Making one sends the request and waits for the answer,
    /// so a failed request throws its WebException here. Disposing closes the answer.
    /// </summary>
    internal class DntpResponseStream : Stream
    {
        /// <summary>
        /// The header in which the device sends the checksum of a file it returns.
        /// </summary>
        private const string ChecksumHeader = "Content-MD5";

        private readonly WebResponse response;
        private readonly Stream body;

        public DntpResponseStream(WebRequest request)
        {
            response = request.GetResponse();
            body = response.GetResponseStream();
            Checksum = response.Headers[ChecksumHeader];
        }

        /// <summary>
        /// The checksum of the content, or null when the device sent none.
        /// </summary>
        public string Checksum { get; private set; }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { return response.ContentLength; }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return body.Read(buffer, offset, count);
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                body.Dispose();
                response.Close();
            }
            base.Dispose(disposing);
        }
    }
}
