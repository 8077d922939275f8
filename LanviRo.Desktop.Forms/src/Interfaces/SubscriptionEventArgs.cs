/*
 * Event data carrying a feed address string; the setter is public and nothing validates or trims
 * the value.
 */
using System;

namespace LanviRo.Desktop.Interfaces
{
    public class SubscriptionEventArgs : EventArgs
    {
        #region Properties

        public string FeedUrl
        {
            get;
            set;
        }

        #endregion

        #region Constructor
        public SubscriptionEventArgs(string feedUrl)
        {
            FeedUrl = feedUrl;
        }
        #endregion
    }
}
