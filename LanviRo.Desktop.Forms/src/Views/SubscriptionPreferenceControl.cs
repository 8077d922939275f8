/*
 * Shows and edits one podcast's subscription preference in a row. Bind loads the name, the enabled
 * flag and the strategy into the controls while the binding flag is raised. Afterwards the change
 * handlers write each user edit straight into DataSource.SubscriptionPreference and set
 * HasChanged. The constructor fills the list with one item per UpdateStrategy value so that Bind
 * can select the matching one. Before the first Bind, DataSource is null and the handlers only
 * toggle the list's enabled state.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// One subscription's row in the podcast preferences: whether new episodes are fetched and
    /// which episodes are kept. The user's choices go straight into the subscription's
    /// preference, and HasChanged tells the panel that the row needs saving.
    /// </summary>
    public class SubscriptionPreferenceControl : UserControl
    {
        private TableLayoutPanel pnlContent;
        private Label lblName;
        private CheckBox chkEnabled;
        private ComboBox cmbStrategy;
        /// <summary>
        /// Set while the row is filled from its subscription, so the change handlers stay quiet.
        /// </summary>
        private bool binding;

        public SubscriptionPreferenceControl()
        {
            InitializeComponent();
            // Enum.GetValues gives one item per named value, in value order; Bind selects by
            // comparing each item's Strategy.
            foreach (UpdateStrategy strategy in Enum.GetValues(typeof(UpdateStrategy)))
            {
                cmbStrategy.Items.Add(new StrategyItem(strategy));
            }
        }

        /// <summary>
        /// The subscription the row shows.
        /// </summary>
        public IPodcast DataSource { get; private set; }

        /// <summary>
        /// Cleared by every Bind and set by either change handler; nothing else clears it.
        /// </summary>
        public bool HasChanged { get; private set; }

        public void Bind(IPodcast podcast)
        {
            DataSource = podcast;
            HasChanged = false;
            // Setting Checked and SelectedItem below fires the change handlers; without this flag
            // they would write the loaded values back and mark the row changed.
            binding = true;
            try
            {
                lblName.Text = podcast.Name;
                ISubscriptionPreference preference = podcast.SubscriptionPreference;
                chkEnabled.Checked = preference.Enabled;
                // When no item matches the preference's strategy, the selection stays as it was.
                foreach (StrategyItem item in cmbStrategy.Items)
                {
                    if (item.Strategy == preference.UpdateStrategy)
                    {
                        cmbStrategy.SelectedItem = item;
                        break;
                    }
                }
                // Set here as well, because CheckedChanged does not fire when Checked already had
                // that value.
                cmbStrategy.Enabled = preference.Enabled;
            }
            finally
            {
                // Cleared in finally, so a throw while filling the row still leaves the handlers
                // working.
                binding = false;
            }
        }

        private void chkEnabled_CheckedChanged(object sender, EventArgs e)
        {
            // Runs even while binding, so the strategy list is usable only while downloads are on.
            cmbStrategy.Enabled = chkEnabled.Checked;
            if (binding || DataSource == null)
                return;
            DataSource.SubscriptionPreference.Enabled = chkEnabled.Checked;
            HasChanged = true;
        }

        private void cmbStrategy_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cast gives null when nothing is selected, and that case is ignored.
            var item = cmbStrategy.SelectedItem as StrategyItem;
            if (binding || DataSource == null || item == null)
                return;
            DataSource.SubscriptionPreference.UpdateStrategy = item.Strategy;
            HasChanged = true;
        }

        /// <summary>
        /// A keeping rule in the list, shown by the description its enum value names.
        /// </summary>
        private sealed class StrategyItem
        {
            public StrategyItem(UpdateStrategy strategy)
            {
                Strategy = strategy;
            }

            public UpdateStrategy Strategy { get; private set; }

            public override string ToString()
            {
                // Reads EnumDescriptionAttribute from the enum member's field and falls back to
                // the member's name when it has none.
                FieldInfo field = typeof(UpdateStrategy).GetField(Strategy.ToString());
                var attributes = field != null ? (EnumDescriptionAttribute[])field.GetCustomAttributes(typeof(EnumDescriptionAttribute), false) : null;
                return attributes != null && attributes.Length > 0 ? attributes[0].Description : Strategy.ToString();
            }
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            lblName = new Label();
            chkEnabled = new CheckBox();
            cmbStrategy = new ComboBox();
            pnlContent.SuspendLayout();
            SuspendLayout();
            // 
            // pnlContent
            // 
            pnlContent.ColumnCount = 3;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200F));
            pnlContent.Controls.Add(lblName, 0, 0);
            pnlContent.Controls.Add(chkEnabled, 1, 0);
            pnlContent.Controls.Add(cmbStrategy, 2, 0);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.RowCount = 1;
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlContent.TabIndex = 0;
            // 
            // lblName
            // 
            lblName.AutoEllipsis = true;
            lblName.Dock = DockStyle.Fill;
            lblName.Name = "lblName";
            lblName.TextAlign = ContentAlignment.MiddleLeft;
            lblName.UseMnemonic = false;
            // 
            // chkEnabled
            // 
            chkEnabled.Anchor = AnchorStyles.Left;
            chkEnabled.AutoSize = true;
            chkEnabled.Name = "chkEnabled";
            chkEnabled.TabIndex = 0;
            chkEnabled.Text = "Download new episodes";
            chkEnabled.UseVisualStyleBackColor = true;
            chkEnabled.CheckedChanged += chkEnabled_CheckedChanged;
            // 
            // cmbStrategy
            // 
            cmbStrategy.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            cmbStrategy.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbStrategy.Name = "cmbStrategy";
            cmbStrategy.TabIndex = 1;
            cmbStrategy.SelectedIndexChanged += cmbStrategy_SelectedIndexChanged;
            // 
            // SubscriptionPreferenceControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "SubscriptionPreferenceControl";
            Size = new Size(500, 30);
            Controls.Add(pnlContent);
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
