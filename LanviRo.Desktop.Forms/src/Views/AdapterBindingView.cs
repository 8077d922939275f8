/*
 * Shows a modeless dialog for binding a device to a phone model. The controller fills the brand
 * list with NavListItems through SetLeftNav, then fills the model list with tree nodes through
 * UpdateDeviceList. Choosing a brand, by the user or through SelectAdapter, sets that
 * NavListItem's Selected flag, which is how the controller learns of the choice. SelectedAdapter
 * returns the Key of the chosen model node. OK is enabled only while a model is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The dialog where the user names the phone model of a device: the brands on the left, the
    /// chosen brand's models on the right. Picking a brand selects its NavListItem, which asks
    /// the controller for the models; OK raises Bind and Cancel raises Cancel.
    /// </summary>
    public class AdapterBindingView : DTDialogBase, IAdapterBindingView
    {
        private TableLayoutPanel pnlContent;
        private Label lblInstructions;
        private ListBox brandList;
        private ListBox modelList;
        private FlowLayoutPanel pnlButtons;
        private Button btnBind;
        private Button btnCancel;
        /// <summary>
        /// Set while the lists are filled from code, so the selection handlers stay quiet.
        /// </summary>
        private bool updating;

        public event EventHandler Bind = delegate { };
        public event EventHandler Cancel = delegate { };

        public AdapterBindingView()
        {
            // The title is a literal string here, unlike the button captions, which come from
            // resources.
            InitializeComponent();
            Title = "Choose your phone";
        }

        #region IAdapterBindingView Members

        /// <summary>
        /// The Guid of the model picked in the list, or null.
        /// </summary>
        public string SelectedAdapter
        {
            get
            {
                // Returns null when no model is selected; otherwise returns the Key of the model's
                // UltraTreeNode.
                var item = modelList.SelectedItem as ModelItem;
                return item != null ? item.Node.Key : null;
            }
        }

        public void SetLeftNav(NavListItem[] items)
        {
            // Clearing the list can change its selection and raise SelectedIndexChanged; the flag
            // makes the brand handler ignore that, so no NavListItem is selected by the refill.
            updating = true;
            try
            {
                brandList.Items.Clear();
                foreach (NavListItem item in items)
                {
                    brandList.Items.Add(new BrandItem(item));
                }
            }
            finally
            {
                // The flag is reset in finally, so a failed Add cannot leave the brand handler
                // muted for good.
                updating = false;
            }
        }

        public void UpdateDeviceList(IEnumerable<UltraTreeNode> nodes)
        {
            updating = true;
            try
            {
                modelList.Items.Clear();
                foreach (UltraTreeNode node in nodes)
                {
                    modelList.Items.Add(new ModelItem(node));
                }
            }
            finally
            {
                updating = false;
            }
            // Clearing removes the selected model, so OK is re-evaluated after the refill; with an
            // empty node list it ends up disabled.
            UpdateBindButton();
        }

        /// <summary>
        /// Selects the brand (which fills the models) and then the model with that Guid.
        /// </summary>
        public void SelectAdapter(string brand, string adapterGuid)
        {
            // Brands match on NavItem.Key cast to string, ignoring case in the current culture; if
            // no brand matches, the brand selection stays as it was.
            for (int i = 0; i < brandList.Items.Count; i++)
            {
                var brandItem = (BrandItem)brandList.Items[i];
                if (string.Equals((string)brandItem.NavItem.Key, brand, StringComparison.CurrentCultureIgnoreCase))
                {
                    brandList.SelectedIndex = i;
                    // Selected is also set directly, because setting SelectedIndex to the index it
                    // already has raises no change event.
                    brandItem.NavItem.Selected = true;
                    break;
                }
            }
            // Searches whatever the model list holds after the brand step, comparing keys
            // ordinally and ignoring case; if nothing matches, the model selection is left
            // unchanged.
            for (int i = 0; i < modelList.Items.Count; i++)
            {
                if (string.Equals(((ModelItem)modelList.Items[i]).Node.Key, adapterGuid, StringComparison.OrdinalIgnoreCase))
                {
                    modelList.SelectedIndex = i;
                    break;
                }
            }
        }

        public void ShowDialog()
        {
            // Despite its name, this calls ShowModeless, so it returns without waiting for the
            // user.
            ShowModeless();
        }

        public void HideDialog()
        {
            Hide();
        }

        #endregion

        private void UpdateBindButton()
        {
            // For example, after a brand change empties the model list, SelectedItem is null and
            // OK is disabled.
            btnBind.Enabled = modelList.SelectedItem != null;
        }

        private void brandList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores selection changes caused by SetLeftNav refilling the list.
            if (updating)
                return;
            var item = brandList.SelectedItem as BrandItem;
            if (item != null)
                item.NavItem.Selected = true;
        }

        private void modelList_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateBindButton();
        }

        private void btnBind_Click(object sender, EventArgs e)
        {
            Bind(this, EventArgs.Empty);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Cancel(this, EventArgs.Empty);
        }

        /// <summary>
        /// Wraps a NavListItem so the ListBox shows its Text while the handlers can still reach the
        /// item.
        /// </summary>
        private sealed class BrandItem
        {
            public BrandItem(NavListItem navItem)
            {
                NavItem = navItem;
            }

            public NavListItem NavItem { get; private set; }

            public override string ToString()
            {
                return NavItem.Text;
            }
        }

        /// <summary>
        /// Wraps an UltraTreeNode so the ListBox shows the node's Text and SelectedAdapter can read
        /// its Key.
        /// </summary>
        private sealed class ModelItem
        {
            public ModelItem(UltraTreeNode node)
            {
                Node = node;
            }

            public UltraTreeNode Node { get; private set; }

            public override string ToString()
            {
                return Node.Text;
            }
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            lblInstructions = new Label();
            brandList = new ListBox();
            modelList = new ListBox();
            pnlButtons = new FlowLayoutPanel();
            btnBind = new Button();
            btnCancel = new Button();
            pnlContent.SuspendLayout();
            pnlButtons.SuspendLayout();
            SuspendLayout();
            // 
            // pnlContent
            // 
            pnlContent.ColumnCount = 2;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(lblInstructions, 0, 0);
            pnlContent.Controls.Add(brandList, 0, 1);
            pnlContent.Controls.Add(modelList, 1, 1);
            pnlContent.Controls.Add(pnlButtons, 0, 2);
            pnlContent.SetColumnSpan(lblInstructions, 2);
            pnlContent.SetColumnSpan(pnlButtons, 2);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.Padding = new Padding(10);
            pnlContent.RowCount = 3;
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.TabIndex = 0;
            // 
            // lblInstructions
            // 
            lblInstructions.AutoSize = true;
            lblInstructions.Margin = new Padding(3, 3, 3, 10);
            lblInstructions.Name = "lblInstructions";
            lblInstructions.Text = "Pick the brand of your phone, then its model.";
            // 
            // brandList
            // 
            brandList.Dock = DockStyle.Fill;
            brandList.IntegralHeight = false;
            brandList.Name = "brandList";
            brandList.TabIndex = 0;
            brandList.SelectedIndexChanged += brandList_SelectedIndexChanged;
            // 
            // modelList
            // 
            modelList.Dock = DockStyle.Fill;
            modelList.IntegralHeight = false;
            modelList.Name = "modelList";
            modelList.TabIndex = 1;
            modelList.SelectedIndexChanged += modelList_SelectedIndexChanged;
            // 
            // pnlButtons
            // 
            pnlButtons.AutoSize = true;
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnBind);
            pnlButtons.Dock = DockStyle.Fill;
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            pnlButtons.Name = "pnlButtons";
            // 
            // btnBind
            // 
            btnBind.Enabled = false;
            btnBind.Name = "btnBind";
            btnBind.Size = new Size(75, 23);
            btnBind.TabIndex = 2;
            btnBind.Text = Resources.OKCaption;
            btnBind.UseVisualStyleBackColor = true;
            btnBind.Click += btnBind_Click;
            // 
            // btnCancel
            // 
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 3;
            btnCancel.Text = Resources.CancelCaption;
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // AdapterBindingView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pnlContent);
            Name = "AdapterBindingView";
            Size = new Size(480, 360);
            pnlButtons.ResumeLayout(false);
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
