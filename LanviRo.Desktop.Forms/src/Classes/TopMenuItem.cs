namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// The entries of the main window's menu bar, headers included, grouped by menu.
    /// </summary>
    public enum TopMenuItem
    {
        FileHeader,
        ImportLanviRo,
        ShowActivities,
        AirSync,
        ExitLanviRo,

        NewPlaylist,
        AddFileToLibrary,
        AddFolderToLibrary,
        RefreshITunesPlaylists,
        RefreshWMPPlaylists,
        ScanForMissingMedia,
        RestoreDeletedMedia,
        SubscribePodcast,

        EditHeader,
        SelectAll,
        Delete,
        Preferences,

        DonateHeader,
        Blood,
        BuyUsDrink,

        HelpHeader,
        Faq,
        TechnicalSupportFeedback,
        CheckForUpdates,
        AboutUs,
        FollowUs,

        Diagnostics,
        SendLogFile
    }
}
