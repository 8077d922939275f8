using System;
using System.Collections.Generic;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The list of an address book's friends, each of which can be picked or unpicked.
    /// </summary>
    public interface IFriendPicker
    {
        void AddRange(IList<ISourceFriend> sourceFriends, string selectedFriends);

        void ClearAll();

        event EventHandler<SourceFriendEventArgs> Selected;

        event EventHandler<SourceFriendEventArgs> Unselected;
    }
}
