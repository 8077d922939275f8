/*
 * Event data bundling a media item, its play state and a play time, all set once by the
 * constructor and read-only afterwards; no argument is validated, so media may be null and the
 * time any double.
 */
using System;
using LanviRo.Model.Interfaces;
using Solbenex.Repository;

namespace LanviRo.Desktop.Interfaces
{
    public class PlayStateChangedEventArgs : EventArgs
    {
        #region Properties

        public IMedia Media
        {
            get;
            private set;
        }

        public PlayState PlayState
        {
            get;
            private set;
        }

        public double PlayTime
        {
            get;
            private set;
        }

        #endregion

        #region Constructor

        public PlayStateChangedEventArgs(IMedia media,PlayState playState,double playTime)
        {
            Media = media;
            PlayState = playState;
            PlayTime = playTime;

        }
        #endregion
    }
}
