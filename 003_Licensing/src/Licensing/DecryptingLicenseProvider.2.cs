using System.Text;
using System.Security.Cryptography;
using System.ComponentModel;

#pragma warning disable 1591

namespace Licensing {
    internal partial class DecryptingLicenseProvider : LicenseProvider {
        /// <summary>
        /// Returns six dash-separated groups of four hex digits, e.g. "A1B2-....-C3D4"; each group
        /// is two bytes of an MD5 hash. Flags select the source per group, in BuildMachineKey's order:
        /// ae board, e processor, o adapter MAC, x system, y disk volume, as WMI value.
        /// </summary>
        internal static string ComputeFingerprint(bool e, bool o, bool x, bool y, bool ae, bool @as) {
            string result;
            // The whole build runs under SyncRoot, so concurrent callers never share the hasher or
            // interleave work on result.
            lock (SyncRoot) {
                result = "";
                // build up hash begin
                System.Security.Cryptography.MD5 Hasher = new MD5CryptoServiceProvider();

                // board
                if (ae) {
                    byte[] data = Hasher.ComputeHash(Encoding.Unicode.GetBytes(GetMotherboardSerials()));
                    // Plain assignment is correct here because this is the first group; later
                    // groups append.
                    result = data[3].ToString("X2");
                    result += data[11].ToString("X2") + "-";
                } else {
                    // When the board group is off, a fixed resource string is used as the first
                    // group instead of a hash.
                    result += ResourceStrings.KeyChecker.GetString(2182);
                }
                // processor
                if (e) {
                    byte[] data = Hasher.ComputeHash(Encoding.Unicode.GetBytes(GetProcessorId()));
                    result += data[3].ToString("X2");
                    result += data[11].ToString("X2") + "-";
                } else {
                    // A switched-off trait hashes the text built so far, so its group depends on
                    // every earlier group and on their order.
                    byte[] data = Hasher.ComputeHash(Encoding.Unicode.GetBytes(result));
                    result += data[6].ToString("X2");
                    result += data[7].ToString("X2") + "-";
                }
                // adapter MAC
                if (o) {
                    byte[] data = Hasher.ComputeHash(Encoding.Unicode.GetBytes(GetEthernetMacAddress()));
                    result += data[3].ToString("X2");
                    result += data[11].ToString("X2") + "-";
                } else {
                    byte[] data = Hasher.ComputeHash(Encoding.Unicode.GetBytes(result));
                    result += data[15].ToString("X2");
                    result += data[7].ToString("X2") + "-";
                }
                // system
                if (x) {
                    byte[] data = Hasher.ComputeHash(Encoding.Unicode.GetBytes(GetSystemSerials()));
                    result += data[3].ToString("X2");
                    result += data[11].ToString("X2") + "-";
                } else {
                    byte[] data = Hasher.ComputeHash(Encoding.Unicode.GetBytes(result));
                    result += data[2].ToString("X2");
                    result += data[14].ToString("X2") + "-";
                }
                // disk volume
                if (y) {
                    byte[] data = Hasher.ComputeHash(Encoding.Unicode.GetBytes(GetDiskVolumeSerial()));
                    result += data[3].ToString("X2");
                    result += data[11].ToString("X2") + "-";
                } else {
                    byte[] data = Hasher.ComputeHash(Encoding.Unicode.GetBytes(result));
                    result += data[1].ToString("X2");
                    result += data[9].ToString("X2") + "-";
                }
                // WMI value
                if (@as) {
                    byte[] data = Hasher.ComputeHash(Encoding.Unicode.GetBytes(GetFirstWmiValue()));
                    result += data[3].ToString("X2");
                    // The last group has no trailing dash.
                    result += data[11].ToString("X2");
                } else {
                    byte[] data = Hasher.ComputeHash(Encoding.Unicode.GetBytes(result));
                    result += data[6].ToString("X2");
                    result += data[8].ToString("X2");
                }
            }
            return result;
        }
    }
}
