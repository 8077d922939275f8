using System.Collections.ObjectModel;
using System.Drawing;
using Solbenex.Components.Common;

namespace LanviRo.Publishing.Plugins
{
    /// <summary>
    /// What a publishing service shows and accepts: its name and icon, the media types it takes,
    /// the metadata each upload carries, and the pages of its sign-up and password help.
    /// </summary>
    public interface IAttributes
    {
        string Name { get; }
        Image Icon { get; }
        Collection<MediaType> SupportedMediaTypes { get; }
        Collection<PublishableMetadata> SupportedMetadata { get; }
        string CreateAccountUri { get; }
        string ForgotPasswordUri { get; }
        string AuthenticationInstructions { get; }
    }
}
