/*
 * Internal source of playback events: a media group or an item was played, the play state or
 * repeat mode changed, or the presentation ended.
 */
using System;
using Solbenex.Repository;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
    internal interface IPlaybackNotifier
    {
        event EventHandler<MediaGroupPlayedEventArgs> MediaGroupPlayed;

        event EventHandler<MediaPlayedEventArgs> MediaPlayed;

        event EventHandler<PlayStateChangedEventArgs> PlayStateChanged;

        event EventHandler EndOfPresentation;

        event EventHandler<RepeatModeChangedEventArgs> RepeatModeChanged;
    }
}
