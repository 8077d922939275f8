/*
 * Event data carrying one boolean shuffle flag, fixed by the constructor; handlers cannot change
 * it, so it reads the same for all.
 */
using System;
using LanviRo.Desktop.Forms.Views;

namespace LanviRo.Desktop.Interfaces
{
    public class ShuffleModeChangedEventArgs : EventArgs
    {
         #region Properties

        public bool ShuffleMode
        {
            get;
            private set;
        }

        #endregion

        #region Constructor

        public ShuffleModeChangedEventArgs(bool shuffle)
        {
            ShuffleMode = shuffle;

        }
        #endregion
    }
}
