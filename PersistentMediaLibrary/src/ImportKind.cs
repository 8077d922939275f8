/*
 * The kinds of import an ImportData record can carry, such as generic, podcast episode or movie.
 */
namespace Solbenex.PersistentMediaLibrary {
  public enum ImportKind {
    GenericImport,
    AmazonMP3,
    PodcastEpisode,
    PodcastEpisodeUserInitiated,
    VideoControllerImport,
    Movie
  }
}
