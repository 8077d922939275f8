/*
 * Lets only one copy of the app run by taking a named global mutex at start-up. A later copy that
 * does not create the mutex looks for another process with the same name, sends "showtray" to the
 * stored window handle if one is set, and shuts itself down. AquireOrQuit returns false in that
 * case, and also when the mutex exists but cannot be opened. Release calls ReleaseMutex only after
 * AquireOrQuit has returned true.
 */
using System;
using System.Threading;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;
using Solbenex.Components.Common;
using Standard;
using LanviRo.Model.Implementation;

namespace LanviRo.Light
{
	// See http://stackoverflow.com/questions/19147/what-is-the-correct-way-to-create-a-single-instance-wpf-application
	public static class SingleAppInstance
	{
		private static Mutex sharedMutex;
		/// <summary>
		/// Set only just before AquireOrQuit returns true.
		/// </summary>
		private static volatile bool aquired;

		public static bool AquireOrQuit ()
		{
      bool createdNew = false;
			try {
        // The Global\ prefix makes the name visible across sessions; with initiallyOwned true,
        // this process owns the mutex only when createdNew comes back true.
        sharedMutex = new Mutex (true, @"Global\lanviRo.Desktop{CFA1E082-9884-497a-B406-BAF55B6A593D}", out createdNew);
      }
			catch (UnauthorizedAccessException) {
			  // Thrown when the mutex exists with access rules this user cannot open; the app
			  // warns and shuts down.
			  ErrorLog.Default.WriteError ("Mutex exists and has access control security, but the user does not have MutexRights.FullControll");
        MessageBox.Show ("lanviRo Sync is currently executed by another user. "
          + "Only one instance of lanviRo Sync can run at a time.",
          "lanviRo", MessageBoxButton.OK, MessageBoxImage.Warning);
			  Application.Current.Shutdown ();
        return false;
      }
      if (!createdNew) {
        ErrorLog.Default.WriteMessage ("App already running!");
        Process[] processes = Process.GetProcessesByName (Process.GetCurrentProcess ().ProcessName);
        foreach (Process p in processes) {
          // The current process is skipped; the first other process with the same name causes this
          // one to hand off and quit.
          if (p.Id != Process.GetCurrentProcess ().Id) {
            int windowHandle = LanviRo.Model.Implementation.Properties.Settings.Default.WindowHandleId;
            ErrorLog.Default.WriteMessage (string.Format ("Running app process found. Requesting tray window ({0:X}) to open...", windowHandle));
            // A stored handle of 0 means no window handle is set, so no message is sent and the
            // app only shuts down.
            if ( windowHandle > 0) {
              WindowUtilities.SendDataToWindow (new IntPtr (windowHandle), "showtray");
            }
            Application.Current.Shutdown ();
            return false;
          }
        }
      }
			aquired = true;
      return true;
    }

		public static void Release ()
		{
			if (aquired && sharedMutex != null) {
				sharedMutex.ReleaseMutex ();
			}
		}
	}
}
