/*
 * Dialog where the user types an IPv4-style address into four text boxes and asks to connect.
 * Keystrokes are filtered and focus moves between boxes automatically. Each change re-parses the
 * joined address and enables connect only on success. Help, connect and cancel are raised as
 * events for an outside handler. That handler can set IsReady, ErrorMessage and
 * ConnectButtonEnabled from any thread, because those setters run on the UI thread. A loading
 * overlay covers the form from ShowModal until IsReady turns true.
 */
using System;
using System.Windows.Forms;
using System.Net;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms;
using System.Drawing;

namespace LanviRo.Desktop.Views
{
	public class AirSyncDialog : DTDialogBase
	{
		public event EventHandler HelpClicked = delegate {};
		public event EventHandler ConnectClicked = delegate {};
		public event EventHandler CancelClicked = delegate {};

		/// <summary>
		/// Only the first true value sticks: once ready, later sets are ignored, so the dialog
		/// cannot go back to loading. The getter reads the field directly, so right after a set
		/// from another thread it may still return the old value.
		/// </summary>
		public bool IsReady {
			get {return isReady;}
			set {BeginInvokeOnUiThread (delegate {
				if (!isReady) {
					isReady = value;
					if (isReady) {
						pnlLoading.Visible = false;
						ProgressWheel.HideProgressWheel(progressWheel1);
					}
				}
			});}
		}
		
		bool isReady;

		public AirSyncDialog()
		{
			InitializeComponent();
		}

		public AirSyncDialog(string ipAddress)
		{
			InitializeComponent();
			
			Title = LanviRo.Desktop.Forms.Properties.Resources.AirSyncAddAirSyncDeviceDialogTitle;
			errorMessage.Text = String.Empty;
			connectButton.Enabled = false;

			// Runs before the TextChanged handlers are attached, so prefilling does not move
			// focus. The validation inside it sets the connect button's state.
			InitIpAddress(ipAddress);
					
			ip1.KeyPress += OnKeyPress;
			ip2.KeyPress += OnKeyPress;
			ip3.KeyPress += OnKeyPress;
			ip4.KeyPress += OnKeyPress;
			
			ip1.TextChanged += OnTextChanged;
			ip2.TextChanged += OnTextChanged;
			ip3.TextChanged += OnTextChanged;
			ip4.TextChanged += OnTextChanged;
			
			helpLink.LinkClicked += OnHelpLinkClicked;
			
			connectButton.Click += OnConnectClick;
		}
		
		#region Override Methods
		
		/// <summary>
		/// Shows the loading overlay only if IsReady has not been set before the dialog opens.
		/// </summary>
		public override DialogResult ShowModal ()
		{
			if (!isReady) {
				pnlLoading.Visible = true;
				lblLoading.Visible = true;
				ProgressWheel.ShowProgressWheel(progressWheel1);	
			}
			
			return base.ShowModal ();
		}
		
		public override void SetFocusPostLoad ()
		{
			Control ctrl = connectButton.Enabled ? connectButton : ip1;
			ActiveControl = ctrl;
			ctrl.Focus ();
		}
		
		#endregion
		
		void InitIpAddress(string ipAddress)
		{
			if (string.IsNullOrEmpty(ipAddress))
			{
				return;
			}
			
			string[] ipFragments = ipAddress.Split(new Char [] {'.', ':'}, 4);
			
			if (ipFragments.Length == 4)
			{
				ip1.Text = ipFragments[0];
				ip2.Text = ipFragments[1];
				ip3.Text = ipFragments[2];
				ip4.Text = ipFragments[3];
				IsValidateIP();
			}
		}

		void cancelButton_Click(object sender, EventArgs e)
		{
			CancelClicked(this, EventArgs.Empty);
		}
		
		void OnConnectClick (object sender, EventArgs e)
		{
			ConnectClicked(this, EventArgs.Empty);
		}

		void OnHelpLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			HelpClicked(this, EventArgs.Empty);
		}

		void OnTextChanged(object sender, EventArgs e)
		{
			errorMessage.Text = null;
			IsValidateIP();
			TextBox txtBox = (TextBox)sender;
			// A box holding three characters is full, so focus moves to the next tab stop without
			// wrapping.
			if ((txtBox.Text != null) && (txtBox.Text.Length == 3)) 
			{
                SelectNextControl(txtBox, forward: true, nested: true, tabStopOnly: true, wrap: false);
			}
		}
		
		/// <summary>
		/// Besides returning the result, it enables or disables connect to match. Any parse
		/// exception counts as invalid.
		/// </summary>
		bool IsValidateIP()
		{
			try {
				IPAddress.Parse (IpAddress);
			} catch (Exception){
				connectButton.Enabled = false;
				return false;
			}
			
			connectButton.Enabled = true; 
			return true;		
		}
		
		public bool ConnectButtonEnabled {
			get {
				return connectButton.Enabled;
			}
			set {
				BeginInvokeOnUiThread (delegate {
					connectButton.Enabled = value;
				});
			}
		}

