/*
 * Holds a width and height pair and parses it from text such as "640x480".
 */
using System;

namespace Solbenex.Components.Common
{
    public struct ImageSize
    {
        public int Width;
        public int Height;

        public ImageSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public static ImageSize FromDimention(string dimension)
        {
            if (string.IsNullOrEmpty(dimension))
            {
                throw new ArgumentNullException("dimension");
            }

            // "640X480" splits into "640" and "480". "640x480x2" gives three parts and is
            // rejected. "x480" gives an empty first part, which int.Parse rejects with a
            // FormatException.
            string[] value = dimension.Split(new[] { 'x', 'X' });
            if (value.Length != 2)
            {
                throw new ArgumentException("invalid argument", "dimension");
            }

            return new ImageSize(int.Parse(value[0]), int.Parse(value[1]));
        }
    }
}
