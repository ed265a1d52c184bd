/*
 * Represents one port of an NrUsbHub and whatever is plugged into it. RefreshConnection queries
 * the port through KernelDeviceIo with the hub's handle and sets the port's Description and
 * symbolic name. It then fills DeviceList with at most one entry: a nested hub opened through the
 * hub's Host, or a new NrUsbDevice initialized from the port's connection data. Each refresh
 * starts from an empty list.
 */
namespace DrateNix.nrCommLib.Usb
{
    using DeviceInterop;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrUsbPort : NrDevice
    {
        private NrUsbHub hub;
        private int portIndex;
        internal List<NrUsbDevice> DeviceList;
        internal KernelDeviceIo.PortConnectionInfo PortInfo;

        static NrUsbPort()
        {
            LicenseManager.Validate(typeof(NrUsbPort));
        }

        /// <summary>
        /// Description and NameFriendly start as "Port[n]"; a refresh later replaces Description,
        /// but NameFriendly keeps this value.
        /// </summary>
        public NrUsbPort(NrUsbHub aHub, int aIndex)
        {
            this.DeviceList = new List<NrUsbDevice>();
            this.PortInfo = new KernelDeviceIo.PortConnectionInfo();
            this.hub = aHub;
            this.portIndex = aIndex;
            base.Description = "Port[" + aIndex.ToString() + "]";
            base.NameFriendly = base.Description;
        }

        internal void RefreshConnection(IntPtr HubHandle)
        {
            // Cleared first so a refresh replaces the list rather than appending; if the query
            // below fails, the port is left with no devices.
            this.DeviceList.Clear();
            int num = Marshal.SizeOf(this.PortInfo);
            this.PortInfo.ConnectionIndex = (uint) this.PortIndex;
            this.PortInfo = KernelDeviceIo.GetPortConnection(HubHandle, this.PortIndex);
            // GetPortConnection returns ConnectionIndex 0 when both control codes fail, and in
            // that case Description keeps its previous text.
            if (this.PortInfo.ConnectionIndex > 0)
            {
                base.Description = "Port #" + this.PortIndex.ToString() + " ";
                // A zero ConnectionStatus is shown as a free port, with no name lookup.
                if (this.PortInfo.ConnectionStatus != 0)
                {
                    uint driverKeyName;
                    string keyValue = "";
                    if (this.PortInfo.DeviceIsHub != 0)
                    {
                        // These literals equal KernelDeviceIo.HubNameControl and DriverKeyControl:
                        // a hub port is named by its hub name, any other port by its driver key.
                        driverKeyName = 0x220414;
                    }
                    else
                    {
                        driverKeyName = 0x220420;
                    }
                    keyValue = KernelDeviceIo.GetNodeName(HubHandle, driverKeyName, this.PortIndex);
                    base.RegKey = keyValue;
                    base.NameSymbolic = this.hub.NameSymbolic + @"\" + keyValue;
                    NrUsbDevice device = null;
                    if (this.PortInfo.DeviceIsHub != 0)
                    {
                        base.Description = base.Description + "(hub): ";
                        // For a hub, OpenHub receives the name from the hub-name code; keyValue is
                        // then replaced by the driver key, so FindDeviceNode searches by driver
                        // key in both cases.
                        device = this.hub.Host.OpenHub(keyValue, this);
                        keyValue = KernelDeviceIo.GetNodeName(HubHandle, 0x220420, this.PortIndex);
                    }
                    else
                    {
                        base.Description = base.Description + "(device): ";
                        device = new NrUsbDevice(this);
                        device.Initialize(this.PortInfo);
                    }
                    string deviceDescription = "unknown";
                    // If the name lookup gave an empty string or OpenHub returned null, the
                    // description stays "unknown", and a null device is not added.
                    if (!string.IsNullOrEmpty(keyValue) && (device != null))
                    {
                        deviceDescription = KernelDeviceIo.FindDeviceNode(keyValue);
                    }
                    if (device != null)
                    {
                        device.Description = deviceDescription;
                        device.NameFriendly = deviceDescription;
                        this.DeviceList.Add(device);
                    }
                    // For port 2 with a device described as Disk this yields "Port #2 (device):
                    // Disk)".
                    base.Description = base.Description + " " + deviceDescription + ")";
                }
                else
                {
                    base.Description = base.Description + " (free)";
                }
            }
        }

        /// <summary>
        /// Returns the live list itself, which the next RefreshConnection clears.
        /// </summary>
        public IEnumerable<NrUsbDevice> Devices
        {
            get
            {
                return this.DeviceList;
            }
        }

        public NrUsbHub Hub
        {
            get
            {
                return this.hub;
            }
        }

        /// <summary>
        /// IndexerName sets the name other .NET languages see for this indexer; an out-of-range
        /// index throws from the List.
        /// </summary>
        [IndexerName("Device")]
        public NrUsbDevice this[int index]
        {
            get
            {
                return this.DeviceList[index];
            }
        }

        public int DeviceCount
        {
            get
            {
                return this.DeviceList.Count;
            }
        }

        public int PortIndex
        {
            get
            {
                return this.portIndex;
            }
        }
    }
}
