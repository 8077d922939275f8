/*
 * Backs a diagnostics dialog: it sends a troubleshooting package built from the user's email,
 * message and sensitive-data choice, switches two error-log domains on or off and saves the result
 * in user preferences, opens the log file, and resets sync info. Slow work runs on a new
 * background thread for each command. Results reach the bound properties, and the externally
 * assigned ShowAlert and CloseDialog commands, only through Post. IsEmailValid and the two logging
 * flags are computed on each read rather than stored.
 */
using System;
using System.Threading;
using System.Windows.Input;
using LanviRo.Light.Command;
using LanviRo.Light.ViewModel.Properties;
using LanviRo.Model.Implementation;
using Solbenex.Components.Common;
using GalaSoft.MvvmLight.Command;

namespace LanviRo.Light.ViewModel
{ 
    public class DiagnosticsViewModel : DtViewModelBase
    {
        public DiagnosticsViewModel(System.Windows.Threading.Dispatcher dispatcher)
            : base(dispatcher)
        {
            
            // IsError is cleared on the calling thread before the worker starts, so a previous
            // failure's flag goes away at once. The worker reads UserEmail, Message and
            // IncludeSensitiveData when it runs, not when the command was invoked.
            this.SendCommand = new RelayCommand(() =>
                {
                    this.IsError = false;
                    Thread t = new Thread((x) => 
                    {
                        // IncludeSensitiveData.Value cannot throw here, because the getter turns a
                        // null backing value into false.
                        this.SendDebugFiles(UserEmail, Message, IncludeSensitiveData.Value);
                    });
                    // Background threads do not keep the process alive, so closing the application
                    // can end a send that has not finished.
                    t.IsBackground = true;
                    t.Start();
                });


            this.LogDntpCommand = new RelayCommand(() =>
                {
                    // ToggleDomain flips the flag on the log itself. The whole resulting flag set,
                    // not just this domain, is then copied as a uint into preferences and saved,
                    // so the logging choice persists.
                    ErrorLog.Default.ToggleDomain(ErrorDomain.DntpCollect);
                    DtModel.Instance.UserPreferences.LogDomains = (uint)ErrorLog.Default.LogDomains;
                    DtModel.Instance.UserPreferences.SaveAndNotifyIfDirty();
                });

            // Same sequence as LogDntpCommand, applied to the Sync domain.
            this.LogSyncCommand = new RelayCommand(() =>
            {
                ErrorLog.Default.ToggleDomain(ErrorDomain.Sync);
                DtModel.Instance.UserPreferences.LogDomains = (uint)ErrorLog.Default.LogDomains;
                DtModel.Instance.UserPreferences.SaveAndNotifyIfDirty();
            });

            this.OpenLogFileCommand = new RelayCommand(() =>
                {
                    // Opening the file runs on its own background thread, which keeps the UI
                    // thread free while the file is opened.
                    Thread t = new Thread((x) => CommonFunctions.OpenFile(ErrorLog.LogFilePath));
                    t.IsBackground = true;
                    t.Start();
                });

            this.ResetSyncInfoCommand = new RelayCommand(() =>
                {
                    Thread t = new Thread((x) =>
                        {
                            // ResetSyncInfo returns a count that fills the resource template,
                            // formatted with the UI culture. The balloon is raised through Post
                            // because this code runs on the worker thread.
                            int count = Diagnostics.ResetSyncInfo();
                            string message = string.Format(System.Globalization.CultureInfo.CurrentUICulture, Resources.DiagnosticsSyncInfoDeleted, count);
                            this.Post(() => ShowAlert.Execute(new BalloonEventArgs(Resources.DiagnosticsCaption, message)));
                        });
                    t.IsBackground = true;
                    t.Start();
                });
        }

        /// <summary>
        /// Notified from the UserEmail setter, because IsEmailValid is computed from UserEmail and
        /// has no setter of its own to raise a change.
        /// </summary>
        const string IsEmailValidPropertyName = "IsEmailValid";

        private bool error;
        private bool sending;
        private string userEmail;
        private string message;
        private string state;



