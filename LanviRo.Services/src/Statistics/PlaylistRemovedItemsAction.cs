/*
 * Reports items removed from a playlist, mirroring the added-items action's total-count and count
 * entries but without a playlist type. Unset counts read as 0, and non-numeric entries make
 * long.Parse throw.
 */
namespace LanviRo.Services.Statistics
{
  public class PlaylistRemovedItemsAction : PlaylistActionBase
  {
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

    // Protocol
    internal override string Name
    {
      get
      {
        return "playlist-removed-items";
      }
    }
  }
}
