namespace LanviRo.Model.Implementation.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public string DefaultUserEmailId {
            get {
                return ((string)(this["DefaultUserEmailId"]));
            }
            set {
                this["DefaultUserEmailId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public string LoggedInUserId {
            get {
                return ((string)(this["LoggedInUserId"]));
            }
            set {
                this["LoggedInUserId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public string ShutdownTimestamp {
            get {
                return ((string)(this["ShutdownTimestamp"]));
            }
            set {
                this["ShutdownTimestamp"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public string LastNotice {
            get {
                return ((string)(this["LastNotice"]));
            }
            set {
                this["LastNotice"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public int StartupCount {
            get {
                return ((int)(this["StartupCount"]));
            }
            set {
                this["StartupCount"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public bool TwitterFollowRequested {
            get {
                return ((bool)(this["TwitterFollowRequested"]));
            }
            set {
                this["TwitterFollowRequested"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public string GracenoteUpgradeNotice {
            get {
                return ((string)(this["GracenoteUpgradeNotice"]));
            }
            set {
                this["GracenoteUpgradeNotice"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public string OpmlExport {
            get {
                return ((string)(this["OpmlExport"]));
            }
            set {
                this["OpmlExport"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public bool DrmNotification {
            get {
                return ((bool)(this["DrmNotification"]));
            }
            set {
                this["DrmNotification"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public int WindowHandleId {
            get {
                return ((int)(this["WindowHandleId"]));
            }
            set {
                this["WindowHandleId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public bool MigratedFromSQLCE {
            get {
                return ((bool)(this["MigratedFromSQLCE"]));
            }
            set {
                this["MigratedFromSQLCE"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://address.yahoo.com/")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public string YahooContactsAddress {
            get {
                return ((string)(this["YahooContactsAddress"]));
            }
            set {
                this["YahooContactsAddress"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://people.live.com/")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public string HotmailContactsAddress {
            get {
                return ((string)(this["HotmailContactsAddress"]));
            }
            set {
                this["HotmailContactsAddress"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.google.com/contacts/")]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::Solbenex.Components.Common.RegistrySettingsProvider))]
        public string GmailContactsAddress {
            get {
                return ((string)(this["GmailContactsAddress"]));
            }
            set {
                this["GmailContactsAddress"] = value;
            }
        }
    }
}
