/*
 * Represents one network device reached over HTTP at the discovered service's IP and port, and
 * adapts it to the portable-device, authentication and controller interfaces. Every call to the
 * device goes through the SendWebRequest family, which appends the auth token to the query and
 * retries timeouts with growing waits. Setting AuthToken validates it and then mounts or unmounts,
 * and mounting downloads the whole file listing on a background thread into the shared storage
 * under fsLock. ProcessPingResponse compares timestamps from successive pings and pushes change
 * messages onto a pump, whose handler raises the public events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Serialization;
using Solbenex.Components.Common;
using ICSharpCode.SharpZipLib.GZip;

namespace Solbenex.Components.Device
{
	public class DntpDevice : IPortableDevice, IDeviceAuthentication, IDeviceController, IDisposable
	{
		/// <summary>
		/// Per-request timeout in milliseconds, doubled on each timeout retry up to maxTimeout.
		/// </summary>
		internal static int defaultTimeout = 4000;
		internal static int maxTimeout = 45000;
		internal static int defaultMaxRetries = 3;
		/// <summary>
		/// Used as the response timeout for the file listing and for requests configured with a
		/// timeout of -1.
		/// </summary>
		internal const int RESPONSE_TIMEOUT = 100000;

		private readonly DiscoveredService discoveredService;
		private readonly DntpDeviceManager deviceManager;
		private readonly DntpStorage storage;
		/// <summary>
		/// Guards mount state and the storage cache; it is shared with storage and taken again
		/// inside nested calls, which Monitor locks allow on the same thread.
		/// </summary>
		private readonly object fsLock = new object();
		private string authToken;
		private bool isAuthenticated = false;
		/// <summary>
		/// Non-null only while a MountAsync thread is running, so Mount never starts a second
		/// download.
		/// </summary>
		private Thread downloadThread = null;
		private readonly JobQueue eventQueue = new JobQueue("DNTP device queue");

		internal enum Message
		{
			MediaChanged,
			NameChanged,
			AuthenticationChanged,
			SyncCanceled
		}

		private readonly MessagePump<Message> messagePump = null;
		private bool firstPingProcessed = false;
		/// <summary>
		/// The last timestamps seen in ping results; a change in one of them pushes the matching
		/// Message.
		/// </summary>
		private DateTime lastMediaChangedModDate = DateTime.MinValue;
		private DateTime lastNameChangedModDate = DateTime.MinValue;
		private DateTime lastPasscodeChangedModDate = DateTime.MinValue;
		private DateTime lastCancelFiredModDate = DateTime.MinValue;

		public DntpDevice(DiscoveredService discoveredService, DntpDeviceManager deviceManager)
		{
			this.discoveredService = discoveredService;
			this.deviceManager = deviceManager;
			storage = new DntpStorage(this, fsLock);

			// IsAlive starts true so that timed-out requests may be retried until something clears
			// it.
			messagePump = new MessagePump<Message>("DNTP message pump for " + discoveredService.IpAddress);
			messagePump.OnMessage += new MessagePump<Message>.MessageHandler(messagePump_OnMessage);
			IsAlive = true;
		}

		public void Dispose()
		{
			messagePump.Dispose();
			eventQueue.Dispose();
		}

		public string Vendor
		{
			get
			{
				return discoveredService.Manufacturer;
			}
		}
		public string Product
		{
			get
			{
				return discoveredService.Model;
			}
		}

		public string ID
		{
			get
			{
				// The device ID is the service's IP address as a string.
				return IdFromService(discoveredService);
			}
		}

		/// <summary>
		/// Static, so an ID can be computed from a service alone.
		/// </summary>
		internal static string IdFromService(DiscoveredService discoveredService)
		{
			return discoveredService.IpAddress.ToString();
		}

		public string SerialNumber
		{
			get
			{
				string s = discoveredService.SerialNumber;
				string v = discoveredService.VolumeId;
				return Hardware.MakeDeviceSerial(s, v);
			}
		}

		public string VolumeId
		{
			// Asks the storage first; if that throws or returns null or empty, the value reported
			// at discovery is used instead.
			get
			{
				string result = null;
				try
				{
					result = storage.GetVolumeId();
				}
				catch
				{
				}
				if (string.IsNullOrEmpty(result))
					result = discoveredService.VolumeId;
				return result;
			}
		}

		public string OperatingSystemName
		{
			get
			{
				return discoveredService.OperatingSystemName;
			}
		}
		public string OperatingSystemVersion
		{
			get
			{
				return discoveredService.OperatingSystemVersion;
			}
		}

		public NameValueCollection Properties
		{
			get
			{
				return discoveredService.Properties;
			}
		}
		public string Name
		{
			get
			{
				return discoveredService.DeviceName;
			}
		}
		public System.Drawing.Image Icon
		{
			get
			{
				return null;
			}
		}
		public UsbInfo UsbInfo
		{
			get
			{
				return null;
			}
		}

		public PhysicalProtocol PhysicalProtocol
		{
			get
			{
				return PhysicalProtocol.Network;
			}
		}
		public ApplicationProtocol ApplicationProtocol
		{
			get
			{
				return ApplicationProtocol.LanviRoNetworkTransfer;
			}
		}

		/// <summary>
		/// Returns a new single-item list on each call, holding the one storage this device owns.
		/// </summary>
		public IEnumerable<IStorage> GetStorages()
		{
			lock (fsLock)
			{
				return new List<IStorage>(new IStorage[] { storage });
			}
		}

		public IEnumerable<DecoderCapabilites> GetDecoderCapabilities()
		{
			return new List<DecoderCapabilites>();
		}
		public bool SupportsPlaylists
		{
			get
			{
				return false;
			}
		}
		public bool SupportsM3UPlaylist
		{
			get
			{
				return false;
			}
		}

		public bool IsMounted { get; private set; }
		/// <summary>
		/// Does nothing if a download thread is already running or the device is already mounted;
		/// otherwise the listing is fetched off the caller's thread.
		/// </summary>
		private void Mount()
		{
			if ((downloadThread == null) && !IsMounted)
			{
				downloadThread = new Thread(MountAsync) { Name = "DntpDevice fs list", IsBackground = true };
				downloadThread.Start();
			}
		}

		/// <summary>
		/// With fromRemount true, only the cache is cleared and IsMounted and the mount event are
		/// left alone, because Remount downloads again at once.
		/// </summary>
		private void Unmount(bool fromRemount)
		{
			if (IsMounted)
			{
				storage.ClearCache();
				if (!fromRemount)
                {
					IsMounted = false;
					FireMountEvent();
				}
			}
		}

		public bool SupportsFullPaths
		{
			get { return false; }
		}

		public IFile GetFile(string fullPath)
		{
			throw new NotSupportedException();
		}
		public IFolder GetFolder(string fullPath)
		{
			throw new NotSupportedException();
		}

		public event MountDelegate MountEvent;

		public IDisposable BeginOperation()
		{
			return null;
		}

		public void PackageDiagnostics(ZipFile zipFile, string tag, bool includeSensitiveInformation)
		{
			if (null != discoveredService)
			{
				zipFile.AddItem(discoveredService.ToString(), tag + "dntp.xml");
			}
		}

		/// <summary>
		/// Any failure of the canSync request, HTTP or otherwise, counts as "cannot sync"; the
		/// logged reason is empty for exceptions that are not WebException.
		/// </summary>
		public bool CanAutoSync()
		{
			try
			{
				SendWebRequest("sync/canSync?type=auto");
				return true;
			}
			catch (Exception ex)
			{
				ErrorLog.Default.Trace(string.Format("*** DNTP: Cannot Auto-Sync. {0}", GetStatusReason(ex as WebException)));
				return false;
			}
		}

		public void StartSync()
		{
			// IsSyncing is set only if the start request did not throw.
			SendWebRequest("sync/start");
			IsSyncing = true;
		}

		public void StopSync()
		{
			// Cleared before the request, so the flag is false even when sync/stop fails; only
			// WebException is caught here.
			IsSyncing = false;
			try
			{
				SendWebRequest("sync/stop");
			}
			catch (WebException ex)
			{
				ErrorLog.Default.WriteError(ex, "Failed to send sync/stop.");
			}
		}

		internal bool IsSyncing { get; set; }

		public bool SyncLockIsRequiredToReadDatabaseFile()
		{
			return discoveredService.ReadingDatabaseRequiresSyncLock;
		}

		/// <summary>
		/// Each event starts with an empty handler, so the pump handler can invoke it without a
		/// null check even when nothing is subscribed.
		/// </summary>
		public event EventHandler MediaChanged = new EventHandler((o, e) =>
		{
			return;
		});
		public event EventHandler AuthenticationChanged = new EventHandler((o, e) =>
		{
			return;
		});
		public event EventHandler NameChanged = new EventHandler((o, e) =>
		{
			return;
		});
		public event EventHandler SyncCanceled = new EventHandler((o, e) =>
		{
            return;
		});

		private void messagePump_OnMessage(Message message)
		{
			switch (message)
			{
				case Message.MediaChanged:
					MediaChanged(this, null);
					break;
				// The new name is fetched from the device before NameChanged fires, so subscribers
				// read the updated Name.
				case Message.NameChanged:
					discoveredService.DeviceName = SendWebRequest("device/getprop?name=DeviceName");
                    NameChanged(this, null);
					break;
				case Message.AuthenticationChanged:
					AuthenticationChanged(this, null);
					break;
				case Message.SyncCanceled:
					SyncCanceled(this, null);
					break;
			}
		}

		/// <summary>
		/// The first ping only records baseline timestamps; later pings push a message for each
		/// timestamp that differs from the last one seen. For example, a DatabaseUpdateTime equal
		/// to the stored value pushes nothing, while a different value pushes MediaChanged and
		/// becomes the new baseline.
		/// </summary>
		internal void ProcessPingResponse(PingResult result)
		{
			if (result != null)
			{
				if (result.DatabaseUpdateTime != null)
				{
					DateTime databaseModDate = DateTime.Parse(result.DatabaseUpdateTime);
					if (firstPingProcessed && !lastMediaChangedModDate.Equals(databaseModDate))
						messagePump.PushMessage(Message.MediaChanged);
					lastMediaChangedModDate = databaseModDate;
				}

				if (result.DeviceNameUpdateTime != null)
				{
					DateTime deviceNameModDate = DateTime.Parse(result.DeviceNameUpdateTime);
					if (firstPingProcessed && !lastNameChangedModDate.Equals(deviceNameModDate))
						messagePump.PushMessage(Message.NameChanged);
					lastNameChangedModDate = deviceNameModDate;
				}

				if (result.PasscodeUpdateTime != null)
				{
					DateTime passcodeModDate = DateTime.Parse(result.PasscodeUpdateTime);
					if (firstPingProcessed && !lastPasscodeChangedModDate.Equals(passcodeModDate))
						messagePump.PushMessage(Message.AuthenticationChanged);
					lastPasscodeChangedModDate = passcodeModDate;
				}

				if (result.CancelSyncTime != null)
				{
					DateTime cancelFiredModDate = DateTime.Parse(result.CancelSyncTime);
					if (firstPingProcessed && !lastCancelFiredModDate.Equals(cancelFiredModDate))
						messagePump.PushMessage(Message.SyncCanceled);
					lastCancelFiredModDate = cancelFiredModDate;
				}
			}

			// Set even when result is null, so a null first ping still ends the baseline step.
			firstPingProcessed = true;
		}

		public bool RequiresAuthentication
		{
			get { return true; }
		}
		public bool IsAuthenticated
		{
			get { return isAuthenticated; }
		}
		/// <summary>
		/// The password is sent as the Base64 of its SHA-1 over ASCII bytes, URL-encoded with the
		/// username; the response body becomes the token, and assigning it validates it and mounts.
		/// </summary>
		public void Authenticate(string username, string password)
		{
			var hash = System.Security.Cryptography.SHA1.Create();
			byte[] hashedPassword = hash.ComputeHash(new ASCIIEncoding().GetBytes(password));
			string base64Password = Convert.ToBase64String(hashedPassword);
			AuthToken = SendWebRequest(string.Format("auth/login?username={0}&password={1}", HttpUtility.UrlEncode(username), HttpUtility.UrlEncode(base64Password)));
		}

		public string AuthToken
		{
			get
			{
				return authToken;
			}
			// The token is stored before auth/validate is sent, because GetWebRequestUri adds it
			// to that request's query; any failure leaves the device unauthenticated and
			// unmounted.
			set
			{
				authToken = value;

				try
				{
					SendWebRequest("auth/validate");
					isAuthenticated = true;
				}
				catch (Exception)
				{
					isAuthenticated = false;
				}

				lock (fsLock)
				{
					if (isAuthenticated)
					{
						Mount();
					}
					else
					{
						Unmount(false);
					}
				}
			} 
		}

		/// <summary>
		/// Refreshes the listing synchronously on the caller's thread, unlike the first mount,
		/// which runs on a background thread.
		/// </summary>
		public void Remount()
		{
			lock (fsLock)
			{
                Unmount(true);
				DownloadFileSystemObjects();
			}
		}
		private void MountAsync()
		{
			lock (fsLock)
			{
				DownloadFileSystemObjects();
				// Cleared before the mount event so a later Mount call can start a new download.
				downloadThread = null;
                FireMountEvent();
			}
		}

		/// <summary>
		/// Buffers the whole fs/list response in memory, rewinds it and deserializes it as a
		/// WsDntpDir tree into the storage's root folder. Any failure, whether from refreshing
		/// capacities, the request or deserialization, leaves the device unmounted and asks the
		/// manager to detach it.
		/// </summary>
		private void DownloadFileSystemObjects()
		{
			lock (fsLock)
			using (var ms = new MemoryStream())
			{
				try
				{
					storage.RefreshCapacities();

					bool success = false;
				    // Gzip is tried only while the manager's flag is set; one failure clears the
				    // flag on the shared manager, so later listings go straight to the plain
				    // request.
				    if (deviceManager.ZipFsList)
				    {
				        WebRequest wr = CreateWebRequest("fs/list", RESPONSE_TIMEOUT);
				        wr.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
				        try
				        {
				            using (var stream =
				                new GZipInputStream(wr.GetResponse().GetResponseStream()))
				            {
				                StreamUtility.CopyStream(stream, ms, 0L, null);
				            }
				        	success = true;
				        }
				        catch (Exception ex)
				        {
				            ErrorLog.Default.WriteError(ex,
				                                        "GZip fs/list failed " + GetStatusReason(ex as WebException));
				            deviceManager.ZipFsList = false;
				            // Discards any partly decompressed bytes before the plain request
				            // writes into the same buffer.
				            ms.SetLength(0);
				        }
				    }

				    if (!success)
				    {
				        var request = CreateWebRequest("fs/list", RESPONSE_TIMEOUT);
				        using (var stream = request.GetResponse().GetResponseStream())
				        {
				            StreamUtility.CopyStream(stream, ms, 0L, null);
				        }
					}

					// Rewound so the dump and the deserializer both read from the first byte.
					ms.Position = 0;

				    if (deviceManager.DumpFsList)
				    {
				        DumpFsList(ms, "xml");
				    }

				    var serializer = new XmlSerializer(typeof(WsDntpDir));
					var dntpRootDir = (WsDntpDir)serializer.Deserialize(ms);

					PopulateFolderFromDir(storage.DntpRootFolder, dntpRootDir);

					IsMounted = true;
				}
				catch (Exception ex)
				{
					ErrorLog.Default.WriteError(ex, "Plain fs/list failed " + GetStatusReason(ex as WebException));

					IsMounted = false;
					deviceManager.RequestDetachDevice(this);
				}
			}
		}

		/// <summary>
		/// Writes the buffered listing to the user's app-data folder as serial number plus
		/// ".fslist." plus ext, replacing an older file; write errors are ignored and the stream
		/// position is restored so the caller can still read it.
		/// </summary>
		private void DumpFsList(Stream ms, string ext)
		{
			long oldPos = ms.Position;
			try
			{
				var path =
					Path.Combine(CommonFunctions.GetUserDesktopAppDataPath(), SerialNumber + ".fslist." + ext);
				using (
					FileStream stream = new FileStream(path, FileMode.Create))
				{
					StreamUtility.CopyStream(ms, stream, 0L, null);
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				ms.Position = oldPos;
			}
		}

		/// <summary>
		/// The mount event runs as a job on eventQueue rather than on the calling thread; if a
		/// handler throws, the error is logged and the device is detached.
		/// </summary>
		private void FireMountEvent()
		{
			eventQueue.PushJob(delegate
			                   {
			                   	try
			                   	{
			                   		MountEvent();
			                   	}
			                   	catch (Exception ex)
			                   	{
			                   		ErrorLog.Default.WriteError(ex, "");
			                   		deviceManager.RequestDetachDevice(this);
			                   	}
			                   });
		}

		/// <summary>
		/// Recursively copies files and subfolders into the folder; a subfolder whose name matches
		/// an existing one is merged into it rather than added twice. Slashes are stripped from
		/// folder names first, and file times are converted from Unix epoch values.
		/// </summary>
		private static void PopulateFolderFromDir(DntpFolder folder, WsDntpDir dir)
		{
			if (dir.file != null)
			{
				foreach (WsDntpFile file in dir.file)
				{
					folder.AddFile(file.name, file.size, DateTimeUtility.FromUnixEpoch(file.mod));
				}
			}
			if (dir.dir != null)
			{
				foreach (WsDntpDir subDir in dir.dir)
				{
					subDir.name = subDir.name.Replace("/", "");
					
					DntpFolder dntpFolder = (DntpFolder)folder.GetFolder(subDir.name);

					if (dntpFolder == null)
						dntpFolder = folder.AddFolder(subDir.name);
					PopulateFolderFromDir(dntpFolder, subDir);
				}
			}
		}

		internal Uri GetWebRequestUri(string path)
		{
			var builder = new UriBuilder(string.Format("http://{0}:{1}/{2}",
													   discoveredService.IpAddress,
													   discoveredService.Port,
													   path));

			if (!string.IsNullOrEmpty(AuthToken))
			{
				string tokenQuery = "token=" + HttpUtility.UrlEncode(AuthToken);
				if (builder.Query != null && builder.Query.Length > 1)
				{
					builder.Query = builder.Query.Substring(1) + "&" + tokenQuery;
				}
				else
				{
					builder.Query = tokenQuery;
				}
			}
			return builder.Uri;
		}

		internal WebRequest CreateWebRequest(string path)
		{
			return CreateWebRequest(path, defaultTimeout);
		}

		internal WebRequest CreateWebRequest(string path, int timeout)
		{
			return CreateWebRequestWithTimeout(GetWebRequestUri(path), timeout);
		}

		internal static WebRequest CreateWebRequestWithTimeout(Uri uri, int timeout)
		{
			var result = HttpWebRequest.Create(uri);
			ConfigureWebRequest(result, timeout);
			ErrorLog.Default.Trace(string.Format("*** DNTP: {0}", StripQuery(result.RequestUri)));
			return result;
		}

		internal static WebRequest CreateWebRequest(Uri uri)
		{
			var result = HttpWebRequest.Create(uri);
			ConfigureWebRequest(result, defaultTimeout);
			return result;
		}

		/// <summary>
		/// Timeout grows with the retry count: defaultTimeout 4000 gives 8000 for retry 1, 16000
		/// for retry 2, 32000 for retry 3, and 64000 for retry 4 is capped to maxTimeout 45000.
		/// </summary>
		internal static WebRequest CreateWebRequest(Uri requestUri, int retryCount)
		{
			WebRequest result = HttpWebRequest.Create(requestUri);
			int timeout = Math.Min(defaultTimeout * (int)Math.Pow(2.0, retryCount), maxTimeout);
			ConfigureWebRequest(result, timeout);
			ErrorLog.Default.Trace(string.Format("*** DNTP:{0} {1}", (retryCount == 0) ? "" : " RETRY " + retryCount, StripQuery(result.RequestUri)));
			return result;
		}

		private static string StripQuery(Uri uri)
		{
			return uri == null ? null : uri.GetLeftPart(UriPartial.Path);
		}

		/// <summary>
		/// Keep-alive is off and the connection lease is zero, so each request runs on a new
		/// connection. A timeout of -1 removes the read/write limit but keeps RESPONSE_TIMEOUT for
		/// the response.
		/// </summary>
		private static void ConfigureWebRequest(WebRequest request, int timeout)
		{
			var httpReq = request as HttpWebRequest;
            if (httpReq != null)
            {
                httpReq.KeepAlive = false;
                httpReq.ServicePoint.ConnectionLeaseTimeout = 0;
                if (timeout == -1)
                {
                    httpReq.ReadWriteTimeout = -1;
                    httpReq.Timeout = RESPONSE_TIMEOUT;
                }
                else
                {
                    httpReq.Timeout = timeout;
                }
            }
		}

		internal string SendWebRequest(string path)
		{
			return SendWebRequestStringResult(CreateWebRequest(path), defaultMaxRetries);
		}

		internal void SendWebRequest(WebRequest request)
		{
			SendWebRequest(request, defaultMaxRetries);
		}

		/// <summary>
		/// Opens and at once disposes the response stream, so the call only checks that the request
		/// succeeds.
		/// </summary>
		internal void SendWebRequest(WebRequest request, int maxRetryCount)
		{
			using (SendWebRequestStreamResult(request, maxRetryCount)) { }
		}

		internal string SendWebRequestStringResult(WebRequest request)
		{
			return SendWebRequestStringResult(request, defaultMaxRetries);
		}

		internal T SendWebRequestXmlResult<T>(WebRequest request)
		{
			return SendWebRequestXmlResult<T>(request, defaultMaxRetries);
		}

		internal string SendWebRequestStringResult(WebRequest request, int maxRetryCount)
		{
			using (var str = SendWebRequestStreamResult(request, maxRetryCount))
			{
				var rdr = new StreamReader(str);
				return rdr.ReadToEnd();
			}
		}

		internal T SendWebRequestXmlResult<T>(WebRequest request, int maxRetryCount)
		{
			using (var str = SendWebRequestStreamResult(request, maxRetryCount))
			{
				var xmlSerializer = new XmlSerializer(typeof(T));
				return (T)xmlSerializer.Deserialize(str);
			}
		}

		internal Stream SendWebRequestStreamResult(WebRequest request, int maxRetryCount)
		{
			string ignored;
			return SendWebRequestStreamResult(request, maxRetryCount, out ignored);
		}

		/// <summary>
		/// Only timeouts are retried, and only while the device is alive and the retry limit is not
		/// reached; a negative maxRetryCount sets no limit. With the default of 3, the request is
		/// sent up to four times with waits of 4, 8, 16 and 32 seconds before the last timeout is
		/// rethrown. Other WebExceptions are logged and rethrown at once.
		/// </summary>
		internal Stream SendWebRequestStreamResult(WebRequest request, int maxRetryCount, out string checksum)
		{
			int retryCount = 0;
			while (true)
			{
				try
				{
					var result = new DntpResponseStream(request);
					checksum = result.Checksum;
					return result;
				}
				catch (WebException ex)
				{
					var httpReq = request as HttpWebRequest;
				    if (httpReq != null && httpReq.ServicePoint != null)
				    {
				        // Closes the request's connection group so the retry does not reuse a
				        // stale connection; any connections still open are only traced.
				        httpReq.ServicePoint.CloseConnectionGroup(httpReq.ConnectionGroupName);
				        var currentConnections = httpReq.ServicePoint.CurrentConnections;
				        if (currentConnections > 0)
				        {
				            var statusMsg = string.Format("*** DNTP: Detected {0} open connections ({1})",
				                                          currentConnections, 
				                                          StripQuery(httpReq.RequestUri));
				            ErrorLog.Default.Trace(statusMsg);
				        }
				    }

				    if (ex.Status != WebExceptionStatus.Timeout || ((maxRetryCount >= 0) && (retryCount >= maxRetryCount) || !IsAlive))
					{
						LogStatusReason(ex);
						throw;
					}
					Thread.Sleep(500);
					// A new request is built from the old URI, which still carries the token, with
					// the backed-off timeout; headers added to the first request are not carried
					// over.
					request = CreateWebRequest(request.RequestUri, ++retryCount);
				}
			}
		}

		internal bool IsAlive { get; set; }

		public override string ToString()
		{
			return discoveredService.ToString();
		}

		/// <summary>
		/// Logs only when the failure carries an HTTP response with a status description that is
		/// not 403 Forbidden.
		/// </summary>
		private static void LogStatusReason(WebException ex)
		{
			if (ex == null)
			{
				return;
			}
			var response = ex.Response as HttpWebResponse;
			if (response == null || string.IsNullOrEmpty(response.StatusDescription) || response.StatusCode == HttpStatusCode.Forbidden)
			{
				return;
			}

			ErrorLog.Default.WriteError(string.Format(CultureInfo.InvariantCulture, "*** DNTP: Response from {0}: ({1}) {2}", StripQuery(response.ResponseUri), (int)response.StatusCode, response.StatusDescription));
		}

		/// <summary>
		/// Gives "(code) description" for HTTP responses, for example "(404) Not Found"; the
		/// WebException status when there is no response; and an empty string for null, which is
		/// what non-WebException callers pass through the "as" cast.
		/// </summary>
		private static string GetStatusReason(WebException ex)
		{
			if (ex == null)
			{
				return string.Empty;
			}
			var response = ex.Response as HttpWebResponse;
			if (response == null)
			{
				return ex.Status.ToString();
			}
			return string.Format(CultureInfo.InvariantCulture, "({0}) {1}", (int)response.StatusCode, response.StatusDescription ?? "Unknown");
		}
	}
}
