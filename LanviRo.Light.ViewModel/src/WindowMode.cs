/*
 * Window display modes. Replace shares the value of Manual (1), and Hidden shares the value of
 * Restore (2).
 */
namespace LanviRo.Light.ViewModel
{
    public enum WindowMode
    {
        Show = 0,
        Manual,
        Restore,

        // Names the device window manager reads: a manual connect hands the connect window over
        // to the device, and a restored device takes back its window without bringing it forward.
        Replace = Manual,
        Hidden = Restore
    }
}
