// Stands in for ExpTreeLib's ShellDll (its shell API declarations; not served): the special-folder ids the code
// names, with the Windows SDK's values.
namespace ExpTreeLib
{
    public static class ShellDll
    {
        public enum CSIDL
        {
            DRIVES = 0x0011,
            NETWORK = 0x0012
        }
    }
}
