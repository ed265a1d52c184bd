/*
 * Builds a LicenseHasher from the key string and returns what its f3e gives for the data.
 */
using Licensing;

namespace Transform
{
    internal class KeyedDecryptor
    {
        public static byte[] DecryptWithKey(string key, byte[] data)
        {
            ComponentLicenseProvider.LicenseHasher hasher = new ComponentLicenseProvider.LicenseHasher(key);
            return hasher.f3e(data);
        }
    }
}
