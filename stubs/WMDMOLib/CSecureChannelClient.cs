// Stand-in for the native CSecureChannelClient class of the WMDM SDK (the secure channel a WMDM client
// authenticates through), which WmdmDeviceManager holds by pointer. It carries no state.
public struct CSecureChannelClient
{
}
