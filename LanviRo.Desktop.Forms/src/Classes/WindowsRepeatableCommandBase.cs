/*
 * Runs an abstract command repeatedly on a Windows Forms timer whose interval is set once in the
 * constructor. Start, stop and immediate execution are all sent synchronously through
 * DTGlobals.Context, so the timer and the status field are changed on that context's thread.
 * Status reads Sleep after starting, Executing while the command runs and Stopped once a run ends
 * or the command is stopped.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using LanviRo.Infrastructure;
using Solbenex.Components.Common;
using Timer = System.Windows.Forms.Timer;

namespace LanviRo.Desktop.Classes
{
    public abstract class WindowsRepeatableCommandBase : DisposableBase, IRepeatableCommand
    {
        RepeatableCommandStatus _status = RepeatableCommandStatus.Stopped;
        readonly Timer timer;

        private bool disposed;

        /// <summary>
        /// The interval is in milliseconds, as the Windows Forms timer uses it.
        /// </summary>
        protected WindowsRepeatableCommandBase(int interval)
        {
            timer = new Timer();
            timer.Tick += Tick;
            timer.Interval = interval;
        }

        void Tick(object sender, EventArgs e)
        {
            DoExecute();
        }

        /// <summary>
        /// The disposed flag makes repeated Dispose calls release the timer only once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
                timer.Dispose();
            }
        }

        #region Implementation of IRepeatableCommand

        public RepeatableCommandStatus Status
        {
            get { return _status; }
        }

        /// <summary>
        /// Send blocks the caller until the timer has started on the context thread.
        /// </summary>
        public void StartCommand()
        {
            DTGlobals.Context.Send(d =>
            {
                timer.Start();
                _status = RepeatableCommandStatus.Sleep;
            }, null);
        }

        public void StopCommand()
        {
            DTGlobals.Context.Send(d =>
            {
                timer.Stop();
                _status = RepeatableCommandStatus.Stopped;
                Stopped(this, new EventArgs());
            }, null);
        }

        /// <summary>
        /// Runs the command once on the context thread, independent of the timer, and blocks until
        /// it finishes.
        /// </summary>
        public void ExecuteNow()
        {
            DTGlobals.Context.Send(d =>
            {
                DoExecute();
            }, null);
        }
        
        /// <summary>
        /// Status reads Executing only while ExecuteCommand runs, and is set to Stopped once it
        /// returns.
        /// </summary>
        private void DoExecute()
        {
            _status = RepeatableCommandStatus.Executing;
            ExecuteCommand();
            _status = RepeatableCommandStatus.Stopped;
        }

        protected abstract void ExecuteCommand();

        public event EventHandler Stopped;
        #endregion
    }
}
