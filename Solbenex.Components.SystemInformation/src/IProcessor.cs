/*
 * A processor's name and maximum clock speed, read from Win32_Processor.
 */
namespace Solbenex.Components.SystemInformation
{
	public interface IProcessor
	{
		string Name { get; }
		int MaxClockSpeed { get; }
	}
}
