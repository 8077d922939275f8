// Stands in for DirectShowLib's FilterGraph (the DirectShow filter graph manager; not served on NuGet). No
// DirectShow filters or renderers exist here: the graph accepts filters and control calls, but rendering a
// file or pin fails with VFW_E_CANNOT_RENDER, as DirectShow does when no filters can play a stream.
using System;
using System.Collections.Generic;

namespace DirectShowLib
{
    public class FilterGraph : IGraphBuilder, IMediaControl, IMediaEventEx, IMediaSeeking, IVideoWindow, IBasicVideo, IBasicAudio
    {
        private const int S_OK = 0;
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        private const int E_ABORT = unchecked((int)0x80004004);
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int VFW_E_CANNOT_RENDER = unchecked((int)0x80040218);

        private readonly List<IBaseFilter> filters = new List<IBaseFilter>();

        #region IGraphBuilder

        public int AddFilter(IBaseFilter pFilter, string pName)
        {
            filters.Add(pFilter);
            return S_OK;
        }

        public int RemoveFilter(IBaseFilter pFilter)
        {
            filters.Remove(pFilter);
            return S_OK;
        }

        public int Render(IPin ppinOut)
        {
            return VFW_E_CANNOT_RENDER;
        }

        public int RenderFile(string lpcwstrFile, string lpcwstrPlayList)
        {
            return VFW_E_CANNOT_RENDER;
        }

        #endregion

        #region IMediaControl

        public int Run()
        {
            return S_OK;
        }

        public int Pause()
        {
            return S_OK;
        }

        public int Stop()
        {
            return S_OK;
        }

        #endregion

        #region IMediaEventEx

        /// <summary>
        /// Nothing plays, so no event is ever queued: every call times out.
        /// </summary>
        public int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout)
        {
            lEventCode = 0;
            lParam1 = IntPtr.Zero;
            lParam2 = IntPtr.Zero;
            return E_ABORT;
        }

        public int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2)
        {
            return S_OK;
        }

        public int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData)
        {
            return S_OK;
        }

        #endregion

        #region IMediaSeeking

        /// <summary>
        /// An empty graph has none of the asked capabilities.
        /// </summary>
        public int CheckCapabilities(ref AMSeekingSeekingCapabilities pCapabilities)
        {
            pCapabilities = AMSeekingSeekingCapabilities.None;
            return E_FAIL;
        }

        public int SetTimeFormat(Guid pFormat)
        {
            return pFormat == TimeFormat.MediaTime ? S_OK : E_NOTIMPL;
        }

        public int GetDuration(out long pDuration)
        {
            pDuration = 0;
            return S_OK;
        }

        public int GetPositions(out long pCurrent, out long pStop)
        {
            pCurrent = 0;
            pStop = 0;
            return S_OK;
        }

        public int SetPositions(long pCurrent, AMSeekingSeekingFlags dwCurrentFlags, long pStop, AMSeekingSeekingFlags dwStopFlags)
        {
            return S_OK;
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

        #region IBasicAudio: no audio renderer in the graph

        public int put_Volume(int lVolume)
        {
            return E_NOTIMPL;
        }

        #endregion
    }
}
