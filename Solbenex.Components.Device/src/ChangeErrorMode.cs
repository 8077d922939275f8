using System;
using System.Runtime.InteropServices;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// The process error modes of Windows' SetErrorMode.
    /// </summary>
    [Flags]
    public enum ErrorModes : uint
    {
        /// <summary>
        /// Windows shows no dialog for critical errors such as a drive without media; the call
        /// fails instead.
        /// </summary>
        FailCriticalErrors = 0x0001,
    }

    /// <summary>
    /// Used as <c>using (new ChangeErrorMode(mode)) { ... }</c>: sets the process error mode for
    /// the block and puts the previous mode back on Dispose.
    /// </summary>
    public sealed class ChangeErrorMode : IDisposable
    {
        [DllImport("kernel32.dll")]
        private static extern uint SetErrorMode(uint uMode);

        // Set once SetErrorMode turned out not to exist (not on Windows): there is no error mode
        // to change then, and the blocks run as they are.
        private static bool unavailable;

        private readonly uint oldMode;
        private readonly bool changed;

        public ChangeErrorMode(ErrorModes mode)
        {
            if (!unavailable)
            {
                try
                {
                    oldMode = SetErrorMode((uint)mode);
                    changed = true;
                }
                catch (DllNotFoundException)
                {
                    unavailable = true;
                }
                catch (EntryPointNotFoundException)
                {
                    unavailable = true;
                }
            }
        }

        public void Dispose()
        {
            if (changed)
            {
                SetErrorMode(oldMode);
            }
        }
    }
}
