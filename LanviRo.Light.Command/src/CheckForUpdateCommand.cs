/*
 * Checks a remote XML feed for a newer release on a thread-pool thread and raises CheckComplete on
 * the dispatcher when done. Execute clears the last result, fetches and parses the feed, compares
 * its version with the entry assembly's, then stores the check time in the user model. Listeners
 * read UpdateData, which is set only for a newer release, and NoResponseOrError, which is set when
 * nothing usable came back.
 */
using System;
using System.Reflection;
using System.Windows.Threading;
using System.Net;
using System.Threading;
using System.IO;
using System.Xml;
using Solbenex.Components.Common;
using LanviRo.Model.Implementation;
using LanviRo.Light.Command.Properties;

namespace LanviRo.Light.Command
{
	public class CheckForUpdateCommand : DtBaseCommand
	{
		/// <summary>
		/// Seven days: the minimum gap between checks made with a true parameter.
		/// </summary>
		private static readonly TimeSpan UPDATE_CHECK_INTERVAL = new TimeSpan(7*24, 0, 0);
		public event EventHandler CheckComplete = delegate { };
		
		public bool NoResponseOrError { get; private set; }
		public UpdateData UpdateData { get; private set; }
		public bool Suspend { get; set; }
		
		private bool isRunning;
		private Uri updateUri = new Uri (Resources.UpgradeCheckUrl);

		public CheckForUpdateCommand (Dispatcher dispatcher) : base (dispatcher)
		{
		}
		
		public override bool CanExecute (object parameter)
		{
			return !isRunning;
		}
		
		public override void Execute (object parameter)
		{		
			if (!Suspend && !isRunning) {
				// A true bool makes this an automatic check, which is skipped without raising
				// CheckComplete if the last check was under a week ago.
				if (parameter != null && parameter is bool && (bool) parameter && !IsCheckRequired()) {
					return;
				}
				isRunning = true;
				FireCanExecuteChanged ();
				UpdateData = null;
				NoResponseOrError = false;
				ThreadPool.QueueUserWorkItem (delegate {
					ErrorLog.Default.WriteMessage ("Checking for update at " + Resources.UpgradeCheckUrl);
					UpdateData update = RequestUpdateData();
					if (update != null) {
						bool isUpdateAvailable = true;
						// If either version cannot be parsed or compared, isUpdateAvailable stays
						// true, so the feed's release is still reported.
						try {
							Version currentVersion = Assembly.GetEntryAssembly().GetName().Version;
							Version upgradeVersion = new Version(update.Version);
							isUpdateAvailable = upgradeVersion > currentVersion;
						}
						catch (Exception e) {
							ErrorLog.Default.WriteError(e, "Failed to compare versions while checking for updates");
						}
						if (isUpdateAvailable) {
							ErrorLog.Default.WriteMessage ("Found new version: " + update.Version);
							UpdateData = update;
							NoResponseOrError = false;
						} else {
							ErrorLog.Default.WriteMessage ("Already up-to-date: " + update.Version);
						}
					} else {
						NoResponseOrError = true;
						ErrorLog.Default.WriteMessage ("Failed to check for update");
					}
					// The check time is stored after every attempt, failed ones included, so the
					// weekly gap also counts from failures.
					MemoUpdateCheck();
					Post (new Action (delegate {
						isRunning = false;
						FireCanExecuteChanged ();
						CheckComplete (this, EventArgs.Empty);
					}));
				});
			}
			// While suspended no check runs, but listeners still get CheckComplete at once, and
			// the earlier results are left unchanged.
			if (Suspend && !isRunning) {
				CheckComplete (this, EventArgs.Empty);
			}
		}

