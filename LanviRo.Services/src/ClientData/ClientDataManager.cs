/*
 * Asks the web service whether a newer client build exists and whether an account may retrieve
 * artwork. UpdateCheck posts the language and version through LanviRoClient, which resolves the
 * path against the configured EndPoint. It then streams the XML reply into ReadUpdateData to build
 * an UpdateData. IsEntitled skips EndPoint and sends a GET to a fixed absolute address with the
 * account id and email, mapping 200 to true and 401 to false. Both build their parameters with
 * QueryString, so every request also carries the hardware and application ids.
 */
using System;
using System.Net;
using System.Xml;

namespace LanviRo.Services.ClientData
{
  public class ClientDataManager
  {
    /// <summary>
    /// Returns null in three cases: the request fails with a WebException, the XML is malformed
    /// (which is logged), or the reply holds no non-empty update element.
    /// </summary>
    public static UpdateData UpdateCheck(string language, string version)
    {
      QueryString qs = new QueryString();
      qs.Add("language", language);
      qs.Add("version", version);

      try
      {
        using (HttpWebResponse response = LanviRoClient.GetPOSTResponse(new Uri("client/update_check.xml", UriKind.Relative), qs))
        {
          // Any status outside 200–299 is raised as a WebException, which the catch below
          // swallows, so the caller just sees null.
          if (response.StatusCode < HttpStatusCode.OK || (int)response.StatusCode >= 300)
          {
            throw new WebException("UpdateCheck error", null, WebExceptionStatus.UnknownError, response);
          }

          UpdateData updateData = null;

          using (System.IO.Stream stream = response.GetResponseStream())
          {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CloseInput = true;
            // Fragment conformance lets the reader accept a reply that has no single root element
            // or XML declaration.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            settings.ValidationType = ValidationType.None;

            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
              while (reader.Read())
              {
                // The update tag is matched ignoring case, while its children are matched exactly
                // in ReadUpdateData. If several update elements appear, the last one parsed wins.
                if (reader.Name.Equals("update", StringComparison.InvariantCultureIgnoreCase) && reader.IsStartElement() && !reader.IsEmptyElement)
                {
                  updateData = ReadUpdateData(reader);
                }
              }
            }
          }

          return updateData;
        }
      }
      catch (XmlException x)
      {
        Solbenex.Components.Common.ErrorLog.Default.WriteError(x, "UpdateCheck");
      }
      catch (WebException)
      {
      }
      return null;
    }

    /// <summary>
    /// Walks the children of an update element until its end tag. For each known child, the extra
    /// Read steps onto the text node, and ReadContent leaves the reader on the child's end tag,
    /// which the loop's next Read passes. Example:
    /// &lt;upgrade_available&gt;true&lt;/upgrade_available&gt; sets updateAvailable to true.
    /// Unknown elements are skipped, and missing ones keep their defaults (false or null). Null is
    /// returned if the input ends before &lt;/update&gt;.
    /// </summary>
    internal static UpdateData ReadUpdateData(XmlReader reader)
    {
      bool updateAvailable = false;
      bool updateRequired = false;
      string releaseNotesURL = null;
      string upgraderURL = null;
      string version = null;

      while (reader.Read())
      {
        if (reader.Name == "upgrade_available" && !reader.IsEmptyElement)
        {
          reader.Read();
          updateAvailable = reader.ReadContentAsBoolean();
        }
        else if (reader.Name == "upgrade_required" && !reader.IsEmptyElement)
        {
          reader.Read();
          updateRequired = reader.ReadContentAsBoolean();
        }
        else if (reader.Name == "update_notes_url" && !reader.IsEmptyElement)
        {
          reader.Read();
          releaseNotesURL = reader.ReadContentAsString();
        }
        else if (reader.Name == "updater_url" && !reader.IsEmptyElement)
        {
          reader.Read();
          upgraderURL = reader.ReadContentAsString();
        }
        else if (reader.Name == "update_version" && !reader.IsEmptyElement)
        {
          reader.Read();
          version = reader.ReadContentAsString();
        }
        else if (reader.Name == "update" && reader.NodeType == XmlNodeType.EndElement)
        {
          return new UpdateData(updateRequired, updateAvailable, releaseNotesURL, upgraderURL, version);
        }
      }
      return null;
    }

    /// <summary>
    /// Wraps the whole request in a TimeLogger scope. Any outcome other than 200 or 401 ends in a
    /// WebException.
    /// </summary>
    public static bool IsEntitled(string accountId, string email)
    {
      using (Solbenex.Components.Common.TimeLogger logger = new Solbenex.Components.Common.TimeLogger("Entitlement WebRequest"))
      {
        QueryString qs = new QueryString();
        qs.Add("email", email);
        qs.Add("order_id", accountId);

        Uri uri = new Uri("https://www.media-sync.example/api/v1/desktop/entitlement/attempt_auth");
        try
        {
          using (HttpWebResponse response = LanviRoClient.GetGETResponseBypassingEndPoint(uri, qs))
          {
            int statusCode = (int)response.StatusCode;
            // Only exactly 200 counts as entitled. Any other success or redirect code becomes a
            // WebException with no response, which the catch below rethrows without logging.
            if (statusCode == (int)HttpStatusCode.OK)
            {
              Solbenex.Components.Common.ErrorLog.Default.WriteMessage("Computer is entitled to retrieve artwork");
              return true;
            }
            throw new WebException("Entitlement error: status code " + statusCode, null, WebExceptionStatus.UnknownError, null);
          }
        }
        catch (WebException webEx)
        {
          using (HttpWebResponse errorResponse = webEx.Response as HttpWebResponse)
          {
            if (errorResponse != null)
            {
              // A 401 is the "not entitled" answer and the only failure that returns a value
              // instead of throwing.
              if (errorResponse.StatusCode == HttpStatusCode.Unauthorized)
              {
                Solbenex.Components.Common.ErrorLog.Default.WriteMessage("Computer is not entitled to retrieve artwork");
                return false;
              }
              // For other error responses, the body is read as UTF-8 to put the server's
              // explanation in the log before rethrowing.
              string description = "unknown error";
              using (System.IO.Stream stream = errorResponse.GetResponseStream())
              {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
                {
                  description = reader.ReadToEnd();
                }
              }
              Solbenex.Components.Common.ErrorLog.Default.WriteError("Entitlement web service call failed: " + description);
            }
          }
          throw webEx;
        }
      }
    }
  }
}
