/*
 * Builds the Flickr plugin. Its constructor fills a PluginAttributes with image as the only media
 * type and four metadata fields, and takes the account links from the settings. It then asks the
 * Ninject container for the authenticator bound to the context variable Authenticator with value
 * Flickr, and wraps the same attributes in a FlickrPublisher. The three properties hand out these
 * fixed objects unchanged.
 */
using System;
using LanviRo.Model.Interfaces;
using LanviRo.Plugins.Common;
using LanviRo.Publishing.Plugins;
using LanviRo.Publishing.Plugins.Properties;
using Ninject.Core;
using Ninject.Core.Parameters;
using Solbenex.Components.Common;

namespace LanviRo.Publishing.FlickrPlugin
{
    /// <summary>
    /// Publishes pictures to Flickr with an optional title, description and tags; pictures are
    /// public unless unchecked.
    /// </summary>
    public class FlickrUploadPlugin : IPublishingPlugin
    {
        private readonly PluginAttributes attributes;
        private readonly IAuthenticator authenticator;
        private readonly IPublisher publisher;

        [Inject]
        public FlickrUploadPlugin(IContainer container)
        {
            attributes = new PluginAttributes("Flickr", Resources.FlickrIcon);
            attributes.SupportedMediaTypes.Add(MediaType.Image);
            // The ids are the keys Upload looks up in each item's MetadataValues, and the names
            // become the form field names posted to the service.
            attributes.SupportedMetadata.Add(new PublishableMetadata(1, "Title", MetadataType.Text, MetadataPrevalence.Many, false, 0, 255, string.Empty) { DefaultAsMediaName = true });
            attributes.SupportedMetadata.Add(new PublishableMetadata(2, "Description", MetadataType.Text, MetadataPrevalence.Many, false, 0, 5000, string.Empty));
            attributes.SupportedMetadata.Add(new PublishableMetadata(3, "Tags", MetadataType.Text, MetadataPrevalence.Many, false, 0, 1000, string.Empty));
            // The only Boolean field, defaulting to true; when an item carries a value, it is
            // posted as the text True or False.
            attributes.SupportedMetadata.Add(new PublishableMetadata(4, "Public", MetadataType.Boolean, MetadataPrevalence.Many, false, 0, 0, true));
            attributes.CreateAccountUri = Settings.Default.FlickrCreateAccountUri;
            attributes.ForgotPasswordUri = Settings.Default.FlickrForgotPasswordUri;
            attributes.AuthenticationInstructions = Resources.FlickrAuthenticationInstructions;

            authenticator = container.Get<IAuthenticator>(With.Parameters.ContextVariable("Authenticator", "Flickr"));
            // The publisher shares this attributes object, so media types or metadata added to it
            // later also change what gets uploaded.
            publisher = new FlickrPublisher(attributes);
        }

        public IAttributes Attributes
        {
            get { return attributes; }
        }

        public IAuthenticator Authenticator
        {
            get { return authenticator; }
        }

        public IPublisher Publisher
        {
            get { return publisher; }
        }

        private class FlickrPublisher : HttpUploadPublisher
        {
            public FlickrPublisher(IAttributes attributes) : base(attributes)
            {
            }

            public override Uri ViewPage
            {
                get { return new Uri(Settings.Default.FlickrViewPageUri); }
            }

            /// <summary>
            /// A new Uri is built from the settings at each read, so a changed setting applies to
            /// the next upload; an invalid address throws inside Upload, and Publish records it as
            /// that item's failure.
            /// </summary>
            protected override Uri UploadUri
            {
                get { return new Uri(Settings.Default.FlickrUploadUri); }
            }
        }
    }
}
