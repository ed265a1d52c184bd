/*
 * Builds a machine fingerprint string from up to six hardware identifiers, taken in a fixed order:
 * system, fallback, MAC, primary, network and board serial. Each included identifier is MD5-hashed
 * from its UTF-16 bytes, and two bytes of that digest are formatted into the text. An excluded
 * identifier after the first slot is replaced by a hash of the text built so far, so that slot
 * still adds two formatted bytes. The whole build runs while holding the monitor on CachedObjectB,
 * which serializes concurrent callers.
 */
#pragma warning disable 1591

namespace Licensing2 {
    internal partial class ActivationLicenseProvider : global::System.ComponentModel.LicenseProvider {
        internal static string ComputeFingerprint(bool includeFallbackId, bool includeMacAddress, bool includePrimaryId, bool includeNetworkId, bool includeSystemId, bool includeBoardSerial) {
            string text;
            global::System.Security.Cryptography.MD5 md5;
            byte[] systemHash, fallbackHash, fallbackFillerHash, macHash, macFillerHash, primaryHash, primaryFillerHash, networkHash, networkFillerHash, boardHash, boardFillerHash;
            string fingerprint;
            object lockObject;

            // The lock object is captured in a local, so the finally block exits the same object
            // that was entered even if CachedObjectB is reassigned meanwhile.
            global::System.Threading.Monitor.Enter(lockObject = CachedObjectB);
            try {
                text = "";
                // One MD5 instance serves every ComputeHash call below, and each call hashes its
                // input independently of the others.
                md5 = new global::System.Security.Cryptography.MD5CryptoServiceProvider();
                // The system slot assigns text rather than appending to it, because it comes
                // first. When excluded, it uses a fixed string-table value instead of a derived
                // hash, so later filler hashes still have a non-empty input.
                if (includeSystemId) {
                    systemHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(ReadSystemHardwareId()));
                    // Bytes 3 and 11 of the 16-byte digest form the fragment for every included
                    // identifier.
                    text = systemHash[3].ToString(SecurityChecks.StringTable.GetString(2160));
                    text = text + systemHash[11].ToString(SecurityChecks.StringTable.GetString(2168)) + SecurityChecks.StringTable.GetString(2176);
                }
                else
                    text = SecurityChecks.StringTable.GetString(2182);
                if (includeFallbackId) {
                    fallbackHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(ReadFallbackHardwareId()));
                    text += fallbackHash[3].ToString(SecurityChecks.StringTable.GetString(2196));
                    text = text + fallbackHash[11].ToString(SecurityChecks.StringTable.GetString(2204)) + SecurityChecks.StringTable.GetString(2212);
                }
                else {
                    // The filler hashes the accumulated text, so its value depends on every
                    // earlier slot. For example, with only the system id included, this hash
                    // covers the system fragment plus its separator. Reordering the slots or
                    // changing Encoding.Unicode would therefore change every later fragment.
                    fallbackFillerHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(text));
                    text += fallbackFillerHash[6].ToString(SecurityChecks.StringTable.GetString(2218));
                    text = text + fallbackFillerHash[7].ToString(SecurityChecks.StringTable.GetString(2226)) + SecurityChecks.StringTable.GetString(2234);
                }
                if (includeMacAddress) {
                    macHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(GetEthernetMacAddress()));
                    text += macHash[3].ToString(SecurityChecks.StringTable.GetString(2240));
                    text = text + macHash[11].ToString(SecurityChecks.StringTable.GetString(2248)) + SecurityChecks.StringTable.GetString(2256);
                }
                else {
                    macFillerHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(text));
                    // Each filler branch picks its own pair of byte positions, here 15 and 7. The
                    // fallback filler uses 6 and 7, and the primary filler uses 2 and 14.
                    text += macFillerHash[15].ToString(SecurityChecks.StringTable.GetString(2262));
                    text = text + macFillerHash[7].ToString(SecurityChecks.StringTable.GetString(2270)) + SecurityChecks.StringTable.GetString(2278);
                }
                if (includePrimaryId) {
                    primaryHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(ReadPrimaryHardwareId()));
                    text += primaryHash[3].ToString(SecurityChecks.StringTable.GetString(2284));
                    text = text + primaryHash[11].ToString(SecurityChecks.StringTable.GetString(2292)) + SecurityChecks.StringTable.GetString(2300);
                }
                else {
                    primaryFillerHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(text));
                    text += primaryFillerHash[2].ToString(SecurityChecks.StringTable.GetString(2306));
                    text = text + primaryFillerHash[14].ToString(SecurityChecks.StringTable.GetString(2314)) + SecurityChecks.StringTable.GetString(2322);
                }
                if (includeNetworkId) {
                    networkHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(ReadNetworkAdapterIdentifier()));
                    text += networkHash[3].ToString(SecurityChecks.StringTable.GetString(2328));
                    text = text + networkHash[11].ToString(SecurityChecks.StringTable.GetString(2336)) + SecurityChecks.StringTable.GetString(2344);
                }
                else {
                    networkFillerHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(text));
                    text += networkFillerHash[1].ToString(SecurityChecks.StringTable.GetString(2350));
                    text = text + networkFillerHash[9].ToString(SecurityChecks.StringTable.GetString(2358)) + SecurityChecks.StringTable.GetString(2366);
                }
                // The board slot is last, so it appends no trailing separator after its two bytes.
                if (includeBoardSerial) {
                    boardHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(ReadBoardSerialNumber()));
                    text += boardHash[3].ToString(SecurityChecks.StringTable.GetString(2372));
                    text += boardHash[11].ToString(SecurityChecks.StringTable.GetString(2380));
                }
                else {
                    boardFillerHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(text));
                    text += boardFillerHash[6].ToString(SecurityChecks.StringTable.GetString(2388));
                    text += boardFillerHash[8].ToString(SecurityChecks.StringTable.GetString(2396));
                }
                // The result is copied while the lock is still held and returned only after the
                // monitor is released.
                fingerprint = text;
            }
            finally {
                global::System.Threading.Monitor.Exit(lockObject);
            }
            return fingerprint;
        }
    }
}
