/*
 * A transparent panel used as a title bar for MyParentForm. MouseDown records the press point,
 * MouseMove moves the form by how far the mouse has travelled from that point while the button is
 * held and OwnerMaximized is false, and MouseUp ends the drag. A left double-click bypasses the
 * base handler and is sent to an ancestor window as a non-client double-click on the caption area.
 * When its handle is destroyed other than for recreation, the panel disposes MyParentForm and then
 * itself.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using System.Security.Permissions;


namespace LanviRo.Desktop.Controls
{
	public class SkinCaption : ExtendedPanel
	{
		/// <summary>
		/// Values for the Win32 calls in WndProc: the GetAncestor flag, the two double-click
		/// message ids and the caption hit-test code.
		/// </summary>
		public const int GAparent = 3;
		public const int WMnclbuttondblclk = 0x00a3;
		public const int WMlbuttondblclk = 0x0203;
		public const int HTcaption = 0x02;
	
		#region Private Variables
		
		private bool captionMoving = false;
		private int xCapture = 0;
		private int yCapture = 0;
        private Form myParentForm;
		private bool ownerMaximized = false;

        #endregion

		[SuppressMessage ("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="long")]
		public static int MakeLong (int low, int high) {
			return low + high;
		}
		#region Properties
		public Form MyParentForm {
			get { 
				return myParentForm;
			}
			set { 
				myParentForm = value;
			}
		}
		
		public bool OwnerMaximized {
			get {
				return ownerMaximized;
			}
			set {
				ownerMaximized = value;
			}
		}
		#endregion

		public SkinCaption()
		{
			InitializeComponent();

			this.Name = "Caption_Header";
		}
		
		private void InitializeComponent ()
		{
			this.SuspendLayout ();
			// 
			// Caption
			// 
			this.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) 
									| AnchorStyles.Right);
			this.BackColor = Color.Transparent;
			this.Font = new Font ("Microsoft Sans Serif", 8.25F,
				FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
			this.Margin = new Padding (0);
			this.Size = new Size (120, 24);
			
			this.MouseDown += Caption_MouseDown;
			this.MouseMove += Caption_MouseMove;
			this.MouseUp += Caption_MouseUp;

			this.ResumeLayout (false);

		}
		
		protected override void OnHandleDestroyed (EventArgs e)
		{
			this.MouseDown -= Caption_MouseDown;
			this.MouseMove -= Caption_MouseMove;
			this.MouseUp -= Caption_MouseUp;
			// RecreatingHandle is true when the control only rebuilds its window, so neither
			// disposal happens then. The disposal-state checks stop a form or control that is
			// already being torn down from being disposed again.
			if (!RecreatingHandle && MyParentForm != null && !MyParentForm.IsDisposed && !MyParentForm.Disposing) MyParentForm.Dispose ();
			if (!RecreatingHandle && !IsDisposed && !Disposing) this.Dispose();
			base.OnHandleDestroyed (e);
		}
        
		[SecurityPermissionAttribute (SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc (ref Message m)
		{
			if (m.Msg == WMlbuttondblclk)
			{
				// The coordinates come from the cursor's screen position through
				// Control.MousePosition, not from the message's client point.
				int recur = NativeMethods.SendMessage (NativeMethods.GetAncestor (m.HWnd, GAparent), WMnclbuttondblclk, (IntPtr)HTcaption, MakeLong (MousePosition.X, MousePosition.Y));
				if (recur >= 0) {
					m.Result = m.HWnd;
				}
			}
			else {
				base.WndProc (ref m);
			}
		}
		
		private void Caption_MouseDown (object sender, MouseEventArgs e)
		{
			this.captionMoving = true;
			this.xCapture = e.X;
			this.yCapture = e.Y;
		}
		
		private void Caption_MouseMove (object sender, MouseEventArgs e)
		{
			if (captionMoving && !OwnerMaximized) {
				int actualPosX, actualPosY;
                actualPosX = this.Location.X;
                actualPosY = this.Location.Y;
	
                // The control's own Location cancels out, so the form moves by the mouse's offset
                // from the press point: a form at x 100, a press at x 10 and the mouse now at x 25
                // give a new x of 115. This relies on MyParentForm having been set.
                actualPosX = e.X - xCapture - (actualPosX - MyParentForm.Location.X) + actualPosX;
                actualPosY = e.Y - yCapture - (actualPosY - MyParentForm.Location.Y) + actualPosY;
	
                NativeMethods.MoveWindow (MyParentForm.Handle, actualPosX, actualPosY, MyParentForm.Width, MyParentForm.Height, true);
            }
		}
		
		private void Caption_MouseUp (object sender, MouseEventArgs e)
		{
			this.captionMoving = false;
			this.xCapture = 0;
			this.yCapture = 0;
		}
	}
}
