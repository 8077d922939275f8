namespace Solbenex.Components.Common
{
	/// <summary>
	/// The USB vendor and product ids of a device, as four hex digits each (e.g. "0930", "135E");
	/// either may be null or empty when the device does not report it.
	/// </summary>
	public class UsbInfo
	{
		private readonly string vid;
		private readonly string pid;

		public UsbInfo(string vid, string pid)
		{
			this.vid = vid;
			this.pid = pid;
		}

		public string VID
		{
			get { return vid; }
		}

		public string PID
		{
			get { return pid; }
		}
	}
}
