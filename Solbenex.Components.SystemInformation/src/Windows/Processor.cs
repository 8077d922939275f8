/*
 * Reads a processor's name and clock speed from one Win32_Processor property row.
 */
using System.Collections.Generic;

namespace Solbenex.Components.SystemInformation.Windows
{
	internal class Processor : IProcessor
	{
		protected Dictionary<string, string> _Properties;

		public Processor( Dictionary<string, string> properties )
		{
			_Properties = properties;
		}
		
		public string Name
		{
			get { return _Properties[ "Name" ]; }
		}
		
		public int MaxClockSpeed
		{
			// Parsed on every read; an empty value makes int.Parse throw.
			get { return int.Parse( _Properties[ "MaxClockSpeed" ] ); }
		}
	}
}
