/*
 * Win32 interop helpers for WPF windows: extending the DWM glass frame into a window's client area
 * and setting owner links between WinForms forms and WPF windows. ExtendGlass scales the requested
 * margins from 96-DPI units with GetDpiAdjustedMargins and asks DWM to extend the frame. It then
 * picks a transparent background on success, or white when the call fails or the DWM library is
 * missing. The owner helpers write the owner handle through SetWindowLong.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using WinForms = System.Windows.Forms;

namespace LanviRo.Desktop
{
    public class WpfHelper
    {
        /// <summary>
        /// Windows message sent when desktop composition is turned on or off.
        /// </summary>
        internal static int WM_DWMCOMPOSITIONCHANGED = 0x031E;

        /// <summary>
        /// Returns an HRESULT; ExtendGlass treats negative values as failure.
        /// </summary>
        [DllImport("DwmApi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd,
            ref Margins pMarInset);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(HandleRef hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Margins arrive in 96-DPI units and are scaled by the horizontal DPI of the window's
        /// graphics. At 144 DPI the factor is 1.5, so a left margin of 10 becomes 15.
        /// Convert.ToInt32 rounds halves to even, so 2 at 120 DPI (2.5) becomes 2.
        /// </summary>
        public static Margins GetDpiAdjustedMargins(IntPtr windowHandle, int left, int right, int top,
                                                    int bottom)
        {
            var graphics = Graphics.FromHwnd(windowHandle);

            var dpiX = graphics.DpiX;

            var dpiY = graphics.DpiY;

            var margins = new Margins
                              {
                                  cxLeftWidth = Convert.ToInt32(left*(dpiX/96f)),
                                  cxRightWidth = Convert.ToInt32(right*(dpiX/96f)),
                                  cyTopHeight = Convert.ToInt32(top*(dpiX/96f)),
                                  cyBottomHeight =
                                      Convert.ToInt32(bottom*(dpiX/96f))
                              };

            return margins;
        }

        /// <summary>
        /// Needs the window to already have a handle, since the HwndSource is looked up from it.
        /// </summary>
        public static void ExtendGlass(Window win, int left, int right, int top, int bottom)
        {
            var interop = new WindowInteropHelper(win);
            var handle = interop.Handle;
            var source = HwndSource.FromHwnd(handle);

            // The WPF render target must be transparent or it paints over the extended glass.
            source.CompositionTarget.BackgroundColor = Colors.Transparent;

            var margins = GetDpiAdjustedMargins(handle, left, right, top, bottom);

            try
            {
                var result =
                    DwmExtendFrameIntoClientArea(source.Handle,
                                                 ref margins);

                // A negative HRESULT means DWM didn't extend the frame, so an opaque white
                // background replaces the glass.
                if (result < 0)
                {
                    win.Background = Brushes.White;
                }
                else
                {
                    win.Background = Brushes.Transparent;
                }
            }
            catch (DllNotFoundException)
            {
                // Without the DWM library there is no glass to show, so the window falls back to
                // white.
                win.Background = Brushes.White;
            }
        }

        /// <summary>
        /// Index -8 is the owner slot (GWL_HWNDPARENT): the form becomes owned by the WPF window,
        /// so it stays above it and minimizes with it.
        /// </summary>
        public static void SetOwner(WinForms.Form form, Window owner)
        {
            var wih = new WindowInteropHelper(owner);
            SetWindowLong(new HandleRef(form, form.Handle),
                          -8, wih.Handle.ToInt32());
        }

        /// <summary>
        /// Reverse of SetOwner: the WPF window becomes owned by the form.
        /// </summary>
        public static void SetReverseOwner(WinForms.Form form, Window owner)
        {
            var wih = new WindowInteropHelper(owner);
            SetWindowLong(new HandleRef(owner, wih.Handle),
                          -8, form.Handle.ToInt32());
        }

        #region Nested type: Margins

        /// <summary>
        /// Field order matches the DWM MARGINS layout (left, right, top, bottom), which the
        /// P/Invoke call relies on, so the fields must not be reordered.
        /// </summary>
        public struct Margins
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }
        #endregion
    }
}
