/*
 * Builds a machine-bound key string from up to five hardware identifiers. ComputeMachineKey works
 * through six stages in a fixed order (r, e, g, i, p, s). Each stage hashes its identifier with
 * MD5 and appends two formatted digest bytes. When a stage's flag is off, it instead rehashes the
 * key built so far, so every later segment depends on all earlier ones. The same flags on the same
 * machine therefore give the same key.
 */
namespace Licensing
{
    internal partial class DecryptingLicenseProvider : System.ComponentModel.LicenseProvider
    {
        /// <summary>
        /// Each flag picks, for its stage, between a hardware identifier and a rehash of the
        /// accumulated key; swapping flags or reordering stages changes every following segment.
        /// </summary>
        internal static string ComputeMachineKey(bool e, bool g, bool i, bool p, bool r, bool s)
        {
            // Holding CacheLock serializes whole key computations with any other code that locks
            // it.
            lock (CacheLock)
            {
                string key;
                // MD5 gives a 16-byte digest, so indices 0 to 15 are all valid picks below.
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                // With r off the key starts from a fixed ffe string, so the later rehash stages
                // still have non-empty input.
                if (r)
                {
                    // Text is hashed as UTF-16 (Encoding.Unicode); changing the encoding would
                    // change every key.
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetProcessorIdentity()));
                    key = hash[3].ToString(LicenseGuard.LicenseChecker.ffe(2160));
                    key += hash[11].ToString(LicenseGuard.LicenseChecker.ffe(2168)) + LicenseGuard.LicenseChecker.ffe(2176);
                }
                else key = LicenseGuard.LicenseChecker.ffe(2182);
                // Every stage appends two bytes, each formatted with its own ffe string, then a
                // separator string; only the final stage omits the separator.
                if (e)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(ReadWmiFallbackId()));
                    key += hash[3].ToString(LicenseGuard.LicenseChecker.ffe(2196));
                    key += hash[11].ToString(LicenseGuard.LicenseChecker.ffe(2204)) + LicenseGuard.LicenseChecker.ffe(2212);
                }
                else
                {
                    // Rehashing the prefix makes this segment a function of the first stage, so a
                    // change there also changes this one.
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(LicenseGuard.LicenseChecker.ffe(2218));
                    key += hash[7].ToString(LicenseGuard.LicenseChecker.ffe(2226)) + LicenseGuard.LicenseChecker.ffe(2234);
                }
                // Stages with the flag on always take digest bytes 3 and 11, while the fallback
                // stages each use a different pair.
                if (g)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetMacAddress()));
                    key += hash[3].ToString(LicenseGuard.LicenseChecker.ffe(2240));
                    key += hash[11].ToString(LicenseGuard.LicenseChecker.ffe(2248)) + LicenseGuard.LicenseChecker.ffe(2256);
                }
                else
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[15].ToString(LicenseGuard.LicenseChecker.ffe(2262));
                    key += hash[7].ToString(LicenseGuard.LicenseChecker.ffe(2270)) + LicenseGuard.LicenseChecker.ffe(2278);
                }
                if (i)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetSystemProductId()));
                    key += hash[3].ToString(LicenseGuard.LicenseChecker.ffe(2284));
                    key += hash[11].ToString(LicenseGuard.LicenseChecker.ffe(2292)) + LicenseGuard.LicenseChecker.ffe(2300);
                }
                else
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[2].ToString(LicenseGuard.LicenseChecker.ffe(2306));
                    key += hash[14].ToString(LicenseGuard.LicenseChecker.ffe(2314)) + LicenseGuard.LicenseChecker.ffe(2322);
                }
                // With every flag off, each segment comes only from the ffe(2182) seed chained
                // through five rehashes.
                if (p)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetAdapterGuid()));
                    key += hash[3].ToString(LicenseGuard.LicenseChecker.ffe(2328));
                    key += hash[11].ToString(LicenseGuard.LicenseChecker.ffe(2336)) + LicenseGuard.LicenseChecker.ffe(2344);
                }
                else
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[1].ToString(LicenseGuard.LicenseChecker.ffe(2350));
                    key += hash[9].ToString(LicenseGuard.LicenseChecker.ffe(2358)) + LicenseGuard.LicenseChecker.ffe(2366);
                }
                // The last stage adds no trailing separator, so the key ends directly on formatted
                // hash bytes.
                if (s)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetMotherboardSerial()));
                    key += hash[3].ToString(LicenseGuard.LicenseChecker.ffe(2372));
                    key += hash[11].ToString(LicenseGuard.LicenseChecker.ffe(2380));
                }
                else
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(LicenseGuard.LicenseChecker.ffe(2388));
                    key += hash[8].ToString(LicenseGuard.LicenseChecker.ffe(2396));
                }
                // The returned string is rebuilt on every call; nothing here stores it.
                return key;
            }
        }
    }
}
