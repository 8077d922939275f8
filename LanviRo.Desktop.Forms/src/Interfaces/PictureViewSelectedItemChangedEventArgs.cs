using System;
using Solbenex.Repository;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The media item that became the selected one in the picture view's strip.
    /// </summary>
    public class PictureViewSelectedItemChangedEventArgs : EventArgs
    {
        public IMedia Media { get; set; }
    }
}
