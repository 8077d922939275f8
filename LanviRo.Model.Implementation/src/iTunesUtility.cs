/*
 * Locates the iTunes XML library file and reads its last write time, running each step inside
 * CommonFunctions.Try.
 */
using System;
using System.IO;

using Solbenex.Components.Common;
using Solbenex.Components.iTunes;

namespace LanviRo.Model.Implementation
{
    public static class iTunesUtility
    {
        public static string GetXmlLibraryFilePathFromITunes()
        {
            string filePath = null;

            CommonFunctions.Try(() =>
            {
                filePath = XmlLibrary.GetXmlLibraryFilePathFromITunes();
                // The located path is stored in user preferences, which is where
                // TryGetXmlLibraryFileModDate reads it from.
                DtModel.Instance.UserPreferences.iTunesXmlFilePath = filePath;
                DtModel.Instance.UserPreferences.SaveAndNotifyIfDirty();
            });

            return filePath;
        }

        public static DateTime TryGetXmlLibraryFileModDate()
        {
            // Stays MinValue when no path is saved or the file is absent, because File.Exists
            // returns false for a null path.
            DateTime modDate = DateTime.MinValue;
            CommonFunctions.Try(() =>
            {
                string xmlFile = DtModel.Instance.UserPreferences.iTunesXmlFilePath;
                if (File.Exists(xmlFile))
                {
                    modDate = File.GetLastWriteTime(xmlFile);
                }
            });
            return modDate;
        }
    }
}
