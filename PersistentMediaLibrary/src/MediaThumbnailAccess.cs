/*
 * Stores and removes thumbnail images for media items through NHibernate. Each public method opens
 * a PLTransaction on the shared session factory and does the per-item work through a private
 * static helper that only touches that transaction's session. It then commits once at the end.
 * Adding a thumbnail first unlinks and deletes any old one. Deleting saves the media with the link
 * cleared and passes a PostUpdateEvent for each changed item to SendUpdateEvent; adding sends no
 * events.
 */
using System.Collections.Generic;
using NHibernate.Event;

namespace Solbenex.PersistentMediaLibrary {
  public class MediaThumbnailAccess : IMediaThumbnailAccess {
    private readonly IPLSessionFactory sessionFactory;

    public MediaThumbnailAccess(IPLSessionFactory sessionFactory) {
      this.sessionFactory = sessionFactory;
    }

    /// <summary>
    /// Goes through OpenSession, so the schema check runs first. It returns null when the media row
    /// is missing or has no thumbnail, and the stored bytes otherwise.
    /// </summary>
    public byte[] GetById(int mediaId) {
      using(var session = sessionFactory.OpenSession()) {
        var mediaData = session.Get<MediaData>(mediaId);
        return mediaData == null || mediaData.Thumbnail == null ? null : mediaData.Thumbnail.Thumbnail;
      }
    }

    /// <summary>
    /// Gives each item its own MediaThumbnail holding the same byte array. All items share one
    /// transaction that is committed once after the loop, so if any item throws, Commit is never
    /// reached.
    /// </summary>
    public void Add(IList<MediaData> mediaDataList, byte[] thumbnailBytes) {
      using(var transaction = new PLTransaction(sessionFactory)) {
        foreach(var mediaData in mediaDataList) {
          var mediaThumbnail = new MediaThumbnail();
          mediaThumbnail.MediaData = mediaData;
          mediaThumbnail.Thumbnail = thumbnailBytes;
          Add(mediaData, transaction, mediaThumbnail);
        }
        transaction.Commit();
      }
    }

    /// <summary>
    /// The single-item form uses one transaction per call and returns the same mediaData it was
    /// given, now pointing at the new thumbnail.
    /// </summary>
    public MediaData Add(MediaData mediaData, MediaThumbnail mediaThumbnail) {
      using(var transaction = new PLTransaction(sessionFactory)) {
        Add(mediaData, transaction, mediaThumbnail);
        transaction.Commit();
      }
      return mediaData;
    }

    /// <summary>
    /// Shared step for both Add forms. It runs inside the caller's transaction and does not commit.
    /// </summary>
    private static void Add(MediaData mediaData, IPLTransaction transaction, MediaThumbnail mediaThumbnail) {
      // delete old thumb if any
      var oldThumb = transaction.Session.Get<MediaThumbnail>(mediaData.Id);
      if(oldThumb != null) {
        // metadata has a circular refererence to image (and all the save cascade options don't work)
        // so we'll need to save metata first, deassociate with image and then delete image as well
        // FYI: tried circular reference with inverse="true" option in the hbm to turn association off
        // but still got constraint exception
        mediaData.Thumbnail = null;
        transaction.Session.SaveOrUpdate(mediaData);
        // delete thumbnail
        transaction.Session.Delete(oldThumb);
      }

      // Links both directions. The thumbnail is saved first with its MediaData, then the media is
      // pointed at it, ThumbnailFailed is cleared, and the media is saved again.
      mediaThumbnail.MediaData = mediaData;
      transaction.Session.SaveOrUpdate(mediaThumbnail);
      mediaData.Thumbnail = mediaThumbnail;
      mediaData.ThumbnailFailed = false;
      transaction.Session.SaveOrUpdate(mediaData);
    }

    /// <summary>
    /// Deletes thumbnails for a batch in one transaction. Only items whose stored row had a
    /// thumbnail produce an update event, and all events are sent before Commit.
    /// </summary>
    public void Delete(IList<MediaData> mediaDataList) {
      using(var transaction = new PLTransaction(sessionFactory)) {
        var updateEvents = new List<PostUpdateEvent>();
        // Each item is reloaded by Id inside the transaction, so the Thumbnail value on the object
        // passed in is not consulted.
        foreach(var mediaData in mediaDataList) {
          var updateEvent = Delete(mediaData.Id, transaction);
          if(updateEvent != null) {
            updateEvents.Add(updateEvent);
          }
        }
        sessionFactory.SendUpdateEvent(updateEvents);
        transaction.Commit();
      }
    }

    public void Delete(MediaData mediaData) {
      // Skips the transaction entirely when the caller's object shows no thumbnail; the reload in
      // the helper checks again against the session copy.
      if(mediaData.Thumbnail == null) {
        return;
      }

      using(var transaction = new PLTransaction(sessionFactory)) {
        // At most one event is sent, and only when the stored row had a thumbnail.
        var updateEvent = Delete(mediaData.Id, transaction);
        if(updateEvent != null) {
          var updateEvents = new List<PostUpdateEvent> {updateEvent};
          sessionFactory.SendUpdateEvent(updateEvents);
        }
        transaction.Commit();
      }
    }

    /// <summary>
    /// Deletes the thumbnail row, clears the link and ThumbnailFailed, saves the media, and returns
    /// a PostUpdateEvent for it. It returns null when there was nothing to delete. The event
    /// carries only the entity and its Id; the persister and state arguments are null.
    /// </summary>
    private static PostUpdateEvent Delete(int mediaId, IPLTransaction transaction) {
      var mediaData = transaction.Session.Get<MediaData>(mediaId);
      if(mediaData.Thumbnail != null) {
        transaction.Session.Delete(mediaData.Thumbnail);
        mediaData.Thumbnail = null;
        mediaData.ThumbnailFailed = false;
        transaction.Session.SaveOrUpdate(mediaData);
        return new PostUpdateEvent(mediaData, mediaData.Id, null, null, null, null);
      }
      return null;
    }
  }
}
