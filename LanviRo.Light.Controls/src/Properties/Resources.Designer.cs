namespace LanviRo.Light.Controls.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc. Public, as the program's
    ///   tray menu and windows read it too.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanviRo.Light.Controls.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AboutAcknowledgements {
            get {
                return ResourceManager.GetString("AboutAcknowledgements", resourceCulture);
            }
        }

        public static string AboutLicenseAgreement {
            get {
                return ResourceManager.GetString("AboutLicenseAgreement", resourceCulture);
            }
        }

        public static string AboutMenuItem {
            get {
                return ResourceManager.GetString("AboutMenuItem", resourceCulture);
            }
        }

        public static string AboutWindowTitle {
            get {
                return ResourceManager.GetString("AboutWindowTitle", resourceCulture);
            }
        }

        public static string AirSyncHelpUrl {
            get {
                return ResourceManager.GetString("AirSyncHelpUrl", resourceCulture);
            }
        }

        public static string CancelButton {
            get {
                return ResourceManager.GetString("CancelButton", resourceCulture);
            }
        }

        public static string CloseButton {
            get {
                return ResourceManager.GetString("CloseButton", resourceCulture);
            }
        }

        public static string ConnectButton {
            get {
                return ResourceManager.GetString("ConnectButton", resourceCulture);
            }
        }

        public static string ConnectionLost {
            get {
                return ResourceManager.GetString("ConnectionLost", resourceCulture);
            }
        }

        public static string ContinueButton {
            get {
                return ResourceManager.GetString("ContinueButton", resourceCulture);
            }
        }

        public static string DiagnosticsDescription {
            get {
                return ResourceManager.GetString("DiagnosticsDescription", resourceCulture);
            }
        }

        public static string DiagnosticsDialogTitle {
            get {
                return ResourceManager.GetString("DiagnosticsDialogTitle", resourceCulture);
            }
        }

        public static string DiagnosticsEmailLabel {
            get {
                return ResourceManager.GetString("DiagnosticsEmailLabel", resourceCulture);
            }
        }

        public static string DiagnosticsIncludeSensitiveData {
            get {
                return ResourceManager.GetString("DiagnosticsIncludeSensitiveData", resourceCulture);
            }
        }

        public static string DiagnosticsMessageLabel {
            get {
                return ResourceManager.GetString("DiagnosticsMessageLabel", resourceCulture);
            }
        }

        public static string HelpMenuItem {
            get {
                return ResourceManager.GetString("HelpMenuItem", resourceCulture);
            }
        }

        public static string HelpWindowsUrl {
            get {
                return ResourceManager.GetString("HelpWindowsUrl", resourceCulture);
            }
        }

        public static string InstructionsAirSync {
            get {
                return ResourceManager.GetString("InstructionsAirSync", resourceCulture);
            }
        }

        public static string InstructionsTitle {
            get {
                return ResourceManager.GetString("InstructionsTitle", resourceCulture);
            }
        }

        public static string InstructionsUsb {
            get {
                return ResourceManager.GetString("InstructionsUsb", resourceCulture);
            }
        }

        public static string InstructionsWindowTitle {
            get {
                return ResourceManager.GetString("InstructionsWindowTitle", resourceCulture);
            }
        }

        public static string LanviRoWindowCaption {
            get {
                return ResourceManager.GetString("LanviRoWindowCaption", resourceCulture);
            }
        }

        public static string LogAirSyncMenuItem {
            get {
                return ResourceManager.GetString("LogAirSyncMenuItem", resourceCulture);
            }
        }

        public static string ManualConnectMenuItem {
            get {
                return ResourceManager.GetString("ManualConnectMenuItem", resourceCulture);
            }
        }

        public static string ManualConnectMenuItemOff {
            get {
                return ResourceManager.GetString("ManualConnectMenuItemOff", resourceCulture);
            }
        }

        public static string MenuItemAirSyncAlerts {
            get {
                return ResourceManager.GetString("MenuItemAirSyncAlerts", resourceCulture);
            }
        }

        public static string MenuItemLoadITunes {
            get {
                return ResourceManager.GetString("MenuItemLoadITunes", resourceCulture);
            }
        }

        public static string MenuItemLoadWMP {
            get {
                return ResourceManager.GetString("MenuItemLoadWMP", resourceCulture);
            }
        }

        public static string MenuItemSyncAlerts {
            get {
                return ResourceManager.GetString("MenuItemSyncAlerts", resourceCulture);
            }
        }

        public static string NoDevicesConnected {
            get {
                return ResourceManager.GetString("NoDevicesConnected", resourceCulture);
            }
        }

        public static string NotificationAreaIconTooltip {
            get {
                return ResourceManager.GetString("NotificationAreaIconTooltip", resourceCulture);
            }
        }

        public static string OnBoardingExportFolder {
            get {
                return ResourceManager.GetString("OnBoardingExportFolder", resourceCulture);
            }
        }

        public static string OnBoardingMigration {
            get {
                return ResourceManager.GetString("OnBoardingMigration", resourceCulture);
            }
        }

        public static string OnBoardingMigrationGuide {
            get {
                return ResourceManager.GetString("OnBoardingMigrationGuide", resourceCulture);
            }
        }

        public static string OnBoardingWelcome {
            get {
                return ResourceManager.GetString("OnBoardingWelcome", resourceCulture);
            }
        }

        public static string OnBoardingWelcomeTitle {
            get {
                return ResourceManager.GetString("OnBoardingWelcomeTitle", resourceCulture);
            }
        }

        public static string OpenLogFile {
            get {
                return ResourceManager.GetString("OpenLogFile", resourceCulture);
            }
        }

        public static string OptimizeAudio {
            get {
                return ResourceManager.GetString("OptimizeAudio", resourceCulture);
            }
        }

        public static string OptimizeVideo {
            get {
                return ResourceManager.GetString("OptimizeVideo", resourceCulture);
            }
        }

        public static string PairButton {
            get {
                return ResourceManager.GetString("PairButton", resourceCulture);
            }
        }

        public static string PasscodeLabel {
            get {
                return ResourceManager.GetString("PasscodeLabel", resourceCulture);
            }
        }

        public static string PreferencesMenuItem {
            get {
                return ResourceManager.GetString("PreferencesMenuItem", resourceCulture);
            }
        }

        public static string QuitMenuItem {
            get {
                return ResourceManager.GetString("QuitMenuItem", resourceCulture);
            }
        }

        public static string ResetSyncInfo {
            get {
                return ResourceManager.GetString("ResetSyncInfo", resourceCulture);
            }
        }

        public static string ResolveButton {
            get {
                return ResourceManager.GetString("ResolveButton", resourceCulture);
            }
        }

        public static string ScanMenuItem {
            get {
                return ResourceManager.GetString("ScanMenuItem", resourceCulture);
            }
        }

        public static string ScanMenuItemOff {
            get {
                return ResourceManager.GetString("ScanMenuItemOff", resourceCulture);
            }
        }

        public static string SendButton {
            get {
                return ResourceManager.GetString("SendButton", resourceCulture);
            }
        }

        public static string SendErrorLogMenuItem {
            get {
                return ResourceManager.GetString("SendErrorLogMenuItem", resourceCulture);
            }
        }

        public static string ShowOnConnect {
            get {
                return ResourceManager.GetString("ShowOnConnect", resourceCulture);
            }
        }

        public static string SkipButton {
            get {
                return ResourceManager.GetString("SkipButton", resourceCulture);
            }
        }

        public static string SyncOnConnect {
            get {
                return ResourceManager.GetString("SyncOnConnect", resourceCulture);
            }
        }

        public static string UnpairButton {
            get {
                return ResourceManager.GetString("UnpairButton", resourceCulture);
            }
        }

        public static string UpdateMenuItem {
            get {
                return ResourceManager.GetString("UpdateMenuItem", resourceCulture);
            }
        }

        public static string UpdateMenuItemOff {
            get {
                return ResourceManager.GetString("UpdateMenuItemOff", resourceCulture);
            }
        }
    }
}
