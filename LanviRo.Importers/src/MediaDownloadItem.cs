/*
 * Describes a download into an existing media entry. The bytes go to a system temporary file made
 * at construction, and RestoreFilename passes that file and the first free variant of DownloadPath
 * to the media's NewLocation, after creating the target folder. On any failure, RestoreFilename
 * logs, deletes the temporary file and rethrows, while DeleteTempFile itself only logs errors.
 */
namespace LanviRo.Importers
{
    using System;
    using System.IO;
    using Solbenex.Components.Common;
    using Solbenex.PersistentMediaLibrary;
    using Solbenex.Repository;

    public class MediaDownloadItem : IDownloadItem
    {
        public MediaDownloadItem(IMedia media, Uri sourceUri, string downloadPath)
        {
            this.Media = media;
            this.SourceUri = sourceUri;
            this.DownloadPath = downloadPath;
            // Path.GetTempFileName also creates an empty file, so the temporary file exists from
            // construction on.
            this.TempFilename = Path.GetTempFileName();
        }

        public Uri SourceUri
        {
            get;
            private set;
        }
        public string DownloadPath
        {
            get;
            private set;
        }

        public ImportType ImportType { get { return ImportType.MediaDownload; } }
        public string Filename { get { return Path.GetFileName(this.DownloadPath); } }
        public string Foldername { get { return Path.GetDirectoryName(this.DownloadPath); } }
        public IMedia Media { get; private set; }
        public string TempFilename { get; private set; }
        /// <summary>
        /// Read straight from the media, so Media must not be null when Type is read.
        /// </summary>
        public MediaType Type { get { return this.Media.Type; } }

        public void RestoreFilename(ImportKind importKind)
        {
            try
            {
                // Make sure the base download directory exists
                string destinationDir = Path.GetDirectoryName(this.DownloadPath);
                if (!Directory.Exists(destinationDir))
                {
                    Directory.CreateDirectory(destinationDir);
                }

                string filename = null;
                int index = 0;

                // Repeats while the temporary file still exists, and each pass tries the name for
                // the current index.
                do
                {
                    try
                    {
                        this.Media.AllowAutoDelete = importKind == ImportKind.Movie;
                        // The third argument is false only on the first attempt, index 0, and true
                        // for every retry.
                        filename = CommonFunctions.GetNextAvailableFileName(this.DownloadPath, index, (index > 0));
                        if (!File.Exists(filename))
                        {
                            this.Media.Status = MediaStatus.Updating;
                            this.Media.NewLocation(new Uri(filename), new Uri(this.TempFilename));
                        }
                        else
                        {
                            // A name already on disk moves on to the next index. In a do-while,
                            // continue still checks the loop condition, so the loop also stops if
                            // the temporary file has gone.
                            ++index;
                            continue;
                        }
                    }
                    catch (LocationExistsException)
                    {
                        // A LocationExistsException from NewLocation is handled the same way as a
                        // name already taken.
                        ++index;
                        continue;
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Default.WriteError(ex, "Unable to rename " + this.TempFilename + " to " + filename);
                        throw;
                    }
                } while (File.Exists(this.TempFilename));
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "MediaDownloadItem.RestoreFileName failed");
                // The temporary file is removed before the exception is rethrown, so a failed
                // restore leaves no leftover data.
                this.DeleteTempFile();
                throw;
            }
        }

        public void DeleteTempFile()
        {
            try
            {
                File.Delete(this.TempFilename);
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Unable to delete partial file: " + this.TempFilename);
            }
        }
    }
}
