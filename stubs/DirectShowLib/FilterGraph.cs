// Stands in for DirectShowLib's FilterGraph (the DirectShow filter graph manager; not served on NuGet). No
// DirectShow filters or renderers exist here, so the graph plays silently: rendering a file accepts any local
// media file TagLib# can read (its duration comes from the file's tags and headers) or a web address (duration
// unknown), and the graph then keeps the playing position by the clock while it runs, seeks, pauses and stops,
// and queues EC_COMPLETE for the notify window when the position reaches the stop time. There is no video
// renderer, so the video interfaces answer E_NOINTERFACE as for a graph without video.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace DirectShowLib
{
    public class FilterGraph : IGraphBuilder, IMediaControl, IMediaEventEx, IMediaSeeking, IVideoWindow, IBasicVideo, IBasicAudio
    {
        private const int S_OK = 0;
        private const int S_FALSE = 1;
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        private const int E_ABORT = unchecked((int)0x80004004);
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_INVALIDARG = unchecked((int)0x80070057);
        private const int VFW_E_NOT_FOUND = unchecked((int)0x80040216);
        private const int VFW_E_CANNOT_RENDER = unchecked((int)0x80040218);
        private const int VFW_E_UNSUPPORTED_STREAM = unchecked((int)0x8004022F);

        private const long UnitsPerMillisecond = 10000;

        private static readonly AMSeekingSeekingCapabilities SeekingCapabilities =
            AMSeekingSeekingCapabilities.CanSeekAbsolute | AMSeekingSeekingCapabilities.CanGetDuration;

        private enum GraphState { Stopped, Paused, Running }

        private readonly object sync = new object();
        private readonly List<IBaseFilter> filters = new List<IBaseFilter>();
        private readonly Queue<EventCode> events = new Queue<EventCode>();

        private bool rendered;
        private long duration;
        private long stopPosition;
        private GraphState state = GraphState.Stopped;
        // The position at markTime; while running the position moves on from there with the clock.
        private long markPosition;
        private DateTime markTime;
        private bool completeQueued;
        private System.Threading.Timer completionTimer;

        private IntPtr notifyWindow;
        private int notifyMessage;
        private IntPtr notifyInstance;

        private int volume;

        #region IGraphBuilder

        /// <summary>
        /// The filter is only kept in the list and pName is ignored. The real graph manager gives
        /// each added filter a name and joins it to the graph, but here nothing connects to it or
        /// plays through it.
        /// </summary>
        public int AddFilter(IBaseFilter pFilter, string pName)
        {
            lock (sync)
            {
                filters.Add(pFilter);
            }
            return S_OK;
        }

        public int RemoveFilter(IBaseFilter pFilter)
        {
            lock (sync)
            {
                filters.Remove(pFilter);
            }
            return S_OK;
        }

        /// <summary>
        /// No source filter here has output pins to render.
        /// </summary>
        public int Render(IPin ppinOut)
        {
            return VFW_E_CANNOT_RENDER;
        }

        public int RenderFile(string lpcwstrFile, string lpcwstrPlayList)
        {
            if (string.IsNullOrEmpty(lpcwstrFile))
                return E_INVALIDARG;

            long mediaDuration;
            Uri uri;
            if (Uri.TryCreate(lpcwstrFile, UriKind.Absolute, out uri) && !uri.IsFile)
            {
                // A stream's length is known only once it plays; the graph reports 0.
                mediaDuration = 0;
            }
            else
            {
                string path = uri != null && uri.IsFile ? uri.LocalPath : lpcwstrFile;
                if (!File.Exists(path))
                    return VFW_E_NOT_FOUND;
                if (!TryReadDuration(path, out mediaDuration))
                    return VFW_E_UNSUPPORTED_STREAM;
            }

            lock (sync)
            {
                duration = mediaDuration;
                stopPosition = mediaDuration;
                markPosition = 0;
                markTime = DateTime.UtcNow;
                rendered = true;
            }
            return S_OK;
        }

        /// <summary>
        /// The media's length from its tags and headers, in 100-nanosecond units. A file TagLib#
        /// can read but that states no length is taken as 128 kbit/s audio.
        /// </summary>
        private static bool TryReadDuration(string path, out long mediaDuration)
        {
            mediaDuration = 0;
            try
            {
                using (TagLib.File file = TagLib.File.Create(path))
                {
                    if (file.Properties != null && file.Properties.Duration > TimeSpan.Zero)
                    {
                        mediaDuration = file.Properties.Duration.Ticks;
                        return true;
                    }
                }
            }
            catch (TagLib.UnsupportedFormatException)
            {
                return false;
            }
            catch (TagLib.CorruptFileException)
            {
                return false;
            }
            // Example of the fallback: a 1,600,000-byte file gives 1,600,000 × 8 × 10,000,000 /
            // 128,000 = 1,000,000,000 units, or 100 seconds. A real graph gets the length from its
            // filters instead.
            long bytes = new FileInfo(path).Length;
            mediaDuration = bytes * 8 * TimeSpan.TicksPerSecond / 128000;
            return true;
        }

        #endregion

        #region IMediaControl

        public int Run()
        {
            lock (sync)
            {
                if (state != GraphState.Running)
                {
                    markPosition = CurrentPosition();
                    markTime = DateTime.UtcNow;
                    state = GraphState.Running;
                }
                ScheduleCompletion();
            }
            return S_OK;
        }

        public int Pause()
        {
            lock (sync)
            {
                Freeze(GraphState.Paused);
            }
            return S_OK;
        }

        public int Stop()
        {
            lock (sync)
            {
                Freeze(GraphState.Stopped);
            }
            return S_OK;
        }

        private void Freeze(GraphState newState)
        {
            markPosition = CurrentPosition();
            markTime = DateTime.UtcNow;
            state = newState;
            CancelCompletion();
        }

        #endregion

        #region IMediaEventEx

        public int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout)
        {
            lParam1 = IntPtr.Zero;
            lParam2 = IntPtr.Zero;
            lock (sync)
            {
                if (events.Count == 0 && msTimeout != 0)
                    Monitor.Wait(sync, msTimeout < 0 ? Timeout.Infinite : msTimeout);
                if (events.Count == 0)
                {
                    lEventCode = 0;
                    return E_ABORT;
                }
                lEventCode = events.Dequeue();
                return S_OK;
            }
        }

        /// <summary>
        /// This always returns S_OK because every event queued here has zero parameters. In
        /// DirectShow this call frees the memory that some event parameters hold.
        /// </summary>
        public int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2)
        {
            return S_OK;
        }

        public int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData)
        {
            lock (sync)
            {
                notifyWindow = hwnd;
                notifyMessage = lMsg;
                notifyInstance = lInstanceData;
            }
            return S_OK;
        }

        #endregion

        #region IMediaSeeking

        /// <summary>
        /// A rendered graph can seek to any position and knows its duration.
        /// </summary>
        public int CheckCapabilities(ref AMSeekingSeekingCapabilities pCapabilities)
        {
            AMSeekingSeekingCapabilities supported = rendered ? SeekingCapabilities : AMSeekingSeekingCapabilities.None;
            AMSeekingSeekingCapabilities asked = pCapabilities;
            pCapabilities = asked & supported;
            if (pCapabilities == asked)
                return S_OK;
            return pCapabilities == AMSeekingSeekingCapabilities.None ? E_FAIL : S_FALSE;
        }

        public int SetTimeFormat(Guid pFormat)
        {
            return pFormat == TimeFormat.MediaTime ? S_OK : E_NOTIMPL;
        }

        public int GetDuration(out long pDuration)
        {
            lock (sync)
            {
                pDuration = duration;
            }
            return S_OK;
        }

        public int GetPositions(out long pCurrent, out long pStop)
        {
            lock (sync)
            {
                pCurrent = CurrentPosition();
                pStop = stopPosition;
            }
            return S_OK;
        }

        public int SetPositions(long pCurrent, AMSeekingSeekingFlags dwCurrentFlags, long pStop, AMSeekingSeekingFlags dwStopFlags)
        {
            lock (sync)
            {
                if ((dwStopFlags & AMSeekingSeekingFlags.AbsolutePositioning) != 0)
                    stopPosition = Math.Max(0, pStop);
                if ((dwCurrentFlags & AMSeekingSeekingFlags.AbsolutePositioning) != 0)
                {
                    markPosition = Math.Max(0, pCurrent);
                    markTime = DateTime.UtcNow;
                    completeQueued = false;
                }
                if (state == GraphState.Running)
                    ScheduleCompletion();
            }
            return S_OK;
        }

        /// <summary>
        /// While running, the position moves on with the clock up to the stop position (without a
        /// known stop position it keeps moving).
        /// </summary>
        private long CurrentPosition()
        {
            if (state != GraphState.Running)
                return markPosition;
            long position = markPosition + (DateTime.UtcNow - markTime).Ticks;
            return stopPosition > 0 ? Math.Min(position, stopPosition) : position;
        }

        #endregion

        #region End of stream

        private void ScheduleCompletion()
        {
            CancelCompletion();
            if (stopPosition <= 0 || completeQueued)
                return;
            long remaining = Math.Max(0, stopPosition - CurrentPosition());
            // The wait is rounded up by one millisecond so the timer does not fire before the stop
            // time: 25,000,005 units left give 2,500 + 1 = 2,501 ms. In DirectShow, EC_COMPLETE
            // comes from the renderers reaching the end of the stream, not from a timer.
            completionTimer = new System.Threading.Timer(OnCompletionTimer, null, remaining / UnitsPerMillisecond + 1, Timeout.Infinite);
        }

        private void CancelCompletion()
        {
            if (completionTimer != null)
            {
                completionTimer.Dispose();
                completionTimer = null;
            }
        }

        private void OnCompletionTimer(object state)
        {
            IntPtr window;
            int message;
            IntPtr instance;
            lock (sync)
            {
                if (this.state != GraphState.Running || completeQueued)
                    return;
                if (CurrentPosition() < stopPosition)
                {
                    // The timer came a little early.
                    ScheduleCompletion();
                    return;
                }
                completeQueued = true;
                events.Enqueue(EventCode.Complete);
                Monitor.PulseAll(sync);
                window = notifyWindow;
                message = notifyMessage;
                instance = notifyInstance;
            }
            if (window != IntPtr.Zero)
                PostNotify(window, message, instance);
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// On Windows the message is posted to the window. Elsewhere there is no Windows message
        /// queue, so the message is handed to the window control's message handler on its thread.
        /// </summary>
        private static void PostNotify(IntPtr window, int message, IntPtr instance)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                PostMessage(window, message, IntPtr.Zero, instance);
                return;
            }
            Control control = Control.FromHandle(window);
            if (control == null || control.IsDisposed || !control.IsHandleCreated)
                return;
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { typeof(Message).MakeByRefType() }, null);
            control.BeginInvoke(new MethodInvoker(() =>
            {
                if (!control.IsDisposed)
                    wndProc.Invoke(control, new object[] { Message.Create(window, message, IntPtr.Zero, instance) });
            }));
        }

        #endregion

        #region IVideoWindow, IBasicVideo: no video renderer in the graph

        public int put_WindowStyle(WindowStyle windowStyle)
        {
            return E_NOINTERFACE;
        }

        public int put_Visible(OABool visible)
        {
            return E_NOINTERFACE;
        }

        public int get_Visible(out OABool visible)
        {
            visible = OABool.False;
            return E_NOINTERFACE;
        }

        public int put_Owner(IntPtr owner)
        {
            return E_NOINTERFACE;
        }

        public int put_MessageDrain(IntPtr drain)
        {
            return E_NOINTERFACE;
        }

        public int SetWindowForeground(OABool focus)
        {
            return E_NOINTERFACE;
        }

        public int SetWindowPosition(int left, int top, int width, int height)
        {
            return E_NOINTERFACE;
        }

        public int SetDestinationPosition(int left, int top, int width, int height)
        {
            return E_NOINTERFACE;
        }

        public int GetVideoSize(out int pWidth, out int pHeight)
        {
            pWidth = 0;
            pHeight = 0;
            return E_NOINTERFACE;
        }

        #endregion

        #region IBasicAudio: the silent audio renderer keeps the volume it is given

        /// <summary>
        /// The volume in hundredths of a decibel, from -10000 (silence) to 0 (full).
        /// </summary>
        public int put_Volume(int lVolume)
        {
            if (lVolume < -10000 || lVolume > 0)
                return E_INVALIDARG;
            volume = lVolume;
            return S_OK;
        }

        #endregion
    }
}
