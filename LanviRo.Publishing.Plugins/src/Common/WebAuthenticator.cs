using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;
using LanviRo.Publishing.Plugins;
using Solbenex.Components.Common;

namespace LanviRo.Plugins.Common
{
    /// <summary>
    /// Signs in at the address the plugin's settings give and keeps the token the service answers
    /// with, which the publisher then sends with each upload. The service itself is not part of
    /// the program: its reply body is taken as the token.
    /// </summary>
    public abstract class WebAuthenticator : IAuthenticator
    {
        public abstract PublishingAuthenticationType SupportedAuthentication { get; }

        /// <summary>
        /// The sign-in address, read from the settings each time so a changed setting takes effect.
        /// </summary>
        protected abstract Uri SignInUri { get; }

        /// <summary>
        /// The token of the last successful sign-in; null before one.
        /// </summary>
        public string Token { get; private set; }

        public bool AuthenticatedRequired()
        {
            return string.IsNullOrEmpty(Token);
        }

        public void AuthenticateWithUsernamePassword(string username, string password)
        {
            string form = "username=" + HttpUtility.UrlEncode(username) + "&password=" + HttpUtility.UrlEncode(password);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(SignInUri);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] body = Encoding.UTF8.GetBytes(form);
            request.ContentLength = body.Length;
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(body, 0, body.Length);
            }
            Token = ReadToken(request);
            if (string.IsNullOrEmpty(Token))
                throw new InvalidOperationException("The sign-in was refused.");
        }

        /// <summary>
        /// Asks the sign-in address for a token on behalf of the signed-in user; a refusal or an
        /// unreachable service gives false.
        /// </summary>
        public bool AuthenticateCustom(IWin32Window owner)
        {
            try
            {
                Token = ReadToken((HttpWebRequest)WebRequest.Create(SignInUri));
            }
            catch (WebException ex)
            {
                ErrorLog.Default.WriteError(ex, "Sign-in failed: " + SignInUri);
                return false;
            }
            return !AuthenticatedRequired();
        }

        private static string ReadToken(HttpWebRequest request)
        {
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd().Trim();
            }
        }
    }
}
