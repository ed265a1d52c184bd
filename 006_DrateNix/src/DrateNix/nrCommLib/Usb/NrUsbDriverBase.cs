/*
 * Prepares and installs a driver for one USB device identified by vendor and product ID. Install
 * creates a temporary folder, SetContentFileINF fills the subclass's INF template from the
 * properties and writes it plus driver files into that folder, and
 * UpdateDriverForPlugAndPlayDevicesA then installs from that INF with the force flag. The IDs come
 * from the attached Usb device when one is set, else from IdVendor and IdProduct. IsWinUsb, true
 * when any deploy object is set, chooses between copying files through those objects and writing
 * the embedded nrusb.sys binaries. Set the properties before calling Install.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.ComponentModel;
using w32 = DrateNix.nrCommLib.Win32Native;

namespace DrateNix.nrCommLib.Usb {
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    [ToolboxItem(false)]
    public class NrUsbDriverBase : System.ComponentModel.Component, InrLogging {
        /// <summary>
        /// File names written into the temporary folder; Install hands the full INF path to the
        /// installer.
        /// </summary>
        private const string NR_INF = "nrusb.inf";
        private const string NR_SYS = "nrusb.sys";

        // Flags for UpdateDriverForPlugAndPlayDevices
        const uint INSTALLFLAG_FORCE = 0x00000001;
        const uint INSTALLFLAG_READONLY = 0x00000002;
        const uint INSTALLFLAG_NONINTERACTIVE = 0x00000004;
        const uint INSTALLFLAG_BITS = 0x00000007;

        private object fHost;
        private String fInfTempFolder;
        private NrBaseLogFile fLog;
        private String fCaption;
        private UInt32 fIdVendor;
        private UInt32 fIdProduct;
        private String fVersion;
        private DateTime fDate;
        private NrUsb fUsb;
        private Guid fGuidInterface;
        private NrUsbDeployBase fX86;
        private NrUsbDeployBase fX64;
        private NrUsbDeployBase fIA64;

        /// <summary>
        /// ANSI entry point; with the default DllImport character set the String arguments are
        /// marshalled as ANSI to match it.
        /// </summary>
        [DllImport("newdev.dll", SetLastError = true)]
        internal static extern Boolean UpdateDriverForPlugAndPlayDevicesA(UInt32 HwndParent, String HardwareId, String FullInfPath, UInt32 InstallFlags, out Boolean bRebootRequired);

        public NrUsbDriverBase() : base() {
        }

        /// <summary>
        /// Does nothing without a Log. An empty or null message logs system information instead;
        /// otherwise the text is prefixed with the runtime type name, for example "NrUsbDriver.
        /// Install driver.".
        /// </summary>
        public void Logging(DetailLevel level, string message) {
            if (this.Log!=null) {
                if (String.IsNullOrEmpty(message)) {
                    this.Log.AddSysInfo();
                } else {
                    this.Log.Add(level, this.GetType().Name + ". " + message);
                }
            }
        }

        public NrBaseLogFile Log { 
            get { return fLog; } 
            set { fLog = value; } 
        }
        /// <summary>
        /// Values on the attached device win over IdVendor and IdProduct, and either ID being zero
        /// throws NoSelectedDeviceException. Both are printed as four uppercase hex digits, so
        /// vendor 0x1234 and product 0xA give USB\VID_1234&amp;PID_000A.
        /// </summary>
        private String GetHWID() {
            UInt32 vVendor = this.IdVendor;
            UInt32 vProduct = this.IdProduct;

            if (this.Usb!=null && this.Usb.UsbDevice!=null) {
                vVendor = this.Usb.UsbDevice.VendorID;
                vProduct = this.Usb.UsbDevice.ProductID;
            }
            
            if (vVendor==0 || vProduct==0) throw new nrCommLib.NoSelectedDeviceException();

            return String.Format(@"USB\VID_{0}&PID_{1}", vVendor.ToString("X4"), vProduct.ToString("X4"));
        }

        /// <summary>
        /// The folder name carries Environment.TickCount as eight hex digits, so two calls within
        /// the same tick get the same folder; an existing folder is reused as it is.
        /// </summary>
        private String CreateInfFolder() {
            String vTempFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "nrCommNET.Tmp." + System.Environment.TickCount.ToString("X8"));
            if (!System.IO.Directory.Exists(vTempFolder)) System.IO.Directory.CreateDirectory(vTempFolder);
            return vTempFolder;
        }
        /// <summary>
        /// The base returns an empty template, leaving every placeholder replacement with nothing
        /// to match; subclasses supply the real INF text.
        /// </summary>
        internal virtual string GetContentFileINF() {
            return "";
        }
        /// <summary>
        /// Best-effort removal of the folder Install created; any exception is swallowed.
        /// </summary>
        private void DeleteInfFolder() {
            try {
                if (System.IO.Directory.Exists(fInfTempFolder)) System.IO.Directory.Delete(fInfTempFolder, true);
            } catch {
            }
        }
        
        /// <summary>
        /// GetHWID runs among the replacements, so a missing device throws before any file is
        /// written.
        /// </summary>
        private void SetContentFileINF(String aFolder) {

            StringBuilder vBuilder = new StringBuilder(this.GetContentFileINF());

            vBuilder.Replace("#HARDWAREID#", this.GetHWID());
            vBuilder.Replace("%NR_CLASS%", "USB");
            vBuilder.Replace("#BASE_FILENAME#", "nrUsb");
            vBuilder.Replace("#CAT_FILENAME#", "");
            // Invariant culture keeps the INF date as month/day/year with slashes whatever the
            // user's locale is.
            vBuilder.Replace("#DRIVER_DATE#", this.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture));
            vBuilder.Replace("#DRIVER_VERSION#", this.Version);
            vBuilder.Replace("#DEVICE_DESCRIPTION#", this.Caption);
            vBuilder.Replace("#DEVICE_INTERFACE_GUID#", this.GuidInterface.ToString());
            vBuilder.Replace("#DEVICE_MANUFACTURER#", "nrUsb DrateNix");

            // Encoding.ASCII turns any non-ASCII character from Caption or Version into '?'.
            System.IO.File.WriteAllText(Path.Combine(aFolder, NR_INF), vBuilder.ToString(), Encoding.ASCII);
            // Each deploy object receives its own architecture subfolder path.
            if (this.DeployX86 != null) this.DeployX86.DeployFiles(System.IO.Path.Combine(aFolder, "i386"));
            if (this.DeployX64 != null) this.DeployX64.DeployFiles(System.IO.Path.Combine(aFolder, "amd64"));
            if (this.DeployIA64 != null) this.DeployIA64.DeployFiles(System.IO.Path.Combine(aFolder, "ia64"));
            // Without deploy objects, the three embedded nrusb.sys binaries are written into ia64,
            // amd64 and x86 subfolders, each created as needed.
            if (this.IsWinUsb == false) {
                String vFolder;

                vFolder = System.IO.Path.Combine(aFolder, "ia64");
                if (!System.IO.Directory.Exists(vFolder)) System.IO.Directory.CreateDirectory(vFolder);
                System.IO.File.WriteAllBytes(Path.Combine(vFolder, NR_SYS), Resource.nrusb_ia64);

                vFolder = System.IO.Path.Combine(aFolder, "amd64");
                if (!System.IO.Directory.Exists(vFolder)) System.IO.Directory.CreateDirectory(vFolder);
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(vFolder, NR_SYS), Resource.nrusb_x64);

                vFolder = System.IO.Path.Combine(aFolder, "x86");
                if (!System.IO.Directory.Exists(vFolder)) System.IO.Directory.CreateDirectory(vFolder);
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(vFolder, NR_SYS), Resource.nrusb_x86);
            }

        }
        /// <summary>
        /// Any failure while preparing files or installing, including a missing device, is rethrown
        /// wrapped in UsbDriverInstallException. After a successful install the temporary folder is
        /// deleted, ignoring errors.
        /// </summary>
        public virtual void Install() {
            try {
                this.Logging(DetailLevel.Debug, "Start driver installation ...");

                fInfTempFolder = CreateInfFolder();
                SetContentFileINF(fInfTempFolder);

                this.Logging(DetailLevel.Debug,"Install driver.");
                Boolean vReboot = false;
                // The parent window is the application's main window, and INSTALLFLAG_FORCE
                // installs the INF's driver even when a better one is already present; vReboot
                // receives whether a restart is needed.
                Boolean vResult = UpdateDriverForPlugAndPlayDevicesA(w32.GetMainWindowHandle(), GetHWID(), Path.Combine(fInfTempFolder, NR_INF), INSTALLFLAG_FORCE, out vReboot);
                // The Win32Exception carries the native error code and is itself wrapped by the
                // catch below.
                if (!vResult)
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                this.Logging(DetailLevel.Debug, @"Driver installation is finished . " + vResult.ToString() + " " + Marshal.GetLastWin32Error().ToString("X"));

            } catch (Exception e) {
                throw new nrCommLib.Usb.UsbDriverInstallException(e);
            }
            try {
                System.IO.Directory.Delete(fInfTempFolder, true);
            } catch {
            }
        }
        public String Caption {
            get { return fCaption; }
            set { fCaption = value; }
        }
        public UInt32 IdVendor {
            get { return fIdVendor; }
            set { fIdVendor = value; }
        }
        public UInt32 IdProduct {
            get { return fIdProduct; }
            set { fIdProduct = value; }
        }

        public String Version {
            get { return fVersion; }
            set { fVersion = value; }
        }

        public DateTime Date {
            get { return fDate; }
            set { fDate = value; }
        }

        public NrUsb Usb {
            get { return fUsb; }
            set { fUsb = value; }
        }

        public Guid GuidInterface {
            get { return fGuidInterface; }
            set { fGuidInterface = value; }
        }
        public NrUsbDeployBase DeployX86 {
            get { return fX86; }
            set { fX86 = value; }
        }

        public NrUsbDeployBase DeployX64 {
            get { return fX64; }
            set { fX64 = value; }
        }

        public NrUsbDeployBase DeployIA64 {
            get { return fIA64; }
            set { fIA64 = value; }
        }
        /// <summary>
        /// Derived, not stored: any non-null deploy object makes this true, which selects the
        /// WinUSB template and skips the embedded binaries.
        /// </summary>
        public Boolean IsWinUsb {
            get {
                return this.DeployX86 != null || this.DeployX64 != null || this.DeployIA64 != null;
            }
        }
    }
}
