using PortableDeviceApiLib;

namespace Solbenex.Components.Device
{
    public delegate void OnWpdEvent(IPortableDeviceValues pEventParameters);

    /// <summary>
    /// Receives the events of the devices it is advised to and hands each event's parameters on.
    /// </summary>
    public class WpdEventCallback : IPortableDeviceEventCallback
    {
        private readonly OnWpdEvent onEvent;

        public WpdEventCallback(OnWpdEvent onEvent)
        {
            this.onEvent = onEvent;
        }

        public void OnEvent(IPortableDeviceValues pEventParameters)
        {
            onEvent(pEventParameters);
        }
    }
}
