/*
 * Reports a web import as a web-import action, storing the import kind as its integer under type.
 * An unset type reads as Audio, and ImportLink is stored as 5.
 */
namespace LanviRo.Services.Statistics
{
  public enum WebImportType : int
  {
    Audio = 0,
    Video = 1,
    ImportLink = 5
  }

  public class WebImportAction : StatisticsAction
  {
    public WebImportType MediaType
    {
      get
      {
        return (ParamaterData.ContainsKey("type") && ParamaterData["type"] != null) ? 
          (WebImportType)int.Parse(ParamaterData["type"]) : WebImportType.Audio;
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
        return "web-import";
      }
    }
  }
}
