/*
 * Static helpers that copy media into a sink repository, transcoding first when the repository
 * asks for it. They also read metadata, build database and file names, strip characters from
 * names, delete media in batches and find an album shared by several items. On the insert path,
 * GetTranscodeProfile clamps the repository's profile to the source, TranscodeForRepository writes
 * a temporary file through TranscodeMedia (or System.Drawing for images), and the result is
 * inserted and then deleted. Metadata reading uses the transcoder, TagLib or image decoding,
 * chosen by media type. TranscodeProgressAdapter turns the caller's progress callback into the
 * transcoder's continue-or-cancel callback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using Solbenex.Components.Common;
using Solbenex.Components.DeviceUtilities;
using Solbenex.Components.Transcode;
using Solbenex.PersistentMediaLibrary;
using TagLib;

using Solbenex.Components.DeviceAdapters;
using Solbenex.Components.Device;
using LanviRo.PodcastClient;
using FileFormat = Solbenex.Components.Common.FileFormat;
using ImageEncoding = Solbenex.Components.Common.ImageEncoding;
using AudioEncoding = Solbenex.Components.Common.AudioEncoding;

namespace Solbenex.Repository
{
    public class Utilities
    {
        public static string GetDatabaseFilename(IMediaRepository repository, string extension)
        {
            // Device repositories are named by serial number and other repositories by their ID,
            // so both kinds get a file name from the same overload.
            IDeviceInformation info = repository as IDeviceInformation;
            string deviceSerial = (info != null) ? info.SerialNumber : repository.ID;

            return GetDatabaseFilename(deviceSerial, extension);
        }

        public static string GetDatabaseFilename(string deviceSerial, string extension)
        {
            // A serial made of exactly two parts joined by Hardware.VolumeIDSeparator keeps only
            // the second part; a serial that splits into any other number of parts is used whole.
            if (deviceSerial.IndexOf(Hardware.VolumeIDSeparator) != -1)
            {
                string[] serialNumberParts = deviceSerial.Split(new string[] { Hardware.VolumeIDSeparator }, StringSplitOptions.None);
                if (serialNumberParts.Length == 2)
                {
                    deviceSerial = serialNumberParts[1];
                }
            }

            // The serial is run through MakeValidFileName with "_" as the replacement, and the
            // extension is then added or replaced by Path.ChangeExtension.
            return Path.ChangeExtension(PathUtility.MakeValidFileName(deviceSerial, "_"), extension);
        }

        //For tack migration
        public static string GetOldDatabaseFilename(IMediaRepository repository, string extension)
        {
            // This builds the earlier naming scheme so existing databases can be found. Non-device
            // repositories have no such name, so the method returns null for them.
            IDeviceInformation info = repository as IDeviceInformation;
            if (info == null)
            {
                return null;
            }

            string volumeSeparator = Hardware.VolumeIDSeparator;
            string deviceSerial = info.SerialNumber;

            // This is the reverse of the current scheme. With the separator, the first part is
            // used. Without it, the repository ID is used instead of the serial.
            if (deviceSerial.IndexOf(volumeSeparator) != -1)
            {
                string[] serialNumberParts = deviceSerial.Split(new string[] { volumeSeparator }, StringSplitOptions.None);
                if (serialNumberParts.Length == 1)
                {
                    return null;
                }

                deviceSerial = serialNumberParts[0];
            }
            else
            {
                deviceSerial = repository.ID;
            }

            deviceSerial = PathUtility.MakeValidFileName(deviceSerial, "_");

            return Path.ChangeExtension(deviceSerial, extension);
        }

        public static IMedia InsertMedia(IMedia media, IMediaRepository sinkRepository, ProgressDelegate progress)
        {
            bool requiresTranscode = sinkRepository.RequiresTranscode(media);
            // The count sets how many SubProgress slices share the caller's progress. The private
            // overload creates them in order: one for the transcode when needed, then one for the
            // insert.
            int subProgressCount = 1; // Add 1 for insert

            if (requiresTranscode)
            {
                ++subProgressCount; // add 1 for transcode
            }

            SubProgressFactory subProgressFactory = new SubProgressFactory(progress, subProgressCount);
            return InsertMedia(media, sinkRepository, requiresTranscode, subProgressFactory);
        }

        public static IMedia InsertMediaSansTranscode(IMedia media, IMediaRepository sinkRepository, ProgressDelegate progress)
        {
            // A single slice is enough because the private overload is told to skip the transcode,
            // so only the insert reports progress.
            SubProgressFactory subProgressFactory = new SubProgressFactory(progress, 1);
            return InsertMedia(media, sinkRepository, false, subProgressFactory);
        }

        private static IMedia InsertMedia(IMedia media, IMediaRepository sinkRepository, bool requiresTranscode, SubProgressFactory subProgressFactory)
        {
            // Protected media is rejected before any transcode or temporary file work starts.
            if (media.Protected)
            {
                throw new ProtectedMediaException();
            }

            IMedia mediaToInsert = media;
            IMedia transcodedMedia = null;
            if (requiresTranscode)
            {
                SubProgress subProgress = subProgressFactory.Create();
                // The insert then works on the transcoded temporary media, whose file name carries
                // the profile's extension, rather than on the source.
                transcodedMedia = TranscodeForRepository(media, sinkRepository, subProgress.OnProgress);
                mediaToInsert = transcodedMedia;
            }

            try
            {
                SubProgress subProgress = subProgressFactory.Create();
                // The file name passed here comes from the media actually being inserted, so a
                // transcoded copy keeps its new extension on the device.
                IMedia insertedMedia = sinkRepository.Insert(mediaToInsert, mediaToInsert.FileName, subProgress.OnProgress);

                return insertedMedia;
            }
            finally
            {
                // The temporary transcoded media is deleted whether the insert returns or throws.
                // The source media is never deleted here.
                if (transcodedMedia != null)
                {
                    transcodedMedia.Delete();
                }
            }
        }

        public static void CopyMutableMetadata(IMedia fromMedia, IMedia toMedia)
        {
            // Proxy targets go through ProxyUtility and return early, so the Save call at the end
            // of this method is not reached for them.
            ProxyMedia toProxyMedia = toMedia as ProxyMedia;
            if (toProxyMedia != null)
            {
                ProxyUtility.CopyMutableMetadataHack(fromMedia, toProxyMedia);
                return;
            }

            // Rating and last play position are always overwritten. Play count and last play date
            // only move forward: with 5 plays on the target and 3 on the source, the target keeps
            // 5.
            toMedia.Rating = fromMedia.Rating;
            // this logic is to support apps which might not have PlayCount yet.
            if (toMedia.PlayCount < fromMedia.PlayCount)
            {
                toMedia.PlayCount = fromMedia.PlayCount;
            }
            toMedia.LastPlayPosition = fromMedia.LastPlayPosition;

            if (toMedia.LastPlayDate < fromMedia.LastPlayDate)
            {
                toMedia.LastPlayDate = fromMedia.LastPlayDate;
            }

            toMedia.Save();
        }

        /// <summary>
        /// Restores tags on a transcoded audio file from the source media. Any exception, including
        /// from opening or saving either file, is caught and ignored, so tagging never makes the
        /// transcode fail.
        /// </summary>
        private static void AddID3Tags(IMedia original, string dstFilePath)
        {
            try
            {
                using (Stream stream = original.OpenRead())
                {
                    // With no readable source stream, the destination file is left untouched.
                    if (stream != null)
                    {
                        //Old tags that were transcoded, get a tag reference.
                        TagLib.File srcFile = TagLib.File.Create(new TagLibStreamAbstraction(original.FileName, stream));

                        //The newly transcoded file.
                        TagLib.File dstFile = TagLib.File.Create(dstFilePath);

                        // Copy old tags onto the new file first.
                        srcFile.Tag.CopyTo(dstFile.Tag, true);

                        //If the old file has tag pictures, use those.
                        if (srcFile.Tag.Pictures.Length > 0)
                        {
                            // Pictures embedded in the source win. The thumbnail fallback below is
                            // used only when the source has none.
                            dstFile.Tag.Pictures = srcFile.Tag.Pictures;
                        }
                        else
                        {
                            // Get the thumbnail if one exists.
                            using (Thumbnail thumbnail = original.GetThumbnail(null))
                            {
                                // If we found one different from the default thumbnail, 
                                // save it to tags.
                                if (!thumbnail.SameImage(Thumbnailer.Instance.GetDefaultForMedia(original.Type)))
                                {
                                    // A thumbnail is embedded only if it differs from the default
                                    // image for this media type, and it is stored as a JPEG front
                                    // cover.
                                    IPicture art = new Picture(thumbnail.GetBytes(System.Drawing.Imaging.ImageFormat.Jpeg));
                                    art.MimeType = "image/jpeg";
                                    art.Type = PictureType.FrontCover;

                                    dstFile.Tag.Pictures = new[] { art };
                                }
                            }
                        }

                        dstFile.Save();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        public static UInt64 EstimateSizeAfterInsert(IMedia media, IMediaRepository sinkRepository)
        {
            // The estimate starts at the source size and changes only when the sink requires a
            // transcode.
            UInt64 destinationSize = media.Size;
            if (sinkRepository.RequiresTranscode(media))
            {
                IMetadata metadata = media.Metadata;
                Profile profile = GetTranscodeProfile(media, sinkRepository);
                if (profile == null)
                {
                    // With no usable profile, the media cannot be transcoded, so the estimate is
                    // 0.
                    destinationSize = 0;
                }
                else if (media.Type == MediaType.Image)
                {
                    // Pixelspace can be smaller after transcode
                    int metadataSize = metadata.ImageMetadata.Width * metadata.ImageMetadata.Height;
                    int imageSize = profile.ImageSettings.FrameWidth * profile.ImageSettings.FrameHeight;
                    // The source size is scaled by the ratio of pixel counts. For example, a
                    // 4,000,000-byte 2000x1000 image with a 1000x500 frame gives 500,000/2,000,000
                    // × 4,000,000 = 1,000,000.
                    destinationSize = (UInt64)(((double)imageSize / (double)metadataSize) * (double)destinationSize);
                }
                else
                {
                    // Size can be smaller after transcode
                    int bitRate = profile.VideoSettings.AverageBitrate ?? profile.AudioSettings.Bitrate ?? 0;
                    // The video bitrate is preferred, then the audio bitrate. If the duration or
                    // the bitrate is not positive, the source size is kept.
                    if (metadata.Duration.Ticks > 0 && bitRate > 0)
                    {
                        destinationSize = (UInt64)((metadata.Duration.Seconds * bitRate) / 8d);
                    }
                }
            }

            return destinationSize;
        }

        public static Profile GetTranscodeProfile(IMedia media, IMediaRepository repository)
        {
            // The profile object returned by the repository is modified below and then returned.
            Profile profile = repository.GetTranscodeProfile(media);
            if (profile == null)
            {
                return null;
            }

            // set any size/quality attributes to the minimum of what we have and what is defined in the profile.
            if (media.Type == MediaType.Video)
            {
                IMetadata metadata = media.Metadata;
                IVideoMetadata videoMetadata = metadata.VideoMetadata;

                VideoSettings videoSettings = profile.VideoSettings;

                // The frame shrinks to the source size only when both source dimensions are
                // positive and both are smaller than the profile's. Example: a 640x360 source with
                // a 1280x720 profile becomes 640x360, while 640x800 leaves the frame as it is.
                if (videoMetadata.Width > 0 && videoMetadata.Height > 0 &&
                    videoMetadata.Width < videoSettings.FrameWidth && videoMetadata.Height < videoSettings.FrameHeight)
                {
                    videoSettings.FrameWidth = videoMetadata.Width;
                    videoSettings.FrameHeight = videoMetadata.Height;
                }

                // The stream's own bitrate is preferred over the container's. Math.Min means the
                // profile's bitrate is lowered, never raised.
                if (videoMetadata.AverageBitrate > 0)
                {
                    videoSettings.AverageBitrate = Math.Min((int)videoMetadata.AverageBitrate, videoSettings.AverageBitrate ?? 0);
                }
                else if (metadata.AverageBitrate > 0)
                {
                    videoSettings.AverageBitrate = Math.Min((int)metadata.AverageBitrate, videoSettings.AverageBitrate ?? 0);
                }
            }
            else if (media.Type == MediaType.Audio)
            {
                IMetadata metadata = media.Metadata;
                IAudioMetadata audioMetadata = metadata.AudioMetadata;

                AudioSettings audioSettings = profile.AudioSettings;

                // Example: a source bitrate of 128000 with a profile bitrate of 192000 sets the
                // profile to 128000.
                if (audioMetadata.Bitrate > 0)
                {
                    audioSettings.Bitrate = Math.Min((int)audioMetadata.Bitrate, audioSettings.Bitrate ?? 0); ;
                }
            }
            else if (media.Type == MediaType.Image)
            {
                IMetadata metadata = media.Metadata;
                IImageMetadata imageMetadata = metadata.ImageMetadata;

                ImageSettings imageSettings = profile.ImageSettings;

                // Images use the same rule as video but without the positive-size check, and only
                // when both dimensions are smaller.
                if (imageMetadata.Width < imageSettings.FrameWidth && imageMetadata.Height < imageSettings.FrameHeight)
                {
                    imageSettings.FrameWidth = imageMetadata.Width;
                    imageSettings.FrameHeight = imageMetadata.Height;
                }
            }

            return profile;
        }

        private static IMedia TranscodeForRepository(IMedia media, IMediaRepository repository, ProgressDelegate progress)
        {
            Profile profile = GetTranscodeProfile(media, repository);
            if (profile == null)
            {
                // A null profile means the sink cannot take this media.
                throw new UnsupportedMediaType();
            }

            // The temporary folder is created on demand. ShutdownTranscoder cleans it later.
            string tmpFolder = TranscoderTempFolder.GetPath();
            if (!Directory.Exists(tmpFolder))
            {
                Directory.CreateDirectory(tmpFolder);
            }

            string extension = profile.GetFileExtension();
            string fileName = Path.ChangeExtension(media.FileName, extension);
            string dstFilePath;
            // ASCII names keep the source name with the new extension. Other names get a GUID plus
            // that extension inside the same folder.
            if (PathUtility.IsAsciiString(fileName))
            {
                dstFilePath = Path.Combine(tmpFolder, fileName);
            }
            else
            {
                // Input filename don't give us the name of any file on the device
                // so using Guid for output.
                dstFilePath = Path.ChangeExtension(Path.Combine(tmpFolder, Guid.NewGuid().ToString()), extension);
            }

            IMetadata metadata = media.Metadata;

            if (media.Type == MediaType.Image)
            {
                using (Stream stream = media.OpenRead())
                {
                    // Only these four encodings can be written. Any other profile encoding throws
                    // before the image is decoded.
                    Dictionary<ImageEncoding, ImageFormat> encodingMap = new Dictionary<ImageEncoding, ImageFormat>();
                    encodingMap[ImageEncoding.Jpeg] = ImageFormat.Jpeg;
                    encodingMap[ImageEncoding.Gif] = ImageFormat.Gif;
                    encodingMap[ImageEncoding.Png] = ImageFormat.Png;
                    encodingMap[ImageEncoding.Bmp] = ImageFormat.Bmp;

                    ImageFormat format;
                    if (!encodingMap.TryGetValue(profile.ImageSettings.Encoding, out format))
                    {
                        throw new Exception(); // this shouldn't happen, but just want to be safe.
                    }

                    Image image = new Bitmap(stream);

                    // The image is resized only when both frame dimensions are positive and the
                    // image is larger than the frame in either dimension. Smaller images are saved
                    // at their own size.
                    if (profile.ImageSettings.FrameWidth > 0 && profile.ImageSettings.FrameHeight > 0)
                    {
                        if (image.Width > profile.ImageSettings.FrameWidth || image.Height > profile.ImageSettings.FrameHeight)
                        {
                            image = CommonFunctions.ResizeImage(image, new Size(profile.ImageSettings.FrameWidth, profile.ImageSettings.FrameHeight));
                        }
                    }

                    image.Save(dstFilePath, format);
                }
            }
            else
            {
                TranscodeMedia(metadata, media, dstFilePath, profile, progress);
            }

            // Podcast sources keep their podcast wrapper, so the temporary media still exposes the
            // podcast data.
            IPodcastMedia podcastMedia = media as IPodcastMedia;
            if (podcastMedia == null)
            {
                return new TranscodedMedia(dstFilePath, media);
            }

            return new PodcastTranscodedMedia(podcastMedia, dstFilePath);
        }

        public static void TranscodeMedia(IMetadata metadata, IMedia media, string destFilePath, Profile profile, ProgressDelegate progress)
        {
            // The adapter turns any exception from the caller's progress callback into a cancel
            // signal for the transcoder.
            TranscodeProgressAdapter adapter = new TranscodeProgressAdapter(progress);

            Transcoder transcoder = new Transcoder();
            try
            {
                // The source is read directly from a local ASCII path if possible. Otherwise an
                // http source is downloaded to a GUID-named temporary file, and any other source
                // is streamed.
                if (TranscoderCanUseFilePath(media))
                {
                    transcoder.Transcode(metadata, media.Location.LocalPath, destFilePath, profile, adapter.OnProgress);
                }
                else if (media.CanLocate && media.Location.Scheme == "http")
                {
                    WebClient webClient = new WebClient();
                    string tempFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + Path.GetExtension(media.FileName));
                    webClient.DownloadFile(media.Location, tempFilePath);
                    transcoder.Transcode(metadata, tempFilePath, destFilePath, profile, adapter.OnProgress);
                    System.IO.File.Delete(tempFilePath);
                }
                else
                {
                    using (Stream sourceStream = media.OpenRead())
                    {
                        if (sourceStream == null)
                        {
                            // A null stream is turned into an exception here, which the catch
                            // below reports as a TranscoderException.
                            throw new NullReferenceException("sourceStream");
                        }

                        transcoder.Transcode(metadata, sourceStream, destFilePath, profile, adapter.OnProgress);
                    }
                }

                if (media.Type == MediaType.Audio)
                {
                    // Only audio gets its tags and artwork copied onto the new file.
                    AddID3Tags(media, destFilePath);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including tag copying that escapes AddID3Tags, is logged and
                // rethrown as TranscoderException. The original exception survives only in the
                // log.
                ErrorLog.Default.WriteError(ex, "TranscodeMedia");
                throw new TranscoderException();
            }
        }

        public static void CopyMedia(IMedia media, string filePath, ProgressDelegate progress)
        {
            // Missing parent folders are created. FileMode.Create replaces any existing file at
            // the path.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            using (Stream srcStream = media.OpenRead())
            {
                using (Stream dstStream = System.IO.File.Open(filePath, FileMode.Create, FileAccess.Write))
                {
                    // The media's Size is passed as the expected length for progress reporting.
                    Solbenex.Components.Common.StreamUtility.CopyStream(srcStream, dstStream, (long)media.Size, progress);
                }
            }
        }

        public static void CopyMedia(IMedia media, IFolder sinkFolder, string sinkFileName, ProgressDelegate progress)
        {
            using (Stream srcStream = media.OpenRead())
            {
                // The metadata travels with the stream so the device folder receives it along with
                // the bytes. CopyResource below passes null because a resource has no metadata.
                Solbenex.Components.DeviceUtilities.StreamUtility.CopyStream(srcStream, (long)media.Size, media.Metadata, sinkFolder, sinkFileName,
                                                      progress);
            }
        }

        public static void CopyResource(IResource resource, IFolder sinkFolder, string sinkFileName, ProgressDelegate progress)
        {
            using (Stream srcStream = resource.OpenRead())
            {
                Solbenex.Components.DeviceUtilities.StreamUtility.CopyStream(srcStream, (long)resource.Size, null, sinkFolder, sinkFileName, progress);
            }
        }

        public static IMetadata GetMetadata(IMedia media)
        {
            // An empty Metadata is returned when the media cannot be read, its type is not video,
            // audio or image, or any step throws.
            IMetadata metadata = new Metadata();

            try
            {
                if (media.CanRead)
                {
                    switch (media.Type)
                    {
                        case MediaType.Video:
                            metadata = GetMetadataFromTranscoder(media);
                            break;

                        case MediaType.Audio:
                            metadata = GetMetadataFromTranscoder(media);
                            // Audio starts from the transcoder's metadata. Library media that are
                            // not podcasts then get their stored library data applied. Every other
                            // audio item has tags read by TagLib from a second stream.
                            if (media is PLMedia && !(media is PLPodcastMedia))
                            {
                                PLImporterUtil.ApplyExistingMetadata(((PLMedia)media).MediaData, metadata);
                            }
                            else
                            {
                                using (Stream stream = media.OpenRead())
                                {
                                    PLImporterUtil.SetMetadataFromTagLib(stream, media.FileName, metadata);
                                }
                            }
                            break;

                        case MediaType.Image:
                            metadata = GetMetadataFromImage(media);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Repository.Utilities.GetMetadata()");
            }

            return metadata;
        }

        private static IMetadata GetMetadataFromTranscoder(IMedia media)
        {
            IMetadata metadata = new Metadata();

            try
            {
                Transcoder transcoder = new Transcoder();
                // The source is chosen the same way as in TranscodeMedia: local ASCII path,
                // downloaded http copy, or stream.
                if (TranscoderCanUseFilePath(media))
                {
                    metadata = transcoder.GetMetadata(media.Location.LocalPath);
                }
                else if (media.CanLocate && media.Location.Scheme == "http")
                {
                    WebClient webClient = new WebClient();
                    string tempFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + Path.GetExtension(media.FileName));
                    webClient.DownloadFile(media.Location, tempFilePath);
                    metadata = transcoder.GetMetadata(tempFilePath);
                    System.IO.File.Delete(tempFilePath);
                }
                else
                {
                    using (Stream sourceStream = media.OpenRead())
                    {
                        metadata = transcoder.GetMetadata(sourceStream, media.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Fall back to metadata derived from the file extension.
                ErrorLog.Default.WriteError(ex, "Transcoder failed to get metadata for: " + media.Id);
                // If the transcoder threw, metadata is still the empty object created above, so
                // only the type and file format derived from the extension are filled in.
                FixMetadata(media, metadata);
            }

            return metadata;
        }

        private static void FixMetadata(IMedia media, IMetadata metadata)
        {
            // GetExtension keeps the dot, so the value looks like ".mp3". A name without an
            // extension leaves the metadata unchanged.
            string ext = Path.GetExtension(media.FileName);
            if (!String.IsNullOrEmpty(ext))
            {
                metadata.Type = PathUtility.GetMediaType(ext);
                metadata.FileFormat = PathUtility.GetFileFormat(ext);
                if (metadata.Type == MediaType.Audio &&
                    metadata.FileFormat == Solbenex.Components.Common.FileFormat.MP3) // works for Podcast or regular type
                {
                    metadata.AudioMetadata.Encoding = AudioEncoding.MP3;
                }
            }
        }

        private static IMetadata GetMetadataFromImage(IMedia media)
        {
            IMetadata metadata = new Metadata();

            metadata.Type = MediaType.Image;

            IImageMetadata imageMetadata = metadata.ImageMetadata;

            if (MediaUtil.IsExistingFile(media))
            {
                // The title is the file name only for media backed by an existing file. Other
                // images keep an unset title.
                metadata.Title = Path.GetFileName(MediaUtil.GetFile(media));
            }

            using (Stream stream = media.OpenRead())
            {
                Image image = Image.FromStream(stream);
                // The format comes from the decoded image data, not from the file extension.
                // Formats other than these four leave FileFormat and Encoding unset.
                ImageFormat format = image.RawFormat;

                if (format.Equals(ImageFormat.Jpeg))
                {
                    metadata.FileFormat = Solbenex.Components.Common.FileFormat.JPG;
                    imageMetadata.Encoding = ImageEncoding.Jpeg;
                }
                else if (format.Equals(ImageFormat.Gif))
                {
                    metadata.FileFormat = Solbenex.Components.Common.FileFormat.GIF;
                    imageMetadata.Encoding = ImageEncoding.Gif;
                }
                else if (format.Equals(ImageFormat.Png))
                {
                    metadata.FileFormat = Solbenex.Components.Common.FileFormat.PNG;
                    imageMetadata.Encoding = ImageEncoding.Png;
                }
                else if (format.Equals(ImageFormat.Bmp))
                {
                    metadata.FileFormat = Solbenex.Components.Common.FileFormat.BMP;
                    imageMetadata.Encoding = ImageEncoding.Bmp;
                }

                imageMetadata.Width = image.Width;
                imageMetadata.Height = image.Height;
                // Pixel aspect ratio is horizontal over vertical DPI, for example 72/72 = 1.
                // Display aspect ratio is width over height, for example 1920/1080 ≈ 1.78.
                imageMetadata.PixelAspectRatio = image.HorizontalResolution / image.VerticalResolution;
                imageMetadata.DisplayAspectRatio = (float)image.Width / (float)image.Height;
            }

            return metadata;
        }

        private static bool TranscoderCanUseFilePath(IMedia media)
        {
            bool useFilePath = false;

            // A direct path is used only for locatable, local, existing files whose path is all
            // ASCII. Otherwise callers fall back to downloading or streaming.
            if (media.CanLocate && media.Location.IsFile && System.IO.File.Exists(media.Location.LocalPath))
            {
                // If the user has added an existing file by it's path, we use it in its present place.
                useFilePath = PathUtility.IsAsciiString(media.Location.LocalPath);
            }

            return useFilePath;
        }

        public static string ZeroOutCreationDateInMediaId(string mediaId)
        {
            string updatedMediaId = mediaId;

            // The media id can end with a numeric creation date after the last '.', which is replaced by 0
            int index = updatedMediaId.LastIndexOf('.');
            // Examples: "abc.1234" becomes "abc.0". "abc.mp3", "abc." and an ID with no dot are
            // returned unchanged. Any text after the last dot that parses as a long, including
            // "-5", is replaced.
            if (index >= 0)
            {
                long date;
                bool validDate = long.TryParse(updatedMediaId.Substring(index + 1), out date);

                if (validDate)
                {
                    updatedMediaId = updatedMediaId.Substring(0, index) + ".0";
                }
            }

            return updatedMediaId;
        }

        public static string GenerateFileName(IMedia media, FileFormat fileFormat)
        {
            // The extension is taken from the media type and the given format, and it replaces any
            // extension the file name already has.
            string extension = PathUtility.GetFileExtension(media.Type, fileFormat);
            return Path.ChangeExtension(media.FileName, extension);
        }

        public static string GenerateFileName(IMedia media)
        {
            string fileName = media.FileName;
            // A name that already has an extension is kept. Only names without one are built from
            // the metadata's file format.
            if (String.IsNullOrEmpty(Path.GetExtension(fileName)))
            {
                fileName = GenerateFileName(media, media.Metadata.FileFormat);
            }
            return fileName;
        }

        // strips invalid file name chars based on OS, keeps '/' and '\\'
        public static string StripInvalidPathChars(string path, string charsToStrip)
        {
            // When charsToStrip is null or empty, the OS invalid file-name characters are stripped
            // instead. In both cases '/' and '\\' survive.
            if (string.IsNullOrEmpty(charsToStrip))
            {
                return StripInvalidPathChars(path);
            }
            else
            {
                return StripInvalidPathChars(path, charsToStrip.ToCharArray());
            }
        }

        // strips invalid file name chars based on OS
        private static string StripInvalidPathChars(string path)
        {
            return StripInvalidPathChars(path, Path.GetInvalidFileNameChars());
        }

        // strips chars from provided array, except path separators
        private static string StripInvalidPathChars(string path, char[] charsToStrip)
        {
            // Removing the separators from the list keeps directory structure intact, even when
            // the caller asked for them to be stripped.
            List<char> charList = new List<char>(charsToStrip);
            charList.Remove('/');
            charList.Remove('\\');

            return StripChars(path, charList.ToArray());
        }

        public static string SanitizePlaylistName(string playlistName)
        {
            // Weak play list sanitizing just removes invalid path characters based on the OS.  On
            // Windows computers this will not include those characters the player does not support. 
            string cleanName = StripInvalidPathChars(playlistName);
            // Example: "Rock & Roll" becomes "Rock  Roll" with two spaces, because '&' is removed
            // without replacement.
            cleanName = StripInvalidPlaylistChars(cleanName);
            return cleanName;
        }

        public static string StripInvalidPlaylistChars(string playlistName)
        {
            // ampersand is very expensive to the player memory. Rather than strip it out, we have a fix
            // on the player, but playlistviewer also needs to strip the ampersand unfortunately
            return StripInvalidPathChars(playlistName, new char[] { '&' });
        }

        // batch operation to delete a list of Media
        public static List<IMedia> BatchDeleteMedia(IList<IMedia> mediaList, DeleteMediaProgress progress)
        {
            List<IMedia> deleteOKList = new List<IMedia>();
               
            // Progress is reported for every item, including ones whose delete threw. The count is
            // 1-based, so the last call reports total of total.
            for (int i = 0; i < mediaList.Count; i++)
            {
                IMedia media = mediaList[i];
                try
                {
                    media.Delete();
                    // Only items whose Delete returned are in the result, so callers can compare
                    // it with the input to find failures.
                    deleteOKList.Add(media);
                }
                catch (Exception)
                {
                    // skip undeletable media 
                }

                if (progress != null)
                {
                    progress(media, i + 1, mediaList.Count);
                }
            }
            return deleteOKList;
        }

        protected static string StripChars(string value, char[] charsToStrip)
        {
            // Each character is checked against the strip list with a linear search, and kept
            // characters stay in their original order.
            StringBuilder builder = new StringBuilder(value.Length);
            char c;

            for (int i = 0; i < value.Length; i++)
            {
                c = value[i];
                if (!Contains(charsToStrip, c))
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }

        protected static List<char> GetInvalidFileNameChars()
        {
            List<char> invalidChars = new List<char>();

            // Unlike StripInvalidPathChars, this list also contains '/' and '\\' when the OS
            // reports them as invalid.
            invalidChars.AddRange(Path.GetInvalidFileNameChars());

            // in addition to all the OS path chars disallowed, we include '&' as disallowed.  '&' can
            // literally consume all memory on the player.  '&' need not be literal in the future if we can
            // always ensure proper escaping. 
            invalidChars.Add('&');

            return invalidChars;
        }

        public static bool Contains(char[] charArray, char c)
        {
            return Find(charArray, c) >= 0;
        }

        public static int Find(char[] charArray, char c)
        {
            // Returns the first matching index, or -1 when the character is absent or the array is
            // empty.
            int index = -1;

            for (int i = 0; i < charArray.Length; i++)
            {
                if (charArray[i] == c)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        public static void ShutdownTranscoder()
        {
            // The transcoder is terminated before its temporary folder is cleaned.
            Transcoder.Terminate();
            TranscoderTempFolder.Clean();
        }

        public static IAlbum GetCommonAlbum(IList<IMedia> mediaList)
        {
            if (mediaList.Count == 0)
            {
                return null;
            }

            if (mediaList.Count == 1)
            {
                // For a single item, its album is returned as is, even when it is null.
                return mediaList[0].AlbumData;
            }

            // Multiple items
            IAlbum[] album = new IAlbum[mediaList.Count];
            bool matches = false;

            for (int i = 0; i < mediaList.Count; i++)
            {
                album[i] = mediaList[i].AlbumData;
                if (album[i] == null)
                {
                    return null; // no album for this entry
                }
                if (i > 0)
                {
                    // Only neighbours are compared, which is enough because equality carries along
                    // the list. With IDs A, A, B the check fails at the third item and null is
                    // returned. A null album anywhere also returns null.
                    matches = (album[i - 1].AlbumId == album[i].AlbumId);
                    if (!matches)
                    {
                        return null; // no album in common
                    }
                }
            } // for

            // The first item's AlbumData is read again here instead of using the value stored in
            // the array.
            return mediaList[0].AlbumData;
        }

        internal static void CopyAlbumArtwork(IAlbum source, IAlbum target)
        {
            if (target != null && source != null && source.Artwork != null)
            {
                try
                {
                    // Artwork is copied only when the target has none or the source's artwork is
                    // newer. Failures are logged and not thrown.
                    if (target.Artwork == null || target.Artwork.ModificationDate < source.Artwork.ModificationDate)
                    {
                        target.CopyArtwork(source.Artwork, null);
                    }
                }
                catch (Exception e)
                {
                    ErrorLog.Default.WriteError(e, "Failed to copy album artwork");
                }
            }
        }

        public static string ExportSubscriptions(IEnumerable<IPodcast> subscriptions)
        {
            if (subscriptions == null)
            {
                return null;
            }

            ICollection<IPodcastData> podcasts = new List<IPodcastData>();

            // The foreach casts each subscription to PLPodcast, so any other IPodcast
            // implementation throws InvalidCastException.
            foreach (PLPodcast sub in subscriptions)
            {
                podcasts.Add(sub.PodcastData);
            }

            return SubscriptionManager.ExportSubscriptionsAsOpml(podcasts);
        }
    }

    /// <summary>
    /// Adapts a ProgressDelegate to the transcoder's callback, which returns true to continue and
    /// false to cancel.
    /// </summary>
    class TranscodeProgressAdapter
    {
        readonly ProgressDelegate mProgress;

        public TranscodeProgressAdapter(ProgressDelegate progress)
        {
            mProgress = progress;
        }

        /// <summary>
        /// Returns true when no callback was given or the callback returns normally. Returns false,
        /// which tells the transcoder to cancel, if the callback throws.
        /// </summary>
        public bool OnProgress(float percentComplete)
        {
            bool bCancel = false;

            try
            {
                if (mProgress != null)
                {
                    mProgress(percentComplete);
                }
            }
            catch
            {
                bCancel = true;
            }

            return !bCancel;
        }
    }
}
