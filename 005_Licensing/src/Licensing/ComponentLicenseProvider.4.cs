/*
 * Turns a Base64 string of Rijndael-CBC ciphertext back into UTF-8 text for the license provider.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Licensing
{
    internal partial class ComponentLicenseProvider : LicenseProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string DecryptString (string e)
        {
            // Placeholder key material; supply the real values from a secure source.
            var iv = new byte[16];
            // The 32-byte key selects 256-bit Rijndael and the 16-byte IV matches the default
            // 128-bit block size.
            var key = new byte[32];
            using (var rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Mode = CipherMode.CBC;
                using (var iCryptoTransform = rijndaelManaged.CreateDecryptor(key, iv))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        // In Write mode the decrypted bytes go into memoryStream, and the final
                        // padded block is flushed only when cryptoStream is disposed.
                        using (var cryptoStream = new CryptoStream(memoryStream, iCryptoTransform, CryptoStreamMode.Write))
                        {
                            // Input that is not valid Base64 throws FormatException here, before
                            // any decryption.
                            var buffer = Convert.FromBase64String(e);
                            cryptoStream.Write(buffer, 0, buffer.Length);
                        }
                        // This runs after the cryptoStream block has closed, so the output already
                        // includes the final block.
                        return Encoding.UTF8.GetString(memoryStream.ToArray());
                    }
                }
            }
        }
    }
}
