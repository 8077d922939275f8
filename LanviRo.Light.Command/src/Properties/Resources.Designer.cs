namespace LanviRo.Light.Command.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanviRo.Light.Command.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string DefaultBalloonTitle {
            get {
                return ResourceManager.GetString("DefaultBalloonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The FAQ site; a page number is appended to it.
        /// </summary>
        internal static string FaqBaseUrl {
            get {
                return ResourceManager.GetString("FaqBaseUrl", resourceCulture);
            }
        }
        
        internal static string LaunchingITunesDialogMessage {
            get {
                return ResourceManager.GetString("LaunchingITunesDialogMessage", resourceCulture);
            }
        }
        
        internal static string LaunchingITunesDialogTitle {
            get {
                return ResourceManager.GetString("LaunchingITunesDialogTitle", resourceCulture);
            }
        }
        
        internal static string PlaylistImportConflictDialogMessage {
            get {
                return ResourceManager.GetString("PlaylistImportConflictDialogMessage", resourceCulture);
            }
        }
        
        internal static string PlaylistImportConflictDialogTitle {
            get {
                return ResourceManager.GetString("PlaylistImportConflictDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The update server's address. It is a user setting rather than a resource, so a run or
        ///   a test can point the update check elsewhere.
        /// </summary>
        internal static string UpgradeCheckUrl {
            get {
                return Settings.Default.UpgradeCheckUrl;
            }
        }
    }
}
