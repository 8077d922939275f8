using LanviRo.Model.Implementation.Properties;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// The Hotmail address book, reached at the address of the HotmailContactsAddress setting.
    /// </summary>
    public class HotmailFriendSource : WebMailFriendSource
    {
        public HotmailFriendSource()
            : base(Resources.WindowsLive, Settings.Default.HotmailContactsAddress)
        {
        }
    }
}
