/*
 * Resolves a volume's device path string against HKLM\SYSTEM\CurrentControlSet\Enum to find the
 * device's driver key name, or parses vendor and product names out of it. GetDriverKeyName
 * recognises three path forms (USBSTOR, STORAGE#RemovableMedia and USB) and, for the first two,
 * walks from a USBSTOR ParentIdPrefix or instance id to the matching Enum\USB instance and reads
 * its Driver value. Parse reads the Ven_ and Prod_ tokens, using the USBSTOR device key name when
 * the path only carries a ParentIdPrefix. Both public methods swallow every exception and return
 * whatever they have found so far.
 */
using System;
using Microsoft.Win32;

namespace Solbenex.Components.Device
{
  /// <summary>
  /// UncParser parses UNC path and gets name of the driver
  /// </summary>
  public static class UncParser
  {
    /// <summary>
    /// Gets driver key name from path.
    /// </summary>
    /// <param name="uncPath">UNC path like \\?\Volume{785f6c19-feee-11de-bb63-001018f6e548}\</param>
    /// <returns>Returns driver key name like {36FC9E60-C465-11CF-8056-444553540000}\0000</returns>
    public static string GetDriverKeyName(string uncPath) {
      // Stays empty when no path form matches, no registry entry matches, or any step throws,
      // because the catch at the end discards the exception.
      string driverKeyName = "";

      try {
        // Lower-casing lets every later test use lower-case literals; registry key lookups with
        // the lowered names still work because Windows registry names are case-insensitive.
        string uncPathToLower = uncPath.ToLower();

        if (uncPathToLower.Contains("_??_usbstor")) {
          int idxStart = uncPathToLower.IndexOf("_??_usbstor");
          if (idxStart >= 0) {
            string uncPath2 = uncPathToLower.Substring(idxStart);
            // For a path like "_??_usbstor#disk&ven_a&prod_b#sn123&0#{guid}", parts[2] is
            // "sn123&0", and stripping gives "sn123".
            string[] parts = uncPath2.Split(new char[] { '#' });
            if (parts.Length > 2) {
              string devInsId = StripInstanceID(parts[2]);
              driverKeyName = GetDriverKeyNameFromInstanceID(devInsId);
            }
          }
        }
        else if (uncPathToLower.Contains(@"\??\storage#") ||
                 uncPathToLower.Contains(@"\\?\storage#")) {

          string[] parts = uncPathToLower.Split(new char[] { '#' });

          // Too few '#' segments throw here and end in the catch, leaving the result empty.
          if (parts[1] == "removablemedia" && parts[2].EndsWith("&rm")) {
            // For "…#removablemedia#7&abc&0&rm#…", dropping the three-character "&rm" gives
            // "7&abc&0", the form stored as a ParentIdPrefix under USBSTOR.
            string pnpDeviceID = parts[2].Substring(0, parts[2].Length - 3);

            // Yields the USBSTOR instance key name minus its last '&' segment, which is then
            // matched against Enum\USB instance names or their stripped ParentIdPrefix.
            string instanceID = GetInstanceIDFromPnPDeviceID(pnpDeviceID);
            if (instanceID != "") {
              driverKeyName = GetDriverKeyNameFromInstanceID(instanceID);
            }
          }

        }
        else if (uncPathToLower.Contains(@"\\?\usb#")) {
          string[] parts = uncPathToLower.Split(new char[] { '#' });

          if (parts.Length > 2) {
            string usbDeviceIDStr = parts[1];
            string usbInstanceIDStr = parts[2];

            string[] parts2 = usbDeviceIDStr.Split(new char[] { '&' });
            // Keeps only the first two '&' segments, so "vid_1&pid_2&mi_00" becomes "vid_1&pid_2",
            // the parent device key under Enum\USB.
            if (parts2.Length > 2) {
              usbDeviceIDStr = parts2[0] + "&" + parts2[1];
            }

            RegistryKey hkml = Registry.LocalMachine;
            RegistryKey enumKey = hkml.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB");
            if (enumKey != null) {
              enumKey = enumKey.OpenSubKey(usbDeviceIDStr);
              if (enumKey != null && !String.IsNullOrEmpty(usbInstanceIDStr)) {
                RegistryKey subKey = enumKey.OpenSubKey(usbInstanceIDStr);

                // An exact instance key is enough; otherwise the instance whose ParentIdPrefix
                // begins the instance string is used.
                if (subKey != null) {
                  // if device key found enough
                  driverKeyName = subKey.GetValue("Driver") as String;
                }
                else if (enumKey.SubKeyCount > 0) {
                  // try to find instance device by ParentIDPrefix
                  string[] allInstKeys = enumKey.GetSubKeyNames();
                  foreach (string subKeyName in allInstKeys) {
                    subKey = enumKey.OpenSubKey(subKeyName);
                    string parentIdPrefix = subKey.GetValue("ParentIdPrefix") as string;
                    if (parentIdPrefix != null && usbInstanceIDStr.StartsWith(parentIdPrefix)) {
                      driverKeyName = subKey.GetValue("Driver") as String;
                      break;
                    }
                  }

                  // Falls back to the first instance key; the SubKeyCount check above guarantees
                  // subKeys[0] exists.
                  if (String.IsNullOrEmpty(driverKeyName)) {
                    string[] subKeys = enumKey.GetSubKeyNames();
                    subKey = enumKey.OpenSubKey(subKeys[0]);
                    driverKeyName = subKey.GetValue("Driver") as String;
                  }
                }
              }
            }
          }
        }
      }
      catch { }

      return driverKeyName;
    }

