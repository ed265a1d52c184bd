/*
 * Models one USB host controller as a device holding its hubs. LoadRootHub uses the controller
 * handle to read the root hub's name with a device control code, and OpenHub opens that name under
 * \\.\, builds an NrUsbHub and has it enumerate its ports before the hub handle is closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DrateNix.nrCommLib;
using DeviceInterop;
using w32 = DrateNix.nrCommLib.Win32Native;

namespace DrateNix.nrCommLib.Usb {
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrUsbHost : NrDevice {
        private NrUsbManager fMan;
        private List<NrUsbHub> fHubs;
        private string fKey;

        public NrUsbHost(NrUsbManager aMan) : base() {
            this.fHubs = new List<NrUsbHub>();
            this.fKey = "";
            this.fMan = aMan;
        }

        public NrUsbManager Manager { get { return fMan; } }
        [IndexerName("Hub")]
        public NrUsbHub this[int index] { get { return fHubs[index]; } }
        public int HubCount { get { return fHubs.Count; } }
        public IEnumerable<NrUsbHub> Hubs { get { return fHubs; } }

        /// <summary>
        /// Replaces any earlier hub; if the root hub cannot be opened the host ends up with no
        /// hubs.
        /// </summary>
        internal void LoadRootHub(IntPtr aHandle) {
            this.fHubs.Clear();
            this.fKey = KernelDeviceIo.ReadStringDescriptor(aHandle, 2229256u);
            NrUsbHub vHub = this.OpenHub(this.fKey, null);
            if (vHub!=null) this.fHubs.Add(vHub);
        }

        /// <summary>
        /// Returns null when the hub cannot be opened. Only a hub without a parent port is
        /// described as Root Hub.
        /// </summary>
        internal NrUsbHub OpenHub(string aKey, NrUsbPort aParent) {
            IntPtr vHandle = w32.CreateFile(@"\\.\" + aKey, (uint)w32.FileAccessFlags.GENERIC_WRITE, (uint)w32.FileShareFlags.FILE_SHARE_WRITE, IntPtr.Zero, (uint)w32.CreationDispositionsFlags.OPEN_EXISTING, 0, 0);
            NrUsbHub vResult = null;
            if (vHandle != w32.INVALID_HANDLE_VALUE) {
                vResult = new NrUsbHub(this, aParent);
                vResult.NameSymbolic = @"\\.\" + aKey;
                if (aParent == null) vResult.Description = "Root Hub";
                vResult.NameFriendly = vResult.Description;
                // Port enumeration has to happen here because the handle is closed right after.
                vResult.EnumeratePorts(vHandle);
                w32.CloseHandle(vHandle);
            }
            return vResult; 
        }
    }
}
