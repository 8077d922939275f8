using System;
using System.Drawing;
using System.Windows.Forms;

using Solbenex.Repository;

using LanviRo.Infrastructure.Themes;
using LanviRo.Desktop.Controls.Properties;

namespace LanviRo.Desktop.Controls {
    public class PurchaseControl : UserControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private static readonly Pie ProgressPie = new Pie(Color.DarkGreen);

        #region Properties

        public event EventHandler<EventArgs> Purchase = delegate {};

        public IPurchase PurchaseState { get; private set; }
        public int ButtonWidth { get; private set; }
        
        private Rectangle pieRect;
        private bool isAvailable;

        public PurchaseControl() {
            InitializeComponent();
            this.DoubleBuffered = true;
            this.SetStyle( ControlStyles.UserPaint | 
                    ControlStyles.AllPaintingInWmPaint |
                    ControlStyles.OptimizedDoubleBuffer, true );
            this.UpdateStyles();

            pieRect = ClientRectangle;
            ButtonWidth = btnBuyAlbum.Width;
        }

        public ContentAlignment AvailableTextAlign {
            get { return lblAvailableDate.TextAlign; }
            set { 
                lblAvailableDate.TextAlign = value;
                Invalidate();
            }
        }

        public bool IsAvailable {
            get { return isAvailable; }
            set {
                isAvailable = value;
                ResetDisplay();
                Invalidate();
            }
        }
        
        public string AvailableText {
            get { return lblAvailableDate.Text; }
            set {
                lblAvailableDate.Text = value;
                Invalidate();
            }
        }

        public string BuyButtonText {
            get { return btnBuyAlbum.Text; }
            set { 
                btnBuyAlbum.Text = value;
                Invalidate();
            }
        }

        #endregion

        #region Events

        private void btnBuyAlbum_Click(object sender, EventArgs e) {
            Purchase(this, EventArgs.Empty);
        }

        #endregion

        #region Display

        private delegate void UpdateDisplayDelegate(IPurchase purchase);
        public void UpdateDisplay(IPurchase purchase) {
            if (InvokeRequired) {
                BeginInvoke(new UpdateDisplayDelegate(UpdateDisplay), purchase);
                return;
            }
            PurchaseState = purchase;
            switch (purchase.PurchaseState) {
                case PurchaseTransactionState.Purchasing:
                case PurchaseTransactionState.PendingDownload:
                    DisplayPurchaseState();
                    ProgressWheel.ShowProgressWheel(progressWheel);
                    Invalidate();
                    break;
                case PurchaseTransactionState.Downloading:
                    DisplayPurchaseState();
                    ProgressWheel.HideProgressWheel(progressWheel);
                    Invalidate();
                    break;
                default:
                    ResetDisplay();
                    break;
             }
        }

        public void InitDisplay() {
            PurchaseState = null;
            ResetDisplay();
        }

        private void DisplayPurchaseState() {
            if (PurchaseState == null) {
                ResetDisplay();
                return;
            }
            btnBuyAlbum.Visible = false;
            lblProgressWheel.Text = PurchaseState.ToString();
            lblProgressWheel.Visible = true;
        }

        protected override void OnPaint(PaintEventArgs e) {
            if (PurchaseState != null && 
                PurchaseState.PurchaseState == PurchaseTransactionState.Downloading) {

                ProgressPie.Draw(e.Graphics, PurchaseState.Progress, pieRect);
            }
            base.OnPaint(e);
        }

        protected override void OnResize(EventArgs e) {
            Rectangle rect = ClientRectangle;
            int min = 0;

            if (rect.Width > rect.Height) {
                min = rect.Height / 3 * 2;
                rect.Y += (rect.Height - min) / 2;
            } else if (rect.Width <= rect.Height) {
                min = rect.Width / 3 * 2;
                rect.Y += (rect.Height - min) / 2;                       
            }

           rect.Height = min;
           rect.Width = min;
           rect.X = rect.X + 3;
           this.pieRect = rect;                       

            base.OnResize(e);
        }

