/*
 * Declares the managed side of the native ConnAPI.dll library through platform invoke: callback
 * delegate types, structures whose field order mirrors native layouts, static extern functions and
 * three bit-test helpers. The functions work on handles. There is library setup and teardown, a
 * device-manager handle that lists and watches devices, a file-system handle opened by serial
 * number for memory, folder and file work, and search and trust calls. Each extern returns a uint
 * status, and the callers in this program treat 0 as success. Out values come back through pointer
 * parameters, so callers pin their variables with fixed or pass stack addresses.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Solbenex.Components.Device
{
#region Connectivity Class
    /// <summary>
    /// Holds no instance state: every member except the empty constructor is static, so callers use
    /// Connectivity.Name directly.
    /// </summary>
    public class Connectivity
    {
        public Connectivity() {}
        // ----------------------------------------------------------------------------
        // Callback delegates
        public delegate uint CallBack(int dwStatus, [MarshalAs(UnmanagedType.LPWStr)] string pstrSerialNumber);
        /// <summary>
        /// These delegate types, like CallBack above, are marshalled to native function pointers
        /// that the library can call after registration. The delegate object must therefore stay
        /// referenced while registered, as NokiaDeviceManager does by keeping its CallBack in a
        /// field. CallBack's serial number arrives already converted from a wide string.
        /// </summary>
        public delegate uint FSCallBack(int dwOperation, int dwStatus, int dwTransferredBytes, int dwAllBytes);
        /// <summary>
        /// The connection-info argument arrives as a raw IntPtr, so nothing is converted for the
        /// handler; it must read the memory itself.
        /// </summary>
        public delegate uint SearchCallBack(int dwState, IntPtr pConnInfoStructure);
        // ----------------------------------------------------------------------------
        // Common structures
        public struct CONAPI_APPLICATION_JAVA
        {
            public unsafe char* pstrFileNameJad;
            public unsafe char* pstrFileNameJar;
        }
        
        public struct CONAPI_APPLICATION_SIS
        {
            public unsafe char* pstrFileNameSis;
        }
        
        /// <summary>
        /// The two name fields are marshalled wide strings, so Marshal.PtrToStructure builds
        /// managed copies of them. String fields also make this struct a managed type, so it can
        /// only be read through Marshal calls, never through a typed pointer.
        /// </summary>
        public struct CONAPI_CONNECTION_INFO
        {
            public uint dwDeviceID;
            public uint dwMedia;
            [MarshalAs(UnmanagedType.LPWStr)] 
                public string pstrDeviceName;
            [MarshalAs(UnmanagedType.LPWStr)] 
                public string pstrAddress;
            public uint dwState;
        }
        
        
        /// <summary>
        /// Filled by CONAGetDevice or copied out of the CONAGetDevices buffer. Its char* fields are
        /// bare addresses that NokiaDevice reads later with new string(char*), which scans to the
        /// first null character. Copying the struct copies only the addresses, not the text.
        /// </summary>
        public struct CONAPI_DEVICE
        {
            public unsafe char* pstrSerialNumber;
            public unsafe char* pstrFriendlyName;
            public unsafe char* pstrModel;
            public unsafe char* pstrManufacturer;
            public uint dwNumberOfItems;
            /// <summary>
            /// NokiaDevice reads only the first entry here, as a CONAPI_CONNECTION_INFO, and only
            /// when dwNumberOfItems is above zero.
            /// </summary>
            public IntPtr pItems;
        }
        
        public struct CONAPI_FILE_INFO
        {
            public unsafe char* pstrName;
            public uint dwAttributes;
            /// <summary>
            /// A FILETIME split into two 32-bit halves; the 64-bit tick count is the high half
            /// shifted left 32 bits plus the low half.
            /// </summary>
            public System.Runtime.InteropServices.ComTypes.FILETIME tFolderTime;
            public uint dwFileSize;
            public unsafe char* pstrMIMEType;
        }
        
        /// <summary>
        /// With no StructLayout attribute a C# struct is laid out sequentially, so the three
        /// private fields still take their places ahead of pstrMemoryType. Removing or reordering
        /// any field changes the layout that CONAFindNextFolder and CONAFreeFolderInfoStructure
        /// receive.
        /// </summary>
        public struct CONAPI_FOLDER_INFO
        {
            public unsafe char* pstrName;
            uint dwAttributes;
            System.Runtime.InteropServices.ComTypes.FILETIME tFolderTime;
            unsafe char* pstrLabel;
            public unsafe char* pstrMemoryType;
        }
        // ----------------------------------------------------------------------------
        // Common functions
        
        [DllImport("ConnAPI.dll")]
        public static extern uint CONAInitialize(int dwVersion, [MarshalAs(UnmanagedType.LPWStr)] string pstrManufacturer, IntPtr pValue);
        
        [DllImport("ConnAPI.dll")]
        public static extern uint CONAUninitialize(int dwValue);
        
        /// <summary>
        /// Writes the new handle through the pointer, so the target must stay pinned for the call;
        /// NokiaDeviceManager pins its handle field with fixed.
        /// </summary>
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAOpenDM(IntPtr* phDMHandle);
        
        [DllImport("ConnAPI.dll")]
        public static extern uint CONACloseDM(IntPtr phDMHandle);

        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAGetDeviceCount(IntPtr phDMHandle, int* dwDeviceCount);
        
        /// <summary>
        /// pDevices is a caller-allocated buffer sized as the CONAGetDeviceCount result times the
        /// size of CONAPI_DEVICE. The count goes by pointer, and NokiaDeviceEnumerator uses the
        /// value left there afterwards to decide how many entries to copy.
        /// </summary>
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAGetDevices(IntPtr hDMHandle, int* dwDeviceCount, IntPtr pDevices);
        
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAGetDevice(IntPtr hDMHandle, [MarshalAs(UnmanagedType.LPWStr)] string pstrSerialNumber, CONAPI_DEVICE* pDevice);
        
        [DllImport("ConnAPI.dll")]
        public static extern uint CONAFreeDeviceStructure(int dwCount, IntPtr pDevices);
        
        [DllImport("ConnAPI.dll")]
        public static extern uint CONARefreshDeviceList(IntPtr hDMHandle, int uiValue);
        
        [DllImport("ConnAPI.dll")]
        public static extern uint CONARenameFriendlyName(IntPtr hDMHandle, [MarshalAs(UnmanagedType.LPWStr)] string pstrSerialNumber, [MarshalAs(UnmanagedType.LPWStr)] string pstrNewFriendlyName);
        
        /// <summary>
        /// NokiaDeviceManager passes dwState 0 when registering its delegate, then the same
        /// delegate with 1 in Dispose before closing the handle.
        /// </summary>
        [DllImport("ConnAPI.dll")]
        public static extern uint CONARegisterNotifyCallback(IntPtr hDMHandle, uint dwState, CallBack pfnNotify);
        
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAInstallApplication(IntPtr hFSHandle, uint dwApplicationType, IntPtr pApplicationStruct, uint dwOptions, char* pstrSourcePath, char* pstrTargetPath);
        // ----------------------------------------------------------------------------
        // File System functions
        
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAOpenFS([MarshalAs(UnmanagedType.LPWStr)] string pstrSerialNumber, uint* pdwMedia, IntPtr* phFSHandle, uint* pdwDeviceID);

        [DllImport("ConnAPI.dll")]
        public static extern uint CONACloseFS(IntPtr hFSHandle);
        
        [DllImport("ConnAPI.dll")]
        public static extern uint CONARegisterFSNotifyCallback(IntPtr hFSHandle, uint dwState, FSCallBack pFSNotify);
        
        /// <summary>
        /// Text comes back through char**, which the marshaller leaves alone: the caller gets a raw
        /// pointer and reads it itself. CONAGetCurrentFolder works the same way.
        /// </summary>
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAGetMemoryTypes(IntPtr hFSHandle, char** ppstrMemoryTypes);
        
        [DllImport("ConnAPI.dll")]
        public static extern uint CONARefreshDeviceMemoryValues(IntPtr hFSHandle);
        
        /// <summary>
        /// Three 64-bit outputs written through separate pointers, each of which must point at
        /// pinned or stack storage.
        /// </summary>
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAGetMemoryValues(IntPtr hFSHandle, [MarshalAs(UnmanagedType.LPWStr)] string pstrMemoryType, long* pdlFree, long* pdlTotal, long* pdlUsed);
        
        [DllImport("ConnAPI.dll")]
        public static extern uint CONASetCurrentFolder(IntPtr hFSHandle, [MarshalAs(UnmanagedType.LPWStr)] string pstrPath);
        
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAGetCurrentFolder(IntPtr hFSHandle, char** ppstrPath);

        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAFindBegin(IntPtr hFSHandle, uint dwFindOptions, IntPtr* phFindHandle, [MarshalAs(UnmanagedType.LPWStr)] string pstrTargetPath);
        
        /// <summary>
        /// The callee fills the structure at the given address. CONAPI_FOLDER_INFO and
        /// CONAPI_FILE_INFO hold only pointers, integers and a FILETIME, so they are blittable and
        /// a stack address works here and in CONAFindNextFile.
        /// </summary>
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAFindNextFolder(IntPtr hFindHandle, CONAPI_FOLDER_INFO* pFolderInfo);
        
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAFindNextFile(IntPtr hFindHandle, CONAPI_FILE_INFO* pFileInfo);
        
        [DllImport("ConnAPI.dll")]
        public static extern uint CONAFindEnd(IntPtr hFindHandle);
        
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAFreeFolderInfoStructure(CONAPI_FOLDER_INFO* pFolderInfo);
        
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAFreeFileInfoStructure(CONAPI_FILE_INFO* pFileInfo);
        
        [DllImport("ConnAPI.dll")]
        public static extern uint CONACreateFolder(IntPtr hFSHandle, [MarshalAs(UnmanagedType.LPWStr)] string pstrFolderName, [MarshalAs(UnmanagedType.LPWStr)] string pstrTargetPath);

        [DllImport("ConnAPI.dll")]
        public static extern uint CONARenameFolder(IntPtr hFSHandle, [MarshalAs(UnmanagedType.LPWStr)] string pstrFolderName, [MarshalAs(UnmanagedType.LPWStr)] string pstrFolderNameNew, [MarshalAs(UnmanagedType.LPWStr)] string pstrTargetPath);

        [DllImport("ConnAPI.dll")]
        public static extern uint CONARenameFile(IntPtr hFSHandle, [MarshalAs(UnmanagedType.LPWStr)] string pstrFolderName, [MarshalAs(UnmanagedType.LPWStr)] string pstrFolderNameNew, [MarshalAs(UnmanagedType.LPWStr)] string pstrTargetPath);
        
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAGetFileInfo(IntPtr hFSHandle, [MarshalAs(UnmanagedType.LPWStr)] string pstrFileName, CONAPI_FILE_INFO* pFileInfo, [MarshalAs(UnmanagedType.LPWStr)] string pstrTargetPath);

        [DllImport("ConnAPI.dll")]
        public static extern uint CONADeleteFolder(IntPtr hFSHandle, [MarshalAs(UnmanagedType.LPWStr)] string pstrFolderName, uint dwDeleteOptions, [MarshalAs(UnmanagedType.LPWStr)] string pstrTargetPath);
        
        [DllImport("ConnAPI.dll")]
        public static extern uint CONADeleteFile(IntPtr hFSHandle, [MarshalAs(UnmanagedType.LPWStr)] string pstrFileName, [MarshalAs(UnmanagedType.LPWStr)] string pstrTargetPath);

        [DllImport("ConnAPI.dll")]
        public static extern uint CONAMoveFile(IntPtr hFSHandle, uint dwOptions, [MarshalAs(UnmanagedType.LPWStr)] string pstrFileName, [MarshalAs(UnmanagedType.LPWStr)] string pstrSourcePath, [MarshalAs(UnmanagedType.LPWStr)] string pstrTargetPath);

        [DllImport("ConnAPI.dll")]
        public static extern uint CONACopyFile(IntPtr hFSHandle, uint dwOptions, [MarshalAs(UnmanagedType.LPWStr)] string pstrFileName, [MarshalAs(UnmanagedType.LPWStr)] string pstrSourcePath, [MarshalAs(UnmanagedType.LPWStr)] string pstrTargetPath);
        // ----------------------------------------------------------------------------
        // functions concerning configuring devices

        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONASearchDevices(IntPtr hDMHandle, uint uiSearchOptions, uint uiSearchTime, SearchCallBack pfnSearchNotify, uint* puiNumberOfStructures, IntPtr* ppConnInfoStructures);
        
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAFreeConnectionInfoStructures(uint uiNumberOfStructures, IntPtr* ppConnInfoStructures);
        
        /// <summary>
        /// All three text arguments are marshalled as wide strings; a null string goes across as a
        /// null pointer.
        /// </summary>
        [DllImport("ConnAPI.dll")]
        public static extern uint CONAChangeDeviceTrustedState(IntPtr hDMHandle, uint uiTrustedOperation, [MarshalAs(UnmanagedType.LPWStr)] string pstrAddress, [MarshalAs(UnmanagedType.LPWStr)] string pstrPassword, [MarshalAs(UnmanagedType.LPWStr)] string pstrName);
        // ----------------------------------------------------------------------------
        // Helper functions
        
        [DllImport("ConnAPI.dll")]
        public static extern unsafe uint CONAFreeString(char* pstrString);
        
        /// <summary>
        /// Tests the bit with value 2, while its siblings test 1 and 4, so one state can satisfy
        /// several helpers. With iState 6, this and CONAPI_IS_DEVICE_PCSUITE_TRUSTED return true
        /// and CONAPI_IS_DEVICE_UNPAIRED returns false.
        /// </summary>
        public static bool CONAPI_IS_DEVICE_PAIRED(uint iState)
        {
            return (((iState & 2u) != 0)) ? true : false;
        }
        
        /// <summary>
        /// Only the lowest bit counts, so 3 gives true here and also in CONAPI_IS_DEVICE_PAIRED.
        /// </summary>
        public static bool CONAPI_IS_DEVICE_UNPAIRED(uint iState)
        {
            return (((iState & 1u) != 0)) ? true : false;
        }
        
        public static bool CONAPI_IS_DEVICE_PCSUITE_TRUSTED(uint iState)
        {
            return (((iState & 4u) != 0)) ? true : false;
        }
    }
    
#endregion
}
