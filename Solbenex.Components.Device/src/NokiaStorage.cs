/*
 * Exposes one storage area of a device, described by a connectivity folder-info record, as an
 * IStorage. The constructor builds the root folder from the record's name, and when that name is
 * "c:" it swaps the root for a "Data" subfolder. Capacity is not cached. Each read opens a fresh
 * file-system handle, refreshes the device's memory values, and then reads them for the record's
 * memory type. Zeroes are reported if either call fails.
 */
using System;

namespace Solbenex.Components.Device
{
	internal class NokiaStorage : IStorage
	{
		private readonly NokiaDevice mParentDevice;
		private readonly NokiaFolder mRootFolder;
		private readonly Connectivity.CONAPI_FOLDER_INFO mConaRootFolderInfo;
		private readonly ConaFileSystemOpener mFileSystemOpener;

		public unsafe NokiaStorage(NokiaDevice parentDevice, Connectivity.CONAPI_FOLDER_INFO rootConaFolderInfo, ConaFileSystemOpener fsOpener)
		{
			mParentDevice = parentDevice;
			mConaRootFolderInfo = rootConaFolderInfo;
			mFileSystemOpener = fsOpener;
			mRootFolder = new NokiaFolder(this, new string(rootConaFolderInfo.pstrName), fsOpener);
			// ToLower makes "C:" match as well. After the swap, RootFolder hands out the Data
			// subfolder instead of the drive itself.
			if (mRootFolder.ConaName.ToLower() == "c:")
			{
				mRootFolder = mRootFolder.CreateFolder("Data") as NokiaFolder;
			}
		}

		public string ID
		{
			get { return Name; }
		}

		public string Name
		{
			get { return mRootFolder.RootFolder.ConaName; }
		}

		public IPortableDevice Device
		{
			get { return mParentDevice; }
		}

		public ulong TotalCapacity
		{
			get
			{
				ulong total, free;
				// Each capacity property does its own device query, so reading both TotalCapacity
				// and FreeCapacity costs two full round trips.
				GetMemoryValues(out total, out free);
				return total;
			}
		}

		public ulong FreeCapacity
		{
			get
			{
				ulong total, free;
				GetMemoryValues(out total, out free);
				return free;
			}
		}

		public IFolder RootFolder
		{
			get { return mRootFolder; }
		}

		public string ConaPath
		{
			// Prefixes two backslashes to the root folder's Name, so a root named "E:" gives
			// "\\E:".
			get { return "\\\\" + this.RootFolder.Name; }
		}

		private unsafe void GetMemoryValues(out ulong total, out ulong free)
		{
			uint retVal;
			long longFree;
			long longTotal;
			long longReserved;

			total = 0;
			free = 0;
			using (ConaFileSystemOpener fsOpener = mParentDevice.OpenFileSystem())
			{

				// The values are refreshed before reading so they reflect the device's current
				// state. A nonzero result skips the read and leaves both outputs at zero.
				retVal = Connectivity.CONARefreshDeviceMemoryValues(fsOpener.Handle);
				if (0 == retVal)
				{
					retVal = Connectivity.CONAGetMemoryValues(fsOpener.Handle, new string(mConaRootFolderInfo.pstrMemoryType),
						&longFree, &longTotal, &longReserved);
					if (0 == retVal)
					{
						total = (ulong)longTotal;
						free = (ulong)longFree;
					}
				}

			}
		}
	}
}
