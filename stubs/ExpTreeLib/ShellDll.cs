// Stands in for ExpTreeLib's ShellDll (its shell API declarations; not served): the special-folder id the code
// names, with the Windows SDK's value.
namespace ExpTreeLib
{
    public static class ShellDll
    {
        public enum CSIDL
        {
            NETWORK = 0x0012
        }
    }
}
