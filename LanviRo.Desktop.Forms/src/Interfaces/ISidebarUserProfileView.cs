/*
 * Internal sidebar profile entry that raises UserProfileSelected and a cancellable
 * UserProfileDeselecting event.
 */
using System;
using System.ComponentModel;

namespace LanviRo.Desktop.Interfaces
{
    interface ISidebarUserProfileView
    {
        event EventHandler<CancelEventArgs> UserProfileDeselecting;

        event EventHandler UserProfileSelected;
    }
}