        public ICommand SendCommand { get; private set; }
        public ICommand ShowDialog { get; set; }
        public ICommand CloseDialog { get; set; }
        public ICommand LogDntpCommand { get; private set; }
        public ICommand LogSyncCommand { get; private set; }
        public ICommand ResetSyncInfoCommand { get; set; }
        public ICommand OpenLogFileCommand { get; set; }
        public ICommand ShowAlert { get; set; }

        /// <summary>
        /// Starts as true, so sensitive data is included unless the user clears the option.
        /// </summary>
        private bool? includeSensitiveData = true;
        public bool? IncludeSensitiveData
        {
            // The getter never returns null: a null value reads as false, while the setter still
            // stores and compares the raw nullable value.
            get { return includeSensitiveData.GetValueOrDefault(); }
            set
            {
                if (value == includeSensitiveData)
                {
                    return;
                }

                includeSensitiveData = value;
                RaisePropertyChanged("IncludeSensitiveData");
            }
        }

        public bool IsError
        {
            get
            {
                return error;
            }

            set
            {
                if (value == error)
                {
                    return;
                }

                error = value;
                RaisePropertyChanged("IsError");
            }
        }

        public bool IsSending
        {
            get
            {
                return sending;
            }

            set
            {
                if (value == sending)
                {
                    return;
                }

                sending = value;
                RaisePropertyChanged("IsSending");
            }
        }

        public string UserEmail
        {
            get
            {
                return userEmail; 
            }

            set
            {
                if (value == userEmail)
                {
                    return;
                }

                userEmail = value;
                RaisePropertyChanged("UserEmail");
                RaisePropertyChanged(IsEmailValidPropertyName);
            }
        }

        public string Message
        {
            get
            {
                return message;
            }

            set
            {
                if (value == message)
                {
                    return;
                }

                message = value;
                RaisePropertyChanged("Message");
            }
        }

        public string State
        {
            get
            {
                return state;
            }

            set
            {
                if (value == state)
                {
                    return;
                }

                state = value;
                RaisePropertyChanged("State");
            }
        }

        /// <summary>
        /// Validated on every read. Bindings learn that it changed only through the extra
        /// notification raised when UserEmail is set.
        /// </summary>
        public bool IsEmailValid
        {
            get
            {
                return CommonFunctions.IsValidEmail(UserEmail);  
            }
        }

        public bool IsDntpLogging
        {
            get
            {
                // True when the DntpCollect bit is set in the log's current domain mask, read from
                // ErrorLog each time rather than cached.
                return (ErrorLog.Default.LogDomains & ErrorDomain.DntpCollect) != 0;
            }
        }

        public bool IsSyncLogging
        {
            get
            {
                return (ErrorLog.Default.LogDomains & ErrorDomain.Sync) != 0;
            }
        }

        /// <summary>
        /// Runs on the worker thread started by SendCommand. State and IsSending are set through
        /// Post before the blocking send. On success, Message is cleared and, after a pause, the
        /// dialog is closed and State emptied. On any exception, the error is logged, IsError is
        /// set and State shows the exception text.
        /// </summary>
        private void SendDebugFiles(string userEmailAddress, string message, bool includeSensitiveData)
        {
            try
            {
                this.Post(() =>
                    {
                        this.State = "Sending...";
                        this.IsSending = true;
                    });

                Diagnostics diagnostics = new Diagnostics(DtModel.Instance); 

                diagnostics.SendTroubleshootingPackage(userEmailAddress, message, includeSensitiveData);
                this.Post(() =>
                    {
                        this.State = "Sent successfully!";
                        this.Message = string.Empty;
                    });

                // Keeps the success text visible for two seconds before the dialog closes; only
                // the worker thread is blocked.
                Thread.Sleep(2000);
                this.Post(() =>
                    {
                        this.CloseDialog.Execute(null);
                        this.State = string.Empty;
                    });
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Failed to send diagnostics package by email");
                this.Post(() =>
                    {
                        this.IsError = true;
                        this.State = e.Message;
                    });
            }
            finally
            {
                // Runs after both the success and failure paths, so the sending indicator is
                // always cleared.
                this.Post(() => this.IsSending = false);
            }
        }
    }
} 
