/*
 * Decides whether the media library database needs a schema or metadata upgrade and, if so, runs
 * it on a thread-pool thread while blocking the caller. A progress dialog is shown modally only
 * when the upgrade outlasts a short wait. The completion and error handlers signal the wait and
 * close the dialog, and Start returns whether the upgrade completed. A separate static check
 * inspects an existing database's playlist table to pick a MigrationLevel.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using LanviRo.Infrastructure;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using NHibernate;

namespace Solbenex.Repository
{
    public class UpgradeDbController : DisposableBase, IUpgradeDb
    {
        private UpgradeDbDialog upgradeDBDialog;
        /// <summary>
        /// The worker's completion and error handlers write this flag, and Start and the dialog's
        /// Shown handler read it.
        /// </summary>
        public bool upgradeComplete = false;
        AutoResetEvent autoEvent = new AutoResetEvent(false);
        /// <summary>
        /// Milliseconds that Start waits for the upgrade before showing the dialog.
        /// </summary>
        private const int dialogDelay = 4000;
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        public UpgradeDbController()
        {
        }

        public bool Start(PLSessionFactory plSessionFactory, IMediaDataAccess mediaDataAccess, AlbumDataAccess albumDataAccess)
        {
            bool upgradeSchema = plSessionFactory.IsSchemaUpdateRequired();
            int currentUpgradeLevel = GetCurrentUpgradeLevel(plSessionFactory);
            // Metadata is upgraded for any recorded level below 16. A missing or unreadable level
            // counts as 0 and therefore qualifies.
            bool updateMetadata = currentUpgradeLevel < 16;

            if (upgradeSchema || updateMetadata)
            {
                // The dialog is created before the command starts, so progress callbacks from the
                // worker have a target.
                upgradeDBDialog = new UpgradeDbDialog();

                try
                {
                    UpgradeDbCommand upgradeDbCommand = new UpgradeDbCommand(
                        plSessionFactory, new PLProgress(PLProgressCallback), mediaDataAccess, albumDataAccess,
                        upgradeSchema, currentUpgradeLevel);
                    // Handlers are attached before the work is queued, so a fast completion cannot
                    // be missed.
                    upgradeDbCommand.Completed += OnUpgradeDbDone;
                    upgradeDbCommand.CommandError += OnUpgradeDbError;

                    ThreadPool.QueueUserWorkItem(delegate
                        {
                            upgradeDbCommand.Execute();
                        });

                    // Covers a completion that lands after the wait times out but before the
                    // dialog has a handle. CloseDialog ignores a dialog without a handle, so Shown
                    // closes it instead if the flag is already set.
                    upgradeDBDialog.Shown += delegate
                        {
                            if (upgradeComplete)
                            {
                                upgradeDBDialog.Close();
                            }
                        };

                    // Blocks for up to 4000 ms and wakes early if a handler sets the event. After
                    // a quick success the dialog is skipped. After an error upgradeComplete is
                    // false, so the dialog still appears, marked as failed.
                    autoEvent.WaitOne(dialogDelay);

                    if (!upgradeComplete)
                    {
                        // Modal, so Start continues only after the dialog has closed.
                        upgradeDBDialog.ShowDialog();
                    }
                }
                finally
                {
                    if (upgradeDBDialog != null)
                    {
                        upgradeDBDialog.Dispose();
                    }
                }
            }
            else
            {
                // When nothing needs upgrading, the upgrade counts as complete.
                upgradeComplete = true;
            }

            return upgradeComplete;
        }

        private static int GetCurrentUpgradeLevel(IPLSessionFactory sessionFactory)
        {
            try
            {
                DatabaseInfoAccess databaseInfoAccess = new DatabaseInfoAccess(sessionFactory);

                string levelString = databaseInfoAccess.GetValue("SchemaUpgradedToVersion");
                int upgradeLevel = 0;

                if (levelString != null)
                {
                    // A stored value that is not an integer throws, and the catch below turns that
                    // into level 0.
                    upgradeLevel = int.Parse(levelString, CultureInfo.InvariantCulture);
                }

                return upgradeLevel;
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Exception in UpgradeDbController.IsMetadataUpdateNeeded()");
                return 0;
            }
        }

        private void OnUpgradeDbError(object sender, ExceptionEventArgs e)
        {
            // Marks the dialog failed and reports a message through the same progress path; unlike
            // the success handler, this one does not close the dialog.
            upgradeDBDialog.Failed = true;
            PLProgressCallback(null, "Sorry, there was a problem updating your library.", 0, 1);

            upgradeComplete = false;
            this.autoEvent.Set();
        }

        private void OnUpgradeDbDone(object sender, EventArgs e)
        {
            upgradeComplete = true;
            this.autoEvent.Set();
            // Setting the event first releases a Start that is still waiting; closing afterwards
            // handles a dialog that is already showing.
            this.CloseDialog();
        }

        private void CloseDialog()
        {
            // Does nothing until the dialog has a window handle. Calls from the worker thread are
            // marshalled to the UI thread through Invoke, which calls this method again there.
            if (upgradeDBDialog != null && !upgradeDBDialog.IsDisposed && upgradeDBDialog.IsHandleCreated)
            {
                if (upgradeDBDialog.InvokeRequired)
                {
                    upgradeDBDialog.Invoke(new MethodInvoker(CloseDialog));
                }
                else
                {
                    upgradeDBDialog.Close();
                }
            }
        }

        public void PLProgressCallback(PLProgress plProgress, string message, int index, int total)
        {
            // Called by the upgrade command and by OnUpgradeDbError, and it needs the dialog
            // created in Start.
            upgradeDBDialog.Progress(plProgress, message, index, total);
        }

        public static MigrationLevel IsCorrinoMigrationRequired(string userId)
        {
            // Returns None when no database file exists in the user's local data folder or its
            // schema version is above 17. Otherwise the first matching playlist query decides the
            // level.
            string dbPath = CommonFunctions.LocalDataFolderPath(userId);
            string databaseFileName = Path.Combine(dbPath, "DTMediaLibrary.sqlite3");

            if (!File.Exists(databaseFileName))
            {
                return MigrationLevel.None;
            }

            PLSessionFactory factory = new PLSessionFactory(dbPath, null);
            int schemaVersion = factory.GetActualSchemaVersion();

            if (schemaVersion > 17)
            {
                return MigrationLevel.None;
            }

            try
            {
                using (ISession session = factory.OpenSessionWithoutCheckingSchema())
                {
                    // Modified playlists
                    using (IDbCommand command = session.Connection.CreateCommand())
                    {
                        // The queries run in priority order: playlists modified after import take
                        // precedence over the ITunesPlaylists level, which takes precedence over
                        // SyncDB for any remaining rows.
                        command.CommandText = @"SELECT COUNT(PlaylistDataId), ImportedDate, ModifiedDate FROM PlaylistData
                            WHERE ModifiedDate > ImportedDate";
                        // The cast expects a 64-bit count; a value of any other type throws, which
                        // the catch below turns into None.
                        long count = (long)command.ExecuteScalar();

                        if (count > 0)
                        {
                            return MigrationLevel.ModifiedPlaylists;
                        }
                    }

                    // iTunes playlists
                    using (IDbCommand command = session.Connection.CreateCommand())
                    {
                        command.CommandText = @"SELECT COUNT(PlaylistDataId), ImportId FROM PlaylistData
                            WHERE ImportId LIKE 'itunes%'";
                        long count = (long)command.ExecuteScalar();

                        if (count > 0)
                        {
                            return MigrationLevel.ITunesPlaylists;
                        }
                    }

                    // Other playlists
                    using (IDbCommand command = session.Connection.CreateCommand())
                    {
                        command.CommandText = @"SELECT COUNT(PlaylistDataId) FROM PlaylistData";
                        long count = (long)command.ExecuteScalar();

                        if (count > 0)
                        {
                            return MigrationLevel.SyncDB;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any query failure is logged with the schema version and treated as needing no
                // migration.
                ErrorLog.Default.WriteError(ex, "Unable to count modified playlists: schema v" + schemaVersion);
            }

            return MigrationLevel.None;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the dialog is released, and its reference is cleared so a second Dispose does
            // nothing.
            if (disposing)
            {
                if (upgradeDBDialog != null)
                {
                    upgradeDBDialog.Dispose();
                    upgradeDBDialog = null;
                }
            }
        }
    }
}
