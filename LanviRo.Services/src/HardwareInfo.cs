/*
 * Reads the Windows MachineGuid registry value through direct advapi32 calls so that a specific
 * registry view can be requested. Each try opens the key under HKEY_LOCAL_MACHINE, queries once to
 * learn the value's type and byte size, reads the bytes with GetBinaryValue, decodes them and
 * closes the key. GetMachineGuid makes this try in the 64-bit view and then the 32-bit view. The
 * result is null when neither view yields a string value. The public constants mirror the Win32
 * status codes and access-mask bits used with these calls.
 */
using System;
using System.Net.NetworkInformation;
using System.Text;
using Microsoft.Win32;

namespace LanviRo.Services
{
  class HardwareInfo
  {
    //
    // Return Value
    //

    public const int Success = 0;
    public const int FileNotFound = 2;
    public const int AccessDenied = 5;
    public const int InvalidParameter = 87;
    public const int MoreData = 234;
    public const int NoMoreEntries = 259;
    public const int MarkedForDeletion = 1018;
    public const int BufferMaxLength = 2048;

    //
    // Predefined Keys
    //

    public static UIntPtr HKEY_CURRENT_USER = (UIntPtr)2147483649;
    public static UIntPtr HKEY_LOCAL_MACHINE = (UIntPtr)2147483650;

    //
    // Registry Access Mask Bits
    //

    public static int KEY_QUERY_VALUE = 0x00000001;
    public static int KEY_READ = 0x00020019;
    public static int KEY_SET_VALUE = 0x00000002;
    public static int KEY_CREATE_SUB_KEY = 0x00000004;
    public static int KEY_ENUMERATE_SUB_KEYS = 0x00000008;
    public static int KEY_WOW64_64KEY = 0x00000100; // 64 View
    public static int KEY_WOW64_32KEY = 0x00000200; // 32 View

    //
    // Registry Access Functions
    //

    [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "RegOpenKeyExW", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    public static extern int RegOpenKeyExW(UIntPtr hKey, string subKey, uint options, int sam, out UIntPtr phkResult);

    [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "RegEnumKeyW", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = false)]
    private static extern int RegEnumKeyW(UIntPtr keyBase, int index, StringBuilder nameBuffer, int bufferLength);

    [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "RegCloseKey", SetLastError = true)]
    private static extern int RegCloseKey(UIntPtr hKey);

    [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "RegQueryValueExW", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    private static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, IntPtr lpReserved, out RegistryValueKind lpType, [System.Runtime.InteropServices.Out] byte[] lpData, ref uint lpcbData);

    [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "RegQueryValueExW", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    private static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, IntPtr lpReserved, out RegistryValueKind lpType, IntPtr zero, ref uint lpcbData);

    /// <summary>
    /// hive is a WOW64 view flag OR'ed into KEY_READ to pick which registry view is opened. The
    /// first RegQueryValueEx passes a null buffer, so it only reports type and size. The value is
    /// read only when its type is String.
    /// </summary>
    private static string GetMachineGuid(int hive)
    {
      string guid = null;
      UIntPtr h;

      int status = HardwareInfo.RegOpenKeyExW(
        HKEY_LOCAL_MACHINE,
        "SOFTWARE\\\\Microsoft\\\\Cryptography",
        0,
        KEY_READ | hive,
        out h);

      if (status == Success)
      {
        uint size = 0;
        RegistryValueKind kind;
        byte[] data;

        if (HardwareInfo.RegQueryValueEx(h, "MachineGuid", IntPtr.Zero, out kind, IntPtr.Zero, ref size) == Success &&
            kind == RegistryValueKind.String &&
            HardwareInfo.GetBinaryValue(h, "MachineGuid", out data, size) == Success)
        {
          // The bytes are UTF-16 and normally include the terminating NUL, so trailing NULs are
          // trimmed to leave only the text. Example: 37 stored characters (74 bytes) become a
          // 36-character string.
          string partial = Encoding.Unicode.GetString(data);

          int zero = partial.IndexOf('\0');
          if (zero != -1)
          {
            partial = partial.TrimEnd(new char[] { '\0' });
          }

          guid = partial;
        }

        // The handle is closed only on the path where the open succeeded.
        HardwareInfo.RegCloseKey(h);
      }
      return guid;
    }

    /// <summary>
    /// Reads size bytes of the named value into a new buffer. data is assigned even when the call
    /// fails, so callers must check the returned status first.
    /// </summary>
    private static int GetBinaryValue(UIntPtr handle, string name, out byte[] data, uint size)
    {
      byte[] buffer = new byte[(int)size];
      uint bufferSize = size;

      RegistryValueKind valueType;
      int ret = RegQueryValueEx(handle, name, IntPtr.Zero, out valueType, buffer, ref bufferSize);

      data = buffer;
      return ret;
    }

    /// <summary>
    /// Tries the 64-bit registry view first and falls back to the 32-bit view only when that
    /// returns null.
    /// </summary>
    public static string GetMachineGuid()
    {
      string guid = HardwareInfo.GetMachineGuid(KEY_WOW64_64KEY);
      if (guid == null)
      {
        guid = HardwareInfo.GetMachineGuid(KEY_WOW64_32KEY);
      }
      return guid;
    }
  }
}
