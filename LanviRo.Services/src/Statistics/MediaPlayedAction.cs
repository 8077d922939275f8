/*
 * Reports a played media item as a media-played action, storing the media kind as its integer
 * value under type.
 */
namespace LanviRo.Services.Statistics
{
  public enum MediaPlayedType : int
  {
    Audio = 0,
    Video = 1,
    Image = 2
  }

  public class MediaPlayedAction : StatisticsAction
  {
    public MediaPlayedType MediaType
    {
      get
      {
        // An unset type reads as Audio; a stored number outside the enum is cast as-is.
        return (ParamaterData.ContainsKey("type") && ParamaterData["type"] != null) ? 
          (MediaPlayedType)int.Parse(ParamaterData["type"]) : MediaPlayedType.Audio;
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
        return "media-played";
      }
    }
  }
}
