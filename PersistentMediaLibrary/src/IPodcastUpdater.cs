/*
 * Updates a given IPodcastData; IPodcastData.AcceptUpdate takes one of these.
 */
namespace Solbenex.PersistentMediaLibrary {
  public interface IPodcastUpdater {
    void Update(IPodcastData podcast);
  }
}
