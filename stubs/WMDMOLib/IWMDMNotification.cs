// Stand-in for the native WMDM COM interface IWMDMNotification (the callback WMDM calls on device arrival and
// removal), which WmdmDeviceManager holds by pointer. It is never called, so it has no members.
public struct IWMDMNotification
{
}
