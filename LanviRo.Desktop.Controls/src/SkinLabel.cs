/*
 * A Label with the same drag, double-click and disposal behavior as SkinCaption. Press, move and
 * release track the mouse offset and move MyParentForm unless OwnerMaximized is set, and
 * destroying the handle other than for recreation disposes the form and the label. Its
 * double-click handling calls GetAncestor with flag 1, reuses SkinCaption.MakeLong for the lParam
 * and sets the message result to zero.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using System.Security.Permissions;


namespace LanviRo.Desktop.Controls
{
	public class SkinLabel : Label
	{
		public const int GAparent = 1;
		public const int WMnclbuttondblclk = 0x00a3;
		public const int HTcaption = 0x02;
	
		#region Private Variables
		
		private bool captionMoving = false;
		private int xCapture = 0;
		private int yCapture = 0;
        private Form myParentForm;
		private bool ownerMaximized = false;
		
		#endregion
		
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

		public SkinLabel()
		{
			InitializeComponent();

			this.Name = "Caption_Label";
		}
		
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// Caption
			// 
			this.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.BackColor = Color.Transparent;
			this.Font = new Font ("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.Margin = new Padding(0);
			this.Size = new Size(120, 24);
			
			this.MouseDown += Caption_MouseDown;
			this.MouseMove += Caption_MouseMove;
			this.MouseUp += Caption_MouseUp;
			this.ResumeLayout(false);
		}
		
		protected override void OnHandleDestroyed (EventArgs e)
		{
			this.MouseDown -= Caption_MouseDown;
			this.MouseMove -= Caption_MouseMove;
			this.MouseUp -= Caption_MouseUp;
			if (!RecreatingHandle && MyParentForm != null && !MyParentForm.IsDisposed && !MyParentForm.Disposing) MyParentForm.Dispose ();
			if (!RecreatingHandle && !IsDisposed && !Disposing) this.Dispose();
			base.OnHandleDestroyed (e);
		}
        
		[SecurityPermissionAttribute (SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc (ref Message m)
		{
			// 0x0203 is the same left double-click id as SkinCaption.WMlbuttondblclk; because
			// base.WndProc is not called for it, Label's own double-click processing does not run.
			if (m.Msg == 0x0203)
			{
				int recur = NativeMethods.SendMessage (NativeMethods.GetAncestor (m.HWnd, GAparent), WMnclbuttondblclk, (IntPtr)HTcaption, SkinCaption.MakeLong (MousePosition.X, MousePosition.Y));
				if (recur >= 0) {
					m.Result = IntPtr.Zero;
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
	
                // The result is the form's position plus the mouse offset from the press point,
                // e.g. 100 + (25 - 10) = 115; the label's Location cancels out.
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
