/*
 * Imports media from a web link that is typed into the import view or dropped onto it. The link
 * becomes a Uri, a CreateDownloadItemCommand runs on the thread pool, and the view shows busy.
 * Each outcome handler detaches from the command, hides busy, and then either hands the resulting
 * DownloadItem to ActivityController or shows an error. Handlers check importView for null because
 * Stop or Dispose may close the view while a command is still running. The controller registers
 * itself with ControllerManager when constructed.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Ninject.Core;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Views;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using LanviRo.Publishing.Plugins;
using LanviRo.Services;
using LanviRo.Services.Statistics;
using LanviRo.Importers;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;

namespace LanviRo.Desktop.Controllers
{
    public class ImportController : DisposableBase, IController
    {
        private readonly IContainer container;
        private readonly ActivityController activityController;
        /// <summary>
        /// Null after CloseView or Dispose, and command handlers return early in that case.
        /// </summary>
        private ImportView importView;

        /// <summary>
        /// The view is created once here with its handlers attached, and Start only shows it.
        /// </summary>
        [Inject]
        public ImportController(IContainer container, ActivityController activityController)
        {
            this.container = container;
            this.activityController = activityController;

            this.container.Get<ControllerManager>().Add(this);


            this.importView = new ImportView();
            this.importView.Import += this.importView_Import;
            this.importView.Drag += this.importView_Drag;
            this.importView.Drop += this.importView_Drop;
        }

        #region IController Members
        public void Start()
        {
            this.importView.Show();
        }

        public void Stop()
        {
            this.CloseView();
        }
        #endregion

        /// <summary>
        /// Events are attached before the command is queued, so an outcome raised by a fast worker
        /// is still handled. The link is echoed into the view, which matters for drops. One
        /// statistics action is posted per call.
        /// </summary>
        public void CreateDownload(Uri importLink)
        {
            ICreateDownloadItemCommand createDownloadCommand = new CreateDownloadItemCommand()
            {
                DownloadLink = importLink
            };

            RegisterCommandEvents(createDownloadCommand);
            ThreadPool.QueueUserWorkItem(delegate(object obj)
            {
                createDownloadCommand.Execute();
            });

            importView.ImportLink = importLink.ToString();
            importView.ShowBusy();

            WebImportAction importAction = new WebImportAction();
            importAction.Occured = DateTime.Now;
            importAction.MediaType = WebImportType.ImportLink;
            StatisticsManager.PostAction(importAction);
        }

        /// <summary>
        /// A string that cannot be parsed as a Uri shows LinkFormatNotValid and starts nothing. For
        /// example, a bare word such as "music" throws UriFormatException here.
        /// </summary>
        private void importView_Import(object sender, ImportEventArgs e)
        {
            Uri importUri;

            try
            {
                importUri = new Uri(e.ImportLink);
            }
            catch (UriFormatException)
            {
                importView.ShowError(LanviRo.Desktop.Forms.Properties.Resources.LinkFormatNotValid);
                return;
            }
            
            CreateDownload(importUri);
        }

        /// <summary>
        /// Detaches from the command first, so each command reports at most once to these handlers.
        /// </summary>
        private void createDownloadCommand_Canceled(object sender, EventArgs e)
        {
            UnregisterCommandEvents((ICreateDownloadItemCommand)sender);
            // After Stop (the program quits) the view is closed and there is nothing to show.
            if (importView == null)
            {
                return;
            }

            importView.HideBusy();
            importView.ShowError(LanviRo.Desktop.Forms.Properties.Resources.DownloadWasCancelled);
        }

        private void createDownloadCommand_Error(object sender, ExceptionEventArgs e)
        {
            UnregisterCommandEvents((ICreateDownloadItemCommand)sender);
            if (importView == null)
            {
                return;
            }

            importView.HideBusy();
            importView.ShowError(e.Exception.Message);
        }

        /// <summary>
        /// A null DownloadItem means the command did not produce a download for the link, so
        /// UnsupportedLink is shown. Otherwise the item goes to ActivityController and the link
        /// field is cleared.
        /// </summary>
        private void createDownloadCommand_Completed(object sender, EventArgs e)
        {
            UnregisterCommandEvents((ICreateDownloadItemCommand)sender);
            if (importView == null)
            {
                return;
            }

            importView.HideBusy();

            var createDownloadCommand = (ICreateDownloadItemCommand) sender;
            if (createDownloadCommand.DownloadItem != null)
            {
                activityController.CreateDownload(createDownloadCommand.DownloadItem, ImportKind.GenericImport, true);
                importView.ImportLink = string.Empty;
            }
            else
            {
                importView.ShowError(LanviRo.Desktop.Forms.Properties.Resources.UnsupportedLink);
            }
        }


        /// <summary>
        /// A drop starts the download at once when the clipboard helper finds a media Uri, and is
        /// otherwise ignored.
        /// </summary>
        private void importView_Drop(object sender, DragEventArgs e)
        {
            // We want to find out what the URL is and pre-populate the Web on the Go field
            var dtClipboard = this.container.Get<IDTClipboard>();
            Uri importUri;

            importUri = dtClipboard.ContainsMediaUri(e);

            if (importUri != null)
            {
                CreateDownload(importUri);
            }
        }

        /// <summary>
        /// Picks Copy when the source allows it, else Link, else None. For example, a source
        /// allowing Link and Move gets Link. None is also used when no media Uri is found.
        /// </summary>
        private void importView_Drag(object sender, DragEventArgs e)
        {
            // We want to find out what the URL is and pre-populate the Web on the Go field
            var dtClipboard = this.container.Get<IDTClipboard>();
            Uri importUri;

            importUri = dtClipboard.ContainsMediaUri(e);

            if (importUri != null)
            {
                if ((e.AllowedEffect & DragDropEffects.Copy) != 0)
                {
                    e.Effect = DragDropEffects.Copy;
                }
                else if ((e.AllowedEffect & DragDropEffects.Link) != 0)
                {
                    e.Effect = DragDropEffects.Link;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// A second call does nothing because importView is set to null.
        /// </summary>
        private void CloseView()
        {
            if (importView != null)
            {
                importView.Import -= importView_Import;
                importView.Close();
                importView = null;
            }
        }

        /// <summary>
        /// The three handlers are attached and detached as one set. Each handler passes its sender
        /// back here to detach.
        /// </summary>
        private void RegisterCommandEvents(ICancelableCommand command)
        {
            command.Completed += createDownloadCommand_Completed;
            command.Canceled += createDownloadCommand_Canceled;
            command.CommandError += createDownloadCommand_Error;
        }

        private void UnregisterCommandEvents(ICancelableCommand command)
        {
            command.Completed -= createDownloadCommand_Completed;
            command.Canceled -= createDownloadCommand_Canceled;
            command.CommandError -= createDownloadCommand_Error;
        }

        /// <summary>
        /// When disposing, the view is closed the same way as CloseView, so later command outcomes
        /// find importView null and return.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (importView != null)
                {
                    importView.Import -= importView_Import;
                    importView.Close();
                    importView = null;
                }
            }
        }
    }
}
