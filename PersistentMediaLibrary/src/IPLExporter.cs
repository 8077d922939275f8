/*
 * Exports playlists and media, either one playlist by id or all of them, and migrates playlists
 * and media. ExportPlaylist and MigratePlaylist return a string, and the exporter is disposable.
 */
using System.Collections.Generic;
using NHibernate;

namespace Solbenex.PersistentMediaLibrary {    
    public interface IPLExporter : System.IDisposable {
        void ExportPlaylists();
        string ExportPlaylist(string id);
        string MigratePlaylist(string id, ISession session);
        void MigrateMedia();
        void ExportMedia(IList<MediaData> media2export);
    }
}
