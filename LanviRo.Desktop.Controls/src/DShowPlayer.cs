/*
 * Plays a media URI through a DirectShow filter graph and drives playback, seeking, volume and
 * optional embedded video inside the host control exposed by the message relay. The constructor
 * builds the graph, casting it to its control, event and seeking interfaces, fixes the time format
 * to 100-ns media time, reads the duration and then attaches to the control on that control's UI
 * thread. Graph events are posted as a private window message to the control's handle, relayed
 * back through OnWndProcMessage and drained in HandleGraphEvent. Most members that touch the graph
 * interfaces serialize on threadLock, and Dispose stops the graph, unhooks every handler and
 * releases the COM interfaces.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using DirectShowLib;
using System.Security.Permissions;
using Solbenex.Components.Common;
using System.Diagnostics.CodeAnalysis;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Controls {

    public class DShowPlayer: DTMediaPlayerBase, IDTMediaPlayer, IDisposable
    {
        const int WM_APP = 0x0400;                  // first message that apps can use
        /// <summary>
        /// SetNotifyWindow registers this ID with the graph, and GraphControl_OnWndProcMessage
        /// matches relayed messages against it.
        /// </summary>
        const int WM_GRAPHNOTIFY = WM_APP +0x100;  //our private message ID
        /// <summary>
        /// HRESULT that IsVideoSupported treats as "this graph has no video" rather than as an
        /// error.
        /// </summary>
        const int E_NOINTERFACE = unchecked((int)0x80004002);

        /// <summary>
        /// Guards the graph interfaces against concurrent use from the UI thread and from callers
        /// on other threads.
        /// </summary>
        private readonly object threadLock = new Object();

        //We have a reference to the filter graph. This is how everything is done.
        // Filters (classes) are added to the graph, and are connected to one another it
        // by attaching their pins together.
        private IGraphBuilder graphBuilder;
        //Media control wrapper
        private IMediaControl mediaControl;
        //For latest events
        private IMediaEventEx mediaEventEx;
        //For Seeking and time
        private IMediaSeeking mediaSeeking;
        //Video Window object wrapped from DShow
        private IVideoWindow videoWindow;
        //Audio object wrapped from DirectShow
        private IBasicAudio basicAudio;
        //Property of the video
        private IBasicVideo basicVideo;

        /// <summary>
        /// Caller-supplied length in seconds, used only as a fallback when DirectShow reports a
        /// zero duration.
        /// </summary>
        private readonly double playbackDuration;
        /// <summary>
        /// Duration in 100-ns units, fixed at construction; Seek clamps to it and uses it as the
        /// stop position.
        /// </summary>
        private readonly long dShowDuration;
        
        /// <summary>
        /// Decided once after the graph is built; it gates all video-window setup and resizing.
        /// </summary>
        private readonly bool videoSupported;
        /// <summary>
        /// Prevents subscribing the resize and move handlers twice and lets unregistering run only
        /// once.
        /// </summary>
        private bool videoEventsRegistered;
        /// <summary>
        /// Native width divided by height; it stays 0 when the height is unknown, which turns off
        /// aspect-preserving sizing.
        /// </summary>
        private double aspectRatio;

        /// <summary>
        /// Kept so the Move handler can be removed from the same form it was added to.
        /// </summary>
        private Form parentForm;

        public DShowPlayer(Uri mediaUri, double playbackDuration, IWndProcMessageRelay graphControl)
            : base(mediaUri, graphControl)
        {
            this.playbackDuration = playbackDuration;

            // Every other interface field below is a cast of this one COM object.
            graphBuilder = (IGraphBuilder)new DirectShowLib.FilterGraph();

            int hr = BuildGraph();
            // A failed build throws here, before any interface is queried.
            DsError.ThrowExceptionForHR(hr);

            // These three are hard casts because playback cannot work without them.
            mediaControl = (IMediaControl) graphBuilder;
            mediaEventEx = (IMediaEventEx) graphBuilder;
            mediaSeeking = (IMediaSeeking) graphBuilder;
            // The video and audio interfaces use 'as', so they come out null when the graph does
            // not expose them; later code checks for null.
            videoWindow = graphBuilder as IVideoWindow;
            basicVideo = graphBuilder as IBasicVideo;
            basicAudio = graphBuilder as IBasicAudio;

            // MediaTime means 100-ns units, which is what DShowTimeToSeconds and
            // SecondsToDShowTime assume.
            hr = mediaSeeking.SetTimeFormat(DirectShowLib.TimeFormat.MediaTime);
            DsError.ThrowExceptionForHR(hr);

            // Must run after mediaSeeking and playbackDuration are set, because GetDuration reads
            // both.
            dShowDuration = GetDuration();

            videoSupported = this.IsVideoSupported();
            // Clears the video window's owner; InitVideoWindow later sets it to the control handle
            // when video is supported.
            if (videoWindow != null) videoWindow.put_Owner(IntPtr.Zero);

            AttachToControl();
        }

        private void AttachToControl()
        {
            // Handle access and window ownership have to happen on the control's thread, so the
            // call is re-entered there; Invoke waits, so the constructor returns only after
            // attachment.
            if (GraphControl.AsControl.InvokeRequired)
            {
                GraphControl.AsControl.Invoke(new MethodInvoker(AttachToControl));
                return;
            }

            lock (threadLock) {
                if (graphBuilder != null) {
                    int hr;
                    try {
                        // From here on, the graph posts WM_GRAPHNOTIFY to the control whenever
                        // events are queued.
                        hr = mediaEventEx.SetNotifyWindow(GraphControl.AsControl.Handle, WM_GRAPHNOTIFY, IntPtr.Zero);
                        DsError.ThrowExceptionForHR(hr);
                        GraphControl.OnWndProcMessage += GraphControl_OnWndProcMessage;

                        if (videoSupported) {
                            InitVideoWindow();
                        }
                    }
                    catch (Exception ex) {
                        // Failures are logged and swallowed, so the player still exists but may
                        // lack event notification or an attached video window.
                        ErrorLog.Default.WriteError(ex, "");
                    }
                }
            }            
        }

        private int BuildGraph()
        {
            int hr = 0;

            // Local files are passed as a file-system path, and any other URI as its absolute
            // string.
            string mediaFilePath = this.MediaUri.IsFile ? this.MediaUri.LocalPath : MediaUri.AbsoluteUri;
            // use the high perf ASF filter where possible
            bool usedHighPerfFilter = PathUtility.GetMediaType(System.IO.Path.GetExtension(mediaFilePath)) == MediaType.Audio;

            // For an extension that PathUtility classifies as audio, the ASF reader is tried
            // first; if it returns a negative HRESULT, RenderFile runs instead and its result is
            // returned.
            if (usedHighPerfFilter)
                hr = RenderUsingAsfFilter(graphBuilder, mediaFilePath);
            
            if (!usedHighPerfFilter || hr < 0)
                hr = graphBuilder.RenderFile(mediaFilePath, null);

            return hr;
        }

        /// <summary>
        /// Called only when videoSupported is true, which guarantees that videoWindow and
        /// basicVideo are non-null.
        /// </summary>
        private void InitVideoWindow()
        {
            int hr;

            // Set the video window to be a part of the main app window
            hr = videoWindow.put_Owner(GraphControl.AsControl.Handle);
            DsError.ThrowExceptionForHR(hr);

            // Set the video window style
            hr = videoWindow.put_WindowStyle(WindowStyle.Child | WindowStyle.ClipChildren | WindowStyle.ClipSiblings);
            DsError.ThrowExceptionForHR(hr);

            // Mouse and keyboard messages sent to the video window are forwarded to the control.
            hr = videoWindow.put_MessageDrain(GraphControl.AsControl.Handle);
            DsError.ThrowExceptionForHR(hr);

            hr = videoWindow.SetWindowForeground(OABool.False);
            DsError.ThrowExceptionForHR(hr);

            int width, height;
            hr = basicVideo.GetVideoSize(out width, out height);
            DsError.ThrowExceptionForHR(hr);

            // For example, 640x480 gives 1.333; a zero height gives 0, and SetVideoWindowPositions
            // then skips letterboxing.
            aspectRatio = (height > 0) ? ((double)width / (double)height) : 0;

            hr = SetVideoWindowPositions();
            DsError.ThrowExceptionForHR(hr);

            RegisterVideoControlEvents();
        }

        #region IDTMediaPlayer Members

        public double Duration
        {
            // Converts the stored 100-ns duration to seconds.
            get { return DShowTimeToSeconds(dShowDuration); }
        }

        public void Play()
        {
            int hr;

            lock (threadLock) {
                if (mediaControl != null) {
                    hr = mediaControl.Run();
                    DsError.ThrowExceptionForHR(hr);
                }
            }
            // The state changes only after Run succeeds; a failing HRESULT throws and leaves the
            // state as it was.
            SetPlayState(PlayState.Playing);
        }
        public void Pause()
        {
            int hr;

            lock (threadLock)
            {
                hr = mediaControl.Pause();
                DsError.ThrowExceptionForHR(hr);
            }

            // Set after the graph pause succeeds, in the same way as Play.
            SetPlayState(PlayState.Paused);
        }
        public void Seek(double seekTime)
        {
            lock (threadLock) {
                if (mediaSeeking != null) {
                    // Clamps into [0, duration]: asking for 500 s of a 300 s clip gives
                    // 3,000,000,000 units, and a negative time gives 0.
                    long dShowSeekTime = DShowPlayer.SecondsToDShowTime(seekTime);
                    dShowSeekTime = Math.Min(dShowSeekTime, dShowDuration);
                    dShowSeekTime = Math.Max(dShowSeekTime, 0);

                    // The stop position is always the full duration, so playback runs on to the
                    // end after a seek.
                    int hr = mediaSeeking.SetPositions(
                        dShowSeekTime, AMSeekingSeekingFlags.AbsolutePositioning,
                        dShowDuration, AMSeekingSeekingFlags.AbsolutePositioning
                        );
                    DsError.ThrowExceptionForHR(hr);
                    // While playing, the position is not pushed out here; otherwise UpdateTime
                    // runs once right after the jump.
                    if (PlayState != PlayState.Playing) {
                        UpdateTime();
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

        /// <summary>
        /// Pauses first, so the clip ends up parked at zero rather than playing from the start.
        /// </summary>
        public void Reset()
        {
            this.Pause();
            Seek(0);
        }

        public void SetVolume(int newVolume)
        {
            lock (threadLock) {
                if (basicAudio != null) {
                    // Converts the 0–100 value to the scale put_Volume takes; audio-less graphs
                    // skip this silently.
                    int dShowVolume = PlayerUtil.LinearZero100ToDShow(newVolume);
                    int hr = basicAudio.put_Volume(dShowVolume);
                }
            }
        }

        /// <summary>
        /// Forwards subscriptions to the private fsLost event; the Synchronized accessors lock on
        /// the instance.
        /// </summary>
        public event EventHandler FullScreenLost
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { fsLost += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { fsLost -= value; }
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "DirectShowLib.IVideoWindow.put_FullScreenMode(DirectShowLib.OABool)")]
        public void SetFullScreenMode(bool fullScreenMode)
        {
            // The flag itself is ignored; with video, the call only refits the picture to the
            // control's current size.
            if (!videoSupported) return;

            SetVideoWindowPositions();
        }

        public bool CanSeek()
        {
            bool isSeekingSupported = false;
            lock (threadLock) {
                // Both capabilities are requested together; CheckCapabilities returns 0 (S_OK)
                // only when all of them are present.
                AMSeekingSeekingCapabilities capsPtr = AMSeekingSeekingCapabilities.CanSeekAbsolute | AMSeekingSeekingCapabilities.CanGetDuration;
                int hr = 0;

                if (mediaSeeking != null) {
                    hr = mediaSeeking.CheckCapabilities(ref capsPtr);
                }

                // Because hr starts at 0, this also yields true when mediaSeeking is null.
                isSeekingSupported = hr == 0;
            }
            return isSeekingSupported;
        }

        public bool CanSetFullScreen()
        {
            // Full-screen mode is always reported as unavailable.
            return false;
        }

        #endregion

        /// <summary>
        /// For example, if DirectShow reports 0 and playbackDuration is 12.5 s, the result is
        /// 125,000,000.
        /// </summary>
        private long GetDuration()
        {
            long dShowDuration = 0;
            lock (threadLock) {
                if (mediaSeeking != null) {
                    // get the DirectShow duration
                    mediaSeeking.GetDuration(out dShowDuration);

                    // if it's 0, then use our duration
                    if (dShowDuration == 0) {
                        dShowDuration = DShowPlayer.SecondsToDShowTime(playbackDuration);
                    }
                }
            }
            return dShowDuration;
        }

        /// <summary>
        /// Used from UI event handlers: COM errors are logged rather than thrown into the event.
        /// </summary>
        private void SetVideoWindowPositionsEx()
        {
            try {
                SetVideoWindowPositions();
            }
            catch (COMException ex) {
                DTInject.Kernel.Get<IErrorLog>().WriteError(ex, "LanviRo.Desktop.Classes.videoControl_SizeChanged()");
            }
        }

        /// <summary>
        /// Stretches the video window over the whole control, then fits the picture inside it while
        /// keeping aspectRatio; it returns the last HRESULT, or 0 without a video window.
        /// </summary>
        private int SetVideoWindowPositions()
        {
            lock (threadLock) {
                int hr = 0;

                if (videoWindow != null) {
                    hr = videoWindow.SetWindowPosition(0, 0, GraphControl.AsControl.Width, GraphControl.AsControl.Height);

                    // Size the video to maintain the aspect ratio based on the Height of the parent control
                    if ((hr >= 0) && (aspectRatio > 0)) {
                        int leftMargin = 0;
                        int topMargin = 0;

                        // Tries a full-height fit first; for example, an 800x450 control with a
                        // 4:3 aspect gives width 600, so leftMargin is 100.
                        int newWidth = Convert.ToInt32(GraphControl.AsControl.Height * aspectRatio);
                        int newHeight;
                        if (newWidth < GraphControl.AsControl.Width) {
                            leftMargin = (GraphControl.AsControl.Width - newWidth) / 2;
                            newHeight = GraphControl.AsControl.Height;
                        }
                        else {
                            // Otherwise a full-width fit is used; for example, a 400x450 control
                            // with 16:9 gives height 225 and topMargin 112.
                            newWidth = GraphControl.AsControl.Width;
                            newHeight = Convert.ToInt32(GraphControl.AsControl.Width / aspectRatio);
                            topMargin = (GraphControl.AsControl.Height - newHeight) / 2;
                        }
                        hr = basicVideo.SetDestinationPosition(leftMargin, topMargin, newWidth, newHeight);
                    }
                }
                return hr;
            }
        }

        private void GraphControl_OnWndProcMessage(Message p)
        {
            // Other relayed messages are ignored.
            if (p.Msg == WM_GRAPHNOTIFY) {
                HandleGraphEvent();
            }

        }

        /// <summary>
        /// Reads the queue with a zero timeout until GetEvent stops returning 0, so it never blocks
        /// the UI thread.
        /// </summary>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        private void HandleGraphEvent()
        {
            lock (threadLock) {
                EventCode ev;
                IntPtr evParam1, evParam2;

                // Get the events from the queue
                try {
                    // Get the event from the queue. 0s wait time.
                    while (mediaEventEx != null && mediaEventEx.GetEvent(out ev, out evParam1, out evParam2, 0) == 0) {
                        // Free the event data, it's important to do this, or you will leak resources
                        mediaEventEx.FreeEventParams(ev, evParam1, evParam2);

                        // If the clip is finished playing
                        if (ev == EventCode.Complete) {
                            // Return to the start
                            SetPlayState(PlayState.Stopped);
                            // Completion sets Stopped, raises end of presentation and stops
                            // draining for this message.
                            OnEndOfPresentation();
                            break;
                        }
                        else if (ev == EventCode.FullScreenLost) {
                            // we're leaving fullscreen mode
                            fsLost(this, EventArgs.Empty);
                        }
                    }
                }
                catch (COMException ex) {
                    DTInject.Kernel.Get<IErrorLog>().WriteError(ex, "LanviRo.Desktop.Classes.HandleGraphEvent()");
                }
            }
        }

        /// <summary>
        /// Reports the current position in seconds; it returns false with 0.0 when seeking is
        /// unavailable or GetPositions fails, and the stop time is ignored.
        /// </summary>
        protected override bool GetTime(out double timeSeconds)
        {
            lock (threadLock) {
                timeSeconds = 0.0;
                bool success = false;
                // Get current time
                if (mediaSeeking != null) {
                    long curTime;
                    long stopTime;
                    int hr = mediaSeeking.GetPositions(out curTime, out stopTime);
                    if (hr >= 0) {
                        timeSeconds = DShowTimeToSeconds(curTime);
                    }
                    success = hr >= 0;
                }
                return success;
            }
        }

        private static double DShowTimeToSeconds(long dShowTime)
        {
            // 10,000,000 units make one second; for example, 25,000,000 gives 2.5 s.
            return dShowTime / 10000000.0;
        }

        private static long SecondsToDShowTime(double seconds)
        {
            // Rounds to the nearest unit; values too large for Int64 make Convert.ToInt64 throw
            // OverflowException.
            return Convert.ToInt64(seconds * 10000000.0);
        }

        private void videoControl_SizeChanged(object sender, EventArgs e)
        {
            SetVideoWindowPositionsEx();
        }

        private void parentForm_Move(object sender, EventArgs e)
        {
            SetVideoWindowPositionsEx();
        }

        private void RegisterVideoControlEvents()
        {
            if (!videoEventsRegistered) {
                // Both handlers refit the picture through the logging wrapper.
                GraphControl.AsControl.SizeChanged += new EventHandler(videoControl_SizeChanged);
                // When the form moves, it may move above or below the video, which has
                // windowless rendering... need to update its z-order.
                parentForm = GraphControl.AsControl.FindForm();
                if (parentForm != null) {
                    parentForm.Move += new EventHandler(parentForm_Move);
                }
                videoEventsRegistered = true;
            }
        }

        /// <summary>
        /// Removing with a new delegate works because delegates with the same target and method
        /// compare equal.
        /// </summary>
        private void UnRegisterVideoControlEvents()
        {
            if (videoEventsRegistered) {
                GraphControl.AsControl.SizeChanged -= new EventHandler(videoControl_SizeChanged);

                if (parentForm != null)
                {
                    parentForm.Move -= new EventHandler(parentForm_Move);
                    parentForm = null;
                }
                videoEventsRegistered = false;
            }
        }

        /// <summary>
        /// Video counts as supported only when both video interfaces exist and get_Visible
        /// succeeds; E_NOINTERFACE means no video, and any other failure throws.
        /// </summary>
        private bool IsVideoSupported()
        {
            if (this.videoWindow == null || this.basicVideo == null)
            {
                return false;
            }

            OABool videoVisible = OABool.False;
            int hr = this.videoWindow.get_Visible(out videoVisible);

            if (hr < 0) {
                if (hr == E_NOINTERFACE) {
                    return false;
                }
                DsError.ThrowExceptionForHR(hr);
            }

            return true;
        }

        /// <summary>
        /// Adds a Windows Media ASF reader, loads the path into it and renders its output pins; if
        /// loading fails, the filter is removed so the RenderFile fallback starts from the graph as
        /// it was.
        /// </summary>
        private static int RenderUsingAsfFilter(IGraphBuilder graphBuilder, string mediaFilePath)
        {
            // Make an ASF file source
            IBaseFilter fileSourceFilter = (IBaseFilter)new WMAsfReader();
            int hr = graphBuilder.AddFilter(fileSourceFilter, "WMAsfReader");
            if (hr < 0) return hr;

            IFileSourceFilter filterAsFileSource = (IFileSourceFilter)fileSourceFilter;

            // load the file into the filter
            hr = filterAsFileSource.Load(mediaFilePath, null);
            if (hr < 0) {
                // Loading failed, take the filter out of the graph again
                graphBuilder.RemoveFilter(fileSourceFilter);
                return hr;
            }

            return RenderOutputPins(graphBuilder, fileSourceFilter);
        }

        /// <summary>
        /// Renders all output pins on the specified source filter.
        /// </summary>
        /// <param name="graphBuilder">The IGraphBuilder that contains the filter.</param>
        /// <param name="vSource">The filter to render.</param>
        /// <returns>S_OK on success.</returns>
        public static int RenderOutputPins(IGraphBuilder graphBuilder, IBaseFilter vSource)
        {
            IEnumPins pinEnum;
            // One slot only, because Next below fetches a single pin per call.
            IPin[] pins = new IPin[1];

            // Get the filter's pin enumerator
            int hr = vSource.EnumPins(out pinEnum);
            if (hr < 0) return hr;

            try {
                // Walk the pins one by one
                while (pinEnum.Next(1, pins, IntPtr.Zero) == 0) {
                    PinDirection pinDir;

                    // Get the pin direction
                    hr = pins[0].QueryDirection(out pinDir);
                    if (hr < 0) return hr;

                    // An output pin?
                    if (pinDir == PinDirection.Output) {
                        // Render the pin
                        hr = graphBuilder.Render(pins[0]);
                    }

                    // Each pin is released once it has been examined, whether or not it was
                    // rendered.
                    Marshal.ReleaseComObject(pins[0]);

                    // If failed, no use to continue.
                    if (hr < 0) {
                        return hr;
                    }
                }
            }
            finally {
                // The enumerator is released on every exit path, including the early returns.
                Marshal.ReleaseComObject(pinEnum);
            }
            return 0;
        }

        /// <summary>
        /// Teardown order is to unhook handlers, hide and disown the video window, stop
        /// notifications, release the interfaces and finally the graph; COM errors are logged
        /// rather than thrown.
        /// </summary>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        private void CloseGraph()
        {
            lock (threadLock) {
                try {
                    UnRegisterVideoControlEvents();
                    GraphControl.OnWndProcMessage -= GraphControl_OnWndProcMessage;

                    if (IsVideoSupported()) {
                        if (videoWindow != null) {
                            // Hiding the window and clearing its owner keeps it from staying on
                            // the control after release.
                            videoWindow.put_Visible(OABool.False);
                            videoWindow.put_Owner(IntPtr.Zero);
                        }
                    }

                    // Stops the graph posting WM_GRAPHNOTIFY to a handle that may outlive this
                    // player.
                    mediaEventEx.SetNotifyWindow(IntPtr.Zero, 0, IntPtr.Zero);
                    Marshal.ReleaseComObject(mediaEventEx);
                    mediaEventEx = null;

                    Marshal.ReleaseComObject(mediaControl);
                    mediaControl = null;

                    Marshal.ReleaseComObject(mediaSeeking);
                    mediaSeeking = null;

                    if (basicAudio != null) {
                        Marshal.ReleaseComObject(basicAudio);
                        basicAudio = null;
                    }

                    if (basicVideo != null) {
                        Marshal.ReleaseComObject(basicVideo);
                        basicVideo = null;
                    }

                    if (videoWindow != null) {
                        Marshal.ReleaseComObject(videoWindow);
                        videoWindow = null;
                    }

                    // Release DirectShow interfaces
                    int hr = Marshal.ReleaseComObject(graphBuilder);
                    while (hr > 0) {
                        hr = Marshal.ReleaseComObject(graphBuilder);
                    }
                    graphBuilder = null;
                }
                catch (COMException ex) {
                    DTInject.Kernel.Get<IErrorLog>().WriteError(ex, "LanviRo.Desktop.Classes.CloseGraph()");
                }
            }
        }

        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        protected override void Dispose(bool disposing)
        {
            // Returns early once disposal has already happened, so repeated calls do nothing.
            if (disposed) return;
            base.Dispose(disposing);
            
            if (disposing)
            {
                lock (threadLock)
                {
                    // Stops playback before the interfaces are released.
                    mediaControl.Stop();

                    UnRegisterVideoControlEvents();
                    CloseGraph();
                }
            }
        }

        #region Event Wrappers

        private event EventHandler fsLost = delegate { };

        #endregion

    } // end of class DShowPlayer

} //end of namespace LanviRo.Desktop.Controls
