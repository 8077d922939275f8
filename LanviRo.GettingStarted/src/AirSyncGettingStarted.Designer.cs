namespace LanviRo.GettingStarted
{
	partial class AirSyncGettingStarted
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private LanviRo.Desktop.Controls.ProgressWheel progressWheel;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AirSyncGettingStarted));
            this.progressWheel = new LanviRo.Desktop.Controls.ProgressWheel();
            this.SuspendLayout();
            // 
            // progressWheel
            // 
            this.progressWheel.BackColor = System.Drawing.Color.Transparent;
            this.progressWheel.CustomColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.progressWheel, "progressWheel");
            this.progressWheel.Name = "progressWheel";
            // 
            // AirSyncGettingStarted
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.progressWheel);
            this.DoubleBuffered = true;
            resources.ApplyResources(this, "$this");
            this.ForeColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.Name = "AirSyncGettingStarted";
            this.ResumeLayout(false);

		}

		#endregion
	}
}
