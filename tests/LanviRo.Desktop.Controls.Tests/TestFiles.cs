using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using LanviRo.Tests;
using Xunit;

namespace LanviRo.Desktop.Controls.Tests
{
    /// <summary>
    /// A temporary folder of media files for the library items of a test.
    /// </summary>
    internal sealed class TestFiles : IDisposable
    {
        public TestFiles()
        {
            Folder = Path.Combine(Path.GetTempPath(), "controls-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
        }

        public string Folder { get; private set; }

        /// <summary>
        /// A silent 8 kHz mono 16-bit PCM wave file of the given length.
        /// </summary>
        public string Wave(string name, double seconds)
        {
            return Wav.Write(Path.Combine(Folder, name), 8000, seconds);
        }

        public string Picture(string name, Color color)
        {
            string path = Path.Combine(Folder, name);
            using (var bitmap = new Bitmap(32, 24))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(color);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Runs the message loop until the condition holds or the time is up.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition, int milliseconds)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }
    }
}
