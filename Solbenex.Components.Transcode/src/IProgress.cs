using System;

namespace Solbenex.Components.Transcode
{
	/// <summary>
	/// Served by the client process; the transcoding server calls it to report progress. Returns
	/// false to ask for the transcode to stop.
	/// </summary>
	public interface IProgress
	{
		bool Update(float percentComplete, IntPtr progressCB);
	}
}
