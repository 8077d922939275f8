using System;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The picture sizing the user switched the picture view to.
    /// </summary>
    public class PictureViewModeEventArgs : EventArgs
    {
        public PictureViewMode NewPictureViewMode { get; set; }
    }
}
