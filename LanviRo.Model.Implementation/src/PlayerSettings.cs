/*
 * Exposes the media player's drawer state, volume and mute flag as properties that read from the
 * user preferences model and write back to it, calling SaveAndNotifyIfDirty after each write. Only
 * a drawer change raises PlayerDrawerChanged; OpenDrawerOnPlayback lives in the instance alone.
 */
using Solbenex.Components.Common;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// The player's settings: the drawer, volume and mute are kept in the user preferences;
    /// whether playback opens the drawer by itself holds for the session.
    /// </summary>
    public class PlayerSettings
    {
        private readonly IUserPreferencesModel userPreferences;

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check even when nobody
        /// subscribes.
        /// </summary>
        public event MethodDelegate<bool> PlayerDrawerChanged = isOpen => { };

        public PlayerSettings(IUserPreferencesModel userPreferences)
        {
            this.userPreferences = userPreferences;
            // Every new instance starts with this on, and nothing here stores it, so a change
            // lasts only as long as the instance.
            OpenDrawerOnPlayback = true;
        }

        public bool OpenDrawerOnPlayback { get; set; }

        public bool DrawerIsOpen
        {
            get { return userPreferences.MediaPlayerDrawerOpen; }
            set
            {
                // Setting the value the drawer already has returns here, so there is no save and
                // no event, and listeners hear only real changes.
                if (userPreferences.MediaPlayerDrawerOpen == value)
                    return;
                userPreferences.MediaPlayerDrawerOpen = value;
                userPreferences.SaveAndNotifyIfDirty();
                // Raised after the preference is written, so a handler that reads DrawerIsOpen
                // gets the new value.
                PlayerDrawerChanged(value);
            }
        }

        /// <summary>
        /// From 0 to 100.
        /// </summary>
        public int Volume
        {
            get { return userPreferences.MusicPlayerVolume; }
            set
            {
                // Unlike DrawerIsOpen, this setter has no equality check and no event: every set
                // writes and calls SaveAndNotifyIfDirty.
                userPreferences.MusicPlayerVolume = value;
                userPreferences.SaveAndNotifyIfDirty();
            }
        }

        public bool IsMuted
        {
            get { return userPreferences.MusicPlayerVolumeMute; }
            set
            {
                userPreferences.MusicPlayerVolumeMute = value;
                userPreferences.SaveAndNotifyIfDirty();
            }
        }
    }
}