    /// <summary>
    /// Parses UNC path and gets vendor and product names.
    /// </summary>
    /// <param name="uncPath">UNC path.</param>
    /// <param name="vendor">Vendor name.</param>
    /// <param name="product">Product name.</param>
    public static void Parse(string uncPath, out string vendor, out string product) {
      vendor = null;
      product = null;

      try {
        // Unlike GetDriverKeyName this test is case-sensitive; ss[1] is the
        // "Disk&Ven_…&Prod_…&Rev_…" segment.
        if (uncPath.StartsWith(@"_??_USBSTOR")) {
          string[] ss = uncPath.Split(new char[] { '#' });
          GetDevInfo(ss[1], ref vendor, ref product);
        }
        else if (uncPath.StartsWith(@"\??\STORAGE") ||
                 uncPath.StartsWith(@"\\?\STORAGE")) {

          string[] parts = uncPath.Split(new char[] { '#' });

          if (parts[1] == "RemovableMedia" && parts[2].EndsWith("&RM")) {
            string pnpDeviceID = parts[2].Substring(0, parts[2].Length - 3);
            string devId = GetUSBSTORDevice(pnpDeviceID);
            if (devId != null) {
              GetDevInfo(devId, ref vendor, ref product);
            }
          }
        }

        // Removes a repeated vendor prefix: vendor "Acme" and product "Acme Stick" leave product
        // "Stick".
        if (vendor != null && product != null) {
          if (product.StartsWith(vendor)) {
            product = product.Substring(vendor.Length).Trim();
          }
        }
      }
      catch (Exception) { }
    }

    /// <summary>
    /// A later Ven_ or Prod_ token overwrites an earlier one; underscores become spaces, and the
    /// ref values stay unchanged when no token matches.
    /// </summary>
    private static void GetDevInfo(String dev, ref string vendor, ref string product) {
      String[] parts = dev.Split(new char[] { '&' });

      foreach (string s1 in parts) {
        if (s1.StartsWith(@"Ven_")) {
          vendor = s1.Substring(4).Replace("_", " ");
        }
        else if (s1.StartsWith(@"Prod_")) {
          product = s1.Substring(5).Replace("_", " ");
        }
      }
    }

