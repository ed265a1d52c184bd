/*
 * Builds a snapshot of the machine's USB-related devices. Update clears the previous results, maps
 * keys from the MountedDevices registry values to drive letters, enumerates devices of several
 * setup classes into one list, then probes host controllers \\.\HCD0 to \\.\HCD31 and builds an
 * NrUsbHost with its root hub for each that opens. FindVolumeLetter and FindDeviceByDriver query
 * that snapshot. UsbManager hands out a shared instance created on first use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

using DrateNix.nrCommLib;
using DeviceInterop;
using w32 = DrateNix.nrCommLib.Win32Native;
using w32Di = DrateNix.nrCommLib.DeviceInstaller;

namespace DrateNix.nrCommLib.Usb {


    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrUsbManager {
        private List<NrDevice> fDevices;
        /// <summary>
        /// Lowercased key derived from a MountedDevices value, mapped to its drive letter.
        /// </summary>
        private Dictionary<String, String> fVolumes;
        internal List<NrUsbHost> HostList;
        private static NrUsbManager fUsbManager;

        /// <summary>
        /// The caller must close the returned handle; a failed open returns INVALID_HANDLE_VALUE.
        /// </summary>
        private IntPtr GetHostControllerHandle(int index) {
            return w32.CreateFile(string.Format(@"\\.\HCD{0}", index), (uint)(w32.FileAccessFlags.GENERIC_WRITE | w32.FileAccessFlags.GENERIC_READ), (uint)w32.FileShareFlags.FILE_SHARE_READ | (uint)w32.FileShareFlags.FILE_SHARE_WRITE,
                IntPtr.Zero, (uint)w32.CreationDispositionsFlags.OPEN_EXISTING, 0, 0);
        }
        public void Update() {
            this.GetUsbDevices();
        }

        private void GetUsbDevices() {
            // Clearing first keeps repeated Update calls from piling up duplicates in the lists.
            this.ClearList();
            this.GetUsbVolumes();
            w32Di.EnumDevices(w32Di.GUID_DEVCLASS_USB, true, true, false, fDevices);
            w32Di.EnumDevices(w32Di.GUID_DEVCLASS_HIDCLASS, true, true, false, fDevices);
            w32Di.EnumDevices(w32Di.GUID_DEVCLASS_BLUETOOTH, true, true, false, fDevices);
            w32Di.EnumDevices(w32Di.GUID_DEVCLASS_INFRARED, true, true, false, fDevices);
            w32Di.EnumDevices(w32Di.GUID_DEVCLASS_MULTIPORTSERIAL, true, true, false, fDevices);
            w32Di.EnumDevices(w32Di.GUID_DEVCLASS_MULTIFUNCTION, true, true, false, fDevices);
            w32Di.EnumDevices(w32Di.GUID_DEVCLASS_PORTS, true, true, false, fDevices);
            w32Di.EnumDevices(w32Di.GUID_DEVCLASS_MODEM, true, true, false, fDevices);
            w32Di.EnumDevices(w32Di.GUID_DEVCLASS_MEDIA, true, true, false, fDevices);
            w32Di.EnumDevices(w32Di.GUID_DEVCLASS_BATTERY, true, true, false, fDevices);
            w32Di.EnumDevices(w32Di.GUID_DEVCLASS_BIOMETRIC, true, true, false, fDevices);
            w32Di.EnumDevices(w32Di.GUID_DEVCLASS_GPS, true, true, false, fDevices);
            w32Di.EnumDevices(w32Di.GUID_DEVCLASS_NODRIVER, true, true, false, fDevices);
            // Every index is tried, so a gap in the numbering does not stop later controllers
            // being found.
            for (int i = 0; i < 32; i++) {
                IntPtr vHandle = GetHostControllerHandle(i);
                if (vHandle != w32.INVALID_HANDLE_VALUE) {
                    NrUsbHost vHost = new NrUsbHost(this);
                    vHost.NameFriendly = string.Format(@"\\.\HCD{0}", i);
                    // The handle is read with a device control code to get the key that
                    // FindDeviceNode turns into the description, which then becomes the friendly
                    // name.
                    vHost.RegKey = KernelDeviceIo.ReadStringDescriptor(vHandle, 2229284u);
                    vHost.Description = KernelDeviceIo.FindDeviceNode(vHost.RegKey);
                    vHost.NameFriendly = vHost.Description;
                    // Must run before CloseHandle, since it reads the root hub name through this
                    // handle.
                    vHost.LoadRootHub(vHandle);
                    this.HostList.Add(vHost);

                    w32.CloseHandle(vHandle);
                }

            }
        }


        /// <summary>
        /// A 12-byte value is read as a 4-byte disk signature followed by an 8-byte offset, each
        /// printed from its highest byte down with leading zero bytes skipped: bytes 78 56 34 12
        /// then 00 7E 00 00 00 00 00 00 give Signature12345678Offset7e00. Other values are UTF-16
        /// text with '#' turned into '\' and "\??\" removed, so "\??\USB#VID_..." becomes
        /// "USB\VID_...".
        /// </summary>
        private void GetUsbVolumes() {
            String vRegKey;
            Byte[] vValue;
            String vValueStr;
            Int32 v, i;

            foreach (String vName in w32Di.DiGetVolumes(false, true, true, true, true)) {
                try {
                    vValue = (Byte[])Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\MountedDevices", @"\DosDevices\" + vName + @":", "");
                    if (vValue == null) continue;
                    if (vValue.Length == 12) {
                        vValueStr = "";
                        for (i = 3; i >= 0; i--) {
                            if (vValueStr == "" && vValue[i] == 0) continue;
                            vValueStr += vValue[i].ToString("x2");
                        }
                        vRegKey = @"Signature" + vValueStr;

                        vValueStr = "";
                        for (v = 11; v > 3; v--) {
                            if (vValueStr == "" && vValue[v] == 0) continue;
                            vValueStr += vValue[v].ToString("x2");
                        }
                        // TrimStart also drops a leading zero nibble, so an offset whose top
                        // nonzero byte is 0x05 starts with 5.
                        vRegKey += "Offset" + vValueStr.TrimStart('0');
                    } else {
                        vRegKey = System.Text.Encoding.Unicode.GetString(vValue).Replace('#', '\\').Replace(@"\??\", "");
                    }

                } catch {
                    continue;
                }
                fVolumes.Add(vRegKey.ToLower(), vName);
            }
        }

        /// <summary>
        /// Case-insensitive containment in either direction, returning the first match in
        /// dictionary order or an empty string; an empty key matches the first entry.
        /// </summary>
        internal String FindVolumeLetter(String aKey) {
            aKey = aKey.ToLower();
            foreach (var vVolume in fVolumes) {
                if (vVolume.Key.IndexOf(aKey) >= 0 || aKey.IndexOf(vVolume.Key) >= 0) {
                    return vVolume.Value;
                }
            }
            return "";
        }

        [IndexerName("Host")]
        public NrUsbHost this[int index] { get { return HostList[index]; } }
        public int HostCount { get { return HostList.Count; } }
        public IEnumerable<NrUsbHost> Hosts { get { return HostList; } }
        /// <summary>
        /// Exact case-insensitive match on the driver key; the first device wins, and null is
        /// returned when none match.
        /// </summary>
        internal NrDevice FindDeviceByDriver(String key) {
            foreach (NrDevice vDevice in fDevices) {
                if (string.Compare(vDevice.Driver, key, true) == 0) {
                    return vDevice;
                }
            }
            return null;
        }

        private void ClearList() {
            fVolumes.Clear();
            fDevices.Clear();
            HostList.Clear();
        }

        /// <summary>
        /// Created on first access; the public constructor still allows separate instances.
        /// </summary>
        public static NrUsbManager UsbManager {
            get {
                if (fUsbManager == null) fUsbManager = new NrUsbManager();
                return fUsbManager;
            }
        }

        /// <summary>
        /// Only allocates empty lists; nothing is enumerated until Update is called.
        /// </summary>
        public NrUsbManager()
            : base() {
            fDevices = new List<NrDevice>();
            fVolumes = new Dictionary<string, string>();
            HostList = new List<NrUsbHost>();
        }
    }
}
