/*
 * Supplies the concrete driver installer: construction fixes the device interface GUID, and
 * GetContentFileINF picks the WinUSB INF template when any per-architecture deploy object is set,
 * otherwise the template that pairs with the embedded driver binaries.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DrateNix.nrCommLib;

namespace DrateNix.nrCommLib.Usb {
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    [ToolboxItem(true)]
    [Description(@"Installs WinUSB driver framework on selected USB device")]
    [ToolboxBitmap(typeof(NrUsbDriver), @"Resources.nrUsbDriver.bmp")]
    public class NrUsbDriver : NrUsbDriverBase {
        public NrUsbDriver() : base(){
            this.GuidInterface = new Guid("{4266AEE3-A7D8-4DD2-B979-D64FB674F68A}");
        }

        internal override string GetContentFileINF() {
            if (this.IsWinUsb) {
                return Resource.nrwusb_pattern;
            } else {
                return Resource.nrusb_pattern;
            }
        }
    }
}
