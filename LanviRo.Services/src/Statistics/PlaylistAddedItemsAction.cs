/*
 * Reports items added to a playlist. total-count and count are stored as decimal strings, and the
 * playlist kind is stored as its integer under type, reading as User when unset.
 */
namespace LanviRo.Services.Statistics
{
  public class PlaylistAddedItemsAction : PlaylistActionBase
  {
    /// <summary>
    /// TotalCount is sent as data_total_count and FileCount as data_count; unset entries read as 0.
    /// </summary>
    public long TotalCount
    {
      get
      {
        return (ParamaterData.ContainsKey("total-count") && ParamaterData["total-count"] != null) ? 
          long.Parse(ParamaterData["total-count"]) : 0;
      }
      set
      {
        ParamaterData["total-count"] = value.ToString();
      }
    }
    public long FileCount
    {
      get
      {
        return (ParamaterData.ContainsKey("count") && ParamaterData["count"] != null) ? 
          long.Parse(ParamaterData["count"]) : 0;
      }
      set
      {
        ParamaterData["count"] = value.ToString();
      }
    }
    public PlaylistType PlaylistType
    {
      get
      {
        // Example: setting Smart stores "1", which reads back as PlaylistType.Smart.
        return (ParamaterData.ContainsKey("type") && ParamaterData["type"] != null) ? 
          (PlaylistType)int.Parse(ParamaterData["type"]) : PlaylistType.User;
      }
      set
      {
        ParamaterData["type"] = ((int)value).ToString();
      }
    }

    // Protocol
    internal override string Name
    {
      get
      {
        return "playlist-added-items";
      }
    }
  }
}
