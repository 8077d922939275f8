namespace LanviRo.Desktop.Controls
{
  partial class LightBoxDialog
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.pnlBackdrop = new LanviRo.Desktop.Controls.RoundedBorderGradientPanel();
      this.pnlTop = new LanviRo.Desktop.Controls.ExtendedTableLayoutPanel();
      this.pnlBackdrop.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnlBackdrop
      // 
      this.pnlBackdrop.BackColor = System.Drawing.Color.Transparent;
      this.pnlBackdrop.Controls.Add(this.pnlTop);
      this.pnlBackdrop.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlBackdrop.GradientStartColor = System.Drawing.Color.WhiteSmoke;
      this.pnlBackdrop.GradientStopColor = System.Drawing.Color.Gainsboro;
      this.pnlBackdrop.Location = new System.Drawing.Point(0, 0);
      this.pnlBackdrop.Name = "pnlBackdrop";
      this.pnlBackdrop.RPBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
      this.pnlBackdrop.RPBorderRadius = 3F;
      this.pnlBackdrop.RPFillColor = System.Drawing.Color.Transparent;
      this.pnlBackdrop.RPHighlightLeft = System.Drawing.Color.Transparent;
      this.pnlBackdrop.RPHighlightRight = System.Drawing.Color.Transparent;
      this.pnlBackdrop.ShowShadow = false;
      this.pnlBackdrop.Size = new System.Drawing.Size(526, 131);
      this.pnlBackdrop.TabIndex = 2;
      // 
      // pnlTop
      // 
      this.pnlTop.BackColor = System.Drawing.Color.Transparent;
      this.pnlTop.ColumnCount = 1;
      this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlTop.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(66)))), ((int)(((byte)(66)))));
      this.pnlTop.Location = new System.Drawing.Point(0, 0);
      this.pnlTop.Name = "pnlTop";
      this.pnlTop.RowCount = 1;
      this.pnlTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.pnlTop.Size = new System.Drawing.Size(526, 32);
      this.pnlTop.TabIndex = 2;
      // 
      // LightBoxDialog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.pnlBackdrop);
      this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(66)))), ((int)(((byte)(66)))));
      this.Name = "LightBoxDialog";
      this.Size = new System.Drawing.Size(526, 131);
      this.pnlBackdrop.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    public RoundedBorderGradientPanel pnlBackdrop;
    private ExtendedTableLayoutPanel pnlTop;
  }
}
