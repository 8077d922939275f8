/*
 * Saves a WPF window's size, position and state under a preferences key and restores them when the
 * window is built. The Window setter hooks resize and move events, which copy the window's restore
 * bounds into a form-state model and restart a three-second one-shot timer. When the timer fires,
 * the model is written to user preferences and saved. Init, called from the constructor after the
 * Window setter, reapplies a stored state only if its rectangle overlaps a screen.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Threading;
using System.Timers;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;

using Solbenex.Components.Common;
using LanviRo.Model.Interfaces;
using LanviRo.Model.Implementation;

namespace LanviRo.Desktop
{
    public class SaveWindowState
    {
        Window window;
        IFormStateModel formStateModel;
        public string PrefsKey { get; set; }

        public SaveWindowState(string prefsKey, Window window)
        {
            this.PrefsKey = prefsKey;
            this.Window = window;
            Init();
            ErrorLog.Default.WriteMessage("SaveWindowState created");
        }

        public Window Window
        {
            get => window;
            set
            {
                if (value is null) throw new ArgumentNullException(nameof(value));

                window = value;
                // A fresh model from the kernel; Init replaces it with the stored one when that
                // state is restored.
                formStateModel = DTInject.Kernel.Get<IFormStateModel>();
                window.SizeChanged += OnResize;
                window.LocationChanged += OnMove;

                formStateModel.Size = new Size((int)Window.Width, (int)Window.Height);
            }
        }

        void OnResize(object sender, EventArgs e)
        {
            // Disabling and then re-enabling the timer restarts its countdown, so a burst of
            // resize events gives one save 3000 ms after the last event.
            stateUpdateTimer.Enabled = false;
            // RestoreBounds keeps the normal-state size, so maximizing or minimizing does not
            // overwrite it.
            formStateModel.Size = new Size((int)window.RestoreBounds.Width, (int)window.RestoreBounds.Height);
            if (Window.WindowState == WindowState.Normal) formStateModel.WindowState = FormWindowState.Normal;
            if (Window.WindowState == WindowState.Minimized) formStateModel.WindowState = FormWindowState.Minimized;
            if (Window.WindowState == WindowState.Maximized) formStateModel.WindowState = FormWindowState.Maximized;
            stateUpdateTimer.Enabled = true;
        }

        void OnMove(object sender, EventArgs e)
        {
            stateUpdateTimer.Enabled = false;
            formStateModel.Location = new Point((int)window.RestoreBounds.X, (int)window.RestoreBounds.Y);
            stateUpdateTimer.Enabled = true;
        }

        void Init()
        {
            IUserPreferencesModel dtprefs = DtModel.Instance.UserPreferences;
            IFormStateModel restoreStateModel = dtprefs.GetFormStateModel(PrefsKey);

            if (!(restoreStateModel is null))
            {
                // For example, a stored location of (-5000, 0) and a size of 800x600 meets no
                // screen on a single 1920x1080 monitor at the origin, so the window keeps its
                // defaults.
                Rectangle formBounds = new Rectangle(restoreStateModel.Location, restoreStateModel.Size);
                foreach (var screen in Screen.AllScreens)
                    if (screen.Bounds.IntersectsWith(formBounds))
                    {
                        window.WindowStartupLocation = WindowStartupLocation.Manual;
                        window.Left = restoreStateModel.Location.X;
                        window.Top = restoreStateModel.Location.Y;
                        window.Width = restoreStateModel.Size.Width;
                        window.Height = restoreStateModel.Size.Height;
                        // A stored Minimized state comes back as Normal.
                        window.WindowState = (restoreStateModel.WindowState == FormWindowState.Maximized) ? WindowState.Maximized : WindowState.Normal;
                        // From here on, move and resize events update the restored model itself.
                        formStateModel = restoreStateModel;
                        break;
                    }

            }
            stateUpdateTimer = new System.Timers.Timer(stateUpdateDelay);
            stateUpdateTimer.AutoReset = false;
            stateUpdateTimer.Elapsed += OnStateUpdateElapsed;
        }

        int stateUpdateDelay = 3000;
        System.Timers.Timer stateUpdateTimer;
        readonly object running = new object();

        void OnStateUpdateElapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread; if a save is still in progress, this call is
            // skipped rather than queued.
            if (!Monitor.TryEnter(running)) return;
            try
            {
                IUserPreferencesModel dtprefs = DtModel.Instance.UserPreferences;
                dtprefs.SetFormStateModel(PrefsKey, formStateModel);
                dtprefs.SaveAndNotifyIfDirty();
                ErrorLog.Default.WriteMessage(string.Format("{0}: W({1}), H({2})", PrefsKey, formStateModel.Size.Width, formStateModel.Size.Height));
            }
            catch (Exception E)
            {
                ErrorLog.Default.WriteError(E, "Failed to save window state for " + PrefsKey);
            }
            finally
            {
                Monitor.Exit(running);
            }
        }
    }
}
