using System;
using System.IO;

namespace LanviRo.Tests
{
    /// <summary>
    /// Mono 16-bit PCM wave files the player and transcoder tests play and convert.
    /// </summary>
    public static class Wav
    {
        /// <summary>
        /// Writes the given length at the given rate; each sample comes from its index (silence without one).
        /// </summary>
        public static string Write(string path, int rate, double seconds, Func<int, short> sample = null)
        {
            int count = (int)(rate * seconds);
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF".ToCharArray());
                writer.Write(36 + count * 2);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(rate);
                writer.Write(rate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write("data".ToCharArray());
                writer.Write(count * 2);
                for (int i = 0; i < count; i++)
                    writer.Write(sample == null ? (short)0 : sample(i));
            }
            return path;
        }
    }
}
