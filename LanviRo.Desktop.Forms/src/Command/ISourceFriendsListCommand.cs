using System.Collections.Generic;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Command
{
    /// <summary>
    /// Reads the friends of an address book; SourceFriends holds them once the command has
    /// completed.
    /// </summary>
    public interface ISourceFriendsListCommand : ICancelableCommand
    {
        IFriendSource FriendSource { get; set; }

        IList<ISourceFriend> SourceFriends { get; set; }
    }
}
