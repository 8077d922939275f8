using LanviRo.Model.Implementation.Properties;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// The Gmail address book, reached at the address of the GmailContactsAddress setting.
    /// </summary>
    public class GmailFriendSource : WebMailFriendSource
    {
        public GmailFriendSource()
            : base(Resources.Gmail, Settings.Default.GmailContactsAddress)
        {
        }
    }
}
