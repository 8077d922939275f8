namespace LanviRo.Publishing.Plugins.Properties
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new System.Resources.ResourceManager("LanviRo.Publishing.Plugins.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap YouTubeIcon
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("YouTubeIcon", resourceCulture); }
        }

        internal static System.Drawing.Bitmap FlickrIcon
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("FlickrIcon", resourceCulture); }
        }

        internal static string YouTubeAuthenticationInstructions
        {
            get { return ResourceManager.GetString("YouTubeAuthenticationInstructions", resourceCulture); }
        }

        internal static string FlickrAuthenticationInstructions
        {
            get { return ResourceManager.GetString("FlickrAuthenticationInstructions", resourceCulture); }
        }
    }
}
