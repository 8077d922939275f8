using System;
using System.Drawing;

namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// An entry of a navigation list: a key, the text and image shown, and whether it is the
    /// selected entry. Selecting an entry that was not selected raises ItemSelection; clearing the
    /// selection raises nothing.
    /// </summary>
    public class NavListItem
    {
        private bool selected;

        public NavListItem(object key, string text, Image image)
        {
            Key = key;
            Text = text;
            Image = image;
        }

        public event EventHandler ItemSelection = delegate { };

        public object Key { get; private set; }

        public string Text { get; private set; }

        public Image Image { get; private set; }

        public bool Selected
        {
            get { return selected; }
            set
            {
                if (selected == value)
                    return;
                selected = value;
                if (selected)
                    ItemSelection(this, EventArgs.Empty);
            }
        }
    }
}
