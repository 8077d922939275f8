/*
 * Builds device playlist objects from playlist files, choosing the concrete type by file extension
 * and configuring it from the repository's device adapter when one exists. OpenFilePlaylist
 * dispatches on the extension and opens the result. The Create methods only construct the playlist
 * and leave opening to their caller.
 */
using System.IO;
using Solbenex.Components.Device;
using Solbenex.Components.DeviceAdapters;

namespace Solbenex.Repository
{
    internal static class DevicePlaylistFactory
    {
        public static IPlaylist OpenFilePlaylist(IFile file, IMediaRepository repository)
        {
            DeviceFilePlaylist list = null;
            string file_path = file.FullPath;
            // The extension is lower-cased, so 'Song.M3U' and 'song.m3u' both reach the M3U
            // branch; an unrecognised extension leaves list null.
            string ext = Path.GetExtension(file_path).ToLower();
            if (ext == ".asx")
            {
                // Every branch passes the storage root folder and an empty name, so only the full
                // path identifies the file.
                list = CreateAsxPlaylist(file.Storage.RootFolder, string.Empty, file.FullPath, repository);
            }
            else if (ext == ".pla")
            {
                list = CreatePlaPlaylist(file.Storage.RootFolder, string.Empty, file.FullPath, repository);
            }
            else if (ext == ".m3u" || ext == ".m3u8")
            {
                list = CreateM3uPlaylist(file.Storage.RootFolder, string.Empty, file.FullPath, repository);
            }
            // Only a recognised playlist is opened; for any other extension the method returns
            // null without touching the file.
            if (list != null)
            {
                list.Open();
            }
            return list;
        }

        public static M3uDeviceFilePlaylist CreateM3uPlaylist(IFolder rootFolder, string name, string filePath,
                                                              IMediaRepository repository)
        {
            string pathSeperator = null;
            bool relative = false;
            // The repository need not describe a device. When it doesn't, or has no adapter, the
            // separator stays null and relative stays false.
            IDeviceInformation deviceInformation = repository as IDeviceInformation;
            if (deviceInformation != null && deviceInformation.Adapter != null)
            {
                pathSeperator = deviceInformation.Adapter.PathSeparator;
                if (deviceInformation.Adapter.PlaylistFolder != null)
                {
                    relative = deviceInformation.Adapter.PlaylistFolder.RelativeEntries;
                }
            }
            return new M3uDeviceFilePlaylist(rootFolder, name, filePath, repository, pathSeperator, relative);
        }

        public static AsxDeviceFilePlaylist CreateAsxPlaylist(IFolder rootFolder, string name, string filePath,
                                                              IMediaRepository repository)
        {
            bool downCase = false;
            IDeviceInformation deviceInformation = repository as IDeviceInformation;
            if (deviceInformation != null && deviceInformation.Adapter != null)
            {
                Adapter adapter = deviceInformation.Adapter;
                if (adapter.PlaylistFolder != null && adapter.PlaylistFolder.ElementCaseSpecified)
                {
                    // The down-case flag is set only when the adapter explicitly specifies an
                    // element case and that case is downCase; otherwise it keeps its default of
                    // false.
                    downCase = adapter.PlaylistFolder.ElementCase == ElementCase.downCase;
                }
            }
            return new AsxDeviceFilePlaylist(rootFolder, name, filePath, repository, downCase);
        }

        public static PlaDeviceFilePlaylist CreatePlaPlaylist(IFolder rootFolder, string name, string filePath,
                                                              IMediaRepository repository)
        {
            // No adapter settings are consulted for this format.
            return new PlaDeviceFilePlaylist(rootFolder, name, filePath, repository);
        }
    }
}
