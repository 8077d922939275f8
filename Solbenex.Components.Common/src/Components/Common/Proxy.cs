/*
 * Returns the default web proxy of the process with its credentials set to the current user's
 * default network credentials.
 */
namespace Solbenex.Components.Common
{
	/// <summary>
	/// Provides proxy informaion.
	/// </summary>
    public class Proxy
    {
		/// <summary>
		/// Gets the proxy object.
		/// </summary>
		/// <returns></returns>
		public static System.Net.IWebProxy GetProxy()
		{
			System.Net.IWebProxy result = System.Net.WebRequest.DefaultWebProxy;
			result.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
			return result;
		}
    }
}
