/*
 * Copies a stream into a new file in a device folder. When the folder hands back a writable
 * stream, the data is copied straight into it. Otherwise the folder's WriteFile is used, either
 * with the source file's own path or with a temporary local file that the stream is first copied
 * into. If the direct copy fails, the partial device file is deleted and the exception is
 * rethrown.
 */
using System.IO;

using Solbenex.Components.Common;
using Solbenex.Components.Device;

namespace Solbenex.Components.DeviceUtilities
{
    public static class StreamUtility
    {
        public static void CopyStream(Stream sourceStream, long sourceLength, IMetadata metadata, IFolder sinkFolder, string sinkFileName, ProgressDelegate progress)
        {
            // A seekable source replaces the given length with the bytes left from its current
            // position: length 100 at position 30 gives 70.
            sourceLength = sourceStream.CanSeek ? sourceStream.Length - sourceStream.Position : sourceLength;
            Stream sinkStream;
            if (metadata == null)
                sinkStream = sinkFolder.CreateFile(sinkFileName, sourceLength, FileFormat.Unknown);
            else
                sinkStream = sinkFolder.CreateFile(sinkFileName, sourceLength, metadata);

            if (sinkStream != null)
            {
                try
                {
                    using (sinkStream)
                        Solbenex.Components.Common.StreamUtility.CopyStream(sourceStream, sinkStream, sourceLength, progress);
                }
                catch (System.Exception)
                {
                    IFile file = sinkFolder.GetFile(sinkFileName);
                    if (file != null)
                        file.Delete();
                    throw;
                }
                return;
            }

            // we don't have a way of setting the stream so copy via a temp file
            FileStream fileStream = sourceStream as System.IO.FileStream;
            // A file stream is written by its path, so the device receives the whole file on disk
            // rather than starting from the stream's current position.
            if (fileStream != null)
                sinkFolder.WriteFile(fileStream.Name, sinkFileName, progress);
            else
            {
                // copy into a temp file
                string tempfile = System.IO.Path.GetTempFileName();
                try
                {
                    // Progress is split between two sub-reporters, one for the copy into the temp
                    // file and one for the upload to the device.
                    SubProgressFactory subFactory = new SubProgressFactory(progress, 2);
                    FileStream tempStream = new FileStream(tempfile, FileMode.Create, FileAccess.Write, FileShare.Read);
                    try
                    {
                        try
                        {
                            SubProgress subProgress = subFactory.Create();
                            Solbenex.Components.Common.StreamUtility.CopyStream(sourceStream, tempStream, sourceLength, subProgress.OnProgress);
                        }
                        catch (System.Exception)
                        {
                            // close the stream, delete the temp file
                            tempStream.Dispose();
                            // Setting tempStream to null keeps the finally block from disposing it
                            // a second time.
                            tempStream = null;
                            File.Delete(tempfile);
                            throw;
                        }
                    }
                    finally
                    {
                        if (tempStream != null)
                            tempStream.Dispose();
                    }

                    // copy temp file onto device
                    if (File.Exists(tempfile))
                    {
                        SubProgress subProgress = subFactory.Create();
                        sinkFolder.WriteFile(tempfile, sinkFileName, subProgress.OnProgress);
                    }
                }
                finally
                {
                    // The temp file is removed whichever way the method leaves; deleting a file
                    // that is already gone does not throw.
                    File.Delete(tempfile);
                }
            }
        }
    }
}
