/*
 * Checks how the dependency-injection kernel wires the publishing plugins. The manager is one
 * shared instance, and it maps each PublishType to a plugin's attributes, authenticator and
 * publisher. It throws for a type no plugin covers. CreateKernel is shared with PublisherTests, so
 * both test classes resolve from the same set of modules.
 */
using LanviRo.Model.Implementation;
using LanviRo.Publishing.Plugins;
using LanviRo.Publishing.YouTubePlugin;
using Ninject.Core;
using Solbenex.Components.Common;
using Xunit;

namespace LanviRo.Publishing.Plugins.Tests
{
    public class PublishingPluginManagerTests
    {
        /// <summary>
        /// The kernel as Program.Main builds it, less the desktop's presentation module.
        /// </summary>
        internal static StandardKernel CreateKernel()
        {
            return new StandardKernel(new ModelModule(), new CommonModule(), new PublishingPluginModule());
        }

        [Fact]
        public void HandsOutThePluginThePublishTypeNames()
        {
            using (StandardKernel kernel = CreateKernel())
            {
                IPublishingPluginManager manager = kernel.Get<IPublishingPluginManager>();

                // A second Get returns the very same manager, so every consumer of the kernel
                // shares one instance.
                Assert.Same(manager, kernel.Get<IPublishingPluginManager>());
                Assert.Equal("YouTube", manager.GetAttributes(PublishType.YouTube).Name);
                Assert.Equal("Flickr", manager.GetAttributes(PublishType.Flickr).Name);
                Assert.IsType<YouTubeAuthenticator>(manager.GetAuthentication(PublishType.YouTube));
                // The Flickr authenticator reports Custom rather than a username and password kind
                // of authentication.
                Assert.Equal(PublishingAuthenticationType.Custom, manager.GetAuthentication(PublishType.Flickr).SupportedAuthentication);
                // Asking twice for the same type returns the same publisher object, not a new one
                // per call.
                Assert.Same(manager.GetPublisher(PublishType.Flickr), manager.GetPublisher(PublishType.Flickr));
            }
        }

        [Fact]
        public void RefusesAnUnknownPublishType()
        {
            using (StandardKernel kernel = CreateKernel())
            {
                IPublishingPluginManager manager = kernel.Get<IPublishingPluginManager>();

                // Unknown has no plugin, so the lookup throws PublishingPluginNotFoundException
                // instead of returning null.
                Assert.Throws<PublishingPluginNotFoundException>(() => manager.GetPublisher(PublishType.Unknown));
            }
        }
    }
}
