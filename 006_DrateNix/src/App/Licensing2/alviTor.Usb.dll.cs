/*
 * Supplies word-level arithmetic for the nested BigNumber type, where numbers are stored as
 * little-endian arrays of 32-bit words in Data with Length giving the words in use. The shift and
 * multiply-by-word helpers build a new BigNumber and call Normalize before returning it. The
 * multiply-accumulate helpers work on raw word arrays. The GCD and modular-inverse routines use
 * Euclid's algorithm through BigNumber's % and Divide operators, then drop to single-word
 * arithmetic once a value fits one word. The same file declares two attribute types and a
 * LicenseGate entry point, and every type here checks a hash of its assembly's public key token in
 * its static constructor.
 */
namespace App.Licensing2
{
	internal partial class KeyTokenLicenseProvider : global::System.ComponentModel.LicenseProvider
	{
		private partial class BigNumber
		{
			private sealed partial class BigNumberMath
			{
				public static global::App.Licensing2.KeyTokenLicenseProvider.BigNumber LeftShift(global::App.Licensing2.KeyTokenLicenseProvider.BigNumber value, int shift)
				{
					// A zero shift returns a new BigNumber built from value with Length + 1 as its
					// second argument, skipping the word loop.
					if (shift == 0)
					{
						return new global::App.Licensing2.KeyTokenLicenseProvider.BigNumber(value, value.Length + 1u);
					}
					// Splits the shift into whole words and leftover bits. For example, shift 40
					// gives wordShift 1 and a bit shift of 8, so word 0x01 at index 0 lands as
					// 0x100 at index 1.
					int wordShift = shift >> 5;
					shift &= 31;
					// One extra word beyond the word shift leaves room for bits carried out of the
					// top word.
					global::App.Licensing2.KeyTokenLicenseProvider.BigNumber result = new global::App.Licensing2.KeyTokenLicenseProvider.BigNumber(global::App.Licensing2.KeyTokenLicenseProvider.BigNumber.Sign.Positive, value.Length + 1u + (uint)wordShift);
					uint index = 0u;
					uint length = value.Length;
					if (shift != 0)
					{
						uint carry = 0u;
						while (index < length)
						{
							uint word = value.Data[index];
							result.Data[(long)index + wordShift] = (word << shift | carry);
							// The bits pushed out of the top of this word become the low bits of
							// the next output word. This line only runs when shift is nonzero, so
							// the shift by 32 - shift stays in range.
							carry = word >> 32 - shift;
							index += 1u;
						}
						// The final carry fills the extra top word. Normalize then trims it if it
						// is zero.
						result.Data[(long)index + wordShift] = carry;
					}
					else
					{
						while (index < length)
						{
							result.Data[(long)index + wordShift] = value.Data[index];
							index += 1u;
						}
					}
					result.Normalize();
					return result;
				}
				public static global::App.Licensing2.KeyTokenLicenseProvider.BigNumber RightShift(global::App.Licensing2.KeyTokenLicenseProvider.BigNumber value, int shift)
				{
					if (shift == 0)
					{
						return new global::App.Licensing2.KeyTokenLicenseProvider.BigNumber(value);
					}
					int wordShift = shift >> 5;
					int bitShift = shift & 31;
					// The result keeps the words above wordShift plus one spare word. The loop
					// below runs from that spare index downward, so carries flow from high words
					// into low words.
					global::App.Licensing2.KeyTokenLicenseProvider.BigNumber result = new global::App.Licensing2.KeyTokenLicenseProvider.BigNumber(global::App.Licensing2.KeyTokenLicenseProvider.BigNumber.Sign.Positive, value.Length - (uint)wordShift + 1u);
					uint index = (uint)(result.Data.Length - 1);
					if (bitShift != 0)
					{
						uint carry = 0u;
						while (index-- > 0u)
						{
							uint word = value.Data[(long)index + wordShift];
							// For uint operands C# masks the shift count to 5 bits, so shift here
							// behaves the same as bitShift.
							result.Data[index] = (word >> shift | carry);
							carry = word << 32 - shift;
						}
					}
					else
					{
						while (index-- > 0u)
						{
							result.Data[index] = value.Data[(long)index + wordShift];
						}
					}
					result.Normalize();
					return result;
				}
				public static global::App.Licensing2.KeyTokenLicenseProvider.BigNumber MultiplyByWord(global::App.Licensing2.KeyTokenLicenseProvider.BigNumber value, uint factor)
				{
					global::App.Licensing2.KeyTokenLicenseProvider.BigNumber result = new global::App.Licensing2.KeyTokenLicenseProvider.BigNumber(global::App.Licensing2.KeyTokenLicenseProvider.BigNumber.Sign.Positive, value.Length + 1u);
					uint index = 0u;
					ulong carry = 0uL;
					uint next;
					// The do-while handles word 0 before checking Length. For example, 0xFFFFFFFF
					// times 2 gives 0x1FFFFFFFE, which stores 0xFFFFFFFE and carries 1 into the
					// next word.
					do
					{
						carry += (ulong)value.Data[index] * (ulong)factor;
						result.Data[index] = (uint)carry;
						carry >>= 32;
						next = index + 1u;
						index = next;
					}
					while (next < value.Length);
					result.Data[index] = (uint)carry;
					result.Normalize();
					return result;
				}
				/// <summary>
				/// Adds left times right into target, starting at targetOffset, using schoolbook
				/// multiplication. Row i starts one word higher than row i-1, and zero words in
				/// left are skipped. Target needs room for leftLength + rightLength words past the
				/// offset.
				/// </summary>
				public static void MultiplyAccumulate(uint[] left, uint leftOffset, uint leftLength, uint[] right, uint rightOffset, uint rightLength, uint[] target, uint targetOffset)
				{
					uint leftIndex = leftOffset;
					uint leftEnd = leftIndex + leftLength;
					uint rightStart = rightOffset;
					uint rightEnd = rightStart + rightLength;
					uint targetStart = targetOffset;
					while (leftIndex < leftEnd)
					{
						if (left[leftIndex] != 0u)
						{
							ulong carry = 0uL;
							uint targetIndex = targetStart;
							uint rightIndex = rightStart;
							while (rightIndex < rightEnd)
							{
								carry += (ulong)left[leftIndex] * (ulong)right[rightIndex] + (ulong)target[targetIndex];
								target[targetIndex] = (uint)carry;
								carry >>= 32;
								rightIndex += 1u;
								targetIndex += 1u;
							}
							if (carry != 0uL)
							{
								// The last carry of a row is assigned, not added, to the word just
								// past that row.
								target[targetIndex] = (uint)carry;
							}
						}
						leftIndex += 1u;
						targetStart += 1u;
					}
				}
				/// <summary>
				/// Works like MultiplyAccumulate, but writes are clipped at targetOffset +
				/// targetLength. Product words at or past that end, and any carries into them, are
				/// dropped, so only the low targetLength words are kept.
				/// </summary>
				public static void MultiplyAccumulateRanges(uint[] left, int leftOffset, int leftLength, uint[] right, int rightOffset, int rightLength, uint[] target, int targetOffset, int targetLength)
				{
					uint leftIndex = (uint)leftOffset;
					uint leftEnd = leftIndex + (uint)leftLength;
					uint rightStart = (uint)rightOffset;
					uint rightEnd = rightStart + (uint)rightLength;
					uint targetStart = (uint)targetOffset;
					uint targetEnd = targetStart + (uint)targetLength;
					while (leftIndex < leftEnd)
					{
						if (left[leftIndex] != 0u)
						{
							ulong carry = 0uL;
							uint targetIndex = targetStart;
							for (uint rightIndex = rightStart; rightIndex < rightEnd && targetIndex < targetEnd; rightIndex++, targetIndex++)
							{
								carry += (ulong)left[leftIndex] * (ulong)right[rightIndex] + (ulong)target[targetIndex];
								target[targetIndex] = (uint)carry;
								carry >>= 32;
							}
							if (carry != 0uL && targetIndex < targetEnd)
							{
								target[targetIndex] = (uint)carry;
							}
						}
						leftIndex += 1u;
						targetStart += 1u;
					}
				}
				public static global::App.Licensing2.KeyTokenLicenseProvider.BigNumber GreatestCommonDivisor(global::App.Licensing2.KeyTokenLicenseProvider.BigNumber first, global::App.Licensing2.KeyTokenLicenseProvider.BigNumber second)
				{
					global::App.Licensing2.KeyTokenLicenseProvider.BigNumber a = first;
					global::App.Licensing2.KeyTokenLicenseProvider.BigNumber b = second;
					global::App.Licensing2.KeyTokenLicenseProvider.BigNumber previous = b;
					// Runs big-number Euclid steps until a fits in one word. If a reaches zero,
					// the previous value is the GCD.
					while (a.Length > 1u)
					{
						previous = a;
						a = b % a;
						b = previous;
					}
					if (a == 0u)
					{
						return previous;
					}
					uint divisor = a.Data[0];
					// Once the divisor fits in one word, the remainder of b also fits in one word.
					// The binary GCD below runs on plain uints.
					uint remainder = b % divisor;
					int shift = 0;
					// Counts the factors of two shared by both values and restores them with the
					// final shift. For example, 12 and 8 become 3 and 2 with shift 2, then reduce
					// to 1, and the method returns 4.
					while (((remainder | divisor) & 1u) == 0u)
					{
						remainder >>= 1;
						divisor >>= 1;
						shift++;
					}
					while (remainder != 0u)
					{
						while ((remainder & 1u) == 0u)
						{
							remainder >>= 1;
						}
						while ((divisor & 1u) == 0u)
						{
							divisor >>= 1;
						}
						if (remainder >= divisor)
						{
							// Both values are odd at this point, so their difference is even and
							// can be halved right away.
							remainder = remainder - divisor >> 1;
						}
						else
						{
							divisor = divisor - remainder >> 1;
						}
					}
					return divisor << shift;
				}
				/// <summary>
				/// Runs extended Euclid while keeping only two unsigned coefficients that alternate
				/// in sign. For example, value 3 with modulus 7 gives coefficientA = 2 and a = 1,
				/// so the method returns 7 - 2 = 5, and 3 * 5 = 15 ≡ 1 (mod 7). It returns 0 when a
				/// reaches 0 without hitting 1, including when value is a multiple of modulus.
				/// </summary>
				public static uint ModInverseWord(global::App.Licensing2.KeyTokenLicenseProvider.BigNumber value, uint modulus)
				{
					uint a = modulus;
					uint b = value % modulus;
					uint coefficientA = 0u;
					uint coefficientB = 1u;
					while (b != 0u)
					{
						if (b == 1u)
						{
							return coefficientB;
						}
						coefficientA += a / b * coefficientB;
						a %= b;
						if (a == 0u)
						{
							break;
						}
						if (a == 1u)
						{
							return modulus - coefficientA;
						}
						coefficientB += b / a * coefficientA;
						b %= a;
					}
					return 0u;
				}
				public static global::App.Licensing2.KeyTokenLicenseProvider.BigNumber ModInverse(global::App.Licensing2.KeyTokenLicenseProvider.BigNumber value, global::App.Licensing2.KeyTokenLicenseProvider.BigNumber modulus)
				{
					// A single-word modulus goes to the uint routine, and its result is converted
					// back to a BigNumber.
					if (modulus.Length == 1u)
					{
						return ModInverseWord(value, modulus.Data[0]);
					}
					global::App.Licensing2.KeyTokenLicenseProvider.BigNumber[] coefficients = new global::App.Licensing2.KeyTokenLicenseProvider.BigNumber[2]
					{
						0,
						1
					};
					global::App.Licensing2.KeyTokenLicenseProvider.BigNumber[] quotients = new global::App.Licensing2.KeyTokenLicenseProvider.BigNumber[2];
					global::App.Licensing2.KeyTokenLicenseProvider.BigNumber[] remainders = new global::App.Licensing2.KeyTokenLicenseProvider.BigNumber[2]
					{
						0,
						0
					};
					int step = 0;
					global::App.Licensing2.KeyTokenLicenseProvider.BigNumber a = modulus;
					global::App.Licensing2.KeyTokenLicenseProvider.BigNumber b = value;
					global::App.Licensing2.KeyTokenLicenseProvider.BigNumber.ModularReducer reducer = new global::App.Licensing2.KeyTokenLicenseProvider.BigNumber.ModularReducer(modulus);
					while (b != 0u)
					{
						// Each new coefficient uses the quotient from two steps back, so updates
						// only start from the third step, once quotients[0] holds a real quotient.
						// The reducer built on modulus combines the two terms.
						if (step > 1)
						{
							global::App.Licensing2.KeyTokenLicenseProvider.BigNumber next = reducer.Difference(coefficients[0], coefficients[1] * quotients[0]);
							coefficients[0] = coefficients[1];
							coefficients[1] = next;
						}
						global::App.Licensing2.KeyTokenLicenseProvider.BigNumber[] division = BigNumberMath.Divide(a, b);
						quotients[0] = quotients[1];
						quotients[1] = division[0];
						remainders[0] = remainders[1];
						remainders[1] = division[1];
						a = b;
						b = division[1];
						step++;
					}
					// remainders[0] holds the last nonzero remainder, which is the GCD of value
					// and modulus. Any value other than 1 means there is no inverse.
					if (remainders[0] != 1u)
					{
						throw new global::System.ArithmeticException(global::fe.LicenseGuard.GetString(12624));
					}
					// Applies the recurrence one last time to produce the inverse.
					return reducer.Difference(coefficients[0], coefficients[1] * quotients[0]);
				}
				public BigNumberMath()
				{
					global::App.Diagnostics.TraceHelper.Reset();
				}
				static BigNumberMath()
				{
					// Hashes the Base64 public key token of the declaring assembly with a short
					// salt and compares it to a fixed string. On a mismatch it calls Fail in a
					// loop with no exit, so control leaves only by whatever Fail does.
					if (global::fe.LicenseGuard.Hash(global::System.Convert.ToBase64String(typeof(global::App.Licensing2.KeyTokenLicenseProvider.BigNumber.BigNumberMath).Assembly.GetName().GetPublicKeyToken()), "lAe") != "MbgqDr+CMv4Ajs6erArdbPP/K0x59jHaTHk0pL2o01U=")
					{
						while (true)
						{
							global::fe.LicenseGuard.Fail();
						}
					}
				}
			}
		}
	}
}
namespace Annotations
{
	/// <summary>
	/// The attribute can be applied several times to almost any target and is not inherited by
	/// derived types.
	/// </summary>
	[global::System.AttributeUsage(global::System.AttributeTargets.Assembly | global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Parameter | global::System.AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
	[global::System.Runtime.InteropServices.ComVisible(true)]
	internal sealed class ScopeAttribute : global::System.Attribute
	{
		private bool excluded;
		private bool applyToMembers;
		private bool removable;
		/// <summary>
		/// SpecialName marks these get and set methods like accessors. Each pair just reads or
		/// writes its backing field.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool GetExcluded()
		{
			return excluded;
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetExcluded(bool value)
		{
			excluded = value;
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool GetApplyToMembers()
		{
			return applyToMembers;
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetApplyToMembers(bool value)
		{
			applyToMembers = value;
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool GetRemovable()
		{
			return removable;
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetRemovable(bool value)
		{
			removable = value;
		}
		/// <summary>
		/// All three flags start as true, so each instance has them set until a setter changes
		/// them.
		/// </summary>
		public ScopeAttribute()
		{
			global::App.Diagnostics.TraceHelper.Reset();
			excluded = true;
			applyToMembers = true;
			removable = true;
		}
		static ScopeAttribute()
		{
			// Runs the same public-key-token hash check as the other static constructors, with its
			// own salt and expected value.
			if (global::fe.LicenseGuard.Hash(global::System.Convert.ToBase64String(typeof(global::Annotations.ScopeAttribute).Assembly.GetName().GetPublicKeyToken()), "lPe") != "0NqLlGN79aiYdwFqgLBr7pqxp8CFSKimUs9BI8ywmk0=")
			{
				while (true)
				{
					global::fe.LicenseGuard.Fail();
				}
			}
		}
	}
}
namespace Markers
{
	/// <summary>
	/// The attribute is limited to one use per class or struct and is not inherited.
	/// </summary>
	[global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
	internal sealed class MarkerAttribute : global::System.Attribute
	{
		public MarkerAttribute()
		{
			global::App.Diagnostics.TraceHelper.Reset();
		}
		static MarkerAttribute()
		{
			// Runs the same token-hash check, with its own salt and expected value.
			if (global::fe.LicenseGuard.Hash(global::System.Convert.ToBase64String(typeof(global::Markers.MarkerAttribute).Assembly.GetName().GetPublicKeyToken()), "lie") != "CFbTqjH7f/O+ugMtd+hVNklMMivCmXV0fqaRFYl7Mww=")
			{
				while (true)
				{
					global::fe.LicenseGuard.Fail();
				}
			}
		}
	}
}
namespace Validation
{
	internal class LicenseGate
	{
		/// <summary>
		/// Holds CacheLock while the fingerprint is built, so concurrent calls run one at a time.
		/// The arguments are passed in a different order: second moves to fourth place, and third
		/// and fourth each move up one place.
		/// </summary>
		public static string ComputeLicense(bool first, bool second, bool third, bool fourth, bool fifth, bool sixth)
		{
			string result;
			lock (global::App.Licensing2.KeyTokenLicenseProvider.CacheLock)
			{
				result = global::App.Licensing2.KeyTokenLicenseProvider.BuildFingerprint(first, third, fourth, second, fifth, sixth);
			}
			return result;
		}
		public LicenseGate()
		{
			global::App.Diagnostics.TraceHelper.Reset();
		}
		static LicenseGate()
		{
			// Runs the same token-hash check, with its own salt and expected value.
			if (global::fe.LicenseGuard.Hash(global::System.Convert.ToBase64String(typeof(global::Validation.LicenseGate).Assembly.GetName().GetPublicKeyToken()), "lve") != "ruGLRyES6i1X9whT1PWXc8C/Wlz5FMSgw83Pk2fo278=")
			{
				while (true)
				{
					global::fe.LicenseGuard.Fail();
				}
			}
		}
	}
}
