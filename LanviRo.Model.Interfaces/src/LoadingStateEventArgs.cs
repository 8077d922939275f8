/*
 * Event data for IPersistentMediaLibraryModel.LoadingStateChange: the new loading state, an item
 * string and a percent, all fixed at construction since the setters are private.
 */
using System;

using Solbenex.Repository;

namespace LanviRo.Model.Interfaces
{
    public class LoadingStateEventArgs: EventArgs
    {
        public LoadingState LoadingState
        {
            get;
            private set;
        }

        public string Item 
        {
            get;
            private set;
        }

        public int Percent
        {
            get;
            private set;
        }

        public LoadingStateEventArgs(LoadingState loadingState, string item, int percent)
        {
            LoadingState = loadingState;
            Item = item;
            Percent = percent;
        }
    }
}
