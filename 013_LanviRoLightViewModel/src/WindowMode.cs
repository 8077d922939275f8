namespace LanviRo.Light.ViewModel
{
    public enum WindowMode
    {
        Show = 0,
        Manual,
        Restore
    }
}
