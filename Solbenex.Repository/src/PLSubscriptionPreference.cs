/*
 * Adapts stored subscription data, a strategy plus a StrategyQuantity, to the coarser
 * UpdateStrategy choices and back. Reads fold any stored quantity into one of the offered buckets.
 * Writes store a fixed quantity for each choice, so a value set through UpdateStrategy reads back
 * as the same choice. The raw data is exposed internally so the podcast updaters can read the
 * strategy and quantity directly.
 */
using Solbenex.PersistentMediaLibrary;

namespace Solbenex.Repository
{
    public class PLSubscriptionPreference : ISubscriptionPreference
    {
        /// <summary>
        /// Every property reads and writes through this object; nothing is cached in the wrapper.
        /// </summary>
        readonly ISubscriptionPrefData subscriptionPrefData;

        internal PLSubscriptionPreference(ISubscriptionPrefData prefData)
        {
            this.subscriptionPrefData = prefData;
        }

        internal ISubscriptionPrefData Data
        {
            get { return this.subscriptionPrefData; }
        }

        // Gets or sets whether the feed should be automatically downloaded or scheduled for manual downloads
        public bool Enabled
        {
            // Stored inverted, as Disabled.
            get { return !subscriptionPrefData.Disabled; }
            set { this.subscriptionPrefData.Disabled = !value; }
        }

        // Gets or sets the policy of handling media of a given podcast after an update
        public UpdateStrategy UpdateStrategy
        {
            get
            {
                switch (subscriptionPrefData.UpdateStrategy)
                {
                    case Solbenex.PersistentMediaLibrary.UpdateStrategyData.KeepAll:
                        return UpdateStrategy.KeepAll;
                    case Solbenex.PersistentMediaLibrary.UpdateStrategyData.KeepUnplayedEpisodes:
                        return UpdateStrategy.KeepEpisodesIHaventPlayed;
                    case Solbenex.PersistentMediaLibrary.UpdateStrategyData.KeepLatestEpisodes:
                        // Quantity buckets: up to 1 reads as one latest episode, 2 or 3 reads as
                        // three, and above 3 reads as seven. A stored 5 therefore shows as
                        // Keep7LatestEpisodes.
                        if (subscriptionPrefData.StrategyQuantity <= 1)
                        {
                            return UpdateStrategy.KeepLatestEpisode;
                        }
                        else if (subscriptionPrefData.StrategyQuantity > 1 && subscriptionPrefData.StrategyQuantity <= 3)
                        {
                            return UpdateStrategy.Keep3LatestEpisodes;
                        }
                        else if (subscriptionPrefData.StrategyQuantity > 3)
                        {
                            return UpdateStrategy.Keep7LatestEpisodes;
                        }
                        break;
                    case Solbenex.PersistentMediaLibrary.UpdateStrategyData.KeepEpisodesYoungerThan:
                        // Days: up to 7 reads as the 7-day choice and anything longer reads as 4
                        // weeks, so a stored 31 maps back to KeepEpisodesLessThan4WeeksOld.
                        if (subscriptionPrefData.StrategyQuantity <= 7)
                        {
                            return UpdateStrategy.KeepEpisodesLessThan7DaysOld;
                        }
                        else
                        {
                            return UpdateStrategy.KeepEpisodesLessThan4WeeksOld;
                        }
                }

                // Fallback for a stored strategy value that none of the cases above matched.
                return UpdateStrategy.Keep3LatestEpisodes;
            }
            set
            {
                // Defaults used for any choice not listed below: keep the latest 3 episodes.
                var updateStrategy = Solbenex.PersistentMediaLibrary.UpdateStrategyData.KeepLatestEpisodes;
                int qty = 3;
                switch (value)
                {
                    case UpdateStrategy.KeepLatestEpisode:
                        qty = 1;
                        break;
                    case UpdateStrategy.Keep3LatestEpisodes:
                        qty = 3;
                        break;
                    case UpdateStrategy.Keep7LatestEpisodes:
                        qty = 7;
                        break;
                    case UpdateStrategy.KeepEpisodesIHaventPlayed:
                        updateStrategy = Solbenex.PersistentMediaLibrary.UpdateStrategyData.KeepUnplayedEpisodes;
                        break;
                    case UpdateStrategy.KeepEpisodesLessThan4WeeksOld:
                        updateStrategy = Solbenex.PersistentMediaLibrary.UpdateStrategyData.KeepEpisodesYoungerThan;
                        // Four weeks are stored as 31 days, which the getter reads back as the
                        // 4-week choice because it exceeds 7.
                        qty = 31;
                        break;
                    case UpdateStrategy.KeepEpisodesLessThan7DaysOld:
                        updateStrategy = Solbenex.PersistentMediaLibrary.UpdateStrategyData.KeepEpisodesYoungerThan;
                        qty = 7;
                        break;
                    case UpdateStrategy.KeepAll:
                        updateStrategy = Solbenex.PersistentMediaLibrary.UpdateStrategyData.KeepAll;
                        // Neither podcast updater reads the quantity under KeepAll.
                        qty = 1;
                        break;
                }
                // Both fields are always written together, overwriting any quantity set earlier.
                subscriptionPrefData.UpdateStrategy = updateStrategy;
                subscriptionPrefData.StrategyQuantity = qty;
            }
        }

        public bool IsDirty
        {
            // The dirty flag lives on the data object, so changes made here and changes made
            // through Data share one flag.
            get { return this.subscriptionPrefData.IsDirty; }
            set { this.subscriptionPrefData.IsDirty = value; }
        }
    }
}
