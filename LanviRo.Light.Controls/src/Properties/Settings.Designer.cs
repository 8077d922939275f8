namespace LanviRo.Light.Controls.Properties {
    
    
    /// <summary>
    /// User settings of the controls. FortumoPurchase records a completed PRO purchase: it starts unpaid and
    /// only the payment page's completion (FortumoWindow) sets it.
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
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FortumoPurchase {
            get {
                return ((bool)(this["FortumoPurchase"]));
            }
            set {
                this["FortumoPurchase"] = value;
            }
        }
    }
}
