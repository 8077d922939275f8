/*
 * Builds and sends the HTTP requests used by the service classes. Relative service paths are
 * resolved against EndPoint, which comes from the WebServiceEndPoint app setting or a built-in
 * default. Each such request carries the user agent plus hardware and application id headers.
 * GetGETResponseBypassingEndPoint instead takes an absolute URI and sets its own timeout.
 * MachineId and EndPoint are lazily cached statics shared by all requests, errors are not caught
 * here, and callers see WebException directly.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Reflection;
using System.Text;

namespace LanviRo.Services
{
  public class LanviRoClient
  {
    private const int HttpConnectionsPerHost = 4;

    // Increase WebService connection limits
    static LanviRoClient()
    {
      ApplicationId = "1"; // LanviRoDesktop 
      try
      {
        // Eh, whatever's bigger really, up to 4
        // Every time we make a web service request, we open a new connection. 
        // Depending on how many requests run concurrently, we can easily eat up the connections to a single host 
        // (the default.net.connectionmanagement value is 2) and drastically degrade performance.
        ServicePointManager.DefaultConnectionLimit = ServicePointManager.DefaultConnectionLimit < HttpConnectionsPerHost ?
          HttpConnectionsPerHost : ServicePointManager.DefaultConnectionLimit;
      }
      catch (Exception)
      {
      }
    }

    public static string ApplicationId { get; set; }

    internal static HttpWebRequest CreateWebRequest(Uri serviceLocation)
    {
      // serviceLocation is relative and is resolved against EndPoint, so the trailing slash on
      // EndPoint matters. With .../v1/, the path client/update_check.xml lands under v1; without
      // the slash, the last segment would be replaced.
      Uri finalUri = new Uri(new Uri(EndPoint), serviceLocation);
      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(finalUri);
      request.AllowAutoRedirect = true;
      request.KeepAlive = true;
      request.UserAgent = UserAgent;
      // MachineId may be Guid.Empty if the registry read failed; the header is still sent.
      request.Headers.Add("HARDWAREID", MachineId.ToString());
      // The literal is used here rather than ApplicationId, so changing that property only affects
      // the query-string parameter added by QueryString.
      request.Headers.Add("APPLICATIONID", "1"); // hardcoded to desktop
      ServicePoint sp = request.ServicePoint;
      // The log line appears only in debug builds, since Debug.WriteLine is conditional.
      if (sp.CurrentConnections > 2)
      {
        Debug.WriteLine(String.Format("Detected {0} existing connection(s) to {1}", sp.CurrentConnections, sp.Address));
      }
      return request;
    }

    /// <summary>
    /// Chooses POST when method equals POST, ignoring case. Any other value, including GET or an
    /// unknown verb, is sent as GET.
    /// </summary>
    internal static HttpWebResponse GetResponse(Uri uri, QueryString qs, string method)
    {
      if (method.ToUpperInvariant() == "POST")
      {
        return GetPOSTResponse(uri, qs);
      }
      return GetGETResponse(uri, qs);
    }

    internal static HttpWebResponse GetGETResponse(Uri uri, QueryString qs)
    {
      return GetGETResponse(uri, qs, RequestCacheLevel.CacheIfAvailable);
    }

    internal static HttpWebResponse GetGETResponse(Uri uri, QueryString qs, RequestCacheLevel cachePolicy)
    {
      // The query text from qs replaces any query already on uri.
      UriBuilder uriBuilder = new UriBuilder(uri);
      uriBuilder.Query = qs.ToString();

      HttpWebRequest request = CreateWebRequest(uriBuilder.Uri);
      request.Method = "GET";

      return request.GetResponse() as HttpWebResponse;
    }

    internal static HttpWebResponse GetPOSTResponse(Uri uri, QueryString qs)
    {
      // POST sends the parameters as a form-encoded UTF-8 body and bypasses the cache.
      // ContentLength must be set before the request stream is opened.
      HttpWebRequest request = CreateWebRequest(uri);
      request.ContentType = "application/x-www-form-urlencoded";
      request.Method = "POST";
      request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);

      byte[] bytes = Encoding.UTF8.GetBytes(qs.ToString());
      request.ContentLength = bytes.Length;
      using (Stream body = request.GetRequestStream())
      {
        body.Write(bytes, 0, bytes.Length);
        body.Flush();
      }
      // HttpWebRequest.GetResponse throws WebException for non-success statuses, so callers handle
      // most HTTP errors in their catch blocks.
      return request.GetResponse() as HttpWebResponse;
    }

    /// <summary>
    /// Used for absolute URLs outside EndPoint. No HARDWAREID or APPLICATIONID headers are added,
    /// though qs still carries the hardwareid and applicationid parameters, and the request times
    /// out after 8000 ms.
    /// </summary>
    internal static HttpWebResponse GetGETResponseBypassingEndPoint(Uri absoluteUri, QueryString qs)
    {
      UriBuilder uriBuilder = new UriBuilder(absoluteUri);
      uriBuilder.Query = qs.ToString();

      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uriBuilder.Uri);
      request.AllowAutoRedirect = true;
      request.KeepAlive = true;
      request.UserAgent = UserAgent;
      request.Timeout = 8000;
      request.Method = "GET";
      ServicePoint sp = request.ServicePoint;
      if (sp.CurrentConnections > 2)
      {
        Debug.WriteLine(String.Format("Detected {0} existing connection(s) to {1}", sp.CurrentConnections, sp.Address));
      }

      return (HttpWebResponse)request.GetResponse();
    }

    internal static string endPoint;

    public static string EndPoint
    {
      get
      {
        // Empty counts as unset, so assigning null or empty makes the next read reload from config
        // or the default.
        if (String.IsNullOrEmpty(endPoint))
        {
          endPoint = ConfigurationManager.AppSettings["WebServiceEndPoint"];
          if (String.IsNullOrEmpty(endPoint))
          {
            endPoint = "https://api.media-sync.example/v1/";
          }
        }
        return endPoint;
      }
      set
      {
        endPoint = value;
      }
    }

    private static Guid machineId = Guid.Empty;

    public static Guid MachineId
    {
      get
      {
        // A failed read leaves Guid.Empty, so the registry is tried again on every access until it
        // succeeds. new Guid throws on a null or malformed string, which is caught here.
        if (machineId == Guid.Empty)
        {
          try
          {
            machineId = new Guid(HardwareInfo.GetMachineGuid());
          }
          catch (Exception)
          {
            machineId = Guid.Empty;
          }
        }
        return machineId;
      }
    }

    private static string UserAgent
    {
      get
      {
        // GetEntryAssembly is null when there is no managed entry point, and in that case the
        // executing assembly names the agent instead. The result has the shape "Name Version
        // (Platform OSVersion)".
        AssemblyName assemblyName = (Assembly.GetEntryAssembly() != null) ?
            Assembly.GetEntryAssembly().GetName() : Assembly.GetExecutingAssembly().GetName();
        return String.Format(CultureInfo.InvariantCulture, "{0} {1} ({2} {3})", assemblyName.Name, assemblyName.Version,
          Environment.OSVersion.Platform, Environment.OSVersion.Version);
      }
    }
  }
}
