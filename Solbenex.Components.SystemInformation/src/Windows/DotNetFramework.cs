/*
 * Describes one installed .NET Framework version and detects installed versions from the local
 * machine registry. A version is reported either because the 1.0 policy key exists, or for each
 * NDP subkey whose Install or Setup\InstallSuccess value equals 1.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Solbenex.Components.SystemInformation.Windows
{
	internal class DotNetFramework : ISoftware
	{
		protected string _Version;

		public DotNetFramework( string version )
		{
			_Version = version;
		}

		#region ISoftware Members

		public String Name
		{
			get { return ".NET Framework"; }
		}

		public String Version
		{
			get { return _Version; }
		}

		#endregion

		/// <summary>
		/// The 1.0 entry depends only on the key existing; NDP entries use the subkey name verbatim
		/// as the version string.
		/// </summary>
		public static IList<ISoftware> GetInstalledFrameworks()
		{
			List<ISoftware> frameworks = new List<ISoftware>();
			
			RegistryKey netFxKey = Registry.LocalMachine.OpenSubKey(
				"Software\\Microsoft\\.NETFramework\\Policy\\v1.0" );

			if( netFxKey != null )
			{
				frameworks.Add( new DotNetFramework( "1.0" ) );
			}
			
			netFxKey = Registry.LocalMachine.OpenSubKey(
				"Software\\Microsoft\\NET Framework Setup\\NDP" );

			if( netFxKey != null )
			{
				string[] keyNames = netFxKey.GetSubKeyNames();
				
				foreach( string keyName in keyNames )
				{
					RegistryKey installKey = netFxKey.OpenSubKey( keyName );
					
					if( CheckStandardInstall( installKey ) || Check_v30_Install( installKey ) )
					{
						frameworks.Add( new DotNetFramework( keyName ) );
					}
				}
			}
			
			return frameworks;
		}

		protected static bool CheckStandardInstall( RegistryKey regKey )
		{
			return AsBool( regKey.GetValue( "Install" ) );
		}
		
		protected static bool Check_v30_Install( RegistryKey regKey )
		{
			bool installed = false;
			
			RegistryKey installKey = regKey.OpenSubKey( "Setup" );
			
			if( installKey != null )
			{
				installed = AsBool( installKey.GetValue( "InstallSuccess" ) );
			}
			
			return installed;
		}

		/// <summary>
		/// Null, meaning the value is absent, is false. Any other value must be a boxed int, or the
		/// cast throws InvalidCastException; only 1 counts as true.
		/// </summary>
		protected static bool AsBool( object regValue )
		{
			bool boolValue = false;
			
			if( regValue != null )
			{
				boolValue = ( (int) regValue ) == 1;
			}
			
			return boolValue;
		}
	}
}
