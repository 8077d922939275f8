using System.Drawing;

namespace LanviRo.Model.Interfaces
{
    // friend used to display in display friends control
    public interface ISourceFriend
    {
        /// friend name that is displayed in the UI
        string DisplayName {
            get;
            set;
        }

        /// friend ID, is optional
        string Id {
            get;
            set;
        }

        /// is the user selected
        bool Selected
        {
            get;
            set;
        }

        /// friend picture
        Image Thumbnail();
    }
}
