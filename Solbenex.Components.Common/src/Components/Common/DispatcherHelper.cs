using System;
using System.Windows;
using System.Windows.Threading;
using Solbenex.Components.Common;
using LanviRo.Model.Interfaces;

namespace Solbenex.Components.Common {
    public class DispatcherHelper
    {
        /// <summary>
        /// Causes the calling thread to block until all the pending
        /// background messages have been processed.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            // Queued at Background priority, so every pending message of higher priority is
            // processed before the frame is told to stop.
            DispatcherOperation exitOperation = Dispatcher.CurrentDispatcher.BeginInvoke(
                DispatcherPriority.Background, exitFrameCallback, frame);

            // Runs a nested message loop on the calling thread until ExitFrame sets Continue to
            // false.
            Dispatcher.PushFrame(frame);

            if (exitOperation.Status != DispatcherOperationStatus.Completed) {
                // Aborted when the frame ended some other way, so the callback cannot run later
                // against a finished frame.
                exitOperation.Abort();
            }
        }

        private static readonly DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);

        // This method exits The DispatcherFrame
        private static Object ExitFrame(Object state)
        {
            DispatcherFrame frame = state as DispatcherFrame;
            // Ends the nested loop started by PushFrame in DoEvents.
            frame.Continue = false;
            return null;
        }


    }
}
