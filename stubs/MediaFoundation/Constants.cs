// Stands in for the Media Foundation enumerations and GUID tables that MediaFoundation.NET declares (not served
// on NuGet): the names the code uses. Nothing here talks to Media Foundation, so the enumerations carry the
// stand-in's own numbers (flags stay powers of two) and the attribute and service keys are the stand-in's own
// distinct GUIDs; only the major media types use the Windows SDK's values.
using System;

namespace MediaFoundation
{
    public enum MFStartup
    {
        Full = 0
    }

    public enum MediaEventType
    {
        MESessionTopologiesCleared,
        MESessionStarted,
        MESessionPaused,
        MESessionStopped,
        MESessionClosed,
        MESessionCapabilitiesChanged,
        MESessionTopologyStatus,
        MEEndOfPresentation
    }

    public enum MFTopoStatus
    {
        Invalid = 0,
        Ready = 100
    }

    [Flags]
    public enum MFSessionCapabilities
    {
        None = 0,
        Start = 0x1,
        Seek = 0x2,
        Pause = 0x4
    }

    [Flags]
    public enum MFSessionSetTopologyFlags
    {
        None = 0
    }

    [Flags]
    public enum MFASync
    {
        None = 0,
        FastIOProcessingCallback = 0x1
    }

    public enum MFAsyncCallbackQueue
    {
        Standard = 0x1
    }

    public enum MFTopologyType
    {
        OutputNode,
        SourcestreamNode
    }

    [Flags]
    public enum MFResolution
    {
        None = 0,
        MediaSource = 0x1
    }

    public enum MFObjectType
    {
        MediaSource,
        ByteStream,
        Invalid
    }

    public static class MFAttributesClsid
    {
        public static readonly Guid MF_EVENT_TOPOLOGY_STATUS = new Guid("0ffcd5c2-c2a6-4559-b829-776c44787897");
        public static readonly Guid MF_EVENT_SESSIONCAPS = new Guid("0122d57e-3598-4f51-8737-41a69d8637d7");
        public static readonly Guid MF_PD_DURATION = new Guid("04897581-17be-4826-b2e3-7b377475e944");
        public static readonly Guid MF_TOPONODE_SOURCE = new Guid("f8bcf1c1-155d-4e40-9930-276868e65eb5");
        public static readonly Guid MF_TOPONODE_PRESENTATION_DESCRIPTOR = new Guid("407cb4c5-7435-4bb9-bc3c-1941b85e5189");
        public static readonly Guid MF_TOPONODE_STREAM_DESCRIPTOR = new Guid("3c24cb72-9a38-456f-9e6d-13a104a41191");
    }

    public static class MFServices
    {
        public static readonly Guid MR_VIDEO_RENDER_SERVICE = new Guid("a96fc390-33c0-4cce-aea5-e3536e515331");
        public static readonly Guid MR_POLICY_VOLUME_SERVICE = new Guid("c6cc5a24-12fd-47a1-b171-86b25d1da8c9");
        public static readonly Guid MR_STREAM_VOLUME_SERVICE = new Guid("f8b5fa2f-32ef-46f5-b172-1321212fb2c4");
    }

    public static class MFMediaType
    {
        /// <summary>
        /// The FOURCC 'auds' in the base media-type GUID.
        /// </summary>
        public static readonly Guid Audio = new Guid("73647561-0000-0010-8000-00AA00389B71");

        /// <summary>
        /// The FOURCC 'vids' in the base media-type GUID.
        /// </summary>
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00AA00389B71");
    }
}
