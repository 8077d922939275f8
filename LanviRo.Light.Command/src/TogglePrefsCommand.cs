/*
 * Implements a command that flips one boolean user preference, chosen by the key string passed to
 * the constructor. Both Execute and CurrentValue read the shared preferences object from
 * DtModel.Instance and branch on the same four keys. Execute saves through SaveAndNotifyIfDirty
 * after toggling.
 */
using System;
using System.Windows.Input;
using LanviRo.Model.Interfaces;
using LanviRo.Model.Implementation;

namespace LanviRo.Light.Command
{
    public class TogglePrefsCommand : ICommand
    {
		/// <summary>
		/// Keys are matched by string equality, so any other string yields a command that toggles
		/// nothing and reports null.
		/// </summary>
		public static readonly string AIRSYNC_ALERTS = "hideairsyncalerts";
		public static readonly string SYNC_ALERTS = "hidesyncalerts";
		public static readonly string LOAD_ITUNES = "loaditunes";
		public static readonly string LOAD_WMP = "loadwmp";

		public TogglePrefsCommand(string prefKey)
		{
			this.prefKey = prefKey;
		}

		public bool CanExecute ( object parameter )
		{
			// Enabled for every parameter and every key.
			return true;
		}

		public void Execute ( object parameter )
		{
			IUserPreferencesModel prefs = DtModel.Instance.UserPreferences;
			if ( prefKey == AIRSYNC_ALERTS )
			{
				prefs.HideAirSyncAlerts = ! prefs.HideAirSyncAlerts;
			}
			else if ( prefKey == SYNC_ALERTS )
			{
				prefs.HideSyncAlerts = ! prefs.HideSyncAlerts;
			}
			else if ( prefKey == LOAD_ITUNES )
			{
				prefs.RefreshITunesPlaylists = ! prefs.RefreshITunesPlaylists;
				// Derived from the new Refresh value, so after this branch DontScanITunes is its
				// inverse; e.g. Refresh going true to false leaves DontScan true.
				prefs.DontScanITunes = !prefs.RefreshITunesPlaylists;
			}
			else if ( prefKey == LOAD_WMP )
			{
				prefs.RefreshWmpPlaylists = ! prefs.RefreshWmpPlaylists;
				// Same pairing as the iTunes branch: DontScanWmp ends as the inverse of
				// RefreshWmpPlaylists.
				prefs.DontScanWmp = !prefs.RefreshWmpPlaylists;
			}
			// Reached for every key, including unrecognized ones where no flag changed.
			DtModel.Instance.UserPreferences.SaveAndNotifyIfDirty();
		}

		/// <summary>
		/// Nullable so an unrecognized key returns null; for the two load keys it reports the
		/// Refresh flag, not DontScan.
		/// </summary>
		public bool? CurrentValue
		{
			get
			{
				IUserPreferencesModel prefs = DtModel.Instance.UserPreferences;
				if ( prefKey == AIRSYNC_ALERTS )
				{
					return prefs.HideAirSyncAlerts;
				}
				else if ( prefKey == SYNC_ALERTS )
				{
					return prefs.HideSyncAlerts;
				}
				else if ( prefKey == LOAD_ITUNES )
				{
					return prefs.RefreshITunesPlaylists;
				}
				else if ( prefKey == LOAD_WMP )
				{
					return prefs.RefreshWmpPlaylists;
				}
				return null;
			}
		}

		private EventHandler canExecuteChanged;
		public event EventHandler CanExecuteChanged
		{
			add
			{
				EventHandler cur = this.canExecuteChanged;
				EventHandler orig;

				// Lock-free subscribe: delegates are immutable, so build the combined one and
				// retry if another thread swapped canExecuteChanged between the read and the exchange.
				do {
					orig = cur;
					cur = System.Threading.Interlocked.CompareExchange<EventHandler> ( ref this.canExecuteChanged, orig + value, orig );				
				} while ( (object)cur != (object)orig );
			}
			// Mirrors add, using delegate subtraction inside the same compare-and-retry loop.
			remove
			{
				EventHandler cur = this.canExecuteChanged;
				EventHandler orig;

				do {
					orig = cur;
					cur = System.Threading.Interlocked.CompareExchange<EventHandler> ( ref this.canExecuteChanged, orig - value, orig );				
				} while ( (object)cur != (object)orig );
			}
		}

		/// <summary>
		/// Set once in the constructor; selects the branch taken by Execute and CurrentValue.
		/// </summary>
		private string prefKey;
    }
}
