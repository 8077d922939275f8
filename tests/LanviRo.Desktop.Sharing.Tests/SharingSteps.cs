/*
 * Plays the part of the main window's dialog handling for tests. It subscribes to the shared main
 * view's ShowModeless event and records the latest dialog of each type, which tests fetch with
 * Dialog<T>. A parentless dialog of one of the types it was built with is also wrapped in a new
 * window. Dispose must be called to unsubscribe, or later tests' dialogs would still be captured
 * here. WriteJpeg writes a small picture file for tests that need one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using Ninject.Core;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// Keeps the last dialog of each type the main view is asked to show, and shows those of the
    /// given types in windows of their own, as the main window's DialogManager does.
    /// </summary>
    internal sealed class DialogHost : IDisposable
    {
        private readonly ContentContainer main;
        /// <summary>
        /// Guarded by a lock, since the event handler writes on the UI thread while tests read from
        /// theirs.
        /// </summary>
        private readonly Dictionary<Type, DTDialogBase> shown = new Dictionary<Type, DTDialogBase>();
        private readonly Type[] windowed;

        public DialogHost(DesktopFixture fixture, params Type[] windowed)
        {
            this.windowed = windowed;
            main = fixture.OnUi(() => (ContentContainer)fixture.Kernel.Get<IMainFormView>());
            main.ShowModeless += OnShowModeless;
        }

        public T Dialog<T>() where T : DTDialogBase
        {
            // Returns null until a dialog of that type has been shown, so it must be called after
            // the call that shows it has returned.
            lock (shown)
                return shown.ContainsKey(typeof(T)) ? (T)shown[typeof(T)] : null;
        }

        private void OnShowModeless(object sender, EventArgs e)
        {
            DTDialogBase dialog = (DTDialogBase)sender;
            // Only parentless dialogs of the listed types get a window; the others are just
            // recorded.
            if (dialog.Parent == null && Array.IndexOf(windowed, dialog.GetType()) >= 0)
            {
                Form window = new Form { ClientSize = dialog.Size, ShowInTaskbar = false, Text = dialog.Title };
                dialog.Dock = DockStyle.Fill;
                window.Controls.Add(dialog);
                window.Show();
            }
            lock (shown)
                shown[dialog.GetType()] = dialog;
        }

        public void Dispose()
        {
            main.ShowModeless -= OnShowModeless;
        }

        /// <summary>
        /// A small JPEG picture.
        /// </summary>
        public static string WriteJpeg(string folder, string name)
        {
            string path = Path.Combine(folder, name);
            using (Bitmap bitmap = new Bitmap(32, 24))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(Color.SteelBlue);
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }
    }
}
