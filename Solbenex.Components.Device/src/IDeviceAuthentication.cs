namespace Solbenex.Components.Device
{
    /// <summary>
    /// A device that lets only a signed-in user at its content.
    /// </summary>
    public interface IDeviceAuthentication
    {
        bool RequiresAuthentication { get; }
        bool IsAuthenticated { get; }
        /// <summary>
        /// Signs in and keeps the token the device hands back in AuthToken.
        /// </summary>
        void Authenticate(string username, string password);
        /// <summary>
        /// Setting a token (e.g. one kept from an earlier session) checks it with the device.
        /// </summary>
        string AuthToken { get; set; }
    }
}
