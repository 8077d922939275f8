/*
 * Event data carrying one media item, set once in the constructor and read-only after; null is
 * accepted without a check.
 */
using System;


namespace LanviRo.Desktop.Interfaces
{
    public class MediaPlayedEventArgs : EventArgs
    {
        #region Properties

        public Solbenex.Repository.IMedia Media
        {
            get;
            private set;
        }
        #endregion

        #region Constructor

        public MediaPlayedEventArgs(Solbenex.Repository.IMedia media)
        {
            Media = media;

        }
        #endregion
    }
}
