// Stands in for the Media Foundation media session, its events and its presentation clock (Windows' playback
// pipeline; MediaFoundation.NET is not served on NuGet). No decoders or renderers exist here, so the session
// plays silently: it answers SetTopology, Start, Pause, Stop and Close with the session events Media Foundation
// sends, delivered through BeginGetEvent on a pool thread, keeps the presentation time by the clock, and sends
// MEEndOfPresentation when the time reaches the source's duration.
using System;
using System.Collections.Generic;
using System.Threading;

namespace MediaFoundation
{
    internal sealed class MediaSession : IMFMediaSession
    {
        private enum SessionState { Stopped, Paused, Running }

        private readonly object sync = new object();
        private readonly Queue<MediaEvent> events = new Queue<MediaEvent>();
        private readonly PresentationClock clock;
        private IMFAsyncCallback waitingCallback;
        private object waitingState;
        private bool shutDown;
        private long duration;
        private SessionState state = SessionState.Stopped;
        private Timer endTimer;

        public MediaSession()
        {
            clock = new PresentationClock(this);
        }

        /// <summary>
        /// A second call before the first is answered replaces the waiting callback here, and the
        /// first callback then never gets an event; Media Foundation rejects such a call with an
        /// error instead.
        /// </summary>
        public void BeginGetEvent(IMFAsyncCallback pCallback, object o)
        {
            lock (sync)
            {
                waitingCallback = pCallback;
                waitingState = o;
                DispatchNext();
            }
        }

        public void EndGetEvent(IMFAsyncResult pResult, out IMFMediaEvent ppEvent)
        {
            ppEvent = ((AsyncResult)pResult).Event;
        }

        /// <summary>
        /// The topology is resolved at once; the session then reports it ready and that it can
        /// start, seek and pause.
        /// </summary>
        public void SetTopology(MFSessionSetTopologyFlags dwSetTopologyFlags, IMFTopology pTopology)
        {
            var topology = (Topology)pTopology;
            lock (sync)
            {
                duration = topology.Duration;
                Queue(new MediaEvent(MediaEventType.MESessionCapabilitiesChanged, MFAttributesClsid.MF_EVENT_SESSIONCAPS, (int)Capabilities));
                Queue(new MediaEvent(MediaEventType.MESessionTopologyStatus, MFAttributesClsid.MF_EVENT_TOPOLOGY_STATUS, (int)MFTopoStatus.Ready));
            }
        }

        /// <summary>
        /// An empty start position goes on from where the presentation is.
        /// </summary>
        public void Start(Guid pguidTimeFormat, Misc.PropVariant pvarStartPosition)
        {
            lock (sync)
            {
                long position = pvarStartPosition != null && pvarStartPosition.Value is long
                    ? (long)pvarStartPosition.Value
                    : clock.Position;
                clock.Set(Math.Max(0, duration > 0 ? Math.Min(position, duration) : position), true);
                state = SessionState.Running;
                ScheduleEnd();
                Queue(new MediaEvent(MediaEventType.MESessionStarted));
            }
        }

        public void Pause()
        {
            lock (sync)
            {
                clock.Set(clock.Position, false);
                state = SessionState.Paused;
                CancelEnd();
                Queue(new MediaEvent(MediaEventType.MESessionPaused));
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                clock.Set(0, false);
                state = SessionState.Stopped;
                CancelEnd();
                Queue(new MediaEvent(MediaEventType.MESessionStopped));
            }
        }

        public void Close()
        {
            lock (sync)
            {
                clock.Set(clock.Position, false);
                state = SessionState.Stopped;
                CancelEnd();
                Queue(new MediaEvent(MediaEventType.MESessionClosed));
            }
        }

        /// <summary>
        /// After shutdown the other methods still succeed here and only their events are dropped;
        /// Media Foundation's session fails every later call with MF_E_SHUTDOWN.
        /// </summary>
        public void Shutdown()
        {
            lock (sync)
            {
                CancelEnd();
                shutDown = true;
                waitingCallback = null;
                events.Clear();
            }
        }

        public void GetClock(out IMFClock ppClock)
        {
            ppClock = clock;
        }

        public void GetSessionCapabilities(out MFSessionCapabilities pdwCaps)
        {
            pdwCaps = Capabilities;
        }

        private MFSessionCapabilities Capabilities
        {
            get { return MFSessionCapabilities.Start | MFSessionCapabilities.Pause | (duration > 0 ? MFSessionCapabilities.Seek : MFSessionCapabilities.None); }
        }

