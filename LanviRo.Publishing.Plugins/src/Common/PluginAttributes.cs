/*
 * Holds a plugin's name and icon, the lists of media types and metadata it accepts, and its
 * account links; the publisher reads the lists at upload time.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using LanviRo.Publishing.Plugins;
using Solbenex.Components.Common;

namespace LanviRo.Plugins.Common
{
    /// <summary>
    /// The attributes a plugin fills in when it is made.
    /// </summary>
    public class PluginAttributes : IAttributes
    {
        public PluginAttributes(string name, Image icon)
        {
            Name = name;
            Icon = icon;
            // Created empty and never replaced, because the setters are private; owners fill them
            // by adding items, usually in the plugin's constructor.
            SupportedMediaTypes = new Collection<MediaType>();
            SupportedMetadata = new Collection<PublishableMetadata>();
        }

        public string Name { get; private set; }
        public Image Icon { get; private set; }
        public Collection<MediaType> SupportedMediaTypes { get; private set; }
        public Collection<PublishableMetadata> SupportedMetadata { get; private set; }
        public string CreateAccountUri { get; set; }
        public string ForgotPasswordUri { get; set; }
        public string AuthenticationInstructions { get; set; }
    }
}
