using System;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Helpers shared by the views: context menu items and the translation of key events.
    /// </summary>
    public static class CommonControlsFunctions
    {
        /// <summary>
        /// A menu item with the text as caption and name (the handlers match on the name), carrying the
        /// tag for its click handler (none when null).
        /// </summary>
        public static ToolStripMenuItem CreateMenuItem(string text, object tag, EventHandler onClick)
        {
            var menuItem = new ToolStripMenuItem(text) { Name = text, Tag = tag };
            if (onClick != null)
                menuItem.Click += onClick;
            return menuItem;
        }

        /// <summary>
        /// A menu item that shows a check mark when isChecked is set.
        /// </summary>
        public static ToolStripMenuItem CreateMenuItemCheckable(string text, object tag, EventHandler onClick, bool isChecked)
        {
            ToolStripMenuItem menuItem = CreateMenuItem(text, tag, onClick);
            menuItem.Checked = isChecked;
            return menuItem;
        }

        public static KeyboardEvent TranslateKeyboardEvent(KeyEventArgs keyEventArgs)
        {
            return new KeyboardEvent((KeyboardKeys)(int)keyEventArgs.KeyCode, keyEventArgs.Control, keyEventArgs.Alt, keyEventArgs.Shift);
        }
    }

    /// <summary>
    /// A key press or release with its modifier keys, the same for WinForms and WPF windows.
    /// </summary>
    public class KeyboardEvent
    {
        public KeyboardKeys Key { get; private set; }
        public bool Control { get; private set; }
        public bool Alt { get; private set; }
        public bool Shift { get; private set; }

        public KeyboardEvent(KeyboardKeys key, bool control, bool alt, bool shift)
        {
            Key = key;
            Control = control;
            Alt = alt;
            Shift = shift;
        }
    }

    /// <summary>
    /// Handles a key event; returns true when the key was handled.
    /// </summary>
    public delegate bool KeyDownHandler(KeyboardEvent keyboardEvent);

    /// <summary>
    /// Key codes, with the values of the Windows virtual-key codes (as System.Windows.Forms.Keys).
    /// </summary>
    public enum KeyboardKeys
    {
        None = 0,
        Back = (int)Keys.Back,
        Tab = (int)Keys.Tab,
        Enter = (int)Keys.Enter,
        Pause = (int)Keys.Pause,
        Escape = (int)Keys.Escape,
        Space = (int)Keys.Space,
        PageUp = (int)Keys.PageUp,
        PageDown = (int)Keys.PageDown,
        End = (int)Keys.End,
        Home = (int)Keys.Home,
        Left = (int)Keys.Left,
        Up = (int)Keys.Up,
        Right = (int)Keys.Right,
        Down = (int)Keys.Down,
        Delete = (int)Keys.Delete,
        A = (int)Keys.A, B = (int)Keys.B, C = (int)Keys.C, D = (int)Keys.D, E = (int)Keys.E, F = (int)Keys.F,
        G = (int)Keys.G, H = (int)Keys.H, I = (int)Keys.I, J = (int)Keys.J, K = (int)Keys.K, L = (int)Keys.L,
        M = (int)Keys.M, N = (int)Keys.N, O = (int)Keys.O, P = (int)Keys.P, Q = (int)Keys.Q, R = (int)Keys.R,
        S = (int)Keys.S, T = (int)Keys.T, U = (int)Keys.U, V = (int)Keys.V, W = (int)Keys.W, X = (int)Keys.X,
        Y = (int)Keys.Y, Z = (int)Keys.Z,
        F11 = (int)Keys.F11,
        VolumeMute = (int)Keys.VolumeMute,
        VolumeDown = (int)Keys.VolumeDown,
        VolumeUp = (int)Keys.VolumeUp,
        MediaNextTrack = (int)Keys.MediaNextTrack,
        MediaPreviousTrack = (int)Keys.MediaPreviousTrack,
        MediaStop = (int)Keys.MediaStop,
        MediaPlayPause = (int)Keys.MediaPlayPause,
        MediaSelect = (int)Keys.SelectMedia,
        // Remote-control keys, sent as app commands rather than virtual keys; they take values
        // above the virtual-key range.
        FastForward = 0x10000,
        Rewind = 0x10001,
        Stop = 0x10002
    }
}
