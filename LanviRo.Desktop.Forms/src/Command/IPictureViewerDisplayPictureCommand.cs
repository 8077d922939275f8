using System;
using System.Drawing;
using LanviRo.Infrastructure;

namespace LanviRo.Desktop.Command
{
    /// <summary>
    /// Loads one picture in the background for the picture view.
    /// </summary>
    public interface IPictureViewerDisplayPictureCommand : ICancelableCommand
    {
        Bitmap Image { get; }

        Exception Error { get; }
    }
}
