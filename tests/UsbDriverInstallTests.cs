using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DrateNix.nrCommLib.Usb;
using Xunit;

namespace Tests
{
    public class UsbDriverInstallTests
    {
        // Install writes the INF into a fresh temp folder before it calls the system's installer.
        // Here the deploy object has no resources, so Install stops with UsbDriverInstallException
        // right after the INF is written, and the folder stays. The INF's DriverVer date must read
        // month/day/year even where the culture separates dates with dots.
        [Fact]
        public void InstallWritesTheDriverDateWithSlashesInAnyCulture()
        {
            string[] before = Directory.GetDirectories(Path.GetTempPath(), "nrCommNET.Tmp.*");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            NrUsbDriver driver = new NrUsbDriver { IdVendor = 0x10C4, IdProduct = 0x897A, Version = "1.0", Date = new DateTime(2024, 3, 7), DeployX86 = new NrUsbDeployBase() };
            try
            {
                Assert.Throws<UsbDriverInstallException>(() => driver.Install());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            string folder = Directory.GetDirectories(Path.GetTempPath(), "nrCommNET.Tmp.*").Except(before).Single();
            string inf = File.ReadAllText(Path.Combine(folder, "nrusb.inf"));
            Directory.Delete(folder, true);

            Assert.Contains("DriverVer   = 03/07/2024,1.0", inf);
            Assert.Contains(@"USB\VID_10C4&PID_897A", inf);
        }
    }
}
