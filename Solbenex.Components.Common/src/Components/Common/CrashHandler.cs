/*
 * Records unhandled exceptions as fatal entries in the default error log and then runs a supplied
 * log-sending callback. Initialize hooks both the AppDomain-wide event and the WPF dispatcher
 * event to Crash, which writes the entry. For real exceptions, CrashInformation adds thread
 * details and then, through ExceptionInformation, the exception and its inner chain.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Solbenex.Components.Common
{
    public class CrashHandler
    {
        /// <summary>
        /// Attaches handlers for unhandled exceptions
        /// </summary>
        public static void Initialize(Action sendLog)
        {
            // Application.Current is null when no WPF Application exists, so Initialize must run
            // after the application object is created.
            AppDomain.CurrentDomain.UnhandledException +=
                (sender, e) => Crash(e.ExceptionObject, sendLog);

            // Handled is left unset, so WPF still applies its default handling after the crash
            // entry is logged.
            Application.Current.DispatcherUnhandledException +=
                (sender, e) => Crash(e.Exception, sendLog);
        }

        /// <summary>
        /// Last chance to log a fatal error.
        /// </summary>
        private static void Crash(object exception, Action sendLog)
        {
            // ExceptionObject is typed as object and need not be an Exception, so anything else is
            // logged only by its string form.
            var ex = exception as Exception;
            if (ex != null)
            {
                ErrorLog.Default.WriteFatalError(ex, "Crash\r\n" + CrashInformation(ex));
            }
            else
            {
                ErrorLog.Default.WriteFatalError(string.Format("Crash due to unhandled exception: {0}", exception));
            }

            // The log is sent only when no debugger is attached, and only after the fatal entry is
            // written, so the sent log holds the crash.
            if (!Debugger.IsAttached)
            {
                sendLog();
            }
        }

        private static string CrashInformation(Exception e)
        {
            var sb = new StringBuilder();
            // If gathering details fails partway, the text built so far is kept and the failure's
            // own text is appended, so a crash report is still returned.
            try
            {
                sb.Append(string.Format("Thread Name:             {0}\r\n", Thread.CurrentThread.Name));
                sb.Append(string.Format("Is Background Thread:    {0}\r\n", Thread.CurrentThread.IsBackground));
                sb.Append(string.Format("Thread Priority:         {0}\r\n", Enum.GetName(typeof(ThreadPriority), Thread.CurrentThread.Priority)));
                sb.Append(string.Format("Thread Id:               {0}\r\n", Thread.CurrentThread.ManagedThreadId));
                ExceptionInformation(e, sb);
            }
            catch (Exception ex)
            {
                sb.AppendLine(ex.ToString());
            }
            return sb.ToString();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Fields should never be null")]
        private static void ExceptionInformation(Exception e, StringBuilder extraInfo)
        {
            extraInfo.Append(string.Format("Exception Type:          {0}\r\n", e.GetType().FullName ?? ""));
            extraInfo.Append(string.Format("Exception Message:       {0}\r\n", e.Message ?? ""));
            extraInfo.Append(string.Format("Exception Source:        {0}\r\n", e.Source ?? ""));
            extraInfo.Append(string.Format("Exception Link:          {0}\r\n", e.HelpLink ?? ""));
            extraInfo.Append(string.Format("Exception Stack Trace:   \r\n{0}\r\n", e.StackTrace ?? ""));
            // Each Data entry becomes one " - key = value" line, with null keys or values shown as
            // empty.
            if (e.Data != null && e.Data.Count > 0)
            {
                extraInfo.Append(" Data:\r\n");
                var enu = e.Data.GetEnumerator();
                while (enu.MoveNext())
                {
                    extraInfo.Append(string.Format(" - {0} = {1}\r\n", enu.Key ?? "", enu.Value ?? ""));
                }
            }
            // Recursion walks the whole InnerException chain, adding one separator and one block
            // of fields per level.
            if (e.InnerException != null)
            {
                extraInfo.Append("--- Inner Exception ---\r\n");
                ExceptionInformation(e.InnerException, extraInfo);
            }
        }
    }
}
