// Stands in for MediaFoundation.NET's MFExtern (the Media Foundation platform functions; not served on NuGet).
// No Media Foundation pipeline exists here: MFStartup and MFShutdown are accepted, and every function that
// would create a session, source, topology or renderer throws a COMException carrying E_NOTIMPL, which is
// how a failing Media Foundation call reaches the code.
using System;
using System.Runtime.InteropServices;

namespace MediaFoundation
{
    public static class MFExtern
    {
        private const int E_NOTIMPL = unchecked((int)0x80004001);

        public static void MFStartup(int version, MFStartup dwFlags)
        {
        }

        public static void MFShutdown()
        {
        }

        public static void MFCreateMediaSession(IMFAttributes pConfiguration, out IMFMediaSession ppMediaSession)
        {
            ppMediaSession = null;
            throw NotAvailable();
        }

        public static void MFCreateSourceResolver(out IMFSourceResolver ppISourceResolver)
        {
            ppISourceResolver = null;
            throw NotAvailable();
        }

        public static void MFCreateTopology(out IMFTopology ppTopo)
        {
            ppTopo = null;
            throw NotAvailable();
        }

        public static void MFCreateTopologyNode(MFTopologyType nodeType, out IMFTopologyNode ppNode)
        {
            ppNode = null;
            throw NotAvailable();
        }

        public static void MFCreateAudioRendererActivate(out IMFActivate ppActivate)
        {
            ppActivate = null;
            throw NotAvailable();
        }

        public static void MFCreateVideoRendererActivate(IntPtr hwndVideo, out IMFActivate ppActivate)
        {
            ppActivate = null;
            throw NotAvailable();
        }

        public static void MFGetService(object punkObject, Guid guidService, Guid riid, out object ppvObject)
        {
            ppvObject = null;
            throw NotAvailable();
        }

        private static COMException NotAvailable()
        {
            return new COMException("Media Foundation is not available.", E_NOTIMPL);
        }
    }
}
