namespace LanviRo.Publishing.Plugins.Properties {
    
    
    /// <summary>
    /// The addresses of the publishing services. They are user settings, so a run or a test can
    /// point them elsewhere.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.google.com/accounts/ClientLogin")]
        public string YouTubeSignInUri {
            get { return ((string)(this["YouTubeSignInUri"])); }
            set { this["YouTubeSignInUri"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://uploads.gdata.youtube.com/feeds/api/users/default/uploads")]
        public string YouTubeUploadUri {
            get { return ((string)(this["YouTubeUploadUri"])); }
            set { this["YouTubeUploadUri"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.youtube.com/my_videos")]
        public string YouTubeViewPageUri {
            get { return ((string)(this["YouTubeViewPageUri"])); }
            set { this["YouTubeViewPageUri"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.youtube.com/signup")]
        public string YouTubeCreateAccountUri {
            get { return ((string)(this["YouTubeCreateAccountUri"])); }
            set { this["YouTubeCreateAccountUri"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.google.com/accounts/ForgotPasswd")]
        public string YouTubeForgotPasswordUri {
            get { return ((string)(this["YouTubeForgotPasswordUri"])); }
            set { this["YouTubeForgotPasswordUri"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.flickr.com/services/auth/")]
        public string FlickrSignInUri {
            get { return ((string)(this["FlickrSignInUri"])); }
            set { this["FlickrSignInUri"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://api.flickr.com/services/upload/")]
        public string FlickrUploadUri {
            get { return ((string)(this["FlickrUploadUri"])); }
            set { this["FlickrUploadUri"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.flickr.com/photos/me")]
        public string FlickrViewPageUri {
            get { return ((string)(this["FlickrViewPageUri"])); }
            set { this["FlickrViewPageUri"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.flickr.com/signup/")]
        public string FlickrCreateAccountUri {
            get { return ((string)(this["FlickrCreateAccountUri"])); }
            set { this["FlickrCreateAccountUri"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.flickr.com/account/")]
        public string FlickrForgotPasswordUri {
            get { return ((string)(this["FlickrForgotPasswordUri"])); }
            set { this["FlickrForgotPasswordUri"] = value; }
        }
    }
}
