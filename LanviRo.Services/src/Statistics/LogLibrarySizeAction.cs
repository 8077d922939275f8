/*
 * Reports library size as a library-size statistics action. It holds total, audio, video, image,
 * podcast and purchased file counts as decimal strings in ParamaterData, sent as data_count,
 * data_audiocount and so on.
 */
namespace LanviRo.Services.Statistics
{
  public class LogLibrarySizeAction : StatisticsAction
  {
    public long FileCount
    {
      get
      {
        // An absent or null entry reads as 0; long.Parse throws on a non-numeric entry.
        return (ParamaterData.ContainsKey("count") && ParamaterData["count"] != null) ?
          long.Parse(ParamaterData["count"]) : 0;
      }
      set
      {
        ParamaterData["count"] = value.ToString();
      }
    }
    public long AudioFileCount
    {
      get
      {
        return (ParamaterData.ContainsKey("audiocount") && ParamaterData["audiocount"] != null) ?
          long.Parse(ParamaterData["audiocount"]) : 0;
      }
      set
      {
        ParamaterData["audiocount"] = value.ToString();
      }
    }
    public long VideoFileCount
    {
      get
      {
        return (ParamaterData.ContainsKey("videocount") && ParamaterData["videocount"] != null) ?
          long.Parse(ParamaterData["videocount"]) : 0;
      }
      set
      {
        ParamaterData["videocount"] = value.ToString();
      }
    }
    public long ImageFileCount
    {
      get
      {
        return (ParamaterData.ContainsKey("imagecount") && ParamaterData["imagecount"] != null) ?
          long.Parse(ParamaterData["imagecount"]) : 0;
      }
      set
      {
        ParamaterData["imagecount"] = value.ToString();
      }
    }
    public long PodcastFileCount
    {
      get
      {
        return (ParamaterData.ContainsKey("podcastcount") && ParamaterData["podcastcount"] != null) ?
          long.Parse(ParamaterData["podcastcount"]) : 0;
      }
      set
      {
        ParamaterData["podcastcount"] = value.ToString();
      }
    }
    public long PurchaseFileCount
    {
      get
      {
        return (ParamaterData.ContainsKey("purchasedcount") && ParamaterData["purchasedcount"] != null) ?
          long.Parse(ParamaterData["purchasedcount"]) : 0;
      }
      set
      {
        // Stored under purchasedcount, so it reaches the server as data_purchasedcount.
        ParamaterData["purchasedcount"] = value.ToString();
      }
    }

    // Protocol
    internal override string Name
    {
      get
      {
        return "library-size";
      }
    }
  }
}
