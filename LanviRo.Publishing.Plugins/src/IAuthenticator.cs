using System.Windows.Forms;

namespace LanviRo.Publishing.Plugins
{
    public enum PublishingAuthenticationType
    {
        UsernamePassword,
        Custom
    }

    /// <summary>
    /// Signs in to a publishing service, either with a user name and password or by the service's
    /// own means (Custom).
    /// </summary>
    public interface IAuthenticator
    {
        PublishingAuthenticationType SupportedAuthentication { get; }

        /// <summary>
        /// True while no sign-in has succeeded.
        /// </summary>
        bool AuthenticatedRequired();

        /// <summary>
        /// Throws when the service refuses the sign-in or cannot be reached.
        /// </summary>
        void AuthenticateWithUsernamePassword(string username, string password);

        /// <summary>
        /// Returns whether the sign-in succeeded.
        /// </summary>
        bool AuthenticateCustom(IWin32Window owner);
    }
}