        private void ScheduleEnd()
        {
            CancelEnd();
            if (duration <= 0)
                return;
            long remaining = Math.Max(0, duration - clock.Position);
            endTimer = new Timer(OnEnd, null, remaining / 10000 + 1, Timeout.Infinite);
        }

        private void CancelEnd()
        {
            if (endTimer != null)
            {
                endTimer.Dispose();
                endTimer = null;
            }
        }

        private void OnEnd(object unused)
        {
            lock (sync)
            {
                if (state != SessionState.Running)
                    return;
                if (clock.Position < duration)
                {
                    // The timer came a little early.
                    ScheduleEnd();
                    return;
                }
                clock.Set(duration, false);
                state = SessionState.Stopped;
                CancelEnd();
                // Only MEEndOfPresentation is sent here; Media Foundation's session follows it
                // with MESessionEnded.
                Queue(new MediaEvent(MediaEventType.MEEndOfPresentation));
            }
        }

        private void Queue(MediaEvent mediaEvent)
        {
            if (shutDown)
                return;
            events.Enqueue(mediaEvent);
            DispatchNext();
        }

        /// <summary>
        /// Hands the next event to the callback waiting for one, on a pool thread, as Media
        /// Foundation's work queue does.
        /// </summary>
        private void DispatchNext()
        {
            if (waitingCallback == null || events.Count == 0)
                return;
            IMFAsyncCallback callback = waitingCallback;
            var result = new AsyncResult(events.Dequeue(), waitingState);
            waitingCallback = null;
            waitingState = null;
            ThreadPool.QueueUserWorkItem(unused => callback.Invoke(result));
        }

        /// <summary>
        /// The session's clock: the presentation time, moving on with real time while running.
        /// </summary>
        private sealed class PresentationClock : IMFPresentationClock
        {
            private readonly MediaSession session;
            private long markPosition;
            private DateTime markTime;
            private bool running;

            public PresentationClock(MediaSession session)
            {
                this.session = session;
            }

            public long Position
            {
                get
                {
                    if (!running)
                        return markPosition;
                    long position = markPosition + (DateTime.UtcNow - markTime).Ticks;
                    return session.duration > 0 ? Math.Min(position, session.duration) : position;
                }
            }

            public void Set(long position, bool run)
            {
                markPosition = position;
                markTime = DateTime.UtcNow;
                running = run;
            }

            public void GetTime(out long phnsClockTime)
            {
                lock (session.sync)
                {
                    phnsClockTime = Position;
                }
            }
        }
    }

    internal sealed class MediaEvent : IMFMediaEvent
    {
        private readonly MediaEventType type;
        private readonly Guid valueKey;
        private readonly int value;

        public MediaEvent(MediaEventType type)
            : this(type, Guid.Empty, 0)
        {
        }

        public MediaEvent(MediaEventType type, Guid valueKey, int value)
        {
            this.type = type;
            this.valueKey = valueKey;
            this.value = value;
        }

        public void GetUINT32(Guid guidKey, out int punValue)
        {
            if (guidKey != valueKey)
                throw new System.Runtime.InteropServices.COMException("The attribute was not found.", unchecked((int)0xC00D36E6));
            punValue = value;
        }

        public void GetType(out MediaEventType pmet)
        {
            pmet = type;
        }

        /// <summary>
        /// Every event reports success in this stub; in Media Foundation an event's status carries
        /// the HRESULT of a failed operation.
        /// </summary>
        public void GetStatus(out int phrStatus)
        {
            phrStatus = 0;
        }
    }

    internal sealed class AsyncResult : IMFAsyncResult
    {
        public AsyncResult(MediaEvent mediaEvent, object state)
        {
            Event = mediaEvent;
            State = state;
        }

        public MediaEvent Event { get; private set; }

        public object State { get; private set; }
    }

    /// <summary>
    /// The volume of the silent audio renderer, per channel.
    /// </summary>
    internal sealed class AudioStreamVolume : IMFAudioStreamVolume, IMFSimpleAudioVolume
    {
        /// <summary>
        /// There are always two channels here, whatever the file holds; Media Foundation reports
        /// the stream's own channel count.
        /// </summary>
        private readonly float[] levels = { 1f, 1f };

        public void GetChannelCount(out int pdwCount)
        {
            pdwCount = levels.Length;
        }

        public void SetChannelVolume(int dwIndex, float fLevel)
        {
            if (fLevel < 0f || fLevel > 1f)
                throw new ArgumentOutOfRangeException("fLevel");
            // A channel index other than 0 or 1 throws IndexOutOfRangeException here rather than
            // the invalid-argument error Media Foundation reports.
            levels[dwIndex] = fLevel;
        }
    }
}
