/*
 * Offers the choice for an unidentified phone and reports it through two events: KeepGeneric with
 * no data, and SelectPhone with the chosen brand. The brand list is filled lazily, the first time
 * the control becomes visible, from the phone entries in the local adapter set. The select button
 * is enabled only while a brand is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using Solbenex.Components.DeviceAdapters;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The panel of the device page shown for a phone that could not be identified: the user keeps
    /// it as a generic device (KeepGeneric) or names its brand (SelectPhone). The brands offered
    /// are those that have a brand-wide phone profile, read when the panel is first shown.
    /// </summary>
    public class GenericDeviceConfirmationView : UserControl, IGenericDeviceConfirmationView
    {
        private TableLayoutPanel pnlContent;
        private PictureBox picDevice;
        private Label lblMessage;
        private Button btnKeepGeneric;
        private Label lblBrand;
        private ComboBox cmbBrand;
        private Button btnSelectPhone;
        /// <summary>
        /// Set before LoadBrands runs, so the list is read once per instance. Later showings never
        /// refresh it, even if the adapter set has changed.
        /// </summary>
        private bool brandsLoaded;

        /// <summary>
        /// Both events start with an empty delegate, so raising them needs no null check.
        /// </summary>
        public event EventHandler KeepGeneric = delegate { };
        public event EventHandler<BrandEventArgs> SelectPhone = delegate { };

        public GenericDeviceConfirmationView()
        {
            InitializeComponent();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // OnVisibleChanged also fires when the control is hidden, so the Visible check keeps
            // loading to the first showing only.
            if (Visible && !brandsLoaded)
            {
                brandsLoaded = true;
                LoadBrands();
            }
        }

        private void LoadBrands()
        {
            var brands = new List<string>();
            foreach (Adapter adapter in LocalAdapterSet.Instance.Adapters)
            {
                // Keeps phone class entries that have no manufacturer and a non-empty brand. Two
                // such entries with brand "X" add one item. Contains is case-sensitive, so "x" and
                // "X" would both be listed.
                if (adapter.Type.Equals(Solbenex.Components.DeviceAdapters.DeviceType.Phone) && adapter.IsClass &&
                    string.IsNullOrEmpty(adapter.Manufacturer) && !string.IsNullOrEmpty(adapter.Brand) &&
                    !brands.Contains(adapter.Brand))
                {
                    brands.Add(adapter.Brand);
                }
            }
            // Sorting is case-insensitive under the current culture, so the display order follows
            // the user's locale.
            brands.Sort(StringComparer.CurrentCultureIgnoreCase);
            cmbBrand.Items.Clear();
            foreach (string brand in brands)
            {
                cmbBrand.Items.Add(brand);
            }
            // Clearing the items leaves nothing selected, so the button is disabled here until the
            // user picks a brand.
            UpdateSelectButton();
        }

        private void UpdateSelectButton()
        {
            btnSelectPhone.Enabled = cmbBrand.SelectedItem != null;
        }

        private void btnKeepGeneric_Click(object sender, EventArgs e)
        {
            KeepGeneric(this, EventArgs.Empty);
        }

        private void btnSelectPhone_Click(object sender, EventArgs e)
        {
            var brand = cmbBrand.SelectedItem as string;
            // The button is enabled only with a selection, but the click handler checks again and
            // raises nothing when no string is selected.
            if (brand != null)
                SelectPhone(this, new BrandEventArgs(brand));
        }

        private void cmbBrand_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateSelectButton();
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            picDevice = new PictureBox();
            lblMessage = new Label();
            btnKeepGeneric = new Button();
            lblBrand = new Label();
            cmbBrand = new ComboBox();
            btnSelectPhone = new Button();
            pnlContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picDevice).BeginInit();
            SuspendLayout();
            // 
            // pnlContent
            // 
            pnlContent.ColumnCount = 3;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(picDevice, 0, 0);
            pnlContent.Controls.Add(lblMessage, 1, 0);
            pnlContent.Controls.Add(btnKeepGeneric, 1, 1);
            pnlContent.Controls.Add(lblBrand, 1, 2);
            pnlContent.Controls.Add(cmbBrand, 1, 3);
            pnlContent.Controls.Add(btnSelectPhone, 2, 3);
            pnlContent.SetColumnSpan(lblMessage, 2);
            pnlContent.SetColumnSpan(btnKeepGeneric, 2);
            pnlContent.SetColumnSpan(lblBrand, 2);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.Padding = new Padding(10);
            pnlContent.RowCount = 5;
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlContent.TabIndex = 0;
            // 
            // picDevice
            // 
            picDevice.Image = Resources.device_generic_cellphone_48x48;
            picDevice.Name = "picDevice";
            picDevice.Size = new Size(48, 48);
            picDevice.SizeMode = PictureBoxSizeMode.Zoom;
            picDevice.TabStop = false;
            // 
            // lblMessage
            // 
            lblMessage.AutoSize = true;
            lblMessage.ForeColor = Color.FromArgb(64, 64, 64);
            lblMessage.MaximumSize = new Size(400, 0);
            lblMessage.Margin = new Padding(3, 3, 3, 10);
            lblMessage.Name = "lblMessage";
            lblMessage.Text = "This phone could not be identified. It can sync as a generic device, or you can tell us its brand.";
            // 
            // btnKeepGeneric
            // 
            btnKeepGeneric.AutoSize = true;
            btnKeepGeneric.Margin = new Padding(3, 3, 3, 15);
            btnKeepGeneric.Name = "btnKeepGeneric";
            btnKeepGeneric.TabIndex = 0;
            btnKeepGeneric.Text = "Keep as a generic device";
            btnKeepGeneric.UseVisualStyleBackColor = true;
            btnKeepGeneric.Click += btnKeepGeneric_Click;
            // 
            // lblBrand
            // 
            lblBrand.AutoSize = true;
            lblBrand.Name = "lblBrand";
            lblBrand.Text = "Brand of the phone:";
            // 
            // cmbBrand
            // 
            cmbBrand.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbBrand.Name = "cmbBrand";
            cmbBrand.Size = new Size(180, 21);
            cmbBrand.TabIndex = 1;
            cmbBrand.SelectedIndexChanged += cmbBrand_SelectedIndexChanged;
            // 
            // btnSelectPhone
            // 
            btnSelectPhone.AutoSize = true;
            btnSelectPhone.Enabled = false;
            btnSelectPhone.Name = "btnSelectPhone";
            btnSelectPhone.TabIndex = 2;
            btnSelectPhone.Text = Resources.SelectCaption;
            btnSelectPhone.UseVisualStyleBackColor = true;
            btnSelectPhone.Click += btnSelectPhone_Click;
            // 
            // GenericDeviceConfirmationView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pnlContent);
            Name = "GenericDeviceConfirmationView";
            Size = new Size(480, 220);
            ((System.ComponentModel.ISupportInitialize)picDevice).EndInit();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
