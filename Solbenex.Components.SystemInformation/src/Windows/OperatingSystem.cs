using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Solbenex.Components.SystemInformation.Windows
{
	/// <summary>
	/// Wraps one Win32_OperatingSystem row. The .NET, iTunes and AutoPlay reads are done anew on
	/// every access.
	/// </summary>
	public class OperatingSystem : IWindowsOperatingSystem
	{
		protected Dictionary<string, string> _Properties;

		public OperatingSystem( Dictionary<string, string> properties )
		{
			_Properties = properties;
		}

		#region Interface IOperatingSystem members

		public string Name
		{
			// "Caption" holds the product name and "Version" the build number string.
			get { return _Properties[ "Caption" ]; }
		}

		public string Version
		{
			get { return _Properties[ "Version" ]; }
		}

		public IList<ISoftware> DotNetFrameworks
		{
			get
			{
				return DotNetFramework.GetInstalledFrameworks();
			}
		}

		public IiTunes iTunes
		{
			get
			{
				// Builds a new instance, which reads the whole library again on each access.
				return new iTunes();
			}
		}

		#endregion

		#region Interface IWindowsOperatingSystem members
		
		public IAutoPlay AutoPlay
		{
			get
			{
				return new AutoPlay();
			}
		}

		/// <summary>
		/// Returns null when no program is associated with the extension. The version is "" when it
		/// cannot be read.
		/// </summary>
		public ISoftware GetSoftwareForExtension( string extension )
		{
			ISoftware software = null;
			
			uint length = 0;
			
			// A call with a null buffer asks only for the needed length in characters, counting
			// the terminating null.
			uint hr = AssocQueryString( AssocF.Verify, AssocStr.FriendlyAppName, extension, null, null, ref length );
			if( length > 0 )
			{
				// The second call fills a buffer of exactly the size that was reported.
				StringBuilder friendlyAppName = new StringBuilder( (int) length );
				
				hr = AssocQueryString( AssocF.Verify, AssocStr.FriendlyAppName, extension, null, friendlyAppName, ref length );

				string version = "";
				
				// Any failure in finding the executable or reading its version is swallowed, so
				// the name is still returned.
				try
				{
					// length is reused here, and this call sets it to the size the executable path
					// needs.
					hr = AssocQueryString( AssocF.Verify, AssocStr.Executable, extension, null, null, ref length );
					
					StringBuilder exeName = new StringBuilder( (int) length );
					hr = AssocQueryString( AssocF.Verify, AssocStr.Executable, extension, null, exeName, ref length );

					FileVersionInfo version_info = FileVersionInfo.GetVersionInfo( exeName.ToString() );
					
					version = version_info.ProductVersion;
				} catch
				{
				}
				
				software = new Software( friendlyAppName.ToString(), version );
			}
			
			return software;
		}

		#endregion
		
		/// <summary>
		/// CharSet.Auto binds the Unicode entry point, so lengths are counted in characters.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("Shlwapi.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		private static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [System.Runtime.InteropServices.Out] StringBuilder pszOut, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] ref uint pcchOut);

		/// <summary>
		/// Flag values passed straight to the Shell API and combinable. Init_ByExeName and
		/// Open_ByExeName share one value.
		/// </summary>
		[Flags]
		private enum AssocF
		{
			Init_NoRemapCLSID	= 0x0001,

			Init_ByExeName	 	= 0x0002,

			Open_ByExeName	 	= 0x0002,

			Init_DefaultToStar	= 0x0004,

			Init_DefaultToFolder= 0x0008,

			/// <summary>Ignore user settings.</summary>
			NoUserSettings	 	= 0x0010,

			/// <summary>Do not truncate the return string.</summary>
			NoTruncate	 		= 0x0020,

			/// <summary>Verify that the data is accurate.</summary>
			Verify				= 0x0040,

			RemapRunDll			= 0x0080,

			/// <summary>Do not fix errors in the Command information.</summary>
			NoFixUps			= 0x0100,

			IgnoreBaseClass	 	= 0x0200,
		}

		/// <summary>
		/// Numbering starts at 1 to match the native string identifiers.
		/// </summary>
		private enum AssocStr
		{
			/// <summary>The default command string.</summary>
			Command = 1,

			/// <summary>The executable name;
			/// for example, &quot;internat.exe&quot; for the .intl file type.</summary>
			Executable,

			FriendlyDocName,

			FriendlyAppName,

			NoOpen,

			ShellNewValue,

			/// <summary>Used to fill in the application's DDE command string.</summary>
			DDECommand,

			/// <summary>Used to fill in the application's IfExec value.</summary>
			DDEIfExec,

			/// <summary>Used to fill in the application's DDE application string.</summary>
			DDEApplication,

			/// <summary>Used to fill in the application's DDE topic string.</summary>
			DDETopic,
		}
	}
}
