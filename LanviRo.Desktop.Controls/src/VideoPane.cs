using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Summary description for VideoPane.
    /// </summary>
    public class VideoPane : ExtendedPanel, IWndProcMessageRelay
    {
        /// <summary>
        /// Starts as an empty delegate, so WndProc can invoke it with no subscribers and without a
        /// null check.
        /// </summary>
        private MethodDelegate1<Message> wndProcMessageHandler = delegate { };

        /// <summary>
        /// Only while in run mode do we relay through to the mediaplayer
        /// </summary>
        public event MethodDelegate1<Message> OnWndProcMessage
        {
            // The add and remove accessors are synchronized on the instance, so concurrent
            // subscribers cannot lose each other's combine or remove.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.wndProcMessageHandler = (MethodDelegate1<Message>)
                    Delegate.Combine(this.wndProcMessageHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.wndProcMessageHandler = (MethodDelegate1<Message>)
                    Delegate.Remove(this.wndProcMessageHandler, value);
            }
        }

        /// <summary>
        /// Lets consumers of the relay interface reach the pane itself, for example to read its
        /// handle or size.
        /// </summary>
        Control IWndProcMessageRelay.AsControl
        {
            get { return this; }
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // Each window message reaches subscribers before default handling, except in the
            // designer. The Message is passed by value, so subscribers get a copy and cannot
            // change what base.WndProc receives.
            if (!IsDesignMode())
            {
                wndProcMessageHandler(m);
            }

            base.WndProc(ref m);
        }

        private bool IsDesignMode()
        {
            return GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null || LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }
    }
}
