/*
 * Wraps license-provider calls and symmetric encryption for byte blobs. VerifyBlob and FetchBlob
 * pass the blob to ComponentLicenseProvider.WKe while holding ComponentLicenseProvider.StateLock.
 * FetchBlob hands back its result through the shared static ResultBytes. EncryptData and
 * DecryptData form a Rijndael CBC pair built from the same provider key and IV, so each reverses
 * the other. ComputeDigest hashes a stored string as UTF-16 bytes.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Guard;
using Licensing;
using Resources;

namespace Encryption
{
    internal class DataCipher
    {
        /// <summary>
        /// Shared result slot read by FetchBlob; it starts empty, so readers get a zero-length
        /// array rather than null.
        /// </summary>
        internal static byte[] ResultBytes = new byte[0];

        public static bool VerifyBlob(byte[] data)
        {
            lock (ComponentLicenseProvider.StateLock)
            {
                // The blob is passed as the tenth argument; the result counts as verified only
                // when the call returns non-null.
                return new ComponentLicenseProvider().WKe(null, typeof(LicenseChecker), null, true, false, false, false, "", "", data, false, true, false) != null;
            }
        }

        public static byte[] FetchBlob(byte[] data)
        {
            // Reset before the call, so if nothing is stored during it the caller gets an empty
            // array, not a stale earlier result.
            ResultBytes = new byte[0];
            lock (ComponentLicenseProvider.StateLock)
            {
                new ComponentLicenseProvider().WKe(null, typeof(LicenseChecker), null, true, false, false, false, "", "", data, false, false, true);
            }
            return ResultBytes;
        }

        public static byte[] EncryptData(byte[] data)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.Mode = CipherMode.CBC;
            // PublicKey is the Rijndael key and Signature the IV; DecryptData must use the same
            // pair.
            ICryptoTransform encryptor = rijndael.CreateEncryptor(ComponentLicenseProvider.PublicKey, ComponentLicenseProvider.Signature);
            MemoryStream buffer = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(buffer, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(data, 0, data.Length);
            // Writes the padded last block; with the default padding and 16-byte blocks, a 5-byte
            // input becomes 16 bytes and a 16-byte input becomes 32.
            cryptoStream.FlushFinalBlock();
            byte[] encrypted = buffer.ToArray();
            buffer.Close();
            return encrypted;
        }

        public static byte[] DecryptData(byte[] data)
        {
            try
            {
                RijndaelManaged rijndael = new RijndaelManaged();
                rijndael.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = rijndael.CreateDecryptor(ComponentLicenseProvider.PublicKey, ComponentLicenseProvider.Signature);
                MemoryStream buffer = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(buffer, decryptor, CryptoStreamMode.Write);
                cryptoStream.Write(data, 0, data.Length);
                cryptoStream.FlushFinalBlock();
                byte[] decrypted = buffer.ToArray();
                buffer.Close();
                cryptoStream.Close();
                return decrypted;
            }
            catch
            {
                // Any failure, such as a wrong key or a length that is not a block multiple,
                // yields null, so callers must check for null.
                return null;
            }
        }

        public static byte[] ComputeDigest()
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            // MD5 always yields 16 bytes, whatever the length of the input string.
            return md5.ComputeHash(GetUnicodeBytes());
        }

        internal static byte[] GetUnicodeBytes()
        {
            // Encoding.Unicode is UTF-16 little-endian, so each ordinary character becomes two
            // bytes.
            return Encoding.Unicode.GetBytes(KeyChecker.ReadDecryptedString(13942));
        }
    }
}
