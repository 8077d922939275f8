/*
 * Drives SlideshowController over three generated one-colour pictures. It must report each picture
 * as it shows it through MediaPlayed, open a Slideshow form, and raise Exited with the current
 * picture once that form is closed. With no pictures, it must exit at once with no media.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Solbenex.Repository;
using Xunit;

namespace LanviRo.Desktop.Controls.Tests
{
    public class SlideshowTests
    {
        [Fact]
        public void SlideshowStepsThroughThePicturesAndStops()
        {
            using (var files = new TestFiles())
            {
                IList<IMedia> pictures = new List<IMedia>
                {
                    new FileMedia(files.Picture("red.png", Color.Red)),
                    new FileMedia(files.Picture("green.png", Color.Green)),
                    new FileMedia(files.Picture("blue.png", Color.Blue))
                };
                var played = new List<IMedia>();
                IMedia exitedOn = null;
                // The show is given the whole list plus the picture to start from, the second one.
                using (var controller = new SlideshowController(pictures, pictures[1]))
                {
                    // Both the handler and every read of played take the lock on the list, so the
                    // test stays correct whether or not MediaPlayed arrives on another thread.
                    controller.MediaPlayed += (sender, e) => { lock (played) played.Add(e.Media); };
                    controller.Exited += (sender, e) => exitedOn = e.Media;
                    controller.Start();

                    // The show starts on the given picture and moves on every three seconds.
                    Assert.True(TestFiles.PumpUntil(() => { lock (played) return played.Count >= 2; }, 8000));
                    // The first two pictures shown must be green, then blue, following the list
                    // order onward from the start picture.
                    lock (played)
                        Assert.Equal(new[] { pictures[1], pictures[2] }, played.Take(2));

                    // Single throws unless Start opened exactly one Slideshow form. Closing it
                    // must raise Exited with one of the pictures and leave no Slideshow form open.
                    Form window = Application.OpenForms.OfType<Slideshow>().Single();
                    window.Close();
                    Assert.True(TestFiles.PumpUntil(() => exitedOn != null, 2000));
                    Assert.Contains(exitedOn, pictures);
                    Assert.Empty(Application.OpenForms.OfType<Slideshow>());
                }
            }
        }

        [Fact]
        public void SlideshowOfNoPicturesExitsAtOnce()
        {
            bool exited = false;
            // Nothing is pumped and exited is checked only after the using block. Exited must
            // therefore be raised inside Start or Dispose, with null media.
            using (var controller = new SlideshowController(new List<IMedia>(), null))
            {
                controller.Exited += (sender, e) => exited = e.Media == null;
                controller.Start();
            }
            Assert.True(exited);
        }
    }
}