    /// <summary>
    /// Finds device ID by ParentIdPrefix.
    /// </summary>
    /// <param name="devId">Device description.</param>
    /// <returns></returns>
    private static string GetUSBSTORDevice(string devId) {
      // Returns the first-level USBSTOR key name, such as "Disk&Ven_…&Prod_…", because that is
      // what GetDevInfo parses; the ParentIdPrefix comparison is exact and case-sensitive, and
      // null means no match.
      RegistryKey hkml = Registry.LocalMachine;
      RegistryKey softwareKey = hkml.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USBSTOR");

      if (softwareKey == null) {
        return null;
      }

      RegistryKey x, y;
      string parentIdPref;

      foreach (string xName in softwareKey.GetSubKeyNames()) {
        x = softwareKey.OpenSubKey(xName);
        if (x != null) {
          foreach (string yName in x.GetSubKeyNames()) {
            y = x.OpenSubKey(yName);
            if (y != null) {
              parentIdPref = (String)y.GetValue("ParentIdPrefix");
              if (parentIdPref == devId) {
                return xName;
              }
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Compares ParentIdPrefix case-insensitively and returns the matching instance key name minus
    /// its last '&amp;' segment, or "" when nothing matches.
    /// </summary>
    private static string GetInstanceIDFromPnPDeviceID(string pnpDeviceID) {
      string instanceID = "";

      RegistryKey hkml = Registry.LocalMachine;
      RegistryKey softwareKey = hkml.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USBSTOR");

      if (softwareKey != null) {
        RegistryKey x, y;
        string parentIdPref;

        foreach (string xName in softwareKey.GetSubKeyNames()) {
          x = softwareKey.OpenSubKey(xName);
          if (x != null) {
            foreach (string yName in x.GetSubKeyNames()) {
              y = x.OpenSubKey(yName);
              if (y != null) {
                parentIdPref = (String)y.GetValue("ParentIdPrefix");
                if (parentIdPref != null && parentIdPref.ToLower() == pnpDeviceID.ToLower()) {
                  instanceID = StripInstanceID(yName);
                  break;
                }
              }
            }
            // Stops the outer scan once an inner match was found, since the inner break only
            // leaves the instance loop.
            if (instanceID != "") {
              break;
            }
          }
        }
      }
      return instanceID;
    }

    /// <summary>
    /// Cuts everything from the last '&amp;': "abc&amp;0" becomes "abc"; text without '&amp;' is
    /// returned as is.
    /// </summary>
    private static string StripInstanceID(string instanceID) {
      string newId = instanceID;

      int i = instanceID.LastIndexOf('&');
      if (i != -1) {
        newId = instanceID.Substring(0, i);
      }

      return newId;
    }

    /// <summary>
    /// Gets driver key name given instance id
    /// </summary>
    /// <param name="instanceID">Instance id like USB#VID_03F0&PID_1111#201007080745</param>
    /// <returns>Returns driver key name like {36FC9E60-C465-11CF-8056-444553540000}\0000</returns>
    private static string GetDriverKeyNameFromInstanceID(string instanceID) {
      string driverKeyName = "";

      RegistryKey hkml = Registry.LocalMachine;
      RegistryKey enumKey = hkml.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB");

      if (enumKey != null) {
        RegistryKey x, y;
        string strippedInstanceID;

        // Scans every device and instance under Enum\USB until an instance matches by key name or
        // by stripped ParentIdPrefix, both compared case-insensitively.
        foreach (string xName in enumKey.GetSubKeyNames()) {
          x = enumKey.OpenSubKey(xName);
          if (x != null) {
            foreach (string yName in x.GetSubKeyNames()) {
              y = x.OpenSubKey(yName);
              // A missing ParentIdPrefix defaults to "", so instances without one can only match
              // by key name.
              strippedInstanceID = StripInstanceID((String)y.GetValue("ParentIdPrefix", ""));
              if (yName.ToLower() == instanceID.ToLower() || strippedInstanceID.ToLower() == instanceID.ToLower()) {
                driverKeyName = y.GetValue("Driver") as String;
                break;
              }
            }
          }
          if (driverKeyName != "") {
            break;
          }
        }
      }

      return driverKeyName;
    }
  }
}
