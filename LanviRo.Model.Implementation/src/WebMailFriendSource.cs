using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// A web mail address book. ListFriends asks the contact service at the address the settings
    /// give, signing in with UserId and Password, and reads one contact a line, either
    /// "Name &lt;address&gt;" or a bare address.
    /// </summary>
    public abstract class WebMailFriendSource : IFriendSource
    {
        // Error codes the friend selector reads after a fetch.
        private const byte NoError = 0;
        private const byte UnableToConnectToRemoteServer = 1;
        private const byte InvalidCredentials = 2;

        private static readonly Regex contactLine = new Regex(@"^\s*(?<name>.*?)\s*<(?<id>[^>]+)>\s*$");

        private readonly string contactsAddress;

        protected WebMailFriendSource(string caption, string contactsAddress)
        {
            this.contactsAddress = contactsAddress;
            Caption = caption;
            Type = FriendSourceType.WebMail;
        }

        public string Caption { get; set; }

        public bool LoggedIn { get; set; }

        /// <summary>
        /// A web address book needs nothing installed on the computer.
        /// </summary>
        public bool Installed
        {
            get { return true; }
        }

        public string UserId { get; set; }

        public string Password { get; set; }

        public FriendSourceType Type { get; set; }

        public byte ErrorCode { get; set; }

        public Form ParentForm { get; set; }

        /// <summary>
        /// A refused sign-in sets ErrorCode 2, any other failure 1; both give an empty list.
        /// </summary>
        public IList<ISourceFriend> ListFriends()
        {
            List<ISourceFriend> friends = new List<ISourceFriend>();
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(contactsAddress);
                request.Credentials = new NetworkCredential(UserId, Password);
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Trim().Length == 0)
                            continue;

                        Match match = contactLine.Match(line);
                        friends.Add(match.Success
                            ? new SourceFriend(match.Groups["name"].Value, match.Groups["id"].Value)
                            : new SourceFriend(line.Trim(), line.Trim()));
                    }
                }
                ErrorCode = NoError;
            }
            catch (WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                bool refused = response != null &&
                    (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden);
                ErrorCode = refused ? InvalidCredentials : UnableToConnectToRemoteServer;
                ErrorLog.Default.WriteError(e, "Listing friends from " + Caption + " failed");
            }
            return friends;
        }

        public void ResetValues()
        {
            LoggedIn = false;
            UserId = null;
            Password = null;
            ErrorCode = NoError;
        }
    }
}
