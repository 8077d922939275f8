/*
 * Windows-only extras: AutoPlay defaults and the application registered for a file extension.
 */
namespace Solbenex.Components.SystemInformation
{
	public interface IWindowsOperatingSystem : IOperatingSystem
	{
		IAutoPlay AutoPlay { get; }
		
		ISoftware GetSoftwareForExtension( string extension );
	}
}
