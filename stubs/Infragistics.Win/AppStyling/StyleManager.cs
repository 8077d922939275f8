// Stand-in for Infragistics.Win.AppStyling.StyleManager (NetAdvantage WinForms): loads the
// application style library that themes the library's controls. The style data is read and kept;
// the controls here take their look from their own appearances, so it does not change them.
using System.IO;

namespace Infragistics.Win.AppStyling
{
    public static class StyleManager
    {
        /// <summary>
        /// The bytes of the style library loaded last, or null.
        /// </summary>
        internal static byte[] LoadedStyle { get; private set; }

        /// <summary>
        /// Reads the whole style library from the stream before returning.
        /// </summary>
        public static void Load(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                LoadedStyle = copy.ToArray();
            }
        }
    }
}
