namespace LanviRo.Desktop.Forms.Properties
{
    /// <summary>
    /// User settings of the desktop screens. Public because LanviRo.Desktop (005) reads and writes
    /// them at start-up and on a crash.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Set when the program crashed, so the error log is offered on the next start.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SendErrorLog
        {
            get
            {
                return ((bool)(this["SendErrorLog"]));
            }
            set
            {
                this["SendErrorLog"] = value;
            }
        }

        /// <summary>
        /// Set once ClearType has been switched on, so it is done only on the first start.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SetClearType
        {
            get
            {
                return ((bool)(this["SetClearType"]));
            }
            set
            {
                this["SetClearType"] = value;
            }
        }
    }
}
