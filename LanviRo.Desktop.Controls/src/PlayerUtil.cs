/*
 * Creates the player for a media item and converts a 0–100 volume into attenuation in hundredths
 * of a decibel. CreateMediaPlayer uses the item's location, or a podcast's source URI when the
 * file can't be located. It builds an MFPlayer when the UseMFOnly setting is "true" (any case);
 * otherwise it tries DShowPlayer, and on Windows 7 or later it logs that failure and falls back to
 * MFPlayer.
 */
using System;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using System.Configuration;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controls
{
	public static class PlayerUtil
	{
		private static int lastLinearVolume = 0;
		private static int lastDShowVolume = -10000;
		/// <summary>
		/// Computes 20·log10(v/100) dB, shifts it into 0–100, scales it by 100 and offsets it by
		/// −10000. Example: 50 gives −6.02 → 93.98 → −602.06, then −602.56 rounds to −603. Zero
		/// gives −infinity, which clamps to −10000; 100 gives 0. The last input and result are
		/// cached in the static fields.
		/// </summary>
		public static int LinearZero100ToDShow(int linearVolume)
		{
			if (linearVolume == lastLinearVolume)
				return lastDShowVolume;
			linearVolume = Math.Max(linearVolume, 0);
			linearVolume = Math.Min(linearVolume, 100);
			lastLinearVolume = linearVolume;

			double fResult = 20.0 * Math.Log10(((double)linearVolume) / 100.0);
			fResult += 100.0;
			fResult = Math.Max(fResult, 0.0);
			fResult = Math.Min(fResult, 100.0);

			fResult *= 100.0;
			fResult -= 10000.0;

			lastDShowVolume = Math.Max(Convert.ToInt32(fResult - 0.5), -10000);
			return lastDShowVolume;
		}

		public static IDTMediaPlayer CreateMediaPlayer(IMedia media, IWndProcMessageRelay graphControl)
		{
			return CreateMediaPlayer(media, media.Metadata.Duration.Seconds, graphControl);
		}

		public static IDTMediaPlayer CreateMediaPlayer(IMedia media, double playbackDuration, IWndProcMessageRelay graphControl)
		{
			IDTMediaPlayer result;
			var mediaUri = media.Location;
			if (!media.CanLocate)
			{
                if (media is IPodcastMedia)
                {
                        // playback from podcast stream
                        if (!Uri.TryCreate(((IPodcastMedia)media).SourceUri, UriKind.Absolute, out mediaUri))
                        {
                            throw new ApplicationException("Podcast episode has invalid URL format!");
                        }
                }
                else
                {
                    throw new ApplicationException("Unable to locate file!");
                }
			}
			var setting = ConfigurationManager.AppSettings["UseMFOnly"];
			// Any other value, or a missing setting, leads to the DirectShow attempt first.
			if (!string.IsNullOrEmpty(setting) && setting.ToUpperInvariant() == "TRUE")
			{
				result = new MFPlayer(mediaUri, playbackDuration, graphControl);
			}
			else
			{
				try
				{
                    result = new DShowPlayer(mediaUri, playbackDuration, graphControl);
				}
				catch (Exception ex)
				{
					if (CommonFunctions.IsWin7OrLater())
					{
						ErrorLog.Default.WriteError(ex, "PlayerUtil.CreateMediaPlayer");
						result = new MFPlayer(mediaUri, playbackDuration, graphControl);
					}
					else
						throw;
				}
			}
			return result;
		}
	}
}
