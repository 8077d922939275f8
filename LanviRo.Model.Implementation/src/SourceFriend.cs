using System.Drawing;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// One contact of a friend source. Address book contacts carry no picture.
    /// </summary>
    public class SourceFriend : ISourceFriend
    {
        public SourceFriend()
        {
        }

        public SourceFriend(string displayName, string id)
        {
            DisplayName = displayName;
            Id = id;
        }

        public string DisplayName { get; set; }

        public string Id { get; set; }

        public bool Selected { get; set; }

        public Image Thumbnail()
        {
            return null;
        }
    }
}
