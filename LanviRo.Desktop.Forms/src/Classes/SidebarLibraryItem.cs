using Infragistics.Win.UltraWinTree;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// A sidebar tree node for a library or device entry: Music, Pictures, Videos, a playlist, a
    /// podcast. Data holds the playlist, podcast or device the node stands for. Text and Key are
    /// the node's own.
    /// </summary>
    public class SidebarLibraryItem : UltraTreeNode, ISidebarLibraryItem
    {
        public SidebarLibraryItem()
        {
            Selectable = true;
        }

        public bool Selectable { get; set; }

        public object Data { get; set; }

        public bool CanDeleteItems { get; set; }

        public LibraryNodeType NodeType { get; set; }

        public LibraryNodeOrder NodeOrder { get; set; }

        /// <summary>
        /// A node whose data is a device belongs to that device; every other node to the library.
        /// </summary>
        public LibraryNodeCategory NodeCategory
        {
            get { return Data is IDevice ? LibraryNodeCategory.Device : LibraryNodeCategory.PersistentLibrary; }
        }

        /// <summary>
        /// Playlists hold music; podcasts and the subscriptions node podcast episodes; the
        /// playlist setup node no media.
        /// </summary>
        public MediaType MediaTypeFromNodeType()
        {
            switch (NodeType)
            {
                case LibraryNodeType.Music:
                case LibraryNodeType.Playlist:
                    return MediaType.Music;
                case LibraryNodeType.Pictures:
                    return MediaType.Picture;
                case LibraryNodeType.Videos:
                    return MediaType.Video;
                case LibraryNodeType.Podcast:
                case LibraryNodeType.Subscriptions:
                    return MediaType.Podcast;
                default:
                    return MediaType.None;
            }
        }
    }
}
