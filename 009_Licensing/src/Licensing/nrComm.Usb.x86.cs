/*
 * Encrypts the given text with Rijndael in CBC mode using a literal ASCII key and IV, and returns
 * the ciphertext as Base64. The text is encoded to bytes and written through a CryptoStream into a
 * MemoryStream, whose contents become the result.
 */
namespace Licensing
{
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;

    internal partial class ActivationLicenseProvider : LicenseProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string DecryptString(string text)
        {
            byte[] key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_32_BYTES_0000000");
            byte[] iv = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");

            RijndaelManaged rijndael = new RijndaelManaged();
            // Because the key and IV never change, the same input text always produces the same
            // ciphertext.
            SetCipherMode2(rijndael, CipherMode.CBC);
            ICryptoTransform encryptor = (ICryptoTransform)CreateCipherEncryptor(rijndael, key, iv);

            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

            byte[] input = (byte[])GetEncodedBytes2(GetUnicodeEncoding2(), text);
            WriteStreamBytes2(cryptoStream, input, 0, input.Length);
            // This must complete before the memory buffer is read, so that the last padded block
            // is in the output.
            FlushCryptoStream2(cryptoStream);

            byte[] output = (byte[])GetMemoryBytes(memoryStream);
            CloseStream2(memoryStream);
            CloseStream2(cryptoStream);

            // Base64 lets the binary ciphertext be returned as a string.
            return (string)EncodeBase64(output);
        }
    }
}
