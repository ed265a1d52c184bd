/*
 * Builds a machine license key under the shared CacheLock by hashing identifier strings with MD5
 * and appending six segments in a fixed order: base, 1, 2, 3, 4, 5. Each segment is two single
 * hash bytes formatted with strings from LicenseValidator.GetString, followed by a separator
 * string except after the last. A flag that is set hashes its identifier. A flag that is clear
 * hashes the key built so far, so later segments depend on every earlier one.
 */
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;

namespace App.Licensing
{
    internal partial class KeyLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Each flag chooses a segment's source, not whether the segment appears, so the key always
        /// has six segments whatever the flags are.
        /// </summary>
        internal static string ComputeLicenseKey(
          bool useIdentifier1,
          bool useIdentifier2,
          bool useIdentifier3,
          bool useIdentifier4,
          bool useBaseIdentifier,
          bool useIdentifier5)
        {
            // Holding CacheLock serializes this method with any other code that locks the same
            // object. The whole key is built and returned inside the lock.
            lock (KeyLicenseProvider.CacheLock)
            {
                string key = "";
                // One MD5 instance is created per call and reused for every hash in this call. It
                // is not shared between threads.
                MD5 md5 = new MD5CryptoServiceProvider();
                // When the base flag is clear, the key starts from the single string
                // GetString(2182) instead of two hash bytes. That string becomes the input of the
                // next chained hash.
                if (useBaseIdentifier)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetBaseIdentifier()));
                    key = hash[3].ToString(global::LicenseValidator.GetString(2160));
                    key = key + hash[11].ToString(global::LicenseValidator.GetString(2168)) + global::LicenseValidator.GetString(2176);
                }
                else
                    key = global::LicenseValidator.GetString(2182);
                // A set flag takes bytes 3 and 11 of the MD5 of the identifier's UTF-16
                // (Encoding.Unicode) bytes. The same byte pair is used for every identifier.
                if (useIdentifier1)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetIdentifier1()));
                    key += hash[3].ToString(global::LicenseValidator.GetString(2196));
                    key = key + hash[11].ToString(global::LicenseValidator.GetString(2204)) + global::LicenseValidator.GetString(2212);
                }
                else
                {
                    // A clear flag hashes the partial key, so changing any earlier segment or
                    // separator changes this segment too. Each clear branch reads a different byte
                    // pair (6/7, 15/7, 2/14, 1/9, 6/8), so these positions must stay fixed for
                    // keys to match.
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(global::LicenseValidator.GetString(2218));
                    key = key + hash[7].ToString(global::LicenseValidator.GetString(2226)) + global::LicenseValidator.GetString(2234);
                }
                if (useIdentifier2)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetIdentifier2()));
                    key += hash[3].ToString(global::LicenseValidator.GetString(2240));
                    key = key + hash[11].ToString(global::LicenseValidator.GetString(2248)) + global::LicenseValidator.GetString(2256);
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
                    key += hash[15].ToString(global::LicenseValidator.GetString(2262));
                    key = key + hash[7].ToString(global::LicenseValidator.GetString(2270)) + global::LicenseValidator.GetString(2278);
                }
                if (useIdentifier3)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetIdentifier3()));
                    key += hash[3].ToString(global::LicenseValidator.GetString(2284));
                    key = key + hash[11].ToString(global::LicenseValidator.GetString(2292)) + global::LicenseValidator.GetString(2300);
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
                    key += hash[2].ToString(global::LicenseValidator.GetString(2306));
                    key = key + hash[14].ToString(global::LicenseValidator.GetString(2314)) + global::LicenseValidator.GetString(2322);
                }
                if (useIdentifier4)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetIdentifier4()));
                    key += hash[3].ToString(global::LicenseValidator.GetString(2328));
                    key = key + hash[11].ToString(global::LicenseValidator.GetString(2336)) + global::LicenseValidator.GetString(2344);
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
                    key += hash[1].ToString(global::LicenseValidator.GetString(2350));
                    key = key + hash[9].ToString(global::LicenseValidator.GetString(2358)) + global::LicenseValidator.GetString(2366);
                }
                // The final segment appends no trailing separator. The key therefore ends with the
                // second formatted byte.
                if (useIdentifier5)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetIdentifier5()));
                    key += hash[3].ToString(global::LicenseValidator.GetString(2372));
                    key += hash[11].ToString(global::LicenseValidator.GetString(2380));
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(global::LicenseValidator.GetString(2388));
                    key += hash[8].ToString(global::LicenseValidator.GetString(2396));
                }
                return key;
            }
        }
    }
}
