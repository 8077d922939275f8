/*
 * Runs a two-step subscription import behind a dialog, with importStatus recording which step the
 * next Action click triggers. The first click queues an ImportGRSubscriptionsCommand on the thread
 * pool with the entered credentials. The command's Completed, Canceled and CommandError handlers
 * first detach themselves, then show a message or the fetched list. The second click subscribes
 * each selected podcast on a thread-pool thread and reports how many succeeded. Cancel either
 * stops the running command or closes the dialog.
 */
using System;
using System.Collections.Generic;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Services;
using Solbenex.Components.Common;
using Solbenex.Repository;
using System.Globalization;
using System.Threading;

namespace LanviRo.Desktop.Controllers
{
    class ImportSubscriptionsController
    {
        #region ImportStatus enum
        /// <summary>
        /// Steps of the flow: NotSelected before the fetch starts, Selected once it has been
        /// queued, and Done after saving or when nothing new was found.
        /// </summary>
        public enum ImportStatus
        {
            NotSelected,
            Selected,
            Done
        }
        #endregion

        /// <summary>
        /// Starts at NotSelected, the enum's default, so the first Action click always starts the
        /// fetch.
        /// </summary>
        private ImportStatus importStatus;

        readonly ImportFromGRDialog dialog = new ImportFromGRDialog();
        /// <summary>
        /// Replaced on every fetch; null until the first Action click.
        /// </summary>
        private ImportGRSubscriptionsCommand importCommand;
        readonly IPodcastModel podcastModel;

        public ImportSubscriptionsController()
        {
            // Subscribing goes through the media library, cast to IPodcastModel.
            podcastModel = (IPodcastModel)DtModel.Instance.MediaLibrary;
            dialog.Action += OnAction;
            dialog.Cancel += OnCancel;
            
        }

        /// <summary>
        /// Cancel stops a command whose status is Initialized; in any other case it closes the dialog.
        /// </summary>
        private void OnCancel(object sender, EventArgs e)
        {
            if (importCommand != null && importCommand.Status == ExecutionStatus.Initialized)
            {
                importCommand.Cancel();
            }
            else
            {
                dialog.Close();
            }
        }

        /// <summary>
        /// Selected is set right after the fetch is queued, not when it finishes, so every later
        /// click goes to saving. In the Done state a click does nothing here.
        /// </summary>
        private void OnAction(object sender, ImportCredentialsEventArgs e)
        {
            if (importStatus == ImportStatus.NotSelected)
            {
                dialog.ShowProgressWheel();
                ImportFromGR(e.Username, e.Password);
                importStatus = ImportStatus.Selected;
            }
            else
            {
                if (importStatus == ImportStatus.Selected)
                {
                    SaveSubscriptions(dialog.GetSelectedSubscriptions());
                }
            }
        }


        /// <summary>
        /// The count of successful subscriptions goes into the success text. The failure list is
        /// added only on a partial result. For example, with 5 selected where 2 throw, the message
        /// reports 3 and then lists the two names, one per line. If all 5 fail, only the success
        /// text with 0 is shown.
        /// </summary>
        void SaveSubscriptions(ICollection<IPodcast> gSubscriptions)
    {
            ThreadPool.QueueUserWorkItem(state=>
                                             {
                                                 // The trailing {0} is filled with the
                                                 // newline-separated names that failed.
                                                 var errors = Resources.ImportFromGoogleErrorMessage + "\n{0}";
                                                 string failedNames = "";
                                                 string message = Resources.ImportFromGoogleSuccessMessage;


                                                     int i = 0;
                                                     foreach (var s in gSubscriptions)
                                                     {
                                                         try
                                                         {
                                                             podcastModel.Subscribe(s);
                                                             i++;
                                                         }
                                                         catch (Exception)
                                                         {
                                                             // Any exception from Subscribe counts as a failure
                                                             // for that podcast, and the loop goes on with the
                                                             // next one.
                                                             failedNames += s.Name + "\n";
                                                         }
                                                     }
                                                     message = string.
                                                         Format(
                                                             CultureInfo.
                                                                 CurrentUICulture,
                                                             message, i);
                                                     // Requires both some successes and some failures;
                                                     // when every subscription succeeds or every one
                                                     // fails, no error list is appended.
                                                     if (i > 0 &&
                                                         i <
                                                         gSubscriptions.Count)
                                                         message =
                                                             string.Format(
                                                                 CultureInfo.
                                                                     CurrentUICulture,
                                                                 "{0}\n\n{1}",
                                                                 message,
                                                                 string.Format(CultureInfo.CurrentUICulture, errors, failedNames));

                                                 // Moving to Done makes later Action clicks do
                                                 // nothing.
                                                 importStatus = ImportStatus.Done;
                                                dialog.ShowImportResult(message);

                                             });
           
    }

