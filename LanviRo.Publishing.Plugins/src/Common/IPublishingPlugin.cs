using LanviRo.Publishing.Plugins;

namespace LanviRo.Plugins.Common
{
    /// <summary>
    /// A publishing service: what it shows and accepts, how to sign in to it, and what uploads to
    /// it. PublishingPluginManager hands out each part by PublishType.
    /// </summary>
    public interface IPublishingPlugin
    {
        IAttributes Attributes { get; }
        IAuthenticator Authenticator { get; }
        IPublisher Publisher { get; }
    }
}
