using System;
using System.Collections.Generic;

using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.Repository.Upnp;

namespace LanviRo.Model.Implementation.PersistentMediaLibrary
{
    /// <summary>
    /// Raised with a container id and its new update id so clients can tell that container changed.
    /// </summary>
    public delegate void ContainerUpdateDelegate( string containerId, int updateId );

    public interface IMediaUPnPTree
    {
        /// <summary>
        /// A settable flag that gates update handling for the tree.
        /// </summary>
        bool LockUpdates { get; set; }

        event ContainerUpdateDelegate ContainerUpdate;

        void Add(IEnumerable<IMedia> medias);
        void Add(IMedia media);
        void Update(IMedia media);
        void Remove(IMedia media);

        void Add(IEnumerable<IPlaylist> playlists);
        void Add(IPlaylist playlist);
        void Update(IPlaylist playlist);
        void Remove(IPlaylist playlist);

        /// <summary>
        /// The update id of a container, matching what ContainerUpdate reports for it.
        /// </summary>
        int GetContainerUpdateID(string upnpid);

        /// <summary>
        /// Try methods may return null when no node matches.
        /// </summary>
        FastTreeNode<IUPnPTreeValue> TryGetNode(string upnpId);
        string GetUPnPId(FastTreeNode<IUPnPTreeValue> node);
        /// <summary>
        /// Gives a separate reference id for a node besides its own UPnP id.
        /// </summary>
        string GetUPnPRefId(FastTreeNode<IUPnPTreeValue> node);
        FastTreeNode<IUPnPTreeValue> TryGetArtistNode(string name);
        FastTreeNode<IUPnPTreeValue> TryGetChild(FastTreeNode<IUPnPTreeValue> parent, string nodeId);
        IEnumerator<FastTreeNode<IUPnPTreeValue>> GetAllMedia(FastTreeNode<IUPnPTreeValue> node);
    }

    /// <summary>
    /// Value stored in each tree node; containers and media leaves share this type.
    /// </summary>
    public interface IUPnPTreeValue : IIdHolder
    {
        // title for the node
        string Title { get; }

        string AlbumArtist { get; set; }
        ICollection<string> Artists { get; }
        ICollection<string> Genres { get; }

        // Type of node
        string UPnPClass { get; }

        /// <summary>
        /// True for interior nodes, which carry no Media.
        /// </summary>
        bool IsContainer();

        // Media right now right now is for leaf nodes. a Given leaf node has both value and a media, but an
        // interior node has only has a "value"
        // Though we are keeping track of both values, we suffix the value which pertains to a container with
        // ForContainer
        IMedia Media { get; }

        /// <summary>
        /// Genres and artists are gathered on the value while the tree is built.
        /// </summary>
        void AddGenre(string genre);

        void AddArtist(string artist);
    }
}
