/*
 * Imports podcast subscriptions from a Google Reader account. FetchGRData logs in, extracts the
 * SID and Auth tokens, and requests the subscription list with them. ParseGRData reads that XML
 * into feed URLs, and ExecuteCommand previews each URL and keeps new feeds with media in
 * GSubscriptions. If no URL list comes back, GSubscriptions stays null and WrongUsernamePassword
 * reports whether a request was refused with 403.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;
using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Infrastructure;
using LanviRo.Importers;
using LanviRo.Model.Interfaces;
using System.Web;

namespace LanviRo.Desktop.Command
{
	internal class ImportGRSubscriptionsCommand : CancelableCommandBase
	{
		private readonly IPodcastModel podcastModel;
		const string userAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; dtclient)";

		public string Email { get; private set; }
		public string Pass { get; private set; }
		/// <summary>
		/// Set only when ParseGRData reports an HTTP 403; other failures leave it false.
		/// </summary>
		public bool WrongUsernamePassword { get; private set; }
		public IList<IPodcast> GSubscriptions { get; private set; }

		internal ImportGRSubscriptionsCommand(IPodcastModel model, string email, string pass)
		{
			podcastModel = model;
			Email = email;
			Pass = pass;
		}

		protected override void ExecuteCommand()
		{
			bool authFailed = false;
			IList<string> urls = ParseGRData(Email, Pass, out authFailed);
			// Null means the data could not be fetched; an empty list instead yields an empty
			// GSubscriptions.
			if ( urls == null )
			{
				WrongUsernamePassword = authFailed;
				return;
			}

			GSubscriptions = new List<IPodcast>(urls.Count);

			foreach ( string url in urls )
			{
				Uri uri;
				// Entries that are not absolute URIs are skipped without logging.
				if ( Uri.TryCreate(url, UriKind.Absolute, out uri) )
				{
					IPodcast podcast;
					try
					{
						podcast = podcastModel.GetSubscriptionPreview(uri);
						// Kept only if the preview returned a feed, that feed has at least one
						// media item, and the model does not already store it.
						if ( podcast != null && podcast.Media.Count > 0 && !podcastModel.IsPersisted(podcast) )
							GSubscriptions.Add(podcast);
					}
					catch ( Exception ex )
					{
						ErrorLog.Default.WriteError(ex, "Unable to parse feed while importing from Google Reader: " + uri);
					}
				}
			}
		}

		static HttpWebResponse FetchGRData(string email, string pass)
		{
			var loginListUriBuilder = new UriBuilder("https://www.google.com/accounts/ClientLogin");
			// Email and password are escaped so characters such as & or = cannot break the query
			// string.
			loginListUriBuilder.Query = string.Format(CultureInfo.InvariantCulture, "Email={0}&Passwd={1}&continue={2}&accountType={3}&service={4}",
				Uri.EscapeDataString(email), Uri.EscapeDataString(pass),
				HttpUtility.UrlEncode("http://www.google.com"),
				"HOSTED_OR_GOOGLE",
				"reader");

			HttpWebRequest authRequest = ImporterUtilities.CreateWebRequest(loginListUriBuilder.Uri);
			string result = ImporterUtilities.GetWebText(authRequest, "text/plain");
			// Each pattern captures the text after its key up to the end of that line of the login
			// response; if either token is missing, null is returned and the caller treats it as
			// no data.
			var sid = ImporterUtilities.Parse(result, "SID=(?<SID>[^\\n]+)", "SID");
			var auth = ImporterUtilities.Parse(result, "Auth=(?<AUTH>[^\\n]+)", "AUTH");
			if ( string.IsNullOrEmpty(sid) || string.IsNullOrEmpty(auth) )
				return null;

			loginListUriBuilder = new UriBuilder("https://www.google.com/reader/api/0/subscription/list");
			loginListUriBuilder.Query = HttpUtility.UrlEncode("all=true&output=xml");
			WebResponse response = null;
			HttpWebRequest loginListRequest = null;
			try
			{
				loginListRequest = ImporterUtilities.CreateWebRequest(loginListUriBuilder.Uri);
				// The SID token is sent as a cookie and the Auth token in a GoogleLogin
				// authorization header on the list request.
				string sidCookie = string.Format(CultureInfo.InvariantCulture, "Name=SID;SID={0};Domain=.google.com;Path=/;Expires=160000000000", sid);
				loginListRequest.Headers.Add(HttpRequestHeader.Cookie, sidCookie);

				var gauth = string.Format(CultureInfo.InvariantCulture, "GoogleLogin auth={0}", auth);
				loginListRequest.Headers.Add(HttpRequestHeader.Authorization, gauth);

				response = loginListRequest.GetResponse();

				return (HttpWebResponse)response;
			}
			catch ( WebException ex )
			{
				ErrorLog.Default.WriteError(ex, "Failed to fetch data for rss import!");
				if ( loginListRequest != null )
					loginListRequest.Abort();

				if ( response != null )
					response.Close();
			}

			return null;
		}

		/// <summary>
		/// Returns the feed URLs, or null when nothing could be fetched; authFailed is true only
		/// when a WebException carried a 403 response.
		/// </summary>
		static IList<string> ParseGRData(string email, string pass, out bool authFailed)
		{
			var urls = new List<string>();

			authFailed = false;

			HttpWebResponse response = null;
			try
			{
				try
				{
					response = FetchGRData(email, pass);
					if ( response == null )
						return null;

					using ( Stream data = response.GetResponseStream() )
					{
						var settings = new XmlReaderSettings();
						settings.IgnoreComments = true;
						settings.IgnoreWhitespace = true;
						settings.ValidationType = ValidationType.None;

						using ( var reader = XmlReader.Create(data, settings) )
						{
							while ( reader.Read() )
							{
								// Subscription ids appear as string elements whose first attribute
								// value is id; the reader then moves onto the element's text.
								if ( reader.NodeType == XmlNodeType.Element && reader.Name.Equals("string", StringComparison.InvariantCultureIgnoreCase) && reader.GetAttribute(0).Equals("id", StringComparison.InvariantCultureIgnoreCase) )
								{
									reader.Read();
									var url = reader.ReadContentAsString();
									// An id such as feed/http… keeps only the part from http
									// onward; ids without http are dropped.
									int index = url.IndexOf("http", StringComparison.InvariantCultureIgnoreCase);
									if ( index >= 0 && index < url.Length )
									{
										url = url.Substring(index);
										urls.Add(url);
									}
								}
							}
						}
					}
				}
				catch ( WebException ex )
				{
					var errorResponse = (HttpWebResponse)ex.Response;
					if ( errorResponse != null && errorResponse.StatusCode == HttpStatusCode.Forbidden )
					{
						authFailed = true;
					}
					else
					{
						DTInject.Kernel.Get<IErrorLog>().WriteError(ex, "Failed to request subscriptions from GoogleReader!");
					}
					return null;
				}
			}
			finally
			{
				// Runs on every exit, including the early returns, so a response that was obtained
				// is closed.
				if ( response != null )
					response.Close();
			}

			return urls;
		}
	}
}
