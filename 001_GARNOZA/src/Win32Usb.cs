using System;
using System.Runtime.InteropServices;

namespace GARNOZA
{
    /// <summary>
    /// The Windows device-notification calls (user32) that MainForm uses to hear when a HID device
    /// arrives or is removed.
    /// </summary>
    public static class Win32Usb
    {
        /// <summary>Window message sent when a device is added or removed.</summary>
        public const int WM_DEVICECHANGE = 0x0219;
        /// <summary>WParam of WM_DEVICECHANGE: a device has arrived.</summary>
        public const int DBT_DEVICEARRIVAL = 0x8000;
        /// <summary>WParam of WM_DEVICECHANGE: a device has been removed.</summary>
        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        private const int DBT_DEVTYP_DEVICEINTERFACE = 0x00000005;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;

        /// <summary>
        /// The HID device interface class (GUID_DEVINTERFACE_HID).
        /// </summary>
        public static readonly Guid HIDGuid = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public char dbcc_name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE NotificationFilter, int Flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr Handle);

        /// <summary>
        /// Asks Windows to send WM_DEVICECHANGE to the window hWnd for devices of the class
        /// classGuid. Returns the notification handle to pass to UnregisterForUsbEvents.
        /// </summary>
        public static IntPtr RegisterForUsbEvents(IntPtr hWnd, Guid classGuid)
        {
            DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE();
            filter.dbcc_size = Marshal.SizeOf(filter);
            filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            filter.dbcc_classguid = classGuid;
            return RegisterDeviceNotification(hWnd, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE);
        }

        /// <summary>
        /// Ends the notifications that RegisterForUsbEvents asked for.
        /// </summary>
        public static bool UnregisterForUsbEvents(IntPtr hHandle)
        {
            return UnregisterDeviceNotification(hHandle);
        }
    }
}
