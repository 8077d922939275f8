using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Solbenex.Components.Common;
using Microsoft.VisualBasic.FileIO;
using NHibernate;

namespace Solbenex.PersistentMediaLibrary
{
  /// <summary>
  /// Manages data access for podcast feed and podcat episode file instances.
  /// </summary>
  public class PodcastAccess
  {
    #region Fields (1)

    /// <summary>
    /// The session factory instance.
    /// </summary>    
    public IPLSessionFactory SessionFactory { get; private set; }
    
    #endregion Fields

    #region Constructors (1)

    /// <summary>
    /// Initialize a new instance of the <see cref="PodcastAccess" /> class.
    /// </summary>
    /// <param name="plSessionFactory">IPLSessionFactory instance.</param>    
    public PodcastAccess(IPLSessionFactory plSessionFactory) {
      SessionFactory = plSessionFactory;
    }

    #endregion Constructors
    #region Methods (8)

    /// <summary>
    /// Create a new podcast instance.
    /// </summary>
    /// <param name="podcast">Podcast instance.</param>    
    public void Create(IPodcastData podcast) {
      // The same object is saved under two type parameters; the second cast gives null if the
      // object is not a Podcast.
      PLHelper.SaveOrUpdate<PodcastEpisode>(podcast, SessionFactory);      
      PLHelper.SaveOrUpdate<Podcast>(podcast as Podcast, SessionFactory);
    }

