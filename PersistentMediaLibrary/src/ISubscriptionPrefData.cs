/*
 * Subscription settings: a disabled flag, an update strategy with its integer quantity, and a
 * dirty flag.
 */
namespace Solbenex.PersistentMediaLibrary {
  public interface ISubscriptionPrefData {
    bool Disabled { get; set; }
    int StrategyQuantity { get; set; }
    UpdateStrategyData UpdateStrategy { get; set; }
    bool IsDirty { get; set; }
  }
}
