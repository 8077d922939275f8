/*
 * Event data carrying a subscription id, set once at construction and read-only afterwards.
 */
using System;

namespace LanviRo.Desktop.Classes
{
	public class UnsubscribeEventArgs : EventArgs
	{
		public string SubscriptionId { get; private set; }

		public UnsubscribeEventArgs(string subscriptionId)
		{
			SubscriptionId = subscriptionId;
		}
	}
}
