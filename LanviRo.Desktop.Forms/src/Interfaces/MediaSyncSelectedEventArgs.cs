/*
 * Event data holding a media type and a subscriptions flag, both fixed at construction.
 */
using System;
using LanviRo.Desktop.Forms.Views;
using Solbenex.Components.Common;
using Solbenex.Components.DeviceAdapters;
using Solbenex.Repository;
using LanviRo.Model.Implementation;

namespace LanviRo.Desktop.Interfaces
{
    public class MediaSyncSelectedEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// IsSubscriptions is left false by this overload; pass the flag through the two-argument
        /// constructor when it should be true.
        /// </summary>
        public MediaSyncSelectedEventArgs(MediaType mediaType)
        {
            ChangedType = mediaType;
        }

        public MediaSyncSelectedEventArgs(MediaType mediaType, bool isSubscriptions)
        {
            ChangedType = mediaType;
            IsSubscriptions = isSubscriptions;
        }
        #endregion

        #region Properties

        public MediaType ChangedType
        {
            get;
            private set;
        }

        public bool IsSubscriptions
        {
            get;
            private set;
        }
        #endregion


    }
}
