using System.Collections.Generic;
using System.Windows.Forms;

namespace LanviRo.Model.Interfaces
{
    // friend db source
    public interface IFriendSource 
    {
        // the caption to display in UI
        string Caption
        {
            get;
            set;
        }

        // a bool to indicate login
        bool LoggedIn {
            get;
            set;
        }

        // a bool to indicate that the source is installed and available
        bool Installed
        {
            get;
        }

        // the user id if applicable
        string UserId
        {
            get;
            set;
        }

        // the password if applicable
        string Password
        {
            get;
            set;
        }

        // return the current values for
        // the specific types
        IList<ISourceFriend> ListFriends();

        // this type
        FriendSourceType Type
        {
            get;
            set;
        }

        // the last error code that happened
        // 0 is no error
        byte ErrorCode
        {
            get;
            set;
        }

        
        // the form owner;
        Form ParentForm
        {
            get;
            set;
        }
        
        // call this method to reset values
        void ResetValues();
    }
}
