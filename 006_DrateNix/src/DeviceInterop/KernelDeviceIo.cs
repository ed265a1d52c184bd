/*
 * Wraps Win32 DeviceIoControl and device-tree lookups through DeviceInstaller to query USB hubs
 * and their ports from a hub handle the caller already holds. Each query method fills a marshalled
 * struct or byte buffer, sends a control code, and reports failure through a sentinel in its
 * result: an empty string, a zero port count, a zero ConnectionIndex or IntPtr.Zero. String and
 * descriptor reads use two calls, the first to learn the needed length and the second to fetch the
 * data. AllocateDescriptorRequest hands out unmanaged memory that must be released with
 * FreeDescriptorRequest. The static constructor runs license validation before any member can be
 * used.
 */
namespace DeviceInterop
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Text;

    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    internal class KernelDeviceIo
    {
        internal const string KernelLibraryName = "kernel32.dll";
        public const uint DeviceTypeCode = 0x20;
        private const uint HUBDATA_MAX_NAME_LENGTH = 0x22;
        private const uint PORT_MAX_COUNT = 0xff;
        /// <summary>
        /// I/O control codes sent as dwIoControlCode. NrUsbPort passes the literal values of
        /// HubNameControl and DriverKeyControl to GetNodeName rather than these names, so editing a
        /// value here does not change those calls.
        /// </summary>
        public const uint NodeNameControlCode = 0x220424;
        public const uint NodeInformationControl = 0x220408;
        public const uint NodeConnectionInfoControl = 0x220408;
        public const uint PortConnectionControl = 0x22040c;
        public const uint PortConnectionExControl = 0x220448;
        public const uint HubNameControl = 0x220414;
        public const uint DriverKeyControl = 0x220420;
        public const uint DescriptorRequestControl = 0x220410;
        public const uint FirstCode = 1;
        public const uint SecondCode = 2;
        public const uint ThirdCode = 3;
        public const uint FourthCode = 4;
        public const uint FifthCode = 5;
        public const uint SixthCode = 6;
        public const uint SeventhCode = 7;
        public const uint EighthCode = 8;

        static KernelDeviceIo()
        {
            // LicenseManager.Validate throws LicenseException when no valid license is granted;
            // thrown from a static constructor it surfaces as TypeInitializationException on first
            // use of the class, so no method below runs without it.
            LicenseManager.Validate(typeof(KernelDeviceIo));
        }

        /// <summary>
        /// Every overload binds the same kernel32 DeviceIoControl and differs only in how the in
        /// and out buffers are marshalled. In the two overloads that take ConnectionIndex and
        /// ControlCode, those uints sit in the input-buffer and input-size positions, so passing 0,
        /// 0 sends no input. Every caller in this class passes 0 as the overlapped argument.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, IntPtr InBuffer, uint nInBufferSize, IntPtr OutBuffer, uint nOutBufferSize, ref uint pBytesReturned, uint pOverlapped);
        [DllImport("kernel32.dll")]
        private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, uint ConnectionIndex, uint ControlCode, ref StringDescriptorHeader lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, uint lpOverlapped);
        [DllImport("kernel32.dll")]
        private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, uint ConnectionIndex, uint ControlCode, byte[] buffer, uint nInBufferSize, ref uint lpBytesReturned, uint lpOverlapped);
        [DllImport("kernel32.dll")]
        private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, byte[] buffer, uint nInBufferSize, byte[] OutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, uint lpOverlapped);
        [DllImport("kernel32.dll")]
        private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, ref NodeInformation lpInBuffer, uint nInBufferSize, out NodeInformation lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, uint lpOverlapped);
        [DllImport("kernel32.dll")]
        private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, ref PortConnectionInfo lpInBuffer, uint nInBufferSize, out PortConnectionInfo lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, uint lpOverlapped);
        [DllImport("kernel32.dll")]
        private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, ref NameRecord lpInBuffer, uint nInBufferSize, out NameRecord lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, uint lpOverlapped);
        [DllImport("kernel32.dll")]
        private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, ref DescriptorRequest lpInBuffer, uint nInBufferSize, out DescriptorRequest lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, uint lpOverlapped);

        /// <summary>
        /// Reads a variable-length string with two calls on ControlCode that send no input. The
        /// first fills only StringDescriptorHeader, whose Length gives the full size. The second
        /// reads that many bytes. Returns an empty string if either call fails.
        /// </summary>
        public static string ReadStringDescriptor(IntPtr HubHandle, uint ControlCode)
        {
            string theName = "";
            uint BytesReturned = 0;
            StringDescriptorHeader lpOutBuffer = new StringDescriptorHeader();
            if (DeviceIoControl(HubHandle, ControlCode, 0, 0, ref lpOutBuffer, (uint) Marshal.SizeOf(lpOutBuffer), ref BytesReturned, 0))
            {
                byte[] lpOutBuffer2 = new byte[lpOutBuffer.Length];
                if (DeviceIoControl(HubHandle, ControlCode, 0, 0, lpOutBuffer2, lpOutBuffer.Length, ref BytesReturned, 0))
                {
                    // Skips the 4-byte Length field and drops the last 2 returned bytes; for
                    // example, 26 returned bytes decode 20 bytes, which is 10 UTF-16 characters.
                    theName = Encoding.Unicode.GetString(lpOutBuffer2, 4, (int) BytesReturned - 6);
                }
            }
            return theName;
        }

        /// <summary>
        /// Walks the device tree depth first from the node given by CM_Locate_DevNode. It looks for
        /// the node whose registry property 10 equals driverKey, ignoring case, and returns that
        /// node's property 1 as text. Returns an empty string if the start node cannot be located,
        /// if the walk ends without a match, or if property 1 cannot be read for the match.
        /// </summary>
        public static string FindDeviceNode(string driverKey)
        {
            uint node;
            uint next;
            uint size = 0;
            string str = "";
            uint status = DrateNix.nrCommLib.DeviceInstaller.CM_Locate_DevNode(out node, 0, 0);
            if (status != 0)
            {
                return "";
            }
            byte[] buf = new byte[512];
            while (true)
            {
                // size is in/out: each call overwrites it with the length it wrote, so it is reset
                // to the full 512-byte buffer before every read.
                size = 0x200;
                status = DrateNix.nrCommLib.DeviceInstaller.CM_Get_DevNode_Registry_Property(node, 10, 0, buf, ref size, 0);
                if ((status == 0) && (string.Compare(driverKey, Encoding.ASCII.GetString(buf, 0, (int) size), true) == 0))
                {
                    size = 0x200;
                    status = DrateNix.nrCommLib.DeviceInstaller.CM_Get_DevNode_Registry_Property(node, 1, 0, buf, ref size, 0);
                    if (status == 0)
                    {
                        // Drops the last byte of the reported length before decoding with the
                        // system default code page.
                        str = Encoding.Default.GetString(buf, 0, ((int) size) - 1);
                    }
                    return str;
                }
                // Children are visited before siblings; when a child exists, the outer loop tests
                // it next.
                status = DrateNix.nrCommLib.DeviceInstaller.CM_Get_Child(out next, node, 0);
                if (status == 0)
                {
                    node = next;
                    continue;
                }
                // With no child, try the next sibling; if there is none, climb to the parent and
                // try its sibling. This repeats until a sibling is found or CM_Get_Parent fails,
                // and that failure ends the search with no match.
                bool hasSibling = false;
                while (true)
                {
                    status = DrateNix.nrCommLib.DeviceInstaller.CM_Get_Sibling(out next, node, 0);
                    if (status == 0)
                    {
                        node = next;
                        hasSibling = true;
                        break;
                    }
                    status = DrateNix.nrCommLib.DeviceInstaller.CM_Get_Parent(out next, node, 0);
                    if (status != 0)
                    {
                        break;
                    }
                    node = next;
                }
                if (!hasSibling)
                {
                    return str;
                }
            }
        }

        /// <summary>
        /// If the call fails, HubInformation.HubDescriptor.NumberOfPorts is forced to 0, so callers
        /// can detect the failure from the returned value.
        /// </summary>
        public static NodeInformation GetNodeInformation(IntPtr hHubDevice)
        {
            uint BytesReturned = 0;
            NodeInformation lpInBuffer = new NodeInformation();
            NodeInformation lpOutBuffer = new NodeInformation();
            // The same NodeInformation layout serves as input and output; the input is a default
            // struct, so all its fields are zero.
            uint nInBufferSize = (uint) Marshal.SizeOf(lpInBuffer);
            uint nOutBufferSize = (uint) Marshal.SizeOf(lpOutBuffer);
            if (!DeviceIoControl(hHubDevice, NodeInformationControl, ref lpInBuffer, nInBufferSize, out lpOutBuffer, nOutBufferSize, ref BytesReturned, 0))
            {
                lpOutBuffer.HubInformation.HubDescriptor.NumberOfPorts = 0;
            }
            return lpOutBuffer;
        }

        /// <summary>
        /// Asks for one port's connection data with PortConnectionExControl first and falls back to
        /// PortConnectionControl if that call fails. If both fail, the result has ConnectionIndex
        /// 0, which NrUsbPort.RefreshConnection treats as no data for the port.
        /// </summary>
        public static PortConnectionInfo GetPortConnection(IntPtr hdev, int index)
        {
            PortConnectionInfo usbportdata = new PortConnectionInfo();
            PortConnectionInfo usbportdata2 = new PortConnectionInfo();
            // Both PipeList arrays get the 30 entries that the SizeConst on
            // PortConnectionInfo.PipeList declares.
            usbportdata.PipeList = new PipeInfo[30];
            usbportdata2.PipeList = new PipeInfo[30];
            // nInBufferSize serves as the input size, the output size and the bytes-returned
            // counter, so the call may overwrite it.
            uint nInBufferSize = (uint) Marshal.SizeOf(usbportdata);
            usbportdata.ConnectionIndex = (uint) index;
            if (DeviceIoControl(hdev, PortConnectionExControl, ref usbportdata, nInBufferSize, out usbportdata2, nInBufferSize, ref nInBufferSize, 0))
            {
                return usbportdata2;
            }
            // Restored because the first call may have overwritten it through the bytes-returned
            // argument.
            nInBufferSize = (uint) Marshal.SizeOf(usbportdata);
            if (DeviceIoControl(hdev, PortConnectionControl, ref usbportdata, nInBufferSize, out usbportdata2, nInBufferSize, ref nInBufferSize, 0))
            {
                // Only in the fallback path, and only when UsbVersion is below 0x200, the low bit
                // of LowSpeed is inverted (1 becomes 0, 0 becomes 1). Results from the first path
                // are returned unchanged.
                if (usbportdata2.DeviceDescriptor.UsbVersion < 0x200)
                {
                    usbportdata2.LowSpeed = (byte) (usbportdata2.LowSpeed ^ 1);
                }
                return usbportdata2;
            }
            usbportdata2.ConnectionIndex = 0;
            return usbportdata2;
        }

        /// <summary>
        /// driverKeyName is the control code to send; NrUsbPort passes the values of HubNameControl
        /// or DriverKeyControl. The 512-byte buffer is both input and output, and nBufferSize is
        /// reused as the bytes-returned count.
        /// </summary>
        public static string GetNodeName(IntPtr hdev, uint driverKeyName, int index)
        {
            string str = "";
            byte[] buffer = new byte[512];
            uint nBufferSize = 0x200;
            // Only the lowest byte of the leading uint is set and the rest stay zero. On
            // little-endian Windows the requested connection index therefore equals index for 0 to
            // 255 and is truncated above that.
            buffer[0] = (byte) index;
            if (DeviceIoControl(hdev, driverKeyName, buffer, nBufferSize, buffer, nBufferSize, ref nBufferSize, 0))
            {
                // Skips the 8 bytes of the two leading uints, laid out as in NameRecord, and drops
                // the last 2 bytes; 40 returned bytes decode 30 bytes, which is 15 characters.
                str = Encoding.Unicode.GetString(buffer, 8, ((int) nBufferSize) - 10);
            }
            return str;
        }

        /// <summary>
        /// Fetches a port's descriptor in two calls. The first has room for only the 2-byte
        /// DescriptorHeader and learns the descriptor's Length. The second uses an unmanaged buffer
        /// sized for the request header plus that descriptor. On success the returned pointer
        /// addresses the descriptor inside the allocation and must be released only through
        /// FreeDescriptorRequest. On any failure it returns IntPtr.Zero and leaves nothing
        /// allocated.
        /// </summary>
        public static IntPtr AllocateDescriptorRequest(IntPtr hHubDevice, int portId, byte descIndex, byte langId)
        {
            IntPtr zero = IntPtr.Zero;
            DescriptorRequest request = new DescriptorRequest();
            uint num = (ushort) Marshal.SizeOf(request);
            uint lpBytesReturned = 0;
            request.ConnectionIndex = (uint) portId;
            // Selector carries descIndex in its high byte and langId in its low byte; descIndex 3
            // with langId 0 gives 0x0300.
            request.Selector = (ushort) ((descIndex << 8) | langId);
            request.TotalLength = (ushort) Marshal.SizeOf(request.Descriptor);
            if (DeviceIoControl(hHubDevice, DescriptorRequestControl, ref request, num, out request, num, ref lpBytesReturned, 0))
            {
                // The packed request is 14 bytes, the last 2 being the DescriptorHeader. For a
                // reported Length of 18 this gives 14 + 18 - 2 = 30 bytes, and TotalLength below
                // becomes 30 - 14 + 2 = 18.
                num = (uint) (Marshal.SizeOf(request) + request.Descriptor.Length - 2);
                zero = Marshal.AllocHGlobal((int) num);
                // The first call wrote its output back into request, so the index and selector are
                // set again before the struct is copied into the new buffer.
                request.ConnectionIndex = (uint) portId;
                request.Selector = (ushort) ((descIndex << 8) | langId);
                request.TotalLength = (ushort) (num - Marshal.SizeOf(request) + 2);
                Marshal.StructureToPtr(request, zero, true);
                if (DeviceIoControl(hHubDevice, DescriptorRequestControl, zero, num, zero, num, ref lpBytesReturned, 0))
                {
                    // Advances 12 bytes, past everything before the Descriptor field, so the
                    // caller reads from the descriptor's own first byte.
                    zero = IntPtr.Add(zero, Marshal.SizeOf(request) - 2);
                }
                else
                {
                    Marshal.FreeHGlobal(zero);
                    zero = IntPtr.Zero;
                }
            }
            return zero;
        }

        /// <summary>
        /// Undoes the 12-byte offset added by AllocateDescriptorRequest before freeing, so it must
        /// get exactly a pointer that method returned; IntPtr.Zero, the failure value, is ignored.
        /// </summary>
        public static void FreeDescriptorRequest(IntPtr bufAddress)
        {
            if (bufAddress != IntPtr.Zero)
            {
                bufAddress = IntPtr.Add(bufAddress, 2 - Marshal.SizeOf(typeof(DescriptorRequest)));
                Marshal.FreeHGlobal(bufAddress);
            }
        }

        /// <summary>
        /// Only Length is used, as the byte count for ReadStringDescriptor's second call. With no
        /// StructLayout attribute it has default sequential layout, so Marshal.SizeOf counts 8
        /// bytes, including padding after Value.
        /// </summary>
        private struct StringDescriptorHeader
        {
            public uint Length;
            public ushort Value;
        }

        /// <summary>
        /// Pack=1 keeps fields byte-exact with no padding; NumberOfPorts is the field
        /// GetNodeInformation zeroes on failure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct HubDescriptor
        {
            public byte DescriptorLength;
            public byte DescriptorType;
            public byte NumberOfPorts;
            public ushort HubCharacteristics;
            public byte PowerOnToPowerGood;
            public byte HubControlCurrent;
            /// <summary>
            /// SizeConst makes this a fixed 64-byte inline array in the marshalled layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=64)]
            public byte[] RemoveAndPowerMask;
        }

        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct HubInformation
        {
            public KernelDeviceIo.HubDescriptor HubDescriptor;
            [MarshalAs(UnmanagedType.U1)]
            public bool HubIsBusPowered;
        }

        public struct UintValueHolder
        {
            public uint Value;
        }

        /// <summary>
        /// Used for both input and output of NodeInformationControl in GetNodeInformation.
        /// </summary>
        public struct NodeInformation
        {
            public uint NodeType;
            public KernelDeviceIo.HubInformation HubInformation;
        }

        /// <summary>
        /// Packed to 14 bytes; the offsets in AllocateDescriptorRequest and FreeDescriptorRequest
        /// depend on that size and on Descriptor being the last field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct DescriptorRequest
        {
            public uint ConnectionIndex;
            public byte Kind;
            public byte Option;
            public ushort Selector;
            public ushort Reserved;
            public ushort TotalLength;
            public KernelDeviceIo.DescriptorHeader Descriptor;
        }

        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct DescriptorHeader
        {
            public byte Length;
            public byte Type;
        }

        /// <summary>
        /// Packed 18-byte layout; UsbVersion is the value GetPortConnection compares against 0x200.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct DeviceDescriptor
        {
            public byte Length;
            public byte DescriptorType;
            public short UsbVersion;
            public byte DeviceClass;
            public byte DeviceSubClass;
            public byte DeviceProtocol;
            public byte MaxPacketSize;
            public ushort VendorId;
            public ushort ProductId;
            public short DeviceVersion;
            public byte ManufacturerIndex;
            public byte ProductIndex;
            public byte SerialNumberIndex;
            public byte ConfigurationCount;
        }

        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct EndpointDescriptor
        {
            public byte Length;
            public byte DescriptorType;
            public byte EndpointAddress;
            public byte Attributes;
            public short MaxPacketSize;
            public byte Interval;
        }

        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct ConfigurationDescriptor
        {
            public byte Length;
            public byte DescriptorType;
            public ushort TotalLength;
            public byte InterfaceCount;
            public byte ConfigurationValue;
            public byte ConfigurationIndex;
            public byte Attributes;
            public byte MaxPower;
        }

        /// <summary>
        /// Packed to 11 bytes: a 7-byte EndpointDescriptor followed by a uint.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct PipeInfo
        {
            public KernelDeviceIo.EndpointDescriptor Endpoint;
            public uint MaximumTransferSize;
        }

        /// <summary>
        /// The input carries only ConnectionIndex; the output is the full record, ending in 30
        /// inline PipeInfo slots.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct PortConnectionInfo
        {
            public uint ConnectionIndex;
            public KernelDeviceIo.DeviceDescriptor DeviceDescriptor;
            public byte CurrentConfigurationValue;
            public byte LowSpeed;
            public byte DeviceIsHub;
            public ushort DeviceAddress;
            public uint NumberOfOpenPipes;
            public uint ConnectionStatus;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=30)]
            public KernelDeviceIo.PipeInfo[] PipeList;
        }

        /// <summary>
        /// DriverKeyName marshals as a pointer to a UTF-16 string, not as inline characters;
        /// GetNodeName reads its raw byte buffer instead of this struct.
        /// </summary>
        public struct NameRecord
        {
            public uint ConnectionIndex;
            public uint ActualLength;
            [MarshalAs(UnmanagedType.LPWStr)]
            private string DriverKeyName;
        }

        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct InterfaceDescriptor
        {
            private byte Reserved;
            private byte Reserved2;
            private byte Reserved3;
            private byte Reserved4;
            private byte Reserved5;
            private byte Reserved6;
            private byte Reserved7;
            private byte Reserved8;
            private byte Reserved9;
        }

        /// <summary>
        /// Packed to 8 bytes: two single bytes followed by three ushorts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        internal struct SetupPacket
        {
            public byte RequestType;
            public byte Request;
            public ushort Value;
            public ushort Index;
            public ushort Length;
        }
    }
}
