/*
 * Event data for a preferences save, carrying a long value named DirtyItems, fixed at
 * construction.
 */
using System;

namespace LanviRo.Model.Interfaces
{
    public class PreferencesSavedEventArgs : EventArgs
    {
        public long DirtyItems
        {
            get;
            private set;
        }

        public PreferencesSavedEventArgs(long dirtyItems)
        {
            DirtyItems = dirtyItems;
        }
    }
}
