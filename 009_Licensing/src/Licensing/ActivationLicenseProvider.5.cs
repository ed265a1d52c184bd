using System;
using System.ComponentModel;

namespace Licensing
{
    internal partial class ActivationLicenseProvider : LicenseProvider
    {
        private partial class BigNumber
        {
            private sealed partial class NumberTheory
            {
                /// <summary>
                /// Greatest common divisor. Euclid steps on the big values run until x fits in one
                /// word, and binary GCD then finishes on plain uints. E.g. u=12, v=18 share one
                /// factor of two (shift 1), reduce to 3, and the result is 3 &lt;&lt; 1 = 6.
                /// </summary>
                public static BigNumber BinaryGcd(BigNumber a, BigNumber b)
                {
                    BigNumber x = a;
                    BigNumber y = b;
                    BigNumber g = y;
                    while (x.Length > 1u)
                    {
                        g = x;
                        x = y % x;
                        y = g;
                    }
                    // A zero remainder means the previous divisor g already divides both values,
                    // so it is the GCD.
                    if (x == 0u)
                    {
                        return g;
                    }
                    uint u = x.Data[0];
                    uint v = y % u;
                    int shift = 0;
                    // Common factors of two are removed once here and restored by the final shift.
                    while (((v | u) & 1u) == 0u)
                    {
                        v >>= 1;
                        u >>= 1;
                        shift++;
                    }
                    while (v != 0u)
                    {
                        while ((v & 1u) == 0u)
                        {
                            v >>= 1;
                        }
                        while ((u & 1u) == 0u)
                        {
                            u >>= 1;
                        }
                        if (v >= u)
                        {
                            v = (v - u) >> 1;
                        }
                        else
                        {
                            u = (u - v) >> 1;
                        }
                    }
                    return (BigNumber)(u << shift);
                }

                /// <summary>
                /// Inverse of value modulo a one-word modulus, by the extended Euclidean algorithm
                /// kept in unsigned arithmetic. Returns 0 when no inverse exists, including when
                /// value % modulus is 0. E.g. value 3, modulus 7: p0 becomes 2, a becomes 1, result
                /// 7 - 2 = 5, and 3 * 5 = 15 ≡ 1.
                /// </summary>
                public static uint ModInverseSmall(BigNumber value, uint modulus)
                {
                    uint a = modulus;
                    uint b = value % modulus;
                    uint p0 = 0u;
                    uint p1 = 1u;
                    while (b != 0u)
                    {
                        if (b == 1u)
                        {
                            return p1;
                        }
                        p0 += a / b * p1;
                        a %= b;
                        if (a == 0u)
                        {
                            break;
                        }
                        if (a == 1u)
                        {
                            // p0 holds its coefficient with the opposite sign, so it is taken from
                            // the modulus.
                            return modulus - p0;
                        }
                        p1 += b / a * p0;
                        b %= a;
                    }
                    return 0u;
                }

                public static BigNumber ModInverse(BigNumber value, BigNumber modulus)
                {
                    // Single-word moduli take the uint path, whose 0 result for "no inverse" is
                    // returned, not thrown.
                    if (modulus.Length == 1u)
                    {
                        return (BigNumber)ModInverseSmall(value, modulus.Data[0]);
                    }
                    // Only the last two quotients, remainders and coefficients are needed, so each
                    // is a two-slot window shifted every step.
                    BigNumber[] p = new BigNumber[] { (BigNumber)0, (BigNumber)1 };
                    BigNumber[] q = new BigNumber[2];
                    BigNumber[] r = new BigNumber[] { (BigNumber)0, (BigNumber)0 };
                    int step = 0;
                    BigNumber a = modulus;
                    BigNumber b = value;
                    ModularMultiplier multiplier = new ModularMultiplier(modulus);
                    while (b != 0u)
                    {
                        // A coefficient update needs two earlier quotients, so it lags the
                        // division by two steps. The update after the loop catches up.
                        if (step > 1)
                        {
                            BigNumber next = multiplier.Subtract(p[0], p[1] * q[0]);
                            p[0] = p[1];
                            p[1] = next;
                        }
                        BigNumber[] divRem = DivRem(a, b);
                        q[0] = q[1];
                        q[1] = divRem[0];
                        r[0] = r[1];
                        r[1] = divRem[1];
                        a = b;
                        b = divRem[1];
                        step++;
                    }
                    // r[0] is the last nonzero remainder, the GCD. Unless it is 1 there is no
                    // inverse. A zero value skips the loop and also throws here.
                    if (r[0] != 1u)
                    {
                        throw new ArithmeticException(StringResources.KeyVerifier.GetString(12624));
                    }
                    return multiplier.Subtract(p[0], p[1] * q[0]);
                }

                public NumberTheory()
                {
                }
            }
        }
    }
}
