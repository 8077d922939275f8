namespace LanviRo.Desktop.Command.Interfaces
{
    /// <summary>
    /// The action a top menu item runs.
    /// </summary>
    public delegate void Target();
}
