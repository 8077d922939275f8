using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Input;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// Keyboard calls the controls use to read the character a key types.
    /// </summary>
    internal static class SafeNativeMethods
    {
        private const uint MAPVK_VK_TO_VSC = 0;

        [DllImport("user32.dll")]
        private static extern bool GetKeyboardState(byte[] lpKeyState);

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint uCode, uint uMapType);

        [DllImport("user32.dll")]
        private static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState,
            [Out, MarshalAs(UnmanagedType.LPWStr, SizeParamIndex = 4)] StringBuilder pwszBuff, int cchBuff, uint wFlags);

        /// <summary>
        /// The character the key types with the keyboard's current state (layout, Shift, Caps Lock), or '\0' when
        /// the key types none.
        /// </summary>
        public static char GetCharFromKey(Key key)
        {
            var virtualKey = (uint)KeyInterop.VirtualKeyFromKey(key);
            var keyboardState = new byte[256];
            GetKeyboardState(keyboardState);
            var scanCode = MapVirtualKey(virtualKey, MAPVK_VK_TO_VSC);
            var buffer = new StringBuilder(2);
            int count = ToUnicode(virtualKey, scanCode, keyboardState, buffer, buffer.Capacity, 0);
            return count > 0 ? buffer[0] : '\0';
        }
    }
}
