/*
 * Shows a user badge: a picture and the first word of a user's name on a header pane with a dark
 * bottom outline. The name label draws its own text in dark gray, because its designer fore color
 * is transparent. Both setters re-post themselves with BeginInvoke when called off the UI thread,
 * so the constructor can fill the controls directly once InitializeComponent has built them.
 */
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Interfaces;

namespace LanviRo.Desktop.Views
{
    public partial class UserBadgeView : UserControl, IUserBadgeView
    {
        private delegate void SetUserNameDelegate(string userName);
        private delegate void SetUserThumbnailDelegate(Image image);

        public UserBadgeView(string user, Image thumbnail)
        {
            InitializeComponent();
            SetUserThumbnail(thumbnail);
            SetUserName(user);
        }

        public void SetUserName(string userName) {
            if (InvokeRequired) {
                // BeginInvoke returns at once, so UserName read right after a cross-thread call
                // may still show the old text.
                this.BeginInvoke(new SetUserNameDelegate (SetUserName), userName);
                return;
            }

            // After trimming, only the text before the first space is kept; "  Ana Lopez " becomes
            // "Ana".
            string s = userName.Trim ();
            var spaceIndex = s.IndexOf(' ');
            if (spaceIndex > 0)
                s = s.Substring(0, spaceIndex);

            userNameLabel.Text = s;
        }

        public string UserName {
            get { return userNameLabel.Text; }
        }

        public void SetUserThumbnail(Image image) {
            if (InvokeRequired) {
                this.BeginInvoke (new SetUserThumbnailDelegate (SetUserThumbnail), image);
                return;
            }

            userImage.Image = image;
        }

        public Image UserThumbnail {
            get { return userImage.Image as Image; }
        }

        public DockStyle Fill
        {
            get { return Dock; }
            set { Dock = value; }
        }

        private void headerPane_Paint(object sender, PaintEventArgs e)
        {
            LanviRo.Desktop.Controls.CommonItemsPaint.PaintHeaderPane(e.Graphics, headerPane, false);  

            using (var outline_pen = new Pen(Color.FromArgb(100, 100, 100), 1))
            {
                // Height - 1 is the pane's last pixel row.
                e.Graphics.DrawLine(outline_pen, 0, headerPane.Height - 1, headerPane.Width, headerPane.Height - 1);
            }
        }

        private void userNameLabel_Paint(object sender, PaintEventArgs e)
        {
            Color textColor = Color.FromArgb(0x40, 0x40, 0x40);
            // EndEllipsis with SingleLine cuts long names with an ellipsis inside the label's
            // client rectangle.
            TextRenderer.DrawText(e.Graphics, userNameLabel.Text, userNameLabel.Font, userNameLabel.ClientRectangle, textColor, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
        }
    }
}
