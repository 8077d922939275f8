using System;
using System.Text;
using Microsoft.Win32;
using USBLib;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
  /// <summary>
  /// DeviceInfo contains information about USB device
  /// </summary>
  public class DeviceInfo
  {
    /// <summary>
    /// Vendor like SanDisk
    /// </summary>
    public string Vendor;
    /// <summary>
    /// Product like Cruzer
    /// </summary>
    public string Product;
    /// <summary>
    /// USB device id like USB\VID_03F0&PID_1111
    /// </summary>
    public string ID;
    /// <summary>
    /// Device driver
    /// </summary>
    public string Driver;
    /// <summary>
    /// Some instance id that is not so important.
    /// </summary>
    public string InstanceID;
    /// <summary>
    /// UsbStor instance id like \_??_USBSTOR#Disk&Ven_HTC&Prod_Android_Phone&Rev_ 2.00#7&361ef3eb&0&TIANYU0510005804&0#{53f56307-b6bf-11d0-94
    /// f2-00a0c91efb8b}. Useful for processing UNC paths.
    /// </summary>
    public string UsbStorInstanceID;
    /// <summary>
    /// VID like 03F0
    /// </summary>
    public string VID;
    /// <summary>
    /// PID like 1111.
    /// </summary>
    public string PID;
    /// <summary>
    /// serial number
    /// </summary>
    public string SerialNumber;

    /// <summary>
    /// Constructs the default instance.
    /// </summary>
    public DeviceInfo()
    {
      Vendor = string.Empty;
      Product = string.Empty;
      ID = string.Empty;
      Driver = string.Empty;
      InstanceID = string.Empty;
      VID = string.Empty;
      PID = string.Empty;
      SerialNumber = string.Empty;
    }

    /// <summary>
    /// Retreieves device attribute from registry.
    /// </summary>
    /// <param name="type">
    /// Device type in registry: USB or USBSTOR
    /// </param>
    /// <param name="devId">Device Id</param>
    /// <param name="keyName">Attribute name</param>
    /// <returns>Returns attribute value.</returns>
    static Object GetDeviceValue(string type, string devId, string keyName) {
      Object res = null;

      RegistryKey hkml = Registry.LocalMachine;
      RegistryKey enumKey = hkml.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + type);

      if (enumKey == null) {
        return null;
      }

      RegistryKey parentKey;
      RegistryKey sk;
      String parentIdPref;

      // Walks every device and instance under Enum\<type>; an instance matches by its key name or
      // by its ParentIdPrefix with the last "&" segment removed. The first match wins.
      foreach (string parentId in enumKey.GetSubKeyNames()) {
        parentKey = enumKey.OpenSubKey(parentId);
        if (parentKey != null) {
          foreach (string devInsId in parentKey.GetSubKeyNames()) {
            sk = parentKey.OpenSubKey(devInsId);
            if (sk != null) {
              parentIdPref = StripInstanceID((String)sk.GetValue("ParentIdPrefix", ""));
              if (devInsId == devId || parentIdPref == devId) {
                res = sk.GetValue(keyName);
                sk.Close();
                break;
              }
              sk.Close();
            }
          }
          parentKey.Close();
          if (res != null) {
            break;
          }
        }
      }

      enumKey.Close();

      return res;
    }

    // Find device id by parentIdPrefix
    // parentIdPrefix is postfix of USBSTOR device id
    static bool GetDeviceIdForParentIdPrefix(String parentIdPrefix, out string devId, out string devName)
    {
      bool found = false;
      devId = devName = null;

      RegistryKey hkml = Registry.LocalMachine;
      RegistryKey enumKey = hkml.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USBSTOR");

      if (enumKey == null) {
        return false;
      }

      RegistryKey parentKey;
      RegistryKey sk;
      String parentIdPref;

      // Exact, case-sensitive ParentIdPrefix match; devName gets the device key name (Disk&Ven_…)
      // and devId the instance key name.
      foreach (string parentId in enumKey.GetSubKeyNames()) {
        parentKey = enumKey.OpenSubKey(parentId);
        if (parentKey != null) {
          foreach (string devInsId in parentKey.GetSubKeyNames()) {
            sk = parentKey.OpenSubKey(devInsId);
            if (sk != null) {
              parentIdPref = (String)sk.GetValue("ParentIdPrefix");
              sk.Close();
              if (parentIdPref == parentIdPrefix) {
                devName = parentId;
                devId = devInsId;
                found = true;
                break;
              }
            }
          }
          parentKey.Close();
          if (found) {
            break;
          }
        }
      }

      enumKey.Close();

      return found;
    }

    /// <summary>
    /// Try get device by drive letter.
    /// </summary>
    /// <param name="drive">Drive letter like h:</param>
    /// <returns>Returns DeviceInfo structure. In case of errors returns default DeviceInfo.</returns>
    public static DeviceInfo TryGetDeviceInfo(string drive) {
      try {
        return GetDeviceInfo(drive);
      }
      catch (Exception) {
        return new DeviceInfo();
      }
    }
    
    public static string FormatUSBID(string usbID) {
      return usbID;
    }

    /// <summary>
    /// Get device info given the letter of the drive.
    /// </summary>
    /// <param name="drive">Drive letter like h:</param>
    /// <returns>Returns DeviceInfo structure. In case of errors returns default DeviceInfo.</returns>
    public static DeviceInfo GetDeviceInfo(string drive) {
      DeviceInfo di = new DeviceInfo();

      // Only the first two characters are used, so "h:\" and "h:" both become "h:"; a string
      // shorter than two characters throws, and TryGetDeviceInfo turns that into a default
      // DeviceInfo.
      drive = drive.Substring(0, 2);

      // Try to get device info
      string instID = null; // instance id like \_??_USBSTOR#Disk&Ven_HTC&Prod_Android_Phone&Rev_2.00#7&361ef3eb&0&TIANYU0510005804&0#{53f56307-b6bf-11d0-94f2-00a0c91efb8b}
      string addInfo;

      try {
        addInfo = null;
        // find device over WMI
        USB.USBDevice usbDev = USB.FindDriveLetter(drive, ref instID, ref addInfo);
        if (usbDev != null) {
          di = ConvertToDeviceInfo(usbDev);
          return di;
        }
        // When the library finds no device, whatever ID it reported is kept in di.ID as a fallback
        // for the registry branches to overwrite.
        if (!string.IsNullOrEmpty(addInfo)) {
          di.ID = addInfo;
        } else if (instID != null) {
          di.ID = FormatUSBID(instID);
        }
      }
      catch (Exception) {
      }

      RegistryKey hkml = Registry.LocalMachine;
      RegistryKey softwareKey = hkml.OpenSubKey(@"SYSTEM\MountedDevices");

      if (softwareKey == null) {
        return di;
      }

      // MountedDevices stores one binary value per drive, named like "\DosDevices\H:".
      Object val = softwareKey.GetValue(System.String.Format("\\DosDevices\\{0}", drive));

      if (val == null) {
        softwareKey.Close();
        return di;
      }

      // The mounted device string looks something like this:
      // \_??_USBSTOR#Disk&Ven_Kingston&Prod_DataTraveler_G3&Rev_1.00#00146384F1D0A021&0#{53f56307-b6bf-11d0-94f2-00a0c91efb8b}#\??\USBSTOR#Disk&Ven_Kingston&Prod_DataTraveler_G3&Rev_1.00#00146384F1D0A021&0#{53f56307-b6bf-11d0-94f2-00a0c91efb8b}#\??\USB#VID_0930&PID_135E#00146384F1D0A021#\??\USB#VID_0930&PID_135E#00146384F1D0A021
      string val2 = System.Text.Encoding.Unicode.GetString((byte[])val);

      softwareKey.Close();

      string devInsID = null;

      if (val2.StartsWith(@"_??_USBSTOR")) {
        Object o2;

        // For the sample above, parts[1] is "Disk&Ven_…&Prod_…&Rev_…" and parts[2] is the USBSTOR
        // instance id such as "00146384F1D0A021&0".
        String[] parts = val2.Split("#".ToCharArray());
        o2 = GetDeviceValue("USBSTOR", parts[2], "Driver");
        if (o2 != null) {
          di.Driver = o2 as string;
        }

        // Dropping the last "&" segment turns "00146384F1D0A021&0" into "00146384F1D0A021", the
        // USB parent instance key name.
        o2 = GetDeviceValue("USB", StripInstanceID(parts[2]), "HardwareID");
        if (o2 != null) {
          string[] hwIds = o2 as string[];
          // The last entry of the HardwareID multi-string is used as the device id.
          di.ID = FormatUSBID(hwIds[hwIds.Length - 1]);
        }

        // Ven_/Prod_ are read later from this segment.
        devInsID = parts[1];
      }
      else if (val2.StartsWith(@"\??\SBP2")) {
        Object o2 = null;

        String[] parts = val2.Split("#".ToCharArray());
        // For SBP2 the vendor and product come directly from the first two "&" fields of the
        // second "#" segment.
        String[] parts2 = parts[1].Split("&".ToCharArray());

        di.Vendor = parts2[0].Replace("_", " ");
        di.Product = parts2[1].Replace("_", " ");
        di.ID = System.String.Format(@"SBP2\{0}&{1}", parts2[0], parts2[1]);

        o2 = GetDeviceValue("SBP2", parts[2], "Driver");
        if (o2 != null) {
          di.Driver = o2 as string;
        }
      }
      else if (val2.StartsWith(@"\??\STORAGE") ||
               val2.StartsWith(@"\\?\STORAGE")) {
        String[] parts = val2.Split("#".ToCharArray());

        // Only removable media entries ending in "&RM" are handled; removing those three
        // characters leaves the ParentIdPrefix of a USBSTOR instance.
        if (parts[1] == "RemovableMedia" && parts[2].EndsWith("&RM")) {
          string parentIdPrefix = parts[2].Substring(0, parts[2].Length - 3);

          string devId;
          if (GetDeviceIdForParentIdPrefix(parentIdPrefix, out devId, out devInsID)) {

            Object o2 = null;
            o2 = GetDeviceValue("USBSTOR", devId, "Driver");
            di.Driver = o2 != null ? o2 as string : string.Empty;

            o2 = null;
            // Each pass removes one more trailing "&" segment, so up to three progressively
            // shorter ids are tried; once no "&" remains the id stays the same.
            int tryCnt = 0;
            while (tryCnt++ < 3) {
              devId = StripInstanceID(devId);
              o2 = GetDeviceValue("USB", devId, "HardwareID");
              if (o2 != null) {
                break;
              }
            }

            if (o2 != null) {
              String[] hwIds = o2 as string[];
              // Upper-cased so the "USB\VID_" prefix check below matches regardless of registry
              // casing.
              di.ID = hwIds[hwIds.Length - 1].ToUpper();
            }
          }
        }
      }
      else {
        // unknown device type
        return di;
      }

      // If the registry-derived ID carries no VID/PID, the id from the USB library is tried
      // instead, and that id is written to the error log.
      if (!SetVidPidFromInstanceId(di.ID, ref di)) {
        SetVidPidFromInstanceId(instID, ref di);
        ErrorLog.Default.WriteMessage("Original device id: " + instID);
      }

      if (devInsID != null) {
        foreach (string attr in devInsID.Split("&".ToCharArray())) {
          if (attr.StartsWith("Ven_")) {
            di.Vendor = attr.Substring(4).Replace("_", " ");
          }
          else if (attr.StartsWith("Prod_")) {
            di.Product = attr.Substring(5).Replace("_", " ");
          }
        }
      }

      // Strips a repeated vendor prefix, e.g. Vendor "Kingston", Product "Kingston DataTraveler"
      // gives Product "DataTraveler".
      if (di.Vendor != null && di.Product != null) {
        if (di.Product.StartsWith(di.Vendor)) {
          di.Product = di.Product.Substring(di.Vendor.Length).Trim();
        }
      }

      return di;
    }

    private static bool SetVidPidFromInstanceId(string instanceId, ref DeviceInfo di) {
      if (instanceId != null && instanceId.StartsWith(@"USB\VID_")) {
        try {
          // Fixed offsets for "USB\VID_xxxx&PID_yyyy": VID starts at 8, PID at 17. A shorter
          // string throws and false is returned.
          di.VID = instanceId.Substring(8, 4);
          di.PID = instanceId.Substring(17, 4);
          return true;
        }
        catch { }
      }

      return false;
    }

    /// <summary>
    /// Get device info given USB device instance ID.
    /// </summary>
    /// <param name="instanceId">Instance ID from <see cref="System.DeviceManagement.PnpEntityList"/></param>
    /// <returns>Returns device information <see cref="DeviceInfo"/> structure.</returns>
    public static DeviceInfo GetDeviceInfoByInstanceId(string instanceId) {
      return ConvertToDeviceInfo(USB.FindDeviceByInstanceID(instanceId));
    }

    /// <summary>
    /// Converts USBDevice to DeviceInfo
    /// </summary>
    /// <param name="usbDev">USB device</param>
    /// <returns>Returns converted device information.</returns>
    public static DeviceInfo ConvertToDeviceInfo(USB.USBDevice usbDev) {
      DeviceInfo di = new DeviceInfo();
      if (usbDev != null) {
        di.Vendor = usbDev.Manufacturer;
        di.Product = usbDev.Product;
        di.Driver = usbDev.DriverKey;
        di.ID = FormatUSBID(usbDev.InstanceID);
        di.SerialNumber = usbDev.SerialNumber;
        // InstanceID keeps only the text after the last backslash, e.g. the serial part of
        // "USB\VID_0930&PID_135E\0014…".
        int i = usbDev.InstanceID.LastIndexOf('\\');
        if (i >= 0) {
          di.InstanceID = usbDev.InstanceID.Substring(i + 1);
        }
        if (di.ID.StartsWith(@"USB\VID_")) {
          try {
            di.VID = di.ID.Substring(8, 4);
            di.PID = di.ID.Substring(17, 4);
          }
          catch { }
        }
      }
      return di;
    }

    private static string StripInstanceID(string instanceID) {
      string newId = instanceID;

      // Removes the last "&" segment: "7&361ef3eb&0" becomes "7&361ef3eb"; a string without "&" is
      // returned unchanged.
      int i = instanceID.LastIndexOf('&');
      if (i != -1) {
        newId = instanceID.Substring(0, i);
      }

      return newId;
    }
  }
}
