using System.Text.RegularExpressions;
using System.Net;

namespace Solbenex.PersistentMediaLibrary
{
    /// <summary>
    /// Turns the HTML fragments that feeds put into titles and descriptions into plain text.
    /// </summary>
    public static class HtmlHelper
    {
        private static readonly Regex lineBreakTags = new Regex(@"<\s*(br|/p|/div|/li)\b[^>]*>", RegexOptions.IgnoreCase);
        private static readonly Regex tags = new Regex(@"<[^>]*>");
        private static readonly Regex whitespace = new Regex(@"\s+");

        /// <summary>
        /// Removes every tag. Line-ending tags (br, end of p, div, li) become a space, so words on
        /// both sides stay apart. With decodeEntities, entities such as &amp;amp; become their
        /// characters; with collapseWhitespace, runs of whitespace become one space and the ends
        /// are trimmed. Null stays null.
        /// </summary>
        public static string StripTags(string html, bool decodeEntities, bool collapseWhitespace)
        {
            if (html == null)
                return null;

            string text = lineBreakTags.Replace(html, " ");
            text = tags.Replace(text, string.Empty);
            if (decodeEntities)
                text = WebUtility.HtmlDecode(text);
            if (collapseWhitespace)
                text = whitespace.Replace(text, " ").Trim();
            return text;
        }
    }
}
