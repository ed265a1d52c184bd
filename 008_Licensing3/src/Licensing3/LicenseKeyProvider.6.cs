/*
 * Computes the inverse of a big number modulo another by the extended Euclidean algorithm. It
 * throws ArithmeticException when the last non-zero remainder is not 1.
 */
using System;
using System.ComponentModel;
using Helpers;
using ProcessMemory;

namespace Licensing3
{
	internal partial class LicenseKeyProvider : LicenseProvider
	{
		private partial class BigNumber
		{
			private sealed partial class InverseCalculator
			{
				public static BigNumber ComputeInverse(BigNumber value, BigNumber modulus)
				{
					// A one-word modulus goes to ModInverse with its single word instead.
					bool flag = modulus.Length == 1U;
					BigNumber result;
					if (flag)
					{
						result = (BigNumber)ModInverse(value, modulus.Data[0]);
					}
					else
					{
						// These arrays keep the last two coefficients, quotients and remainders.
						// The coefficient update lags two divisions behind, which the num > 1
						// guard enforces because array2[0] stays null until then.
						BigNumber[] array = new BigNumber[]
						{
							(BigNumber)0,
							(BigNumber)1
						};
						BigNumber[] array2 = new BigNumber[2];
						BigNumber[] array3 = new BigNumber[]
						{
							(BigNumber)0,
							(BigNumber)0
						};
						int num = 0;
						BigNumber dividend = modulus;
						BigNumber divisor = value;
						BigNumber.ModularReducer reducer = new BigNumber.ModularReducer(modulus);
						while (divisor != 0U)
						{
							bool flag2 = num > 1;
							if (flag2)
							{
								BigNumber next = reducer.SubtractMod(array[0], array[1] * array2[0]);
								array[0] = array[1];
								array[1] = next;
							}
							BigNumber[] quotientAndRemainder = DivideWithRemainder(dividend, divisor);
							array2[0] = array2[1];
							array2[1] = quotientAndRemainder[0];
							array3[0] = array3[1];
							array3[1] = quotientAndRemainder[1];
							dividend = divisor;
							divisor = quotientAndRemainder[1];
							num++;
						}
						// For modulus 7 and value 3 the divisions give quotients 2, 3 and
						// remainders 1, 0. array3[0] is then 1, so the check passes and the final
						// update uses quotient 2. A value of 0 skips the loop and throws here.
						bool flag3 = array3[0] != 1U;
						if (flag3)
						{
							throw new ArithmeticException(ProcessMemoryHelper.LoadDecryptedString(12624));
						}
						result = reducer.SubtractMod(array[0], array[1] * array2[0]);
					}
					return result;
				}

				public InverseCalculator()
				{
					Utility.Reset();
				}

				static InverseCalculator()
				{
					if (ProcessMemoryHelper.EncryptToBase64(Convert.ToBase64String(typeof(BigNumber.InverseCalculator).Assembly.GetName().GetPublicKeyToken()), "ke") != "/Uadv0jzQtZ6FR+7MLdTHGAJNfIoKkKH+EWcDPgwKa8=")
					{
						while (true)
						{
							ProcessMemoryHelper.VerifyAssemblyKey();
						}
					}
				}
			}
		}
	}
}
