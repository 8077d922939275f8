// Stand-in for Infragistics.Win.UltraWinEditors.UltraOptionSet (NetAdvantage WinForms): a set of
// mutually exclusive options, one per ValueListItem. It is a panel holding one WinForms RadioButton
// per item, stacked top down; CheckedIndex is the checked one and ValueChanged follows it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraOptionSet : Panel, ISupportInitialize
    {
        private readonly ValueListItemsCollection items;
        private readonly List<RadioButton> buttons = new List<RadioButton>();
        private Appearance appearance;
        private int checkedIndex = -1;
        private UIElementBorderStyle borderStyle;
        private int itemSpacingVertical;
        private bool updating;

        public UltraOptionSet()
        {
            items = new ValueListItemsCollection(RebuildButtons);
            UseAppStyling = true;
        }

        /// <summary>
        /// Raised when another option becomes checked, by the user or by code.
        /// </summary>
        public event EventHandler ValueChanged;

        public ValueListItemsCollection Items
        {
            get { return items; }
        }

        /// <summary>
        /// Index of the checked item, or -1 when none is; an index with no item means none.
        /// </summary>
        public int CheckedIndex
        {
            get { return checkedIndex; }
            set
            {
                if (value < 0 || value >= items.Count)
                {
                    value = -1;
                }
                if (value == checkedIndex)
                {
                    return;
                }
                checkedIndex = value;
                ShowChecked();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Colours and font of the options.
        /// </summary>
        public Appearance Appearance
        {
            get
            {
                if (appearance == null)
                {
                    Appearance = new Appearance();
                }
                return appearance;
            }
            set
            {
                appearance = AppearanceLink.Swap(appearance, value, (s, e) => ApplyAppearance());
                ApplyAppearance();
            }
        }

        /// <summary>
        /// The back colour of the area behind the options.
        /// </summary>
        public Color BackColorInternal
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        public new UIElementBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = value == UIElementBorderStyle.Solid
                    ? System.Windows.Forms.BorderStyle.FixedSingle
                    : System.Windows.Forms.BorderStyle.None;
            }
        }

        /// <summary>
        /// Pixels between two options.
        /// </summary>
        public int ItemSpacingVertical
        {
            get { return itemSpacingVertical; }
            set
            {
                itemSpacingVertical = value;
                LayoutButtons();
            }
        }

        public bool UseAppStyling { get; set; }

        public DefaultableBoolean UseOsThemes { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            LayoutButtons();
        }

        private void RebuildButtons()
        {
            foreach (RadioButton button in buttons)
            {
                Controls.Remove(button);
                button.Dispose();
            }
            buttons.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                ValueListItem item = items[i];
                int index = i;
                var button = new RadioButton
                {
                    AutoSize = true,
                    BackColor = Color.Transparent,
                    Text = item.DisplayText,
                    TabStop = i == 0
                };
                item.Changed += (s, e) => button.Text = item.DisplayText;
                button.CheckedChanged += (s, e) =>
                {
                    if (!updating && button.Checked)
                    {
                        CheckedIndex = index;
                    }
                };
                buttons.Add(button);
                Controls.Add(button);
            }
            if (checkedIndex >= items.Count)
            {
                checkedIndex = -1;
            }
            ApplyAppearance();
            ShowChecked();
            LayoutButtons();
        }

        private void ShowChecked()
        {
            updating = true;
            try
            {
                for (int i = 0; i < buttons.Count; i++)
                {
                    buttons[i].Checked = i == checkedIndex;
                }
            }
            finally
            {
                updating = false;
            }
        }

        private void LayoutButtons()
        {
            int y = Padding.Top;
            foreach (RadioButton button in buttons)
            {
                button.Location = new Point(Padding.Left, y);
                y += button.PreferredSize.Height + itemSpacingVertical;
            }
        }

        private void ApplyAppearance()
        {
            if (appearance == null)
            {
                return;
            }
            foreach (RadioButton button in buttons)
            {
                AppearanceLink.ApplyTo(button, appearance, true);
            }
        }
    }
}
