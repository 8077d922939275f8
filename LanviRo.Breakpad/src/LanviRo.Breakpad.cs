using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using google_breakpad;

namespace LanviRo.Breakpad{
	public class Breakpad{
		
		private static unsafe ExceptionHandler* handler;

		private Breakpad () {}

		/// <summary>
		/// Starts the crash-dump service serviceExe, whose whole command line is serviceCmd (the
		/// quoted serviceExe, then its arguments), and sets up the handler that WriteMinidump
		/// writes through. Throws when the service cannot be started; the handler stays unset.
		/// </summary>
		public static unsafe void Register (string serviceExe, string serviceCmd) {
			string arguments = serviceCmd.Substring (serviceCmd.IndexOf (serviceExe) + serviceExe.Length).TrimStart ('"').TrimStart ();
			Process.Start (new ProcessStartInfo (serviceExe, arguments) { UseShellExecute = false });
			handler = (ExceptionHandler*) Marshal.AllocHGlobal (sizeof (ExceptionHandler)).ToPointer ();
		}
		
		/// <summary>
		/// Call only while an exception is being handled; otherwise GetExceptionPointers yields
		/// zero and a null pointer is passed on.
		/// </summary>
		public static unsafe void WriteMinidump (Exception exn) {
			_EXCEPTION_POINTERS* exceptionPtr;
			
			// Get our exception pointers
			IntPtr exceptionPtrs = Marshal.GetExceptionPointers ();
			// This pointer is valid only during the current exception dispatch, so it must not be
			// stored.
			exceptionPtr = (_EXCEPTION_POINTERS*) exceptionPtrs.ToPointer ();

			// Force a minidump write
			Module1.mr (handler, exceptionPtr);
		}
	}
}
