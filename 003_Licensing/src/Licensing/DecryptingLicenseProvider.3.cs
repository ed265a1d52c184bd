/*
 * Decodes a Base64 string, decrypts it with Rijndael in CBC mode, and returns the plaintext read
 * as ASCII.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Licensing
{
	internal partial class DecryptingLicenseProvider : System.ComponentModel.LicenseProvider
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string DecryptString(string text)
        {
            // A 32-byte key selects 256-bit Rijndael, and the 16-byte IV matches the default
            // 128-bit block size.
            byte[] key = new byte[32];
            byte[] iv = new byte[16];

            byte[] plainBytes;
            using (RijndaelManaged rijndael = new RijndaelManaged { Mode = CipherMode.CBC })
            using (ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv))
            using (var output = new MemoryStream())
            using (var crypto = new CryptoStream(output, decryptor, CryptoStreamMode.Write))
            {
                // Malformed Base64 throws FormatException before any decryption starts.
                byte[] cipherBytes = Convert.FromBase64String(text);
                crypto.Write(cipherBytes, 0, cipherBytes.Length);
                // Decrypts the final block and removes padding; corrupt ciphertext usually throws
                // CryptographicException here.
                crypto.FlushFinalBlock();
                plainBytes = output.ToArray();
            }
            // Any byte above 127 becomes '?'.
            return Encoding.ASCII.GetString(plainBytes);
        }
	}
}
