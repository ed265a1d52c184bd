/*
 * Implements word-array big-integer helpers (multiply-accumulate, greatest common divisor, modular
 * inverses), three attribute classes, a locked wrapper around fingerprint building, and a static
 * controller that loads, stores and announces license state. Each type's static constructor runs
 * EncryptWithSalt over the assembly's public key token with its own salt, compares the result to a
 * fixed string and, on a mismatch, calls CheckIntegrity in an endless loop. LicenseController does
 * its work under ComponentLicenseProvider.StateLock: validation runs first, then
 * RunInitialization, which on its first call invokes marked static methods by reflection.
 * RunInitialization then raises LicenseChanged, or starts a two-second retry timer when no handler
 * is attached yet.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace Licensing
{
    internal partial class ComponentLicenseProvider : LicenseProvider
    {
        private partial class BigNumber
        {
            private sealed partial class BigNumberMath
            {
                /// <summary>
                /// Schoolbook multiplication that adds left times right into result, in 32-bit
                /// little-endian words. Each left word gives one row of partial products, and each
                /// row starts one result word higher than the last so it lands at the right place
                /// value. Products that would reach past resultOffset+resultLength are dropped,
                /// which gives a product truncated to that many words. Example: left [0xFFFFFFFF],
                /// right [2], result [0,0] gives carry 0x1FFFFFFFE, so result becomes [0xFFFFFFFE,
                /// 1].
                /// </summary>
                public static void MultiplyAccumulate(uint[] left, int leftOffset, int leftLength, uint[] right, int rightOffset, int rightLength, uint[] result, int resultOffset, int resultLength)
                {
                    // Ends are computed as exclusive bounds in uint, so each range check below is
                    // a single comparison.
                    uint leftIndex = (uint)leftOffset;
                    uint leftEnd = leftIndex + (uint)leftLength;
                    uint rightStart = (uint)rightOffset;
                    uint rightEnd = rightStart + (uint)rightLength;
                    uint resultStart = (uint)resultOffset;
                    uint resultEnd = resultStart + (uint)resultLength;
                    while (leftIndex < leftEnd)
                    {
                        // A zero left word adds nothing, so its row is skipped, but resultStart
                        // still advances below so the later rows stay aligned.
                        if (left[leftIndex] != 0u)
                        {
                            // The 64-bit accumulator cannot overflow, because (2^32-1)^2 plus two
                            // more 32-bit values is at most 2^64-1.
                            ulong carry = 0uL;
                            uint resultIndex = resultStart;
                            for (uint rightIndex = rightStart; rightIndex < rightEnd && resultIndex < resultEnd; rightIndex++, resultIndex++)
                            {
                                // The existing result word is added in, so the call accumulates
                                // onto result rather than overwriting it.
                                carry += (ulong)left[leftIndex] * (ulong)right[rightIndex] + result[resultIndex];
                                result[resultIndex] = (uint)carry;
                                carry >>= 32;
                            }
                            // The final carry is stored, not added. Earlier rows end one word
                            // lower, so this word is still untouched by them, and it holds the
                            // right value when the result range starts zeroed. When the row
                            // reaches resultEnd, the carry is dropped with the truncated part.
                            if (carry != 0 && resultIndex < resultEnd)
                            {
                                result[resultIndex] = (uint)carry;
                            }
                        }
                        // Both indexes move together, which is what shifts each row by one word.
                        leftIndex++;
                        resultStart++;
                    }
                }

                /// <summary>
                /// Runs Euclid on big values until the smaller one fits in one word, then finishes
                /// with a binary gcd on plain uints. Example: 18 and 12 give x = 18 % 12 = 6 and y
                /// = 12. One common factor of two makes shift 1, x 3 and y 6. y is then stripped to
                /// 3, x - y gives x = 0, and the result is 3 &lt;&lt; 1 = 6.
                /// </summary>
                public static BigNumber GreatestCommonDivisor(BigNumber left, BigNumber right)
                {
                    BigNumber a = left;
                    BigNumber b = right;
                    BigNumber previous = b;
                    // Each pass replaces (a, b) with (b mod a, a). After the loop, previous and b
                    // both hold the last divisor.
                    while (a.Length > 1u)
                    {
                        previous = a;
                        a = b % a;
                        b = previous;
                    }
                    // A zero remainder means the last divisor divides evenly and is the gcd. If
                    // left itself is zero, the loop never runs and right is returned.
                    if (a == 0u)
                    {
                        return previous;
                    }
                    // gcd(b, y) equals gcd(b mod y, y), so the big value is reduced to one word
                    // here.
                    uint y = a.Data[0];
                    uint x = b % y;
                    // Common factors of two are counted in shift and restored at the end, because
                    // the loop below removes every other factor of two.
                    int shift = 0;
                    while (((x | y) & 1u) == 0u)
                    {
                        x >>= 1;
                        y >>= 1;
                        shift++;
                    }
                    // With the common twos gone, at least one value is odd, so stripping twos from
                    // either side leaves the gcd unchanged. y never becomes zero, because it is
                    // only replaced by a positive difference.
                    while (x != 0u)
                    {
                        while ((x & 1u) == 0u)
                        {
                            x >>= 1;
                        }
                        while ((y & 1u) == 0u)
                        {
                            y >>= 1;
                        }
                        // The difference of two odd numbers is even, so halving it right away
                        // keeps the numbers shrinking. The loop ends when x equals y, which sets x
                        // to zero.
                        if (x >= y)
                        {
                            x = x - y >> 1;
                        }
                        else
                        {
                            y = y - x >> 1;
                        }
                    }
                    return (BigNumber)(y << shift);
                }

                /// <summary>
                /// Extended Euclid on uints that keeps both coefficients non-negative. p1 is the
                /// coefficient of b and p0 counts against a, which is why an a of 1 returns modulus
                /// - p0. The method returns 0 when no inverse exists. Example: value 3 mod 7 gives
                /// a=7, b=3, p0 = 2, a = 1, so the result is 7 - 2 = 5, and 3*5 = 15 = 1 mod 7.
                /// </summary>
                public static uint InverseModuloSmall(BigNumber value, uint modulus)
                {
                    uint a = modulus;
                    uint b = value % modulus;
                    uint p0 = 0u;
                    uint p1 = 1u;
                    // A value of 0 mod modulus skips the loop and returns 0.
                    while (b != 0u)
                    {
                        if (b == 1u)
                        {
                            return p1;
                        }
                        // The coefficient for a is updated before a is reduced, mirroring the
                        // update for b below.
                        p0 += a / b * p1;
                        a %= b;
                        // a reaching 0 before either side hits 1 means the gcd is above 1.
                        // Example: 4 mod 6 ends here, and the method returns 0.
                        if (a == 0u)
                        {
                            break;
                        }
                        if (a == 1u)
                        {
                            return modulus - p0;
                        }
                        p1 += b / a * p0;
                        b %= a;
                    }
                    return 0u;
                }

                /// <summary>
                /// Modular inverse of value for a multi-word modulus, found by extended Euclid
                /// starting from (modulus, value). The coefficient update lags the divisions, so
                /// quotients[0] always holds the quotient from two steps back.
                /// </summary>
                public static BigNumber ExtendedInverse(BigNumber value, BigNumber modulus)
                {
                    // A single-word modulus uses the uint path. Note that a 0 from that path means
                    // no inverse exists, and no exception is thrown.
                    if (modulus.Length == 1u)
                    {
                        return (BigNumber)InverseModuloSmall(value, modulus.Data[0]);
                    }
                    // The coefficients start at 0 and 1, matching the modulus and the value as the
                    // first two remainders.
                    BigNumber[] coefficients = new BigNumber[2] { (BigNumber)0, (BigNumber)1 };
                    BigNumber[] quotients = new BigNumber[2];
                    BigNumber[] remainders = new BigNumber[2] { (BigNumber)0, (BigNumber)0 };
                    int step = 0;
                    BigNumber dividend = modulus;
                    BigNumber divisor = value;
                    BigNumber.ModularReducer reducer = new BigNumber.ModularReducer(modulus);
                    while (divisor != 0u)
                    {
                        // No update happens on the first two passes, because the first one needs a
                        // quotient from two steps back.
                        if (step > 1)
                        {
                            BigNumber next = reducer.Subtract(coefficients[0], coefficients[1] * quotients[0]);
                            coefficients[0] = coefficients[1];
                            coefficients[1] = next;
                        }
                        // Divide returns the quotient and remainder as elements 0 and 1. Both are
                        // shifted into two-slot histories before the pair (dividend, divisor)
                        // moves down.
                        BigNumber[] division = Divide(dividend, divisor);
                        quotients[0] = quotients[1];
                        quotients[1] = division[0];
                        remainders[0] = remainders[1];
                        remainders[1] = division[1];
                        dividend = divisor;
                        divisor = division[1];
                        step++;
                    }
                    // When the loop ends, remainders[1] is 0 and remainders[0] is the last nonzero
                    // remainder, the gcd. A value of 0 never enters the loop and also throws here.
                    if (remainders[0] != 1u)
                    {
                        throw new ArithmeticException(Resources.KeyChecker.ReadDecryptedString(12624));
                    }
                    // One last update gives the coefficient that goes with the gcd remainder.
                    // Traced as integers, 7 and 3 give quotients 2 then 3, so this step computes 0
                    // - 1*2 = -2, which is 5 modulo 7.
                    return reducer.Subtract(coefficients[0], coefficients[1] * quotients[0]);
                }

                public BigNumberMath()
                {
                    App.Startup.ProtectionGuard.Initialize();
                }

                /// <summary>
                /// If the check fails, the loop never exits, so the type initializer never finishes
                /// and the first use of BigNumberMath never returns.
                /// </summary>
                static BigNumberMath()
                {
                    if (Resources.KeyChecker.EncryptWithSalt(Convert.ToBase64String(typeof(BigNumberMath).Assembly.GetName().GetPublicKeyToken()), "Pe") != "tigiquh/z79dU9CrjLb9db7gO9ojjwcjz3sNFoA3oyQ=")
                    {
                        while (true)
                        {
                            Resources.KeyChecker.CheckIntegrity();
                        }
                    }
                }
            }
        }
    }
}
namespace Markers
{
    /// <summary>
    /// Can be applied many times to almost any target and is not inherited. All three flags default
    /// to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    [ComVisible(true)]
    internal sealed class FeatureFlagsAttribute : Attribute
    {
        private bool featureA;

        private bool featureB;

        private bool featureC;

        /// <summary>
        /// The SpecialName Get/Set pairs read and write the three private flags with no other
        /// logic.
        /// </summary>
        [SpecialName]
        public bool GetFeatureA()
        {
            return featureA;
        }

        [SpecialName]
        public void SetFeatureA(bool value)
        {
            featureA = value;
        }

        [SpecialName]
        public bool GetFeatureB()
        {
            return featureB;
        }

        [SpecialName]
        public void SetFeatureB(bool value)
        {
            featureB = value;
        }

        [SpecialName]
        public bool GetFeatureC()
        {
            return featureC;
        }

        [SpecialName]
        public void SetFeatureC(bool value)
        {
            featureC = value;
        }

        /// <summary>
        /// Initialize runs before the defaults are set, on every construction.
        /// </summary>
        public FeatureFlagsAttribute()
        {
            App.Startup.ProtectionGuard.Initialize();
            featureA = true;
            featureB = true;
            featureC = true;
        }

        /// <summary>
        /// Uses the same public key token check as the other types here, with its own salt and
        /// expected string.
        /// </summary>
        static FeatureFlagsAttribute()
        {
            if (Resources.KeyChecker.EncryptWithSalt(Convert.ToBase64String(typeof(FeatureFlagsAttribute).Assembly.GetName().GetPublicKeyToken()), "oe") != "p43CEHJK5KoB7TTsb+8BHg6Og8mM5fU67g/WoU6aXOc=")
            {
                while (true)
                {
                    Resources.KeyChecker.CheckIntegrity();
                }
            }
        }
    }
}
namespace Annotations
{
    /// <summary>
    /// Allowed once on a class or struct and not inherited. Apart from the guard calls, it carries
    /// no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class CopyProtectionAttribute : Attribute
    {
        public CopyProtectionAttribute()
        {
            App.Startup.ProtectionGuard.Initialize();
        }

        static CopyProtectionAttribute()
        {
            // Uses the same token check, with salt "se"; a mismatch spins forever.
            if (Resources.KeyChecker.EncryptWithSalt(Convert.ToBase64String(typeof(CopyProtectionAttribute).Assembly.GetName().GetPublicKeyToken()), "se") != "U6st2S0Exseq5DYx7xHlLjZh2wcbAdYyGQ017rxDOJs=")
            {
                while (true)
                {
                    Resources.KeyChecker.CheckIntegrity();
                }
            }
        }
    }
}
namespace Helpers
{
    internal class HardwareIdentity
    {
        /// <summary>
        /// Holds SyncRoot for the whole fingerprint computation, so concurrent callers build
        /// fingerprints one at a time.
        /// </summary>
        public static string BuildLicenseText(bool option1, bool option2, bool option3, bool option4, bool option5, bool option6)
        {
            object obj = Licensing.ComponentLicenseProvider.SyncRoot;
            Monitor.Enter(obj);
            try
            {
                // The arguments are reordered: option3 and option4 go into the second and third
                // slots, and option2 goes into the fourth, so this method's parameter order
                // differs from GetFingerprint's.
                return Licensing.ComponentLicenseProvider.GetFingerprint(option1, option3, option4, option2, option5, option6);
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        public HardwareIdentity()
        {
            App.Startup.ProtectionGuard.Initialize();
        }

        static HardwareIdentity()
        {
            // Uses the same token check, with salt "Fe".
            if (Resources.KeyChecker.EncryptWithSalt(Convert.ToBase64String(typeof(HardwareIdentity).Assembly.GetName().GetPublicKeyToken()), "Fe") != "2G5OMosfOKGrEXRkk4vg38jGGL737yktWhbDpzwri1M=")
            {
                while (true)
                {
                    Resources.KeyChecker.CheckIntegrity();
                }
            }
        }
    }
}
namespace Monitoring
{
    internal partial class LicenseController
    {
        /// <summary>
        /// The license returned by GetCurrentLicense. It is read under StateLock.
        /// </summary>
        private static b.LicenseData currentLicense;

        internal static bool LicenseLoaded;

        internal static bool LicenseLocked;

        internal static Timer LicenseChangedTimer;

        internal static Timer LicenseRevokedTimer;

        /// <summary>
        /// The two delegate fields behind the events. Their accessors are static and Synchronized,
        /// so they lock on the LicenseController type object, not on StateLock.
        /// </summary>
        private static LicenseChangedHandler licenseChangedHandlers;

        private static LicenseRevokedHandler licenseRevokedHandlers;

        internal static bool AttributesScanned;

        internal static event LicenseChangedHandler LicenseChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                licenseChangedHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                licenseChangedHandlers -= value;
            }
        }

        public static event LicenseRevokedHandler LicenseRevoked
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                licenseRevokedHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                licenseRevokedHandlers -= value;
            }
        }

        /// <summary>
        /// Raises LicenseRevoked at once if a handler exists. Otherwise it starts a timer that
        /// first fires after 2000 ms and repeats every 2000 ms, so a handler attached later still
        /// gets the event.
        /// </summary>
        internal static void RaiseLicenseRevoked()
        {
            object obj = Licensing.ComponentLicenseProvider.StateLock;
            Monitor.Enter(obj);
            try
            {
                if (licenseRevokedHandlers != null)
                {
                    // A pending retry is stopped before the direct call so the handlers don't run
                    // a second time from the timer.
                    if (LicenseRevokedTimer != null)
                    {
                        LicenseRevokedTimer.Change(-1, -1);
                        LicenseRevokedTimer = null;
                    }
                    // Handlers run while StateLock is held. Monitor is reentrant, so they can call
                    // back into this class on the same thread.
                    licenseRevokedHandlers();
                }
                else if (LicenseRevokedTimer == null)
                {
                    // Only one retry timer is created, however many times the event is raised
                    // before a handler appears.
                    LicenseRevokedTimer = new Timer(OnRevokedTimerTick, null, 2000, 2000);
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Each tick does nothing until a handler exists. The first tick that finds one stops and
        /// clears the timer, then invokes the handlers once.
        /// </summary>
        internal static void OnRevokedTimerTick(object state)
        {
            object obj = Licensing.ComponentLicenseProvider.StateLock;
            Monitor.Enter(obj);
            try
            {
                if (licenseRevokedHandlers != null && LicenseRevokedTimer != null)
                {
                    LicenseRevokedTimer.Change(-1, -1);
                    LicenseRevokedTimer = null;
                    licenseRevokedHandlers();
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// The reflection scan runs at most once per process. The flag is set before the scan, so a
        /// scan that throws is not retried. The change notification after it runs on every call.
        /// The callers shown here already hold StateLock.
        /// </summary>
        internal static void RunInitialization()
        {
            if (!AttributesScanned)
            {
                AttributesScanned = true;
                // Two decrypted strings select the marker: the attribute's full type name and the
                // value its Feature property must have.
                string attributeTypeName = Resources.KeyChecker.ReadDecryptedString(12722);
                string featureName = Resources.KeyChecker.ReadDecryptedString(12802);
                // Any exception from GetTypes, the cast or an invoked method ends the whole scan
                // silently. Types after the failing one are not visited.
                try
                {
                    Type[] types = typeof(Licensing.ComponentLicenseProvider).Assembly.GetTypes();
                    for (int i = 0; i < types.Length; i++)
                    {
                        object[] customAttributes = types[i].GetCustomAttributes(false);
                        bool flag = false;
                        for (int j = 0; j < customAttributes.Length; j++)
                        {
                            // A type qualifies when any of its own attributes matches both the
                            // type name and the feature.
                            if (customAttributes[j].GetType().FullName == attributeTypeName && ((ObfuscationAttribute)customAttributes[j]).Feature == featureName)
                            {
                                flag = true;
                                break;
                            }
                        }
                        if (flag)
                        {
                            // GetMethods returns only public methods. Each matching one is invoked
                            // with a null target and no arguments, so it must be static and
                            // parameterless, or Invoke throws into the outer catch.
                            MethodInfo[] methods = types[i].GetMethods();
                            foreach (MethodInfo methodInfo in methods)
                            {
                                customAttributes = methodInfo.GetCustomAttributes(false);
                                for (int j = 0; j < customAttributes.Length; j++)
                                {
                                    if (customAttributes[j].GetType().FullName == attributeTypeName && ((ObfuscationAttribute)customAttributes[j]).Feature == featureName)
                                    {
                                        // There is no break here, so a method with two matching
                                        // attributes is invoked twice.
                                        methodInfo.Invoke(null, new object[0]);
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            object obj = Licensing.ComponentLicenseProvider.StateLock;
            Monitor.Enter(obj);
            try
            {
                // This mirrors RaiseLicenseRevoked: handlers run now, or a 2000 ms repeating timer
                // waits for one.
                if (licenseChangedHandlers != null)
                {
                    if (LicenseChangedTimer != null)
                    {
                        LicenseChangedTimer.Change(-1, -1);
                        LicenseChangedTimer = null;
                    }
                    licenseChangedHandlers();
                }
                else if (LicenseChangedTimer == null)
                {
                    LicenseChangedTimer = new Timer(OnChangedTimerTick, null, 2000, 2000);
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Fires the pending LicenseChanged notification once a handler exists, then stops its own
        /// timer.
        /// </summary>
        internal static void OnChangedTimerTick(object state)
        {
            object obj = Licensing.ComponentLicenseProvider.StateLock;
            Monitor.Enter(obj);
            try
            {
                if (licenseChangedHandlers != null && LicenseChangedTimer != null)
                {
                    LicenseChangedTimer.Change(-1, -1);
                    LicenseChangedTimer = null;
                    licenseChangedHandlers();
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        [SpecialName]
        public static b.LicenseData GetCurrentLicense()
        {
            object obj = Licensing.ComponentLicenseProvider.StateLock;
            b.LicenseData result;
            Monitor.Enter(obj);
            try
            {
                // Validation runs lazily, only while neither flag is set. With no key or bytes
                // supplied, ValidateLicense gets empty strings and null.
                if (!LicenseLoaded && !LicenseLocked)
                {
                    new Licensing.ComponentLicenseProvider().ValidateLicense(LicenseManager.CurrentContext, typeof(LicenseController), null, true, false, false, false, "", "", null, false, false, false);
                    RunInitialization();
                }
                // currentLicense is read under the lock, so a concurrent Register call can't be
                // caught partway through.
                result = currentLicense;
            }
            finally
            {
                Monitor.Exit(obj);
            }
            return result;
        }

        /// <summary>
        /// Only decodes and stores the key. It doesn't validate it or raise any event.
        /// </summary>
        public static void ActivateLicense(string licenseKey)
        {
            SaveLicenseKey(Licensing.ComponentLicenseProvider.DecodeLicenseKey(licenseKey));
        }

        /// <summary>
        /// Stores the bytes in two places: the current LicenseContext, as Base64 keyed by
        /// ILLicenseModule, and a license file. Every failure is swallowed, so callers get no
        /// signal of whether anything was saved.
        /// </summary>
        public static void SaveLicenseKey(byte[] licenseBytes)
        {
            try
            {
                LicenseContext currentContext = LicenseManager.CurrentContext;
                if (currentContext != null)
                {
                    currentContext.SetSavedLicenseKey(typeof(ILLicenseModule), Convert.ToBase64String(licenseBytes));
                }
            }
            catch
            {
            }
            // The file name is derived by ComputeMd5Hex from a decrypted string, so both candidate
            // paths share the same name.
            string licenseFilePath = Licensing.ComponentLicenseProvider.ComputeMd5Hex(Resources.KeyChecker.ReadDecryptedString(12844));
            try
            {
                string filename = Licensing.ComponentLicenseProvider.GetUserLicensePath(licenseFilePath);
                Licensing.ComponentLicenseProvider.WriteLicenseFile(filename, licenseBytes);
            }
            catch (Exception)
            {
                // The user path is tried first, and the temp path only if that write throws.
                try
                {
                    string filename2 = Licensing.ComponentLicenseProvider.GetTempLicensePath(licenseFilePath);
                    Licensing.ComponentLicenseProvider.WriteLicenseFile(filename2, licenseBytes);
                }
                catch
                {
                }
            }
        }

        public static byte[] GetLicenseBytes()
        {
            return Licensing.ComponentLicenseProvider.KeyMaterial;
        }

        /// <summary>
        /// Validates the given key string under StateLock and then runs RunInitialization. Unlike
        /// GetCurrentLicense, it checks against Guard.LicenseChecker and passes true as the fifth
        /// argument.
        /// </summary>
        public static void RegisterLicenseKey(string licenseKey)
        {
            object obj = Licensing.ComponentLicenseProvider.StateLock;
            Monitor.Enter(obj);
            try
            {
                new Licensing.ComponentLicenseProvider().ValidateLicense(LicenseManager.CurrentContext, typeof(Guard.LicenseChecker), null, true, true, false, false, "", licenseKey, null, false, false, false);
                RunInitialization();
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        public static void RegisterLicenseBytes(byte[] licenseBytes)
        {
            object obj = Licensing.ComponentLicenseProvider.StateLock;
            Monitor.Enter(obj);
            try
            {
                // Same call as RegisterLicenseKey, except the raw bytes go in the byte-array slot
                // and the key string is empty.
                new Licensing.ComponentLicenseProvider().ValidateLicense(LicenseManager.CurrentContext, typeof(Guard.LicenseChecker), null, true, true, false, false, "", "", licenseBytes, false, false, false);
                RunInitialization();
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        public LicenseController()
        {
            App.Startup.ProtectionGuard.Initialize();
        }

        /// <summary>
        /// After the token check, the state is reset. currentLicense starts as an empty LicenseData
        /// instead of null, and both flags start false, so the first GetCurrentLicense call runs
        /// validation.
        /// </summary>
        static LicenseController()
        {
            if (Resources.KeyChecker.EncryptWithSalt(Convert.ToBase64String(typeof(LicenseController).Assembly.GetName().GetPublicKeyToken()), "ye") != "R2ePD9vc5j9qHxrFA1M3e00M2pgv+3u+rjpXnJ4YjJk=")
            {
                while (true)
                {
                    Resources.KeyChecker.CheckIntegrity();
                }
            }
            App.Startup.ProtectionGuard.Initialize();
            currentLicense = new b.LicenseData();
            LicenseLoaded = false;
            LicenseLocked = false;
            LicenseChangedTimer = null;
            LicenseRevokedTimer = null;
            AttributesScanned = false;
        }
    }
}
