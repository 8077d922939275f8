/*
 * Reports a podcast subscription under podcast-subscribed, storing the feed address under url. An
 * unset or null url reads as an empty string.
 */
namespace LanviRo.Services.Statistics
{
  public class PodcastSubscriptionAction : StatisticsAction
  {
    public string Url
    {
      get
      {
        return (ParamaterData.ContainsKey("url") && ParamaterData["url"] != null) ? ParamaterData["url"] : "";
      }
      set
      {
        ParamaterData["url"] = value;
      }
    }

    // Protocol
    internal override string Name
    {
      get
      {
        return "podcast-subscribed";
      }
    }
  }
}
