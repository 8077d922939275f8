namespace Solbenex.Components.DeviceAdapters {

    // Value sets of the adapter (device profile) XML. The application's own enums of the same
    // names live in Solbenex.Components.Common; Conversion.Ser.cs maps between the two.

    /// <summary>
    /// Kind of device an adapter describes.
    /// </summary>
    [System.SerializableAttribute()]
    public enum DeviceType {
        Generic,
        Phone,
        MediaPlayer,
        Camera,
        Camcorder,
        GameConsole,
    }

    /// <summary>
    /// Transfer protocol an identifier asks for.
    /// </summary>
    [System.SerializableAttribute()]
    public enum Protocol {
        Msc,
        Mtp,
        Nokia,
        Ptp,
        Rapi,
    }

    /// <summary>
    /// Container formats a decoder plays or an encode profile writes.
    /// </summary>
    [System.SerializableAttribute()]
    public enum FileFormat {
        Asf,
        Avi,
        Divx,
        Flv,
        Mkv,
        Mp4,
        Mpg,
        Ogg,
        Psp,
        ThreeG2,
        ThreeGp,
        Wav,
    }

    [System.SerializableAttribute()]
    public enum AudioEncoding {
        Aac,
        Alac,
        Amrnb,
        Amrwb,
        DV,
        Mp3,
        Pcm,
        Vorbis,
        Wma1,
        Wma2,
    }

    [System.SerializableAttribute()]
    public enum VideoEncoding {
        DV,
        H263,
        H263spark,
        H264,
        Mp4,
        Mpg1,
        Mpg2,
        Theora,
        Vc1,
        Vp6,
        Wmv7,
        Wmv8,
        Wmv9,
        Xvid,
    }

    [System.SerializableAttribute()]
    public enum ImageEncoding {
        Bmp,
        Gif,
        Jpg,
        Png,
    }

    /// <summary>
    /// Letter case applied to the names of files written into a media folder.
    /// </summary>
    [System.SerializableAttribute()]
    public enum Capitalization {
        None,
        Lower,
        Upper,
    }

    /// <summary>
    /// Subfolders music is sorted into below the music folder.
    /// </summary>
    [System.SerializableAttribute()]
    public enum MusicSubfolder {
        None,
        Default,
        Artist,
        Album,
        ArtistAlbum,
    }

    /// <summary>
    /// Subfolders images are sorted into below the image folder.
    /// </summary>
    [System.SerializableAttribute()]
    public enum ImageSubfolder {
        None,
        Album,
    }

    /// <summary>
    /// Playlist file written into the playlist folder; None writes no playlists.
    /// </summary>
    [System.SerializableAttribute()]
    public enum PlaylistFileFormat {
        None,
        Asx,
        M3u8,
    }

    /// <summary>
    /// Letter case of the element names in playlist files.
    /// </summary>
    [System.SerializableAttribute()]
    public enum ElementCase {
        upCase,
        downCase,
    }
}
