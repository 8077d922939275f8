/*
 * Summarizes an iTunes library read through XmlLibrary into fixed counts and podcast statistics.
 * The constructor runs every collection step once, when the library reports itself installed; the
 * getters then only return stored fields. Master playlist tracks are counted by video kind and
 * protection, and purchased tracks by video kind alone. Podcast tracks feed running mean and
 * variance calculations over episode duration and over episodes per artist-album pair.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.iTunes;

namespace Solbenex.Components.SystemInformation.Windows
{
	internal class iTunes : IiTunes, ISoftware
	{
		private XmlLibrary iTunesLibrary;
		
		/// <summary>
		/// Totals per video kind from the master playlist; each track adds to exactly one, so the
		/// four sum to its track count.
		/// </summary>
		private int musicCount;
		private int movieCount;
		private int musicVideoCount;
		private int tvShowCount;
		
		/// <summary>
		/// Subsets of the totals above, counting tracks whose Protected flag is set.
		/// </summary>
		private int protectedMusicCount;
		private int protectedMovieCount;
		private int protectedMusicVideoCount;
		private int protectedTvShowCount;
		
		/// <summary>
		/// Counted from the purchased playlist only, with the same video kind split but no
		/// protection check.
		/// </summary>
		private int purchasedMusicCount;
		private int purchasedMovieCount;
		private int purchasedMusicVideoCount;
		private int purchasedTvShowCount;
		
		/// <summary>
		/// Podcast statistics; both duration figures are truncated to whole units when stored.
		/// </summary>
		private int podcastSubscriptionCount;
		private double podcastEpisodesPerSubscriptionMean;
		private double podcastEpisodesPerSubscriptionStdDev;
		private long podcastEpisodeDurationMean;
		private long podcastEpisodeDurationStdDev;
		private double podcastAVRatio;
		
		public iTunes()
		{
			this.iTunesLibrary = new XmlLibrary();
			
			// Without an installed library nothing is collected, and every count and statistic
			// stays zero.
			if( this.iTunesLibrary.Installed )
			{
				this.CollectData();
			}
		}
		
		#region ISoftware Members

		public string Name
		{
			get { return "iTunes"; }
		}
		
		public string Version
		{
			get { return this.iTunesLibrary.Version; }
		}
		
		public bool Present
		{
			get { return this.iTunesLibrary.Installed; }
		}
		
		public int MusicCount
		{
			get { return this.musicCount; }
		}
		
		public int MovieCount
		{
			get { return this.movieCount; }
		}
		
		public int MusicVideoCount
		{
			get { return this.musicVideoCount; }
		}
		
		public int TVShowCount
		{
			get { return this.tvShowCount; }
		}
		
		public int ProtectedMusicCount
		{
			get { return this.protectedMusicCount; }
		}
		
		public int ProtectedMovieCount
		{
			get { return this.protectedMovieCount; }
		}
		
		public int ProtectedMusicVideoCount
		{
			get { return this.protectedMusicVideoCount; }
		}
		
		public int ProtectedTvShowCount
		{
			get { return this.protectedTvShowCount; }
		}
		
		public int PurchasedMusicCount
		{
			get { return this.purchasedMusicCount; }
		}
		
		public int PurchasedMovieCount
		{
			get { return this.purchasedMovieCount; }
		}
		
		public int PurchasedMusicVideoCount
		{
			get { return this.purchasedMusicVideoCount; }
		}
		
		public int PurchasedTvShowCount
		{
			get { return this.purchasedTvShowCount; }
		}
		
		public int PodcastSubscriptionCount
		{
			get { return this.podcastSubscriptionCount; }
		}
		
		public double PodcastEpisodesPerSubscriptionMean
		{
			get { return this.podcastEpisodesPerSubscriptionMean; }
		}
		
		public double PodcastEpisodesPerSubscriptionStdDev
		{
			get { return this.podcastEpisodesPerSubscriptionStdDev; }
		}
		
		public long PodcastEpisodeDurationMean
		{
			get { return this.podcastEpisodeDurationMean; }
		}
		
		public long PodcastEpisodeDurationStdDev
		{
			get { return this.podcastEpisodeDurationStdDev; }
		}

		public double PodcastAVRatio
		{
			get { return this.podcastAVRatio; }
		}

		#endregion

		/// <summary>
		/// The three steps write disjoint fields, so their order does not change any result.
		/// </summary>
		protected void CollectData()
		{
			this.CollectMasterPlaylistData();
			this.CollectPurchasedPlaylistData();
			this.CollectPodcastData();
		}
		
		protected void CollectMasterPlaylistData()
		{
			IPlaylist masterPlaylist = this.iTunesLibrary.GetMasterPlaylist();
			
			if( masterPlaylist != null )
			{
				List<ITrack> tracks = masterPlaylist.GetTracks();
				
				foreach( ITrack track in tracks )
				{
					// Tracks with VideoKind.None are counted as music; every other kind not
					// matched above is counted as a movie.
					switch( track.VideoKind )
					{
					case VideoKind.MusicVideo:
						
						this.musicVideoCount++;
						if( track.Protected )
						{
							this.protectedMusicVideoCount++;
						}
						
						break;
					case VideoKind.TVShow:
						
						this.tvShowCount++;
						if( track.Protected )
						{
							this.protectedTvShowCount++;
						}
						
						break;
					case VideoKind.None:
						
						this.musicCount++;
						if( track.Protected )
						{
							this.protectedMusicCount++;
						}
						
						break;
					default:
						
						this.movieCount++;
						if( track.Protected )
						{
							this.protectedMovieCount++;
						}
						
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Uses the same split as the master switch, so any kind other than MusicVideo, TVShow or
		/// None counts as a movie.
		/// </summary>
		protected void CollectPurchasedPlaylistData()
		{
			IPlaylist purchasedPlaylist = this.iTunesLibrary.GetPurchasedPlaylist();
			
			if( purchasedPlaylist != null )
			{
				List<ITrack> tracks = purchasedPlaylist.GetTracks();
				
				foreach( ITrack track in tracks )
				{
					if( track.VideoKind == VideoKind.MusicVideo )
					{
						this.purchasedMusicVideoCount++;
					}
					else if( track.VideoKind == VideoKind.TVShow )
					{
						this.purchasedTvShowCount++;
					}
					else if( track.VideoKind == VideoKind.None )
					{
						this.purchasedMusicCount++;
					}
					else
					{
						this.purchasedMovieCount++;
					}
				}
			}
		}
		
		/// <summary>
		/// One pass over the podcast playlist, then one over the per-subscription episode counts.
		/// Both passes use the same running mean and M2 update, and divide by n - 1 for the
		/// standard deviation.
		/// </summary>
		protected void CollectPodcastData()
		{
			// Counts episodes per subscription, where a subscription is a distinct artist and
			// album pair.
			Dictionary<ArtistAlbumPair, int> subscriptions = new Dictionary<ArtistAlbumPair,int>();
			
			int episodeCount = 0;
			int audioEpisodeCount = 0;
			int videoEpisodeCount = 0;
			double durationAvg = 0, durationM2 = 0;
			
			IPlaylist podcastPlaylist = this.iTunesLibrary.GetPodcastPlaylist();
			
			if( podcastPlaylist != null )
			{
				List<ITrack> tracks = podcastPlaylist.GetTracks();
				
				foreach( ITrack track in tracks )
				{
					// Incremented before the update so it equals n, the number of durations seen
					// including this one.
					episodeCount++;
					
					ArtistAlbumPair subscription = new ArtistAlbumPair( track.Artist, track.Album );
					if( !subscriptions.ContainsKey( subscription ) )
					{
						subscriptions[ subscription ] = 1;
					}
					else
					{
						subscriptions[ subscription ]++;
					}
					
                    // As in the other playlists, None counts as audio and any other kind as
                    // video.
                    if( track.VideoKind == VideoKind.None )
                    {
                        audioEpisodeCount++;
                    }
                    else
                    {
                        videoEpisodeCount++;
                    }

					double duration = track.Duration;
					
					// Online Algorithm (TAOCP 2, 4.2.2):: Welford
					// mean = (M_1), 1st moment
					// Average <data> := M_1 = M_1 + (x_n - M_1) / n
					// and variance = (M_2) 2nd moment
					// S_n = S_(n-1) + (x_n - M_(n-1)) * (x_n - M_n)
					if( episodeCount == 1 )
					{
						durationAvg = duration;
						durationM2 = 0;
					}
					else
					{
						// Worked example for durations 10, 20, 30. The first gives mean 10 and M2
						// 0, the second mean 15 and M2 50, and the third mean 20 and M2 200. The
						// deviation is then sqrt(200 / 2) = 10.
						double priorDurationAvg = durationAvg;
						
						durationAvg += ( duration - priorDurationAvg ) / episodeCount;
						// One factor uses the old mean and the other the updated mean, which is
						// why the prior value was saved.
						durationM2 += ( duration - priorDurationAvg )
									* ( duration - durationAvg );
					}
				}
			}
			
			// Determine mean and standard deviation
			double episodesPerSubscriptionAvg = 0, episodesPerSubscriptionM2 = 0;
			
			int subscriptionCount = 0;
			// Runs the same update over the per-pair episode counts. For example, counts 2 and 4
			// give mean 3 and M2 2, so the deviation is sqrt(2 / 1), about 1.41.
			foreach( KeyValuePair<ArtistAlbumPair, int> pair in subscriptions )
			{
				subscriptionCount++;
				int visits = pair.Value;
				
				if( subscriptionCount == 1 )
				{
					episodesPerSubscriptionAvg = visits;
					episodesPerSubscriptionM2 = 0;
				}
				else
				{
					double priorEpisodesPerSubscriptionAvg = episodesPerSubscriptionAvg;
					
					episodesPerSubscriptionAvg += ( visits - priorEpisodesPerSubscriptionAvg )
												/ subscriptionCount;
					
                    episodesPerSubscriptionM2 += ( visits - priorEpisodesPerSubscriptionAvg )
 											   * ( visits - episodesPerSubscriptionAvg );
                }
			}
			
			this.podcastSubscriptionCount = subscriptions.Count;
			this.podcastEpisodesPerSubscriptionMean = episodesPerSubscriptionAvg;
			// With exactly one subscription, M2 is 0 and the divisor is 0, so the result is NaN;
			// double division does not throw.
			this.podcastEpisodesPerSubscriptionStdDev = Math.Sqrt( episodesPerSubscriptionM2 / ( subscriptionCount - 1 ) );
			this.podcastEpisodeDurationMean = (long) durationAvg;
			// Fewer than two episodes yields 0 instead of dividing by 0 or -1. Both casts
			// truncate, so 15.9 becomes 15.
			this.podcastEpisodeDurationStdDev = episodeCount > 1 ? (long) Math.Sqrt( durationM2 / ( episodeCount - 1 ) ) : 0;
			
			// With no video episodes, including an empty podcast playlist, the ratio is positive
			// infinity; 6 audio and 2 video episodes give 3.0.
			if( videoEpisodeCount == 0 )
			{
				this.podcastAVRatio = Double.PositiveInfinity;
			}
			else
			{
				this.podcastAVRatio = (double) audioEpisodeCount / (double) videoEpisodeCount;
			}
		}

		/// <summary>
		/// Dictionary key for a subscription; equality compares both strings with String.Equals,
		/// which is ordinal and case-sensitive.
		/// </summary>
		private struct ArtistAlbumPair
		{
			private readonly string artist;
			private readonly string album;
			
			public ArtistAlbumPair( string artist, string album )
			{
				this.artist = artist;
				this.album = album;
			}

			#region Object Overrides

			/// <summary>
			/// Both fields must be non-null: a null artist or album makes hashing, and so the
			/// dictionary lookup, throw NullReferenceException.
			/// </summary>
			public override int GetHashCode()
			{
				return this.artist.GetHashCode() ^ this.album.GetHashCode();
			}
			
			/// <summary>
			/// Any object that is not an ArtistAlbumPair, including null, is unequal.
			/// </summary>
			public override bool Equals( object otherObj )
			{
				if( !( otherObj is ArtistAlbumPair ) )
				{
					return false;
				}
				
				ArtistAlbumPair other = (ArtistAlbumPair) otherObj;

				return this.artist.Equals( other.artist ) && this.album.Equals( other.album );
			}

			#endregion
		}
	}
}
