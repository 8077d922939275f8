/*
 * Checks for application updates on a timer and decides whether to show the update notice. Each
 * tick, unless the command-line flag is set, marks a check as invoked and runs the check command
 * on a thread pool thread. When the check completes, an available update is presented only if the
 * stored last-notice time is unparsable, in the future, or older than the postpone span. Listeners
 * are then told whether the notice was shown.
 */
using System;
using System.Globalization;
using LanviRo.Infrastructure;
using Ninject.Core;
using LanviRo.Model.Interfaces;
using Ninject;
using LanviRo.Desktop.Classes;
using Solbenex.Components.Common;
using System.Threading;
using LanviRo.Model.Implementation;
using LanviRo.Model.Implementation.Properties;
using LanviRo.Desktop.Controllers;

namespace LanviRo.Desktop.Command
{
    /// <summary>
    /// Checks for updates every hour
    /// </summary>
    public class UpdateCheckCommand : WindowsRepeatableCommandBase
    {
        /// <summary>
        /// Milliseconds in one hour: 1000 × 60 × 60 = 3,600,000.
        /// </summary>
        private const int INTERVAL = (1000 * 60 * 60);
        private static readonly TimeSpan POSTPONE_SHORT = new TimeSpan(24, 0, 0);
        /// <summary>
        /// Mandatory upgrades are re-announced after 24 hours, others after 7 days.
        /// </summary>
        private static readonly TimeSpan POSTPONE_LONG = new TimeSpan(7 * 24, 0, 0);
        public event EventHandler<UpdateCheckCompletedEventArgs> CheckForUpdateComplete = (d, e) => { };
        private readonly ICheckForUpdateCommand cfuc;
        private readonly UpdateInfoController updateInfoController;
        private readonly ICommandLine commandLine;
        /// <summary>
        /// Set by ExecuteCommand and cleared on completion or cancellation, so completions this
        /// command did not start are ignored.
        /// </summary>
        private bool checkInvoked;

        [InjectAttribute]
        public UpdateCheckCommand(UpdateInfoController updateInfoController, ICommandLine commandLine)
            : base(INTERVAL)
        {
            this.commandLine = commandLine;
            this.updateInfoController = updateInfoController;
            cfuc = DTInject.Kernel.Get<ICheckForUpdateCommand>();
            cfuc.Completed += UpdateCheckCompleted;
            cfuc.Canceled += UpdateCheckCanceled;
        }

        private void UpdateCheckCanceled(object sender, EventArgs e)
        {
            checkInvoked = false;
        }

        private void UpdateCheckCompleted(object sender, EventArgs e)
        {
            if (checkInvoked)
            {
                bool present = false;
                if (cfuc.UpdateAvailable)
                {
                    TimeSpan timeSpan = cfuc.MandatoryUpgrade ? POSTPONE_SHORT : POSTPONE_LONG;
                    present = true;

                    DateTime postpone;
                    // Example: last notice three days ago; a non-mandatory update plus seven days
                    // is still four days ahead, so nothing is shown, while a mandatory one plus 24
                    // hours is already past, so the notice is shown. The parsed time is compared
                    // with the current UTC time.
                    if (DateTime.TryParse(Settings.Default.LastNotice, CultureInfo.InvariantCulture, DateTimeStyles.None, out postpone))
                    {
                        if (postpone < DateTime.Now.ToUniversalTime())
                        {
                            postpone = postpone.Add(timeSpan);
                            present = postpone <= DateTime.Now.ToUniversalTime();
                        }
                    }

                    if (present) updateInfoController.Start(cfuc.UpdateVersion, cfuc.ReleaseNotesURL, cfuc.UpgraderURL);
                }
                // Raised for every invoked check; when no update is available the flag is false.
                CheckForUpdateComplete(this, new UpdateCheckCompletedEventArgs(present));
            }
            checkInvoked = false;
        }

        protected override void ExecuteCommand()
        {
            if (commandLine.Flag) return;
            checkInvoked = true;
            ErrorLog.Default.WriteMessage("Checking for updates...");
            // Queued to the thread pool so the timer tick returns without waiting on the check.
            ThreadPool.QueueUserWorkItem(delegate { cfuc.Execute(); });
        }
    }

    public class UpdateCheckCompletedEventArgs : EventArgs
    {
        public bool UpdateNoticePresented { get; private set; }
        public UpdateCheckCompletedEventArgs(bool noticePresented)
        {
            this.UpdateNoticePresented = noticePresented;
        }
    }
}