        private UpdateData RequestUpdateData()
        {
            try {
                HttpWebRequest request = CommandUtilities.CreateHttpRequest(updateUri);
                UpdateData update = null;
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {
					// Any status outside 200–299 becomes a WebException, which the general catch
					// logs, so the method returns null.
					if (response.StatusCode < HttpStatusCode.OK || response.StatusCode >= HttpStatusCode.MultipleChoices) {
						throw new WebException ("UpdateCheck error", null, WebExceptionStatus.UnknownError, response);
					}
					using (Stream stream = response.GetResponseStream()) {
						XmlReaderSettings settings = new XmlReaderSettings();
				        settings.CloseInput = true;
				        settings.ConformanceLevel = ConformanceLevel.Fragment;
				        settings.IgnoreComments = true;
				        settings.IgnoreWhitespace = true;
				        settings.ValidationType = ValidationType.None;
		
				        using (XmlReader reader = XmlReader.Create(stream, settings)) {
							// Every non-empty update start element is parsed, so if the feed holds
							// several, the last one wins.
							while (reader.Read()) {
								if (reader.Name.Equals ("update", StringComparison.InvariantCultureIgnoreCase)
								    && reader.IsStartElement()
								    && !reader.IsEmptyElement) {
									update = ReadUpdateData (reader);
								}
							}
						}			
					}
					return update;
				}
			} catch (XmlException e) {
                ErrorLog.Default.WriteError(e, "Failed to parse update xml");;
			} catch (Exception e) {
				ErrorLog.Default.WriteError(e, "Failed to download update xml");
            }
            return null;
        }
        
		/// <summary>
		/// Reads one update element's children up to its end tag, taking the text of release_notes,
		/// installer and version. Missing children stay null, and if the stream ends before the end
		/// tag the method returns null.
		/// </summary>
		private static UpdateData ReadUpdateData (XmlReader reader)
		{
			string releaseNotesUrl = null; string updateUrl = null; string version = null;
			while (reader.Read()) {
				if (reader.Name == "release_notes" && !reader.IsEmptyElement) {
					// Moves onto the element's text node so that ReadContentAsString returns its
					// content.
					reader.Read ();
					releaseNotesUrl = reader.ReadContentAsString ();
				}
				else if (reader.Name == "installer" && !reader.IsEmptyElement) {
					reader.Read ();
					updateUrl = reader.ReadContentAsString ();
				}
				else if (reader.Name == "version" && !reader.IsEmptyElement) {
					reader.Read ();
					version = reader.ReadContentAsString ();
				}
				else if (reader.Name == "update" && reader.NodeType == XmlNodeType.EndElement) {
					return new UpdateData (releaseNotesUrl, updateUrl, version);
				}				
			}
			return null;
		}

        public bool IsUpdateAvailable {
            get { return UpdateData != null; }
        }

        /// <summary>
        /// True when no stored time can be parsed, when it lies in the future, or when it is at
        /// least a week old; e.g. three days ago gives false and eight days ago gives true.
        /// </summary>
        private bool IsCheckRequired()
        {
            bool isCheckRequired = true;
            DateTime now = DateTime.Now.ToUniversalTime();
            DateTime lastCheckTime;
            if (DateTime.TryParse (DtModel.Instance.User.LastNotice, out lastCheckTime) && lastCheckTime < now) {
                isCheckRequired = (lastCheckTime.Add (UPDATE_CHECK_INTERVAL) <= now);
            }
            return isCheckRequired;
        }

        private void MemoUpdateCheck()
        {
            DateTime now = DateTime.Now.ToUniversalTime ();
            // Sortable "s" format so IsCheckRequired can parse it back.
            DtModel.Instance.User.LastNotice = now.ToString ("s");
        }
	}

	public class UpdateData
	{
		public string ReleaseNotesURL {get; private set;}
		public string UpgraderURL {get; private set;}
		public string Version { get; private set; }

		internal UpdateData (string releaseNotesURL, string upgraderURL, string version)
		{
			this.ReleaseNotesURL = releaseNotesURL;
			this.UpgraderURL = upgraderURL;
			this.Version = version;
		}
	}

}
