using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// Runs long library commands one after another on a background thread. While a command runs,
    /// a progress view shows what it reports and its Cancel button cancels the command. Views are
    /// created, shown, closed and disposed on the user interface thread (DTGlobals.Context).
    /// </summary>
    public class AsyncExecutor
    {
        private readonly object syncObject = new object();
        private readonly Queue<ICancelableAsyncCommand> commands = new Queue<ICancelableAsyncCommand>();
        private Thread worker;

        /// <summary>
        /// Queues the command; it runs after the commands queued before it.
        /// </summary>
        public void AddCommand(ICancelableAsyncCommand command)
        {
            if (command == null)
                throw new ArgumentNullException("command");

            lock (syncObject)
            {
                commands.Enqueue(command);
                if (worker == null)
                {
                    worker = new Thread(RunCommands) {IsBackground = true, Name = "AsyncExecutor"};
                    worker.Start();
                }
            }
        }

        private void RunCommands()
        {
            while (true)
            {
                ICancelableAsyncCommand command;
                lock (syncObject)
                {
                    // The thread ends when the queue is empty; AddCommand starts a new one.
                    if (commands.Count == 0)
                    {
                        worker = null;
                        return;
                    }
                    command = commands.Dequeue();
                }
                RunCommand(command);
            }
        }

        private static void RunCommand(ICancelableAsyncCommand command)
        {
            IAsyncExecutorProgressView view = null;
            OnUserInterfaceThread(() =>
                {
                    view = command.CreateAsyncExecutorProgressView() ?? new AsyncExecutorProgressView();
                    view.Show();
                });

            // Without a view (its creation failed and was logged) the command still runs.
            EventHandler cancel = (sender, e) => command.Cancel();
            EventHandler<AsyncProgressEventArgs> progress = (sender, e) =>
                {
                    if (view != null)
                        view.SetProgressText(ProgressText(e));
                };
            if (view != null)
                view.Cancel += cancel;
            command.AsyncProgress += progress;
            try
            {
                command.Execute();
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "AsyncExecutor: " + command.GetType().FullName);
            }
            finally
            {
                // Unhooked first: closing the standard view raises its Cancel, which must not
                // reach a command that has finished.
                command.AsyncProgress -= progress;
                if (view != null)
                    view.Cancel -= cancel;
                OnUserInterfaceThread(() =>
                    {
                        if (view != null)
                            view.Close();
                        var disposable = command as IDisposable;
                        if (disposable != null)
                            disposable.Dispose();
                    });
            }
        }

        /// <summary>
        /// An item number or total below zero means the progress is indeterminate, and only the
        /// reported text is shown; otherwise "item X of Y" comes first.
        /// </summary>
        private static string ProgressText(AsyncProgressEventArgs e)
        {
            if (e.ItemIndex < 0 || e.TotalItems < 0)
                return e.CurrentItem;

            string operation = string.Format(CultureInfo.CurrentCulture, e.OperationOnItemXofYTotal, e.ItemIndex, e.TotalItems);
            return string.IsNullOrEmpty(e.CurrentItem) ? operation : operation + ": " + e.CurrentItem;
        }

        private static void OnUserInterfaceThread(MethodDelegate method)
        {
            SynchronizationContext context = DTGlobals.Context;
            if (context == null)
            {
                method();
                return;
            }
            Exception error = null;
            context.Send(state =>
                {
                    try
                    {
                        method();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                }, null);
            if (error != null)
                ErrorLog.Default.WriteError(error, "AsyncExecutor");
        }
    }
}
