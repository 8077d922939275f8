using System;
using LanviRo.Plugins.Common;
using LanviRo.Publishing.Plugins;
using LanviRo.Publishing.Plugins.Properties;

namespace LanviRo.Publishing.FlickrPlugin
{
    /// <summary>
    /// Signs in to Flickr by the service's own means (Custom): the token comes from the sign-in
    /// address.
    /// </summary>
    public class FlickrAuthenticator : WebAuthenticator
    {
        public override PublishingAuthenticationType SupportedAuthentication
        {
            get { return PublishingAuthenticationType.Custom; }
        }

        protected override Uri SignInUri
        {
            get { return new Uri(Settings.Default.FlickrSignInUri); }
        }
    }
}
