/*
 * Looks up cover art for one album and artist pair through a web search service, checks candidate
 * image URLs, then downloads the image and hands it to callbacks. DoWork drives the flow.
 * GetThumbnailUriThroughSeriesOfTubes starts an asynchronous search request and blocks on allDone
 * until RespCallback and ReadCallBack have read the whole reply into responseString. It then
 * parses the reply, picks an image URL from the first matching album and confirms it with HEAD
 * requests. A cache keyed by image URL skips the download, otherwise a WebClient fetches the bytes
 * and OnDownloadDataCompleted caches them and raises ThumbnailUpdated. The lock on this guards
 * webClient, httpWebRequest and Cancel so DoCancel can stop whichever request is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Solbenex.Components.Common;

namespace Solbenex.Repository
{
    public class AlbumArtworkerInfoLastFM : IAlbumArtworkerInfo
    {
        /// <summary>
        /// Milliseconds allowed for the search request; the HEAD checks in DoesHTTPUrlExist use
        /// their own 5000 ms timeout.
        /// </summary>
        private const int DefaultTimeout = 15 * 1000; // 15 seconds
        private const int BufferSize = 1024;
        private readonly byte[] readBuffer = new byte[BufferSize];
        /// <summary>
        /// Sized with GetMaxCharCount so decoding one full 1024-byte read can never overflow it.
        /// </summary>
        private readonly char[] charBuffer = new char[Encoding.UTF8.GetMaxCharCount(BufferSize)];
        private readonly Decoder utf8Decoder = Encoding.UTF8.GetDecoder();
        /// <summary>
        /// Signalled by RespCallback when the request fails, or by ReadCallBack when reading ends;
        /// GetThumbnailUriThroughSeriesOfTubes waits on it.
        /// </summary>
        public ManualResetEvent allDone = new ManualResetEvent(false);

        /// <summary>
        /// Stored reversed; ReverseString restores it before string.Format fills in the URL-encoded
        /// album name and artist name as arguments 0 and 1.
        /// </summary>
        private const string AlbumArtSearchTemplate = "YEK_IPA_RUOY=yek_ipa&nosj=tamrof&}1{+}0{=mubla&hcraes.mubla=dohtem?/0.2/moc.relbborcsoidua.sw//:ptth";
        /// <summary>
        /// Size token looked for in image URLs and replaced by "_" to ask for the unsized image.
        /// </summary>
        private const string albumArtExtraLargeSize = "300x300";

        private readonly string albumName;
        private readonly string artistName;

        public StringBuilder responseString = new StringBuilder();
        private HttpWebRequest httpWebRequest;
        private HttpWebResponse httpWebResponse;
        private Stream responseStream;
        private WebClient webClient;

        /// <summary>
        /// Written by the callbacks and the parsing steps; DoWork reports it and substitutes
        /// NoArtWorkFound while it is still None.
        /// </summary>
        private AlbumArtError albumArtError;

        public ThumbnailUpdated<string> ThumbnailUpdated { get; private set; }
        public DownloadThumbnailErrorDelegate DownloadThumbnailError { get; private set; }
        /// <summary>
        /// Set by DoCancel under the lock and checked again before each WebClient starts and in
        /// each completion handler, so no download begins or reports after cancellation.
        /// </summary>
        internal bool Cancel { get; set; }

        /// <summary>
        /// Result of the latest DoesHTTPUrlExist check, written by OnDoesHTTPUrlExistCompleted
        /// before it releases the waiting thread.
        /// </summary>
        private bool hTTPUrlExists;

        public AlbumArtworkerInfoLastFM(string albumName, string artistName, ThumbnailUpdated<string> thumbnailUpdated, DownloadThumbnailErrorDelegate downloadThumbnailError)
        {
            this.albumName = albumName;
            this.artistName = artistName;
            ThumbnailUpdated = thumbnailUpdated;
            DownloadThumbnailError = downloadThumbnailError;
            Cancel = false;
        }

        #region Implementation of AlbumArtworkerInfo

        /// <summary>
        /// Runs synchronously until the image download starts. With no URI it reports an error
        /// unless cancelled. On a cache hit it raises ThumbnailUpdated at once and makes no
        /// request.
        /// </summary>
        void IAlbumArtworkerInfo.DoWork()
        {
            Uri thumbnailUri;
            thumbnailUri = GetThumbnailUriThroughSeriesOfTubes();
            if (thumbnailUri == null)
            {
                if (!Cancel)
                {
                    if (albumArtError == AlbumArtError.None)
                    {
                        albumArtError = AlbumArtError.NoArtWorkFound;
                    }
                    DownloadThumbnailError(albumArtError);
                }
                return;
            }

            if (AlbumArtworker.Cache.Contains(thumbnailUri.ToString()))
            {
                ThumbnailUpdated(AlbumArtworker.Cache.Get(thumbnailUri.ToString()), null);
                return;
            }

            // Cancel is checked again under the lock because DoCancel may have run during the
            // lookup; once webClient is set, DoCancel can call CancelAsync on it.
            lock (this)
            {
                if (Cancel)
                {
                    return;
                }

                webClient = new WebClient();
                webClient.DownloadDataCompleted += OnDownloadDataCompleted;
                webClient.UseDefaultCredentials = true;
                // The URL string is passed as UserState so the completion handler can use it as
                // the cache key.
                webClient.DownloadDataAsync(thumbnailUri, thumbnailUri.ToString());
            }
        }

        /// <summary>
        /// A cancelled download ends silently and a failed one is reported as DownloadFailed.
        /// Otherwise the bytes are wrapped in a Thumbnail, cached under the URL and passed to
        /// ThumbnailUpdated.
        /// </summary>
        private void OnDownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            lock (this)
            {
                if (Cancel || e.Cancelled)
                {
                    return;
                }

                if (e.Error != null)
                {
                    webClient = null;
                    DownloadThumbnailError(AlbumArtError.DownloadFailed);
                    return;
                }

                string url = (string)e.UserState;

                var thumbnail = new Thumbnail(e.Result);
                AlbumArtworker.Cache.Add(url, thumbnail);
                ThumbnailUpdated(thumbnail, null);

                webClient = null;
            }
        }

        /// <summary>
        /// Returns true when an active download, HEAD check or search request was found and
        /// stopped. It returns false when none was running, but Cancel stays set so later steps
        /// still stop.
        /// </summary>
        bool IAlbumArtworkerInfo.DoCancel()
        {
            lock (this)
            {
                Cancel = true;

                if (webClient != null)
                {
                    webClient.CancelAsync();
                    return true;
                }

                if (httpWebRequest != null)
                {
                    httpWebRequest.Abort();
                    return true;
                }

                return false;
            }
        }

        #endregion

        /// <summary>
        /// Blocks the calling thread until the search reply is fully read. It returns null on a
        /// failed or timed-out request, an empty body, a parse error, or when no matching album
        /// with a confirmed image is found.
        /// </summary>
        public Uri GetThumbnailUriThroughSeriesOfTubes()
        {

            GetAlbumArtUrlThroughSeriesOfTubes();
            allDone.WaitOne();
            allDone.Close();


            if (httpWebResponse == null)
                return null;

            httpWebResponse.Close();


            string httpContent = responseString.ToString();

            //Exit if it isn't valid json string
            if (String.IsNullOrEmpty(httpContent) == true)
                return null;

            // Both rewrites make the JSON keys usable as member names, e.g. "#text": "…" becomes
            // "text": "…", which is read later as image.text.
            httpContent = httpContent.Replace("opensearch:", string.Empty);
            httpContent = httpContent.Replace("\"#text\"", "\"text\"");

            try
            {
                // Exceptions from the import or from GetUrl, such as a missing results section,
                // are logged with the album and artist and reported as NoArtWorkFound.
                var mftsaL = (MFtsaL)Jayrock.Json.Conversion.JsonConvert.Import(typeof(MFtsaL), httpContent);
                string url = GetUrl(mftsaL);

                Uri uri;
                // Only absolute URIs are accepted; a relative or malformed URL falls through to
                // null.
                if (Uri.TryCreate(url, UriKind.Absolute, out uri))
                    return uri;
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Album name = " + albumName + ", Artist name = " + artistName);
                albumArtError = AlbumArtError.NoArtWorkFound;
            }

            return null;
        }

        private void GetAlbumArtUrlThroughSeriesOfTubes()
        {
            // URL-encoding keeps spaces and characters such as & in names from breaking the query
            // string.
            string urlstring = string.Format(ReverseString(AlbumArtSearchTemplate), HttpUtility.UrlEncode(albumName), HttpUtility.UrlEncode(artistName));
            lock (this)
            {
                httpWebRequest = (HttpWebRequest)WebRequest.Create(urlstring);
                // The request is stored under the lock before it starts so DoCancel can Abort it;
                // the request is also the async state, so RespCallback can call EndGetResponse on
                // it.
                IAsyncResult result = httpWebRequest.BeginGetResponse(new AsyncCallback(RespCallback), httpWebRequest);
                // this line implements the timeout, if there is a timeout, the callback fires and the request becomes aborted
                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, httpWebRequest, DefaultTimeout, true);
            }
        }

        /// <summary>
        /// timedOut is false when the response arrived in time, and nothing is done then. After an
        /// abort the pending EndGetResponse throws, so RespCallback still signals allDone;
        /// RespCallback only replaces albumArtError while it is None.
        /// </summary>
        private void TimeoutCallback(object state, bool timedOut)
        {
            if (timedOut)
            {
                var request = state as HttpWebRequest;
                if (request != null)
                {
                    request.Abort();
                }
                albumArtError = AlbumArtError.DownloadTimeout;
                httpWebRequest = null;
            }
        }

        /// <summary>
        /// On success it starts the read chain and leaves allDone for ReadCallBack to signal. On a
        /// WebException it logs, records NoArtWorkFound unless an error is already set, and signals
        /// allDone with httpWebResponse still null.
        /// </summary>
        private void RespCallback(IAsyncResult asynchronousResult)
        {

            try
            {
                // Get the response stream  
                httpWebResponse = (HttpWebResponse)((HttpWebRequest)asynchronousResult.AsyncState).EndGetResponse(asynchronousResult);
                responseStream = httpWebResponse.GetResponseStream();
                responseStream.BeginRead(readBuffer, 0, BufferSize, ReadCallBack, null);
                httpWebRequest = null;
                return;
            }
            catch (WebException ex)
            {
                ErrorLog.Default.WriteError(ex, "Album art");
                if (albumArtError == AlbumArtError.None)
                {
                    albumArtError = albumArtError = AlbumArtError.NoArtWorkFound;
                }
            }

            httpWebRequest = null;
            allDone.Set();
        }


        /// <summary>
        /// Each completed read starts the next one; a read of 0 bytes means end of stream, so the
        /// stream is closed and allDone signalled. An exception also ends the chain and signals,
        /// leaving whatever was read in responseString.
        /// </summary>
        private void ReadCallBack(IAsyncResult asyncResult)
        {
            try
            {
                int read = responseStream.EndRead(asyncResult);
                if (read > 0)
                {
                    // Each chunk of up to 1024 bytes is decoded as UTF-8 and appended; a character
                    // split across chunks is completed by the next read.
                    responseString.Append(charBuffer, 0, utf8Decoder.GetChars(readBuffer, 0, read, charBuffer, 0));
                    responseStream.BeginRead(readBuffer, 0, BufferSize, ReadCallBack, null);
                    return;
                }

                responseStream.Close();
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Album art");
                if (albumArtError == AlbumArtError.None)
                {
                    albumArtError = albumArtError = AlbumArtError.NoArtWorkFound;
                }
            }

            allDone.Set();
        }

        /// <summary>
        /// Albums are checked in reply order. The first album with a missing name or artist, or one
        /// that fails IsAlbumArtistMatch, makes it return null without looking further. A matching
        /// album without a confirmed image moves on to the next.
        /// </summary>
        string GetUrl(MFtsaL mftsaL)
        {
            foreach (MFtsaL_Album album in mftsaL.results.albummatches.album)
            {
                if (String.IsNullOrEmpty(album.name) == true || string.IsNullOrEmpty(album.artist))
                    return null;

                if (IsAlbumArtistMatch(albumName, artistName, album.name, album.artist) == false)
                    return null;

                string url = GetUrlForExtraLargeImageInArray(album.image);
                if (String.IsNullOrEmpty(url) == false)
                    return url;
            }

            return null;
        }

        /// <summary>
        /// Only the first image whose size is "extralarge" is tried: first its unsized variant,
        /// then the URL as given, each confirmed by a HEAD request with an image content type. Any
        /// exception, such as a null size, is logged and recorded as DownloadFailed.
        /// </summary>
        string GetUrlForExtraLargeImageInArray(IEnumerable<MFtsaL_Image> images)
        {
            //Exit if no search results are found
            if (images == null)
                return null;

            try
            {
                foreach (MFtsaL_Image image in images)
                {
                    //Find the Extra Large Image element
                    //E.g. <image size="extralarge" format="url" height="300" width="300">http://userserve-ak.last.fm/serve/300x300/719687.jpg</image>
                    if (image.size.Equals("extralarge", StringComparison.InvariantCultureIgnoreCase) == true)
                    {
                        //Extract the image url.
                        var httpAddress = image.text;
                        if (String.IsNullOrEmpty(httpAddress) == true)
                            break;

                        //Search for pictures of the exact size
                        if (httpAddress.IndexOf(albumArtExtraLargeSize) != -1)
                        {
                            //If exact size exists, it is ok to just remove the size from the url so that 
                            //larger pictures can be found, for example if you search for 300x300, it might
                            //not find a 360x360 picture.
                            string pureUrl = httpAddress.Replace(albumArtExtraLargeSize, "_");
                            if (DoesHTTPUrlExist(pureUrl, "image/"))
                            {
                                return pureUrl;

                            }
                        }

                        //Lastly double check old small images, before quitting.
                        //Do not remove the size from the url here, because we don't know what size we have.
                        if (DoesHTTPUrlExist(httpAddress, "image/"))
                        {
                            return httpAddress;

                        }
                        //Quit searching for pictures
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Album art");
                albumArtError = AlbumArtError.DownloadFailed;
            }

            return null;
        }

        /// <summary>
        /// The artist passes on trimmed case-insensitive equality, on the listed artist "various
        /// artists", or on a Levenshtein distance of at most 3. The album passes on exact equality
        /// or a distance within a tolerance based on the length of the wanted title.
        /// </summary>
        private static bool IsAlbumArtistMatch(string albumName, string artistName, string matchAlbum, string matchArtist)
        {
            // match artists first
            string searchAlbumArtist = matchArtist.Trim().ToLowerInvariant();
            string productAlbumArtist = artistName.Trim().ToLowerInvariant();

            if (searchAlbumArtist.Equals(productAlbumArtist) == false &&
                searchAlbumArtist.Equals("various artists") == false && // hack!
                CommonFunctions.GetLevenshteinDistance(searchAlbumArtist, productAlbumArtist) > 3)
                return false;

            // match albums now

            string searchAlbum = matchAlbum.Trim().ToLowerInvariant();
            string productAlbum = albumName.Trim().ToLowerInvariant();

            // Start supporting trailing ", the"
            if (productAlbum.EndsWith(", the"))
            {
                // Drops the five characters of ", the" and moves the article to the front, e.g.
                // "wall, the" becomes "the wall", so it can equal a listed "The Wall".
                productAlbum = "the " + productAlbum.Substring(0, productAlbum.Length - 5);
            }

            // lowercase the words, match for exact first
            if (searchAlbum.Equals(productAlbum))
                return true;

            // We'll allow some changes based on length
            int maxDistance = 2;
            int productAlbumLength = productAlbum.Length;
            if (productAlbumLength > 30)
                maxDistance = 7;
            else if (productAlbumLength > 20)
                maxDistance = 5;
            else if (productAlbumLength > 10)
                maxDistance = 3;

            int difference = CommonFunctions.GetLevenshteinDistance(searchAlbum, productAlbum);

            return (difference <= maxDistance);
        }

        /// <summary>
        /// Reverses the UTF-16 code units; used only to restore the search template.
        /// </summary>
        private static string ReverseString(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        #region DoesWebUrlExist


        /// <summary>
        /// Runs a blocking HEAD request through MyClient with a 5-second timeout and waits on
        /// resetEvent until OnDoesHTTPUrlExistCompleted sets it. It returns false when cancelled,
        /// when the URI cannot be built, or when the request fails or returns the wrong content
        /// type.
        /// </summary>
        private bool DoesHTTPUrlExist(string url, string mimeType)
        {
            hTTPUrlExists = false;

            var resetEvent = new ManualResetEvent(false);

            using (var client = new MyClient(headOnly: true, mimeType: mimeType, timeout: 5000))
            {
                try
                {
                    lock (this)
                    {
                        if (Cancel)
                        {
                            return false;
                        }
                        // Stored under the lock so DoCancel can cancel this check like any other
                        // download.
                        webClient = client;
                        webClient.DownloadDataCompleted += OnDoesHTTPUrlExistCompleted;
                        webClient.UseDefaultCredentials = true;
                        webClient.DownloadDataAsync(new Uri(url), resetEvent);
                    }

                    resetEvent.WaitOne();
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    // Also runs on the early cancelled return, so webClient never keeps pointing
                    // at a disposed client.
                    webClient = null;
                    resetEvent.Close();
                }

                return hTTPUrlExists;
            }
        }

        /// <summary>
        /// This class is used to verify the mime type and speed up dataless requests.
        /// </summary>
        private class MyClient : WebClient
        {
            private bool HeadOnly { get; set; }

            private string MimeType { get; set; }

            private int Timeout { get; set; }

            internal MyClient(bool headOnly, string mimeType, int timeout)
            {
                UseDefaultCredentials = true;
                HeadOnly = headOnly; MimeType = mimeType; Timeout = timeout;
            }

            /// <summary>
            /// Turns a GET into a HEAD so only headers are fetched, and applies the per-request
            /// timeout in milliseconds.
            /// </summary>
            protected override WebRequest GetWebRequest(Uri address)
            {
                WebRequest req = base.GetWebRequest(address); if (HeadOnly && req.Method == "GET") { req.Method = "HEAD"; } req.Timeout = Timeout; return req;
            }

            protected override WebResponse GetWebResponse(WebRequest request)
            {
                WebResponse response = base.GetWebResponse(request);
                String contentType = response.Headers["content-type"];
                // A prefix match lets "image/" accept "image/jpeg" or "image/png"; the exception
                // that follows surfaces as e.Error in the completion handler, so the URL counts as
                // missing.
                if (!contentType.StartsWith(MimeType, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new InvalidDataException();
                }

                return response;
            }
        }

        /// <summary>
        /// The URL counts as existing only when the check was neither cancelled nor failed. Setting
        /// the event in finally makes sure the thread blocked in DoesHTTPUrlExist always wakes.
        /// </summary>
        private void OnDoesHTTPUrlExistCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            var resetEvent = (ManualResetEvent)e.UserState;

            lock (this)
            {
                try
                {
                    hTTPUrlExists = !Cancel && !e.Cancelled && e.Error == null;
                }
                finally
                {
                    resetEvent.Set();
                    webClient = null;
                }
            }
        }

        #endregion
    }

}
