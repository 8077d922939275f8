/*
 * Plays a short preview of a store track through one player graph, which acts as a play/pause
 * toggle. Each request formats the track's ASIN into a fixed preview URI. Asking again for the URI
 * already loaded pauses or resumes the existing graph, while a different URI tears the graph down
 * and builds a new one. Play-state changes from the graph are translated into the view's streaming
 * status. An AccessViolation, COM or Win32 failure marks the item as not found, is logged, and
 * drops the graph.
 */
using System;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure.Themes;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Infragistics.Win.UltraWinTree;
using DTModel = LanviRo.Model.Implementation.DtModel;

using System.Globalization;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Solbenex.Components.Common;
using DTInject = Solbenex.Components.Common.DTInject;
namespace LanviRo.Desktop.Controllers
{
	class StorePlaybackController : IController
	{
		/// <summary>
		/// The only live player; null when nothing is loaded. While it is set, this controller
		/// stays subscribed to its PlayStateChanged event.
		/// </summary>
		private IDTMediaPlayer graph;
		private readonly IUserPreferencesModel preferencesModel;
    private readonly string previewUriTemplate;
    private readonly IPlayerView playerView;

		public StorePlaybackController(IPlayerView playerView)
		{
			preferencesModel = DtModel.Instance.UserPreferences;
      this.playerView = playerView;
      // Placeholder {0} receives ThemeManager.AssociateTag and {1} the track's ASIN;
      // GetTrackPreview fills both.
      previewUriTemplate = "http://www.amazon.com/gp/dmusic/aws/sampleTrack.html?clientid={0}&ASIN={1}";
    }

		/// <summary>
		/// Repeated calls with the same track act as a toggle: the first plays, the second pauses,
		/// and the third resumes from the beginning.
		/// </summary>
		public void Playback(ThemeManager.Track track)
		{
      var uri = GetTrackPreview(track);
        try
				{
					if (graph != null && graph.MediaUri.Equals(uri))
					{
						if (graph.PlayState == PlayState.Playing)
						{
							// Seeking to 0 right after pausing means the next resume starts the
							// preview over rather than continuing.
							graph.Pause();
							graph.Seek(0);
						}
						else
						{
							// A Stopped graph has reached its end, so it is rewound before playing
							// again; a paused graph was already rewound when it was paused.
							if (graph.PlayState == PlayState.Stopped)
							{
								graph.Seek(0);
							}
							// Volume is read from preferences on every resume, so a change made
							// since the last play takes effect.
							graph.SetVolume(preferencesModel.MusicPlayerVolume);
							graph.Play();
						}
					}
					else
					{
						// The old graph is unsubscribed and disposed first so its late state
						// events cannot overwrite the status of the new preview.
						DisposeGraph();
            graph = playerView.CreatePlayerGraph(uri, 30);
						// Subscribing before Play lets the view receive the Loading and Playing
						// transitions.
						graph.PlayStateChanged += graph_PlayStateChanged;
						graph.SetVolume(preferencesModel.MusicPlayerVolume);
						graph.Play();
					}
				}
        catch (AccessViolationException exception)
        {
          // All three catch blocks do the same thing; dropping the graph forces the next call to
          // build a fresh one instead of reusing the failed instance.
          playerView.SetPlaybackStatus(StreamingPlaybackStatus.ItemNotFound);
          DTInject.Kernel.Get<IErrorLog>().WriteError(exception, "Unable to playback preview: " + exception.Message);
          DisposeGraph();
        }
        catch (COMException exception)
        {
          playerView.SetPlaybackStatus(StreamingPlaybackStatus.ItemNotFound);
          DTInject.Kernel.Get<IErrorLog>().WriteError(exception, "Unable to playback preview: " + exception.Message);
          DisposeGraph();
        }
				catch (Win32Exception exception)
				{
					playerView.SetPlaybackStatus(StreamingPlaybackStatus.ItemNotFound);
          DTInject.Kernel.Get<IErrorLog>().WriteError(exception, "Unable to playback preview: " + exception.Message);
					DisposeGraph();
				}
		}

    private void graph_PlayStateChanged(object sender, PlayStateEventArgs e)
    {
      // Only Loading, Playing and Stopped are mapped; any other state, such as a pause, leaves the
      // view's status unchanged.
      switch (e.PlayState)
      {
        case PlayState.Loading:
          playerView.SetPlaybackStatus(StreamingPlaybackStatus.Loading);
          break;
        case PlayState.Playing:
          playerView.SetPlaybackStatus(StreamingPlaybackStatus.Playing);
          break;
        case PlayState.Stopped:
          playerView.SetPlaybackStatus(StreamingPlaybackStatus.Finished);
          break;
      }
    }

    /// <summary>
    /// Does nothing when no graph exists, so Stop and the error paths can call it repeatedly.
    /// </summary>
    public void DisposeGraph()
		{
			if (graph != null)
			{
				graph.PlayStateChanged -= graph_PlayStateChanged;
				graph.Dispose();
				graph = null;
			}
		}

		private Uri GetTrackPreview(ThemeManager.Track track)
		{
      // Invariant culture keeps the formatted URI independent of the user's locale.
      string uri = String.Format(CultureInfo.InvariantCulture, previewUriTemplate, ThemeManager.AssociateTag, track.ASIN);
      Uri trackUri;
			// The result of TryCreate is ignored, so a string that does not parse yields a null
			// Uri.
			Uri.TryCreate(uri, UriKind.Absolute, out trackUri);
			return trackUri;
		}

		#region IController Members

		/// <summary>
		/// This controller is driven through Playback and Stop only.
		/// </summary>
		public void Start()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Releases the graph before reporting Finished so the view never shows Finished while
		/// audio is still playing.
		/// </summary>
		public void Stop()
		{
			DisposeGraph();
      if (playerView != null)
      {
        playerView.SetPlaybackStatus(StreamingPlaybackStatus.Finished);
      }
		}

		#endregion
		
	}
}
