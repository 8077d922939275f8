/*
 * Holds a podcast's subscription settings plus a dirty flag. A new instance has Disabled false, a
 * StrategyQuantity of 3 and the KeepLatestEpisodes strategy.
 */
namespace Solbenex.PersistentMediaLibrary
{
    /// <summary>
    /// Container for subscription preference settings.
    /// </summary>
    public class SubscriptionPreference : ISubscriptionPrefData
    {
        #region Constructors
        /// <summary>
        /// Podcast's SubscriptionPreference setter falls back to this constructor when given null,
        /// so these defaults apply there too.
        /// </summary>
        public SubscriptionPreference()
        {
            StrategyQuantity = 3;
            UpdateStrategy = Solbenex.PersistentMediaLibrary.UpdateStrategyData.KeepLatestEpisodes;
        }
        #endregion

        #region Public Interface
        public virtual bool Disabled
        {
            get; set;
        }

        public virtual int StrategyQuantity
        {
            get; set;
        }

        public virtual UpdateStrategyData UpdateStrategy
        {
            get; set;
        }
        #endregion

        #region ISubscriptionPrefData Implementation
        public virtual bool IsDirty
        {
            get; set;
        }
        #endregion        
    }
}
