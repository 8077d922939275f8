/*
 * A plain name and version pair. GetSoftwareForExtension builds one from a file association's
 * friendly app name and product version.
 */
using System;

namespace Solbenex.Components.SystemInformation
{
	internal class Software : ISoftware
	{
		protected string _Name;
		protected string _Version;

		public Software( string name, string version )
		{
			_Name = name;
			_Version = version;
		}
		
		#region ISoftware Members

		public string Name
		{
			get { return _Name; }
		}
		
		public string Version
		{
			get { return _Version; }
		}

		#endregion
	}
}
