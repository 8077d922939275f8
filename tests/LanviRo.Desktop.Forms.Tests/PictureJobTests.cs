/*
 * Writes small solid-colour pictures and adds them to the model's library, then drives the picture
 * view by calling private handlers of the library view and the controller through reflection. The
 * shown picture is identified by sampling the centre pixel of the picture control's Image. The
 * first test covers listing, a double-click, the slideshow's MediaPlayed order and closing the
 * slideshow. The second sends Up and Down keys and compares the control's ZoomFactor.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using Ninject.Core;
using Solbenex.Repository;
using Xunit;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// Pictures job (J09): the sidebar's Pictures node, a picture opened from the library view in
    /// the picture view and zoomed there, and the slideshow started there.
    /// </summary>
    [Collection("Desktop")]
    public class PictureJobTests
    {
        private readonly DesktopFixture fixture;

        public PictureJobTests(DesktopFixture fixture)
        {
            this.fixture = fixture;
        }

        private static string WritePicture(string folder, string name, Color color, ImageFormat format)
        {
            string path = Path.Combine(folder, name);
            // A 16 by 12 bitmap filled with one colour, so any pixel identifies the picture.
            using (Bitmap bitmap = new Bitmap(16, 12))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(color);
                bitmap.Save(path, format);
            }
            return path;
        }

        private static Color ShownColor(Control imageControl)
        {
            // Image is read by reflection because the control is only known as Control. The cast
            // throws if the image is not a Bitmap.
            Bitmap bitmap = (Bitmap)imageControl.GetType().GetProperty("Image").GetValue(imageControl, null);
            // Color.Empty has every channel at zero, so it fails the channel checks and WaitFor
            // keeps polling until an image is set.
            return bitmap == null ? Color.Empty : bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
        }

        [Fact]
        public void J09_PicturesNode_ShowsThePictureAndTheSlideshowSteps()
        {
            JobSteps.WaitForLibrary(fixture);
            string folder = fixture.NewFolder("photos");
            // The pictures are sorted by title so the indexes below do not depend on the order
            // AddFiles returns them.
            List<IMedia> pictures = fixture.Model.MediaLibrary.AddFiles(new List<string>
            {
                WritePicture(folder, "a.png", Color.Red, ImageFormat.Png),
                WritePicture(folder, "b.jpg", Color.Blue, ImageFormat.Jpeg),
            }, null).OrderBy(m => m.Title).ToList();

            ViewSteps.SelectNode(fixture, "librarypicturesnodekey");
            PersistentLibraryController library = (PersistentLibraryController)fixture.Kernel.Get<IPersistentLibraryController>();
            IEnumerable<IMedia> listed = fixture.OnUi(() => ((IEnumerable<IMedia>)JobSteps.Field(library, "mediaList")).ToList());
            // Assert.Subset takes the superset first: every new picture's id must be among the
            // listed ids, and other pictures may be listed too.
            Assert.Subset(new HashSet<string>(listed.Select(m => m.Id)), new HashSet<string>(pictures.Select(m => m.Id)));

            // A double click on the second picture in the library view.
            object libraryView = JobSteps.Field(library, "persistentLibraryView");
            // Index 1 picks pictures[1], which the blue check below expects to be b.jpg.
            ViewMediaEventArgs click = new ViewMediaEventArgs(pictures, new List<IMedia>(), 1);
            fixture.OnUi(() => typeof(LibraryViewBase).GetMethod("thumbnailViewer_OnViewMedia", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(libraryView, new object[] { libraryView, click }));

            PictureView view = (PictureView)fixture.Kernel.Get<IPictureView>();
            Assert.Equal(pictures[1].Id, view.SelectedItem.Id);
            Control image = (Control)JobSteps.Field(view, "pictureControl");
            // Blue above 200 is a threshold rather than an exact value, since JPEG compression can
            // shift the colour.
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => ShownColor(image)).B > 200), "the picture is not shown");

            // The slideshow starts on the shown picture and steps on to the next one (the first).
            List<string> played = new List<string>();
            // The list is locked on every add and read, since the handler and the polling test
            // thread may touch it at once.
            fixture.Kernel.Get<PictureViewController>().MediaPlayed += (sender, e) => { lock (played) played.Add(e.Media.Id); };
            fixture.OnUi(() => ((Button)JobSteps.Field(view, "slideshowButton")).PerformClick());
            // Waits up to 10000 ms for at least two pictures to be played.
            Assert.True(DesktopFixture.WaitFor(() => { lock (played) return played.Count >= 2; }, 10000), "the slideshow did not step");
            // Starting at index 1 of the two clicked items, the next picture played is index 0.
            Assert.Equal(new[] { pictures[1].Id, pictures[0].Id }, played.Take(2));

            // Closing the slideshow goes back to the picture it ended on.
            fixture.OnUi(() => Application.OpenForms.OfType<Slideshow>().Single().Close());
            // After closing, the picture view's selected item must be the slideshow's last
            // picture, not the one that was clicked.
            Assert.Equal(pictures[0].Id, view.SelectedItem.Id);
        }

        [Fact]
        public void J09_UpAndDownKeys_ZoomTheShownPicture()
        {
            JobSteps.WaitForLibrary(fixture);
            string folder = fixture.NewFolder("zoom");
            List<IMedia> pictures = fixture.Model.MediaLibrary.AddFiles(new List<string>
            {
                WritePicture(folder, "z.png", Color.Lime, ImageFormat.Png),
            }, null).ToList();

            ViewSteps.SelectNode(fixture, "librarypicturesnodekey");
            PersistentLibraryController library = (PersistentLibraryController)fixture.Kernel.Get<IPersistentLibraryController>();
            object libraryView = JobSteps.Field(library, "persistentLibraryView");
            // Index 0 of a one-item list.
            ViewMediaEventArgs click = new ViewMediaEventArgs(pictures, new List<IMedia>(), 0);
            fixture.OnUi(() => typeof(LibraryViewBase).GetMethod("thumbnailViewer_OnViewMedia", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(libraryView, new object[] { libraryView, click }));

            PictureView view = (PictureView)fixture.Kernel.Get<IPictureView>();
            Control image = (Control)JobSteps.Field(view, "pictureControl");
            // Lime has green at 255, so G above 200 shows that the picture is displayed.
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => ShownColor(image)).G > 200), "the picture is not shown");

            // The arrow keys the picture control passes on: up zooms in, down zooms back out.
            PictureViewController controller = fixture.Kernel.Get<PictureViewController>();
            // ZoomFactor is read by reflection and unboxed as a double.
            PropertyInfo zoom = image.GetType().GetProperty("ZoomFactor");
            fixture.OnUi(() => JobSteps.Call(controller, "OnPictureView_KeyDown", view, new KeyEventArgs(Keys.Up)));
            double zoomedIn = fixture.OnUi(() => (double)zoom.GetValue(image, null));
            fixture.OnUi(() => JobSteps.Call(controller, "OnPictureView_KeyDown", view, new KeyEventArgs(Keys.Down)));
            double zoomedOut = fixture.OnUi(() => (double)zoom.GetValue(image, null));
            // Only the direction of the change is checked, not the size of each step.
            Assert.True(zoomedIn > zoomedOut, "the picture was not zoomed");
        }
    }
}
