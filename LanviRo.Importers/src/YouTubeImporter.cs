/*
 * Turns a video page link into an HttpMediaItem by scraping the page. It downloads the HTML, reads
 * the title, picks the best-ranked format listed in fmt_map and looks up that format's address in
 * fmt_url_map. Each failure (a WebException, a non-HTML response, an age-check redirect, no known
 * format or no matching address) gives null rather than an exception. The returned item already
 * has its destination folder created by the HttpMediaItem constructor.
 */
namespace LanviRo.Importers
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Web;
    using Solbenex.Components.Common;

    public class YouTubeImporter : IImport
    {
        public IDownloadItem CreateDownloadItem(Uri link)
        {
            string pageSource;

            // Download the webpage
            var request = ImporterUtilities.CreateWebRequest(link);
            // Starts as null so the finally block can tell whether a response was obtained.
            WebResponse response = null;

            try
            {
                response = request.GetResponse();

                if (!Regex.IsMatch(response.ContentType, "^text/html", RegexOptions.IgnoreCase))
                    return null;

                if (response.ResponseUri.AbsoluteUri.Contains("/verify_age?"))
                    return null;

                using (StreamReader stream = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    pageSource = stream.ReadToEnd();
                }
            }
            catch (WebException)
            {
                return null;
            }
            finally
            {
                // Runs on every path, including the early returns, so the request and any response
                // are released.
                request.Abort();
                if (response != null)
                    response.Close();
            }

            // Parse title
            string title = ImporterUtilities.Parse(pageSource, @"<meta name=\""title\"" content=\""(?<TITLE>[^\""]+)", "TITLE");

            if (string.IsNullOrEmpty(title))
            {
                Guid id = Guid.NewGuid();
                // A page without a title still gets a unique name: the "N" format gives 32 hex
                // digits without hyphens.
                title = id.ToString("N", CultureInfo.InvariantCulture);
            }

            // Parse fmtMap
            string fmtMap = ImporterUtilities.Parse(pageSource, @"fmt_map\"": \""(?<FMTMAP>[^\""]+)", "FMTMAP");
            fmtMap = HttpUtility.UrlDecode(fmtMap);
            uint format = 0;
            // Worst to best: 5 and 34 are Flash video, 34 (360p) below the MP4 formats 22 (720p) and 37 (1080p)
            uint[] ranking = { 5, 18, 34, 22, 37 };
            if (!string.IsNullOrEmpty(fmtMap))
            {
                var formats = fmtMap.Split(',');

                foreach (var format_url in formats)
                {
                    // The first part of each entry, before an escaped slash, is the format number;
                    // entries with fewer than two parts are skipped.
                    var items = format_url.Split(new string[] { @"\/" }, StringSplitOptions.RemoveEmptyEntries);
                    if (items.Length > 1)
                    {
                        uint fmt;
                        if (uint.TryParse(items[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out fmt))
                        {
                            if (fmt == 37 || fmt == 34 || fmt == 22 || fmt == 18 || fmt == 5)
                            {
                                // format starts at 0, which is not in ranking, so IndexOf gives -1
                                // and the first accepted code always wins. With entries 34, 22 and
                                // 18, 34 (index 2) replaces 0, 22 (index 3) replaces 34, and 18
                                // (index 1) is ignored.
                                if (Array.IndexOf(ranking, format) < Array.IndexOf(ranking, fmt))
                                    format = fmt;
                            }
                        }
                    }
                }
            }

            if (format == 0)
                return null;

            string link2 = null;
            // Parse fmtUrlMap
            string fmtUrlMap = ImporterUtilities.Parse(pageSource, @"fmt_url_map\"": \""(?<FMTURLMAP>[^\""]+)", "FMTURLMAP");
            if (!string.IsNullOrEmpty(fmtUrlMap))
            {
                string[] fmt_urls = fmtUrlMap.Split(',');

                foreach (string fmt_url in fmt_urls)
                {
                    var items = fmt_url.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                    uint fmt;
                    // Only entries of exactly two parts, format and address, count, and the first
                    // one that matches the chosen format is used.
                    if (items.Length == 2 && uint.TryParse(items[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out fmt))
                    {
                        if (format == fmt)
                        {
                            // Unescape HTTP encoding
                            link2 = HttpUtility.UrlDecode(items[1]);

                            link2 = link2.Replace(@"\/", "/"); // Unescape forward slashes
                            link2 = link2.Replace(@"\u0026", "&"); // Fix ampersands

                            break;
                        }
                    }
                }
            }

            if (link2 == null)
                return null;

            // Formats 5 and 34 get .flv and the others .mp4; for example, format 22 with the title
            // Clip gives Clip.mp4.
            string videoTitle = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", title, format == 5 || format == 34 ? "flv" : "mp4");

            return new HttpMediaItem(new Uri(link2, UriKind.Absolute), videoTitle, MediaType.Video);
        }
    }
}
