using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;

namespace Solbenex.PersistentMediaLibrary
{
  /// <summary>
  /// Thumbnail data access.
  /// </summary>
  public class PlaylistThumbnailAccess {
    private readonly IPLSessionFactory sessionFactory;

    /// <summary>
    /// Initialize a new instance of the <see cref="PlaylistThumbnailAccess" /> class.    
    /// </summary>
    /// <param name="sessionFactory">IPLSessionFactory instance.</param>    
    public PlaylistThumbnailAccess(IPLSessionFactory sessionFactory) {
      this.sessionFactory = sessionFactory;
    }

    /// <summary>
    /// Gets the associated thumbnail image.
    /// </summary>    
    /// <param name="playlistId">PlaylistData id.</param>    
    /// <returns>Thumbnail image; null if none.</returns>            
    public byte[] Get(int playlistId)
    {
      using (ISession session = sessionFactory.OpenSession()) {
        PlaylistData data = session.Get<PlaylistData>(playlistId);
        // Returns null both when the playlist does not exist and when it has no thumbnail.
        return (data == null || data.Thumbnail == null) ? null : data.Thumbnail.Thumbnail;
      }
    }

    /// <summary>
    /// Gets the associated thumbnail image.
    /// </summary>
    /// <param name="importId">Import id of playlist.</param>        
    /// <returns>Thumbnail image; null if none.</returns>            
    public byte[] GetByImportId(string importId)
    {
      using (ISession session = sessionFactory.OpenSession()) {
        IList<PlaylistData> datas = session.CreateCriteria(typeof(PlaylistData))
          .Add(Restrictions.Eq("ImportId", importId)).List<PlaylistData>();
      
        // Either no match, or if more then one match, null is returned
        return (datas == null || datas.Count != 1 || datas[0].Thumbnail == null)
          ? null : datas[0].Thumbnail.Thumbnail;
      }
    }

    /// <summary>
    /// Add an thumbnail file to a playlist.
    /// </summary>
    /// <param name="playlist">The playlist to be updated.</param>
    /// <param name="thumbnail">The thumbnail to be added.</param>
    public void Add(PlaylistData playlist, PlaylistThumbnail thumbnail)
    {
      using (IPLTransaction transaction = new PLTransaction(sessionFactory)) {                
        // The old thumbnail is detached from the playlist and saved first, then deleted, so the
        // playlist never points at a deleted row.
        if (playlist.Thumbnail != null) {
          PlaylistThumbnail persistent = playlist.Thumbnail;
          playlist.Thumbnail = null;
          transaction.Session.SaveOrUpdate(playlist);
          transaction.Session.Delete(persistent);
        }

        // Both sides of the link are set before saving so the thumbnail and the playlist reference
        // each other once committed.
        thumbnail.PlaylistData = playlist;        
        transaction.Session.SaveOrUpdate(thumbnail);      
        playlist.Thumbnail = thumbnail;
        transaction.Session.SaveOrUpdate(playlist);
        transaction.Commit();
      }
    }

    /// <summary>
    /// Delete the thumbnail associated with this playlist.
    /// </summary>
    /// <param name="playlist">The playlist.</param>
    public void Delete(PlaylistData playlist)
    {
      // Returning early here means no transaction is opened, so the write lock is not taken when
      // there is nothing to delete.
      if (playlist.Thumbnail == null) {
        return;
      }
      using (IPLTransaction transaction = new PLTransaction(sessionFactory)) {
        Delete(playlist, transaction);
        transaction.Commit();
      }
    }

    /// <summary>
    /// Delete the thumbnail associated with this playlist.
    /// </summary>
    /// <param name="playlist">The playlist.</param>
    /// <param name="transaction">IPLTransaction instance.</param>
    public void Delete(PlaylistData playlist, IPLTransaction transaction) {            
      // Expects a non-null thumbnail; callers check this before calling.
      transaction.Session.Delete(playlist.Thumbnail);
      playlist.Thumbnail = null;            
      transaction.Session.SaveOrUpdate(playlist);
    }
  }
}
