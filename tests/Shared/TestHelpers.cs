using System;
using System.IO;
using System.Threading;

namespace LanviRo.Tests
{
    /// <summary>
    /// What the test projects share: short MP3 files and waits. The fixtures derive from it, so
    /// their tests call these through the fixture's name.
    /// </summary>
    public class TestHelpers
    {
        /// <summary>
        /// Ten silent MPEG-1 layer III frames (128 kbit/s, 44.1 kHz): a short MP3 without tags.
        /// </summary>
        public static byte[] Mp3()
        {
            byte[] bytes = new byte[4170];
            for (int i = 0; i < bytes.Length; i += 417)
            {
                bytes[i] = 0xFF;
                bytes[i + 1] = 0xFB;
                bytes[i + 2] = 0x90;
            }
            return bytes;
        }

        /// <summary>
        /// Writes a short MP3 (Mp3) tagged with title, artist and album into the folder, which is
        /// made if missing.
        /// </summary>
        public static string WriteMp3(string folder, string name, string title, string artist, string album)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            File.WriteAllBytes(path, Mp3());
            using (TagLib.File file = TagLib.File.Create(path))
            {
                file.Tag.Title = title;
                file.Tag.Performers = new[] { artist };
                file.Tag.Album = album;
                file.Save();
            }
            return path;
        }

        /// <summary>
        /// Waits up to the timeout for the condition, looking every 100 ms.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMilliseconds = 30000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
