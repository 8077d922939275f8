#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using LanviRo.Infrastructure;

using Solbenex;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository.Properties;

using TagLib;
using TagLib.Id3v2;

#endregion

namespace Solbenex.Repository
{
	/// <summary>
	/// 	Command to upgrade a database to the latest version.
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// 		In addition to progress reporting, this command support cancellation
	/// 		as well as close notification.  The usage patterns of this class ensures
	/// 		that no state is lost if the database needs to be closed at any time
	/// 		during an upgrade.  Simply run another PostInit on the Shell to pick up
	/// 		where the other left off.
	/// 	</para>
	/// </remarks>
	public class UpgradeDbCommand : CancelableCommandBase
	{
		readonly PLSessionFactory sessionFactory;
		readonly PLProgress         progress;
		readonly IMediaDataAccess   mediaDataAccess;
		readonly AlbumDataAccess    albumDataAccess;
		bool		   doSchemaUpdate;
		bool		   requireV12Upgrade;
		bool		   requireV16Upgrade;
		uint			subCount;
		uint			subTotal;
		uint			partTotal;
		uint			part; // Upgrades are in pieces. Make sure we don't skip any pieces.
		int			lastCount;
		
		public UpgradeDbCommand(PLSessionFactory sessionFactory, PLProgress progress, 
		                        IMediaDataAccess mediaDataAccess, AlbumDataAccess albumDataAccess,
		                        bool doSchemaUpdate, int currentUpgradeLevel)
		{
			this.sessionFactory = sessionFactory;
			this.mediaDataAccess = mediaDataAccess;
			this.albumDataAccess = albumDataAccess;
			this.doSchemaUpdate = doSchemaUpdate;
			this.progress = progress;
			// The scale is fixed at 100, so every percent computed by Progress falls in the range
			// 0 to 100.
			this.progress.Total = 100;

			// Levels below 12 cause the database to be replaced rather than migrated. The v16 step
			// is then not run, because the branches below are exclusive.
			this.requireV12Upgrade = currentUpgradeLevel < 12; 
			this.requireV16Upgrade = currentUpgradeLevel < 16; 
		}

		#region Overrides

		protected override void ExecuteCommand()
		{
			if (doSchemaUpdate)
			{
				ErrorLog.Default.WriteMessage("Preparing lanviRo for update...");
				Progress(Resources.UpgradeProgressPreparingUpdates);
				sessionFactory.CheckAndMigrateSchemaIfNeeded();
			}

			// A cancel after the schema migration stops the run before any data is touched.
			if (progress.Cancel)
				return;

			if (requireV12Upgrade)
			{
				ErrorLog.Default.WriteMessage("Exchanging pre-v12 database...");
				// Don't bother upgrading. Toss it out.
				sessionFactory.CreateNewDb();
			}
			else if (requireV16Upgrade)
			{
				ErrorLog.Default.WriteMessage("Starting data upgrade...");
				Progress(Resources.UpgradeProgressStartingAlbumUpgrade);
				try
				{
					// Registers the one part that follows so the progress math has a nonzero
					// partTotal. This must happen before UpgradeToV16 reports per-item progress.
					partTotal++;
					UpgradeToV16();
				}
				finally
				{
					ErrorLog.Default.WriteMessage("Data upgrade done");
				}
			}
		}

		#endregion

		/// <remarks>
		/// This is gimped to 2 progress updates per item. So each item will
		/// appear as 2 items, but not twice as long as it would take if it
		/// had to do them both.
		/// </remarks>
		void UpgradeToV12()
		{
			part++;
			// Grab ALL audio
			ICollection<MediaData> items =
				this.mediaDataAccess.GetBulkMediaByType<MediaData>(Solbenex.Components.Common.MediaType.Audio,
				                                                 "MediaData.Gapless IS NULL");
			
			ErrorLog.Default.WriteMessage(
					string.Format(CultureInfo.InvariantCulture,
					              "Metadata upgrade: loaded {0} mediadata records.",
					              items.Count));
			
			// Set our total for future progress updating.	2 steps for bulk changes
			subTotal = (uint)(2 * items.Count);
			
			// Set up all of our properties based on existing metadata
			foreach (MediaData item in items)
			{
				subCount++;
				
				if (item.Metadata == null)
					item.Metadata = new PLMetadata();

				item.Metadata.Gapless = false;

				// Not the best place for this, but it's simplest here.
				PodcastEpisode podcastEpisode = item as PodcastEpisode;
				if (podcastEpisode != null)
				{
					// Override new strict HTML-ignoring rules to scrub these as normal
					podcastEpisode.Title = HtmlHelper.StripTags(podcastEpisode.Title, true, true);
					podcastEpisode.Synopsis = HtmlHelper.StripTags(podcastEpisode.Synopsis, true, true);
				}
				
				// Get metadata from media file. (Mobile only had raw.)
				string itemPath = PLMedia.GetFilePath(item);
				// Files that are missing keep default metadata. Progress is also not reported for
				// them, so the bar may not advance for those items.
				if (System.IO.File.Exists(itemPath))
				{
					if (progress.Cancel)
						return;
					
					Progress(itemPath);

					// Unreadable or unsupported files are ignored, and the item keeps its
					// defaults.
					try
					{
						TagLib.File srcFile = TagLib.File.Create(itemPath);
						SetNewMetadatFields(srcFile, item.Metadata);
					}
					catch (Exception)
					{
						// Just leave the default data in place.
					}
				}
			}
			
			// There are two ways to go about this (one for importing new items, one for existing)
			// Because we are inside bulk progress range here, we're going the less optimal route
			
			using (IPLTransaction tran = new PLTransaction(sessionFactory))
			{
				foreach (MediaData item in items)
				{
					subCount++;
					
					// This handles Update/Save properly. This sets our schema new upgrade
					// differently from the other. (In order to not date it one schema level higher
					// than it really is.)
					mediaDataAccess.Update(item, tran);
					
					if (progress.Cancel)
						return;
					
					Progress(PLMedia.GetFilePath(item));
				}

				ErrorLog.Default.WriteMessage("Metadata upgrade: applying changes...");
				Progress("Applying metadata changes. This might take a while...");
				MarkAsUpdated(tran, sessionFactory, 12);				
				tran.Commit();
			}
		}
		
