/*
 * Defines the enums that classify sidebar nodes and search categories, plus the item contract that
 * carries them. Each item has display text, a key, attached data, a selectable flag, a delete
 * permission, a node type, a read-only category and an ordering hint. MediaTypeFromNodeType maps
 * the node type to a MediaType.
 */
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Interfaces
{
    public enum LibraryNodeCategory
    {
        Device,
        PersistentLibrary,
    }

    public enum LibraryNodeOrder
    {
        Unsorted,
        Sorted,
        First
    }

    public enum LibraryNodeType
    {
        Playlist,
        PlaylistSetup,
        Music,
        Pictures,
        Videos,
        Podcast,
        Subscriptions,
    }

    public enum SearchCategory
    {
		CategoryList,
		SubCategory1,
        SubCategory2,
        SubCategory3,
    }

    public interface ISidebarLibraryItem
    {
        string Text { get; set; }

        bool Selectable { get; set; }

        object Data { get; set; }

        bool CanDeleteItems { get; set; }

        string Key { get; set; }

        LibraryNodeType NodeType { get; set; }

        LibraryNodeCategory NodeCategory { get; }

        LibraryNodeOrder NodeOrder { get; set; }

        MediaType MediaTypeFromNodeType();
    }
}
