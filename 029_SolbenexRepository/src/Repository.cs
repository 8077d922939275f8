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
  }

  public delegate void DownloadThumbnailErrorDelegate( AlbumArtError albumArtError );
}
