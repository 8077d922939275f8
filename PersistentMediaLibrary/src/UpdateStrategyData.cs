/*
 * Episode retention rules for a subscription; ISubscriptionPrefData.UpdateStrategy has this type.
 */
namespace Solbenex.PersistentMediaLibrary {
  public enum UpdateStrategyData {
    KeepLatestEpisodes,
    KeepUnplayedEpisodes,
    KeepEpisodesYoungerThan,
    KeepAll
  }
}
