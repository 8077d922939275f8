/*
 * Lets a caller pick a folder with the WinForms folder browser, owned by the WPF main window, and
 * returns the chosen path, or null when the dialog isn't confirmed with OK. GetIWin32Window
 * bridges the two toolkits by wrapping a WPF visual's window handle in a small IWin32Window, which
 * WinForms dialogs accept as their owner.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using LanviRo.Desktop.Views;
using LanviRo.Model.Interfaces;
using Solbenex.Repository;
using Application = System.Windows.Application;
using IWin32Window = System.Windows.Forms.IWin32Window;
using MessageBox = System.Windows.MessageBox;

namespace LanviRo.Desktop
{
    internal class PreferencesController
    {
        private static string ChooseDirectory(string caption)
        {
            var folderBrowserDialog = new FolderBrowserDialog { Description = caption };
            if (folderBrowserDialog.ShowDialog(GetIWin32Window(Application.Current.MainWindow))
                    != DialogResult.OK)
            {
                return null;
            }
            return folderBrowserDialog.SelectedPath;
        }

        public static IWin32Window GetIWin32Window(Visual visual)
        {
            // The visual must sit in an HWND-backed window; otherwise the as-cast yields null.
            var hwndSource = PresentationSource.FromVisual(visual) as HwndSource;
            return new OldWindow(hwndSource.Handle);
        }

        /// <summary>
        /// Handle object to facilitate converting HWND to IWin32Window
        /// </summary>
        private class OldWindow : IWin32Window
        {
            private readonly IntPtr _handle;

            public OldWindow(IntPtr handle)
            {
                _handle = handle;
            }

            #region IWin32Window Members

            /// <summary>
            /// Implemented explicitly, so the handle is reachable only through the interface.
            /// </summary>
            IntPtr IWin32Window.Handle
            {
                get { return _handle; }
            }

            #endregion
        }
    }
}
