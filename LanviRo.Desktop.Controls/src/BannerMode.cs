/*
 * Selects between a large and a small banner presentation.
 */
namespace LanviRo.Desktop.Controls
{
    public enum BannerMode
    {
        Large,
        Small,
    }
}