        /// <summary>
        /// A new command and a new set of handler subscriptions are made for every fetch; Execute
        /// runs off the calling thread.
        /// </summary>
        void ImportFromGR(string email, string pass)
        {
            importCommand = new ImportGRSubscriptionsCommand(podcastModel, email, pass);
            importCommand.Completed +=importCommand_Completed;
            importCommand.Canceled += importCommand_Canceled;
            importCommand.CommandError += importCommand_CommandError;

            ThreadPool.QueueUserWorkItem(state => importCommand.Execute());
        }

        /// <summary>
        /// Called first in each completion handler, so the command holds no reference to this
        /// controller after it finishes.
        /// </summary>
        void Unregister(ICancelableCommand commandToUnregister)
        {
            commandToUnregister.Completed -= importCommand_Completed;
            commandToUnregister.Canceled -= importCommand_Canceled;
            commandToUnregister.CommandError -= importCommand_CommandError;
        }

        void importCommand_CommandError(object sender, Infrastructure.ExceptionEventArgs e)
        {
            // The sender is the command that raised the event, and it is cast back to detach from
            // it.
            Unregister((ImportGRSubscriptionsCommand)sender);
            dialog.HideProgressWheel();

            dialog.ShowImportResult(Resources.ImportFromGoogleUnexpectedError);

        }

        void importCommand_Canceled(object sender, EventArgs e)
        {
            Unregister((ImportGRSubscriptionsCommand)sender);
            dialog.HideProgressWheel();
            dialog.Close();
        }

        /// <summary>
        /// The outcomes are checked in a fixed order: bad credentials first, then a null list
        /// (shown as "try later"), then a non-empty list, which waits for the user's selection. An
        /// empty list ends the flow at Done and relabels the right button with the OK caption.
        /// </summary>
        void importCommand_Completed(object sender, EventArgs e)
        {
            var c = (ImportGRSubscriptionsCommand)sender;
            Unregister((ImportGRSubscriptionsCommand)sender);
            dialog.HideProgressWheel();
            if (c.WrongUsernamePassword)
            {
                dialog.ShowImportResult(Resources.ImportFromGoogleInvalidCredentials);
            }
            else if (c.GSubscriptions == null)
            {
                dialog.ShowImportResult(Resources.ImportFromGoogleTryAgainLater);
            }
            else if (c.GSubscriptions.Count > 0)
            {
                dialog.ShowSubscriptions(c.GSubscriptions);
            }
            else
            {
                importStatus = ImportStatus.Done;
                dialog.btnRight.Text = Resources.OKCaption;
                dialog.ShowImportResult(Resources.GoogleReaderNoNewSubscriptionsMessage);
            }
        }

        public void ShowDialog()
        {
            // The lightbox is built over the main form view taken from the DI kernel; the dialog's
            // right button is passed along with it.
            LightBox lb = new LightBox(DTInject.Kernel.Get<IMainFormView>());
            lb.ShowLightBox(dialog, null, dialog.btnRight);
        }
    }
}