    /// <summary>
    /// Unsubscribe from this podcast feed.
    /// </summary>
    /// <param name="podcast">The Podcast feed to unsubscribe.</param>
    /// <param name="deleteEpisodeFiles">True to delete the associated files; false to preserve.</param>    
    public void Delete(IPodcastData podcast, bool deleteEpisodeFiles) {
      // Get episode file uri
      IList<string> episodes = Delete(podcast);
      // Files go to the recycle bin rather than being deleted permanently; a failure on one file
      // is logged and the remaining files are still tried.
      if (deleteEpisodeFiles) {
        foreach (string file in episodes)
        {
          try
          {              
            FileSystem.DeleteFile(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
          }
          catch (Exception e)
          {            
            ErrorLog.Default.WriteError(e, "Error deleting file when unsubscribing");
          }
        }   
      }
      else {
        // When files are kept, they are imported again as ordinary library media, because their
        // episode records were removed.
        FileSystemImporter.AddMediaDataFromFiles(episodes, SessionFactory, true, null);
      }
    }
    
    private IList<string> Delete(IPodcastData podcast)
    {          
      PlaylistThumbnailAccess thumbArt = new PlaylistThumbnailAccess(SessionFactory);
      List<NHibernate.Event.PostUpdateEvent> updateNotifies = new List<NHibernate.Event.PostUpdateEvent>();
      IList<string> files = new List<string>();
      using (IPLTransaction transaction = new PLTransaction(SessionFactory))
      {
        // Every playlist is loaded so that episode deletion can remove the episodes from other
        // playlists too.
        IList<PlaylistData> playlistDataList = transaction.Session.CreateCriteria(typeof(PlaylistData)).List<PlaylistData>();

        // The podcast is taken out of the loaded list, so the episode deletions below do not also
        // edit the playlist being deleted.
        PlaylistData persistentPodcast =  FindAndRemovePodcast((PlaylistData)podcast, playlistDataList);        
        foreach (PodcastEpisode episode in persistentPodcast.MediaDataList) {
          string file = null;
          Uri localFile;
          // Only episodes whose Uri is a local file that currently exists are collected; remote or
          // missing files are skipped.
          if (Uri.TryCreate(episode.Uri, UriKind.RelativeOrAbsolute, out localFile) && localFile.IsFile &&
              File.Exists(localFile.LocalPath)) {
            file = localFile.LocalPath;
          }
         
          // Deletion notifications are collected and sent only after Commit, so listeners see the
          // committed state.
          ICollection<NHibernate.Event.PostUpdateEvent> tempNotifies =
            MediaDataAccess.Delete<PodcastEpisode>(playlistDataList, episode, DeleteOption.Permanent, transaction);
          updateNotifies.AddRange(tempNotifies);
          if (file != null) {
            files.Add(file);
          }
        }
        
        if (persistentPodcast.Thumbnail != null)
        {          
          thumbArt.Delete(persistentPodcast, transaction);
        }

        // The podcast row is deleted after its episodes and thumbnail.
        transaction.Session.Delete(persistentPodcast);
        transaction.Commit();      
        SessionFactory.SendUpdateEvent(updateNotifies);
      }
      return files;
    }
    
    private static PlaylistData FindAndRemovePodcast(PlaylistData podcast, IList<PlaylistData> playlistDataList)
    {
      int index = PLHelper.FindMatchingId(podcast, playlistDataList);
      // Expects a matching id in the list; what FindMatchingId returns on no match is not handled
      // here.
      PlaylistData persistentPodcast = playlistDataList[index];
      playlistDataList.RemoveAt(index);
      return persistentPodcast;
    }

    /// <summary>
    /// Gets podcast data associated with an RSS feed.
    /// </summary>
    /// <param name="podcastUri">Uri of podcast RSS feed.</param>    
    /// <returns>Podcast associated with the RSS feed.</returns>
    public IPodcastData GetByUri(Uri podcastUri) {
      IList<Podcast> podcasts = PLHelper.GetByColumn<Podcast>(podcastUri.AbsoluteUri, "Url", SessionFactory);
      // We use url to put unique index on Podcast. Should be max 1 of the list
      if (podcasts.Count > 0)
      {
        // Url carries a unique index, so the first entry is the only match.
        return podcasts[0];
      }
      return null;
    }

    /// <summary>
    /// Gets a podcast's Id from its episode Id
    /// </summary>
    /// <param name="episodeId">Episode's (MediaData) Id</param>    
    /// <returns>Podcast's Id; -1 if none is found</returns>
    public int GetPodcastIdByEpisodeId(int episodeId)
    {
      int podcastId = -1;      
      try
      {
        using (ISession session = SessionFactory.OpenSession())
        {
          using (IDbCommand command = session.Connection.CreateCommand())
          {
            // The episode id is passed as a parameter instead of being put into the SQL text; only
            // the first matching podcast id is returned.
            command.CommandText =
              "SELECT Podcast.PlaylistDataId FROM Media_Playlist INNER JOIN Podcast WHERE Media_Playlist.PlaylistDataId = Podcast.PlaylistDataId " +
              "AND MediaDataId = @episodeId";
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = "@episodeId";
            parameter.Value = episodeId;
            command.Parameters.Add(parameter);

            object result = command.ExecuteScalar();
            if (result != null) {
              podcastId = Convert.ToInt32(result);
            }
          }
        }        
      }
      catch (Exception e)
      {        
        // Any database error is logged and the method returns -1, the same as when no podcast
        // matches.
        ErrorLog.Default.WriteError(e, String.Format("GetPodcastIdByEpisodeId(int episodeId): Exception while querying for podcast id by episode id {0}", episodeId));
      }
      return podcastId;
    }

    /// <summary>
    /// Gets all podcast data.
    /// </summary>    
    /// <returns>List of IPodcastData.</returns>
    public IList<IPodcastData> GetAll() {
      return PLHelper.GetAll<IPodcastData>(SessionFactory);
    }

    /// <summary>
    /// Determines if there exists at least 1 podcast feed or episode file.
    /// </summary>    
    /// <returns>True if media lib has at least one item, false otherwise.</returns>
    public bool HasExisting() {      
      using (ISession session = SessionFactory.OpenSession()) {
        // Returns 1 only when Podcast has a row, so null means the table is empty.
        string sql = "SELECT 1 WHERE EXISTS (SELECT * FROM Podcast)";
        return session.CreateSQLQuery(sql).UniqueResult() != null;
      }
    }   
    #endregion Methods
  }
}
