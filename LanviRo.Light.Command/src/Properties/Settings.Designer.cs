namespace LanviRo.Light.Command.Properties {
    
    
    /// <summary>
    /// The update server's address, a user setting so a run or a test can point it elsewhere.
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
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.lanviro.com/update/light.xml")]
        public string UpgradeCheckUrl {
            get { return ((string)(this["UpgradeCheckUrl"])); }
            set { this["UpgradeCheckUrl"] = value; }
        }
    }
}
