/*
 * How far a panel is expanded, from closed through drawer to full.
 */
namespace LanviRo.Light.ViewModel
{
    public enum ExpansionState
    {
        Closed = 0,
        Drawer = 1,
        Full = 2
    }
}
