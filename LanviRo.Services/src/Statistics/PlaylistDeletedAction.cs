/*
 * Reports a deleted playlist with its file count, stored under count as a decimal string and read
 * as 0 when unset.
 */
namespace LanviRo.Services.Statistics
{
  public class PlaylistDeletedAction : PlaylistActionBase
  {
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

    // Protocol
    internal override string Name
    {
      get
      {
        return "playlist-deleted";
      }
    }
  }
}
