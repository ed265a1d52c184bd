/*
 * Computes modular multiplicative inverses for LargeNumber values with the extended Euclidean
 * algorithm. A modulus of a single word goes to a uint-only routine that returns 0 when no inverse
 * exists. Larger moduli use a loop that keeps the last two quotients, remainders and partial
 * coefficients, and it throws ArithmeticException when the greatest common divisor is not 1.
 */
using System;
using System.ComponentModel;


namespace Licensing
{
    internal partial class DecryptingLicenseProvider : LicenseProvider
    {
        private partial class LargeNumber
        {
            private sealed partial class ModularMath
            {
                /// <summary>
                /// Keeps lnum ≡ -lcoeff·value and rnum ≡ rcoeff·value (mod modulus), so whichever
                /// remainder reaches 1 yields the inverse. A zero remainder means the gcd exceeds
                /// 1, and the method returns 0. Example with value 3 and modulus 7: lcoeff becomes
                /// 0 + 2·1 = 2 and lnum becomes 7 % 3 = 1, so it returns 7 − 2 = 5, and 3·5 = 15 ≡
                /// 1.
                /// </summary>
                public static uint ModInverseSmall(LargeNumber value, uint modulus)
                {
                    uint lnum;
                    uint rnum;
                    lnum = modulus;
                    rnum = value % modulus;
                    uint lcoeff;
                    uint rcoeff;
                    lcoeff = 0u;
                    rcoeff = 1u;
                    while (rnum != 0u)
                    {
                        if (rnum == 1u)
                        {
                            return rcoeff;
                        }

                        lcoeff += lnum / rnum * rcoeff;
                        lnum %= rnum;
                        if (lnum == 0u)
                        {
                            break;
                        }
                        if (lnum == 1u)
                        {
                            return modulus - lcoeff;
                        }

                        rcoeff += rnum / lnum * lcoeff;
                        rnum %= lnum;
                    }
                    return 0u;
                }
                public static LargeNumber ModInverse(LargeNumber value, LargeNumber modulus)
                {
                    bool flag;
                    // A one-word modulus skips the general loop, but it inherits the small
                    // routine's result of 0 instead of an exception when no inverse exists.
                    flag = modulus.DataLength == 1u;
                    if (flag)
                    {
                        return ModInverseSmall(value, modulus.Data[0]);
                    }
                    LargeNumber[] array;
                    array = new LargeNumber[2];
                    array[0] = 0u;
                    array[1] = 1u;
                    LargeNumber[] array2;
                    array2 = array;
                    LargeNumber[] coefficients;
                    coefficients = new LargeNumber[2];
                    array = new LargeNumber[2];
                    array[0] = 0u;
                    array[1] = 0u;
                    LargeNumber[] array3;
                    array3 = array;
                    int indexA;
                    indexA = 0;
                    LargeNumber depositA;
                    depositA = modulus;
                    LargeNumber depositB;
                    depositB = value;
                    LargeNumber.ModularReducer lhs;
                    lhs = new LargeNumber.ModularReducer(modulus);
                    // The partial coefficient lags the division by two steps. Each new one is
                    // p[i−2] − p[i−1]·q[i−2], formed through the reducer built on modulus. Traced
                    // for value 3 and modulus 7: the quotients are 2 and then 3 and the remainders
                    // are 1 and then 0, so the final step gives 0 − 1·2, which corresponds to 5.
                    while (depositB != 0u)
                    {
                        flag = indexA > 1;
                        if (flag)
                        {
                            LargeNumber rhs;
                            rhs = lhs.Subtract(array2[0], array2[1] * coefficients[0]);
                            array2[0] = array2[1];
                            array2[1] = rhs;
                        }

                        LargeNumber[] array4;
                        array4 = DivRem(depositA, depositB);
                        coefficients[0] = coefficients[1];
                        coefficients[1] = array4[0];
                        array3[0] = array3[1];
                        array3[1] = array4[1];
                        depositA = depositB;
                        depositB = array4[1];
                        indexA++;
                    }
                    // array3[0] holds the last nonzero remainder, which is the gcd. Any value
                    // other than 1 means value has no inverse modulo modulus.
                    flag = array3[0] != 1u;
                    if (flag)
                    {
                        throw new ArithmeticException(ResourceStrings.KeyChecker.GetString(12624));
                    }
                    return lhs.Subtract(array2[0], array2[1] * coefficients[0]);
                }

                public ModularMath()
                {
                    Utilities.Coordinator.Initialize();
                }

                /// <summary>
                /// Compares a hash of the assembly's public key token, taken with the tag "ke", to
                /// a stored value. On a mismatch it calls Halt endlessly.
                /// </summary>
                static ModularMath()
                {
                    if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(ModularMath).Assembly.GetName().GetPublicKeyToken()), "ke") != "/Uadv0jzQtZ6FR+7MLdTHGAJNfIoKkKH+EWcDPgwKa8=")
                        while (true)
                            ResourceStrings.KeyChecker.Halt();
                }
            }
        }
    }
}
