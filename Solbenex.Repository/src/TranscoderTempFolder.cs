using System;
using System.IO;
using Solbenex.Components.Common;

namespace Solbenex.Repository
{
    /// <summary>
    /// The folder that transcoded copies are written to before they are copied onto a device.
    /// </summary>
    public static class TranscoderTempFolder
    {
        private const string FolderName = "LanviRo Transcoder";

        /// <summary>
        /// A folder under the user's temp folder; it is not created here.
        /// </summary>
        public static string GetPath()
        {
            return Path.Combine(Path.GetTempPath(), FolderName);
        }

        /// <summary>
        /// Deletes the folder with whatever transcoded copies are left in it. A file still in use
        /// keeps the folder; that is only logged.
        /// </summary>
        public static void Clean()
        {
            string path = GetPath();
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "TranscoderTempFolder.Clean");
            }
        }
    }
}
