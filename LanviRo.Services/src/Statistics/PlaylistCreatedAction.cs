/*
 * Playlist action with no extra fields, sent under the name playlist-created.
 */
namespace LanviRo.Services.Statistics
{
  public class PlaylistCreatedAction : PlaylistActionBase
  {
    // Protocol
    internal override string Name
    {
      get
      {
        return "playlist-created";
      }
    }
  }
}
