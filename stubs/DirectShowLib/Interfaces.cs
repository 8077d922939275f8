// Stands in for the DirectShow COM interfaces that DirectShowLib declares (not served on NuGet): the methods
// the code calls, each returning an HRESULT (0 is S_OK, negative is a failure).
using System;

namespace DirectShowLib
{
    /// <summary>
    /// Unlike DirectShowLib's interfaces, these have no COM import attributes. They are plain .NET
    /// interfaces that FilterGraph and WMAsfReader implement directly, so casting those objects to
    /// them involves no COM.
    /// </summary>
    public interface IGraphBuilder
    {
        int AddFilter(IBaseFilter pFilter, string pName);
        int RemoveFilter(IBaseFilter pFilter);
        int Render(IPin ppinOut);
        int RenderFile(string lpcwstrFile, string lpcwstrPlayList);
    }

    public interface IMediaControl
    {
        int Run();
        int Pause();
        int Stop();
    }

    public interface IMediaEventEx
    {
        int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout);
        int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2);
        int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData);
    }

    public interface IMediaSeeking
    {
        int CheckCapabilities(ref AMSeekingSeekingCapabilities pCapabilities);
        int SetTimeFormat(Guid pFormat);
        int GetDuration(out long pDuration);
        int GetPositions(out long pCurrent, out long pStop);
        int SetPositions(long pCurrent, AMSeekingSeekingFlags dwCurrentFlags, long pStop, AMSeekingSeekingFlags dwStopFlags);
    }

    public interface IVideoWindow
    {
        int put_WindowStyle(WindowStyle windowStyle);
        int put_Visible(OABool visible);
        int get_Visible(out OABool visible);
        int put_Owner(IntPtr owner);
        int put_MessageDrain(IntPtr drain);
        int SetWindowForeground(OABool focus);
        int SetWindowPosition(int left, int top, int width, int height);
    }

    public interface IBasicVideo
    {
        int SetDestinationPosition(int left, int top, int width, int height);
        int GetVideoSize(out int pWidth, out int pHeight);
    }

    public interface IBasicAudio
    {
        int put_Volume(int lVolume);
    }

    public interface IBaseFilter
    {
        int EnumPins(out IEnumPins ppEnum);
    }

    public interface IEnumPins
    {
        int Next(int cPins, IPin[] ppPins, IntPtr pcFetched);
    }

    public interface IPin
    {
        int QueryDirection(out PinDirection pPinDir);
    }

    public interface IFileSourceFilter
    {
        int Load(string pszFileName, AMMediaType pmt);
    }

    /// <summary>
    /// A media type description; the code only passes null for it.
    /// </summary>
    public class AMMediaType
    {
    }
}
