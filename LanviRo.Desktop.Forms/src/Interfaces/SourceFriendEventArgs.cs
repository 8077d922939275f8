using System;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// A friend picked or unpicked in the friend selector.
    /// </summary>
    public class SourceFriendEventArgs : EventArgs
    {
        public SourceFriendEventArgs(ISourceFriend sourceFriend)
        {
            SourceFriend = sourceFriend;
        }

        public ISourceFriend SourceFriend { get; private set; }
    }
}
