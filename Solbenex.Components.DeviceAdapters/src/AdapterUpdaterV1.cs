/*
 * Converts a folder of version-one device repository files into version-two adapter XML files,
 * writing one adapter file per device declaration. The public Update walks every file in the
 * source folder, lets DeviceRepositoryFactory parse it, and passes each declaration to the private
 * Update. That method builds an Adapter through small converters for the device type, identifiers,
 * decoders, encode profiles and media folders. Those converters throw ArgumentException when a
 * required value such as an encoding or file format is missing. The file loop catches any
 * exception and reports that source file as corrupt instead of stopping the run. Every method is
 * static and works only on its arguments, so no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using Solbenex.Components.Common;
using Solbenex.Components.Device;
using Solbenex.Components.Transcode;
using Solbenex.Components.DeviceRepositories;

namespace Solbenex.Components.DeviceAdapters
{
    public static class AdapterUpdaterV1
    {
        /// <summary>
        /// Returns the full paths of the source files that could not be converted; an empty list
        /// means every file in v1FolderPath went through. Files in the source folder are read in
        /// the order GetFiles yields them. A missing source folder makes GetFiles throw outside the
        /// try block, so that error reaches the caller rather than the returned list.
        /// </summary>
        public static IList<string> Update(string v1FolderPath, string v2FolderPath)
        {
            // Collects failures per source file, not per declaration: a file is listed once
            // however many of its declarations fail, because the first exception abandons the rest
            // of that file.
            List<string> corruptFilePaths = new List<string>();
            DirectoryInfo folderInfo = new DirectoryInfo(v1FolderPath);
            foreach (FileInfo fileInfo in folderInfo.GetFiles())
            {
                try
                {
                    // Parsing happens inside the try, so a file the factory cannot read is
                    // reported as corrupt just like one whose contents fail conversion.
                    DeviceRepositoryFactory repositoryFactory = new DeviceRepositoryFactory(fileInfo.FullName);
                    // One source file can hold several declarations, and each one produces its own
                    // output file in the v2 folder.
                    foreach (DeviceRepositoryFactory.DeviceDeclaration declaration in repositoryFactory.DeviceDeclarations)
                    {
                        Adapter adapter = Update(declaration);
                        if (!String.IsNullOrEmpty(adapter.Guid))
                        {
                            // The first candidate keeps the source file name unchanged; the loop
                            // below only runs when that name is already taken in the v2 folder.
                            string newFilePath = Path.Combine(v2FolderPath, Path.GetFileName(fileInfo.FullName));
                            int count = 0;
                            // Probes for a free name by inserting a counter before the extension.
                            // For "phones.xml" the candidates are "phones.xml", then
                            // "phones-0.xml", "phones-1.xml" and so on. This is how several
                            // declarations from one file, or equal names from earlier runs, avoid
                            // overwriting each other.
                            while (File.Exists(newFilePath))
                            {
                                string fileName = Path.GetFileNameWithoutExtension(fileInfo.FullName) + "-" + count.ToString(CultureInfo.InvariantCulture) + Path.GetExtension(fileInfo.FullName);
                                newFilePath = Path.Combine(v2FolderPath, fileName);
                                ++count;
                            }
                            XmlSerializer serializer = new XmlSerializer(typeof(Adapter));
                            // File.OpenWrite creates the file at the free path found above. A
                            // missing v2 folder makes this throw, and the catch then lists the
                            // source file as corrupt. Output files already written for earlier
                            // declarations of the same source stay in place.
                            using (Stream stream = File.OpenWrite(newFilePath))
                            {
                                serializer.Serialize(stream, adapter);
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception, whether a parse error, a validation ArgumentException from
                    // the converters below or an IO error, lands here, so one bad file does not
                    // stop the others from converting.
                    corruptFilePaths.Add(fileInfo.FullName);
                }
            }

            return corruptFilePaths;
        }

        /// <summary>
        /// Builds a complete version-two adapter from one declaration. Each adapter gets a fresh
        /// random Guid, Version 1 and IsClass false, so converting the same input twice gives
        /// adapters with different ids. Any converter below that throws aborts the whole
        /// declaration.
        /// </summary>
        static private Adapter Update(DeviceRepositoryFactory.DeviceDeclaration declaration)
        {
            Adapter adapter = new Adapter();
            adapter.Guid = Guid.NewGuid().ToString();
            adapter.Version = 1;
            adapter.IsClass = false;
            adapter.Type = Update(declaration.Type);
            List<Identifier> identifiers = new List<Identifier>();
            // Identifiers keep the declaration's order, one new Identifier for each old one.
            foreach (DeviceRepositoryFactory.DeviceIdentifier oldIdentifier in declaration.DeviceIdentifiers)
            {
                identifiers.Add(Update(oldIdentifier));
            }
            adapter.Identifiers = identifiers.ToArray();

            // When the declaration has no decoder list, the three decoder arrays are left at
            // whatever the new Adapter starts with, rather than being set to empty arrays.
            if (declaration.Decoders != null)
            {
                List<VideoDecoder> videoDecoders = new List<VideoDecoder>();
                List<AudioDecoder> audioDecoders = new List<AudioDecoder>();
                List<ImageDecoder> imageDecoders = new List<ImageDecoder>();
                foreach (DecoderCapabilites oldDecoder in declaration.Decoders)
                {
                    // Classification takes the first matching kind. A decoder that supports both
                    // video and audio becomes a video decoder, which also carries its audio
                    // capabilities. Only decoders that support neither video nor audio are treated
                    // as image decoders.
                    if (oldDecoder.SupportsVideo)
                    {
                        videoDecoders.Add(UpdateVideoDecoder(oldDecoder));
                    }
                    else if (oldDecoder.SupportsAudio)
                    {
                        audioDecoders.Add(UpdateAudioDecoder(oldDecoder));
                    }
                    else
                    {
                        imageDecoders.Add(UpdateImageDecoder(oldDecoder));
                    }
                }
                adapter.VideoDecoders = videoDecoders.ToArray();
                adapter.AudioDecoders = audioDecoders.ToArray();
                adapter.ImageDecoders = imageDecoders.ToArray();
            }

            // Each converter returns null when the declaration has no profile of that kind. Only
            // non-null profiles are stored, always in the order video, audio, image. The matching
            // default id is set only for kinds that exist, so each default points at a profile in
            // EncodeProfiles.
            VideoEncodeProfile videoEncodeProfile = UpdateVideoEncodeProfile(declaration.VideoEncodeProfile);
            AudioEncodeProfile audioEncodeProfile = UpdateAudioEncodeProfile(declaration.AudioEncodeProfile);
            ImageEncodeProfile imageEncodeProfile = UpdateImageEncodeProfile(declaration.ImageEncodeProfile);
            List<EncodeProfile> encodeProfiles = new List<EncodeProfile>();
            if (videoEncodeProfile != null)
            {
                encodeProfiles.Add(videoEncodeProfile);
                adapter.DefaultVideoEncodeProfile = videoEncodeProfile.Id;
            }
            if (audioEncodeProfile != null)
            {
                encodeProfiles.Add(audioEncodeProfile);
                adapter.DefaultAudioEncodeProfile = audioEncodeProfile.Id;
            }
            if (imageEncodeProfile != null)
            {
                encodeProfiles.Add(imageEncodeProfile);
                adapter.DefaultImageEncodeProfile = imageEncodeProfile.Id;
            }
            adapter.EncodeProfiles = encodeProfiles.ToArray();

            adapter.MusicFolder = UpdateMusicFolder(declaration.MusicFolder);
            adapter.VideoFolder = Update(declaration.VideoFolder);
            adapter.ImageFolder = UpdateImageFolder(declaration.ImageFolder);

            // BrowseFolders is copied as-is into the search whitelist, and InvalidFileNameChars is
            // passed through without conversion.
            adapter.SearchWhitelist = declaration.BrowseFolders.ToArray();
            adapter.InvalidFileNameChars = declaration.InvalidFileNameChars;
            return adapter;
        }

        /// <summary>
        /// Maps the old textual device type with exact, case-sensitive string equality. "phone"
        /// becomes Phone, but "Phone", "tablet", null or an empty string all fall back to Generic.
        /// </summary>
        static private DeviceType Update(string oldType)
        {
            DeviceType type = DeviceType.Generic;
            if (!String.IsNullOrEmpty(oldType))
            {
                if (oldType == "phone")
                {
                    type = DeviceType.Phone;
                }
                else if (oldType == "game_console")
                {
                    type = DeviceType.GameConsole;
                }
                else if (oldType == "media_player")
                {
                    type = DeviceType.MediaPlayer;
                }
                else if (oldType == "camera")
                {
                    type = DeviceType.Camera;
                }
                else if (oldType == "camcorder")
                {
                    type = DeviceType.Camcorder;
                }
            }
            return type;
        }

        /// <summary>
        /// Copies only the fields that are present, so absent values stay at the new Identifier's
        /// defaults. The protocol is stored, and ProtocolSpecified set, only when the old protocol
        /// is not None, which keeps the XML from claiming a protocol that was never given.
        /// </summary>
        static private Identifier Update(DeviceRepositoryFactory.DeviceIdentifier oldIdentifier)
        {
            Identifier identifier = new Identifier();
            if (oldIdentifier.Manufacturer != null)
            {
                identifier.Manufacturer = oldIdentifier.Manufacturer;
            }
            if (oldIdentifier.Model != null)
            {
                identifier.Model = oldIdentifier.Model;
            }
            // The USB ids are first pulled out of the device id string. Explicit UsbVid and UsbPid
            // values below then take precedence whenever they are non-null. If the device id lacks
            // a token, the corresponding id is set to null here unless an explicit value replaces
            // it.
            if (oldIdentifier.DeviceID != null)
            {
                identifier.UsbVid = ExtractUsbId(oldIdentifier.DeviceID, "VID_");
                identifier.UsbPid = ExtractUsbId(oldIdentifier.DeviceID, "PID_");
            }
            if (oldIdentifier.UsbVid != null)
            {
                identifier.UsbVid = oldIdentifier.UsbVid;
            }
            if (oldIdentifier.UsbPid != null)
            {
                identifier.UsbPid = oldIdentifier.UsbPid;
            }
            if (oldIdentifier.OperatingSystem != null)
            {
                identifier.OperatingSystem = oldIdentifier.OperatingSystem;
            }
            if (oldIdentifier.Protocol != ApplicationProtocol.None)
            {
                identifier.Protocol = ProtocolConverter.Convert(oldIdentifier.Protocol);
                identifier.ProtocolSpecified = true;
            }
            return identifier;
        }

        /// <summary>
        /// Returns the four characters that follow the four-character token, or null when the token
        /// is absent or fewer than four characters follow it. The test startIndex + 7 &lt; Length
        /// is the same as startIndex + 8 &lt;= Length. For "USB\VID_1234&amp;PID_ABCD" and "VID_",
        /// the token starts at 4, 4 + 7 = 11 is below 21, and Substring(8, 4) yields "1234". Only
        /// the first occurrence of the token is used.
        /// </summary>
        static private String ExtractUsbId(String deviceId, String token)
        {
            String usbId = null;
            int startIndex = deviceId.IndexOf(token, StringComparison.InvariantCulture);
            if (startIndex >= 0 && startIndex + 7 < deviceId.Length)
            {
                usbId = deviceId.Substring(startIndex + 4, 4);
            }
            return usbId;
        }

        /// <summary>
        /// Returns null when there is no old profile, and the caller relies on that to leave the
        /// video default unset. An Unknown file format aborts the declaration, and the video and
        /// audio settings converters add their own required-value checks.
        /// </summary>
        static private VideoEncodeProfile UpdateVideoEncodeProfile(Profile oldProfile)
        {
            VideoEncodeProfile profile = null;
            if (oldProfile != null)
            {
                profile = new VideoEncodeProfile();
                profile.Id = Guid.NewGuid().ToString();
                if (oldProfile.FileFormat == Common.FileFormat.Unknown)
                {
                    throw new ArgumentException("File format must be specified for upgrade of adapter to successfully complete.");
                }
                profile.FileFormat = FileFormatConverter.Convert(oldProfile.FileFormat);
                profile.VideoSettings = Update(oldProfile.VideoSettings);
                profile.AudioSettings = Update(oldProfile.AudioSettings);
            }
            return profile;
        }

        /// <summary>
        /// Works like the video profile converter but carries only audio settings. A profile
        /// without a file format is rejected in the same way.
        /// </summary>
        static private AudioEncodeProfile UpdateAudioEncodeProfile(Profile oldProfile)
        {
            AudioEncodeProfile profile = null;
            if (oldProfile != null)
            {
                profile = new AudioEncodeProfile();
                profile.Id = Guid.NewGuid().ToString();
                if (oldProfile.FileFormat == Common.FileFormat.Unknown)
                {
                    throw new ArgumentException("File format must be specified for upgrade of adapter to successfully complete.");
                }
                profile.FileFormat = FileFormatConverter.Convert(oldProfile.FileFormat);
                profile.AudioSettings = Update(oldProfile.AudioSettings);
            }
            return profile;
        }

        /// <summary>
        /// Unlike the video and audio profiles, no file format is checked or copied here; only the
        /// image settings are converted, and their converter still requires an encoding.
        /// </summary>
        static private ImageEncodeProfile UpdateImageEncodeProfile(Profile oldProfile)
        {
            ImageEncodeProfile profile = null;
            if (oldProfile != null)
            {
                profile = new ImageEncodeProfile
                {
                    Id = Guid.NewGuid().ToString(),
                    ImageSettings = Update(oldProfile.ImageSettings)
                };
            }
            return profile;
        }

        /// <summary>
        /// Encoding and a non-zero average bitrate are required, and the average bitrate becomes
        /// Bitrate.Default. Every optional numeric field is copied only when it is positive, and
        /// only then is its Specified flag set, so zero leaves it out of the XML. For example,
        /// FrameWidth 640 with FrameHeight 0 writes Width 640 with no Height.
        /// </summary>
        static private VideoEncodeSettings Update(VideoSettings oldVideoSettings)
        {
            VideoEncodeSettings settings = new VideoEncodeSettings();
            if (oldVideoSettings.Encoding == Common.VideoEncoding.Unknown)
            {
                throw new ArgumentException("Video encoding must be specified for upgrade of adapter to successfully complete.", "oldVideoSettings");
            }
            if (oldVideoSettings.AverageBitrate == 0)
            {
                throw new ArgumentException("AverageBitrate must be specified for upgrade of adapter to successfully complete.", "oldVideoSettings");
            }
            settings.Encoding = VideoEncodingConverter.Convert(oldVideoSettings.Encoding);
            settings.Bitrate = new Bitrate();
            settings.Bitrate.Default = (uint)oldVideoSettings.AverageBitrate.Value;
            // A lifted comparison with a null nullable is false, so a null MaxBitrate skips this
            // block just as zero does.
            if (oldVideoSettings.MaxBitrate > 0 && oldVideoSettings.MaxBitrate.HasValue)
            {
                settings.Bitrate.Maximum = (uint)oldVideoSettings.MaxBitrate.Value;
                settings.Bitrate.MaximumSpecified = true;
            }
            // Whether a frame rate is present is decided by TicksPerFrame being positive. The
            // stored value is FramesPerSecond narrowed to float.
            if (oldVideoSettings.FrameRate.TicksPerFrame > 0)
            {
                settings.FrameRate = (float)oldVideoSettings.FrameRate.FramesPerSecond;
                settings.FrameRateSpecified = true;
            }
            if (oldVideoSettings.FrameWidth > 0)
            {
                settings.Width = (uint)oldVideoSettings.FrameWidth;
                settings.WidthSpecified = true;
            }
            if (oldVideoSettings.FrameHeight > 0)
            {
                settings.Height = (uint)oldVideoSettings.FrameHeight;
                settings.HeightSpecified = true;
            }
            if (oldVideoSettings.GopSize > 0 && oldVideoSettings.GopSize.HasValue)
            {
                settings.GopSize = (uint)oldVideoSettings.GopSize.Value;
                settings.GopSizeSpecified = true;
            }
            if (oldVideoSettings.MaxQuantizerScale > 0 && oldVideoSettings.MaxQuantizerScale.HasValue)
            {
                settings.MaxQuantizerScale = (uint)oldVideoSettings.MaxQuantizerScale.Value;
                settings.MaxQuantizerScaleSpecified = true;
            }
            if (oldVideoSettings.MinQuantizerScale > 0 && oldVideoSettings.MinQuantizerScale.HasValue)
            {
                settings.MinQuantizerScale = (uint)oldVideoSettings.MinQuantizerScale.Value;
                settings.MinQuantizerScaleSpecified = true;
            }
            if (oldVideoSettings.VbvBufferSize > 0 && oldVideoSettings.VbvBufferSize.HasValue)
            {
                settings.VbvBufferSize = (uint)oldVideoSettings.VbvBufferSize.Value;
                settings.VbvBufferSizeSpecified = true;
            }
            // These two booleans are always written with their Specified flags set, even when
            // false, unlike the numeric fields above.
            settings.RenderPadding = oldVideoSettings.RenderPadding;
            settings.RenderPaddingSpecified = true;
            settings.RequiresAccompanyingAudio = oldVideoSettings.RequiresAccompanyingAudio;
            settings.RequiresAccompanyingAudioSpecified = true;
            return settings;
        }

        /// <summary>
        /// Encoding is required, plus at least one of bitrate or quality: the throw happens only
        /// when bitrate is 0 and quality is -1 together. Bitrate and quality are each copied only
        /// when positive, so a quality of 0 is accepted here yet left unspecified. Bitrate stays
        /// null when it is not positive.
        /// </summary>
        static private AudioEncodeSettings Update(AudioSettings oldAudioSettings)
        {
            AudioEncodeSettings settings = new AudioEncodeSettings();
            if (oldAudioSettings.Encoding == Common.AudioEncoding.Unknown)
            {
                throw new ArgumentException("Audio encoding must be specified for upgrade of adapter to successfully complete.", "oldAudioSettings");
            }
            if (oldAudioSettings.Bitrate == 0 && oldAudioSettings.Quality == -1)
            {
                throw new ArgumentException("Audio bitrate or quality must be specified for upgrade of adapter to successfully complete.", "oldAudioSettings");
            }
            settings.Encoding = AudioEncodingConverter.Convert(oldAudioSettings.Encoding);
            if (oldAudioSettings.Bitrate > 0 && oldAudioSettings.Bitrate.HasValue)
            {
                settings.Bitrate = new Bitrate();
                settings.Bitrate.Default = (uint)oldAudioSettings.Bitrate.Value;
            }
            if (oldAudioSettings.Quality > 0 && oldAudioSettings.Quality.HasValue)
            {
                settings.Quality = (uint)oldAudioSettings.Quality.Value;
                settings.QualitySpecified = true;
            }
            // Channels is converted only when known; Mono, Stereo and 5.1 become 1, 2 and 6, and
            // any other known value becomes 2.
            if (oldAudioSettings.Channels != Common.Channels.Unknown)
            {
                settings.Channels = Update(oldAudioSettings.Channels);
            }
            if (oldAudioSettings.SamplingRate > 0 && oldAudioSettings.SamplingRate.HasValue)
            {
                settings.SampleRate = (uint)oldAudioSettings.SamplingRate.Value;
                settings.SampleRateSpecified = true;
            }
            return settings;
        }

        /// <summary>
        /// Encoding is required. Width and height are copied only when positive, and only then
        /// marked as specified.
        /// </summary>
        static private ImageEncodeSettings Update(ImageSettings oldImageSettings)
        {
            ImageEncodeSettings settings = new ImageEncodeSettings();
            if (oldImageSettings.Encoding == Common.ImageEncoding.Unknown)
            {
                throw new ArgumentException("Image encoding must be specified for upgrade of adapter to successfully complete.", "oldImageSettings");
            }
            settings.Encoding = ImageEncodingConverter.Convert(oldImageSettings.Encoding);
            if (oldImageSettings.FrameWidth > 0)
            {
                settings.Width = (uint)oldImageSettings.FrameWidth;
                settings.WidthSpecified = true;
            }
            if (oldImageSettings.FrameHeight > 0)
            {
                settings.Height = (uint)oldImageSettings.FrameHeight;
                settings.HeightSpecified = true;
            }
            return settings;
        }

        /// <summary>
        /// A video decoder needs at least one file format; its video and audio capability
        /// converters add their own required-encoding checks.
        /// </summary>
        static private VideoDecoder UpdateVideoDecoder(DecoderCapabilites oldDecoder)
        {
            VideoDecoder videoDecoder = new VideoDecoder();
            if (oldDecoder.FileFormat.Count == 0)
            {
                throw new ArgumentException("File format must be specified for upgrade of adapter to successfully complete.");
            }
            videoDecoder.FileFormats = FileFormatConverter.Convert(oldDecoder.FileFormat.ToArray());
            videoDecoder.Video = Update(oldDecoder.Video);
            videoDecoder.Audio = Update(oldDecoder.Audio);
            return videoDecoder;
        }

        /// <summary>
        /// Same file format rule as the video decoder, but only audio capabilities are converted.
        /// </summary>
        static private AudioDecoder UpdateAudioDecoder(DecoderCapabilites oldDecoder)
        {
            AudioDecoder audioDecoder = new AudioDecoder();
            if (oldDecoder.FileFormat.Count == 0)
            {
                throw new ArgumentException("File format must be specified for upgrade of adapter to successfully complete.");
            }
            audioDecoder.FileFormats = FileFormatConverter.Convert(oldDecoder.FileFormat.ToArray());
            audioDecoder.Audio = Update(oldDecoder.Audio);
            return audioDecoder;
        }

        /// <summary>
        /// Image decoders carry no file formats and have no file format check of their own; only
        /// the image capabilities are converted.
        /// </summary>
        static private ImageDecoder UpdateImageDecoder(DecoderCapabilites oldDecoder)
        {
            ImageDecoder imageDecoder = new ImageDecoder();
            imageDecoder.Image = Update(oldDecoder.Image);
            return imageDecoder;
        }

        /// <summary>
        /// At least one encoding is required. Every other capability list is converted only when
        /// non-empty, leaving the matching property unset otherwise. Levels and profiles keep their
        /// individual values, while bitrates, widths, heights and frame rates are reduced to
        /// ranges.
        /// </summary>
        static private VideoCapabilities Update(DecoderCapabilites.VideoCapabilities oldCapabilities)
        {
            VideoCapabilities capabilities = new VideoCapabilities();
            if (oldCapabilities.Encoding.Count == 0)
            {
                throw new ArgumentException("Video encoding must be specified for upgrade of adapter to successfully complete.", "oldCapabilities");
            }
            capabilities.Encodings = VideoEncodingConverter.Convert(oldCapabilities.Encoding.ToArray());
            if (oldCapabilities.AverageBitrate.Count > 0)
            {
                capabilities.Bitrates = Update(oldCapabilities.AverageBitrate.ToRange());
            }
            if (oldCapabilities.Width.Count > 0)
            {
                capabilities.Widths = Update(oldCapabilities.Width.ToRange());
            }
            if (oldCapabilities.Height.Count > 0)
            {
                capabilities.Heights = Update(oldCapabilities.Height.ToRange());
            }
            if (oldCapabilities.Level.Count > 0)
            {
                capabilities.Levels = ConvertToUInt(oldCapabilities.Level.ToArray());
            }
            if (oldCapabilities.Profile.Count > 0)
            {
                capabilities.Profiles = ConvertToUInt(oldCapabilities.Profile.ToArray());
            }
            if (oldCapabilities.FrameRate.Count > 0)
            {
                capabilities.FrameRates = Update(oldCapabilities.FrameRate.ToRange());
            }
            return capabilities;
        }

        /// <summary>
        /// Encoding is required; bitrate, channel and sample rate lists are optional and converted
        /// only when non-empty.
        /// </summary>
        static private AudioCapabilities Update(DecoderCapabilites.AudioCapabilities oldCapabilities)
        {
            AudioCapabilities capabilities = new AudioCapabilities();
            if (oldCapabilities.Encoding.Count == 0)
            {
                throw new ArgumentException("Audio encoding must be specified for upgrade of adapter to successfully complete.", "oldCapabilities");
            }
            capabilities.Encodings = AudioEncodingConverter.Convert(oldCapabilities.Encoding.ToArray());
            if (oldCapabilities.Bitrate.Count > 0)
            {
                capabilities.Bitrates = Update(oldCapabilities.Bitrate.ToRange());
            }
            if (oldCapabilities.Channels.Count > 0)
            {
                capabilities.Channels = Update(oldCapabilities.Channels.ToArray());
            }
            if (oldCapabilities.SampleRate.Count > 0)
            {
                // A discrete list of sample rates goes through the int-array overload, which keeps
                // only its smallest and largest values. For example, 32000, 44100 and 48000 become
                // the range 32000 to 48000, so the gaps between listed rates are lost.
                if (oldCapabilities.SampleRate.IsArray())
                {
                    capabilities.SampleRates = Update(oldCapabilities.SampleRate.ToArray());
                }
                else
                {
                    capabilities.SampleRates = Update(oldCapabilities.SampleRate.ToRange());
                }
            }
            return capabilities;
        }

        /// <summary>
        /// Widths and heights are converted unconditionally here, unlike the video capabilities,
        /// which skip empty lists.
        /// </summary>
        static private ImageCapabilities Update(DecoderCapabilites.ImageCapabilities oldCapabilities)
        {
            ImageCapabilities capabilities = new ImageCapabilities();
            if (oldCapabilities.Encoding.Count == 0)
            {
                throw new ArgumentException("Image encoding must be specified for upgrade of adapter to successfully complete.", "oldCapabilities");
            }
            capabilities.Encodings = ImageEncodingConverter.Convert(oldCapabilities.Encoding.ToArray());
            capabilities.Widths = Update(oldCapabilities.Width.ToRange());
            capabilities.Heights = Update(oldCapabilities.Height.ToRange());
            return capabilities;
        }

        /// <summary>
        /// Converts element by element, keeping order and length, with the same mapping and stereo
        /// fallback as the single-value overload.
        /// </summary>
        static private uint[] Update(Channels[] oldChannels)
        {
            uint[] channels = new uint[oldChannels.Length];
            for (int i = 0; i < oldChannels.Length; ++i)
            {
                channels[i] = Update(oldChannels[i]);
            }
            return channels;
        }

        /// <summary>
        /// Any value other than Mono, Stereo and Surround_5_1, Unknown included, maps to 2.
        /// </summary>
        static private uint Update(Channels oldChannel)
        {
            uint channel = 2; // default it to stereo.
            switch (oldChannel)
            {
                case Channels.Mono:
                    channel = 1;
                    break;
                case Channels.Stereo:
                    channel = 2;
                    break;
                case Channels.Surround_5_1:
                    channel = 6;
                    break;
            }
            return channel;
        }

        /// <summary>
        /// Collapses a list into its smallest and largest value. The bounds start at the opposite
        /// extremes so the first element replaces both. For { 48000, 32000, 44100 }, Min becomes
        /// 32000 and Max 48000. An empty array returns an unpopulated range.
        /// </summary>
        static private UIntRange Update(int[] oldValues)
        {
            UIntRange range = new UIntRange();
            if (oldValues.Length > 0)
            {
                range.Min = UInt32.MaxValue;
                range.Max = UInt32.MinValue;
                foreach (int value in oldValues)
                {
                    range.Min = Math.Min(range.Min, (uint)value);
                    range.Max = Math.Max(range.Max, (uint)value);
                }
            }
            return range;
        }

        /// <summary>
        /// Each end of the range is cast to uint without any checking.
        /// </summary>
        static private UIntRange Update(Range<int> range)
        {
            UIntRange uintRange = new UIntRange();
            uintRange.Min = (uint)range.Min;
            uintRange.Max = (uint)range.Max;
            return uintRange;
        }

        /// <summary>
        /// Each long end is narrowed to uint by a cast.
        /// </summary>
        static private UIntRange Update(Range<long> range)
        {
            UIntRange uintRange = new UIntRange();
            uintRange.Min = (uint)range.Min;
            uintRange.Max = (uint)range.Max;
            return uintRange;
        }

        /// <summary>
        /// Converts both ends of the range from frames per second to float, so 30 fps to 60 fps
        /// becomes 30.0 to 60.0.
        /// </summary>
        static private FloatRange Update(Range<FrameRate> range)
        {
            FloatRange floatRange = new FloatRange();
            floatRange.Min = (float)range.Min.FramesPerSecond;
            floatRange.Max = (float)range.Max.FramesPerSecond;
            return floatRange;
        }

        /// <summary>
        /// The shared folder fields come from UpdateBase. A null subfolder structure selects the
        /// default music layout and an empty string selects no subfolders. Any other value leaves
        /// MusicSubfolder as the new MusicFolder sets it.
        /// </summary>
        static private MusicFolder UpdateMusicFolder(DeviceRepositoryFactory.FolderSpec folderSpec)
        {
            MusicFolder musicFolder = new MusicFolder();
            UpdateBase(musicFolder, folderSpec);
            if (folderSpec.SubfolderStructure == null)
            {
                musicFolder.MusicSubfolder = MusicSubfolder.Default;
            }
            else if (folderSpec.SubfolderStructure == String.Empty)
            {
                musicFolder.MusicSubfolder = MusicSubfolder.None;
            }
            return musicFolder;
        }

        static private ImageFolder UpdateImageFolder(DeviceRepositoryFactory.FolderSpec folderSpec)
        {
            ImageFolder imageFolder = new ImageFolder();
            // The image folder gets only this subfolder setting; it does not go through UpdateBase
            // like the music and video folders.
            imageFolder.ImageSubfolder = ImageSubfolder.Album;
            return imageFolder;
        }

        /// <summary>
        /// Used for the video folder; it carries only the fields shared by all media folders.
        /// </summary>
        static private MediaFolder Update(DeviceRepositoryFactory.FolderSpec folderSpec)
        {
            MediaFolder mediaFolder = new MediaFolder();
            UpdateBase(mediaFolder, folderSpec);
            return mediaFolder;
        }

        /// <summary>
        /// Fills the fields that music and video folders share. The minimum and maximum index are
        /// written, and flagged as specified, only when the old spec reports a non-default value.
        /// Capitalization is written only when it is not None, so values left at their defaults
        /// stay out of the output.
        /// </summary>
        static private void UpdateBase(MediaFolder mediaFolder, DeviceRepositoryFactory.FolderSpec folderSpec)
        {
            mediaFolder.Value = folderSpec.Path;
            mediaFolder.FileNameTemplate = folderSpec.BaseNameFormat;
            if (!folderSpec.IsFormatMinDefault())
            {
                mediaFolder.MinimumIndex = (uint)folderSpec.FormatMin;
                mediaFolder.MinimumIndexSpecified = true;
            }
            if (!folderSpec.IsFormatMaxDefault())
            {
                mediaFolder.MaximumIndex = (uint)folderSpec.FormatMax;
                mediaFolder.MaximumIndexSpecified = true;
            }
            if (folderSpec.Capitalization != DeviceRepositoryFactory.FolderSpec.CapitalizationType.None)
            {
                mediaFolder.Capitalization = CapitalizationConverter.Convert(folderSpec.Capitalization);
                mediaFolder.CapitalizationSpecified = true;
            }
        }

        /// <summary>
        /// Casts each element to uint, keeping order and length; used for video levels and
        /// profiles, which stay discrete lists instead of being reduced to a range.
        /// </summary>
        static private uint[] ConvertToUInt(int[] oldValues)
        {
            uint[] newValues = new uint[oldValues.Length];
            for (int i = 0; i < oldValues.Length; ++i)
            {
                newValues[i] = (uint)oldValues[i];
            }
            return newValues;
        }
    }
}
