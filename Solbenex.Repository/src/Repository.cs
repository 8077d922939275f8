using System.Xml.Xsl;

namespace Solbenex.Repository
{
  public enum AlbumArtError
  {
    NoError=0,
    DownloadFailed = 1,
    /// <summary>
    /// Values after DownloadFailed continue from 1, giving 2 and 3.
    /// </summary>
    DownloadTimeout,
    NoArtWorkFound,
    /// <summary>
    /// Other spellings of the values above, as the album-art dialog and service use them.
    /// </summary>
    None = NoError,
    Exception = DownloadFailed,
    Timeout = DownloadTimeout,
    NotFound = NoArtWorkFound,
  }

  public delegate void DownloadThumbnailErrorDelegate( AlbumArtError albumArtError );
}
