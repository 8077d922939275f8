namespace Solbenex.Repository
{
    /// <summary>
    /// Device player version compatibility results.
    /// </summary>
    public enum DeviceStatus
    {
        OK,

        // The device player is to old for MTP support.
        PlayerVersionTooLowForMTPSupport,

        // The device player is too old to be able to sync album artwork. The
        // player version will be at least this one if this error occurs and
        // not PlayerVersionTooLowForMTPSupport.
        PlayerVersionTooLowForArtworkSync,

        // The device player is too new and has no UMS support. All will work
        // except syncing via device specific folders will not work.
        PlayerVersionTooHigh
    }
}
