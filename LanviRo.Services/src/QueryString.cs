/*
 * Collects request parameters as URI-escaped key/value pairs, pre-seeded with hardwareid and
 * applicationid. It renders them as key=value pairs joined by &, for use as a GET query or a
 * form-encoded POST body.
 */
using System;
using System.Collections.Generic;

namespace LanviRo.Services
{
  class QueryString
  {
    private Dictionary<String, String> _params = new Dictionary<string, string>();

    public QueryString()
    {
      Add("hardwareid", LanviRoClient.MachineId.ToString());
      Add("applicationid", LanviRoClient.ApplicationId);
    }

    public override string ToString()
    {
      List<string> pairs = new List<string>();
      foreach (KeyValuePair<string, string> pair in _params)
      {
        pairs.Add(String.Format("{0}={1}", pair.Key, pair.Value));
      }
      return String.Join("&", pairs.ToArray());
    }

    public void Add(string key, string value)
    {
      if (value == null)
      {
        value = "";
      }
      // Dictionary.Add throws on a repeated key, including hardwareid or applicationid added a
      // second time. Example: Add("a b", "x&y") stores a%20b=x%26y.
      _params.Add(Uri.EscapeDataString(key), Uri.EscapeDataString(value));
    }
  }
}
