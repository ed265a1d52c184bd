using System;
using System.Numerics;

namespace Licensing
{
	internal partial class DecryptingLicenseProvider : System.ComponentModel.LicenseProvider
	{
		/// <summary>
		/// The non-negative big number that PkcsRsaProvider and ModularMath work with. The
		/// arithmetic is done by System.Numerics.BigInteger; bytes are read and written big-endian
		/// and unsigned, as in the RSA key XML.
		/// </summary>
		private partial class LargeNumber
		{
			private readonly BigInteger value;

			private LargeNumber(BigInteger value)
			{
				if (value.Sign < 0)
				{
					// The type holds only non-negative values.
					throw new ArithmeticException();
				}
				this.value = value;
			}

			public LargeNumber(byte[] data)
			{
				byte[] littleEndian = new byte[data.Length + 1];
				for (int index = 0; index < data.Length; index++)
				{
					littleEndian[index] = data[data.Length - 1 - index];
				}
				value = new BigInteger(littleEndian);
			}

			public static implicit operator LargeNumber(uint value) => new LargeNumber(new BigInteger(value));

			public static implicit operator LargeNumber(int value) => new LargeNumber(new BigInteger(value));

			/// <summary>
			/// The number of 32-bit words in use (at least 1).
			/// </summary>
			public uint DataLength => (uint)Data.Length;

			/// <summary>
			/// The words in use, least significant first.
			/// </summary>
			public uint[] Data
			{
				get
				{
					byte[] bytes = value.ToByteArray();
					uint[] words = new uint[Math.Max(1, (bytes.Length + 3) / 4)];
					for (int index = 0; index < bytes.Length; index++)
					{
						words[index / 4] |= (uint)bytes[index] << (8 * (index % 4));
					}
					int used = words.Length;
					while (used > 1 && words[used - 1] == 0)
					{
						used--;
					}
					Array.Resize(ref words, used);
					return words;
				}
			}

			/// <summary>
			/// Big-endian bytes without leading zeros; zero gives one zero byte.
			/// </summary>
			public byte[] GetBytes()
			{
				byte[] littleEndian = value.ToByteArray();
				int length = littleEndian.Length;
				while (length > 1 && littleEndian[length - 1] == 0)
				{
					length--;
				}
				byte[] result = new byte[length];
				for (int index = 0; index < length; index++)
				{
					result[index] = littleEndian[length - 1 - index];
				}
				return result;
			}

			public LargeNumber ModPow(LargeNumber exponent, LargeNumber modulus)
			{
				return new LargeNumber(BigInteger.ModPow(value, exponent.value, modulus.value));
			}

			public LargeNumber Gcd(LargeNumber other)
			{
				return new LargeNumber(BigInteger.GreatestCommonDivisor(value, other.value));
			}

			/// <summary>
			/// Quotient at index 0 and remainder at index 1.
			/// </summary>
			public static LargeNumber[] DivRem(LargeNumber dividend, LargeNumber divisor)
			{
				BigInteger remainder;
				BigInteger quotient = BigInteger.DivRem(dividend.value, divisor.value, out remainder);
				return new LargeNumber[] { new LargeNumber(quotient), new LargeNumber(remainder) };
			}

			public static LargeNumber operator *(LargeNumber left, LargeNumber right) => new LargeNumber(left.value * right.value);

			/// <summary>
			/// A result below zero throws ArithmeticException, so left must be at least right.
			/// </summary>
			public static LargeNumber operator -(LargeNumber left, LargeNumber right) => new LargeNumber(left.value - right.value);

			public static uint operator %(LargeNumber left, uint divisor) => (uint)(left.value % divisor);

			public static bool operator >(LargeNumber left, LargeNumber right) => left.value > right.value;

			public static bool operator <(LargeNumber left, LargeNumber right) => left.value < right.value;

			public static bool operator ==(LargeNumber left, LargeNumber right)
			{
				if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
				{
					return ReferenceEquals(left, right);
				}
				return left.value == right.value;
			}

			public static bool operator !=(LargeNumber left, LargeNumber right) => !(left == right);

			public override bool Equals(object obj) => obj is LargeNumber other && this == other;

			public override int GetHashCode() => value.GetHashCode();

			/// <summary>
			/// Arithmetic modulo one fixed modulus.
			/// </summary>
			internal sealed class ModularReducer
			{
				private readonly LargeNumber modulus;

				public ModularReducer(LargeNumber modulus)
				{
					this.modulus = modulus;
				}

				/// <summary>
				/// (left - right) mod modulus, in the range 0 to modulus - 1.
				/// </summary>
				public LargeNumber Subtract(LargeNumber left, LargeNumber right)
				{
					BigInteger result = BigInteger.Remainder(left.value - right.value, modulus.value);
					if (result.Sign < 0)
					{
						result += modulus.value;
					}
					return new LargeNumber(result);
				}
			}
		}
	}
}
