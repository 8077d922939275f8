namespace LanviRo.Importers
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using Solbenex.Components.Common;

    /// <summary>
    /// Web helpers shared by the importers and the commands that read web pages.
    /// </summary>
    public static class ImporterUtilities
    {
        /// <summary>
        /// A GET request for the link that follows redirects, so ResponseUri gives the page finally
        /// reached.
        /// </summary>
        public static HttpWebRequest CreateWebRequest(Uri link)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(link);
            request.AllowAutoRedirect = true;
            request.UserAgent = "Mozilla/4.0 (compatible)";
            return request;
        }

        /// <summary>
        /// Sends the request asking for the given content type and returns the reply's text, read
        /// in the reply's character set (UTF-8 when it names none). A WebException is left to the
        /// caller, which can read the reply's status from it.
        /// </summary>
        public static string GetWebText(HttpWebRequest request, string contentType)
        {
            request.Accept = contentType;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                Encoding encoding = Encoding.UTF8;
                if (!string.IsNullOrEmpty(response.CharacterSet))
                {
                    try
                    {
                        encoding = Encoding.GetEncoding(response.CharacterSet);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// The text the named group of the pattern's first match holds, or null when the source is
        /// empty or nothing matches.
        /// </summary>
        public static string Parse(string source, string pattern, string groupName)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }
            Match match = Regex.Match(source, pattern);
            return match.Success ? match.Groups[groupName].Value : null;
        }

        /// <summary>
        /// A file name made from HTML-encoded text, such as a page title: entities are decoded and
        /// characters a file name cannot hold become '_'.
        /// </summary>
        public static string SanitizeHtmlEncoded(string text)
        {
            return PathUtility.MakeValidFileName(HttpUtility.HtmlDecode(text), "_");
        }
    }
}
