/*
 * Bit flags for the four corners of a rectangle. Values combine with bitwise OR. The side
 * groupings and the Top/Bottom aliases reuse the same four bits.
 */
using System;

namespace LanviRo.Desktop.Controls
{
    [Flags]
    public enum Corners
    {
        None = 0,
        LeftTop = 1,
        RightTop = 2,
        RightBottom = 4,
        LeftBottom = 8,
        AllCorners = LeftTop | RightTop | RightBottom | LeftBottom,
        LeftSide = LeftTop | LeftBottom,
        RightSide = RightTop | RightBottom,
        TopLeft = LeftTop,
        TopRight = RightTop,
        BottomRight = RightBottom,
        BottomLeft = LeftBottom,
    }
}
