using LanviRo.Model.Implementation.Properties;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// The Yahoo address book, reached at the address of the YahooContactsAddress setting.
    /// </summary>
    public class YahooFriendSource : WebMailFriendSource
    {
        public YahooFriendSource()
            : base(Resources.Yahoo, Settings.Default.YahooContactsAddress)
        {
        }
    }
}
