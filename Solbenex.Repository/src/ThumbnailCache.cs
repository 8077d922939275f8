/*
 * Keeps JPEG thumbnail bytes in one data file per cache name and finds each thumbnail through an
 * in-memory map from key to position and size. That map is also persisted in a companion pointer
 * file. Add appends the bytes to the data file and a record to the pointer file, and Get seeks to
 * the position and reads the bytes back. Invalidate drops the key and rewrites the whole pointer
 * file from the map. The constructor must first delete old files (if asked), then Load the map,
 * then open the shared data stream. Dispose saves the map and closes the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Solbenex.Components.Common;

namespace Solbenex.Repository {
  /// <summary>
  /// Get on the implementation below throws for any key that Contains reports as absent.
  /// </summary>
  interface IThumbnailCache {
    Thumbnail Get ( string key );
    bool Contains ( string key );
    void Invalidate ( string key );
    void Add ( string key, Thumbnail thumbnail );
  }

  [Serializable]
  sealed class ThumbnailCache : DisposableBase, IThumbnailCache {
    /// <summary>
    /// These name the folder and files that DeleteOldThumbnailCaches removes at type
    /// initialization; the live cache never uses them.
    /// </summary>
    private const string OldTumbnailCacheFolder = "ThumbnailCache";
    private const string OldTumbnailCacheFileBase = "PLThumbnails";

    /// <summary>
    /// Fourth header byte of the pointer file. Load reads records only when it equals
    /// CacheVersion3, and it deletes the data file for CacheVersion2 or any other header.
    /// </summary>
    const byte CacheVersion3 = 3;
    const byte CacheVersion2 = 2;

    /// <summary>
    /// Guards cachedItems and cacheStream. SavePointerFile takes it again when called from Dispose,
    /// Invalidate or Load, which works because C# locks are re-entrant.
    /// </summary>
    private readonly object lockObject = new object ( );
    private Dictionary<string, ThumbnailCacheItem> cachedItems = 
                                              new Dictionary<string, ThumbnailCacheItem> ( );

    private const string ThumbnailCacheFolderName = "Thumbnails";
    private static readonly string ThumbnailCacheFolderPath;
    private readonly string cacheThumbnailsPath;
    private readonly string cachedThumbnailsPointerFilePath;
    private Stream cacheStream;

    /// <summary>
    /// Runs once before first use. It fixes the shared folder under the user's app data path and
    /// starts the cleanup on its own thread, so constructors don't wait for the deletes.
    /// </summary>
    static ThumbnailCache ( ) {
      ThumbnailCacheFolderPath = Path.Combine ( CommonFunctions.GetUserDesktopAppDataPath ( ),
                                 ThumbnailCacheFolderName );

      Thread dtDeletionThread = new Thread ( new ThreadStart ( DeleteOldThumbnailCaches ) );
      dtDeletionThread.Start ( );
    }

    private static void DeleteOldThumbnailCaches ( ) {
      try {
        string oldThumbnailCahceFolderPath = Path.Combine ( CommonFunctions.GetUserDesktopAppDataPath ( ), OldTumbnailCacheFolder );
        if ( Directory.Exists ( oldThumbnailCahceFolderPath ) ) {
          Directory.Delete ( oldThumbnailCahceFolderPath, true );
        }
      }
      catch ( Exception ) { }

      // Each cleanup block swallows any exception, so the second block still runs if the first one
      // fails.
      try {
        string oldThumbnailCacheDatabase = Path.Combine ( ThumbnailCacheFolderPath, OldTumbnailCacheFileBase + ".db" );
        if ( File.Exists ( oldThumbnailCacheDatabase ) ) {
          File.Delete ( oldThumbnailCacheDatabase );
        }

        string oldThumbnailCacheIndex = Path.Combine ( ThumbnailCacheFolderPath, OldTumbnailCacheFileBase + ".dat" );
        if ( File.Exists ( oldThumbnailCacheIndex ) ) {
          File.Delete ( oldThumbnailCacheIndex );
        }
      }
      catch ( Exception ) { }
    }

    private readonly bool runtimeOnly;

    /// <summary>
    /// Same as passing initCache false, so existing files are kept unless runtimeOnly is set.
    /// </summary>
    public ThumbnailCache ( string name, bool runtimeOnly )
      : this ( name, runtimeOnly, false ) { }

    public ThumbnailCache ( string name, bool runtimeOnly, bool initCache ) {
      this.runtimeOnly = runtimeOnly;

      // Does nothing if the folder already exists.
      Directory.CreateDirectory ( ThumbnailCacheFolderPath );

      cacheThumbnailsPath = Path.Combine ( ThumbnailCacheFolderPath, name + ".db" );
      cachedThumbnailsPointerFilePath = Path.Combine ( ThumbnailCacheFolderPath, name + ".dat" );

      // runtimeOnly caches always start empty and delete their files again on Dispose; initCache
      // only forces the empty start.
      if ( runtimeOnly || initCache ) {
        DeleteExistingCacheFiles ( );
      }

      // Load runs before the data stream is opened because it may delete the data file.
      Load ( );

      // OpenOrCreate recreates an empty data file if Load deleted it. The synchronized wrapper
      // adds stream-level locking on top of lockObject.
      cacheStream = Stream.Synchronized ( File.Open ( cacheThumbnailsPath,
                                                      FileMode.OpenOrCreate,
                                                      FileAccess.ReadWrite,
                                                      FileShare.ReadWrite ) );
    }

    /// <summary>
    /// Byte offset and length of one thumbnail inside the data file.
    /// </summary>
    [Serializable]
    private struct ThumbnailCacheItem {
      public long Position;
      public int Size;
    }

    private static ThumbnailCacheItem CreateThumbnailCacheItem ( long position, int size ) {
      ThumbnailCacheItem newCacheItem = new ThumbnailCacheItem ( );
      newCacheItem.Position = position;
      newCacheItem.Size = size;

      return newCacheItem;
    }

    private void DeleteExistingCacheFiles ( ) {
      if ( File.Exists ( cacheThumbnailsPath ) ) {
        File.Delete ( cacheThumbnailsPath );
      }
      if ( File.Exists ( cachedThumbnailsPointerFilePath ) ) {
        File.Delete ( cachedThumbnailsPointerFilePath );
      }
    }

    /// <summary>
    /// Runs the same steps whatever disposing is. For runtimeOnly caches the pointer file is saved
    /// and then deleted along with the data file.
    /// </summary>
    protected override void Dispose ( bool disposing ) {
      lock ( lockObject ) {
        SavePointerFile ( );

        if ( cacheStream != null ) {
          cacheStream.Close ( );
          cacheStream = null;
        }

        if ( runtimeOnly ) {
          DeleteExistingCacheFiles ( );
        }
      }
    }

    public Thumbnail Get ( string key ) {
      lock ( lockObject ) {
        // Unknown keys throw rather than return null.
        if ( !cachedItems.ContainsKey ( key ) ) {
          throw new System.InvalidOperationException ( );
        }

        ThumbnailCacheItem thumbCacheItem = cachedItems[key];
        byte[] thumbBytes = new byte[thumbCacheItem.Size];

        cacheStream.Seek ( thumbCacheItem.Position, SeekOrigin.Begin );
        // The bytes are copied into their own buffer, so the returned thumbnail does not depend on
        // cacheStream staying open.
        cacheStream.Read ( thumbBytes, 0, thumbCacheItem.Size );

        return new Thumbnail ( new MemoryStream ( thumbBytes ), ThumbnailSharing.Shared  );        
      }
    }

    public bool Contains ( string key ) {
      lock ( lockObject ) {
        return cachedItems.ContainsKey ( key );
      }
    }

    public void Invalidate ( string key ) {
      lock ( lockObject ) {
        // Only the index entry is removed; the thumbnail's bytes stay in the data file. Rewriting
        // the whole pointer file keeps the key from being reloaded on the next Load.
        cachedItems.Remove ( key );
        SavePointerFile ( );
      }
    }

    public void Add ( string key, Thumbnail thumbnail ) {
      // Null or empty keys are dropped silently. Load skips empty keys as well, so such a key
      // could never be read back.
      if ( string.IsNullOrEmpty ( key ) ) {
        return;
      }

      lock ( lockObject ) {
        // A key that is already present keeps its first thumbnail; replacing it needs Invalidate
        // first.
        if ( !cachedItems.ContainsKey ( key ) ) {
          byte[] thumbBytes = thumbnail.GetBytes ( System.Drawing.Imaging.ImageFormat.Jpeg );
          
          // New bytes always go at the end of the data file. Example: with a 5000-byte file and a
          // 1200-byte JPEG, the item gets Position 5000 and Size 1200, and the file grows to 6200
          // bytes.
          ThumbnailCacheItem cacheItem = CreateThumbnailCacheItem ( cacheStream.Length,
                                                                    thumbBytes.Length );
          
          long thumbCachePosition = cacheStream.Length;

          cacheStream.Position = cacheStream.Length;
          cacheStream.Write ( thumbBytes, 0, thumbBytes.Length );
          cacheStream.Flush ( );

          cachedItems.Add ( key, cacheItem );

          // update the pointer file
          using ( Stream pointerStream = File.Open ( cachedThumbnailsPointerFilePath, FileMode.Append ) ) {
            // The record is appended rather than rewriting the whole file. Because Load removes a
            // key before adding it, a later record for a key replaces an earlier one.
            BinaryWriter bw = new BinaryWriter ( pointerStream, Encoding.UTF8 );
            bw.Write ( key );
            bw.Write ( thumbCachePosition );
            bw.Write ( thumbBytes.Length );
            bw.Close ( );
          }
        }
      }
    }

    /// <summary>
    /// Rewrites the pointer file from scratch: the header, then one record per map entry, in the
    /// same string, Int64, Int32 layout that Add appends.
    /// </summary>
    private void SavePointerFile ( ) {
      lock ( lockObject ) {
        using ( Stream pointerStream = File.Open ( cachedThumbnailsPointerFilePath, FileMode.Create ) ) {
          BinaryWriter bw = new BinaryWriter ( pointerStream, Encoding.UTF8 );

          WriteHeaderBytes ( bw );

          foreach ( KeyValuePair<string, ThumbnailCacheItem> pair in cachedItems ) {
            bw.Write ( pair.Key );
            bw.Write ( pair.Value.Position );
            bw.Write ( pair.Value.Size );
          }
          bw.Close ( );
        }
      }
    }

    /// <summary>
    /// The header is 0xFF, 0xFF, 0x00 and then the version byte; Load checks all four bytes.
    /// </summary>
    private static void WriteHeaderBytes ( BinaryWriter bw ) {
      bw.Write ( Byte.MaxValue );
      bw.Write ( Byte.MaxValue );
      bw.Write ( Byte.MinValue );
      bw.Write ( ThumbnailCache.CacheVersion3 );
    }

    private void Load ( ) {
      if ( File.Exists ( cachedThumbnailsPointerFilePath ) ) {
        lock ( lockObject ) {
          bool loadStateMustBeResaved = false;
          using ( Stream pointerStream = File.Open ( cachedThumbnailsPointerFilePath, FileMode.Open ) ) {
            // A zero-length pointer file is left unchanged and the cache starts empty.
            if ( pointerStream.Length > 0 ) {
              byte[] headerBytes = new byte[4];
              pointerStream.Read ( headerBytes, 0, 4 );

              if ( headerBytes[0] == 0xFF &&
                   headerBytes[1] == 0xFF &&
                   headerBytes[2] == 0x00 &&
                   headerBytes[3] == CacheVersion3  ) {

                    cachedItems = new Dictionary<string, ThumbnailCacheItem> ( );
                    BinaryReader br = new BinaryReader ( pointerStream, Encoding.UTF8 );

                    // Reads records until the end of the file; a truncated final record makes
                    // BinaryReader throw out of the constructor.
                    while ( br.BaseStream.Position < br.BaseStream.Length ) {
                      String path = br.ReadString ( );
                                          
                      ThumbnailCacheItem cacheItem = new ThumbnailCacheItem();
                      cacheItem.Position = br.ReadInt64 ( );
                      cacheItem.Size = br.ReadInt32 ( );

                      if ( !string.IsNullOrEmpty ( path ) ) {
                        cachedItems.Remove ( path );
                        cachedItems.Add ( path, cacheItem );
                      }
                    }
                    br.Close ( );
                  } else if ( headerBytes[0] == 0xFF &&
                              headerBytes[1] == 0xFF &&
                              headerBytes[2] == 0x00 &&
                              headerBytes[3] == ThumbnailCache.CacheVersion2 ) {
                                 //if the version is old get rid of it
                                 File.Delete ( cacheThumbnailsPath );
                                 // For version 2 the data file is deleted and the pointer file is
                                 // resaved as a version 3 file. cachedItems keeps whatever it
                                 // held, which is empty when Load is called from the constructor.
                                 loadStateMustBeResaved = true;
                              } else {
                                 //unknown or legacy format, start with an empty cache
                                 cachedItems = new Dictionary<string, ThumbnailCacheItem> ( );
                                 File.Delete ( cacheThumbnailsPath );

                                 loadStateMustBeResaved = true;
                              }
            }
          }

          // Resaving writes the current header, so the next Load reads this file as version 3.
          if ( loadStateMustBeResaved ) {
            SavePointerFile ( );
          }
        }
      }
      else {
         // With no pointer file yet, a header-only file is written so that records Add later
         // appends follow a valid header.
         using ( Stream pointerStream = File.Open ( cachedThumbnailsPointerFilePath, FileMode.Create ) ) {
            BinaryWriter bw = new BinaryWriter ( pointerStream, Encoding.UTF8 );
            WriteHeaderBytes ( bw );
         }
      }
    }
  }
}
