/*
 * Drives StarRatings directly: a press inside a 100 by 20 row and two bare mouse-up messages. The
 * press must raise RatingChanged with the number of stars under the point and leave the control
 * tracking. The first release must raise CommitRatingsChange with that rating and the tag given on
 * the press, then stop tracking. A second release is not handled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace LanviRo.Desktop.Controls.Tests
{
    public class StarRatingsTests
    {
        [Fact]
        public void ClickOnAStarSetsTheRatingAndReleaseReportsIt()
        {
            using (var form = new Form())
            using (var control = new Panel { Size = new Size(100, 20) })
            {
                form.Controls.Add(control);
                form.Show();
                var ratings = new StarRatings(true);
                // -1 stays in place only if the matching event never fires, so a missed event
                // fails the equality checks.
                int changed = -1, committed = -1;
                object committedTag = null;
                ratings.RatingChanged += (sender, e) => changed = e.Rating;
                ratings.CommitRatingsChange += (sender, e) => { committed = e.Rating; committedTag = e.Tag; };

                // The five stars are centred in the 100-pixel row; a click right of the third
                // star's left edge gives three stars.
                Rectangle row = new Rectangle(0, 0, 100, 20);
                // Each star gets an equal share of the preferred width, with integer division
                // dropping any remainder.
                int starWidth = (StarRatings.PreferredWidth) / StarRatings.TotalStars;
                // The stars start half of the spare row width in from the left, and two star
                // widths more skip the first two stars. One pixel past that edge lands inside the
                // third star.
                int thirdStarLeft = (row.Width - StarRatings.PreferredWidth) / 2 + 2 * starWidth;
                ratings.TrackMouseDown(new Point(thirdStarLeft + 1, 10), row, control, "row 7");

                Assert.Equal(3, changed);
                Assert.True(ratings.Tracking);
                // MouseUp returns true only while tracking, which the press started, so this
                // release is handled and commits the rating.
                Assert.True(ratings.MouseUp(new Message()));
                Assert.Equal(3, committed);
                Assert.Equal("row 7", committedTag);
                Assert.False(ratings.Tracking);
                // Tracking ended with the first release, so the same message is no longer handled.
                Assert.False(ratings.MouseUp(new Message()));
            }
        }
    }
}
