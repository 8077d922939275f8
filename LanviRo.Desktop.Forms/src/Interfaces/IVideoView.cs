/*
 * Declares a video player view that raises playback, seek, volume, mute, full screen, send,
 * publish, close and keyboard events. It takes back the play state, the video name, errors and a
 * progress display. Rewind and fast forward carry a RelativeTimeEventArgs, and the video surface
 * is exposed as an IWndProcMessageRelay.
 */
using System;
using LanviRo.Model.Interfaces;
using System.Windows.Forms;
using Solbenex.Components.Common;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Classes;

namespace LanviRo.Desktop.Interfaces
{
    public interface IVideoView
    {
        event EventHandler PlayPause;

        event EventHandler<RelativeTimeEventArgs> Rewind;

        event EventHandler<RelativeTimeEventArgs> FastForward;

        event EventHandler SendItems;

        event EventHandler<PublishMediaItemsEventArgs> PublishMediaItems;

        event EventHandler<ClosedEventArgs> Closed;

        event EventHandler<FullScreenEventArgs> FullScreen;

        event EventHandler IncreaseVolume;

        event EventHandler DecreaseVolume;

        event EventHandler ToggleMute;

        event KeyDownHandler KeyboardKeyDown;

        event KeyDownHandler KeyboardKeyUp;

        IWndProcMessageRelay VideoControl { get; }

        string VideoName { get; }

        void SetVideoName(string value);

        /// <summary>
        /// IsFullScreen is read-only and changes through ToggleFullScreenMode or SetFullScreen,
        /// while PlayerCanSetFullScreen is a separate flag the holder can set.
        /// </summary>
        bool IsFullScreen { get;}

        bool PlayerCanSetFullScreen { get; set; }

        void ChangePlayPauseImage(PlayState playState);

        void ShowErrorMessage(string text);

        void HideErrorMessage();

        void RefreshView();

        void ToggleFullScreenMode();

        void SetFullScreen(bool enable);

        void ShowProgress();

        void HideProgress();

        bool IsVisible { get; }
	}
}
