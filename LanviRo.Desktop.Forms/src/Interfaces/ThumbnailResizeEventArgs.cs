using System;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The thumbnail size the user picked on a library view's size slider.
    /// </summary>
    public class ThumbnailResizeEventArgs : EventArgs
    {
        public int ResizeValue { get; set; }
    }
}
