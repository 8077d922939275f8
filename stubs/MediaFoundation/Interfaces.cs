// Stands in for the Media Foundation COM interfaces that MediaFoundation.NET declares (not served on NuGet):
// the methods the code calls. A failing call throws, as the wrapper's calls do.
using System;

namespace MediaFoundation
{
    /// <summary>
    /// IMFAttributes declares no methods here, and no other interface in this stub derives from it,
    /// unlike Media Foundation, where IMFMediaEvent, IMFActivate, IMFTopology, IMFTopologyNode and
    /// the presentation and stream descriptors all inherit from it, so none of those objects can be
    /// cast to IMFAttributes in this stub.
    /// </summary>
    public interface IMFAttributes
    {
    }

    public interface IMFActivate
    {
    }

    public interface IMFAsyncResult
    {
    }

    public interface IMFAsyncCallback
    {
        void GetParameters(out MFASync pdwFlags, out MFAsyncCallbackQueue pdwQueue);
        void Invoke(IMFAsyncResult pAsyncResult);
    }

    /// <summary>
    /// The attribute getter is declared directly on the event here, not inherited from
    /// IMFAttributes as in Media Foundation.
    /// </summary>
    public interface IMFMediaEvent
    {
        void GetUINT32(Guid guidKey, out int punValue);
        void GetType(out MediaEventType pmet);
        void GetStatus(out int phrStatus);
    }

    public interface IMFClock
    {
    }

    public interface IMFPresentationClock : IMFClock
    {
        void GetTime(out long phnsClockTime);
    }

    public interface IMFMediaSession
    {
        void BeginGetEvent(IMFAsyncCallback pCallback, object o);
        void EndGetEvent(IMFAsyncResult pResult, out IMFMediaEvent ppEvent);
        void SetTopology(MFSessionSetTopologyFlags dwSetTopologyFlags, IMFTopology pTopology);
        void Start(Guid pguidTimeFormat, Misc.PropVariant pvarStartPosition);
        void Pause();
        void Stop();
        void Close();
        void Shutdown();
        void GetClock(out IMFClock ppClock);
        void GetSessionCapabilities(out MFSessionCapabilities pdwCaps);
    }

    public interface IMFMediaSource
    {
        void CreatePresentationDescriptor(out IMFPresentationDescriptor ppPresentationDescriptor);
        void Shutdown();
    }

    public interface IMFSourceResolver
    {
        void CreateObjectFromURL(string pwszURL, MFResolution dwFlags, object pProps, out MFObjectType pObjectType, out object ppObject);
    }

    public interface IMFPresentationDescriptor
    {
        void GetUINT64(Guid guidKey, out long punValue);
        void GetStreamDescriptorCount(out int pdwDescriptorCount);
        void GetStreamDescriptorByIndex(int dwIndex, out bool pfSelected, out IMFStreamDescriptor ppDescriptor);
    }

    public interface IMFStreamDescriptor
    {
        void GetStreamIdentifier(out int pdwStreamIdentifier);
        void GetMediaTypeHandler(out IMFMediaTypeHandler ppMediaTypeHandler);
    }

    public interface IMFMediaTypeHandler
    {
        void GetMajorType(out Guid pguidMajorType);
    }

    public interface IMFTopology
    {
        void AddNode(IMFTopologyNode pNode);
    }

    public interface IMFTopologyNode
    {
        void SetUnknown(Guid guidKey, object pUnknown);
        void SetObject(object pObject);
        void ConnectOutput(int dwOutputIndex, IMFTopologyNode pDownstreamNode, int dwInputIndexOnDownstreamNode);
    }

    public interface IMFAudioStreamVolume
    {
        void GetChannelCount(out int pdwCount);
        void SetChannelVolume(int dwIndex, float fLevel);
    }

    public interface IMFSimpleAudioVolume
    {
    }
}
