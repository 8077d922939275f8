using System.Windows.Input;
using LanviRo.Desktop.Controls;

namespace LanviRo.Desktop
{
    /// <summary>
    /// Turns the WPF window's key events into the KeyboardEvent the forms views and the player
    /// controller handle, with the same virtual-key codes a forms key event carries.
    /// </summary>
    public static class KeyboardUtility
    {
        /// <summary>
        /// A key pressed with Alt arrives as Key.System with the real key in SystemKey.
        /// </summary>
        public static KeyboardEvent TranslateKeyboardEvent(KeyEventArgs keyEventArgs)
        {
            var key = keyEventArgs.Key == Key.System ? keyEventArgs.SystemKey : keyEventArgs.Key;
            var modifiers = keyEventArgs.KeyboardDevice.Modifiers;

            return new KeyboardEvent((KeyboardKeys)KeyInterop.VirtualKeyFromKey(key),
                                     (modifiers & ModifierKeys.Control) != 0,
                                     (modifiers & ModifierKeys.Alt) != 0,
                                     (modifiers & ModifierKeys.Shift) != 0);
        }
    }
}
