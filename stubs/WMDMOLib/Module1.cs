// Stand-in for the global native functions of the WMDM C++/CLI code (decompiled as Module1), here the
// deleting destructor of CSecureChannelClient.
using System;
using System.Runtime.InteropServices;

public static class Module1
{
    /// <summary>
    /// Destroys a secure channel client; bit 0 of the flags also frees its memory, as a C++ deleting
    /// destructor does. The stand-in client holds nothing to destroy and lives in memory from
    /// Marshal.AllocHGlobal, so freeing hands that memory back.
    /// </summary>
    public static unsafe void ug(CSecureChannelClient* channelClient, uint flags)
    {
        if ((flags & 1u) != 0)
        {
            Marshal.FreeHGlobal((IntPtr)channelClient);
        }
    }
}
