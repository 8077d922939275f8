// Stand-in for SharePodLib: the iPod model families the repository layer tells apart.
namespace SharePodLib
{
    public enum IPodFamily
    {
        Color,
        Mini1st,
        Video,
        Nano,
        nanoHD,
        classic,
        nano2G,
        nanoVideo,
        nano3G,
        iPhone,
        iPhone3G,
        iPhone3GS
    }
}
