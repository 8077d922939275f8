using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// The library's search field: a prompted text box with a search-options button. The search
    /// text is reported as it is typed, or only on Enter when SearchOnEnter is set; Escape clears
    /// it.
    /// </summary>
    public class SearchBox : UserControl
    {
        private readonly PromptedTextBox textBox;
        private readonly Button menuButton;

        public event EventHandler SearchTextChanged = delegate { };
        public event EventHandler SearchMenuClicked = delegate { };

        public SearchBox()
        {
            menuButton = new Button
            {
                Dock = DockStyle.Left,
                Width = 22,
                FlatStyle = FlatStyle.Flat,
                Text = "\u25BE",
                TabStop = false,
                Name = "menuButton"
            };
            menuButton.FlatAppearance.BorderSize = 0;
            menuButton.Click += (sender, e) => SearchMenuClicked(this, EventArgs.Empty);

            textBox = new PromptedTextBox
            {
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.None,
                Name = "textBox"
            };
            textBox.TextChanged += OnTextChanged;
            textBox.KeyDown += OnTextKeyDown;

            Controls.Add(textBox);
            Controls.Add(menuButton);
            Height = textBox.PreferredHeight;
        }

        public string SearchText
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        [Category("Appearance")]
        public string PromptText
        {
            get { return textBox.PromptText; }
            set { textBox.PromptText = value; }
        }

        [Category("Appearance")]
        public Font PromptFont
        {
            get { return textBox.PromptFont; }
            set { textBox.PromptFont = value; }
        }

        [Category("Appearance")]
        public Color PromptForeColor
        {
            get { return textBox.PromptForeColor; }
            set { textBox.PromptForeColor = value; }
        }

        [Category("Behavior")]
        public bool FocusSelect
        {
            get { return textBox.FocusSelect; }
            set { textBox.FocusSelect = value; }
        }

        /// <summary>
        /// When set, the search is reported only when Enter is pressed.
        /// </summary>
        [Category("Behavior")]
        public bool SearchOnEnter { get; set; }

        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
                if (textBox != null)
                    textBox.BackColor = value;
            }
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            if (!SearchOnEnter)
                SearchTextChanged(this, EventArgs.Empty);
        }

        private void OnTextKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                SearchTextChanged(this, EventArgs.Empty);
            }
            else if (e.KeyCode == Keys.Escape && textBox.TextLength > 0)
            {
                e.SuppressKeyPress = true;
                textBox.Text = string.Empty;
                if (SearchOnEnter)
                    SearchTextChanged(this, EventArgs.Empty);
            }
        }
    }
}
