/*
 * Base for a media player that tracks a play state. While playing, it polls the current media time
 * every 100 ms on a Windows Forms timer. It raises events for state changes, time changes, end of
 * presentation and window attachment. Subclasses supply the time through GetTime and report state
 * changes through SetPlayState. The timer is created and torn down on the graph control's UI
 * thread, marshalled there with BeginInvoke when needed, and Dispose stops playback.
 */
using System;
using System.Windows.Forms;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Controls {
  public abstract class DTMediaPlayerBase {
    private const int TimerInterval = 100; //In ms

    private readonly Uri mediaUri;

    private PlayState playState;

    private Timer playTimer;

    protected bool disposed;

    /// <summary>
    /// 0 when free and 1 while UpdateTime runs, so overlapping calls are dropped.
    /// </summary>
    private int updateTimeLock;

    protected DTMediaPlayerBase(Uri mediaUri, IWndProcMessageRelay graphControl) {
      this.mediaUri = mediaUri;
      GraphControl = graphControl;
      playState = PlayState.Stopped;
    }

    public Uri MediaUri {
      get { return mediaUri; }
    }

    public PlayState PlayState {
      get { return playState; }
    }

    protected void SetPlayState(PlayState newPlayState) {
      // Only a real change touches the timer and raises PlayStateChanged, so setting the same
      // state twice does nothing.
      if (playState != newPlayState) {
        playState = newPlayState;
        switch (playState) {
          case PlayState.Stopped:
            StopTimer();
            break;
          case PlayState.Playing:
            StartTimer();
            break;
          case PlayState.Paused:
            StopTimer();
            break;
        }
        PlayStateChanged(this, new PlayStateEventArgs(playState));
      }
    }

    public double Time {
      get;
      private set;
    }

    protected IWndProcMessageRelay GraphControl {
      get;
      private set;
    }

    public event EventHandler<PlayStateEventArgs> PlayStateChanged = delegate { };

    public event EventHandler<MediaTimeEventArgs> MediaTimeChanged = delegate { };

    public event EventHandler EndOfPresentation = delegate { };

    public event EventHandler WindowAttached = delegate { };

    protected void OnEndOfPresentation() {
      EndOfPresentation(this, null);
    }

    protected void OnWindowAttached() {
      WindowAttached(this, null);
    }

    private void StartTimer() {
      // A Forms timer ticks on the thread that created it, so off-thread callers re-queue this
      // method asynchronously, and the timer may start after SetPlayState has returned.
      if (GraphControl.AsControl.InvokeRequired) {
        GraphControl.AsControl.BeginInvoke(new MethodInvoker(StartTimer));
        return;
      }
      playTimer = new Timer {Interval = TimerInterval};
      playTimer.Tick += PlayTimerCallback;
      playTimer.Start();
    }

    private void StopTimer() {
      if (playTimer == null) {
        return;
      }
      if (GraphControl.AsControl.InvokeRequired) {
        GraphControl.AsControl.BeginInvoke(new MethodInvoker(StopTimer));
        return;
      }
      playTimer.Stop();
      playTimer.Tick -= PlayTimerCallback;
      playTimer.Dispose();
      playTimer = null;
    }

    private void PlayTimerCallback(object sender, EventArgs e) {
      // Ignores a tick already queued before StopTimer cleared the field.
      if (playTimer == null) {
        return;
      }
      UpdateTime();
    }

    protected void UpdateTime() {
      // Exchange sets the flag and returns its old value atomically, and a non-zero result means
      // an update is running, so this call returns instead of waiting.
      if (System.Threading.Interlocked.Exchange(ref updateTimeLock, 1) != 0) {
        return;
      }
      try {
        double time;
        // Time and MediaTimeChanged change only when the subclass reports a time.
        if (GetTime(out time)) {
          Time = time;
          MediaTimeChanged(this, new MediaTimeEventArgs(time));
        }
      } finally {
        System.Threading.Interlocked.Exchange(ref updateTimeLock, 0);
      }
    }
  
    protected abstract bool GetTime(out double timeSeconds); 

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ~DTMediaPlayerBase() {
      Dispose(false);
    }

    protected virtual void Dispose(bool disposing) {
      if (disposed) {
        return;
      }
      disposed = true;
      if (disposing) {
        // StopTimer is also called directly because SetPlayState does nothing if the state is
        // already Stopped, and the finalizer path skips both calls.
        SetPlayState(PlayState.Stopped);
        StopTimer();
      }
    }
  }
}
