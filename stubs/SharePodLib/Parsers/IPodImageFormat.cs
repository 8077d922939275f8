// Stand-in for SharePodLib: one stored artwork image of a track. The iPod keeps artwork as raw
// pixel data in its artwork database, which this stand-in cannot decode, so no image is returned.
using System.Drawing;

namespace SharePodLib.Parsers.Artwork
{
    public class IPodImageFormat
    {
        /// <summary>Loads the image from the iPod's artwork file; null when it cannot be read.</summary>
        public Image LoadFromFile()
        {
            return null;
        }
    }
}
