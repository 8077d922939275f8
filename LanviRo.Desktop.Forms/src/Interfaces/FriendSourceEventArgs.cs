using System;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The address book (webmail or list) the friend selector acts on.
    /// </summary>
    public class FriendSourceEventArgs : EventArgs
    {
        public FriendSourceEventArgs(IFriendSource friendSource)
        {
            FriendSource = friendSource;
        }

        public IFriendSource FriendSource { get; private set; }
    }
}
