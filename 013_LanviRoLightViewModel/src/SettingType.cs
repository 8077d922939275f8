namespace LanviRo.Light.ViewModel
{
    public enum SettingType
    {
        Device,
        Music,
        Videos,
        Photos
    }
}
