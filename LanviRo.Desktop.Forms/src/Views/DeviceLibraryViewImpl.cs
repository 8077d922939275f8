using System;

namespace LanviRo.Desktop.Views {
    
    
    /// <summary>
    ///Represents the DeviceLibraryViewImpl UserControl
    ///</summary>
    public sealed partial class DeviceLibraryViewImpl : System.Windows.Forms.UserControl {
        
        /// <summary>
        ///Raised when the control becomes hidden
        ///</summary>
        public event EventHandler Deactivated = delegate {};

        /// <summary>
        ///Initializes a new instance of the <see cref="DeviceLibraryViewImpl"/> class
        ///</summary>
        public DeviceLibraryViewImpl() {
            this.InitializeComponent();
            this.BackColor = System.Drawing.Color.White;
            this.Dock = System.Windows.Forms.DockStyle.Fill;
        }

        protected override void OnVisibleChanged(System.EventArgs e) {
            base.OnVisibleChanged(e);
            // Visible is false whenever any parent is hidden too, so this also fires when a
            // containing control is hidden.
            if (!this.Visible) {
                // Deactivated starts as an empty delegate, so it can be raised without a null
                // check.
                Deactivated(this, System.EventArgs.Empty);
            }
        }

        protected override void OnResize(System.EventArgs e) {
            base.OnResize(e);
            this.bottomPane.Refresh();
            // Re-applies bottom docking on every resize, after the pane is repainted.
            this.bottomPane.Dock = System.Windows.Forms.DockStyle.Bottom;
        }

        /// <summary>
        ///Clean up any resources being used.
        ///</summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
