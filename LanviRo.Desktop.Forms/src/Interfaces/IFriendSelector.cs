/*
 * Declares what a friend-picking window must offer. A presenter fills it with friend sources and
 * friend lists, switches its log-on, log-off, e-mail info and logo parts on or off, and shows
 * progress or messages in it. The window reports back through events: a friend was selected or
 * unselected, a source was chosen, or the user logged on, logged off or cancelled a log-on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The window where the user logs on to an address book and picks the friends to send to.
    /// </summary>
    public interface IFriendSelector
    {
        string UserName { get; set; }

        string Password { get; set; }

        bool FormVisible { get; }

        /// <summary>
        /// Takes the sources to offer and the screen point where the window should appear.
        /// </summary>
        void Show(IEnumerable<IFriendSource> friendSources, Point location);

        /// <summary>
        /// Takes the friends as a list, with the already selected friends passed as a single
        /// string.
        /// </summary>
        void AddRange(IList<ISourceFriend> sourceFriends, string selectedFriends);

        void ShowHideLogOnControls(bool show);

        void ShowHideEmailInfoPanel(bool show);

        void ShowHideLogOffButton(bool show);

        void ShowHideLogoPanel(bool show);

        void Focus(FriendSelectorViewControl friendSelectorViewControl);

        void ShowProgress();

        void HideProgress();

        void EnableDisableLogOnButton(bool enable);

        void ShowLogOnMessage(string message);

        void ShowMessage(string message);

        void SetDefaultView();

        void HideControls();

        void Close();

        void Hide();

        event EventHandler<SourceFriendEventArgs> Selected;

        event EventHandler<SourceFriendEventArgs> Unselected;

        event EventHandler<FriendSourceEventArgs> SourceSelected;

        event EventHandler<FriendSourceEventArgs> LogOn;

        event EventHandler<FriendSourceEventArgs> LogOff;

        /// <summary>
        /// This is the only event here with plain EventArgs; the log-on and log-off events carry
        /// the source as FriendSourceEventArgs.
        /// </summary>
        event EventHandler LogOnCancel;
    }
}
