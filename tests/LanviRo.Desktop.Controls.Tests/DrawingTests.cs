/*
 * Draws code onto white bitmaps and checks single sampled pixels: the capsule progress bar, the
 * pie, the play/stop button and the playback badge of a media list cell. Each case draws the same
 * thing two or three times with one input changed, then compares the same pixel across the
 * bitmaps. The tests therefore check which areas get painted, and they assert an exact colour only
 * where one is given outright.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace LanviRo.Desktop.Controls.Tests
{
    public class DrawingTests
    {
        /// <summary>
        /// The caller owns and must dispose the returned bitmap. Clearing to white first gives
        /// every test a known background, because a new Bitmap starts fully transparent.
        /// </summary>
        private static Bitmap Draw(int width, int height, System.Action<Graphics> draw)
        {
            var bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                draw(graphics);
            }
            return bitmap;
        }

        [Fact]
        public void ProgressBarAndPieFillAsFarAsTheProgress()
        {
            var clip = new Rectangle(0, 0, 200, 20);
            // Both colours are blue, so any painted pixel of the fill reads as pure blue. The fill
            // must cover x=30 and stop before x=150 of the 200-pixel width; a quarter of that
            // width would end near x=50.
            using (Bitmap quarter = Draw(200, 20, g => ProgressBarDrawing.PaintCapsuleWithFill(g, clip, 1, 25, Color.Blue, Color.Blue)))
            {
                Assert.Equal(Color.Blue.ToArgb(), quarter.GetPixel(30, 10).ToArgb());
                Assert.NotEqual(Color.Blue.ToArgb(), quarter.GetPixel(150, 10).ToArgb());
            }

            // Both bitmaps come from the same Pie with only the progress argument changed. The
            // sampled points lie on the middle row (y=20) of the 40x40 box, 10 px right and left
            // of centre.
            using (var pie = new Pie(Color.DarkGreen))
            using (Bitmap empty = Draw(40, 40, g => pie.Draw(g, 0, new Rectangle(0, 0, 40, 40))))
            using (Bitmap half = Draw(40, 40, g => pie.Draw(g, 50, new Rectangle(0, 0, 40, 40))))
            {
                // The pie fills clockwise from twelve o'clock: half way leaves the left half empty.
                Assert.NotEqual(empty.GetPixel(30, 20).ToArgb(), half.GetPixel(30, 20).ToArgb());
                Assert.Equal(empty.GetPixel(10, 20).ToArgb(), half.GetPixel(10, 20).ToArgb());
            }
        }

        [Fact]
        public void PlayButtonShowsStopWhileItsTrackPlays()
        {
            var button = new Rectangle(0, 0, 40, 40);
            // The three renderings each differ by one argument: stopped versus playing with the
            // flag true, and the flag false while playing. The last argument is null in all three.
            using (Bitmap stopped = Draw(40, 40, g => AudioPlaybackUtil.DrawPlayPauseButton(g, true, StreamingPlaybackStatus.Stopped, ButtonState.Normal, button, null)))
            using (Bitmap playing = Draw(40, 40, g => AudioPlaybackUtil.DrawPlayPauseButton(g, true, StreamingPlaybackStatus.Playing, ButtonState.Normal, button, null)))
            using (Bitmap other = Draw(40, 40, g => AudioPlaybackUtil.DrawPlayPauseButton(g, false, StreamingPlaybackStatus.Playing, ButtonState.Normal, button, null)))
            {
                // The play triangle covers this point near its left edge; the stop square starts
                // below it. A button of another track always shows play.
                Assert.NotEqual(stopped.GetPixel(15, 13).ToArgb(), playing.GetPixel(15, 13).ToArgb());
                Assert.Equal(stopped.GetPixel(15, 13).ToArgb(), other.GetPixel(15, 13).ToArgb());
            }
        }

        /// <summary>
        /// Subclassing gives access to the protected OnDrawSubItem, so a cell can be drawn straight
        /// into a bitmap without a window paint.
        /// </summary>
        private sealed class DrawnMediaList : MediaListView
        {
            /// <summary>
            /// Columns[0] must exist before this is called, or the index throws. SubItems[0] always
            /// exists because it holds the item's own text.
            /// </summary>
            public Bitmap DrawFirstCell(MediaListViewItem item)
            {
                var bounds = new Rectangle(0, 0, 120, 18);
                return Draw(120, 18, g => OnDrawSubItem(new DrawListViewSubItemEventArgs(g, bounds, item, item.SubItems[0], 0, 0, Columns[0], 0)));
            }
        }

        [Fact]
        public void PlayingItemShowsItsPlaybackBadge()
        {
            using (var list = new DrawnMediaList())
            {
                list.Columns.Add("Name", 120);
                // With empty text, no glyphs can cover the sampled badge pixel at (3,9).
                var item = new MediaListViewItem { Text = string.Empty };
                list.Items.Add(item);

                using (Bitmap stopped = list.DrawFirstCell(item))
                {
                    // The same item is redrawn after each badge change. The nested using blocks
                    // keep all three bitmaps alive so their pixels can be compared at the end.
                    item.PlaybackBadge = PlaybackBadge.Playing;
                    using (Bitmap playing = list.DrawFirstCell(item))
                    {
                        item.PlaybackBadge = PlaybackBadge.Paused;
                        using (Bitmap paused = list.DrawFirstCell(item))
                        {
                            // The play triangle covers the left edge of the badge; the pause
                            // bars start further right. A stopped item has no badge.
                            Assert.Equal(stopped.GetPixel(3, 9).ToArgb(), list.BackColor.ToArgb());
                            Assert.NotEqual(stopped.GetPixel(3, 9).ToArgb(), playing.GetPixel(3, 9).ToArgb());
                            Assert.NotEqual(playing.GetPixel(3, 9).ToArgb(), paused.GetPixel(3, 9).ToArgb());
                        }
                    }
                }
            }
        }
    }
}
