/*
 * Internal sidebar podcast entry that raises only ShowAllSubscriptions.
 */
using System;

namespace LanviRo.Desktop.Interfaces
{
    interface ISidebarPodcastView
    {
        event EventHandler ShowAllSubscriptions;
    }
}
