/*
 * Keeps an in-memory UPnP content directory of media and playlists under fixed Music, Videos and
 * Photos containers, and reports which containers changed. Public Add, Update and Remove calls
 * lock the root node and file each item under several browse containers: all items, album, artist,
 * genre, folder, year and month. Intermediate containers are created on demand, and every
 * container holding a media leaf is recorded in mediaNodeParents so removal can find each copy.
 * Object ids are root paths joined with '$' before containers and '#' before media, and TryGetNode
 * walks such a path back down. Changed container ids collect in a pending set that a background
 * thread flushes to the model every 500 ms, raising ContainerUpdate for each id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Solbenex.Components.Common;
using Solbenex.Repository;
using System.IO;
using LanviRo.Model.Interfaces;
using Wintellect.PowerCollections;

namespace LanviRo.Model.Implementation.PersistentMediaLibrary
{
    /// <summary>
    /// Most public members take lock(root), which also guards the name cache and mediaNodeParents.
    /// The pending set containerUpdated has its own lock, and the event's delegate field is swapped
    /// without a lock.
    /// </summary>
    public class MediaUPnPTree : IMediaUPnPTree
    {
        /// <summary>
        /// Backing field for ContainerUpdate; the flush thread reads it when raising notifications.
        /// </summary>
        private ContainerUpdateDelegate containerUpdateHandler;
        /// <summary>
        /// While true, UpdateSystemUpdateID and UpdateContainerUpdateID drop ids instead of
        /// queueing them, so changes made meanwhile are never reported later.
        /// </summary>
        public bool LockUpdates { get; set; }
        /// <summary>
        /// Root container with id "0"; the same object is used as the lock for tree access.
        /// </summary>
        private readonly FastTreeNode<IUPnPTreeValue> root =
            new FastTreeNode<IUPnPTreeValue>(
                new UPnPTreeValue("Root", "object.container", "0"));
        /// <summary>
        /// Name cache keyed case-insensitively, so "Rock" and "rock" resolve to one INode and
        /// therefore one container id.
        /// </summary>
        private readonly Dictionary<string, INode> nodes = 
            new Dictionary<string, INode>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// The per-type all-items containers let GetUPnPRefId tell whether a leaf is already the
        /// canonical copy.
        /// </summary>
        private readonly FastTreeNode<IUPnPTreeValue> allTracks;
        private readonly FastTreeNode<IUPnPTreeValue> allVideos;
        private readonly FastTreeNode<IUPnPTreeValue> allPhotos;
        private readonly IPersistentMediaLibraryModel model;

        /// <summary>
        /// Maps a media id to every container holding a leaf for it. The false argument disallows
        /// duplicate values, so a parent is listed once per id.
        /// </summary>
        private readonly MultiDictionary<string, FastTreeNode<IUPnPTreeValue>>
            mediaNodeParents;

        /// <summary>
        /// Container ids whose update number must be bumped on the next flush; "0" stands for the
        /// root.
        /// </summary>
        private Set<string> containerUpdated = new Set<string>();

        public event ContainerUpdateDelegate ContainerUpdate
        {
            // Builds a combined delegate and publishes it with CompareExchange. If another thread
            // replaced the field in between, the exchange returns a different value and the loop
            // retries with the fresh handler, so no subscription is lost.
            add
            {
                ContainerUpdateDelegate oldHandler;
                ContainerUpdateDelegate changed;

                do
                {
                    oldHandler = containerUpdateHandler;
                    changed = (ContainerUpdateDelegate)System.Delegate.Combine(oldHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref containerUpdateHandler, changed, oldHandler) != oldHandler);
            }

            // Same retry loop as add, using Delegate.Remove instead of Combine.
            remove
            {
                ContainerUpdateDelegate oldHandler;
                ContainerUpdateDelegate changed;

                do
                {
                    oldHandler = containerUpdateHandler;
                    changed = (ContainerUpdateDelegate)System.Delegate.Remove(oldHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref containerUpdateHandler, changed, oldHandler) != oldHandler);
            }
        }  
        
        /// <summary>
        /// Preloads the name cache, builds the fixed container skeleton, then starts the flush
        /// thread last, after every field it uses is assigned.
        /// </summary>
        public MediaUPnPTree(IPersistentMediaLibraryModel model)
        {
            this.model = model;
            // Dictionary.Add throws if two model nodes have names that differ only in case,
            // because the comparer treats them as one key.
            foreach (INode node in model.GetNodes())
            {
                nodes.Add(node.Name, node);
            }

            // Skeleton containers get a false flag, whereas GetCreateNode passes true. Remove
            // prunes only empty nodes whose Removeable is set.
            FastTreeNode<IUPnPTreeValue> music = root.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("Music", "object.container", "M"), false));
            FastTreeNode<IUPnPTreeValue> videos = root.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("Videos", "object.container", "V"), false));
            FastTreeNode<IUPnPTreeValue> photos = root.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("Photos", "object.container", "P"), false));

            // Gives ids "0$M$A" (Tracks), "0$M$B" (Albums), "0$M$C" (Artists), "0$M$D" (Genres)
            // and "0$M$E" (Playlists), which the Add and Remove paths look up as literals.
            allTracks = music.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("Tracks", "object.container", "A"), UPnPTreeValueComparer.CompareTitle, false));
            music.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("Albums", "object.container", "B"), UPnPTreeValueComparer.CompareTitle, false));
            music.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("Artists", "object.container", "C"), UPnPTreeValueComparer.CompareTitle, false));
            music.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("Genres", "object.container", "D"), UPnPTreeValueComparer.CompareTitle, false));
            music.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("Playlists", "object.container", "E"), UPnPTreeValueComparer.CompareTitle, false));

            // Video and photo subcontainers use the same letters: A for all, K for by date, B for
            // by album. AddVideoOrImage builds "0$V$K" or "0$P$K" from them.
            allVideos = videos.Children.Add(new FastTreeNode<IUPnPTreeValue>(
                                                new UPnPTreeValue("All Videos", "object.container.storageFolder", "A"), UPnPTreeValueComparer.CompareTitle, false));
            videos.Children.Add(new FastTreeNode<IUPnPTreeValue>(
                                    new UPnPTreeValue("By Date", "object.container.storageFolder", "K"), UPnPTreeValueComparer.CompareTitle, false));
            videos.Children.Add(new FastTreeNode<IUPnPTreeValue>(
                                    new UPnPTreeValue("By Album", "object.container.storageFolder", "B"), UPnPTreeValueComparer.CompareTitle, false));

            allPhotos = photos.Children.Add(new FastTreeNode<IUPnPTreeValue>(
                                                new UPnPTreeValue("All Photos", "object.container.storageFolder", "A"), UPnPTreeValueComparer.CompareTitle, false));
            photos.Children.Add(new FastTreeNode<IUPnPTreeValue>(
                                    new UPnPTreeValue("By Date", "object.container.storageFolder", "K"), UPnPTreeValueComparer.CompareTitle, false));
            photos.Children.Add(new FastTreeNode<IUPnPTreeValue>(
                                    new UPnPTreeValue("By Album", "object.container.storageFolder", "B"), UPnPTreeValueComparer.CompareTitle, false));


            mediaNodeParents = new MultiDictionary<string, FastTreeNode<IUPnPTreeValue>>(false);

            UpdateContainerIds();
        }

        /// <summary>
        /// Starts a background loop that batches container changes. The model is updated once per
        /// batch, then each changed id is announced with its new update number.
        /// </summary>
        private void UpdateContainerIds()
        {
            ThreadStart tsOperation = 
                () =>
                    {
                        // Reused across iterations and cleared after each successful batch.
                        Set<string> updated = new Set<string>();
                        WaitHandle[] events = new WaitHandle[] { Solbenex.Components.Common.CommonFunctions.AppShutdownEvent }; //quit event
                        // WaitAny returns WaitTimeout when the shutdown event stays unset for 500
                        // ms. A signal ends the loop and the thread.
                        while (WaitHandle.WaitAny(events, 500) == WaitHandle.WaitTimeout)
                        {
                            try
                            {
                                // Taking a copy and clearing it under the lock keeps producers
                                // blocked only briefly, while model calls and handlers run outside
                                // the lock.
                                lock (containerUpdated)
                                {
                                    if (containerUpdated.Count > 0)
                                    {
                                        updated = containerUpdated.CloneContents();
                                        containerUpdated.Clear();
                                    }
                                }

                                if (updated.Count > 0)
                                {
                                    // Example: if "0$M$A" is marked twice and "0" once within one
                                    // interval, the set holds two ids, so this runs once and two
                                    // events follow.
                                    model.IncrementUpdate(updated);

                                    foreach (string upnpid in updated)
                                    {
                                        int updateID = model.GetOrCreateUpdate(upnpid);
                                        // Exceptions from the model or a handler are caught by the
                                        // surrounding try, and the loop continues at the next
                                        // interval.
                                        if (containerUpdateHandler != null) containerUpdateHandler(upnpid, updateID);
                                    }
                                    updated.Clear();
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    };

            Thread thread = new Thread(tsOperation);
            // Background threads do not keep the process alive after foreground threads end.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Resolves a name to an INode: empty names become default_name, then the cache is tried,
        /// then the model, and finally a new model node is created. The result is cached under the
        /// requested name, so later lookups skip the model.
        /// </summary>
        private INode GetNodeByName(string name, string default_name)
        {
            if (string.IsNullOrEmpty(name))
                name = default_name;
            INode node;
            if (!nodes.TryGetValue(name, out node))
            {
                node = model.GetNodeByName(name);
                if (node == null)
                {
                    node = model.CreateNode(name);
                }
                nodes.Add(name, node);
            }
            
            return node; 
        }

        /// <summary>
        /// Empty names map to "Unknown".
        /// </summary>
        private INode GetNodeByName(string name)
        {
            return GetNodeByName(name, "Unknown");
        }

        /// <summary>
        /// Queues "0", the root id, so the system-wide update number advances on the next flush.
        /// </summary>
        private void UpdateSystemUpdateID()
        {
            if (!LockUpdates)
                lock (containerUpdated)
                    containerUpdated.Add("0");
        }

        private void UpdateContainerUpdateID(string upnpid)
        {
            if (!LockUpdates)
                lock (containerUpdated)
                    containerUpdated.Add(upnpid);
        }

        /// <summary>
        /// Asks the model for the container's current update number, creating one if none exists.
        /// </summary>
        public int GetContainerUpdateID(string upnpid)
        {
            lock (root)
            {
                return model.GetOrCreateUpdate(upnpid);
            }
        }

        #region Playlist

        /// <summary>
        /// The batch form queues the root id once after all playlists instead of once per playlist.
        /// </summary>
        public void Add(IEnumerable<IPlaylist> playlists)
        {
            lock (root)
            {
                foreach (IPlaylist playlist in playlists)
                {
                    Add(playlist, false);
                }
                UpdateSystemUpdateID();
            }
        }

        public void Add(IPlaylist playlist)
        {
            lock (root)
            {
                Add(playlist, true);
            }
        }

        private void Add(IPlaylist playlist, bool updateSystemUpdateId)
        {
            // Podcasts are playlists but are kept out of the tree.
            if (playlist is IPodcast)
                return;

            Add("0$M$E", playlist);
            if (updateSystemUpdateId)
                UpdateSystemUpdateID();
        }

        /// <summary>
        /// Removes first because Add(parent, playlist) leaves an existing playlist node and its
        /// entries unchanged. The public Add re-enters lock(root), which Monitor allows on the same
        /// thread.
        /// </summary>
        public void Update(IPlaylist playlist)
        {
            lock (root)
            {
                Remove(playlist, false);
                Add(playlist);
            }
        }

        public void Remove(IPlaylist playlist)
        {
            lock (root)
            {
                Remove(playlist, true);
            }
        }

        private void Remove(IPlaylist playlist, bool updateSystemUpdateId)
        {
            FastTreeNode<IUPnPTreeValue> playlists = TryGetNode("0$M$E");
            FastTreeNode<IUPnPTreeValue> playlistNode;
            // The playlist node's id is the playlist's Id, as set in Add(parent, playlist).
            if (playlists != null && playlists.Children.TryGetValue(playlist.Id, out playlistNode))
            {
                // GetAllMedia walks lazily, so its tree traversal runs here under lock(root). Each
                // leaf's mapping to this playlist node is dropped before the node is detached.
                IEnumerator<FastTreeNode<IUPnPTreeValue>> entries = GetAllMedia(playlistNode);
                while (entries.MoveNext())
                    mediaNodeParents.Remove(entries.Current.Value.Id, playlistNode);
                playlists.Children.Remove(playlistNode);
                UpdateContainerUpdateID(GetUPnPId(playlists));
            }
            if (updateSystemUpdateId)
                UpdateSystemUpdateID();
        }

        #endregion

        #region Media

        /// <summary>
        /// The batch form queues the root id once at the end, as the playlist batch does.
        /// </summary>
        public void Add(IEnumerable<IMedia> medias)
        {
            lock (root)
            {
                foreach (IMedia media in medias)
                {
                    Add(media, false);
                }
                UpdateSystemUpdateID();
            }
        }

        public void Add(IMedia media)
        {
            lock (root)
            {
                Add(media, true);
            }
        }

        private void Add(IMedia media, bool updateSystemUpdateId)
        {
            // Media without metadata is never filed. Types other than audio, video and image fall
            // through the switch and are ignored.
            if (media.Metadata == null)
                return;

            switch (media.Type)
            {
                case Solbenex.Components.Common.MediaType.Audio:
                    AddAudio(media);
                    break;

                case Solbenex.Components.Common.MediaType.Video:
                    AddVideo(media);
                    break;

                case Solbenex.Components.Common.MediaType.Image:
                    AddImage(media);
                    break;
            }
            if (updateSystemUpdateId)
                UpdateSystemUpdateID();
        }

        /// <summary>
        /// Drops every existing leaf for the media, then refiles it, since album, artist, genre or
        /// date may have changed.
        /// </summary>
        public void Update(IMedia media)
        {
            lock (root)
            {
                Remove(media, false);
                Add(media, true);
            }
        }

        public void Remove(IMedia media)
        {
            lock (root)
            {
                Remove(media, true);
            }
        }

        /// <summary>
        /// Uses mediaNodeParents to find each container holding the media. It removes the leaf from
        /// each container, then prunes a container emptied by this, up to one level above the leaf.
        /// Ancestors further up are pruned only if they appear in the parents list themselves.
        /// </summary>
        private void Remove(IMedia media, bool updateSystemUpdateId)
        {
            IList<FastTreeNode<IUPnPTreeValue>> parents = GetAllParents(media);

            FastTreeNode<IUPnPTreeValue> childNode;
            foreach (FastTreeNode<IUPnPTreeValue> parent in parents)
            {
                // Parent != null skips containers already detached, whose ids GetUPnPId could not
                // build.
                if (parent.Parent != null && parent.Children.TryGetValue(media.Id, out childNode))
                {
                    parent.Children.Remove(childNode);
                    mediaNodeParents.Remove(media.Id, parent);
                    
                    UpdateContainerUpdateID(GetUPnPId(parent));
                }

                // Example: removing the last track of an album under an artist empties that album
                // node. Because GetCreateNode made it removable, it is detached from the artist
                // node and the artist container is marked changed.
                if (parent.Children.Count == 0 && parent.Removeable)
                {
                    FastTreeNode<IUPnPTreeValue> grandParent = parent.Parent;
                    grandParent.Children.Remove(parent);

                    UpdateContainerUpdateID(GetUPnPId(grandParent));
                }
            }

            if (updateSystemUpdateId)
                UpdateSystemUpdateID();
        }

        /// <summary>
        /// Files a track under Tracks, Albums/&lt;album&gt;, Artists/&lt;artist&gt; (both the album
        /// and "- ALL -"), and Genres/&lt;genre&gt; with its own "- ALL -" (A), Albums (B) and
        /// Artists (C) subtrees. A track can thus appear in about eight containers, and each one is
        /// recorded in mediaNodeParents.
        /// </summary>
        private void AddAudio(IMedia media)
        {
            Add("0$M$A", media);

            FastTreeNode<IUPnPTreeValue> albums = TryGetNode("0$M$B");
            if (albums == null)
            {
                // These throws fire only if a skeleton container cannot be found by its fixed id.
                throw new System.ArgumentNullException("no Album node");
            }
            AddAlbum(albums, media);

            FastTreeNode<IUPnPTreeValue> artists = TryGetNode("0$M$C");
            if (artists == null)
            {
                throw new System.ArgumentNullException("no Artist node");
            }
            AddArtist(artists, media);

            FastTreeNode<IUPnPTreeValue> genres = TryGetNode("0$M$D");
            if (genres == null)
            {
                throw new System.ArgumentNullException("no Genre node");
            }
            
            // Tracks with an empty genre go under the "Other" container, though AddGenre still
            // receives the raw value.
            INode genre_node = GetNodeByName(media.Genre, "Other");
            FastTreeNode<IUPnPTreeValue> genreNode =
                GetCreateNode(genres, genre_node, "object.container.genre.musicGenre");
            genreNode.Value.AddGenre(media.Genre);

            FastTreeNode<IUPnPTreeValue> child = GetCreateNode(genreNode, "- ALL -", "A");
            Add(child, media);

            FastTreeNode<IUPnPTreeValue> albums2 = GetCreateNode(genreNode, "Albums", "B");
            AddAlbum(albums2, media);

            FastTreeNode<IUPnPTreeValue> artists2 = GetCreateNode(genreNode, "Artists", "C");
            AddArtist(artists2, media);
        }

        private void AddVideo(IMedia media)
        {
            AddVideoOrImage(media, "0$V");
        }

        private void AddImage(IMedia media)
        {
            AddVideoOrImage(media, "0$P");
        }

        /// <summary>
        /// Files a video or image under &lt;root&gt;$A, a folder album under &lt;root&gt;$B, and
        /// date containers under &lt;root&gt;$K. The dates split into an overall "- ALL -" and a
        /// year node holding its own "- ALL -" and one node per month.
        /// </summary>
        private void AddVideoOrImage(IMedia media, string rootUpnpId)
        {
            Add(rootUpnpId + "$A", media);

            FastTreeNode<IUPnPTreeValue> albums = TryGetNode(rootUpnpId + "$B");
            if (albums == null)
            {
                throw new System.ArgumentNullException("no Album node");
            }
            
            string file = MediaUtil.GetFile(media);
            // Takes the last folder name of the file path. For example, "C:\Pics\Trip\a.jpg" gives
            // "Trip", and "C:\a.jpg" gives "" because GetDirectoryName returns "C:\".
            string directory = Path.GetFileName(Path.GetDirectoryName(file));
            if (!string.IsNullOrEmpty(directory))
            {
                INode album = GetNodeByName(directory);
                FastTreeNode<IUPnPTreeValue> albumNode =
                    GetCreateNode(albums, album, "object.container.storageFolder", UPnPTreeValueComparer.CompareDate);
                Add(albumNode, media);
            }
            else
            {
                // Files with no containing folder name sit directly under By Album.
                Add(albums, media);
            }

            FastTreeNode<IUPnPTreeValue> dates = TryGetNode(rootUpnpId + "$K");
            if (dates == null)
            {
                throw new System.ArgumentNullException("no Date node");
            }

            FastTreeNode<IUPnPTreeValue> fileDateNode = GetCreateNode(dates, "- ALL -", "A", "object.container.storageFolder", UPnPTreeValueComparer.CompareDate);
            Add(fileDateNode, media);

            DateTime created = media.ModificationDate;
            if (created.Year > 0)
            {
                // Year and month names go through the same name cache as artists and albums, so
                // the year 2009 uses the INode named "2009", and its Id becomes the container id.
                INode year = GetNodeByName(created.Year.ToString()); 
                FastTreeNode<IUPnPTreeValue> dateRootNode = GetCreateNode(dates, year.Name, year.Id, "object.container.storageFolder", UPnPTreeValueComparer.CompareTitle);
                FastTreeNode<IUPnPTreeValue> dateNode = GetCreateNode(dateRootNode, "- ALL -", "A", "object.container.storageFolder", UPnPTreeValueComparer.CompareDate);
                Add(dateNode, media);

                // Month names are "1" to "12", so every year's March container shares one INode
                // id; ids only need to be unique among siblings.
                INode month = GetNodeByName(created.Month.ToString());
                dateNode = GetCreateNode(dateRootNode, month.Name, month.Id, "object.container.storageFolder", UPnPTreeValueComparer.CompareDate);
                Add(dateNode, media);
            }
        }

        private void AddArtist(FastTreeNode<IUPnPTreeValue> parent, IMedia media)
        {
            // Empty artist names map to "Unknown".
            INode artist = GetNodeByName(media.Artist);
            FastTreeNode<IUPnPTreeValue> artistNode = GetCreateNode(parent, artist, "object.container.person.musicArtist");
            artistNode.Value.AddGenre(media.Genre);

            AddAlbum(artistNode, media);

            FastTreeNode<IUPnPTreeValue> child = GetCreateNode(artistNode, "- ALL -", "A");
            Add(child, media);
        }

        private void AddAlbum(FastTreeNode<IUPnPTreeValue> parent, IMedia media)
        {
            // The album container id comes from the INode for the album name, and children are
            // ordered by track number.
            INode album = GetNodeByName(media.Album);
            FastTreeNode<IUPnPTreeValue> albumNode =
                GetCreateNode(parent, album, "object.container.album.musicAlbum", UPnPTreeValueComparer.CompareTrackNumber);
            // Each added track overwrites AlbumArtist, so the value from the most recently filed
            // track stays.
            albumNode.Value.AlbumArtist = media.AlbumArtist;
            albumNode.Value.AddArtist(media.Artist);
            albumNode.Value.AddGenre(media.Genre);

            Add(albumNode, media);
        }

        /// <summary>
        /// Inserts child only when no sibling has the same id, and returns the existing node
        /// otherwise. In that case the passed node is discarded and the parent is not marked
        /// changed.
        /// </summary>
        private FastTreeNode<IUPnPTreeValue> Add(FastTreeNode<IUPnPTreeValue> parent, FastTreeNode<IUPnPTreeValue> child)
        {
            FastTreeNode<IUPnPTreeValue> node;
            if (!parent.Children.TryGetValue(child.Value.Id, out node))
            {
                node = parent.Children.Add(child);

                UpdateContainerUpdateID(GetUPnPId(parent));
            }
            return node;
            
        }

        /// <summary>
        /// A null parent, meaning TryGetNode found nothing, yields null without changes. The
        /// mediaNodeParents entry is added only on first insertion, so refiling the same media into
        /// the same parent adds nothing.
        /// </summary>
        private FastTreeNode<IUPnPTreeValue> Add(FastTreeNode<IUPnPTreeValue> parent, IMedia media)
        {
            if (parent == null)
                return null;

            FastTreeNode<IUPnPTreeValue> node;
            if (!parent.Children.TryGetValue(media.Id, out node))
            {
                node = Add(parent, new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue(media)));
                mediaNodeParents.Add(media.Id, parent);
            }
            return node; 
        }

        /// <summary>
        /// The playlist's media are added only when the playlist node is new, so entries of an
        /// existing playlist are not refreshed here.
        /// </summary>
        private FastTreeNode<IUPnPTreeValue> Add(FastTreeNode<IUPnPTreeValue> parent, IPlaylist playlist)
        {
            if (parent == null)
                return null;

            FastTreeNode<IUPnPTreeValue> node;
            if (!parent.Children.TryGetValue(playlist.Id, out node))
            {
                node = Add(parent, new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue(playlist.Name, "object.container.playlistContainer", playlist.Id)));
                // Each entry goes through Add(node, media), which records the playlist node as a
                // parent of that media.
                foreach (IMedia media  in playlist.Media)
                    Add(node, media);
            }
            return node; 
        }

        /// <summary>
        /// Resolves a path id and files the media there. If the path does not resolve, nothing is
        /// added and null is returned.
        /// </summary>
        private FastTreeNode<IUPnPTreeValue> Add(string upnpId, IMedia media)
        {
            FastTreeNode<IUPnPTreeValue> node = TryGetNode(upnpId);
            return Add(node, media);
        }

        private FastTreeNode<IUPnPTreeValue> Add(string upnpId, IPlaylist playlist)
        {
            FastTreeNode<IUPnPTreeValue> node = TryGetNode(upnpId);
            return Add(node, playlist);
        }
        #endregion


        /// <summary>
        /// Builds the id recursively from the root: null gives "-1", the root gives "0", and a
        /// detached non-root node throws. Example: a track with Id 42 under Tracks gives "0" + "$M"
        /// + "$A" + "#42" = "0$M$A#42".
        /// </summary>
        public string GetUPnPId(FastTreeNode<IUPnPTreeValue> node)
        {
            lock (root)
            {
                if (node != null && node != root && node.Parent == null)
                    throw new System.ArgumentException(string.Format("node is not root yet doesn't have a parent {0}.", node), "node");

                if (node == null)
                    return "-1";
                if (node == root)
                    return "0";
                // A '#' separator marks a media leaf and a '$' separator marks a container.
                return GetUPnPId(node.Parent) +
                       (node.Value.Media != null ? "#" : "$") +
                       node.Value.Id;
            }
        }

        /// <summary>
        /// For a media leaf outside its type's all-items container, returns the id of its copy
        /// there, for example "0$M$A#42" for a track found under an album. Containers and leaves
        /// already in the all-items container give null.
        /// </summary>
        public string GetUPnPRefId(FastTreeNode<IUPnPTreeValue> node)
        {
            lock (root)
            {
                if (node.Value.Media == null)
                    return null;

                switch (node.Value.Media.Type)
                {
                    case MediaType.Audio:
                        if (node.Parent != allTracks)
                            return "0$M$A#" + node.Value.Id;
                        break;

                    case MediaType.Video:
                        if (node.Parent != allVideos)
                            return "0$V$A#" + node.Value.Id;
                        break;

                    case MediaType.Image:
                        if (node.Parent != allPhotos)
                            return "0$P$A#" + node.Value.Id;
                        break;
                }
                return null;
            }
        }

        public FastTreeNode<IUPnPTreeValue> TryGetArtistNode(string name)
        {
            lock (root)
            {
                // GetNodeByName creates a model node when the name is unknown, so this lookup can
                // add a name even when no artist container exists.
                INode artist = GetNodeByName(name);
                if (artist == null)
                    return null;

                return TryGetNode("0$M$C$" + artist.Id);
            }
        }

        private bool split(string upnpId, out string parent, out string child)
        {
            return split(upnpId, out parent, out child, null);
        }

        /// <summary>
        /// Splits an id at the last occurrence of the first separator present, trying '#' before
        /// '$'. Example: "0$M$A#42" splits at '#' into "0$M$A" and "42", while "0$M$A" splits at
        /// its last '$' into "0$M" and "A".
        /// </summary>
        private bool split(string upnpId, out string parent, out string child, char[] separator)
        {
            parent = null;
            child = null;
            if (separator == null || separator.GetLength(0) == 0)
                return split(upnpId, out parent, out child, new char[] { '#', '$' });

            foreach (char c in separator)
            {
                int index = upnpId.LastIndexOf(c);
                // A separator found at the first or last position fails the whole split at once,
                // without trying the remaining separators.
                if (index == 0 || index == upnpId.Length - 1)
                    return false;

                if (index >= 0)
                {
                    parent = upnpId.Substring(0, index);
                    child = upnpId.Substring(index + 1);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves a path id by splitting off the last segment, resolving the parent recursively,
        /// then looking the segment up among its children. Ids not starting with "0", or that
        /// cannot be split, give null.
        /// </summary>
        public FastTreeNode<IUPnPTreeValue> TryGetNode(string upnpId)
        {
            lock (root)
            {
                if (!upnpId.StartsWith("0"))
                    return null;

                if (upnpId == "0")
                    return root;

                string parentId = null;
                string childId = null;

                if (!split(upnpId, out parentId, out childId))
                {
                    return null;
                }

                FastTreeNode<IUPnPTreeValue> parent = TryGetNode(parentId);

                // Only the segment text is matched, so "0$M$A$42" and "0$M$A#42" reach the same
                // child.
                return TryGetChild(parent, childId);
            }
        }

        /// <summary>
        /// Takes no lock; a null parent gives null, and a missing id leaves child null.
        /// </summary>
        public FastTreeNode<IUPnPTreeValue> TryGetChild(FastTreeNode<IUPnPTreeValue> parent, string nodeId)
        {
            FastTreeNode<IUPnPTreeValue> child = null;
            if (parent == null)
                return null;
            parent.Children.TryGetValue(nodeId, out child);
            return child;
        }

        /// <summary>
        /// Returns the existing child with this id or creates a removable container with the given
        /// sort order. Creation goes through Add(parent, child), so the parent is marked changed
        /// only when a node is actually created.
        /// </summary>
        private FastTreeNode<IUPnPTreeValue> GetCreateNode(FastTreeNode<IUPnPTreeValue> parent, string title, string id, string upnpClass, System.Comparison<FastTreeNode<IUPnPTreeValue>> comparison)
        {
            FastTreeNode<IUPnPTreeValue> node;
            if (!parent.Children.TryGetValue(id, out node))
            {
                node = Add(parent, 
                    new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue(title, upnpClass, id), comparison, true));
            }
            return node;
        }

        private FastTreeNode<IUPnPTreeValue> GetCreateNode(FastTreeNode<IUPnPTreeValue> parent, string title, string id)
        {
            // Defaults to a plain "object.container" ordered by title.
            return GetCreateNode(parent, title, id, "object.container", UPnPTreeValueComparer.CompareTitle);
        }

        private FastTreeNode<IUPnPTreeValue> GetCreateNode(FastTreeNode<IUPnPTreeValue> parent, INode node, string upnpClass, System.Comparison<FastTreeNode<IUPnPTreeValue>> comparison)
        {
            return GetCreateNode(parent, node.Name, node.Id, upnpClass, comparison);
        }

        private FastTreeNode<IUPnPTreeValue> GetCreateNode(FastTreeNode<IUPnPTreeValue> parent, INode node, string upnpClass)
        {
            return GetCreateNode(parent, node, upnpClass, UPnPTreeValueComparer.CompareTitle);
        }

        /// <summary>
        /// Lazy iterator: nothing runs until MoveNext, so any locking must come from the caller.
        /// Only leaves holding media are yielded, in depth-first order.
        /// </summary>
        public IEnumerator<FastTreeNode<IUPnPTreeValue>> GetAllMedia(FastTreeNode<IUPnPTreeValue> node)
        {
            IEnumerator<FastTreeNode<IUPnPTreeValue>> enumerator = node.GetDepthFirstEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Value.Media != null)
                {
                    yield return enumerator.Current; 
                }
            }
        }

        /// <summary>
        /// Copies the parents into a separate list, because Remove changes mediaNodeParents while
        /// looping over the result. Any exception while reading leaves whatever was collected so
        /// far, possibly an empty list.
        /// </summary>
        private IList<FastTreeNode<IUPnPTreeValue>> GetAllParents(IMedia media)
        {
            IList<FastTreeNode<IUPnPTreeValue>> parents = new List<FastTreeNode<IUPnPTreeValue>>();
            try
            {
                foreach(FastTreeNode<IUPnPTreeValue> node in mediaNodeParents[media.Id])
                {
                    parents.Add(node);
                }
            }
            catch
            {}
            return parents;
        }

    }

    /// <summary>
    /// Receives a container id, such as "0$M$A", and that container's update number after the model
    /// was bumped.
    /// </summary>
    public delegate void ContainerUpdateDelegate( string containerId, int updateId );

    /// <summary>
    /// Contract the tree exposes to callers: change notification, batch and single
    /// add/update/remove for media and playlists, and lookups between nodes and their path ids.
    /// </summary>
    public interface IMediaUPnPTree
    {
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

        int GetContainerUpdateID(string upnpid);

        FastTreeNode<IUPnPTreeValue> TryGetNode(string upnpId);
        string GetUPnPId(FastTreeNode<IUPnPTreeValue> node);
        string GetUPnPRefId(FastTreeNode<IUPnPTreeValue> node);
        FastTreeNode<IUPnPTreeValue> TryGetArtistNode(string name);
        FastTreeNode<IUPnPTreeValue> TryGetChild(FastTreeNode<IUPnPTreeValue> parent, string nodeId);
        IEnumerator<FastTreeNode<IUPnPTreeValue>> GetAllMedia(FastTreeNode<IUPnPTreeValue> node);
    }

    /// <summary>
    /// Value stored in each tree node. Containers hold title, class and aggregated artists and
    /// genres, while media leaves also carry the IMedia. The Id from IIdHolder is the path segment
    /// used in object ids.
    /// </summary>
    public interface IUPnPTreeValue : IIdHolder
    {
        // title for the node
        string Title { get; }

        /// <summary>
        /// Set on album containers by AddAlbum; Artists and Genres collect values through AddArtist
        /// and AddGenre.
        /// </summary>
        string AlbumArtist { get; set; }
        ICollection<string> Artists { get; }
        ICollection<string> Genres { get; }

        // Type of node
        string UPnPClass { get; }

        bool IsContainer();

        // Media right now right now is for leaf nodes. a Given leaf node has both value and a media, but an
        // interior node has only has a "value"
        // Though we are keeping track of both values, we suffix the value which pertains to a container with
        // ForContainer
        IMedia Media { get; }

        void AddGenre(string genre);

        void AddArtist(string artist);
    }
}
