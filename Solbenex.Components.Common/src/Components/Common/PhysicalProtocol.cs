namespace Solbenex.Components.Common
{
	/// <summary>
	/// The link a portable device is connected through.
	/// </summary>
	public enum PhysicalProtocol
	{
		Unknown = 0,
		Usb,
		Network,
		Infrared,
		Bluetooth,
	}
}
