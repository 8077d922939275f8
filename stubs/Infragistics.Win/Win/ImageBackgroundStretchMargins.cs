// Stand-in for Infragistics.Win.ImageBackgroundStretchMargins (NetAdvantage WinForms): the margins
// of a background image that are kept unstretched.
namespace Infragistics.Win
{
    public struct ImageBackgroundStretchMargins
    {
        public ImageBackgroundStretchMargins(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        internal int Left { get; }

        internal int Top { get; }

        internal int Right { get; }

        internal int Bottom { get; }
    }
}
