/*
 * Event data carrying a single RepeatMode value, set in the constructor and read-only afterwards,
 * so every handler of one event sees the same mode.
 */
using System;
using LanviRo.Desktop.Forms.Views;
using LanviRo.Model.Implementation;

namespace LanviRo.Desktop.Interfaces
{
    public class RepeatModeChangedEventArgs : EventArgs
    {
         #region Properties

        public RepeatMode RepeatMode
        {
            get;
            private set;
        }

        #endregion

        #region Constructor

        public RepeatModeChangedEventArgs(RepeatMode mode)
        {
            RepeatMode = mode;

        }
        #endregion
    }
}
