/*
 * A display adapter's name and current resolution, in pixels, from WMI.
 */
namespace Solbenex.Components.SystemInformation
{
	public interface IVideoController
	{
		string Name { get; }
		int HorizontalResolution { get; }
		int VerticalResolution { get; }
	}
}
