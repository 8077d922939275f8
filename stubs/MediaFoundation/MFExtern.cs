// Stands in for MediaFoundation.NET's MFExtern (the Media Foundation platform functions; not served on NuGet).
// Startup and shutdown are accepted; the session, source resolver, topology and audio renderer come from this
// stand-in's silent pipeline (MediaSession.cs, MediaSource.cs). There is no video renderer: asking the session
// for the video render service gives nothing, and creating a video renderer fails with E_NOTIMPL.
using System;
using System.Runtime.InteropServices;

namespace MediaFoundation
{
    public static class MFExtern
    {
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int MF_E_UNSUPPORTED_SERVICE = unchecked((int)0xC00D36BA);

        public static void MFStartup(int version, MFStartup dwFlags)
        {
        }

        public static void MFShutdown()
        {
        }

        public static void MFCreateMediaSession(IMFAttributes pConfiguration, out IMFMediaSession ppMediaSession)
        {
            ppMediaSession = new MediaSession();
        }

        public static void MFCreateSourceResolver(out IMFSourceResolver ppISourceResolver)
        {
            ppISourceResolver = new SourceResolver();
        }

        public static void MFCreateTopology(out IMFTopology ppTopo)
        {
            ppTopo = new Topology();
        }

        public static void MFCreateTopologyNode(MFTopologyType nodeType, out IMFTopologyNode ppNode)
        {
            ppNode = new TopologyNode();
        }

        public static void MFCreateAudioRendererActivate(out IMFActivate ppActivate)
        {
            ppActivate = new AudioRendererActivate();
        }

        public static void MFCreateVideoRendererActivate(IntPtr hwndVideo, out IMFActivate ppActivate)
        {
            ppActivate = null;
            throw new COMException("Media Foundation's video renderer is not available.", E_NOTIMPL);
        }

        /// <summary>
        /// The session's audio volume control; the topology holds no video renderer, so the video
        /// render service gives null.
        /// </summary>
        public static void MFGetService(object punkObject, Guid guidService, Guid riid, out object ppvObject)
        {
            if ((guidService == MFServices.MR_POLICY_VOLUME_SERVICE || guidService == MFServices.MR_STREAM_VOLUME_SERVICE) && punkObject is IMFMediaSession)
            {
                ppvObject = new AudioStreamVolume();
                return;
            }
            if (guidService == MFServices.MR_VIDEO_RENDER_SERVICE)
            {
                ppvObject = null;
                return;
            }
            throw new COMException("The object does not support the specified service.", MF_E_UNSUPPORTED_SERVICE);
        }
    }
}
