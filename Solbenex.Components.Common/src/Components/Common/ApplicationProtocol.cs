namespace Solbenex.Components.Common
{
	/// <summary>
	/// Protocol a portable device is reached through. Spellings used by callers of other versions
	/// are aliases of the same value.
	/// </summary>
	public enum ApplicationProtocol
	{
		None = 0,
		Undefined = None,

		Unknown = 1,

		Msc = 2,
		MSC = Msc,
		MassStorage = Msc,

		Mtp = 3,
		MTP = Mtp,
		MediaTransfer = Mtp,

		Ptp = 4,
		PictureTransfer = Ptp,

		Rapi = 5,

		Nokia = 6,
		Cona = Nokia,

		// The names the desktop, the repository and Light give the Wi-Fi phone app's protocol,
		// which DntpDevice reports.
		SDTv2 = LanviRoNetworkTransfer,

		Airsync = LanviRoNetworkTransfer,
		AirSync = Airsync,

		Ftp = 9,

		CommonAccessoryProtocol = 10,

		LanviRoNetworkTransfer = 11,
		Dntp = LanviRoNetworkTransfer,

		WMDM = 12,
	}
}
