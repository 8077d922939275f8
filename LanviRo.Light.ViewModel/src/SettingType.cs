/*
 * Identifies the setting page shown: the device and media pages first, then auxiliary pages.
 */
namespace LanviRo.Light.ViewModel
{
    public enum SettingType
    {
        Device,
        Music,
        Videos,
        Photos,

        // Pages that SettingTypeToHeightConverter sizes.
        SelectSource,
        NonUniqueMedia,
        LicenseInformation,
        EULA
    }
}
