/*
 * Guards that throw an XmlException with the given message when a condition holds, or when it
 * fails.
 */
using System.Xml;

namespace Solbenex.Components.iTunes
{
	public class XmlExceptionHelper
	{
		public static void ThrowIf(bool condition, string message)
		{
			if (condition)
			{
				throw new XmlException(message);
			}
		}

		public static void ThrowIfNot(bool condition, string message)
		{
			ThrowIf(!condition, message);
		}
	}
}
