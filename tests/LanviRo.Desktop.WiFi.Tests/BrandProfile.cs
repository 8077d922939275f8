/*
 * Writes an adapter description for a brand-wide phone into the adapters folder when constructed,
 * and deletes that file on Dispose. A test that holds an instance therefore sees the extra phone
 * profile only while the instance lives. The file name is fixed, so two live instances share one
 * file, and the first Dispose removes it for both.
 */
using System;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.Components.DeviceAdapters;
using AdapterAudioEncoding = Solbenex.Components.DeviceAdapters.AudioEncoding;
using AdapterFileFormat = Solbenex.Components.DeviceAdapters.FileFormat;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// A brand-wide phone profile for "Acme" phones in the adapters folder (no identifiers, so
    /// only a user's choice binds it); the shipped Wi-Fi phone profile takes the phone app.
    /// </summary>
    public sealed class BrandProfile : IDisposable
    {
        public BrandProfile()
        {
            // The single encode profile. Its Id is reused below as the default audio encode
            // profile, so the two must stay in step.
            AudioEncodeProfile mp3 = new AudioEncodeProfile
            {
                Id = "mp3",
                FileFormat = AdapterFileFormat.Mpg,
                AudioSettings = new AudioEncodeSettings { Encoding = AdapterAudioEncoding.Mp3, Bitrate = new Bitrate { Default = 128000 } },
            };
            // The decoder entry names only Mpg with Mp3, which matches the file format and
            // encoding of the one encode profile.
            AdapterSerializer.Serialize(Path.Combine(CommonFunctions.GetAdaptersPath(), "acmephones.xml"), new Adapter
            {
                Guid = "7c1d2e3f-4a5b-4c6d-8e9f-0a1b2c3d4e5f",
                Name = "Acme phone",
                Brand = "Acme",
                IsClass = true,
                Type = DeviceType.Phone,
                Identifiers = new Identifier[0],
                MusicFolder = new MusicFolder { Value = "Music" },
                ImageFolder = new ImageFolder { Value = "Pictures" },
                VideoFolder = new MediaFolder { Value = "Video" },
                SearchWhitelist = new string[0],
                SearchBlacklist = new string[0],
                EncodeProfiles = new EncodeProfile[] { mp3 },
                DefaultAudioEncodeProfile = mp3.Id,
                AudioDecoders = new[] { new AudioDecoder { FileFormats = new[] { AdapterFileFormat.Mpg }, Audio = new AudioCapabilities { Encodings = new[] { AdapterAudioEncoding.Mp3 } } } },
            });
        }

        public void Dispose()
        {
            // Deletes the same path the constructor wrote. File.Delete does nothing if the file is
            // already gone.
            File.Delete(Path.Combine(CommonFunctions.GetAdaptersPath(), "acmephones.xml"));
        }
    }
}
