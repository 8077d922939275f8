/*
 * Sends a batch of media items as one HTTP POST per item. It reports each item's stage through
 * ItemStatus, byte progress through Progress, and one run result through Status at the end.
 * Publish walks the items in order and calls Upload for each supported one. Upload builds the
 * multipart head and tail in memory and streams the file between them. Cancel may run on another
 * thread: it sets a flag that Publish checks between items and aborts the request held in
 * currentRequest, which Upload sets before sending and clears when done. Subclasses supply only
 * the view page and the upload address.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using LanviRo.Publishing.Plugins;
using Solbenex.Components.Common;

namespace LanviRo.Plugins.Common
{
    /// <summary>
    /// Uploads each item as a multipart/form-data POST to the address the plugin's settings give:
    /// one field per metadata value, named by the metadata's name, then the file. The sign-in
    /// token goes in the Authorization header. The service itself is not part of the program.
    /// </summary>
    public abstract class HttpUploadPublisher : IPublisher
    {
        /// <summary>
        /// Bytes copied from the media stream to the request per read (65,536); one Progress event
        /// follows each chunk when the total is known.
        /// </summary>
        private const int BufferSize = 64 * 1024;

        private readonly IAttributes attributes;
        /// <summary>
        /// Volatile because Cancel writes these fields from a thread other than the one running
        /// Publish.
        /// </summary>
        private volatile bool canceled;
        private volatile HttpWebRequest currentRequest;

        protected HttpUploadPublisher(IAttributes attributes)
        {
            this.attributes = attributes;
        }

        /// <summary>
        /// The empty delegates let the events be raised without null checks.
        /// </summary>
        public event EventHandler<PublishingProgressEventArgs> Progress = delegate { };
        public event EventHandler<PublishingStatusEventArgs> Status = delegate { };
        public event EventHandler<PublishingItemStatusEventArgs> ItemStatus = delegate { };

        public abstract Uri ViewPage { get; }

        /// <summary>
        /// The upload address, read from the settings at each upload.
        /// </summary>
        protected abstract Uri UploadUri { get; }

        /// <summary>
        /// Items of a type the service does not take are skipped; an item the service refuses or
        /// that cannot be read fails, and the run goes on with the next one.
        /// </summary>
        public void Publish(IAuthenticator authenticator, Collection<PublishableMedia> publishableMedia)
        {
            // Reset at the start of each run so that a Cancel from an earlier run does not stop
            // this one.
            canceled = false;
            WebAuthenticator webAuthenticator = authenticator as WebAuthenticator;
            // Only a WebAuthenticator supplies a token; any other authenticator, or null, means
            // the requests are sent without an Authorization header.
            string token = webAuthenticator != null ? webAuthenticator.Token : null;

            foreach (PublishableMedia media in publishableMedia)
            {
                if (canceled)
                    break;

                if (!attributes.SupportedMediaTypes.Contains(media.Type))
                {
                    ItemStatus(this, new PublishingItemStatusEventArgs(media.Id, PublishingItemStatus.Skipped, "This media type cannot be published to " + attributes.Name));
                    continue;
                }

                try
                {
                    Upload(media, token);
                    ItemStatus(this, new PublishingItemStatusEventArgs(media.Id, PublishingItemStatus.Completed, null));
                }
                catch (Exception ex)
                {
                    // An abort from Cancel surfaces here as an exception from the request;
                    // checking the flag first ends the run without logging it or marking the item
                    // Failed.
                    if (canceled)
                        break;
                    ErrorLog.Default.WriteError(ex, "Upload failed: " + media.FileName);
                    ItemStatus(this, new PublishingItemStatusEventArgs(media.Id, PublishingItemStatus.Failed, ex.Message));
                }
            }

            // Canceled if Cancel was called at any point during the run, even after the last item,
            // otherwise Completed.
            Status(this, new PublishingStatusEventArgs(canceled ? PublishingStatus.Canceled : PublishingStatus.Completed));
        }

        public void Cancel()
        {
            canceled = true;
            // Copied to a local so that the null check and Abort see the same request even if
            // Upload clears the field between them.
            HttpWebRequest request = currentRequest;
            if (request != null)
                request.Abort();
        }

        private void Upload(PublishableMedia media, string token)
        {
            ItemStatus(this, new PublishingItemStatusEventArgs(media.Id, PublishingItemStatus.Reading, null));
            Stream content = media.OpenRead();
            try
            {
                // A fresh boundary for each request, four dashes and 32 hex digits, so it is
                // unlikely to appear inside the file bytes.
                string boundary = "----" + Guid.NewGuid().ToString("N");
                StringBuilder head = new StringBuilder();
                foreach (PublishableMetadata metadata in attributes.SupportedMetadata)
                {
                    object value;
                    // Only metadata the plugin declares and the item holds a non-null value for
                    // becomes a field; for example, a Boolean true is sent as the text True under
                    // the invariant culture.
                    if (media.MetadataValues != null && media.MetadataValues.TryGetValue(metadata.Id, out value) && value != null)
                    {
                        head.AppendFormat(CultureInfo.InvariantCulture, "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n",
                            boundary, metadata.Name, Convert.ToString(value, CultureInfo.InvariantCulture));
                    }
                }
                // The file part's headers come last in the head, so the raw bytes written next
                // form its body.
                head.AppendFormat(CultureInfo.InvariantCulture, "--{0}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n",
                    boundary, media.FileName);
                byte[] headBytes = Encoding.UTF8.GetBytes(head.ToString());
                byte[] tailBytes = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(UploadUri);
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                // Without buffering, the body goes out as it is written instead of being held in
                // memory, so the request needs either a known ContentLength or chunked encoding,
                // chosen next.
                request.AllowWriteStreamBuffering = false;
                request.SendChunked = !content.CanSeek;
                if (content.CanSeek)
                    request.ContentLength = headBytes.Length + (content.Length - content.Position) + tailBytes.Length;
                if (!string.IsNullOrEmpty(token))
                    request.Headers[HttpRequestHeader.Authorization] = token;
                // Stored before the request stream opens so that Cancel can abort a connection
                // already in progress.
                currentRequest = request;

                ItemStatus(this, new PublishingItemStatusEventArgs(media.Id, PublishingItemStatus.Uploading, null));
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(headBytes, 0, headBytes.Length);
                    // Zero for an unseekable stream or an empty file, which turns off Progress
                    // events for this item.
                    long total = content.CanSeek ? content.Length - content.Position : 0;
                    long sent = 0;
                    byte[] buffer = new byte[BufferSize];
                    int read;
                    while ((read = content.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        requestStream.Write(buffer, 0, read);
                        sent += read;
                        if (total > 0)
                            Progress(this, new PublishingProgressEventArgs(media.Id, media.FileName, (double)sent / total));
                    }
                    requestStream.Write(tailBytes, 0, tailBytes.Length);
                }
                // Waiting for the response means an error status from the service throws
                // WebException and fails the item; the body is never read.
                using (request.GetResponse())
                {
                }
            }
            finally
            {
                // Cleared on every exit so that a later Cancel cannot abort a finished request.
                currentRequest = null;
                if (media.File != null)
                    content.Dispose();
            }
        }
    }
}
