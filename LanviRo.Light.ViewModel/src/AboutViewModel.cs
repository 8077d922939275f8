/*
 * Supplies the data and commands for an about screen: the running application's version formatted
 * through a localized pattern, a command that opens an acknowledgements page stored beside the
 * executable, and a command that opens the license agreement address in a browser. A failure to
 * open the local page is logged and, if a callback was given, reported to the user through it.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using LanviRo.Light.ViewModel.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Solbenex.Components.Common;

namespace LanviRo.Light.ViewModel
{
    public class AboutViewModel : ViewModelBase
    {
        public AboutViewModel(Action<string> showAlert)
        {
            ShowAlert = showAlert;
            // The version comes from the entry assembly, the program that was launched, not from
            // this library.
            Version appVersion = Assembly.GetEntryAssembly().GetName().Version;
            AppVersion = string.Format(
                CultureInfo.CurrentUICulture, 
                Resources.AboutVersion,
                appVersion);


            OpenAcknowledgementsCommand = new RelayCommand(() =>
                {
                    string asmLocation = Assembly.GetEntryAssembly().Location;
                    // The path is built from the executable's folder, so the page has to sit next
                    // to it.
                    string ackPath = Path.Combine(Path.GetDirectoryName(asmLocation), "acknowledgments.html");

                    try
                    {
                        Process.Start(ackPath);
                    }
                    catch (Exception e)
                    {
                        ErrorLog.Default.WriteError(e, "Failed to open acknowledgements.html file in default browser.");
                        if (ShowAlert != null)
                            ShowAlert(Resources.AboutAckError);
                    }
                });

            OpenLicenseAgreementCommand = new RelayCommand(() =>
                CommonFunctions.OpenBrowser(Resources.AboutEulaUrl));
        }

        public ICommand OpenAcknowledgementsCommand { get; private set; }

        public ICommand OpenLicenseAgreementCommand { get; private set; }

        public Action<string> ShowAlert { get; private set; }

        public string AppVersion { get; private set; }
    }
}
