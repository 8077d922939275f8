using System;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// Which players' playlists the user chose to import on the playlist setup page.
    /// </summary>
    public class PlaylistSetupImportEventArgs : EventArgs
    {
        public PlaylistSetupImportEventArgs(bool iTunesImport, bool wmpImport)
        {
            ITunesImport = iTunesImport;
            WMPImport = wmpImport;
        }

        public bool ITunesImport { get; private set; }

        public bool WMPImport { get; private set; }
    }
}
