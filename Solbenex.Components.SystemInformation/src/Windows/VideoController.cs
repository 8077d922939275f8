/*
 * Wraps one Win32_VideoController property row, exposing the name and the current resolution
 * parsed to integers on every read.
 */
using System;
using System.Collections.Generic;

namespace Solbenex.Components.SystemInformation.Windows
{
	internal class VideoController : IVideoController
	{
		protected Dictionary<string, string> _Properties;

		public VideoController( Dictionary<string, string> properties )
		{
			_Properties = properties;
		}
		
		public string Name
		{
			get { return _Properties[ "Name" ]; }
		}
		
		public int HorizontalResolution
		{
			get { return ToInt( _Properties[ "CurrentHorizontalResolution" ] ); }
		}

		public int VerticalResolution
		{
			get { return ToInt( _Properties[ "CurrentVerticalResolution" ] ); }
		}

		/// <summary>
		/// An empty value, as stored for a null WMI value, yields 0, and "1024" yields 1024. Other
		/// non-numeric text throws FormatException.
		/// </summary>
		private static int ToInt( string strRes )
		{
			int res = 0;
			
			if( strRes != "" )
			{
				res = Int32.Parse( strRes );
			}
			
			return res;
		}
	}
}