		static void SetNewMetadatFields(TagLib.File srcFile, PLMetadata audioMetadata)
		{
				TagLib.Tag id3v2 = srcFile.GetTag(TagTypes.Id3v2, false);
				if (id3v2 != null)
				{
					SetMetadataWithTag(audioMetadata, id3v2);
				
					// Special case bPodcast -> Compilation
					TagLib.Id3v2.Tag id3v2Tag = id3v2 as TagLib.Id3v2.Tag;
					// The compilation flag is only ever set to true here, never cleared.
					if (id3v2Tag != null && !audioMetadata.Compilation)
						audioMetadata.Compilation = id3v2Tag.IsCompilation;
				}
				// The ID3v2 tag is applied first, so its values win over the combined tag.
				SetMetadataWithTag(audioMetadata, srcFile.Tag);
		}

		static void SetMetadataWithTag(PLMetadata audioMetadata, TagLib.Tag tag)
		{
			// Each field is filled only when it is still empty or not positive. Values that were
			// already stored, or set by an earlier tag, take precedence.
			if (String.IsNullOrEmpty(audioMetadata.AlbumArtist) &&
				!String.IsNullOrEmpty(tag.FirstAlbumArtist))
				audioMetadata.AlbumArtist = tag.FirstAlbumArtist;
			if (String.IsNullOrEmpty(audioMetadata.Composer) &&
				!String.IsNullOrEmpty(tag.FirstComposer))
				audioMetadata.Composer = tag.FirstComposer;
			if (audioMetadata.DiscNumber <= 0 &&
				tag.Disc > 0)
				audioMetadata.DiscNumber = (int)tag.Disc;
			if (audioMetadata.DiscCount <= 0 &&
				tag.DiscCount > 0)
				audioMetadata.DiscCount = (int)tag.DiscCount;
			if (audioMetadata.Year <= 0 &&
				tag.Year > 0)
				audioMetadata.Year = (int)tag.Year;
			if (audioMetadata.BPM <= 0 &&
				tag.BeatsPerMinute > 0)
				audioMetadata.BPM = (int)tag.BeatsPerMinute;
		}

		static void MarkAsUpdated(IPLTransaction transaction, IPLSessionFactory plSessionFactory, int upgradeLevel)
		{
			// Mark that we upgraded
			DatabaseInfoAccess dbInfo = new DatabaseInfoAccess(plSessionFactory);
			
			// Create a record, this is likely to be version aware.
			DatabaseInfo item = new DatabaseInfo();
			item.Key = "SchemaUpgradedToVersion";
			// The level is stored as a culture-invariant decimal string, for example 16 becomes
			// "16".
			item.Value = string.Format(CultureInfo.InvariantCulture, "{0:d}", upgradeLevel);
			
			// SaveOrUpdate allows a key that already exists to be overwritten by a later run.
			dbInfo.SaveOrUpdate(item, transaction);
		}

