namespace Solbenex.Components.Device
{
	/// <summary>
	/// Lists the subfolders of one phone folder, giving each child the enumerated folder as its
	/// parent.
	/// </summary>
	internal class NokiaFolderEnumerator : NokiaFolderEnumeratorBase<IFolder>
	{
		private NokiaFolder mFolder;

		public NokiaFolderEnumerator(NokiaDevice device, NokiaFolder folder, ConaFileSystemOpener fsOpener)
			: base(device, folder.ConaPath, fsOpener)
		{
			mFolder = folder;
		}

		protected unsafe override IFolder DoMoveNext()
		{
			NokiaFolder folder = null;
			Connectivity.CONAPI_FOLDER_INFO szCONAPIFolderInfo = new Connectivity.CONAPI_FOLDER_INFO();

			uint dwRetVal = 0;
			dwRetVal = Connectivity.CONAFindNextFolder(mFindHandle, &szCONAPIFolderInfo);
			// Any non-zero result from CONAFindNextFolder yields null rather than throwing.
			if (dwRetVal == 0)
			{
				try
				{
					// The name is copied into a managed string, so it stays valid after the native
					// structure is freed.
					folder = new NokiaFolder(mFolder, new string(szCONAPIFolderInfo.pstrName), GetFileSystemOpener());
				}
				finally
				{
					// Frees the native structure even if the NokiaFolder constructor throws.
					Connectivity.CONAFreeFolderInfoStructure(&szCONAPIFolderInfo);
				}
			}

			return folder;
		}
	}
}
