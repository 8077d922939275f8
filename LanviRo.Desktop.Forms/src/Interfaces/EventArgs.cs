/*
 * Small event-data classes passed with the application's events. Most are immutable: values go in
 * through the constructor and have private setters, so every handler of one event sees the same
 * data. The exceptions are Handled, DragCount, Effect, WindowShow, ChildForm and FeedUrl-style
 * settable members, which handlers may change so the raiser can read their answer back after the
 * event. SidebarDragEventArgs is a thin wrapper that reads through to a WinForms DragEventArgs.
 */
using System;
using System.Windows.Forms;
using Solbenex.Components.DeviceAdapters;

namespace LanviRo.Desktop.Interfaces
{
    public class MediaGroupPlayedEventArgs : EventArgs
    {
        #region Properties

        public Solbenex.Components.Common.MediaType MediaType
        {
            get;
            private set;
        }
        #endregion

        #region Constructor

        public MediaGroupPlayedEventArgs(Solbenex.Components.Common.MediaType mediaType)
        {
            MediaType = mediaType;

        }
        #endregion
    }

    /// <summary>
    /// Handled has a public setter through IHandleableEventArgs, so a handler can mark the event as
    /// dealt with; it starts false.
    /// </summary>
    public class SidebarEventArgs : EventArgs, IHandleableEventArgs
    {
        #region Properties

        public bool Handled
        {
            get;
            set;
        }
        #endregion
    }

    public class SidebarDragEventArgs : EventArgs, IHandleableEventArgs
    {
        #region Properties

        public bool Handled
        {
            get;
            set;
        }

        /// <summary>
        /// Kept on this object rather than on the wrapped DragEventArgs and not set by the
        /// constructor, so it stays 0 until a caller assigns it.
        /// </summary>
        public int DragCount
        {
            get;
            set;
        }

        /// <summary>
        /// Every pass-through property below reads this object, so constructing with null makes
        /// them throw NullReferenceException on first access.
        /// </summary>
        public DragEventArgs DragEventArgs
        {
            get;
            private set;
        }

        public DragDropEffects AllowedEffect
        {
            get { return DragEventArgs.AllowedEffect; }
        }

        public IDataObject Data
        {
            get { return DragEventArgs.Data; }
        }

        /// <summary>
        /// The setter writes straight into the wrapped DragEventArgs, so the effect a handler picks
        /// is the one WinForms uses for the drop feedback.
        /// </summary>
        public DragDropEffects Effect
        {
            get { return DragEventArgs.Effect; }
            set { DragEventArgs.Effect = value; }
        }

        public int KeyState
        {
            get { return DragEventArgs.KeyState; }
        }

        /// <summary>
        /// X and Y pass through unchanged; WinForms gives them in screen coordinates, so convert
        /// with PointToClient before hit-testing a control.
        /// </summary>
        public int X
        {
            get { return DragEventArgs.X; }
        }

        public int Y
        {
            get { return DragEventArgs.Y; }
        }
        #endregion

        #region Constructor

        public SidebarDragEventArgs(DragEventArgs dragEventArgs)
        {
            DragEventArgs = dragEventArgs;
        }
        #endregion
    }

    public class PositionEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Stored as given; no range is enforced, so a handler cannot assume 0 to 100 or 0 to 1
        /// without checking what the raiser sends.
        /// </summary>
        public double Percentage
        {
            get;
            private set;
        }
        #endregion

        #region Constructor

        public PositionEventArgs(double percentage)
        {
            Percentage = percentage;
        }
        #endregion
    }

    public class FullScreenEventArgs : EventArgs
    {
        #region Properties

        public bool FullScreen
        {
            get;
            private set;
        }
        #endregion

        #region Constructor

        public FullScreenEventArgs(bool fullScreen)
        {
            FullScreen = fullScreen;
        }
        #endregion
    }

    public class RelativeTimeEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Any double is accepted, including negative values.
        /// </summary>
        public double SecondsDelta
        {
            get;
            private set;
        }
        #endregion

        #region Constructor

        public RelativeTimeEventArgs(double secondsDelta)
        {
            SecondsDelta = secondsDelta;
        }
        #endregion
    }

    public class ClosedEventArgs : EventArgs
    {
        #region Properties

        public bool UserInitiated
        {
            get;
            private set;
        }
        #endregion

        #region Constructor

        public ClosedEventArgs(bool userInitiated)
        {
            UserInitiated = userInitiated;
        }
        #endregion
    }

    public class WindowShowEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Unlike most properties here, settable after construction, so a handler can change the
        /// value the raiser reads back.
        /// </summary>
        public bool WindowShow
        {
            get;
            set;
        }
        #endregion

        #region Constructor

        public WindowShowEventArgs(bool windowShow)
        {
            WindowShow = windowShow;
        }
        #endregion
    }

    public class FormOwnershipEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Settable, and no null check is made on the form passed in.
        /// </summary>
        public Form ChildForm
        {
            get;
            set;
        }
        #endregion

        #region Constructor

        public FormOwnershipEventArgs(Form form)
        {
            ChildForm = form;
        }
        #endregion
    }

    public class KeyCommandEventArgs : EventArgs
    {
        #region Properties

        public KeyCommands Command
        {
            get;
            private set;
        }
        #endregion

        #region Constructor

        public KeyCommandEventArgs(KeyCommands command)
        {
            Command = command;
        }
        #endregion
    }

    public class EncodeProfileEventArgs : EventArgs
    {
        #region Properties

        public EncodeProfile EncodeProfile
        {
            get;
            private set;
        }

        public Solbenex.Components.Common.MediaType MediaType
        {
            get;
            private set;
        }
        #endregion

        #region Constructor

        public EncodeProfileEventArgs(EncodeProfile encodeProfile, Solbenex.Components.Common.MediaType type)
        {
            EncodeProfile = encodeProfile;
            MediaType = type;
        }
        #endregion
    }

    public class BrandEventArgs : EventArgs
    {
        #region Properties

        public string Brand
        {
            get;
            private set;
        }
        #endregion

        #region Constructor

        public BrandEventArgs(string brand)
        {
            Brand = brand;
        }
        #endregion
    }

    public class SyncOptionChangedEventArgs : EventArgs
    {
        #region Properties

        public bool Enabled
        {
            get;
            private set;
        }

        public Solbenex.Components.Common.MediaType MediaType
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

        #region Constructors

        /// <summary>
        /// This overload leaves IsSubscriptions at its default of false; use the three-argument
        /// form to mark a subscription change.
        /// </summary>
        public SyncOptionChangedEventArgs(bool enabled, Solbenex.Components.Common.MediaType type)
        {
            Enabled = enabled;
            MediaType = type;
        }

        public SyncOptionChangedEventArgs(bool enabled, Solbenex.Components.Common.MediaType type, bool isSubscriptions)
        {
            Enabled = enabled;
            MediaType = type;
            IsSubscriptions = isSubscriptions;
        }
        #endregion
    }

    public class TabChangedEventArgs : EventArgs
    {
        #region Properties

        public SyncTab OldTab
        {
            get;
            private set;
        }

        public SyncTab NewTab
        {
            get;
            private set;
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Takes the new tab first and the old tab second, the reverse of the property order above;
        /// swapping the arguments silently inverts the change.
        /// </summary>
        public TabChangedEventArgs(SyncTab newTab, SyncTab oldTab)
        {
            NewTab = newTab;
            OldTab = oldTab;
        }
        #endregion
    }
}
