using System;
using LanviRo.Plugins.Common;
using LanviRo.Publishing.Plugins;
using LanviRo.Publishing.Plugins.Properties;

namespace LanviRo.Publishing.YouTubePlugin
{
    /// <summary>
    /// Signs in to YouTube with a user name and password.
    /// </summary>
    public class YouTubeAuthenticator : WebAuthenticator
    {
        public override PublishingAuthenticationType SupportedAuthentication
        {
            get { return PublishingAuthenticationType.UsernamePassword; }
        }

        protected override Uri SignInUri
        {
            get { return new Uri(Settings.Default.YouTubeSignInUri); }
        }
    }
}
