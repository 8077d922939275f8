/*
 * Plays a media URI through a Media Foundation media session and maps the IDTMediaPlayer
 * operations (play, pause, stop, seek, volume, position) onto it. The constructor creates the
 * session, resolves the URI into a media source, and builds a partial topology with one
 * source-to-renderer branch per selected stream. It then blocks until the session's event callback
 * reports the topology ready and starts playback. Session events arrive on a Media Foundation
 * work-queue thread through IMFAsyncCallback.Invoke, which updates the play state and requests the
 * next event. Session commands complete asynchronously, so only one is in flight at a time
 * (current); a later request goes into a single pending slot that overwrites any earlier one and
 * is issued when the matching completion event arrives. Session and command state shared between
 * the caller's thread and the callback is guarded by objLock.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;


using MediaFoundation;
using MediaFoundation.EVR;
using MediaFoundation.Misc;
using System.Diagnostics.CodeAnalysis;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controls
{
	public sealed class MFPlayer : DTMediaPlayerBase, IDTMediaPlayer, IMFAsyncCallback
	{
		/// <summary>
		/// A session command plus its target position in Media Foundation units (100 ns); Time is
		/// read back only for the in-flight command and for a pending Seek.
		/// </summary>
		private struct CommandState
		{
			public PlayerCommand Command;
			public Int64 Time;
		};

		/// <summary>
		/// None marks the pending slot as empty.
		/// </summary>
		private enum PlayerCommand
		{
			None = 0,
			Start,
			Stop,
			Pause,
			Seek
		};

		private IMFMediaSession mediaSession;
		private IMFMediaSource mediaSource;
		private IMFVideoDisplayControl videoDisplayControl;
		private IMFAudioStreamVolume audioVolumeControl;
		/// <summary>
		/// Session capability flags, read right after SetTopology and replaced whenever
		/// MESessionCapabilitiesChanged arrives; CanSeek tests the Seek bit.
		/// </summary>
		private MFSessionCapabilities capabilities;
		/// <summary>
		/// Set by CreateOutputNode when a stream of that kind exists, and cleared again in
		/// OnTopologyReady if the session offers no matching control service.
		/// </summary>
		private bool audioSupported;
		private bool videoSupported;
		private bool videoEventsRegistered;

		private readonly double fallbackDuration;

		/// <summary>
		/// Source duration in seconds from the presentation descriptor; a value of 0 or less makes
		/// Duration use fallbackDuration.
		/// </summary>
		private double graphDuration;

		public event EventHandler FullScreenLost = delegate { };

		/// <summary>
		/// True from issuing a session command until UpdatePendingCommands sees its completion
		/// event; while true, new commands are only recorded in pending.
		/// </summary>
		private bool requestPending;

		private CommandState current;
		private CommandState pending;

		/// <summary>
		/// Signalled by OnSessionClosed when the session reports MESessionClosed.
		/// </summary>
		private AutoResetEvent closeEvent = new AutoResetEvent(false);
		/// <summary>
		/// Signalled by OnTopologyReady in its finally block, whether it succeeded or not, so that
		/// BuildTopology can stop waiting.
		/// </summary>
		private AutoResetEvent topologyReadyEvent = new AutoResetEvent(false);

		/// <summary>
		/// Cleared by OnTopologyReady if looking up services or starting the session throws; the
		/// constructor checks it once the wait is over.
		/// </summary>
		private bool mfCreateOk = true;

		private readonly object objLock = new object();

		/// <summary>
		/// Media Foundation times count 100-nanosecond units, so one second is 10,000,000.
		/// </summary>
		private const int ONE_SECOND = 10000000;

		public MFPlayer(Uri mediaUri, double fallbackDuration, IWndProcMessageRelay graphControl)
			: base(mediaUri, graphControl)
		{
			this.fallbackDuration = fallbackDuration;
			// The state starts as Stopped; it becomes Playing only when the session later reports
			// MESessionStarted.
			SetPlayState(PlayState.Stopped);
			BuildTopology();

			// The wait in BuildTopology has finished here, so this flag reflects the outcome of
			// OnTopologyReady.
			if (!mfCreateOk)
				throw new COMException("Can't play video", unchecked((int)0x80004005));
		}

		private void BuildTopology()
		{
			// CreateSession already calls BeginGetEvent, so the topology-status event raised by
			// SetTopology reaches Invoke.
			CreateSession();
			mediaSource = CreateMediaSource(MediaUri);
			IMFTopology pTopology = CreateTopology();
			// Only this method's reference to the topology is released when the block ends, after
			// the topology has been handed to the session.
			using (new COMWrapper(pTopology))
			{
				mediaSession.SetTopology(MFSessionSetTopologyFlags.None, pTopology);
				mediaSession.GetSessionCapabilities(out capabilities);
				// Waits up to 6000 ms for OnTopologyReady, which runs on the callback thread. On
				// timeout the error is logged and TimeoutException leaves the constructor.
				if (!topologyReadyEvent.WaitOne(6000, true))
				{
					ErrorLog.Default.WriteMessage("MFCreateThread: time out while waiting for MF session!");
					throw new TimeoutException();
				}
			}
		}

		#region IDTMediaPlayer Members

		public double Duration
		{
			get
			{
				// Example: a source that reports a duration of 0 makes this return the duration
				// passed to the constructor.
				return (graphDuration > 0) ? graphDuration : fallbackDuration;
			}
		}

		public void Play()
		{
			lock (objLock)
			{
				if (mediaSession != null)
				{
					// While a command is in flight, Play only records Start in the pending slot,
					// replacing whatever was queued there.
					if (requestPending)
						pending.Command = PlayerCommand.Start;
					else
					{
						// An empty PropVariant makes the session start from its current position.
						mediaSession.Start(Guid.Empty, new PropVariant());
						current.Command = PlayerCommand.Start;
						// Captures the position at request time; GetTime reports this value while
						// requestPending is true.
						current.Time = SecondsToMFTime(Time);
						requestPending = true;
					}
				}
			}
		}

		public void Pause()
		{
			lock (objLock)
			{
				if (mediaSession != null)
				{
					// Same queueing rule as Play: Pause replaces any queued command while another
					// command is in flight.
					if (requestPending)
						pending.Command = PlayerCommand.Pause;
					else
					{
						mediaSession.Pause();
						current.Command = PlayerCommand.Pause;
						current.Time = SecondsToMFTime(Time);
						requestPending = true;
					}
				}
			}
		}

		public void Rewind()
		{
			throw new NotSupportedException();
		}

		public void FastForward()
		{
			throw new NotSupportedException();
		}
        
		public void Seek(double seekTime)
		{
			lock (objLock)
			{
				if (mediaSession != null)
				{
					// Clamps the target to [0, Duration]. Example: Seek(-3) becomes 0, and
					// Seek(999) on a 120 s item becomes 120, which is 1,200,000,000 in MF units.
					seekTime = Math.Min(seekTime, Duration);
					seekTime = Math.Max(seekTime, 0);
					var mfTime = SecondsToMFTime(seekTime);
					if (requestPending)
					{
						// The target is kept with the queued Seek, so GetTime reports it before
						// the seek is actually issued.
						pending.Command = PlayerCommand.Seek;
						pending.Time = mfTime;
					}
					else
					{
						SeekInternal(mfTime);
					}
				}
			}
		}

		public void Reset()
		{
			lock (objLock)
			{
				if (mediaSession != null)
				{
					// Reset maps to a session Stop and follows the same queueing rule.
					if (requestPending)
						pending.Command = PlayerCommand.Stop;
					else
					{
						mediaSession.Stop();
						current.Command = PlayerCommand.Stop;
						current.Time = SecondsToMFTime(Time);
						requestPending = true;
					}
				}
			}
		}

		// must be executed under lock
		private void SeekInternal(long mfTime)
		{
			// A seek is a Start at an explicit position, so it completes with MESessionStarted;
			// that is why the in-flight command is recorded as Start.
			mediaSession.Start(Guid.Empty, new PropVariant(mfTime));
			current.Command = PlayerCommand.Start;
			current.Time = mfTime;
			requestPending = true;
		}

		public void SetVolume(int newVolume)
		{
			if (audioVolumeControl != null)
			{
				// Maps 0–100 to a linear gain (for example 50 gives 0.5) and applies it to every
				// channel. Nothing happens when no volume service was found.
				float newLevel = newVolume / 100f;
				int nChannels;
				audioVolumeControl.GetChannelCount(out nChannels);
				for (int i = 0; i < nChannels; ++i)
					audioVolumeControl.SetChannelVolume(i, newLevel);
			}
		}

		public void SetFullScreenMode(bool fullScreenMode)
		{
			// The flag is ignored; the call only refits the video to the control's current size.
			SetVideoSize();
		}

		public bool CanSeek()
		{
			// The COMWrapper releases the clock reference straight away, because only its presence
			// is tested.
			var clock = PresentationClock;
			using (new COMWrapper(clock))
			{
				if (clock == null)
					return false;
			}
			// Seeking is reported only when the session has the Seek capability and the source
			// gave a positive duration.
			if ((capabilities & MFSessionCapabilities.Seek) == MFSessionCapabilities.Seek && graphDuration > 0)
				return true;
			return false;
		}

		public bool CanSetFullScreen()
		{
			return false;
		}

		#endregion

		#region IMFAsyncCallback Members

		void IMFAsyncCallback.GetParameters(out MFASync pdwFlags, out MFAsyncCallbackQueue pdwQueue)
		{
			// Asks Media Foundation to run Invoke on its standard work queue.
			pdwFlags = MFASync.FastIOProcessingCallback;
			pdwQueue = MFAsyncCallbackQueue.Standard;
		}

		void IMFAsyncCallback.Invoke(IMFAsyncResult asyncResult)
		{
			// A change of play state and the end are reported with objLock released, since their
			// handlers take the play queue's lock, which the queue holds while it calls this player.
			MediaEventType mediaEventType;
			// Holds the handler for a started, stopped, paused or ended event; it is chosen under
			// the lock and run after the lock is released.
			Action reportEvent = null;
			lock (objLock)
			{
				if (mediaSession != null)
				{
					// Get the event from the event queue.
					IMFMediaEvent pEvent;
					// Completes the BeginGetEvent issued by CreateSession or by the end of the
					// previous Invoke.
					mediaSession.EndGetEvent(asyncResult, out pEvent);

					using (var com = new COMWrapper(pEvent))
					{
						// Get the event type.
						pEvent.GetType(out mediaEventType);
                        Console.WriteLine("IMFAsyncCallback.Invoke: " + Enum.GetName(typeof(MediaEventType), mediaEventType));
						// Get the event status. If the operation that triggered the event did
						// not succeed, the status is a failure code.
						int hrStatus;
						pEvent.GetStatus(out hrStatus);
						// Check if the async operation succeeded.
						if (COMUtil.Failed(hrStatus))
						{
							ErrorLog.Default.WriteMessage("IMFAsyncCallback.Invoke() hresult = " + hrStatus);
							return;
						}
						// Switch on the event type. Update the internal state of the player as needed.
						switch (mediaEventType)
						{
							case MediaEventType.MESessionTopologyStatus:
								int topologyStatus;
								pEvent.GetUINT32(MFAttributesClsid.MF_EVENT_TOPOLOGY_STATUS, out topologyStatus);
								MFTopoStatus enumStatus = (MFTopoStatus)topologyStatus;
								switch (enumStatus)
								{
									case MFTopoStatus.Ready:
										// Called with objLock held. On Ready it fetches the
										// control services and starts playback, which unblocks the
										// constructor.
										OnTopologyReady();
										break;
									default:
										break;
								}
								break;
							case MediaEventType.MESessionStarted:
								reportEvent = OnSessionStarted;
								break;
							case MediaEventType.MESessionStopped:
								reportEvent = OnSessionStopped;
								break;
							case MediaEventType.MESessionPaused:
								reportEvent = OnSessionPaused;
								break;
							case MediaEventType.MESessionClosed:
								// Runs under the lock because it only signals closeEvent.
								OnSessionClosed();
								break;
							case MediaEventType.MESessionCapabilitiesChanged:
								int sessionCaps;
								pEvent.GetUINT32(MFAttributesClsid.MF_EVENT_SESSIONCAPS, out sessionCaps);
								// Later CanSeek calls see the updated flags.
								capabilities = (MFSessionCapabilities)sessionCaps;
								break;
							case MediaEventType.MEEndOfPresentation:
								reportEvent = OnPresentationEnded;
								break;
							case MediaEventType.MESessionTopologiesCleared:
							default:
								break;
						}
					}
				}
				else
					return;
			}
			// Running the handler here lets its SetPlayState and end notifications take other
			// locks without objLock held.
			if (reportEvent != null)
				reportEvent();
			lock (objLock)
			{
				// Unless we are shutting down, request another event; it is reported after this one.
				if (mediaSession != null && mediaEventType != MediaEventType.MESessionClosed)
				{
					// The mediaSession check stops the event loop once CloseSession has cleared
					// it.
					mediaSession.BeginGetEvent(this, null);
				}
			}
		}

		/// <summary>
		/// Runs on the callback thread under objLock after the session resolves the topology. It
		/// looks up the video display and audio volume services for the stream kinds found, then
		/// starts the session. Any exception clears mfCreateOk and is logged rather than rethrown.
		/// </summary>
		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
		private void OnTopologyReady()
		{
			try
			{
				// Get the IMFVideoDisplayControl interface from EVR. This call is
				// expected to fail if the media file does not have a video stream.
				// Get the audio volume control
				if (videoSupported)
				{
					object temp;
					// Queries the session for the video renderer's display control; if the result
					// is not that interface, video is treated as absent and SetVideoSize does
					// nothing.
					MFExtern.MFGetService(mediaSession, MFServices.MR_VIDEO_RENDER_SERVICE, typeof(IMFVideoDisplayControl).GUID, out temp);
					if (temp is IMFVideoDisplayControl)
						videoDisplayControl = (IMFVideoDisplayControl)temp;
					else
						videoSupported = false;
				}


				if (audioSupported)
				{
					object temp;
					MFExtern.MFGetService(mediaSession, MFServices.MR_STREAM_VOLUME_SERVICE, typeof(IMFAudioStreamVolume).GUID, out temp);
					if (temp is IMFAudioStreamVolume)
						audioVolumeControl = (IMFAudioStreamVolume)temp;
					else
						audioSupported = false;
				}

				// Run the media session.
				mediaSession.Start(Guid.Empty, new PropVariant());
			}
			catch (Exception ex)
			{
				ErrorLog.Default.WriteError(ex, "MFPlayerOnTopologyReady");
				var hrStatus = Marshal.GetHRForException(ex);
				ErrorLog.Default.WriteMessage("IMFAsyncCallback.Invoke() hresult = " + hrStatus);
				mfCreateOk = false;
			}
			finally
			{
				topologyReadyEvent.Set();
			}
		}

		/// <summary>
		/// Gives the session clock as an IMFPresentationClock, or null when there is no session or
		/// the clock is some other kind.
		/// </summary>
		private IMFPresentationClock PresentationClock
		{
			get
			{
				// Get the presentation clock from the Media Session
				lock (objLock)
				{
					IMFPresentationClock clock = null;
					// Get the clock.
					if (mediaSession != null)
					{
						IMFClock temp;
						mediaSession.GetClock(out temp);
						using (new COMWrapper(temp))
						{
							clock = temp as IMFPresentationClock;
						}
					}

					return clock;
				}
			}
		}

		/// <summary>
		/// The handlers below run from Invoke outside objLock. Each one sets the play state and
		/// then lets UpdatePendingCommands issue any queued command.
		/// </summary>
		private void OnSessionStarted()
		{
			SetPlayState(PlayState.Playing);
			UpdatePendingCommands(PlayerCommand.Start);
		}

		private void OnSessionStopped()
		{
			SetPlayState(PlayState.Stopped);
			UpdatePendingCommands(PlayerCommand.Stop);
			// After a stop, the base class is asked to refresh its time value.
			UpdateTime();
		}

		private void OnSessionPaused()
		{
			SetPlayState(PlayState.Paused);
			UpdatePendingCommands(PlayerCommand.Pause);
		}

		private void OnSessionClosed()
		{
			closeEvent.Set();
		}

		/// <summary>
		/// End of presentation sets Stopped and raises the base class's end notification; it does
		/// not touch the command queue.
		/// </summary>
		private void OnPresentationEnded()
		{
			SetPlayState(PlayState.Stopped);
			OnEndOfPresentation();
		}

		/// <summary>
		/// Picks the reported position in this order: a queued seek target, then the position
		/// captured when the in-flight command was issued, and otherwise the live clock. Example:
		/// with a seek to 30 s queued behind a pause, this returns 300,000,000 / 10^7 = 30.0. It
		/// returns false when there is no session or no presentation clock.
		/// </summary>
		protected override bool GetTime(out double timeSeconds)
		{
			lock (objLock)
			{
				// Get the clock.
				if (mediaSession == null)
				{
					timeSeconds = 0;
					return false;
				}
				IMFClock clock;
				mediaSession.GetClock(out clock);
				using (new COMWrapper(clock))
				{
					if (!(clock is IMFPresentationClock))
					{
						timeSeconds = 0;
						return false;
					}
					// Get the current time or the pending seek time
					Int64 mfTime;
					if (pending.Command == PlayerCommand.Seek)
						mfTime = pending.Time;
					else if (requestPending)
						mfTime = current.Time;
					else
						((IMFPresentationClock)clock).GetTime(out mfTime);
					timeSeconds = MFTimeToSeconds(mfTime);
				}
			}
			return true;
		}

		/// <summary>
		/// Called with the command whose completion event just arrived. Only a match with the
		/// in-flight command ends the flight and issues the single queued command. The issuing goes
		/// through the public methods, which re-enter objLock on the same thread. Example: Pause
		/// followed by Seek(10) while Play is in flight leaves Seek 10 queued; when Started
		/// arrives, SeekInternal starts the session at 100,000,000.
		/// </summary>
		private void UpdatePendingCommands(PlayerCommand playerCommand)
		{
			lock (objLock)
			{
				if (requestPending)
				{
					if (current.Command == playerCommand)
					{
						requestPending = false;
						switch (pending.Command)
						{
							case PlayerCommand.Start:
								Play();
								break;
							case PlayerCommand.Stop:
								Reset();
								break;
							case PlayerCommand.Pause:
								Pause();
								break;
							case PlayerCommand.Seek:
								SeekInternal(pending.Time);
								break;
							case PlayerCommand.None:
								break;
							default:
								throw new ArgumentOutOfRangeException("playerCommand");
						}
						// Cleared after issuing; the re-issued command saw requestPending false,
						// so it did not write to pending itself.
						pending.Command = PlayerCommand.None;
					}
				}
			}
		}

		#endregion

		private static double MFTimeToSeconds(Int64 mfTime)
		{
			// Example: 25,000,000 units gives 2.5 seconds.
			return (mfTime / 10000000.0);
		}

		private static Int64 SecondsToMFTime(double seconds)
		{
			// Convert.ToInt64 rounds to the nearest value, so 2.5 s gives 25,000,000.
			return Convert.ToInt64(seconds * ONE_SECOND);
		}

		private void CreateSession()
		{
			// Tears down any earlier session first; then the first BeginGetEvent starts the event
			// loop that Invoke keeps going.
			CloseSession();
			MFExtern.MFCreateMediaSession(null, out mediaSession);
			mediaSession.BeginGetEvent(this, null);
		}

		/// <summary>
		/// Runs under objLock, so Invoke sees mediaSession as null afterwards. The order is:
		/// release the display control, close the session, release the volume control, shut down
		/// and release the source, and finally shut down and release the session.
		/// </summary>
		private void CloseSession()
		{
			lock (objLock)
			{
				if (videoDisplayControl != null)
				{
					COMUtil.SafeRelease(videoDisplayControl);
					videoDisplayControl = null;
				}
				if (mediaSession != null)
				{
					mediaSession.Close();
				}
				if (audioVolumeControl != null)
				{
					COMUtil.SafeRelease(audioVolumeControl);
					audioVolumeControl = null;
				}
				if (mediaSource != null)
				{
					mediaSource.Shutdown();
					COMUtil.SafeRelease(mediaSource);
					mediaSource = null;
				}
				if (mediaSession != null)
				{
					mediaSession.Shutdown();
					COMUtil.SafeRelease(mediaSession);
					mediaSession = null;
				}
			}
		}

		private static IMFMediaSource CreateMediaSource(Uri mediaUri)
		{
			IMFSourceResolver pSourceResolver;
			MFExtern.MFCreateSourceResolver(out pSourceResolver);

			using (new COMWrapper(pSourceResolver))
			{
				MFObjectType ObjectType;
				object temp;
				// Resolves the absolute URI synchronously; the cast throws if the resolved object
				// is not a media source.
				pSourceResolver.CreateObjectFromURL(mediaUri.AbsoluteUri, MFResolution.MediaSource, null, out ObjectType, out temp);
				return (IMFMediaSource)temp;
			}
		}

		private IMFTopology CreateTopology()
		{
			IMFTopology pTopology = null;
			try
			{
				MFExtern.MFCreateTopology(out pTopology);
				IMFPresentationDescriptor sourcePD;
				mediaSource.CreatePresentationDescriptor(out sourcePD);
				using (new COMWrapper(sourcePD))
				{
					long nDuration;
					// MF_PD_DURATION is in 100 ns units. Example: 1,800,000,000 gives a
					// graphDuration of 180 s.
					sourcePD.GetUINT64(MFAttributesClsid.MF_PD_DURATION, out nDuration);
					graphDuration = MFTimeToSeconds(nDuration);
					int nSDs;
					sourcePD.GetStreamDescriptorCount(out nSDs);
					for (int i = 0; i < nSDs; i++)
					{
						AddBranchToPartialTopology(pTopology, sourcePD, i);
					}
					return pTopology;
				}
			}
			catch (Exception)
			{
				// If building fails, the partially built topology is released before the exception
				// is rethrown.
				COMUtil.SafeRelease(pTopology);
				throw;
			}
		}

		private void AddBranchToPartialTopology(IMFTopology topology, IMFPresentationDescriptor sourcePD, Int32 streamIndex)
		{
			bool selected;
			IMFStreamDescriptor sourceSD;
			sourcePD.GetStreamDescriptorByIndex(streamIndex, out selected, out sourceSD);
			using (new COMWrapper(sourceSD))
			{
				// Streams the source has not selected get no branch.
				if (selected)
				{
					var pSourceNode = CreateSourceStreamNode(mediaSource, sourcePD, sourceSD);
					using (new COMWrapper(pSourceNode))
					{
						var pOutputNode = CreateOutputNode(sourceSD);
						using (new COMWrapper(pOutputNode))
						{
							topology.AddNode(pSourceNode);
							topology.AddNode(pOutputNode);
							// Connects the source node's output 0 to the output node's input 0;
							// decoders are not added, since this is a partial topology for the
							// session to resolve.
							pSourceNode.ConnectOutput(0, pOutputNode, 0);
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the stream's major type to choose the renderer. Audio gets an audio renderer
		/// activate; video gets a video renderer activate created on the UI thread; any other type
		/// throws a COMException. The node is released on any failure.
		/// </summary>
		private IMFTopologyNode CreateOutputNode(IMFStreamDescriptor sourceSD)
		{
			int streamId;
			sourceSD.GetStreamIdentifier(out streamId);
			IMFMediaTypeHandler mediaTypeHandler;
			sourceSD.GetMediaTypeHandler(out mediaTypeHandler);
			using (new COMWrapper(mediaTypeHandler))
			{
				Guid majorType;
				mediaTypeHandler.GetMajorType(out majorType);
				IMFTopologyNode pNode;
				MFExtern.MFCreateTopologyNode(MFTopologyType.OutputNode, out pNode);
				try
				{
					if (MFMediaType.Audio == majorType)
					{
						IMFActivate pActivate;
						MFExtern.MFCreateAudioRendererActivate(out pActivate);
						try
						{
							pNode.SetObject(pActivate);
						}
						finally
						{
							// The local activate reference is released whether or not SetObject
							// succeeds.
							COMUtil.SafeRelease(pActivate);
						}
						audioSupported = true;
					}
					else if (MFMediaType.Video == majorType)
					{
						// We create the IMFActivate object, but don't actually activate it yet.
						CreateVideoRendererOnMainThread(pNode);
						// Marks that video exists so OnTopologyReady looks up the display control.
						videoSupported = true;
					}
					else
						throw new COMException("Unknown format", unchecked((int)0x80004005));
				}
				catch
				{
					COMUtil.SafeRelease(pNode);
					throw;
				}
				return pNode;
			}
		}

		public delegate void CreateVideoRendererOnMainThreadInvoker(IMFTopologyNode topologyNode);

		/// <summary>
		/// Marshals to the graph control's thread with a blocking Invoke, because creating the
		/// renderer reads the control's window Handle. During application shutdown it returns
		/// without attaching a renderer.
		/// </summary>
		private void CreateVideoRendererOnMainThread(IMFTopologyNode topologyNode)
		{
			if (CommonFunctions.AppShutdown)
				return;
			if (GraphControl.AsControl.InvokeRequired)
			{
				GraphControl.AsControl.Invoke(new CreateVideoRendererOnMainThreadInvoker(CreateVideoRendererOnMainThread), new object[] { topologyNode });
				return;
			}
			IMFActivate pActivate = null;
			try
			{
				MFExtern.MFCreateVideoRendererActivate(GraphControl.AsControl.Handle, out pActivate);
				topologyNode.SetObject(pActivate);
				// register events
				RegisterVideoControlEvents();
			}
			catch (Exception ex)
			{
				// Errors are logged and rethrown; the caller releases the node.
				ErrorLog.Default.WriteError(ex, "");
				throw;
			}
			finally
			{
				COMUtil.SafeRelease(pActivate);
			}
		}

		// Create an instance of an IMFTopologyNode object and add it to the topology.
		// takes mediaSource, sourcePD, sourceSD
		private static IMFTopologyNode CreateSourceStreamNode(IMFMediaSource mediaSource, IMFPresentationDescriptor sourcePD, IMFStreamDescriptor sourceSD)
		{
			IMFTopologyNode pNode = null;
			try
			{
				MFExtern.MFCreateTopologyNode(MFTopologyType.SourcestreamNode, out pNode);

				// Set the attributes for the source node, including
				//    The pointer to the source
				//    The source's presentation descriptor
				//    The source's stream  descriptor

				pNode.SetUnknown(MFAttributesClsid.MF_TOPONODE_SOURCE, mediaSource);
				pNode.SetUnknown(MFAttributesClsid.MF_TOPONODE_PRESENTATION_DESCRIPTOR, sourcePD);
				pNode.SetUnknown(MFAttributesClsid.MF_TOPONODE_STREAM_DESCRIPTOR, sourceSD);

				return pNode;
			}
			catch (Exception)
			{
				COMUtil.SafeRelease(pNode);
				throw;
			}
		}

		private void videoControl_SizeChanged(object sender, EventArgs e)
		{
			SetVideoSize();
		}

		/// <summary>
		/// Shows the whole source frame (normalized 0..1) stretched across the control's full width
		/// and height. Failures are logged, not thrown.
		/// </summary>
		private void SetVideoSize()
		{
			if (videoDisplayControl == null)
				return;
            try
            {
                var destinationRect = new MFRect();
                var sourceRect = new MFVideoNormalizedRect();
                sourceRect.left = 0;
                sourceRect.right = 1;
                sourceRect.top = 0;
                sourceRect.bottom = 1;
                destinationRect.left = 0;
                destinationRect.top = 0;
                destinationRect.right = GraphControl.AsControl.Width;
                destinationRect.bottom = GraphControl.AsControl.Height;
                videoDisplayControl.SetVideoPosition(sourceRect, destinationRect);
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "videoControl_SizeChanged");
            }
		}
		private void RegisterVideoControlEvents()
		{
			// The flag keeps SizeChanged from being subscribed twice.
			if (!videoEventsRegistered)
			{
				GraphControl.AsControl.SizeChanged += videoControl_SizeChanged;
				videoEventsRegistered = true;
			}
		}
		private void UnRegisterVideoControlEvents()
		{
			if (videoEventsRegistered)
			{
				GraphControl.AsControl.SizeChanged -= videoControl_SizeChanged;
				videoEventsRegistered = false;
			}
		}

        #region IDisposable Members

         

        protected override void Dispose(bool disposing)
        {
            // After the first call the disposed flag makes later calls return at once.
            if (disposed)
                return;
            base.Dispose(disposing);
            // The control's event is unsubscribed only on explicit disposal.
            if (disposing)
                UnRegisterVideoControlEvents();
			try
			{
				// A non-null closeEvent means session teardown has not yet completed; teardown
				// runs on both disposal paths and its errors are logged.
				if (closeEvent != null)
				{
					CloseSession();
					closeEvent.Close();
					closeEvent = null;
				}
				if (topologyReadyEvent != null)
				{
					topologyReadyEvent.Close();
					topologyReadyEvent = null;
				}
			}
			catch (Exception ex)
			{
				ErrorLog.Default.WriteError(ex, "Dispose");
			}
        }

        #endregion
    }
}
