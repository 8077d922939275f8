namespace LanviRo.Light.Controls
{
    /// <summary>
    /// The screen edge the taskbar is docked to.
    /// </summary>
    public enum TaskBarAlignment
    {
        Left = 0,
        Top = 1,
        Right = 2,
        Bottom = 3
    }
}