		/// <summary>
		/// A dot jumps to the next box instead of being typed. Enter connects only when the address
		/// parses. Any other non-digit printable key is swallowed, while control keys such as
		/// Backspace pass through.
		/// </summary>
		void OnKeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '.')
			{
                SelectNextControl((Control)sender, forward: true, nested: true, tabStopOnly: true, wrap: false);
				e.Handled = true;
			}
			else if (e.KeyChar == '\r' && IsValidateIP())
			{
				ConnectClicked(this, EventArgs.Empty);
				e.Handled = true;
			}
		    else if (!char.IsNumber(e.KeyChar) && !char.IsControl(e.KeyChar))
			{
		        e.Handled = true;
			}
		}
		
		public string IpAddress {
			get {
				return string.Format("{0}.{1}.{2}.{3}", ip1.Text, ip2.Text, ip3.Text, ip4.Text);
			}
		}

		public string ErrorMessage 
		{
			set 
			{
				BeginInvokeOnUiThread (delegate {
					errorMessage.Text = value;
				});		
			}
		}

		/// <summary>
		/// Off the UI thread the delegate is queued and the caller returns at once; on the UI
		/// thread it runs inline.
		/// </summary>
		private void BeginInvokeOnUiThread(MethodInvoker invoker)
		{
			if (InvokeRequired)
			{
				BeginInvoke(invoker);
			} 
			else 
			{
				invoker();
			}
		}

		private void connectButton_KeyDown(object sender, KeyEventArgs e)
		{
			// Space already clicks the button; Enter is passed on here.
			if (e.KeyCode == Keys.Enter)
			{
				ConnectClicked(this, EventArgs.Empty);
			}
		}

		private void cancelButton_KeyDown(object sender, KeyEventArgs e)
		{
			// Space already clicks the button; Enter is passed on here.
			if (e.KeyCode == Keys.Enter)
			{
				CancelClicked(this, EventArgs.Empty);
			}
		}

		#region Designer

		private System.ComponentModel.IContainer components;
		private TextBox ip1;
		private Label label1;
		private Label errorMessage;
		private Label label2;
		private TextBox ip2;
		private TextBox ip3;
		private TextBox ip4;
		private Label label3;
		private Label label4;
		private Label label5;
		private LinkLabel helpLink;
		private Button cancelButton;
		private Button connectButton;
		private ProgressWheel progressWheel1;
		private Label lblLoading;
		private ExtendedPanel pnlLoading;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// pnlLoading is added to Controls first, which puts it at the front of the z-order so it
		/// covers the inputs while visible.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AirSyncDialog));
			ip1 = new TextBox();
			label1 = new Label();
			errorMessage = new Label();
			label2 = new Label();
			ip2 = new TextBox();
			ip3 = new TextBox();
			ip4 = new TextBox();
			label3 = new Label();
			label4 = new Label();
			label5 = new Label();
			helpLink = new LinkLabel();
			cancelButton = new Button();
			connectButton = new Button();
			progressWheel1 = new ProgressWheel();
			lblLoading = new Label();
			pnlLoading = new ExtendedPanel();
			pnlLoading.SuspendLayout();
			SuspendLayout();
			// ip1
			resources.ApplyResources(ip1, "ip1");
			ip1.Name = "ip1";
			// label1
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// errorMessage
			resources.ApplyResources(errorMessage, "errorMessage");
			errorMessage.ForeColor = Color.Red;
			errorMessage.Name = "errorMessage";
			// label2
			resources.ApplyResources(label2, "label2");
			label2.ForeColor = Color.FromArgb(96, 96, 96);
			label2.Name = "label2";
			// ip2
			resources.ApplyResources(ip2, "ip2");
			ip2.Name = "ip2";
			// ip3
			resources.ApplyResources(ip3, "ip3");
			ip3.Name = "ip3";
			// ip4
			resources.ApplyResources(ip4, "ip4");
			ip4.Name = "ip4";
			// label3
			resources.ApplyResources(label3, "label3");
			label3.BackColor = Color.Transparent;
			label3.Name = "label3";
			// label4
			resources.ApplyResources(label4, "label4");
			label4.BackColor = Color.Transparent;
			label4.Name = "label4";
			// label5
			resources.ApplyResources(label5, "label5");
			label5.BackColor = Color.Transparent;
			label5.Name = "label5";
			// helpLink
			resources.ApplyResources(helpLink, "helpLink");
			helpLink.LinkColor = Color.SteelBlue;
			helpLink.Name = "helpLink";
			helpLink.TabStop = true;
			// cancelButton
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Click += cancelButton_Click;
			cancelButton.KeyDown += cancelButton_KeyDown;
			// connectButton
			resources.ApplyResources(connectButton, "connectButton");
			connectButton.Name = "connectButton";
			connectButton.UseVisualStyleBackColor = true;
			connectButton.KeyDown += connectButton_KeyDown;
			// progressWheel1
			resources.ApplyResources(progressWheel1, "progressWheel1");
			progressWheel1.CustomColor = Color.FromArgb(205, 227, 239);
			progressWheel1.Name = "progressWheel1";
			// lblLoading
			resources.ApplyResources(lblLoading, "lblLoading");
			lblLoading.BackColor = Color.Transparent;
			lblLoading.ForeColor = Color.FromArgb(96, 96, 96);
			lblLoading.Name = "lblLoading";
			// pnlLoading
			pnlLoading.Controls.Add(progressWheel1);
			pnlLoading.Controls.Add(lblLoading);
			resources.ApplyResources(pnlLoading, "pnlLoading");
			pnlLoading.Name = "pnlLoading";
			// AirSyncDialog
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			AutoValidate = AutoValidate.EnableAllowFocusChange;
			BackColor = Color.FromArgb(248, 248, 248);
			Controls.Add(pnlLoading);
			Controls.Add(ip4);
			Controls.Add(connectButton);
			Controls.Add(label5);
			Controls.Add(label3);
			Controls.Add(ip3);
			Controls.Add(cancelButton);
			Controls.Add(helpLink);
			Controls.Add(ip2);
			Controls.Add(label4);
			Controls.Add(label2);
			Controls.Add(errorMessage);
			Controls.Add(ip1);
			Controls.Add(label1);
			DoubleBuffered = true;
			Name = "AirSyncDialog";
			pnlLoading.ResumeLayout(false);
			pnlLoading.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
