namespace Solbenex.Components.Transcode
{
	/// <summary>
	/// Served by the client process, so the transcoding server can learn which process it works for.
	/// </summary>
	public interface IDTAppInfo
	{
		int GetProcessID();
	}
}
