namespace Solbenex.Components.Common
{
	/// <summary>
	/// The outcome of subscribing to a podcast feed. The desktop's names (Success, Subscribed,
	/// Fail) stand for the same outcomes as the subscription manager's.
	/// </summary>
	public enum SubscriptionStatus
	{
		/// <summary>
		/// The feed was downloaded and stored as a new subscription.
		/// </summary>
		Successful,

		/// <summary>
		/// A subscription to the feed is already stored.
		/// </summary>
		AlreadySubscribed,

		/// <summary>
		/// The feed could not be downloaded or parsed.
		/// </summary>
		InvalidFeed,

		Success = Successful,

		Subscribed = Successful,

		Fail = InvalidFeed
	}
}
