/*
 * Plain data classes whose public fields nest into a search response: the root holds results,
 * which hold the query, paging counts and album matches, and each album lists its images by size.
 */
using System.Web;

namespace Solbenex.Repository
{
  public class MFtsaL
  {
    public MFtsaL_Results results;
  }

  public class MFtsaL_Results
  {
    public MFtsaL_SearchInfo query;
    public int totalResults;
    public int startIndex;
    public int itemsPerPage;

    public MFtsaL_AlbumMatches albummatches;
    public MFtsaL_Attr attr;
  }

  public class MFtsaL_AlbumMatches
  {
    public MFtsaL_Album[] album;
  }

  public class MFtsaL_Album
  {
    public string name;
    public string artist;
    public int id;
    public string url;
    public MFtsaL_Image[] image;
    public int streamable;
  }

  public class MFtsaL_Image
  {
    public string text;
    public string size;
  }

  public class MFtsaL_Attr
  {
    /// <summary>
    /// The @ prefix lets the field use the keyword for as its name.
    /// </summary>
    public string @for;
  }

  public class MFtsaL_SearchInfo
  {
    public string text;
    public string role;
    public string searchTerms;
    public int startPage;
  }
}
