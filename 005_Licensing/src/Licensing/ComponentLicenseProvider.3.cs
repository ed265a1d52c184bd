/*
 * Builds a dash-separated hexadecimal fingerprint from up to six identifier strings supplied by
 * other members of this partial class. Each enabled source is MD5-hashed as UTF-16 text and
 * contributes bytes 3 and 11 as four hex digits. Each disabled source is replaced by a filler
 * group made by hashing the fingerprint built so far, so every filler depends on all earlier
 * groups. The two methods run the same steps and differ only in the getters used for the second
 * and fourth groups. Both hold SyncRoot for the whole build, so they never overlap each other or
 * other code locking that object.
 */
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;

namespace Licensing
{
    internal partial class ComponentLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Groups always come in a fixed order: primary, first, second, third, fourth, fifth. This
        /// order does not follow the parameter order. With usePrimary true the result is six groups
        /// of four hex digits, 29 characters long. With usePrimary false the fixed prefix supplies
        /// two groups, giving seven groups and 34 characters.
        /// </summary>
        internal static string BuildFingerprint(bool useFirst, bool useSecond, bool useThird, bool useFourth, bool usePrimary, bool useFifth) {
            lock(SyncRoot)
            {
                string fingerprint = "";
                // One MD5 instance is reused for every hash in this call, and each ComputeHash
                // result is 16 bytes, so indexes 0 through 15 are valid.
                var md5 = new MD5CryptoServiceProvider();
                if (usePrimary) {
                    byte[] primaryHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetPrimaryIdentifier()));
                    // X2 writes one byte as two uppercase hex digits, for example 0x0A becomes
                    // "0A", so each group is always exactly four characters.
                    fingerprint = primaryHash[3].ToString("X2");
                    fingerprint += primaryHash[11].ToString("X2") + "-";
                }
                else {
                    // A fixed two-group prefix stands in for the primary identifier. Later filler
                    // hashes read this text, so the output stays reproducible when the primary
                    // identifier is excluded.
                    fingerprint = "C0CE-FF14-";
                }
                if (useFirst) {
                    byte[] firstHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetFirstComponentId()));
                    fingerprint += firstHash[3].ToString("X2");
                    fingerprint += firstHash[11].ToString("X2") + "-";
                }
                else {
                    // The filler hashes the current fingerprint text rather than any identifier.
                    // Changing an earlier group therefore changes every filler group after it.
                    // Each filler step reads a different pair of byte positions, here 6 and 7.
                    byte[] fillerHash1 = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += fillerHash1[6].ToString("X2");
                    fingerprint += fillerHash1[7].ToString("X2") + "-";
                }
                if (useSecond) {
                    byte[] secondHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetSecondComponentId()));
                    fingerprint += secondHash[3].ToString("X2");
                    fingerprint += secondHash[11].ToString("X2") + "-";
                }
                else {
                    byte[] fillerHash2 = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += fillerHash2[15].ToString("X2");
                    fingerprint += fillerHash2[7].ToString("X2") + "-";
                }
                if (useThird) {
                    byte[] thirdHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetThirdComponentId()));
                    fingerprint += thirdHash[3].ToString("X2");
                    fingerprint += thirdHash[11].ToString("X2") + "-";
                }
                else {
                    byte[] fillerHash3 = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += fillerHash3[2].ToString("X2");
                    fingerprint += fillerHash3[14].ToString("X2") + "-";
                }
                if (useFourth) {
                    byte[] fourthHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetFourthComponentId()));
                    fingerprint += fourthHash[3].ToString("X2");
                    fingerprint += fourthHash[11].ToString("X2") + "-";
                }
                else {
                    byte[] fillerHash4 = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += fillerHash4[1].ToString("X2");
                    fingerprint += fillerHash4[9].ToString("X2") + "-";
                }
                if (useFifth) {
                    byte[] fifthHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetFifthComponentId()));
                    fingerprint += fifthHash[3].ToString("X2");
                    // The last group has no trailing dash, so the string ends in a hex digit.
                    fingerprint += fifthHash[11].ToString("X2");
                }
                else {
                    byte[] fillerHash5 = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += fillerHash5[6].ToString("X2");
                    fingerprint += fillerHash5[8].ToString("X2");
                }
                // The lock is released only after the whole string is built, so a caller never
                // sees a partly built fingerprint.
                return fingerprint;
            }
        }
        /// <summary>
        /// This method has the same layout, lengths and filler rules as BuildFingerprint. When
        /// useSecond and useFourth are both false, it runs exactly the same steps as
        /// BuildFingerprint.
        /// </summary>
        internal static string BuildFingerprintAlternate(bool useFirst, bool useSecond, bool useThird, bool useFourth, bool usePrimary, bool useFifth) {
            lock(SyncRoot)
            {
                string fingerprint = "";
                var md5 = new MD5CryptoServiceProvider();
                if (usePrimary) {
                    byte[] primaryHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetPrimaryIdentifier()));
                    fingerprint = primaryHash[3].ToString("X2");
                    fingerprint += primaryHash[11].ToString("X2") + "-";
                }
                else {
                    fingerprint = "C0CE-FF14-";
                }
                if (useFirst) {
                    byte[] firstHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetFirstComponentId()));
                    fingerprint += firstHash[3].ToString("X2");
                    fingerprint += firstHash[11].ToString("X2") + "-";
                }
                else {
                    byte[] fillerHash1 = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += fillerHash1[6].ToString("X2");
                    fingerprint += fillerHash1[7].ToString("X2") + "-";
                }
                if (useSecond) {
                    // The second group uses the alternate getter, so its value can differ from the
                    // one BuildFingerprint produces for the same flags. Every filler group after
                    // it changes along with it.
                    byte[] secondHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetSecondComponentIdAlternate()));
                    fingerprint += secondHash[3].ToString("X2");
                    fingerprint += secondHash[11].ToString("X2") + "-";
                }
                else {
                    byte[] fillerHash2 = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += fillerHash2[15].ToString("X2");
                    fingerprint += fillerHash2[7].ToString("X2") + "-";
                }
                if (useThird) {
                    byte[] thirdHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetThirdComponentId()));
                    fingerprint += thirdHash[3].ToString("X2");
                    fingerprint += thirdHash[11].ToString("X2") + "-";
                }
                else {
                    byte[] fillerHash3 = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += fillerHash3[2].ToString("X2");
                    fingerprint += fillerHash3[14].ToString("X2") + "-";
                }
                if (useFourth) {
                    // The fourth group likewise uses its alternate getter, and the fifth group's
                    // filler, if used, hashes this changed text.
                    byte[] fourthHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetFourthComponentIdAlternate()));
                    fingerprint += fourthHash[3].ToString("X2");
                    fingerprint += fourthHash[11].ToString("X2") + "-";
                }
                else {
                    byte[] fillerHash4 = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += fillerHash4[1].ToString("X2");
                    fingerprint += fillerHash4[9].ToString("X2") + "-";
                }
                if (useFifth) {
                    byte[] fifthHash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetFifthComponentId()));
                    fingerprint += fifthHash[3].ToString("X2");
                    fingerprint += fifthHash[11].ToString("X2");
                }
                else {
                    // With useFifth false, this hash reads bytes 6 and 8 of the complete
                    // five-group prefix.
                    byte[] fillerHash5 = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += fillerHash5[6].ToString("X2");
                    fingerprint += fillerHash5[8].ToString("X2");
                }
                return fingerprint;
            }
        }
    }
}
