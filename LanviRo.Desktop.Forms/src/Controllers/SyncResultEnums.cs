namespace LanviRo.Desktop.Controllers
{
    /// <summary>
    /// Which way a synced item went: from the computer to the device, or imported from the device.
    /// </summary>
    public enum SyncDirection
    {
        FromDesktop,
        FromDevice
    }

    /// <summary>
    /// What the sync did with an item.
    /// </summary>
    public enum SyncCategory
    {
        Copy,
        Delete
    }

    /// <summary>
    /// Why an item failed to sync; None (also named NoError) marks a success.
    /// </summary>
    public enum SyncErrorType
    {
        None,
        NoError = None,
        OutOfSpace,
        FileExists,
        TranscodeError,
        ProtectedMedia,
        UnsupportedMedia,
        OtherError
    }
}