        private void ResetDisplay() {
            ProgressWheel.HideProgressWheel(progressWheel);
            lblProgressWheel.Visible = false;
            btnBuyAlbum.Visible = isAvailable;

            lblAvailableDate.Visible = !isAvailable;
            Invalidate();
        }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.lblProgressWheel = new System.Windows.Forms.Label();
            this.lblAvailableDate = new System.Windows.Forms.Label();
            this.btnBuyAlbum = new ExtendedButton();
            this.progressWheel = new ProgressWheel();
            this.SuspendLayout();
            // 
            // lblProgressWheel
            // 
            this.lblProgressWheel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.lblProgressWheel.BackColor = System.Drawing.Color.Transparent;
            this.lblProgressWheel.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.lblProgressWheel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblProgressWheel.Location = new System.Drawing.Point( 19, 3 );
            this.lblProgressWheel.Margin = new System.Windows.Forms.Padding( 0 );
            this.lblProgressWheel.Name = "lblProgressWheel";
            this.lblProgressWheel.Size = new System.Drawing.Size( 128, 13 );
            this.lblProgressWheel.TabIndex = 2;
            this.lblProgressWheel.Text = "Purchasing...";
            this.lblProgressWheel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblProgressWheel.Visible = false;
            // 
            // lblAvailableDate
            // 
            this.lblAvailableDate.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.lblAvailableDate.BackColor = System.Drawing.Color.Transparent;
            this.lblAvailableDate.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this.lblAvailableDate.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAvailableDate.Location = new System.Drawing.Point( 0, 3 );
            this.lblAvailableDate.Margin = new System.Windows.Forms.Padding( 0 );
            this.lblAvailableDate.Name = "lblAvailableDate";
            this.lblAvailableDate.Size = new System.Drawing.Size( 147, 13 );
            this.lblAvailableDate.TabIndex = 3;
            this.lblAvailableDate.Text = "Available December 28, 2009";
            this.lblAvailableDate.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblAvailableDate.Visible = false;
            // 
            // btnBuyAlbum
            // 
            this.btnBuyAlbum.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnBuyAlbum.BackColorEnd = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 200 ) ) ) ), ( (int)( ( (byte)( 200 ) ) ) ), ( (int)( ( (byte)( 200 ) ) ) ) );
            this.btnBuyAlbum.BackColorStart = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 246 ) ) ) ), ( (int)( ( (byte)( 246 ) ) ) ), ( (int)( ( (byte)( 246 ) ) ) ) );
            this.btnBuyAlbum.BorderColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 66 ) ) ) ), ( (int)( ( (byte)( 66 ) ) ) ), ( (int)( ( (byte)( 66 ) ) ) ) );
            this.btnBuyAlbum.ButtonType = ButtonType.Normal;
            this.btnBuyAlbum.CornerRadius = 3F;
            this.btnBuyAlbum.DisabledImage = null;
            this.btnBuyAlbum.EmbossedText = true;
            this.btnBuyAlbum.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 1 ) ) ) ), ( (int)( ( (byte)( 246 ) ) ) ), ( (int)( ( (byte)( 246 ) ) ) ), ( (int)( ( (byte)( 246 ) ) ) ) );
            this.btnBuyAlbum.FlatAppearance.BorderSize = 0;
            this.btnBuyAlbum.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnBuyAlbum.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnBuyAlbum.Font = new System.Drawing.Font( "Microsoft Sans Serif", 7.75F );
            this.btnBuyAlbum.ForeColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 66 ) ) ) ), ( (int)( ( (byte)( 66 ) ) ) ), ( (int)( ( (byte)( 66 ) ) ) ) );
            this.btnBuyAlbum.Image = null;
            this.btnBuyAlbum.Location = new System.Drawing.Point( 0, 0 );
            this.btnBuyAlbum.Margin = new System.Windows.Forms.Padding( 0 );
            this.btnBuyAlbum.Name = "btnBuyAlbum";
            this.btnBuyAlbum.Size = new System.Drawing.Size( 84, 19 );
            this.btnBuyAlbum.SquareLeft = false;
            this.btnBuyAlbum.SquareRight = false;
            this.btnBuyAlbum.TabIndex = 0;
            this.btnBuyAlbum.Text = "Download free";
            this.btnBuyAlbum.ToggleState = State.None;
            this.btnBuyAlbum.UseVisualStyleBackColor = true;
            this.btnBuyAlbum.Click += new System.EventHandler( this.btnBuyAlbum_Click );
            // 
            // progressWheel
            // 
            this.progressWheel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.progressWheel.CustomColor = System.Drawing.Color.Gainsboro;
            this.progressWheel.Location = new System.Drawing.Point( 0, 0 );
            this.progressWheel.Margin = new System.Windows.Forms.Padding( 0 );
            this.progressWheel.Name = "progressWheel";
            this.progressWheel.Size = new System.Drawing.Size( 19, 19 );
            this.progressWheel.TabIndex = 1;
            // 
            // PurchaseControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add( this.btnBuyAlbum );
            this.Controls.Add( this.lblProgressWheel );
            this.Controls.Add( this.lblAvailableDate );
            this.Controls.Add( this.progressWheel );
            this.ForeColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 66 ) ) ) ), ( (int)( ( (byte)( 66 ) ) ) ), ( (int)( ( (byte)( 66 ) ) ) ) );
            this.Name = "PurchaseControl";
            this.Size = new System.Drawing.Size( 147, 19 );
            this.ResumeLayout( false );
        }
        #endregion
        #endregion

        private ExtendedButton btnBuyAlbum;
        private ProgressWheel progressWheel;
        private System.Windows.Forms.Label lblProgressWheel;
        private System.Windows.Forms.Label lblAvailableDate;
    }
}
