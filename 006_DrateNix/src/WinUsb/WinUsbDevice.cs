/*
 * Implements the USB transport on top of WinUSB. Open opens the device path for overlapped I/O and
 * turns that file handle into a WinUSB interface handle; later calls go through the interface
 * handle, and Close frees the interface before closing the file. Read, Write and ControlTransfer
 * take a pointer to an OVERLAPPED as aEvent, so they can return while the transfer is still
 * pending; the caller finishes it with GetOverlappedResult or WaitOverlapped using the same
 * pointer. Read, Write, ControlTransfer and the reset, abort and flush calls do nothing when
 * IsOpen is false.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;

using DrateNix.nrCommLib;
using DrateNix.nrCommLib.Usb;
using DeviceInterop;
using w32 = DrateNix.nrCommLib.Win32Native;

namespace WinUsb {
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    internal partial class WinUsbDevice : UsbInterop.ITransport {

        private const string cnWINUSB_DLL = "Winusb.dll";
        /// <summary>
        /// Passed as the policy type by SetPipeTimeout.
        /// </summary>
        private const UInt32 USB20_MODE = 0x03;

        /// <summary>
        /// Close sets both handles to INVALID_HANDLE_VALUE, the value IsOpen treats as closed.
        /// </summary>
        private IntPtr fHandleFile;
        private IntPtr fHandleInterface;

        #region DLL-Import
        /// <summary>
        /// Every import sets SetLastError, so Marshal.GetLastWin32Error and the parameterless
        /// Win32Exception see the native error.
        /// </summary>
        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_Initialize(IntPtr DeviceHandle, out IntPtr InterfaceHandle);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_Free(IntPtr InterfaceHandle);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_GetAssociatedInterface(IntPtr InterfaceHandle, Byte AssociatedInterfaceIndex, out UInt32 AssociatedInterfaceHandle);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_GetDescriptor(IntPtr InterfaceHandle, Byte DescriptorType, Byte Index, UInt16 LanguageID, out Byte[] Buffer, UInt32 BufferLength, out UInt32 LengthTransferred);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_QueryInterfaceSettings(IntPtr InterfaceHandle, Byte AlternateInterfaceNumber, out KernelDeviceIo.InterfaceDescriptor UsbAltInterfaceDescriptor);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_QueryDeviceInformation(IntPtr InterfaceHandle, UInt32 InformationType, out UInt32 BufferLength, out Byte[] Buffer);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_SetCurrentAlternateSetting(IntPtr InterfaceHandle, Byte AlternateSetting);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_GetCurrentAlternateSetting(IntPtr InterfaceHandle, out Byte AlternateSetting);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_QueryPipe(IntPtr InterfaceHandle, Byte AlternateInterfaceNumber, Byte PipeIndex, out WinUsbPipeInfo PipeInformation);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_SetPipePolicy(IntPtr InterfaceHandle, Byte PipeID, UInt32 PolicyType, UInt32 ValueLength, ref Int32 Value);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_SetPipePolicy(IntPtr InterfaceHandle, Byte PipeID, UInt32 PolicyType, UInt32 ValueLength, IntPtr Value);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_GetPipePolicy(IntPtr InterfaceHandle, Byte PipeID, UInt32 PolicyType, ref UInt32 ValueLength, out IntPtr Value);

        /// <summary>
        /// The overloads differ only in how the buffer and last argument are marshalled; this class
        /// uses the IntPtr forms, where the native buffer and the OVERLAPPED must stay valid until
        /// a pending transfer completes.
        /// </summary>
        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_ReadPipe(IntPtr InterfaceHandle, Byte PipeID, [MarshalAs(UnmanagedType.LPArray)]Byte[] Buffer, Int32 BufferLength, out Int32 LengthTransferred, ref w32.OVERLAPPED Overlapped);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_ReadPipe(IntPtr InterfaceHandle, Byte PipeID, [MarshalAs(UnmanagedType.LPArray)]Byte[] Buffer, Int32 BufferLength, out Int32 LengthTransferred, UInt32 TimeOut);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_ReadPipe(IntPtr InterfaceHandle, Byte PipeID, IntPtr Buffer, Int32 BufferLength, out Int32 LengthTransferred, IntPtr Overlapped);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_WritePipe(IntPtr InterfaceHandle, Byte PipeID, [MarshalAs(UnmanagedType.LPArray)]Byte[] Buffer, Int32 BufferLength, out Int32 LengthTransferred, ref w32.OVERLAPPED Overlapped);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_WritePipe(IntPtr InterfaceHandle, Byte PipeID, [MarshalAs(UnmanagedType.LPArray)]Byte[] Buffer, Int32 BufferLength, out Int32 LengthTransferred, UInt32 TimeOut);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_WritePipe(IntPtr InterfaceHandle, Byte PipeID, IntPtr Buffer, Int32 BufferLength, out Int32 LengthTransferred, IntPtr Overlapped);

        /// <summary>
        /// The setup packet is passed by value, matching the native signature that takes the packet
        /// itself.
        /// </summary>
        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_ControlTransfer(IntPtr InterfaceHandle, KernelDeviceIo.SetupPacket SetupPacket, byte[] Buffer, Int32 BufferLength, out Int32 LengthTransferred, ref w32.OVERLAPPED Overlapped);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_ControlTransfer(IntPtr InterfaceHandle, KernelDeviceIo.SetupPacket SetupPacket, byte[] Buffer, Int32 BufferLength, out Int32 LengthTransferred, IntPtr Overlapped);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_ResetPipe(IntPtr InterfaceHandle, Byte PipeID);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_AbortPipe(IntPtr InterfaceHandle, Byte PipeID);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_FlushPipe(IntPtr InterfaceHandle, Byte PipeID);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_SetPowerPolicy(IntPtr InterfaceHandle, UInt64 PolicyType, UInt64 ValueLength, IntPtr Value);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_GetPowerPolicy(IntPtr InterfaceHandle, UInt64 PolicyType, ref UInt64 ValueLength, out IntPtr Value);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_GetOverlappedResult(IntPtr InterfaceHandle, ref w32.OVERLAPPED Overlapped, ref Int32 lpNumberOfBytesTransferred, Boolean bWait);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_GetOverlappedResult(IntPtr InterfaceHandle, ref NativeOverlapped Overlapped, IntPtr lpNumberOfBytesTransferred, Boolean bWait);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern Boolean WinUsb_GetOverlappedResult(IntPtr InterfaceHandle, IntPtr Overlapped, ref Int32 lpNumberOfBytesTransferred, Boolean bWait);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern KernelDeviceIo.InterfaceDescriptor WinUsb_ParseConfigurationDescriptor(KernelDeviceIo.ConfigurationDescriptor ConfigDesc, UInt32 InterfaceDesc, Int64 InterfaceNumber, Int64 AlternateSetting, Int64 InterfaceClass, Int64 InterfaceSubClass, Int64 InterfaceProtocol);

        [DllImport(cnWINUSB_DLL, SetLastError = true)]
        internal static extern KernelDeviceIo.DescriptorHeader WinUsb_ParseDescriptors(IntPtr DescriptorBuffer, UInt64 Parhashcode, UInt32 TotalLength, Int64 DescriptorType);

        #endregion

        /// <summary>
        /// Sequential, byte-packed layout so the fields line up with the native pipe information
        /// structure that WinUsb_QueryPipe fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct WinUsbPipeInfo {
            public UsbdPipeType PipeType;
            public byte PipeId;
            public UInt16 MaximumPacketSize;
            public byte Interval;
        }

        /// <summary>
        /// FILE_FLAG_OVERLAPPED is required because transfers pass an OVERLAPPED. If
        /// WinUsb_Initialize fails the file is closed and both handles reset, so any failure
        /// returns INVALID_HANDLE_VALUE; on success the file handle is returned, not the interface
        /// handle.
        /// </summary>
        public IntPtr Open(String aDevicePath, object aOwner) {
            fHandleFile = w32.CreateFile(aDevicePath, 
                (uint)(w32.FileAccessFlags.GENERIC_WRITE | w32.FileAccessFlags.GENERIC_READ),
                (uint)w32.FileShareFlags.FILE_SHARE_READ | (uint)w32.FileShareFlags.FILE_SHARE_WRITE,
                IntPtr.Zero,
                (uint)w32.CreationDispositionsFlags.OPEN_EXISTING, 
                (uint)w32.FileAttributesFlags.FILE_FLAG_OVERLAPPED, 
                0);

            if (fHandleFile != w32.INVALID_HANDLE_VALUE) {
                if (!WinUsbDevice.WinUsb_Initialize(fHandleFile, out fHandleInterface)) {
                    w32.CloseHandle(fHandleFile);
                    fHandleInterface = w32.INVALID_HANDLE_VALUE;
                    fHandleFile = w32.INVALID_HANDLE_VALUE;
                }
            }

            return fHandleFile;
        }
        /// <summary>
        /// A second call finds both handles invalid and does nothing beyond resetting them.
        /// </summary>
        public void Close() {
            if (fHandleInterface != w32.INVALID_HANDLE_VALUE) {
                WinUsbDevice.WinUsb_Free(fHandleInterface);
            }
            if (fHandleFile != w32.INVALID_HANDLE_VALUE) {
                w32.CloseHandle(fHandleFile);
            }
            fHandleInterface = w32.INVALID_HANDLE_VALUE;
            fHandleFile = w32.INVALID_HANDLE_VALUE;
        }

        /// <summary>
        /// Read, Write, ControlTransfer and the pipe calls check this before touching the interface
        /// handle.
        /// </summary>
        public Boolean IsOpen() {
            return (fHandleInterface != w32.INVALID_HANDLE_VALUE) && (fHandleFile !=w32.INVALID_HANDLE_VALUE);
        }

        /// <summary>
        /// aEvent is passed through as the OVERLAPPED pointer and aOffset is not applied to
        /// aBuffer. The return is the byte count only when WinUSB finishes at once; a pending write
        /// returns 0 and its count comes later from GetOverlappedResult or WaitOverlapped. Any
        /// other failure throws a Win32Exception built from the last error, and when not open
        /// nothing is sent and 0 is returned.
        /// </summary>
        public int Write(int aEndpoint, IntPtr aBuffer, int aOffset, int aSize, IntPtr aEvent) {
            int vWrite = 0;
            if (this.IsOpen()) {
                if (!WinUsbDevice.WinUsb_WritePipe(fHandleInterface, (byte)aEndpoint, aBuffer, aSize, out vWrite, aEvent) && Marshal.GetLastWin32Error() != (int)w32.ERROR_IO_PENDING) {
                    throw new Win32Exception();   
                }
            }
            return vWrite;
        }

        /// <summary>
        /// Same contract as Write: 0 while pending or when closed, and a Win32Exception for
        /// failures other than ERROR_IO_PENDING.
        /// </summary>
        public int Read(int aEndpoint, IntPtr aBuffer, int aOffset, int aSize, IntPtr aEvent) {
            int vRead = 0;
            if (this.IsOpen()) {
                if (!WinUsbDevice.WinUsb_ReadPipe(fHandleInterface, (byte)aEndpoint, aBuffer, aSize, out vRead, aEvent) && Marshal.GetLastWin32Error() != (int)w32.ERROR_IO_PENDING) {
                    throw new Win32Exception();
                }
            }
            return vRead;
        }

        /// <summary>
        /// False either when closed or when WinUSB fails; the &amp;&amp; skips the native call when
        /// closed.
        /// </summary>
        public Boolean ResetPipe(int aEndpoint) {
            return (this.IsOpen() && WinUsbDevice.WinUsb_ResetPipe(fHandleInterface, (byte)aEndpoint));
        }

        public Boolean AbortPipe(int aEndpoint) {
            return (this.IsOpen() && WinUsbDevice.WinUsb_AbortPipe(fHandleInterface, (byte)aEndpoint));
        }
        public Boolean FlushPipe(int aEndpoint) {
            return (this.IsOpen() && WinUsbDevice.WinUsb_FlushPipe(fHandleInterface, (byte)aEndpoint));
        }

        /// <summary>
        /// RequestType packs the recipient into the low bits, the type at bit 5 and the direction
        /// at bit 7: recipient 1, type 2 and direction 1 give 1 | 0x40 | 0x80 = 0xC1. The whole
        /// Data array length is passed as the buffer size, so Data must not be null.
        /// </summary>
        public Boolean ControlTransfer(ref NrUsbRequest aRequest, ref int aBytesReturned, IntPtr aEvent) {
            KernelDeviceIo.SetupPacket vControl = new KernelDeviceIo.SetupPacket();
            Boolean vResult = false;

            if (this.IsOpen()) {
                vControl.RequestType = (byte)((byte)aRequest.ReqRecipient | ((byte)aRequest.ReqType << 5) | (byte)((byte)aRequest.ReqDirection << 7));
                vControl.Request = aRequest.Request;
                vControl.Value = aRequest.Value;
                vControl.Index = aRequest.Index;
                vControl.Length = aRequest.Length;

                vResult = WinUsbDevice.WinUsb_ControlTransfer(fHandleInterface, vControl, aRequest.Data, aRequest.Data.Length, out aBytesReturned, aEvent);
                // Success also needs the transferred count to equal the setup Length; a failed or
                // pending call stays false without the comparison.
                if (vResult) vResult = (int)aBytesReturned == aRequest.Length;

            }
            return vResult;
        }

        /// <summary>
        /// aEvent is the OVERLAPPED pointer; a non-zero aWait blocks until the transfer completes,
        /// while zero returns false if it is still pending.
        /// </summary>
        public Boolean GetOverlappedResult(IntPtr aEvent, out int aRead, int aWait) {
            aRead = 0;
            return WinUsbDevice.WinUsb_GetOverlappedResult(fHandleInterface, aEvent, ref aRead, aWait != 0);            
        }

        /// <summary>
        /// Waits up to aTimeout ms (-1 waits forever) for the event of the overlapped, then reads
        /// the byte count. A timeout returns false with aRead set to 0.
        /// </summary>
        public Boolean WaitOverlapped(IntPtr aEvent, out int aRead, int aTimeout) {
            aRead = 0;
            // The event is taken from the OVERLAPPED first; once it is signalled, the waiting
            // GetOverlappedResult only collects the count. On a timeout the transfer stays
            // pending.
            return w32.WaitForSingleObject(w32.OverlappedGetEvent(aEvent), (uint)aTimeout) == w32.WAIT_OBJECT_0
                && WinUsbDevice.WinUsb_GetOverlappedResult(fHandleInterface, aEvent, ref aRead, true);
        }

        /// <summary>
        /// aTimeout goes by reference as a four-byte value, the size of an Int32.
        /// </summary>
        public void SetPipeTimeout(int aEndpoint, int aTimeout) {
            WinUsbDevice.WinUsb_SetPipePolicy(fHandleInterface, (byte)aEndpoint, WinUsbDevice.USB20_MODE, 4, ref aTimeout);
        }
    }
}