		void UpgradeToV16()
		{
			part++;
			// Grab ALL audio
			ICollection<MediaData> items = null;
			
			using (new TimeLogger("Album upgrade: loading audio tracks from database"))
				items = mediaDataAccess.GetBulkMediaByType<MediaData>(Solbenex.Components.Common.MediaType.Audio,
				                                                    "");
			
			ErrorLog.Default.WriteMessage(
					string.Format(CultureInfo.InvariantCulture,
					              "Album upgrade: loaded {0} mediadata records.",
					              items.Count));

			// The counters are reset so that progress for this part starts at zero.
			subCount = 0;
			subTotal = (uint)items.Count;
			IDictionary<string, IAlbumData> albums = new Dictionary<string, IAlbumData>();
			
			ICollection<MediaData> changedMedia = new List<MediaData>();;

			// Set up all of our properties based on existing metadata
			using (IPLTransaction tran = new PLTransaction(sessionFactory))
			{
				foreach (MediaData item in items)
				{
					// Returning here leaves the transaction uncommitted. The recorded level then
					// stays below 16, and the next run starts the album upgrade again from the
					// beginning.
					if (progress.Cancel)
						return;
					
					subCount++;
					Progress(string.Format(CultureInfo.CurrentUICulture,
					                       Resources.UpgradeProgressAlbumUpdates,
					                       subCount,
					                       subTotal));
	
					// Never bother with podcast episodes
					if (item is PodcastEpisode)
						continue;
					
					// Tracks with no usable stored metadata are re-read from their files. Tracks
					// whose extraction still yields null get no album and are not updated.
					if (item.Metadata == null || !item.Metadata.HasMetadata)
						item.Metadata = PLImporterUtil.ExtractMetadata(item);

					if (item.Metadata != null)
					{
						// Tracks with the same artist and name share one album instance through
						// the dictionary.
						item.AlbumData = GetAlbumData(albums, item.Metadata);
						changedMedia.Add(item);
					}
				}
				
				ErrorLog.Default.WriteMessage("Album upgrade: collating albums...");
				Progress(Resources.UpgradeProgressCollatingAlbums);
	
				// This runs after all tracks are grouped so the whole set of albums and tracks can
				// be examined together. Only the returned albums are saved.
				ICollection<IAlbumData> albumsToSave =
					albumDataAccess.FixMissingAlbumArtist(albums.Values, items, tran, false);
	
				// Albums are saved before the tracks that reference them. Both are saved in the
				// same transaction as the level marker.
				albumDataAccess.Save(albumsToSave, tran);
				mediaDataAccess.Update(changedMedia, tran);
	
				ErrorLog.Default.WriteMessage("Album upgrade: applying changes...");
				Progress(Resources.UpgradeProgressApplyingAlbumUpdates);
				// The level is written inside the same transaction as the data. It is only
				// recorded if the whole upgrade commits.
				MarkAsUpdated(tran, sessionFactory, 16);				
				tran.Commit();
			}
		}
		
		static IAlbumData GetAlbumData(IDictionary<string, IAlbumData> albums, PLMetadata metadata)
		{
			AlbumData retVal = new AlbumData()
			{
				Name = MediaUtil.GetAlbumName(metadata),
				Artist = MediaUtil.GetAlbumArtist(metadata),
				TrackCount = metadata.AlbumTrackCount,
				ModificationDate = DateTime.Now.NormalizeResolution(),
				CreatedDate = DateTime.Now.NormalizeResolution(),
			};
			
			// The dictionary key is the computed id, so albums that map to the same id are merged.
			retVal.AlbumId = AlbumUtility.ComputeAlbumId(retVal.Artist, retVal.Name);
			
			// The first album built for an id is kept, with its track count and dates. Later
			// tracks reuse it, and the new instance is discarded.
			if (!albums.ContainsKey(retVal.AlbumId))
				albums[retVal.AlbumId] = retVal;
			else
				return albums[retVal.AlbumId];
			
			return retVal;
		}
		
		void Progress(string message)
		{
			// Before any item count is known, messages are shown without advancing the bar.
			if (subTotal == 0)
				progress.OnProgress(message, 0);
			else
			{
				// Both counters must be set before any per-item progress. With either one at zero,
				// the share would be zero or would divide by zero.
				if (part == 0)
					throw new ArgumentException("part must be greater than zero");
				if (partTotal == 0)
					throw new ArgumentException("partTotal must be greater than zero");
				
				// Each part gets an equal share of the 100 units. With part = 1 and partTotal = 1
				// the share is 1.0, so this one part spans 0 to 100.
				double partPercent = (double)part / partTotal;
				
				// Percent already used by earlier parts. It is zero for the first part because
				// (part - 1) is zero.
				int previousPercent = (int)Math.Round(
					(partPercent * progress.Total) * (part - 1));
				
				// Spreads this part's share over subTotal items. For example, with subTotal = 200
				// and subCount = 50 and a single part, this gives round(100 / 200 * 50) = 25.
				int percent = (int)Math.Round((((double)progress.Total * partPercent) / subTotal) * subCount) +
					previousPercent;
				
				// Only increasing values are reported, so rounding never makes the bar step back.
				// The final value of 100 is always let through, even if it was reached before.
				if (percent > lastCount || percent == progress.Total)
				{
					progress.OnProgress(message, percent);
					lastCount = percent;
				}
			}
		}
	}
}
