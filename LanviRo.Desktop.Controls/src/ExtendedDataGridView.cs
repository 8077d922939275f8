/*
 * Double-buffered DataGridView that passes every window message it receives to OnWndProcMessage
 * subscribers before normal processing, except at design time. It exposes itself as a Control
 * through IWndProcMessageRelay so listeners can reach the grid.
 */
using Solbenex.Components.Common;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
	public class ExtendedDataGridView : DataGridView, IWndProcMessageRelay
	{
		/// <summary>
		/// Starts with an empty handler, so WndProc can raise it without a null check.
		/// </summary>
		public event MethodDelegate1<Message> OnWndProcMessage = delegate { };

		/// <summary>
		/// ExtendedDataGridView Constructor
		/// </summary>
		public ExtendedDataGridView()
		{
			DoubleBuffered = true;
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			UpdateStyles();
		}

		Control IWndProcMessageRelay.AsControl
		{
			get { return this; }
		}

		/// <summary>
		/// GridView WndProc Override
		/// </summary>
		[System.Security.Permissions.SecurityPermission(
		 System.Security.Permissions.SecurityAction.LinkDemand,
		 Flags = System.Security.Permissions.
		     SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message m)
		{
			// Subscribers see each message before base handling; design-time hosts get none.
			if (!IsDesignMode())
				OnWndProcMessage(m);

			base.WndProc(ref m);
		}

		/// <summary>
		/// Design mode counts as detected when either a designer host service is present or the
		/// license manager reports design-time usage.
		/// </summary>
		private bool IsDesignMode()
		{
			return (GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null ||
				LicenseManager.UsageMode == LicenseUsageMode.Designtime);
		}
	}
}
