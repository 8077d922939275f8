/*
 * A two-valued state that names either the left or the right option.
 */
namespace LanviRo.Desktop.Controls
{
    public enum BiState
    {
        Left,
        Right,
    }
}
