/*
 * Turns a string into Base64 text by writing its encoded bytes through a CBC-mode Rijndael
 * transform, built from the local key and IV arrays, into a memory buffer.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Licensing2
{
	internal partial class ActivationLicenseProvider : LicenseProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string DecryptString(string e)
		{
			// key placeholder
			byte[] key = new byte[32];
			// initialisation vector placeholder
			byte[] iv = new byte[16];

			RijndaelManaged rijndael = new RijndaelManaged();
			SetCipherMode(rijndael, CipherMode.CBC);
			ICryptoTransform encryptor = (ICryptoTransform)CreateEncryptorRef(rijndael, key, iv);

			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);

			byte[] data = (byte[])GetEncodedBytes(GetUnicodeEncoding(), e);
			WriteStream(cs, data, 0, data.Length);
			FlushCryptoStream(cs);

			// The buffer is read before either stream is closed, so the result holds whatever the
			// crypto stream has written to it by this point.
			byte[] result = (byte[])ToByteArray(ms);
			CloseStream(ms);
			CloseStream(cs);

			return (string)ToBase64Text(result);
		}
	}
}
