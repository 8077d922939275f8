using System;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The account the user entered to import subscriptions from.
    /// </summary>
    public class ImportCredentialsEventArgs : EventArgs
    {
        public ImportCredentialsEventArgs(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; private set; }

        public string Password { get; private set; }
    }
}
