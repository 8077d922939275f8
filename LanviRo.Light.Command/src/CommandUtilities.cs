/*
 * Builds HTTP web requests that carry a user-agent made from the running program's assembly name
 * and version plus the OS platform and version.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Net;
using System.IO;
using System.Windows.Threading;
using System.Windows;
using Solbenex.Components.Common;
using Solbenex.Components.iTunes;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
using LanviRo.Model.Interfaces;
using LanviRo.Model.Implementation;

namespace LanviRo.Light.Command
{
	static class CommandUtilities
	{
		public static string UserAgent
		{
			get {
				// Falls back to the executing assembly when no entry assembly exists, as when
				// called from unmanaged code.
				AssemblyName name = (Assembly.GetEntryAssembly() != null) ?
					Assembly.GetEntryAssembly().GetName() :
					Assembly.GetExecutingAssembly().GetName();
				return String.Format(CultureInfo.InvariantCulture, "{0} {1} ({2} {3})",
					new object[] { name.Name, name.Version, Environment.OSVersion.Platform, Environment.OSVersion.Version });
			}
		}
		
		public static HttpWebRequest CreateHttpRequest(Uri requestUri)
		{
			HttpWebRequest r = (HttpWebRequest)WebRequest.Create(requestUri);
			r.MaximumAutomaticRedirections = 4;
			// This limit is in kilobytes, so response headers are capped at 4 KB.
			r.MaximumResponseHeadersLength = 4;
			// Sends the current user's default Windows credentials when the server asks for
			// authentication.
			r.Credentials = CredentialCache.DefaultCredentials;
			r.UserAgent = UserAgent;
			return r;
		}
	
	}
}
