namespace Solbenex.Repository
{
	using Solbenex.Components.Common;

	/// <summary>
	/// This interface models a protocol stack.
	/// </summary>
	public interface IProtocolStack
	{
		/// <summary>
		/// Physical and application protocols, plus USB details.
		/// </summary>
		PhysicalProtocol Physical { get; }
		
		ApplicationProtocol Application { get; }
		
		UsbInfo UsbInfo { get; }
	}
}
