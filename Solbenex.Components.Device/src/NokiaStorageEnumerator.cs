/*
 * Lists a device's storage areas by running the base folder search at the top-level path of two
 * backslashes. Each folder found is wrapped in a NokiaStorage that gets its own file-system
 * opener.
 */
namespace Solbenex.Components.Device
{
	internal class NokiaStorageEnumerator : NokiaFolderEnumeratorBase<IStorage>
	{
		public NokiaStorageEnumerator(NokiaDevice device, ConaFileSystemOpener fsOpener)
			: base(device, "\\\\", fsOpener)
		{
		}

		protected override unsafe IStorage DoMoveNext()
		{
			NokiaStorage storage = null;
			Connectivity.CONAPI_FOLDER_INFO szCONAPIFolderInfo = new Connectivity.CONAPI_FOLDER_INFO();

			uint dwRetVal = 0;
			// A nonzero result from the find call yields null, which is how this step reports that
			// no further folder was found.
			dwRetVal = Connectivity.CONAFindNextFolder(mFindHandle, &szCONAPIFolderInfo);
			if (dwRetVal == 0)
			{
				storage = new NokiaStorage(mDevice, szCONAPIFolderInfo, GetFileSystemOpener());
			}

			return storage;
		}
	}
}
