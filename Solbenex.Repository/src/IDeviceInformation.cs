using Solbenex.Components;
using Solbenex.Components.Common;
using Solbenex.Components.DeviceAdapters;


namespace Solbenex.Repository
{
    /// <summary>
    /// Identity and adapter binding of a physical device.
    /// </summary>
    public interface IDeviceInformation
    {
        string Manufacturer { get; }
        string Model { get; }

        // since ID is equal to an encoding of this, this is marked readonly.
        string SerialNumber { get; }

        bool Identifiable { get; }
        Adapter Adapter { get; }
        bool CanBindAdapters();
        void BindAdapter(Adapter adapter);
        bool HasAdapterBinding();
        void ResetAdapterBinding();

        /// <summary>
        /// This is what a media player uses store the transcode profile associated with the music format it wants
        /// </summary>
        void SetEncodeProfileID(string encodeProfileGuid, MediaType mediaType);
        string GetEncodeProfileID(MediaType mediaType);

		bool SupportsFileCreationDates { get; }

		void PackageDiagnostics(ZipFile zipFile, string tag, bool includeSensitiveInformation);
    }
}
