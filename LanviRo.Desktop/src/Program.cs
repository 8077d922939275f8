/*
 * Starts the desktop application as a single instance and tears it down again when it ends. A
 * second launch finds the first instance's window, restores it, sends it its own command line
 * through a copy-data message, and exits. The first instance sets up crash reporting, culture,
 * visual styles, helper processes, per-user registry settings and Media Foundation. It then builds
 * the dependency kernel and runs the application. Teardown happens in nested finally blocks in
 * reverse order: Media Foundation, then the kernel, then the two named mutexes taken during
 * startup. Startup steps mostly log their own failures and let the next step run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Security;

using Solbenex.Components.Common;
using System.Reflection;
using LanviRo.Services;
using LanviRo.Breakpad;
using SeasideResearch.LibCurlNet;
using Ninject.Core;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Themes;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Infrastructure;
using Solbenex.Components.Transcode;
using MediaFoundation;
using Microsoft.Win32;
using LanviRo.Publishing.Plugins;
namespace LanviRo.Desktop
{
    /// <summary>
    /// Static entry point that also owns the process-wide startup state: the two mutexes, the flag
    /// telling the exception handlers whether Breakpad is active, and the kernel disposed at exit.
    /// </summary>
    internal static class Program
    {
        #region Message Handlers

        // Bring specified window to focus
        [DllImport("User32.dll")]
        public static extern int ShowWindowAsync(IntPtr hWnd, int swCommand);

        // Controls whether the system shows error dialogs
        [DllImport("kernel32.dll")]
        internal static extern int SetErrorMode(int newMode);

        // Receives COPYDATA messages
        public const int WM_COPYDATA = 0x004A; // 74

        // Passes arguments to existing process
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wparam, ref COPYDATASTRUCT lparam);

        #region Nested type: COPYDATASTRUCT

        /// <summary>
        /// Managed mirror of the Win32 copy-data structure that goes with WM_COPYDATA; the fields
        /// keep the native order so the default sequential layout matches what SendMessage expects.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            /// <summary>
            /// Left at zero by SendCommandLineToFirstInstance; only the pointer and byte count
            /// carry data.
            /// </summary>
            public IntPtr dwData;
            /// <summary>
            /// Size in bytes of the block at lpData, not a character count.
            /// </summary>
            public int cbData;
            public IntPtr lpData;
        }

        #endregion

        #endregion

        /// <summary>
        /// Combined below into the Media Foundation version word passed to MFStartup.
        /// </summary>
        private const int MF_SDK_VERSION = 0x0001;
        private const int MF_API_VERSION = 0x0070;
        /// <summary>
        /// The SDK part goes in the high 16 bits and the API part in the low 16 bits: (0x0001
        /// &lt;&lt; 16) | 0x0070 = 0x00010070, which is 65648.
        /// </summary>
        private const int MF_VERSION = (MF_SDK_VERSION << 16 | MF_API_VERSION);

        /// <summary>
        /// Named mutex that marks the first running instance; released in Main's outer finally.
        /// </summary>
        private static Mutex sharedMutex;
        /// <summary>
        /// Set by SetupDeviceHelper and left null when ownership could not be gained, which is why
        /// Main checks it before releasing.
        /// </summary>
        private static Mutex deviceHelperMutex;
        /// <summary>
        /// Set only after Breakpad registration returns without throwing;
        /// UnhandledExceptionDidOccur reads it to decide between clearing the send flag and writing
        /// a minidump.
        /// </summary>
        private static bool breakpadStarted;
        /// <summary>
        /// Kept in a field so Main's finally can dispose it and clear DTInject.Kernel after the
        /// application has stopped running.
        /// </summary>
        private static IKernel kernel;

        /// <summary>
        /// Windows Forms and the COM-based components need the main thread to be a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Any exception escaping the whole startup is logged and then rethrown by the outer
            // catch.
            try
            {
                // Wrapped in CommonFunctions.Try so a failure in profiling or logging cannot stop
                // startup.
                CommonFunctions.Try(() => { StartupProfiler.Init(); StartupProfiler.LogTimeSinceStartup("Main entry"); ErrorLog.Default.WriteMessage("OS: " + Environment.OSVersion); });

                // set main thread name
                CommonFunctions.Try(() => { Thread.CurrentThread.Name = "Main Thread"; });

                // check global mutex 
                Boolean isNewInstance;
                // The "Global\" prefix makes the mutex visible across sessions. initiallyOwned
                // only takes effect when the mutex is newly created, so isNewInstance tells
                // whether this process is first.
                sharedMutex = new Mutex(true, "Global\\lanviRo.Desktop{CFA1E082-9884-497a-B406-BAF55B6A593D}", out isNewInstance);
                ErrorLog.Default.WriteMessage("Mutex created...");

                // if not our singleton, hand over to the other instance and exit
                if (!isNewInstance)
                {
                    // A second instance does not start its own application. It looks for another
                    // process with the same executable name and hands its command line over.
                    ErrorLog.Default.WriteMessage("The global mutex already exists!");

                    // Pass arguments to existing process
                    Process[] processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);

                    if (processes != null)
                    {
                        foreach (Process p in processes)
                        {
                            // Skips the current process, which also appears in the list because it
                            // has the same name.
                            if (p.Id != Process.GetCurrentProcess().Id)
                            {
                                try
                                {
                                    ErrorLog.Default.WriteMessage("Found existing running lanviRo process: " + p.ProcessName);
                                    // make sure window is not in taskbar and not minimized
                                    ShowWindowAsync(p.MainWindowHandle, 2);
                                    // Show-window command 9 is the Win32 restore command. It
                                    // follows the minimize command so the window comes back to its
                                    // normal state whatever state it was in.
                                    ShowWindowAsync(p.MainWindowHandle, 9);
                                    SendCommandLineToFirstInstance(p.MainWindowHandle);
                                }
                                catch (Exception exception)
                                {
                                    // A failure to reach the other window is logged, but the
                                    // return below still ends this launch.
                                    ErrorLog.Default.WriteError(exception, "Unable to pass arguments to existing lanviRo process!");
                                }

                                // Returns after the first other matching process. When none is
                                // found, startup continues as if this were a normal instance.
                                return;
                            }
                        }
                    }
                }

                // prevent system dialogs from showing - makes them fail instead
                CommonFunctions.Try(() => { SetErrorMode(0x0001); });

                try
                {
                    // Runs before the setup steps below, several of which build paths from the
                    // application location.
                    CommonFunctions.SetDTAppPath();

                    // Order matters: exception handlers and the unhandled-exception mode are set
                    // before any window exists, culture before theme and resource use, and visual
                    // styles before the first form is created.
                    SetupExceptionHandlers();
                    SetupCulture();
                    SetupLookAndFeel();
                    SetupExternalApps();
                    SetupDeviceHelper();
                    SendErrorLogs();
                    CheckFFDShowConfig();
                    SetupMediaFoundation();
                    ErrorLog.Default.WriteMessage("Basic app setup complete!");

                    // Transcoder and curl global initialisation run before the kernel is built, so
                    // services created by the kernel find them ready; each is wrapped so its
                    // failure only gets logged.
                    CommonFunctions.Try(() => { Transcoder.Initialize(); ErrorLog.Default.WriteMessage("Transcoder initialized"); });

                    CommonFunctions.Try(() => { Curl.GlobalInit((int)CURLinitFlag.CURL_GLOBAL_ALL); });

                    try
                    {
                        try
                        {
                            // The kernel is composed from four modules and published through
                            // DTInject.Kernel for code that resolves services statically. Run is
                            // the last startup step, and teardown follows once it returns or
                            // throws.
                            kernel = new StandardKernel(new PresentationModule(), new ModelModule(), new CommonModule(), new PublishingPluginModule());
                            DTInject.Kernel = kernel;
                            DtApplication singleInstanceApplication = new DtApplication();
                            singleInstanceApplication.Run();
                        }
                        catch (Exception e)
                        {
                            // A crash escaping Run sets the persisted SendErrorLog flag, so
                            // SendErrorLogs uploads the crash log on the next launch.
                            LanviRo.Desktop.Forms.Properties.Settings.Default.SendErrorLog = true;
                            LanviRo.Desktop.Forms.Properties.Settings.Default.Save();
                            ErrorLog.Default.WriteFatalError(e, "singleInstanceApplication.run()");
                        }
                    }
                    finally
                    {
                        // Runs even when Run throws, so MFShutdown is paired with the MFStartup
                        // done in SetupMediaFoundation. Media Foundation is shut down before the
                        // kernel is disposed.
                        TearDownMediaFoundation();

                        // Stays null when the kernel constructor itself threw, in which case there
                        // is nothing to dispose.
                        if (kernel != null)
                        {
                            kernel.Dispose();
                            kernel = null;
                            DTInject.Kernel = null;
                        }
                    }
                }
                finally
                {
                    // release mutexes
                    if (sharedMutex != null)
                    {
                        // Releases the instance mutex so a later launch can become the first
                        // instance again.
                        sharedMutex.ReleaseMutex();
                    }

                    if (deviceHelperMutex != null)
                    {
                        // The device helper mutex is only non-null when this process gained it in
                        // SetupDeviceHelper.
                        deviceHelperMutex.ReleaseMutex();
                    }
                }
            }
            catch (Exception e)
            {
                // Logs with an empty context and rethrows with the original stack trace.
                ErrorLog.Default.WriteError(e, "");
                throw;
            }
        }

        // Pass command line to existing instance
        private static void SendCommandLineToFirstInstance(IntPtr hWnd)
        {
            // Copies the full command line, executable included, into unmanaged memory the
            // receiving window can read during the message.
            COPYDATASTRUCT copyData = new COPYDATASTRUCT();
            copyData.lpData = Marshal.StringToHGlobalAuto(Environment.CommandLine);
            // The byte count is the character count times the platform character size, matching
            // the Auto encoding used above. For example, 10 characters at 2 bytes each give 20.
            copyData.cbData = Environment.CommandLine.Length * Marshal.SystemDefaultCharSize;
            // SendMessage blocks until the target window has handled the message, so the block can
            // be freed right after it returns.
            SendMessage(hWnd, WM_COPYDATA, IntPtr.Zero, ref copyData);
            Marshal.FreeHGlobal(copyData.lpData);
        }

        /// <summary>
        /// Media Foundation is only started on Vista or later. Any failure is logged and startup
        /// goes on without it.
        /// </summary>
        private static void SetupMediaFoundation()
        {
            try
            {
                if (CommonFunctions.IsVistaOrLater())
                {
                    MFExtern.MFStartup(MF_VERSION, MFStartup.Full);
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Failed to setup media foundation!");
            }
        }

        /// <summary>
        /// Uses the same Vista check as SetupMediaFoundation, so MFShutdown is only called where
        /// MFStartup could have been.
        /// </summary>
        private static void TearDownMediaFoundation()
        {
            try
            {
                if (CommonFunctions.IsVistaOrLater())
                {
                    MFExtern.MFShutdown();
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Failed to tear down media foundation!");
            }
        }

        /// <summary>
        /// Uploads the crash log only when a previous run set SendErrorLog after a crash.
        /// </summary>
        private static void SendErrorLogs()
        {
            try
            {
                if (LanviRo.Desktop.Forms.Properties.Settings.Default.SendErrorLog)
                {
                    // The flag is cleared and saved only inside the callback handed to
                    // SendCrashLog. If that callback never runs, the flag stays set and the next
                    // launch tries again.
                    ErrorLog.SendCrashLog(() =>
                    {
                        LanviRo.Desktop.Forms.Properties.Settings.Default.SendErrorLog = false;
                        LanviRo.Desktop.Forms.Properties.Settings.Default.Save();
                    });
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Failed to send error logs!");
            }
        }

        /// <summary>
        /// Three independent registration steps, each in its own try so a failure in one still lets
        /// the others run.
        /// </summary>
        private static void SetupExternalApps()
        {
            // bump the browser emulation level for new versions of IE on Vista
            // so that lanviRo WebBrowser will get HTML5 support
            try
            {
                // Writes under the current user's hive, so no elevation is needed.
                using (RegistryKey key = Registry.CurrentUser)
                {
                    using (
                        RegistryKey subKey =
                            key.CreateSubKey(
                                "Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION"))
                    {
                        // CreateSubKey opens the key when it already exists, so running this on
                        // every start is harmless.
                        if (subKey != null)
                        {
                            // The value name is only the executable's file name, so every copy
                            // with the same file name shares this setting. An int value is stored
                            // as a DWORD.
                            subKey.SetValue(Path.GetFileName(Application.ExecutablePath), 8888);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "LanviRo.Desktop.Program.SetupExternalApps()");
            }

            // setup protocol handler
            try
            {
                // make sure the app path has been set
                string protocolHandlerPath = Path.Combine(
                    Path.GetDirectoryName(Application.ExecutablePath),
                    @"lanviRo.Protocol.exe"
                    );

                // Started in the background without waiting; a missing executable makes Start
                // throw, which the catch below logs.
                RunProcess(protocolHandlerPath, "lanviroprotocol://register/");
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "LanviRo.Desktop.Program.SetupProtocolHandler()");
            }

            // setup NPPodcastBridgeRegister
            try
            {
                // make sure the app path has been set
                string protocolHandlerPath = Path.Combine(
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "lanviRo"),
                    "NPPodcastRegister.exe");
                // This helper lives under the common program files folder rather than next to the
                // executable.
                RunProcess(protocolHandlerPath, "register");
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "LanviRo.Desktop.Program.NPPodcastRegister");
            }
        }

        // Runs a process in the background, without a window
        private static void RunProcess(String filename, String arguments)
        {
            // The process is started and left running. Its outcome is only logged from the Exited
            // handler.
            var launchMe = new ProcessStartInfo();
            launchMe.FileName = filename;
            launchMe.Arguments = arguments;
            launchMe.ErrorDialog = false;
            launchMe.CreateNoWindow = true;
            // Shell execute is turned off because CreateNoWindow only has an effect when the
            // process is started directly.
            launchMe.UseShellExecute = false;
            
            var proc = new Process();
            proc.StartInfo = launchMe;
            // Needed for the Exited event below to be raised.
            proc.EnableRaisingEvents = true;
            proc.ErrorDataReceived += (sender, outLine) =>
                {
                    ErrorLog.Default.WriteMessage("ErrorDataReceived from Process: " + filename + " : " + outLine.Data);
                };
            proc.Exited += (e, m) =>
                    {
                        // Only non-zero exit codes are logged; a successful run leaves no trace in
                        // the log.
                        if (proc.ExitCode != 0)
                        {
                            ErrorLog.Default.WriteMessage("Process exited with code: " + filename + " code: " + proc.ExitCode);
                        }
                        // The Process object is disposed from its own Exited handler, since
                        // nothing else holds on to it.
                        proc.Dispose();
                    };
            proc.Start();
        }

        /// <summary>
        /// Must run before any form is created, because SetUnhandledExceptionMode is only accepted
        /// before the first window exists.
        /// </summary>
        private static void SetupExceptionHandlers()
        {
            // Breakpad handler
            try
            {
                // A missing setting becomes an empty string, so Breakpad is enabled unless the
                // value, trimmed and lowercased, equals "true". For example, " TRUE " disables it.
                string noBreakpad = ConfigurationManager.AppSettings["NoBreakpad"] ?? "";
                // Breakpad is also skipped while a debugger is attached.
                if ((!Debugger.IsAttached) && (noBreakpad.Trim().ToLower() != "true"))
                {
                    // find our test-service's path
                    string serviceExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LanviRo.AppWatcher.exe");

                    // command line of the service executable
                    string serviceCmd = string.Format(@"""{0}"" ""{1}""", serviceExe, ErrorLog.LogFilePath);

                    // Registers the watcher executable together with a command line that quotes
                    // both its own path and the error log path.
                    LanviRo.Breakpad.Breakpad.Register(serviceExe, serviceCmd);

                    // Only reached when Register did not throw.
                    breakpadStarted = true;
                }
            }
            catch (Exception e)
            {
                // should never throw, but if it does...
                ErrorLog.Default.WriteError(e, "Unable to setup breakpad!");
            }

            // Manual exception handlers
            try
            {
                // Handle the UI exceptions by using custom code
                AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionDidOccur;
                // Handle the UI exceptions by using custom code
                Application.ThreadException += ThreadExceptionDidOccur;

                // The process name is checked case-insensitively for a "vshost" ending. Only in
                // that case is the mode applied with thread scope instead of to the whole
                // application.
                if (!Process.GetCurrentProcess().ProcessName.EndsWith("vshost", true, CultureInfo.InvariantCulture))
                {
                    // Exceptions on UI threads are routed to ThreadExceptionDidOccur instead of
                    // ending the process.
                    Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException, false);
                }
                else
                {
                    Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException, true);
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Unable to setup global exception handlers!");
            }
        }

        /// <summary>
        /// Visual styles and the text rendering default have to be set before the first window is
        /// created, which Main ensures by calling this before running the application.
        /// </summary>
        private static void SetupLookAndFeel()
        {
            // Other initializers
            try
            {
                // All of this is wrapped so a failure only loses visual settings, not startup.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // XP users default to ClearType. This has been disabled due to database corruption. According to the SQLite documentation, 
                // the filesystem cache is not coherent with mmmapped databases. This means that when you read the data 
                // through the mmaped version, you don't see changes you made using the windows filesystem cache. 
                OperatingSystem os = Environment.OSVersion;
                // Runs only on NT versions below 6, which means before Vista, and only while
                // SetClearType is false. Once saved as true, the block never runs again, even if
                // the user later changes font smoothing.
                if (os.Platform == PlatformID.Win32NT && os.Version.Major < 6 && !LanviRo.Desktop.Forms.Properties.Settings.Default.SetClearType)
                {
                    LanviRo.Desktop.Forms.Properties.Settings.Default.SetClearType = true;
                    LanviRo.Desktop.Forms.Properties.Settings.Default.Save();
                    LanviRo.Desktop.Forms.Properties.Settings.Default.Save();

                    // Each font smoothing setting is only written when it differs from the desired
                    // value.
                    if (!FontSmoothing.Enabled)
                    {
                        FontSmoothing.Enabled = true;
                    }

                    if (FontSmoothing.SmoothingType != FontSmoothing.SmoothingTypes.ExpensiveSmoothing)
                    {
                        FontSmoothing.SmoothingType = FontSmoothing.SmoothingTypes.ExpensiveSmoothing;
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Unable to setup look and feel!");
            }
        }

        /// <summary>
        /// Applies one culture to the thread, the application, three resource sets and the theme
        /// manager, so all text lookups agree.
        /// </summary>
        private static void SetupCulture()
        {
            try
            {
                // An absent setting leaves the current thread culture in place.
                string overrideString = ConfigurationManager.AppSettings["CultureOverride"];
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;

                if (overrideString != null)
                {
                    try
                    {
                        // An invalid culture name is logged, and the thread's existing culture is
                        // kept.
                        culture = CultureInfo.GetCultureInfo(overrideString);
                    }
                    catch (Exception e)
                    {
                        ErrorLog.Default.WriteError(e, "Failed to parse culture override specified in app.config!");
                    }
                }

                Application.CurrentCulture = culture;
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;

                // Resource cultures are set explicitly so lookups in these assemblies follow the
                // override even where they do not use the thread's culture.
                LanviRo.Desktop.Forms.Properties.Resources.Culture = culture;
                Model.Implementation.Properties.Resources.Culture = culture;
                Solbenex.Components.Common.Properties.Resources.Culture = culture;

                // setup theme to use our resource manager
                ThemeManager.Instance.FallbackResourceManager =
                    LanviRo.Desktop.Forms.Properties.Resources.ResourceManager;
                // The theme manager falls back to the forms resources and uses the same culture.
                ThemeManager.Instance.Culture = culture;

                // The log line uses the invariant culture so its format does not change with the
                // culture just set.
                ErrorLog.Default.WriteMessage(string.Format(CultureInfo.InvariantCulture, "UICulture: {0}, GeoID: {1}", Thread.CurrentThread.CurrentUICulture, CommonFunctions.GetUserGeoID(16u)));
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Failed to setup app culture!");
            }

            // Outside the try above, so ApplicationId is still read from the theme even when
            // culture setup failed.
            CommonFunctions.Try(() => { LanviRoClient.ApplicationId = ThemeManager.Instance.GetString("ApplicationId"); });
        }

        /// <summary>
        /// Makes sure the two filter keys under Software\GNU list this executable in their
        /// whitelist with the tray icon off, and turns off the splitter's tray icon. If either
        /// filter key or its whitelist is missing, it instead imports a registry file silently.
        /// </summary>
        private static void CheckFFDShowConfig()
        {
            bool configureRegistry = false;
            RegistryKey adminKey = null;

            try
            {
                // The name comes from the assembly name, not the process name, with ".exe"
                // appended.
                var exeName = string.Format("{0}.exe", Assembly.GetExecutingAssembly().GetName().Name);
                // The name is wrapped in semicolons to match a whole entry in the
                // semicolon-separated whitelist. For example, ";LanviRo.exe;" does not match
                // inside ";MyLanviRo.exe;".
                var searchName = string.Format(";{0};", exeName);
                // Opened for writing because the whitelist and tray icon values may be updated.
                adminKey = Registry.CurrentUser.OpenSubKey(@"Software\GNU\ffdshow", true);
                if (adminKey == null)
                {
                    // A missing key means the settings have not been set up yet, so the import
                    // path below is taken.
                    configureRegistry = true;
                }
                else
                {
                    var whiteList = (string)adminKey.GetValue("whiteList");

                    if (whiteList == null)
                    {
                        configureRegistry = true;
                    }
                    else if (!whiteList.Contains(searchName))
                    {
                        // Appends the delimited entry as is. For example, "a.exe;b.exe;" becomes
                        // "a.exe;b.exe;;X.exe;".
                        adminKey.SetValue("whiteList", whiteList + searchName);
                    }
                    adminKey.SetValue("trayIcon", 0, RegistryValueKind.DWord);

                    adminKey.Close();
                    adminKey = null;
                }

                // The audio key is only checked when the first key was already in order.
                if (!configureRegistry)
                {
                    adminKey = Registry.CurrentUser.OpenSubKey(@"Software\GNU\ffdshow_audio", true);
                    if (adminKey == null)
                    {
                        configureRegistry = true;
                    }
                    else
                    {
                        var whiteList = (string)adminKey.GetValue("whiteList");

                        if (whiteList == null)
                        {
                            configureRegistry = true;
                        }
                        else if (!whiteList.Contains(searchName))
                        {
                            adminKey.SetValue("whiteList", whiteList + searchName);
                        }
                        adminKey.SetValue("trayIcon", 0, RegistryValueKind.DWord);


                        adminKey.Close();
                        adminKey = null;
                    }
                }

                // The splitter tray setting is only written when both filter keys were present
                // with whitelists.
                if (!configureRegistry)
                {
                    adminKey = Registry.CurrentUser.OpenSubKey(@"Software\Haali\Matroska Splitter", true);
                    {
                        if (adminKey == null)
                        {
                            // When the splitter key is missing, it is created one level at a time,
                            // and adminKey ends up holding the innermost key.
                            adminKey = Registry.CurrentUser.CreateSubKey(@"Software\Haali");
                            if (adminKey != null)
                            {
                                adminKey = adminKey.CreateSubKey("Matroska Splitter");
                            }
                        }

                        if (adminKey != null)
                        {
                            // This key is not closed inside the try; the finally block closes it.
                            adminKey.SetValue("ui.trayicon", 0, RegistryValueKind.DWord);
                        }
                    }
                }

                if (configureRegistry)
                {
                    bool configuredSystemKey = false;
                    // Adds a RUNASINVOKER compatibility entry for regedit under the current user,
                    // so the silent import runs without an elevation prompt.
                    adminKey = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers");
                    var commandString = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), "regedit.exe");
                    // An existing entry is left alone, and configuredSystemKey records whether
                    // this code added it.
                    if (adminKey.GetValue(commandString) == null)
                    {
                        adminKey.SetValue(commandString, "RUNASINVOKER");
                        configuredSystemKey = true;
                    }

                    var startPath = AppDomain.CurrentDomain.BaseDirectory;
                    // BaseDirectory ends with a separator, so GetParent returns the base directory
                    // itself. The registry file is looked for next to the executable.
                    var rootPath = Directory.GetParent(startPath).FullName;
                    var regPath = Path.Combine(rootPath, "ffdshow.reg");

                    // /s imports the file without asking for confirmation.
                    var process = Process.Start("regedit.exe", string.Format("/s \"{0}\"", regPath));
                    if (process != null)
                    {
                        // Waits at most one second and does not check the result, so the import
                        // may still be running when this method returns.
                        process.WaitForExit(1000);
                        process.Dispose();
                    }

                    if (configuredSystemKey)
                    {
                        // Only removes the compatibility entry this method added, leaving an entry
                        // that existed before untouched.
                        adminKey.DeleteValue(commandString);
                    }

                    adminKey.Close();
                    adminKey = null;
                }
            }
            catch (Exception exception)
            {
                ErrorLog.Default.WriteError(exception, "LanviRo.Desktop.Program.CheckFFDShowConfig()");
            }
            finally
            {
                // Closes any key left open by an exception or by the splitter step.
                if (adminKey != null)
                {
                    adminKey.Close();
                }
            }
        }

        private static void SetupDeviceHelper()
        {
            try
            {
                // get the device helper mutex
                bool isFirst;
                // The mutex is taken here, and the device helper is asked to shut down, to take
                // over a running one. The mutex is closed and deviceHelperMutex cleared when
                // ownership cannot be gained.
                deviceHelperMutex = new Mutex(true, "Global\\lanviRo.DeviceHelper{A1BAA9D2-DBE1-4a4a-BAAF-7E0DC9883F5F}", out isFirst);
                // Another process already holds the device helper mutex. That process is asked to
                // shut down, and the mutex is awaited for up to 10 seconds.
                if (!isFirst)
                {
                    DeviceHelperManager.ShutdownDeviceHelper();
                    try
                    {
                        isFirst = deviceHelperMutex.WaitOne(TimeSpan.FromSeconds(10));
                    }
                    catch (AbandonedMutexException)
                    {
                        // exit became the owner anyway
                        ErrorLog.Default.WriteMessage("device helper mutex abandoned");
                        // An abandoned mutex is still acquired by WaitOne, so it is treated the
                        // same as a successful wait.
                        isFirst = true;
                    }

                    if (!isFirst)
                    {
                        ErrorLog.Default.WriteMessage("unable to gain the device helper mutex");
                        deviceHelperMutex.Close();
                        deviceHelperMutex = null;
                    }
                }

                // start the device helper if the user wants it
                IWindowsRegistryUserPreferencesModel reg = new WindowsRegistryUserPreferencesModel();
                // The helper is started whenever the user preference asks for it, whether or not
                // the mutex was gained above.
                if (reg.StartOnDeviceConnect)
                {
                    DeviceHelperManager.StartDeviceHelper();
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Unable to setup device helper!");
            }
        }

        /// <summary>
        /// Handles exceptions on Windows Forms threads. Because of CatchException mode the
        /// application keeps running, except after running out of memory.
        /// </summary>
        private static void ThreadExceptionDidOccur(object sender, ThreadExceptionEventArgs args)
        {
            // Saved first, so the next launch uploads the log even if the rest of this handler
            // fails.
            LanviRo.Desktop.Forms.Properties.Settings.Default.SendErrorLog = true;
            LanviRo.Desktop.Forms.Properties.Settings.Default.Save();

            Exception exception = null;
            string crashInformation = "";
            // With null arguments or no exception, the fatal entry is still written, with empty
            // crash information.
            if (args != null && args.Exception != null)
            {
                exception = args.Exception;
                crashInformation = CrashInformation(args.Exception);
            }
            ErrorLog.Default.WriteFatalError(exception, "Thread crashed\r\n" + crashInformation);

            Console.Write(crashInformation);

            // Only this exception type ends the application, after a message box; any other
            // exception is logged and the app carries on.
            if (exception is OutOfMemoryException)
            {
                MessageBox.Show(LanviRo.Desktop.Forms.Properties.Resources.OutOfMemoryMessage,
                                LanviRo.Desktop.Forms.Properties.Resources.OutOfMemoryCaption,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Hand);
                new ExitCommand(true).Execute();
            }
        }

        /// <summary>
        /// Runs for exceptions that no other handler caught, usually just before the process ends.
        /// </summary>
        private static void UnhandledExceptionDidOccur(object sender, UnhandledExceptionEventArgs e)
        {
            if (breakpadStarted)
            {
                if (e != null && e.IsTerminating)
                {
                    // With Breakpad active and the process terminating, the upload flag is cleared
                    // and a minidump is written below instead.
                    LanviRo.Desktop.Forms.Properties.Settings.Default.SendErrorLog = false;
                    LanviRo.Desktop.Forms.Properties.Settings.Default.Save();
                }
            }

            Exception exception = null;
            string crashInformation = "";

            if (e != null && e.ExceptionObject != null)
            {
                // ExceptionObject may be a non-Exception object, in which case exception stays
                // null and no crash details are built.
                exception = e.ExceptionObject as Exception;

                if (exception != null)
                {
                    crashInformation = CrashInformation(exception);
                }
            }
            
            ErrorLog.Default.WriteFatalError(exception, "Unhandled Exception\r\n" + crashInformation);

            Console.Write(crashInformation);

            // The minidump is only written for terminating exceptions while Breakpad is
            // registered.
            if (breakpadStarted && e != null && e.IsTerminating)
            {
                LanviRo.Breakpad.Breakpad.WriteMinidump(exception);
            }
        }

        /// <summary>
        /// Builds a text report with details of the current thread and the full exception chain.
        /// </summary>
        private static string CrashInformation(Exception e)
        {
            StringBuilder extraInfo = new StringBuilder();

            try
            {
                // These details describe the thread running the handler, which for the unhandled
                // exception event is the thread that threw.
                extraInfo.Append(string.Format("Thread Name:             {0}\r\n", Thread.CurrentThread.Name));
                extraInfo.Append(string.Format("Is Background Thread:    {0}\r\n", Thread.CurrentThread.IsBackground));
                extraInfo.Append(string.Format("Thread Priority:         {0}\r\n", Enum.GetName(typeof(ThreadPriority), Thread.CurrentThread.Priority)));
                extraInfo.Append(string.Format("Thread Id:               {0}\r\n", Thread.CurrentThread.ManagedThreadId));

                ExceptionInformation(e, extraInfo);
            }
            catch (Exception ex)
            {
                // If building the report itself throws, that exception is appended and the partial
                // text gathered so far is still returned.
                extraInfo.AppendLine(ex.ToString());
            }

            return extraInfo.ToString();
        }

        /// <summary>
        /// Appends one block per exception and recurses through InnerException, so a chain of three
        /// exceptions gives three blocks, each after an "Inner Exception" marker.
        /// </summary>
        private static void ExceptionInformation(Exception e, StringBuilder extraInfo)
        {
            extraInfo.Append(string.Format("Exception Type:          {0}\r\n", e.GetType().FullName ?? ""));
            extraInfo.Append(string.Format("Exception Message:       {0}\r\n", e.Message ?? ""));
            extraInfo.Append(string.Format("Exception Source:        {0}\r\n", e.Source ?? ""));
            extraInfo.Append(string.Format("Exception Link:          {0}\r\n", e.HelpLink ?? ""));
            extraInfo.Append(string.Format("Exception Stack Trace:   \r\n{0}\r\n", e.StackTrace ?? ""));

            // Each entry of the exception's Data dictionary is written on its own line, with a
            // null value shown as empty.
            if (e.Data != null && e.Data.Count > 0)
            {
                extraInfo.Append(" Data:\r\n");
                var enumerator = e.Data.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    extraInfo.Append(string.Format(" - {0} = {1}\r\n", enumerator.Key.ToString() ?? "", (enumerator.Value ?? "").ToString() ?? ""));
                }
            }

            if (e.InnerException != null)
            {
                extraInfo.Append("--- Inner Exception ---\r\n");
                // Recursion ends at the first exception with no inner exception.
                ExceptionInformation(e.InnerException, extraInfo);
            }
        }
    }
}
