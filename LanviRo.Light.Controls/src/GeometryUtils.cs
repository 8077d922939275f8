using System;
using System.Windows;

namespace LanviRo.Light.Controls
{
    public static class GeometryUtils
    {
        /// <summary>
        /// The point at the angle and distance from the origin. Angles are in degrees, clockwise from twelve
        /// o'clock, in screen coordinates (y grows downwards): 90 degrees and radius 10 give (10, 0).
        /// </summary>
        public static Point ComputeCartesianCoordinate(double angle, double radius)
        {
            double radians = (angle - 90) * Math.PI / 180.0;
            return new Point(radius * Math.Cos(radians), radius * Math.Sin(radians));
        }
    }
}
