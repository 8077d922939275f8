/*
 * One AutoPlay choice: vendor and product strings, triggering event, handler software.
 */
namespace Solbenex.Components.SystemInformation
{
	public interface IAutoPlayDefault
	{
		string Vendor { get; }
		string Product { get; }
		AutoPlayEvent Event { get; }
		ISoftware Handler { get; }
	}
}
