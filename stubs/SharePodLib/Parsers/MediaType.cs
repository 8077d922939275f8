// Stand-in for SharePodLib: the media kind of an iPod track. The kind sits in the low byte (the
// caller masks with 0xFF); each kind has its own value.
namespace SharePodLib.Parsers.iTunesDB
{
    public enum MediaType
    {
        Audio = 0x01,
        Video = 0x02,
        Podcast = 0x04,
        VideoPodcast = 0x06,
        AudioBook = 0x08,
        MovieVideo = 0x10,
        MusicVideo = 0x20,
        TVShowVideo = 0x40,
        HDVideo = 0x80
    }
}
