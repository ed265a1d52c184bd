using System;
using System.Security.Cryptography;
using System.Xml;

namespace Licensing
{
	internal partial class DecryptingLicenseProvider : System.ComponentModel.LicenseProvider
	{
		/// <summary>
		/// The members of PkcsRsaProvider that 003 lacks, joined from 002's copy of the same class
		/// (PaddedRsa: PadToLength, ReadXmlElement, GetHashAlgorithmId and its static constructor).
		/// </summary>
		internal partial class PkcsRsaProvider
		{
			private byte[] PadToLength(byte[] data, int length)
			{
				int dataLength = data.Length;
				// Data of equal or greater length is returned as is, not trimmed.
				if (dataLength >= length) return data;
				byte[] result = new byte[length];
				int offset = length - dataLength;
				for (int index = 0; index < offset; index++) result[index] = 0;
				System.Array.Copy(data, 0, result, offset, dataLength);
				return result;
			}

			/// <summary>
			/// The element name is matched case-insensitively. The text must be Base64, or Convert
			/// throws FormatException.
			/// </summary>
			private bool ReadKeyElement(XmlReader reader, string name, string expected, ref LargeNumber target)
			{
				if (String.Compare(name, expected, true) != 0) return false;
				string text = reader.ReadString();
				byte[] bytes = Convert.FromBase64String(text);
				LargeNumber value = new LargeNumber(bytes);
				target = value;
				return true;
			}

			private HashKind GetHashKind(HashAlgorithm hashAlgorithm)
			{
				Type type = hashAlgorithm.GetType();
				// This is an exact type match. Other MD5 or SHA1 implementations, such as
				// SHA1Managed, are rejected with ArgumentException.
				if (ReferenceEquals(type, typeof(MD5CryptoServiceProvider))) return HashKind.MD5;
				if (ReferenceEquals(type, typeof(SHA1CryptoServiceProvider))) return HashKind.SHA1;
				throw new ArgumentException(ResourceStrings.KeyChecker.GetString(12418));
			}

			static PkcsRsaProvider()
			{
				if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(PkcsRsaProvider).Assembly.GetName().GetPublicKeyToken()), "Exe") != "5TPWnCB+lbyZDUc2sCTqcNg/QhBjsyRkgalICT7UiR0=") while (true) ResourceStrings.KeyChecker.Halt();
				Utilities.Coordinator.Initialize();

				// The prefixes are set after the token check, so they exist only once it has
				// passed.
				StandardHashPrefix = new byte[] { 0x30, 0x20, 0x30, 0x0c, 0x06, 0x08, 0x2a, 0x86,
										  0x48, 0x86, 0xf7, 0x0d, 0x02, 0x00, 0x05, 0x00,
										  0x04, 0x10 };
				AlternateHashPrefix = new byte[] { 0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2b, 0x0e,
										  0x03, 0x02, 0x1a, 0x05, 0x00, 0x04, 0x14 };
			}
		}
	}
}
