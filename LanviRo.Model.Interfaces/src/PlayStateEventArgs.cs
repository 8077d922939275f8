/*
 * Event data for IDTMediaPlayer.PlayStateChanged, carrying the new PlayState, fixed at
 * construction.
 */
using System;

namespace LanviRo.Model.Interfaces
{
    public class PlayStateEventArgs: EventArgs
    {
        public PlayState PlayState
        {
            get;
            private set;
        }

        public PlayStateEventArgs(PlayState playState)
        {
            this.PlayState = playState;
        }
    }
}
