/*
 * Common base for playlist statistics actions, holding the playlist id under playlist-id, which is
 * sent as data_playlist_id. An unset id reads as an empty string.
 */
namespace LanviRo.Services.Statistics
{
  public enum PlaylistType : int
  {
    User = 0,
    Smart = 1,
    Party = 2,
    Podcast = 3,
    Playlist = 4
  }

  public abstract class PlaylistActionBase : StatisticsAction
  {
    public string PlaylistId
    {
      get
      {
        return (ParamaterData.ContainsKey("playlist-id") && ParamaterData["playlist-id"] != null) ? 
          ParamaterData["playlist-id"] : "";
      }
      set
      {
        ParamaterData["playlist-id"] = value;
      }
    }
  }
}
