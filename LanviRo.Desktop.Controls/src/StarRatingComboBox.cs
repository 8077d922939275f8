using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// A drop-down button for a rating: it shows the rating as stars and offers "no rating" and
    /// one to five stars. The rating runs from 0 to 100, 20 a star.
    /// </summary>
    public class StarRatingComboBox : Button
    {
        private const int RatingPerStar = 20;

        private readonly ContextMenuStrip menu = new ContextMenuStrip();
        private short rating;

        public StarRatingComboBox()
        {
            menu.Items.Add(CreateItem("No rating", 0));
            for (int stars = 1; stars <= StarRatings.TotalStars; stars++)
                menu.Items.Add(CreateItem(StarText(stars), stars));
            TextAlign = ContentAlignment.MiddleLeft;
            UpdateText();
        }

        public short Rating
        {
            get { return rating; }
            set
            {
                rating = value;
                UpdateText();
            }
        }

        private ToolStripMenuItem CreateItem(string text, int stars)
        {
            var item = new ToolStripMenuItem(text) { Tag = stars };
            item.Click += (sender, e) => Rating = (short)(stars * RatingPerStar);
            return item;
        }

        private static string StarText(int stars)
        {
            return new string('\u2605', stars) + new string('\u2606', StarRatings.TotalStars - stars);
        }

        private void UpdateText()
        {
            int stars = (rating + RatingPerStar / 2) / RatingPerStar;
            Text = StarText(Math.Max(0, Math.Min(StarRatings.TotalStars, stars))) + "  \u25BE";
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            menu.Show(this, new Point(0, Height));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                menu.Dispose();
            base.Dispose(disposing);
        }
    }
}
