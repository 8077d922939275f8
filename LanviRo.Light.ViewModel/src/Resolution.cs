/*
 * Whether a resolution is unset, taken from the desktop, or from the device.
 */
namespace LanviRo.Light.ViewModel
{
    public enum Resolution
    {
        None,
        UseDesktop,
        UseDevice
    }
}
