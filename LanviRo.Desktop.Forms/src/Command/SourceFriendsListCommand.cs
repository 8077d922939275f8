/*
 * Asks the assigned friend source for its friends and stores the list in SourceFriends.
 * FriendSource must be set before running, and each run replaces any list assigned earlier.
 */
using System.Collections.Generic;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Command
{
	internal class SourceFriendsListCommand : CancelableCommandBase, ISourceFriendsListCommand
	{
		private IFriendSource friendSource;
		private IList<ISourceFriend> sourceFriends;

		public IFriendSource FriendSource
		{
			get { return friendSource; }
			set { friendSource = value; }
		}

		public IList<ISourceFriend> SourceFriends
		{
			get { return sourceFriends; }
			set { sourceFriends = value; }
		}

		protected override void ExecuteCommand()
		{
			sourceFriends = friendSource.ListFriends();
		}
	}
}
