/*
 * Wraps the Windows SetupAPI, configuration manager, NewDev and kernel32 drive functions in static
 * helpers. They enumerate devices of a setup class or interface class, read their registry
 * properties, change their state, install drivers from INF files, list drive letters and request
 * ejection. Each helper that opens a device information set fills a DeviceInfoData whose CbSize is
 * set first, works through that set, and destroys it at the end. EnumDevices fills caller-owned
 * NrDevice records, getting strings through GetDeviceString and bus relations through
 * DiGetRelations. A static constructor validates the license before any member of the type can be
 * used.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;
using Microsoft.Win32;
using System.Drawing;
using System.Management;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

namespace DrateNix.nrCommLib
{
    /// <summary>
    /// Names the provider that LicenseManager.Validate in the static constructor consults for this
    /// type.
    /// </summary>
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class DeviceInstaller
    {
        #region Module Fields

        /// <summary>
        /// Library names shared by the DllImport declarations below; the configuration manager
        /// entry points are also bound through the SetupAPI name.
        /// </summary>
        private const string SETUPDLL = "SetupAPI.dll";
        private const string NEWDEVDLL = "NewDev.dll";

        #endregion

        #region Constants

        public const uint CM_DRP_DRIVER = 0x0A;
        public const uint CM_DRP_DEVICEDESC = 0x01;

        /// <summary>
        /// Flags for SetupDiGetClassDevs, which EnumDevices ORs together from its flPresentOnly and
        /// flInterface arguments.
        /// </summary>
        private static uint DIGCF_PRESENT = 0x00000002;
        private static uint DIGCF_DEVICEINTERFACE = 0x00000010;

        private static uint DIF_REGISTERDEVICE = 0x00000019;

        /// <summary>
        /// Property codes passed to SetupDiGetDeviceRegistryProperty through GetDeviceString;
        /// SPDRP_HARDWAREID is also written by InstallDriver.
        /// </summary>
        private static uint SPDRP_DEVICEDESC = 0x00000000;
        private static uint SPDRP_HARDWAREID = 0x00000001;
        private static uint SPDRP_COMPATIBLEIDS = 0x00000002;
        private static uint SPDRP_SERVICE = 0x00000004;
        private static uint SPDRP_DRIVER = 0x00000009;
        private static uint SPDRP_MFG = 0x0000000B;
        private static uint SPDRP_PHYSICAL_DEVICE_OBJECT_NAME = 0x0000000E;

        private static uint DIF_PROPERTYCHANGE = 0x00000012;

        /// <summary>
        /// State values accepted by DiChangeDeviceInstallParams, where only DICS_ENABLE gets an
        /// extra global-scope pass before the config-specific one.
        /// </summary>
        public static uint DICS_ENABLE = 1;
        public static uint DICS_DISABLE = 2;
        public static uint DICS_PROPCHANGE = 3;
        public static uint DICS_START = 4;
        public static uint DICS_STOP = 5;

        /// <summary>
        /// Scope flags for property-change parameters; DiChangeDeviceInstallParams uses GLOBAL and
        /// CONFIGSPECIFIC, and EnumDevices passes GLOBAL to SetupDiOpenDevRegKey.
        /// </summary>
        private static uint DICS_FLAG_GLOBAL = 0x00000001;
        private static uint DICS_FLAG_CONFIGSPECIFIC = 0x00000002;
        private static uint DICS_FLAG_CONFIGGENERAL = 0x00000004;

        /// <summary>
        /// Size of the class name buffer in InstallDriver; if SetupDiGetINFClass cannot fit the
        /// name, it returns false and so does InstallDriver.
        /// </summary>
        private static uint MAX_CLASS_NAME_LEN = 32;

        /// <summary>
        /// Makes SetupDiCreateDeviceInfo use the class name as a base and generate a unique
        /// instance ID, so repeated installs get distinct device elements.
        /// </summary>
        private static uint DICD_GENERATE_ID = 0x00000001;

        private static uint INSTALLFLAG_FORCE = 0x00000001;

        /// <summary>
        /// Registry key selectors for SetupDiOpenDevRegKey; EnumDevices opens the DIREG_DEV
        /// hardware key.
        /// </summary>
        private static int DIREG_DEV = 0x00000001;
        private static int DIREG_DRV = 0x00000002;
        private static int DIREG_BOTH = 0x00000004;

        /// <summary>
        /// Filter flags for CM_Get_Device_ID_List_Size and CM_Get_Device_ID_List; DiGetRelations
        /// picks bus relations or removal relations.
        /// </summary>
        private static uint CM_GETIDLIST_FILTER_NONE = 0;
        private static uint CM_GETIDLIST_FILTER_ENUMERATOR = 1;
        private static uint CM_GETIDLIST_FILTER_SERVICE = 2;
        private static uint CM_GETIDLIST_FILTER_EJECTRELATIONS = 4;
        private static uint CM_GETIDLIST_FILTER_REMOVALRELATIONS = 8;
        private static uint CM_GETIDLIST_FILTER_POWERRELATIONS = 16;
        private static uint CM_GETIDLIST_FILTER_BUSRELATIONS = 32;
        private static uint CM_GETIDLIST_DONOTGENERATE = 0x10000040;
        private static uint CM_GETIDLIST_FILTER_BITS = 0x1000007F;
        #endregion

        #region Fields

        /// <summary>
        /// Setup class and interface class GUIDs that callers pass as the class argument of
        /// EnumDevices and the other helpers.
        /// </summary>
        public static Guid GUID_DEVCLASS_PORTS = new Guid("{4d36e978-e325-11ce-bfc1-08002be10318}");
        public static Guid GUID_DEVCLASS_USB = new Guid("{36fc9e60-c465-11cf-8056-444553540000}");
        public static Guid GUID_DEVCLASS_DISKDRIVE = new Guid("{4d36e967-e325-11ce-bfc1-08002be10318}");
        public static Guid GUID_DEVINTERFACE_MODEM = new Guid("{2c7089aa-2e0e-11d1-b114-00c04fc2aae4}");
        public static Guid GUID_DEVINTERFACE_COMPORT = new Guid("{86e0d1e0-8089-11d0-9ce4-08003e301f73}");
        public static Guid GUID_DEVINTERFACE_SERENUM_BUS_ENUMERATOR = new Guid("{4D36E978-E325-11CE-BFC1-08002BE10318}");
        public static Guid GUID_DEVCLASS_LEGACYDRIVER = new Guid("{8ECC055D-047F-11D1-A537-0000F8753ED1}");
        public static Guid GUID_DEVCLASS_INFRARED = new Guid("{6BDD1FC5-810F-11D0-BEC7-08002BE2092F}");
        public static Guid GUID_DEVCLASS_ADAPTER = new Guid("{4d36e964-e325-11ce-bfc1-08002be10318}");
        public static Guid GUID_DEVCLASS_BLUETOOTH = new Guid("{e0cbf06c-cd8b-4647-bb8a-263b43f0f974}");
        public static Guid GUID_DEVCLASS_MODEM = new Guid("{4d36e96d-e325-11ce-bfc1-08002be10318}");
        public static Guid GUID_DEVCLASS_MULTIFUNCTION = new Guid("{4d36e971-e325-11ce-bfc1-08002be10318}");
        public static Guid GUID_DEVCLASS_MULTIPORTSERIAL = new Guid("{50906cb8-ba12-11d1-bf5d-0000f805f530}");
        public static Guid GUID_DEVINTERFACE_DISK = new Guid("{53f56307-b6bf-11d0-94f2-00a0c91efb8b}");
        public static Guid GUID_DEVINTERFACE_VOLUME = new Guid("{53f5630d-b6bf-11d0-94f2-00a0c91efb8b}");
        public static Guid GUID_DEVCLASS_HIDCLASS = new Guid("{745A17A0-74D3-11D0-B6FE-00A0C90F57DA}");
        public static Guid GUID_DEVCLASS_MEDIA = new Guid("{4d36e96c-e325-11ce-bfc1-08002be10318}");
        public static Guid GUID_DEVCLASS_BATTERY = new Guid("{72631E54-78A4-11D0-BCF7-00AA00B7B32A}");
        public static Guid GUID_DEVCLASS_BIOMETRIC = new Guid("{53D29EF7-377C-4D14-864B-EB3A85769359}");
        public static Guid GUID_DEVCLASS_GPS = new Guid("{6BDD1FC3-810F-11D0-BEC7-08002BE2092F}");
        public static Guid GUID_DEVCLASS_NODRIVER = new Guid("{4d36e976-e325-11ce-bfc1-08002be10318}");
        public static Guid GUID_DEVCLASS_COM0COM = new Guid("{df799e12-3c56-421b-b298-b6d3642bc878}");
        public static Guid GUID_DEVCLASS_LIB_USB = new Guid("{EB781AAF-9C70-4523-A5DF-642A87ECA567}");

        /// <summary>
        /// Decodes byte buffers filled by the entry points, which use the default ANSI character
        /// set of DllImport, into strings in the current culture's ANSI code page.
        /// </summary>
        private static Encoding AnsiEncoding = System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
        #endregion

        #region Functions

        /// <summary>
        /// Returns a device information set handle; EnumDevices passes 0 for the enumerator and
        /// parent window and compares the result with INVALID_HANDLE_VALUE.
        /// </summary>
        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, uint enumerator, uint hwndParent, uint flags);

        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, ref DeviceInfoData deviceInfoData);

        /// <summary>
        /// Interface data is carried in DeviceInfoData because SP_DEVICE_INTERFACE_DATA has the
        /// same shape: a size, a GUID, a 32-bit value and a pointer-sized reserved field. This
        /// overload limits enumeration to one device.
        /// </summary>
        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, ref Guid interfaceClassGuid, uint memberIndex, ref DeviceInfoData deviceInterfaceData);

        /// <summary>
        /// Overload taking IntPtr.Zero for the device, so enumeration covers the interfaces of
        /// every device in the set.
        /// </summary>
        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid, uint memberIndex, ref DeviceInfoData deviceInterfaceData);

        /// <summary>
        /// The four overloads differ in passing the detail buffer as a struct or as IntPtr.Zero for
        /// a size query, and the device info as a reference or IntPtr.Zero.
        /// </summary>
        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref DeviceInfoData deviceInterfaceData, ref SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, out uint requiredSize, ref DeviceInfoData deviceInfoData);

        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref DeviceInfoData deviceInterfaceData, IntPtr deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, out uint requiredSize, ref DeviceInfoData deviceInfoData);

        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref DeviceInfoData deviceInterfaceData, ref SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, out uint requiredSize, IntPtr deviceInfoData);

        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref DeviceInfoData deviceInterfaceData, IntPtr deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, out uint requiredSize, IntPtr deviceInfoData);

        /// <summary>
        /// Fills a caller byte buffer; on success requiredSize holds the byte count written,
        /// including the terminator.
        /// </summary>
        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiGetDeviceRegistryProperty(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, uint property, out uint propertyRegDataType, byte[] propertyBuffer, uint propertyBufferSize, out uint requiredSize);

        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        /// <summary>
        /// Returns a registry key handle, or INVALID_HANDLE_VALUE when the key cannot be opened;
        /// EnumDevices requests KEY_QUERY_VALUE access.
        /// </summary>
        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern IntPtr SetupDiOpenDevRegKey(IntPtr hDevInfo, ref DeviceInfoData deviceInfoData, uint scope, uint hwProfile, uint keyType, uint samDesired);

        /// <summary>
        /// The requiredSize parameter is an IntPtr so InstallDriver can pass IntPtr.Zero and rely
        /// on the fixed buffer size.
        /// </summary>
        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiGetINFClass(string infname, ref Guid classGuid, byte[] className, uint classNameSize, IntPtr requiredSize);

        [DllImport(SETUPDLL)]
        private static extern IntPtr SetupDiCreateDeviceInfoList(ref Guid classGuid, uint hwnd);

        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiCreateDeviceInfo(IntPtr deviceInfoSet, string devName, ref Guid classGuid, string devDesc, IntPtr hwnd, uint creationFlags, ref DeviceInfoData deviceInfoData);

        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiSetDeviceRegistryProperty(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, uint property, byte[] propertyBuffer, uint propertyBufferSize);

        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiCallClassInstaller(uint installFunction, IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData);

        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiGetDeviceInstanceId(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, byte[] deviceInstanceId, uint deviceInstanceIdSize, out uint requiredSize);

        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiOpenDeviceInfo(IntPtr deviceInfoSet, string deviceInstanceId, uint hwndParent, uint openFlags, ref DeviceInfoData deviceInfoData);

        /// <summary>
        /// Header-only overload; the overload below takes the whole property-change parameter
        /// block.
        /// </summary>
        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiSetClassInstallParams(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, ref ClassInstallHeader classInstallParams, uint classInstallParamsSize);

        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiSetClassInstallParams(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, ref ClassInstallParamsData classInstallParams, uint classInstallParamsSize);

        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiLoadDeviceIcon(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, uint cxIcon, uint cyIcon, uint flags, out IntPtr hIcon);

        [DllImport(SETUPDLL, SetLastError = true)]
        private static extern bool SetupDiLoadClassIcon(ref Guid classGuid, out IntPtr hIconLarge, out int miniIconIndex);

        [DllImport(SETUPDLL, SetLastError = true)]
        public static extern int SetupDiDrawMiniIcon(IntPtr hdc, Rectangle rc, int MiniIconIndex, uint Flags);

        /// <summary>
        /// Configuration manager calls return a CONFIGRET code where 0 means success, which
        /// DiGetRelations and DiEjectDevice test for.
        /// </summary>
        [DllImport(SETUPDLL, SetLastError = true)]
        // CM_Get_Device_ID_List_Size(OUT PULONG pulLen, IN PCTSTR pszFilter, IN ULONG ulFlags);
        static extern uint CM_Get_Device_ID_List_Size(out uint pulLen, string pszFilter, uint ulFlags);

        [DllImport(SETUPDLL, SetLastError = true)]
        // CM_Get_Device_ID_List(IN PCTSTR pszFilter, OUT PTSTR Buffer, IN ULONG BufferLen, IN ULONG ulFlags)
        static extern uint CM_Get_Device_ID_List(string pszFilter, byte[] Buffer, uint BufferLen, uint ulFlags);

        [DllImport(SETUPDLL, SetLastError = true)]
        // CONFIGRET CM_Locate_DevNode(OUT PDEVINST pdnDevInst , IN DEVINSTID_W pDeviceID OPTIONAL, IN ULONG ulFlags);
        public static extern uint CM_Locate_DevNode(out uint DevInst, uint DeviceID, uint ulFlags);

        [DllImport(SETUPDLL, SetLastError = true)]
        //CONFIGRET CM_Get_DevNode_Registry_Property(IN DEVINST dnDevInst,IN ULONG ulProperty,OUT PULONG pulRegDataType OPTIONAL,OUT PVOID Buffer OPTIONAL,IN OUT PULONG pulLength,IN ULONG ulFlags);
        public static extern uint CM_Get_DevNode_Registry_Property(uint DevInst, uint ulProperty, uint RegDataType, byte[] Buffer, ref uint pulLength, uint ulFlags);
        [DllImport(SETUPDLL, SetLastError = true)]
        //CONFIGRET CM_Get_Child(OUT PDEVINST pdnDevInst, IN DEVINST dnDevInst, IN ULONG ulFlags);
        public static extern uint CM_Get_Child(out uint pDevInst, uint dnDevInst, uint ulFlags);
        [DllImport(SETUPDLL, SetLastError = true)]
        //CONFIGRET CM_Get_Sibling (OUT  PDEVINST pdnDevInst, IN DEVINST dnDevInst, IN  ULONG ulFlags);
        public static extern uint CM_Get_Sibling(out uint pDevInst, uint dnDevInst, uint ulFlags);

        [DllImport(SETUPDLL, SetLastError = true)]
        //CONFIGRET CM_Get_Parent (OUT  PDEVINST pdnDevInst,IN DEVINST dnDevInst,IN  ULONG ulFlags);
        public static extern uint CM_Get_Parent(out uint pDevInst, uint dnDevInst, uint ulFlags);

        /// <summary>
        /// Returns nonzero while the eject is refused, filling the veto type and name;
        /// DiEjectDevice retries on that.
        /// </summary>
        [DllImport(SETUPDLL, SetLastError = true)]
        // CM_Request_Device_Eject(IN DEVINST dnDevInst,OUT PPNP_VETO_TYPE VetoType ,IN OUT PTSTR VetoName,IN ULONG NameLength,IN ULONG Flags);
        public static extern uint CM_Request_Device_Eject(uint dnDevInst, out uint pVetoType, byte[] pszVetoName, uint ulNameLength, uint ulFlags);

        /// <summary>
        /// Runs an INF section from a command line built by InstallINF, with Window and Module
        /// passed as 0.
        /// </summary>
        [DllImport(SETUPDLL, SetLastError = true)]
        internal static extern uint InstallHinfSection(uint Window, uint Module, string CmdLineBuffer, uint nCmdShow);

        /// <summary>
        /// Installs the driver from FullInfPath on every device whose hardware ID matches
        /// HardwareId; InstallDriver calls it after registering a device with that ID.
        /// </summary>
        [DllImport(NEWDEVDLL, SetLastError = true)]
        private static extern bool UpdateDriverForPlugAndPlayDevices(uint hwndParent, string HardwareId, string FullInfPath, uint InstallFlags, out bool bRebootRequired);

        /// <summary>
        /// Bit n of the result is set when drive letter 'A' + n exists; DiGetVolumes walks the low
        /// 26 bits.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern uint GetLogicalDrives();
        /// <summary>
        /// Takes a root path such as "C:\" and returns one of the DRIVE_ values defined at the end
        /// of the class.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern uint GetDriveType(string vol);
        #endregion

        #region Enum and Structures

        /// <summary>
        /// Mirrors SP_DEVINFO_DATA. With Pack = 1 Marshal.SizeOf gives 4 + 16 + 4 + 4 = 28 bytes in
        /// a 32-bit process and 32 in a 64-bit one, and that value must be put in CbSize before
        /// each SetupAPI call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct DeviceInfoData
        {
            public uint CbSize;
            private Guid ClassGuid;
            /// <summary>
            /// Device instance handle, copied into NrDevice.DevInst and usable with
            /// CM_Request_Device_Eject through DiEjectDevice.
            /// </summary>
            public uint DevInst;
            [MarshalAs(UnmanagedType.SysUInt)]
            public IntPtr Reserved;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SP_DEVICE_INTERFACE_DETAIL_DATA
        {
            /// <summary>
            /// Must hold the size of the native fixed header, not of this whole struct; EnumDevices
            /// sets 5 in a 32-bit process and 8 in a 64-bit one.
            /// </summary>
            public uint cbSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string DevicePath;
        }

        /// <summary>
        /// Mirrors SP_CLASSINSTALL_HEADER; CbSize is the size of this header alone, 8 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ClassInstallHeader
        {
            public uint CbSize;
            public uint InstallFunction;
        }

        /// <summary>
        /// Mirrors SP_PROPCHANGE_PARAMS: the 8-byte header followed by three 32-bit fields, 20
        /// bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ClassInstallParamsData
        {
            public ClassInstallHeader Header;
            public uint StateChange;
            public uint Scope;
            public uint HwProfile;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// LicenseManager.Validate throws when no valid license is granted; from a static
        /// constructor that surfaces as a TypeInitializationException on first use, and the type
        /// stays unusable afterwards.
        /// </summary>
        static DeviceInstaller()
        {
            LicenseManager.Validate(typeof(DeviceInstaller));
        }

        /// <summary>
        /// Every member is static, so instances hold no state.
        /// </summary>
        public DeviceInstaller()
        {
        }
        
        #endregion

        #region Helper Functions
        /// <summary>
        /// Reads one registry property of a device into a 512-byte buffer and decodes it as ANSI.
        /// For example, a 4-character value comes back with requiredSize 5, so 4 bytes are decoded
        /// and the terminator is dropped.
        /// </summary>
        private static string GetDeviceString(IntPtr deviceInfoSet, ref DeviceInfoData deviceInfoData, uint property)
        {
            uint propertyRegDataType;
            // Serves as the buffer size going in and receives the written byte count coming out.
            uint requiredSize = 512;
            byte[] rawData = new byte[requiredSize];
            String retval = "";

            // On failure, such as an absent property, the result stays the empty string, so
            // callers cannot tell missing from empty.
            if (SetupDiGetDeviceRegistryProperty(deviceInfoSet, ref deviceInfoData, property, out propertyRegDataType, rawData, requiredSize, out requiredSize))
                retval = AnsiEncoding.GetString(rawData, 0, (int)requiredSize - 1);

            return retval;
        }
        #endregion
        #region Public functions

        /// <summary>
        /// Lists the device IDs related to an instance ID: bus relations when flBusOnly is true,
        /// otherwise removal relations. Returns null when the size query fails or reports zero
        /// length.
        /// </summary>
        public static string[] DiGetRelations(string devInst, bool flBusOnly)
        {
            uint resultSize;
            uint flags;
            if (flBusOnly)
                flags = CM_GETIDLIST_FILTER_BUSRELATIONS;
            else
                flags = CM_GETIDLIST_FILTER_REMOVALRELATIONS;

            // The size query gives the buffer length, and the buffer is allocated to exactly that
            // many bytes before the list call.
            if ((CM_Get_Device_ID_List_Size(out resultSize, devInst, flags) == 0) && (resultSize > 0))
            {

                byte[] buffer = new byte[resultSize];

                CM_Get_Device_ID_List(devInst, buffer, resultSize, flags);
                // The buffer holds the IDs as a double-null-terminated list and is handed whole to
                // Win32Native.BytesToStrArray, whose result is returned.
                return (Win32Native.BytesToStrArray(buffer));

            }
            return null;
        }

        /// <summary>
        /// Appends one NrDevice per device, or per interface in interface mode, to the caller's
        /// list and returns how many were added. With flDevice it walks device elements and reads
        /// their registry data; otherwise it walks interfaces of g across the set and keeps those
        /// whose detail can be read.
        /// </summary>
        public static int EnumDevices(Guid g, bool flPresentOnly, bool flDevice, bool flInterface, List<NrDevice> lDev)
        {
            // Recorded so the return value counts only new entries; for example, 3 existing plus 2
            // found returns 2.
            int startSize = lDev.Count;
            uint flags = 0;
            // For example, flPresentOnly and flInterface both true give 0x02 | 0x10 = 0x12, and
            // with DIGCF_DEVICEINTERFACE g is treated as an interface class.
            if (flPresentOnly)
                flags = DIGCF_PRESENT;
            if (flInterface) flags |= DIGCF_DEVICEINTERFACE;


            IntPtr hDevInfo = SetupDiGetClassDevs( //step 1
                ref g,
                0, 0,
                flags);

            // On failure nothing is added and 0 is returned.
            if (hDevInfo == Win32Native.INVALID_HANDLE_VALUE)
                return 0;


            DeviceInfoData deviceInfoData = new DeviceInfoData();
            // Both size fields are set once and the structs are reused for every iteration.
            deviceInfoData.CbSize = (uint)Marshal.SizeOf(deviceInfoData);

            DeviceInfoData deviceInterfaceData = new DeviceInfoData();
            deviceInterfaceData.CbSize = (uint)Marshal.SizeOf(deviceInterfaceData);

            SP_DEVICE_INTERFACE_DETAIL_DATA detailInterfaceData = new SP_DEVICE_INTERFACE_DETAIL_DATA();
            // Pointer size 8 gives 4 + 4 = 8, pointer size 4 gives 4 + 1 = 5.
            detailInterfaceData.cbSize = (uint)(4 + ((System.IntPtr.Size == 8) ? 4 : 1));

            // 516 bytes under the default ANSI marshaling; this is the buffer size given to every
            // detail call.
            uint detailDataSize = (uint)Marshal.SizeOf(typeof(SP_DEVICE_INTERFACE_DETAIL_DATA));
            uint requiredSize;

            uint i = 0;
            // The loop ends when SetupDiEnumDeviceInfo returns false past the last element.
            if (flDevice)
                for (; SetupDiEnumDeviceInfo(hDevInfo, i, ref deviceInfoData); i++) //step 2
                {
                    NrDevice dev = new NrDevice();
                    // Each property is read independently; any that cannot be read leaves that
                    // field empty.
                    dev.Driver = GetDeviceString(hDevInfo, ref deviceInfoData, SPDRP_DRIVER); //step 3
                    dev.Service = GetDeviceString(hDevInfo, ref deviceInfoData, SPDRP_SERVICE);
                    dev.NamePdo = GetDeviceString(hDevInfo, ref deviceInfoData, SPDRP_PHYSICAL_DEVICE_OBJECT_NAME);
                    dev.Description = GetDeviceString(hDevInfo, ref deviceInfoData, SPDRP_DEVICEDESC);
                    dev.Manufacturer = GetDeviceString(hDevInfo, ref deviceInfoData, SPDRP_MFG);
                    dev.GuidClass = g;

                    // Additional fields because some devices lack DevicePath.
                    uint iLen;
                    // Instance IDs are read into 256 bytes; iLen includes the terminator, so one
                    // byte less is decoded.
                    byte[] arBuf = new byte[256];

                    if (SetupDiGetDeviceInstanceId(hDevInfo, ref deviceInfoData, arBuf, 256, out iLen))
                    {
                        dev.InstanceId = Encoding.ASCII.GetString(arBuf, 0, (int)iLen - 1);
                        // BusRelations is null when the device reports no bus relations.
                        dev.BusRelations = DiGetRelations(dev.InstanceId, true);
                        dev.DevInst = deviceInfoData.DevInst;
                    }
                    // Additional code because some devices doesn't have a DevicePath.
                    IntPtr hDevRegKey = SetupDiOpenDevRegKey(hDevInfo, ref deviceInfoData,
                        DICS_FLAG_GLOBAL, 0, (uint)DIREG_DEV, 1); // KEY_QUERY_VALUE
                    // Devices without a hardware key skip the registry reads, leaving RegKey,
                    // NameSymbolic and PortName as NrDevice initialized them.
                    if (hDevRegKey != Win32Native.INVALID_HANDLE_VALUE)
                    {
                        IntPtr result;
                        // The key handle is closed right after its name is read, and the values
                        // below are fetched by path under HKEY_LOCAL_MACHINE.
                        dev.RegKey = Win32Native.ReadRegistryKeyName(hDevRegKey, out result);
                        Win32Native.RegCloseKey(hDevRegKey);
                        // Registry.GetValue returns null when the key path does not exist and ""
                        // when only the value is missing.
                        dev.NameSymbolic = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + dev.RegKey, @"SymbolicName", "");
                        dev.PortName = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + dev.RegKey, "PortName", "");
                    }
                    // When interfaces were requested, the first interface of g on this device
                    // replaces NameSymbolic with its device path.
                    if (flInterface)
                        if (SetupDiEnumDeviceInterfaces(hDevInfo, ref deviceInfoData, ref g, 0, ref deviceInterfaceData))
                            if (SetupDiGetDeviceInterfaceDetail(hDevInfo, ref deviceInterfaceData, ref detailInterfaceData, detailDataSize, out requiredSize, IntPtr.Zero))
                                dev.NameSymbolic = detailInterfaceData.DevicePath;

                    lDev.Add(dev);
                }
            else // from interface get nodes
            {
                // Interface mode passes IntPtr.Zero as the device, so i indexes interfaces across
                // the whole set.
                while (SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero, ref g, i, ref deviceInterfaceData))
                {
                        // The size query with no buffer is expected to fail with error 122 and
                        // report requiredSize; it also fills deviceInfoData for the property
                        // reads.
                        SetupDiGetDeviceInterfaceDetail(hDevInfo, ref deviceInterfaceData, IntPtr.Zero, 0, out requiredSize, ref deviceInfoData);
                        if (requiredSize != 0 && Marshal.GetLastWin32Error() == 122) // ERROR_INSUFFICIENT_BUFFER
                        {
                            // The second call uses the fixed 516-byte struct; interfaces whose
                            // detail cannot be read are skipped, and i still advances.
                            if (SetupDiGetDeviceInterfaceDetail(hDevInfo, ref deviceInterfaceData, ref detailInterfaceData, detailDataSize, out requiredSize, ref deviceInfoData))
                            {
                                NrDevice dev = new NrDevice();
                                dev.Driver = GetDeviceString(hDevInfo, ref deviceInfoData, SPDRP_DRIVER);
                                dev.Service = GetDeviceString(hDevInfo, ref deviceInfoData, SPDRP_SERVICE);
                                dev.NamePdo = GetDeviceString(hDevInfo, ref deviceInfoData, SPDRP_PHYSICAL_DEVICE_OBJECT_NAME);
                                dev.Description = GetDeviceString(hDevInfo, ref deviceInfoData, SPDRP_DEVICEDESC);
                                dev.Manufacturer = GetDeviceString(hDevInfo, ref deviceInfoData, SPDRP_MFG);
                                dev.NameSymbolic = detailInterfaceData.DevicePath;
                                lDev.Add(dev);
                            }
                        }
                    i++;
                }
            }

            // Destroyed after both modes so every handle from SetupDiGetClassDevs is released on
            // the normal path.
            SetupDiDestroyDeviceInfoList(hDevInfo);

            return lDev.Count - startSize;
        }
        // Change State
        public static bool DiChangeDeviceInstallParams(string devInst, Guid guidClass, uint state)
        {
            
            bool success = false;
            int lastError = 0;
            // Creates an empty set bound to guidClass, into which the device is then opened by its
            // instance ID.
            IntPtr hDevInfo = SetupDiCreateDeviceInfoList(ref  guidClass, Win32Native.GetMainWindowHandle());
            if (hDevInfo != Win32Native.INVALID_HANDLE_VALUE)
            {
                DeviceInfoData deviceInfoData = new DeviceInfoData();
                deviceInfoData.CbSize = (uint)Marshal.SizeOf(deviceInfoData);

                // devInst is an instance ID string here, not a DevInst number.
                if (SetupDiOpenDeviceInfo(hDevInfo, devInst, Win32Native.GetMainWindowHandle(), 0, ref deviceInfoData))
                {
                    ClassInstallParamsData propChange = new ClassInstallParamsData();
                    // For DICS_ENABLE only, a global-scope property change is tried first and its
                    // result is ignored; the config-specific pass below runs for every state and
                    // decides success.
                    if (state == DICS_ENABLE)
                    {
                        propChange.Header.CbSize = (uint)Marshal.SizeOf(propChange.Header);
                        propChange.Header.InstallFunction = DIF_PROPERTYCHANGE;
                        propChange.StateChange = state;
                        propChange.Scope = DICS_FLAG_GLOBAL;
                        propChange.HwProfile = 0;
                        // Passes a reference to the header, the struct's first field, together
                        // with the size of the whole 20-byte block.
                        if (SetupDiSetClassInstallParams(hDevInfo, ref deviceInfoData, ref propChange.Header, (uint)Marshal.SizeOf(propChange)))
                            SetupDiCallClassInstaller(DIF_PROPERTYCHANGE, hDevInfo, ref deviceInfoData);
                    }

                    propChange.Header.CbSize = (uint)Marshal.SizeOf(propChange.Header);
                    propChange.Header.InstallFunction = DIF_PROPERTYCHANGE;
                    propChange.StateChange = state;
                    propChange.Scope = DICS_FLAG_CONFIGSPECIFIC;
                    propChange.HwProfile = 0;
                    // The class installer only acts on the parameters just stored by
                    // SetupDiSetClassInstallParams, so the calls must keep this order.
                    success = SetupDiSetClassInstallParams(hDevInfo, ref deviceInfoData, ref propChange, (uint)Marshal.SizeOf(propChange));
                    if (success)
                        success = SetupDiCallClassInstaller(DIF_PROPERTYCHANGE, hDevInfo, ref deviceInfoData);
                }

                // The error is captured before SetupDiDestroyDeviceInfoList, which could otherwise
                // replace it.
                if (!success)
                    lastError = Marshal.GetLastWin32Error();

                SetupDiDestroyDeviceInfoList(hDevInfo);
            }
            else
                lastError = Marshal.GetLastWin32Error();

            // Failure always throws, so the method returns only true; for example, an unknown
            // instance ID fails at SetupDiOpenDeviceInfo and throws a Win32Exception with that
            // error.
            if (!success)
                throw new Win32Exception(lastError);

            return success;
        }

        /// <summary>
        /// Returns the large icon of the setup class as a Bitmap, or null when SetupDiLoadClassIcon
        /// fails.
        /// </summary>
        public static Bitmap DiGetDeviceIcon(string devInst, Guid guidClass, bool small)
        {
            IntPtr hIcon = IntPtr.Zero;
            int miniIconIndex;

            if (SetupDiLoadClassIcon( //Step 1
                ref guidClass,
                out hIcon,
                out miniIconIndex))
            {
                Icon icon = Icon.FromHandle(hIcon);
                Bitmap bmp = icon.ToBitmap();
                return bmp;
            }

            return null;
        }

        /// <summary>
        /// Reads the class GUID and name from the INF file, creates a device element with a
        /// generated ID, writes hId as its hardware ID, and registers it. It then installs the INF
        /// driver on matching devices and returns that result; any earlier failure returns false,
        /// and the reboot flag is discarded.
        /// </summary>
        public static bool InstallDriver(string hId, string infFile)
        {


            bool bRes = false;
            Guid g = new Guid();
            //Find ClassName and GUID from INF file
            byte[] classN = new byte[MAX_CLASS_NAME_LEN];
            if (!SetupDiGetINFClass(infFile, ref g, classN, MAX_CLASS_NAME_LEN, IntPtr.Zero))
                return false;

            // Decodes all 32 bytes, trailing nulls included; the native side reads the name only
            // up to its first null.
            String className = AnsiEncoding.GetString(classN, 0, classN.Length);


            // The set is bound to the class GUID read from the INF so the new element belongs to
            // that class.
            IntPtr hDevInfo = SetupDiCreateDeviceInfoList(ref g, 0);
            if (hDevInfo == Win32Native.INVALID_HANDLE_VALUE)
                return false;

            DeviceInfoData devInfo = new DeviceInfoData();
            devInfo.CbSize = (uint)Marshal.SizeOf(devInfo);

            if (SetupDiCreateDeviceInfo(hDevInfo, className, ref g, null, IntPtr.Zero, DICD_GENERATE_ID, ref devInfo))
            {
                // The hardware ID property is a multi-string, so the ASCII bytes are followed by
                // zero bytes ending the list; for example, "ABC" becomes 7 bytes: A, B, C, then
                // four zeros.
                byte[] hardwareId = new byte[hId.Length + 4];
                Encoding.ASCII.GetBytes(hId, 0, hId.Length, hardwareId, 0);

                if (SetupDiSetDeviceRegistryProperty(hDevInfo, ref devInfo, SPDRP_HARDWAREID, hardwareId, (uint)(hId.Length + 4)))
                {
                    // DIF_REGISTERDEVICE makes the created element a registered device, giving
                    // UpdateDriverForPlugAndPlayDevices a device with hId to match.
                    if (SetupDiCallClassInstaller(DIF_REGISTERDEVICE, hDevInfo, ref devInfo))
                    {
                        bool reboot = false;
                        bRes = UpdateDriverForPlugAndPlayDevices(0, hId, infFile, INSTALLFLAG_FORCE, out reboot);
                    }
                }
            }
            if (hDevInfo != Win32Native.INVALID_HANDLE_VALUE)
                SetupDiDestroyDeviceInfoList(hDevInfo);

            return bRes;
        }

        /// <summary>
        /// Runs an INF section through InstallHinfSection and returns true unless the call throws;
        /// the native function reports no outcome.
        /// </summary>
        public static bool InstallINF(string Section, string infFile)
        {


            // Builds the command line as section name, the flag value 132 and the INF path,
            // separated by spaces.
            string param = Section + " 132 " + infFile;
            try
            {
                InstallHinfSection(0, 0, param, 0);
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Returns the drive letters, without colon or backslash, whose drive type matches one of
        /// the enabled flags; types outside the five listed are never returned.
        /// </summary>
        public static string[] DiGetVolumes(bool flRemote, bool flCDROM, bool flFixed, bool flRemovable, bool flRam)
        {

            List<string> lVol = new List<string>();
            uint mask = GetLogicalDrives();
            string vol;
            // For example, a mask of 0x0C has bits 2 and 3 set, giving "C" and "D".
            for (int nDrive = 0; nDrive < 26; nDrive++)
                if ((mask & (1 << nDrive)) != 0)
                {
                    vol = ((char)((int)('A') + nDrive)).ToString();
                    uint type = GetDriveType(vol + @":\");
                    if (
                    (type == DRIVE_REMOVABLE && flRemovable) ||
                    (type == DRIVE_REMOTE && flRemote) ||
                    (type == DRIVE_CDROM && flCDROM) ||
                    (type == DRIVE_FIXED && flFixed) ||
                    (type == DRIVE_RAMDISK && flRam)
                     )
                        lVol.Add(vol);
                }

            return lVol.ToArray();
        }

        /// <summary>
        /// Requests ejection of a device instance handle, sleeping 500 ms between attempts. Returns
        /// true on success; after the fourth refusal, about 1.5 seconds in, it throws an exception
        /// carrying the veto name.
        /// </summary>
        public static bool DiEjectDevice(uint devInst)
        {
            // Request to Eject Device
            int i = 0;
            uint vType;
            uint nameLength = 260;
            byte[] vName = new byte[nameLength];
            String vetoName = "";

            while (CM_Request_Device_Eject(devInst, out vType, vName, nameLength, 0) != 0)
            {
                i++;
                if (i > 3)
                {
                    try
                    {
                        // The message is the whole 260-byte veto buffer decoded as ANSI; the catch
                        // substitutes a fixed text if decoding throws.
                        vetoName = AnsiEncoding.GetString(vName, 0, vName.Length);

                    }
                    catch
                    {
                        vetoName = "Eject is failed.";
                    }
                    throw new Exception(vetoName);
                }
                Thread.Sleep(500);
            }
            return true;
        }
        #endregion

        #region Constants,Enumerations

        #region Drive Types

        /// <summary>
        /// Values returned by GetDriveType that DiGetVolumes compares against its flags.
        /// </summary>
        private static uint DRIVE_REMOVABLE = 2;
        private static uint DRIVE_FIXED = 3;
        private static uint DRIVE_REMOTE = 4;
        private static uint DRIVE_CDROM = 5;
        private static uint DRIVE_RAMDISK = 6;
        #endregion

        #endregion 
    }
}
