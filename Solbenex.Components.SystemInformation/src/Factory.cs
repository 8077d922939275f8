/*
 * Returns a new Windows ComputerSystem, whose constructor queries WMI immediately.
 */
namespace Solbenex.Components.SystemInformation
{
	public static class Factory
	{
		public static IComputerSystem CreateComputerSystem()
		{
			return new Windows.ComputerSystem();
		}
	}
}
