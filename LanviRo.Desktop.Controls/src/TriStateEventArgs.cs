using System;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Carries the button a three-way choice ended with.
    /// </summary>
    public class TriStateEventArgs : EventArgs
    {
        public TriState State { get; private set; }

        public TriStateEventArgs(TriState state)
        {
            State = state;
        }
    }
}
