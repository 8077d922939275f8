namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// How the picture view sizes a picture: scaled to fit the pane, or at its own size.
    /// </summary>
    public enum PictureViewMode
    {
        FitToScreen,
        Actual
    }
}
