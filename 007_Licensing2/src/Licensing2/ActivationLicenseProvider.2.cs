/*
 * Implements a license provider that checks a license by evaluating it under a shared lock, binds
 * it to the machine through hardware fingerprints, and confirms it online. GetLicense runs
 * EvaluateLicense either inline or through an asynchronous delegate. The IsFirstCheckDone flag
 * makes calls that overlap a running check get a PendingLicense, and OnLicenseCompleted or the
 * inline path clears the flag afterwards. TryValidateLicense sends a nonce and the fingerprint to
 * an ActivationClient and decrypts the reply. It checks that the nonce comes back, then starts a
 * periodic ActiveLicense timer. IsLicenseKeyValid compares fingerprint groups against the stored
 * key. A xorshift generator keeps its state in StateSeedA–StateSeedE, which all its methods share.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Threading;
using System.Timers;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using c;
namespace Licensing2
{
    internal partial class ActivationLicenseProvider : LicenseProvider
    {
        #region methods implementation
        /// <summary>
        /// Serves as the delegate target for the asynchronous branch of GetLicense. Evaluation runs
        /// inside the CachedObjectA lock, so it cannot overlap EnsureLicensed or the completion
        /// work in OnLicenseCompleted, which take the same lock. Every optional evaluation flag is
        /// false and every string is empty.
        /// </summary>
        private License GetLicenseSynchronized(LicenseContext context, Type l, Object ll, bool boolParam)
        {
            License c1;
            lock (CachedObjectA)
            {
                c1 = EvaluateLicense(context, l, ll, boolParam, false, false, false, "", "", null, false, false, false);
            }
            return c1;
        }

        /// <summary>
        /// GetLicense compares this result with a second read of ExpectedStamp, and takes the
        /// asynchronous branch only when the two reads differ.
        /// </summary>
        private static int ReadExpectedStamp()
        {
            return ExpectedStamp;
        }

        /// <summary>
        /// Completion callback passed to BeginInvoke in GetLicense. It casts the IAsyncResult to
        /// the remoting AsyncResult to recover the delegate and call EndInvoke, which releases the
        /// call's resources and rethrows any exception from GetLicenseSynchronized. If it rethrows,
        /// the flag reset and state initialization below do not run.
        /// </summary>
        private void OnLicenseCompleted(IAsyncResult result)
        {
            lock (CachedObjectA)
            {
                AsyncResult asnycr = (AsyncResult)result;
                GetLicenseDelegate readLic = (GetLicenseDelegate)asnycr.AsyncDelegate;
                readLic.EndInvoke(result);
                // Clearing the flag lets the next GetLicense call evaluate again instead of
                // returning a PendingLicense.
                IsFirstCheckDone = false;
                Licensing.LicenseState.Initialize();
            }
        }

        /// <summary>
        /// Entry point that the component model's LicenseManager calls. Loading is raised first.
        /// While a check is running, IsFirstCheckDone is true and every caller immediately gets a
        /// PendingLicense with an empty key rather than starting a second evaluation.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type l, Object ll, bool boolParam)
        {
            Licensing.LicenseState.Loading = true;
            if (IsFirstCheckDone) return new PendingLicense(this, "");
            IsFirstCheckDone = true;
            if (ReadExpectedStamp() != ExpectedStamp)
            {
                GetLicenseDelegate m = new GetLicenseDelegate(GetLicenseSynchronized);
                // BeginInvoke runs GetLicenseSynchronized on a thread-pool thread, and delegate
                // BeginInvoke works only on .NET Framework. The flag stays set until
                // OnLicenseCompleted clears it, so callers in the meantime see PendingLicense.
                m.BeginInvoke(context, l, ll, boolParam, new AsyncCallback(OnLicenseCompleted), null);
                return new PendingLicense(this, "");
            }
            // The inline path calls EvaluateLicense without taking CachedObjectA, then clears the
            // flag and initializes state itself.
            License ret = EvaluateLicense(context, l, ll, boolParam, false, false, false, "", "", null, false, false, false);
            IsFirstCheckDone = false;
            Licensing.LicenseState.Initialize();
            return ret;
        }

        /// <summary>
        /// One-time static check. IsSecondCheckDone is set before the lock is taken, so the
        /// evaluation runs at most once per process even when it fails. It evaluates with a fresh
        /// provider, a null context and the provider type as the license target.
        /// </summary>
        internal static void EnsureLicensed()
        {
            if (!IsSecondCheckDone)
            {
                IsSecondCheckDone = true;
                lock (CachedObjectA)
                {
                    (new ActivationLicenseProvider()).EvaluateLicense(null, typeof(ActivationLicenseProvider), true, true, false, false, false, "", "", null, false, false, false);
                    Licensing.LicenseState.Initialize();
                }
            }
        }

        /// <summary>
        /// Builds the configuration file path under a Licenses folder next to the library. For
        /// example, with directory C:\App, assembly name Lic and value x, the result is
        /// C:\App\Licenses\Lic-Configuration-x.
        /// </summary>
        internal static string BuildLicenseFilePath(string value)
        {
            var an = GetLicenseDirectory(LicenseManager.CurrentContext);
            return string.Format("{0}\\Licenses\\{1}", an, typeof(ILLicenseModule).Assembly.GetName().Name + "-Configuration-" + value);
        }

        /// <summary>
        /// Same file name as BuildLicenseFilePath, but placed in the user's temp folder instead of
        /// beside the library.
        /// </summary>
        internal static string GetTempFilePath(string value)
        {
            return string.Format("{0}\\{1}", Path.GetTempPath(), typeof(ILLicenseModule).Assembly.GetName().Name + "-Configuration-" + value);
        }

        /// <summary>
        /// Returns the MD5 digest as 32 uppercase hex characters with the dashes removed, for
        /// example 900150983CD24FB0D6963F7D28E17F72 for "abc". Null or empty input returns an empty
        /// string without hashing. Encoding.Default is the machine's ANSI code page on .NET
        /// Framework, so non-ASCII text can hash differently on machines with different code pages.
        /// </summary>
        internal static string ComputeMd5Hex(string value)
        {
            if (value == null || value.Length == 0)
            {
                return string.Empty;
            }
            MD5 mD = new MD5CryptoServiceProvider();
            byte[] instr = System.Text.Encoding.Default.GetBytes(value);
            byte[] result = mD.ComputeHash(instr);
            return BitConverter.ToString(result).Replace("-", "");
        }

        /// <summary>
        /// Finds the folder of the assembly that holds ILLicenseModule. At design time the
        /// context's ITypeResolutionService supplies the path. Otherwise it uses the CodeBase, or
        /// the module path when the CodeBase is not a local file URI.
        /// </summary>
        internal static string GetLicenseDirectory(LicenseContext context)
        {
            string text = null;
            if (context != null)
            {
                // Runtime contexts usually offer no ITypeResolutionService, so GetService returns
                // null and the code falls through to the CodeBase lookup.
                ITypeResolutionService typeResolutionService = (ITypeResolutionService)((context == null) ? context : context.GetService(typeof(ITypeResolutionService)));
                if (typeResolutionService != null)
                {
                    text = Path.GetDirectoryName(typeResolutionService.GetPathOfAssembly(typeof(ILLicenseModule).Assembly.GetName()));
                }
            }
            if (text != null)
            {
                return text;
            }
            text = typeof(ILLicenseModule).Assembly.CodeBase;
            if (text.StartsWith("file:///"))
            {
                text = text.Replace("file:///", "");
            }
            else
            {
                text = typeof(ILLicenseModule).Module.FullyQualifiedName;
            }
            return Path.GetDirectoryName(text);
        }

        /// <summary>
        /// Resets the generator. The seed fills the first state word and fixed constants fill the
        /// other three, so the same seed always reproduces the same sequence. Call this before any
        /// of the Next methods.
        /// </summary>
        internal void SeedRandom(int seed)
        {
            StateSeedA = (uint)seed;
            StateSeedB = MixConstantA;
            StateSeedC = MixConstantB;
            StateSeedD = MixConstantC;
        }

        /// <summary>
        /// Advances the xorshift128 state one step and returns a value from 0 through int.MaxValue
        /// minus 1.
        /// </summary>
        internal int NextInt()
        {
            // Shift binds tighter than XOR in C#, so this is a ^ (a << 11), the standard xorshift
            // temporary.
            uint num = StateSeedA ^ StateSeedA << 11;
            StateSeedA = StateSeedB;
            StateSeedB = StateSeedC;
            StateSeedC = StateSeedD;
            StateSeedD = StateSeedD ^ StateSeedD >> 19 ^ (num ^ num >> 8);
            uint num2 = StateSeedD & 2147483647u;
            // The all-ones 31-bit value is rejected and drawn again, which keeps int.MaxValue out
            // of the result.
            if (num2 == 2147483647u)
            {
                return NextInt();
            }
            return (int)num2;
        }

        /// <summary>
        /// Draws one step, masks it to 31 bits, scales it by HighScaleFactor and then by maxValue,
        /// and truncates toward zero. A maxValue of 0 returns 0, and a negative maxValue throws
        /// before the state advances.
        /// </summary>
        internal int NextIntBelow(int maxValue)
        {
            if (maxValue < 0)
            {
                throw new Exception("The 'maxValue' argument to the Next() method can NOT be less than zero. You passed " + maxValue.ToString() + ".");
            }
            uint num = StateSeedA ^ StateSeedA << 11;
            StateSeedA = StateSeedB;
            StateSeedB = StateSeedC;
            StateSeedC = StateSeedD;
            // The uint is cast to int and masked with int.MaxValue, so the sign bit is dropped and
            // the product is never negative.
            return (int)(HighScaleFactor * (int.MaxValue & (int)(StateSeedD = StateSeedD ^ StateSeedD >> 19 ^ (num ^ num >> 8))) * maxValue);
        }

        /// <summary>
        /// Wraps NextIntBetween and returns maxValue whenever the scaled result falls outside the
        /// inclusive bounds.
        /// </summary>
        internal int NextIntInRange(int minValue, int maxValue)
        {
            int num = NextIntBetween(minValue, maxValue);
            if (num < minValue || num > maxValue)
            {
                return maxValue;
            }
            return num;
        }

        /// <summary>
        /// Scales one xorshift step into the span between minValue and maxValue. A minValue greater
        /// than maxValue throws before the state advances.
        /// </summary>
        private int NextIntBetween(int minValue, int maxValue)
        {
            if (minValue > maxValue)
            {
                throw new Exception("Min value must be smaller than Max value.");
            }
            uint num = StateSeedA ^ StateSeedA << 11;
            StateSeedA = StateSeedB;
            StateSeedB = StateSeedC;
            StateSeedC = StateSeedD;
            int num2 = maxValue - minValue;
            // The subtraction overflows to a negative number when the span exceeds int.MaxValue.
            // For example, min -2000000000 and max 2000000000 give a span of 4000000000, which
            // wraps negative.
            if (num2 < 0)
            {
                // For wide spans the difference is recomputed in long, and the full unsigned
                // 32-bit word is scaled by LowScaleFactor rather than masking it to 31 bits.
                return (int)((long)minValue + (int)(LowScaleFactor * (StateSeedD = StateSeedD ^ StateSeedD >> 19 ^ (num ^ num >> 8)) * (maxValue - (long)minValue)));
            }
            return minValue + (int)(HighScaleFactor * (int.MaxValue & (int)(StateSeedD = StateSeedD ^ StateSeedD >> 19 ^ (num ^ num >> 8))) * num2);
        }

        /// <summary>
        /// Returns the masked 31-bit step multiplied by HighScaleFactor.
        /// </summary>
        internal double NextDouble()
        {
            uint num = StateSeedA ^ StateSeedA << 11;
            StateSeedA = StateSeedB;
            StateSeedB = StateSeedC;
            StateSeedC = StateSeedD;
            return HighScaleFactor * (int.MaxValue & (int)(StateSeedD = StateSeedD ^ StateSeedD >> 19 ^ (num ^ num >> 8)));
        }

        /// <summary>
        /// Fills the buffer with generator output, four little-endian bytes per step. It works on
        /// local copies of the four state words and writes them back at the end, so the next call
        /// continues the same sequence. A null buffer throws on its Length.
        /// </summary>
        internal void FillRandomBytes(byte[] buffer)
        {
            uint num = StateSeedA;
            uint num2 = StateSeedB;
            uint num3 = StateSeedC;
            uint num4 = StateSeedD;
           
            int i;
            // Runs while at least four bytes remain. An empty buffer skips both this loop and the
            // tail, so the state is unchanged.
            for (i = 0; i < buffer.Length - 3; )
            {
                var u = num ^ num << 11;
                num = num2;
                num2 = num3;
                num3 = num4;
                num4 ^= num4 >> 19 ^ (u ^ u >> 8);
                buffer[i++] = (byte)num4;
                buffer[i++] = (byte)(num4 >> 8);
                buffer[i++] = (byte)(num4 >> 16);
                buffer[i++] = (byte)(num4 >> 24);
            }
            // Handles 1 to 3 leftover bytes with one more step. For a six-byte buffer, the loop
            // writes bytes 0–3, this step writes bytes 4 and 5, and its top two bytes are
            // discarded.
            if (i < buffer.Length)
            {
                var u2 = num ^ num << 11;
                num = num2;
                num2 = num3;
                num3 = num4;
                num4 ^= num4 >> 19 ^ (u2 ^ u2 >> 8);
                buffer[i++] = (byte)num4;
                if (i < buffer.Length)
                {
                    buffer[i++] = (byte)(num4 >> 8);
                    if (i < buffer.Length)
                    {
                        buffer[i++] = (byte)(num4 >> 16);
                        if (i < buffer.Length)
                        {
                            buffer[i] = (byte)(num4 >> 24);
                        }
                    }
                }
            }
            StateSeedA = num; StateSeedB = num2; StateSeedC = num3; StateSeedD = num4;
        }

        /// <summary>
        /// Returns the raw 32-bit state word after one step, covering the full uint range.
        /// </summary>
        internal uint NextUInt()
        {
            uint num = StateSeedA ^ StateSeedA << 11;
            StateSeedA = StateSeedB;
            StateSeedB = StateSeedC;
            StateSeedC = StateSeedD;
            return StateSeedD ^= StateSeedD >> 19 ^ (num ^ num >> 8);
        }

        /// <summary>
        /// Like NextInt but without the rejection step, so int.MaxValue can be returned.
        /// </summary>
        internal int NextNonNegativeInt()
        {
            uint num = StateSeedA ^ StateSeedA << 11;
            StateSeedA = StateSeedB;
            StateSeedB = StateSeedC;
            StateSeedC = StateSeedD;
            return int.MaxValue & (int)(StateSeedD = StateSeedD ^ StateSeedD >> 19 ^ (num ^ num >> 8));
        }

        /// <summary>
        /// Hands out the bits of one cached word, kept in StateSeedE, before drawing another. The
        /// mask starts at HighBitMask and moves right one bit per call. When it reaches 1, a new
        /// word is drawn and the mask resets. The result is true when the tested bit is zero.
        /// </summary>
        internal bool NextBit()
        {
            if (bitMask == 1u)
            {
                uint num = StateSeedA ^ StateSeedA << 11;
                StateSeedA = StateSeedB;
                StateSeedB = StateSeedC;
                StateSeedC = StateSeedD;
                StateSeedE = (StateSeedD ^= StateSeedD >> 19 ^ (num ^ num >> 8));
                bitMask = HighBitMask;
                return (StateSeedE & bitMask) == 0u;
            }
            // The mask is shifted before testing, so the bit at HighBitMask itself is tested only
            // on the call that refills the word.
            return (StateSeedE & (bitMask >>= 1)) == 0u;
        }

        private void NoOp()
        {
        }

        #endregion
        #region display methods implementation
        /// <summary>
        /// Timer handler. File-time units are 100 ns, so 10000000 units is one second. If this tick
        /// arrives less than a second after the previous one, or the clock has moved back by less
        /// than a second, the process is terminated with exit code 1.
        /// </summary>
        static void OnClockTick(object data, ElapsedEventArgs e)
        {
            if (Math.Abs(DateTime.Now.ToFileTimeUtc() - LastValidationTime.ToFileTimeUtc()) < 10000000)
            {
                TerminateProcess(GetCurrentProcess(), 1);
            }
            LastValidationTime = DateTime.Now;
        }

        /// <summary>
        /// Compares length bytes of s1 starting at s1offset with s2 starting at s2offset. When
        /// either range runs past its array, it returns false instead of throwing. A length of 0
        /// within bounds returns true.
        /// </summary>
        private static bool BytesEqualAt(byte[] s1, byte[] s2, int s1offset, int s2offset, int length)
        {
            if (s1offset + length > s1.Length || s2offset + length > s2.Length)
            {
                return false;
            }
            for (int i = 0; i < length; i++)
            {
                if (s1[s1offset + i] != s2[s2offset + i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Notice for the expired outcome. The message is shown only when AllowPatch is set, using
        /// the text in mLic.Phone. When BringToFront is set, a reactivation timer starts and the
        /// main window is disabled before the message. After the message box closes, the process is
        /// terminated, whether or not a message was shown.
        /// </summary>
        private static void ShowExpiredNotice(KeyVerifier mLic)
        {
            if (mLic.AllowPatch)
            {
                string boPopupMsg = mLic.Phone;
                if (mLic.BringToFront)
                {
                    // The first tick comes after 90000 ms and the rest every 30000 ms. Keeping the
                    // timer in a static field keeps it reachable, which stops
                    // System.Threading.Timer from being garbage-collected.
                    ReactivationTimer.timer = new System.Threading.Timer(new ReactivationTimer().Tick, null, 90000, 30000);
                    try
                    {
                        // When the process has no main window, MainWindowHandle is zero, and any
                        // exception from the native call is swallowed.
                        EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch
                    {
                    }
                }
                // ShowMessage blocks until the message is dismissed, so termination below waits
                // for the user.
                ShowMessage(boPopupMsg);
            }
            if (mLic.BringToFront)
            {
                try
                {
                    TerminateProcess(GetCurrentProcess(), 1);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same sequence as ShowExpiredNotice, but gated by AllowBeta, using the text in
        /// mLic.Address. The activation path calls it for the not-matching-machine outcomes.
        /// </summary>
        private static void ShowInvalidNotice(KeyVerifier mLic)
        {
            if (mLic.AllowBeta)
            {
                string boCheckPopupMsg = mLic.Address;
                if (mLic.BringToFront)
                {
                    ReactivationTimer.timer = new System.Threading.Timer(new ReactivationTimer().Tick, null, 90000, 30000);
                    try
                    {
                        EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch
                    {
                    }
                }
                ShowMessage(boCheckPopupMsg);
            }
            if (mLic.BringToFront)
            {
                try
                {
                    TerminateProcess(GetCurrentProcess(), 1);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Online activation round trip. It sends a random 8-byte nonce, the UTF-16 fingerprint and
        /// the encrypted payload, then decrypts the reply with Key and IV and passes it to
        /// mLic2.TryVerify. It accepts the reply only when the nonce comes back. Every failure sets
        /// _lic, shows the matching notice and returns false, and any exception counts as expired.
        /// On success it replaces ActiveLicense.current and starts its validation timer.
        /// </summary>
        private static bool TryValidateLicense(byte[] Key, byte[] IV, byte[] encrypted, KeyVerifier mLic, KeyVerifier mLic2, ref LicenseMode _lic)
        {
            try
            {
                RandomNumberGenerator rng = RandomNumberGenerator.Create();
                byte[] rand = new byte[8];
                rng.GetBytes(rand);
                UInt64 binSeed = BitConverter.ToUInt64(rand, 0);
                // Request layout: byte 0 is 0, bytes 1–8 are the nonce, byte 9 is the fingerprint
                // byte count, and bytes 10–13 are the payload length. The fingerprint follows from
                // byte 14, then the payload. A 29-character fingerprint (58 bytes) with a 32-byte
                // payload gives 14 + 58 + 32 = 104 bytes.
                byte[] Str_ConData = Encoding.Unicode.GetBytes(ComputeFingerprint(true, true, true, true, true, true));
                byte[] Len = BitConverter.GetBytes(encrypted.Length);
                byte[] plain = new byte[14 + Str_ConData.Length + encrypted.Length];
                plain[0] = (byte)0;
                Array.Copy(rand, 0, plain, 1, 8);
                // Convert.ToByte throws OverflowException when the fingerprint exceeds 255 bytes,
                // and the outer catch turns that into the expired outcome.
                plain[9] = Convert.ToByte(Str_ConData.Length);
                Array.Copy(Len, 0, plain, 10, 4);
                Array.Copy(Str_ConData, 0, plain, 14, Str_ConData.Length);
                Array.Copy(encrypted, 0, plain, 14 + Str_ConData.Length, encrypted.Length);
                ActivationClient client = new ActivationClient(mLic.Edition);
                byte[] response = client.Activate2(plain);
                // A reply whose first byte is 1 means the machine does not match. It is tested
                // before the empty-reply case, which is treated as expired.
                if (response != null && response.Length > 0 && response[0] == (byte)1)
                {
                    _lic = LicenseMode.License_NOT_MATCH_MACHINE;
                    ShowInvalidNotice(mLic2);
                    return false;
                }
                if (response == null || response.Length == 0)
                {
                    _lic = LicenseMode.License_EXPIRED;
                    ShowExpiredNotice(mLic2);
                    return false;
                }
                byte[] t = new byte[0];
                // RijndaelManaged defaults to a 128-bit block and PKCS7 padding. FlushFinalBlock
                // strips the padding, and bad padding throws CryptographicException, which ends in
                // the expired outcome.
                RijndaelManaged rijAlg = new RijndaelManaged();
                rijAlg.Mode = CipherMode.CBC;
                ICryptoTransform trans = rijAlg.CreateDecryptor((byte[])Key.Clone(), (byte[])IV.Clone());
                MemoryStream sss = new MemoryStream();
                CryptoStream csDecrypt = new CryptoStream(sss, trans, CryptoStreamMode.Write);
                csDecrypt.Write(response, 0, response.Length);
                csDecrypt.FlushFinalBlock();
                t = sss.ToArray();
                sss.Close();
                csDecrypt.Close();
                if (mLic2.TryVerify(t))
                {
                    var hd = t;
                    MemoryStream ms = new MemoryStream(hd);
                    BinaryReader reader = new BinaryReader(ms);
                    ms.Position = 0;
                    // The decrypted reply starts with a little-endian Int32 length and that many
                    // data bytes, and the rest is the seed block. For example, a 60-byte reply
                    // with length 20 leaves 60 - 4 - 20 = 36 seed bytes.
                    byte[] struche_data_part = reader.ReadBytes(reader.ReadInt32());
                    byte[] binSeedData = reader.ReadBytes((int)(ms.Length - 4 - struche_data_part.Length));
                    reader.Close();
                    // The seed block must start with a 0 marker. Any other marker, or an empty
                    // block, is reported as not matching the machine.
                    if (binSeedData.Length > 0 && binSeedData[0] == 0)
                    {
                        // Bytes 1–8 of the block must echo the nonce sent in this request, so a
                        // reply made for a different request falls to the expired branch.
                        bool flag2 = BytesEqualAt(rand, binSeedData, 0, 1, 8);
                        if (flag2)
                        {
                            var guidBytes = new byte[16];
                            // Bytes 9–24 hold the instance GUID, 25–28 the verification period and
                            // 29–32 the validation interval in seconds. A block shorter than 33
                            // bytes throws here and is caught as expired.
                            Array.Copy(binSeedData, 9, guidBytes, 0, 16);
                            Guid instanceGuid = new Guid(guidBytes);
                            int verificationPeriod = BitConverter.ToInt32(binSeedData, 25);
                            int num = BitConverter.ToInt32(binSeedData, 29);
                            // The previous ActiveLicense is stopped before it is replaced, so only
                            // the new instance keeps validating.
                            if (ActiveLicense.current != null)
                            {
                                ActiveLicense.current.Stop();
                            }
                            ActiveLicense.current = new ActiveLicense(binSeed, Str_ConData, instanceGuid, verificationPeriod, mLic.Edition, num, mLic2);
                            // Both the due time and the period are num seconds in milliseconds.
                            // For example, 60 gives a first Validate after 60000 ms and then one
                            // every 60000 ms. With 0, Validate runs once, immediately.
                            ActiveLicense.current.timer = new System.Threading.Timer(ActiveLicense.current.Validate, null, num * 1000, num * 1000);
                            return true;
                        }
                        else
                        {
                            _lic = LicenseMode.License_EXPIRED;
                            ShowExpiredNotice(mLic2);
                            return false;
                        }
                    }
                    else
                    {
                        _lic = LicenseMode.License_NOT_MATCH_MACHINE;
                        ShowInvalidNotice(mLic2);
                        return false;
                    }
                }
                else
                {
                    _lic = LicenseMode.License_EXPIRED;
                    ShowExpiredNotice(mLic2);
                    return false;
                }
            }
            catch
            {
                _lic = LicenseMode.License_EXPIRED;
                ShowExpiredNotice(mLic2);
                return false;
            }
        }

        /// <summary>
        /// Checks the stored key against this machine's fingerprint, trying up to three fingerprint
        /// variants. Each of the six 4-character groups at offsets 0, 5, 10, 15, 20 and 25 is
        /// compared only when its flag is set. Each mismatch counts one error.
        /// </summary>
        private static bool IsLicenseKeyValid(int iLimit, KeyVerifier mLic)
        {
            string temp = ComputeFingerprint(mLic.LogUsage, mLic.AllowUpgrade, mLic.UseProxy, mLic.CheckOnline, mLic.AllowRetry, mLic.RequireKey);
            // Any fingerprint that is not exactly 29 characters rejects the key outright. A
            // ServerUrl shorter than 29 characters throws from Substring, and this method does not
            // catch it.
            if (temp.Length == 29)
            {
                int error_count = 0;
                // The group order follows the argument mapping into the fingerprint builders:
                // AllowRetry maps to the first group, then LogUsage, AllowUpgrade, UseProxy,
                // CheckOnline and RequireKey.
                if (mLic.AllowRetry && mLic.ServerUrl.Substring(0, 4) != temp.Substring(0, 4))
                {
                    error_count++;
                }

                if (mLic.LogUsage && mLic.ServerUrl.Substring(5, 4) != temp.Substring(5, 4))
                {
                    error_count++;
                }

                if (mLic.AllowUpgrade && mLic.ServerUrl.Substring(10, 4) != temp.Substring(10, 4))
                {
                    error_count++;
                }

                if (mLic.UseProxy && mLic.ServerUrl.Substring(15, 4) != temp.Substring(15, 4))
                {
                    error_count++;
                }

                if (mLic.CheckOnline && mLic.ServerUrl.Substring(20, 4) != temp.Substring(20, 4))
                {
                    error_count++;
                }

                if (mLic.RequireKey && mLic.ServerUrl.Substring(25, 4) != temp.Substring(25, 4))
                {
                    error_count++;
                }
                // Retries decides only whether to try another fingerprint variant. The final pass
                // or fail below uses iLimit.
                if ((mLic.Retries - error_count) < 0)
                {
                    // If this variant is not 29 characters long, error_count keeps the count from
                    // the previous variant.
                    temp = ComputeFingerprintFallback(mLic.LogUsage, mLic.AllowUpgrade, mLic.UseProxy, mLic.CheckOnline, mLic.AllowRetry, mLic.RequireKey);
                    if (temp.Length == 29)
                    {
                        error_count = 0;
                        if (mLic.AllowRetry && mLic.ServerUrl.Substring(0, 4) != temp.Substring(0, 4))
                        {
                            error_count++;
                        }

                        if (mLic.LogUsage && mLic.ServerUrl.Substring(5, 4) != temp.Substring(5, 4))
                        {
                            error_count++;
                        }

                        if (mLic.AllowUpgrade && mLic.ServerUrl.Substring(10, 4) != temp.Substring(10, 4))
                        {
                            error_count++;
                        }

                        if (mLic.UseProxy && mLic.ServerUrl.Substring(15, 4) != temp.Substring(15, 4))
                        {
                            error_count++;
                        }

                        if (mLic.CheckOnline && mLic.ServerUrl.Substring(20, 4) != temp.Substring(20, 4))
                        {
                            error_count++;
                        }

                        if (mLic.RequireKey && mLic.ServerUrl.Substring(25, 4) != temp.Substring(25, 4))
                        {
                            error_count++;
                        }
                    }
                    // For example, with Retries 1 and two mismatches, 1 - 2 < 0 triggers the
                    // fallback. If the fallback has one mismatch, 1 - 1 = 0 stops the chain here.
                    if ((mLic.Retries - error_count) < 0)
                    {
                        temp = ComputeFingerprintPrimary(mLic.LogUsage, mLic.AllowUpgrade, mLic.UseProxy, mLic.CheckOnline, mLic.AllowRetry, mLic.RequireKey);
                        if (temp.Length == 29)
                        {
                            error_count = 0;
                            if (mLic.AllowRetry && mLic.ServerUrl.Substring(0, 4) != temp.Substring(0, 4))
                            {
                                error_count++;
                            }

                            if (mLic.LogUsage && mLic.ServerUrl.Substring(5, 4) != temp.Substring(5, 4))
                            {
                                error_count++;
                            }

                            if (mLic.AllowUpgrade && mLic.ServerUrl.Substring(10, 4) != temp.Substring(10, 4))
                            {
                                error_count++;
                            }

                            if (mLic.UseProxy && mLic.ServerUrl.Substring(15, 4) != temp.Substring(15, 4))
                            {
                                error_count++;
                            }

                            if (mLic.CheckOnline && mLic.ServerUrl.Substring(20, 4) != temp.Substring(20, 4))
                            {
                                error_count++;
                            }

                            if (mLic.RequireKey && mLic.ServerUrl.Substring(25, 4) != temp.Substring(25, 4))
                            {
                                error_count++;
                            }
                        }
                    }
                }
                // The last computed error count is judged against iLimit. For example, iLimit 2
                // with one error gives 1 ≥ 0, so the key is accepted.
                if ((iLimit - error_count) < 0)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads one piece of assembly metadata, chosen by passing the attribute type, or
        /// AssemblyName for the simple name. An assembly without that attribute makes the [0] index
        /// throw, and the catch returns an empty string. An unrecognized type also returns an empty
        /// string.
        /// </summary>
        private string GetAssemblyAttribute(System.Reflection.Assembly _ass, Type result)
        {
            try
            {
                if (result == typeof(System.Reflection.AssemblyCompanyAttribute))
                {
                    System.Reflection.AssemblyCompanyAttribute str = (System.Reflection.AssemblyCompanyAttribute)(_ass.GetCustomAttributes(result, false)[0]);
                    return str.Company.ToString();
                }
                else if (result == typeof(System.Reflection.AssemblyCopyrightAttribute))
                {
                    System.Reflection.AssemblyCopyrightAttribute str = (System.Reflection.AssemblyCopyrightAttribute)(_ass.GetCustomAttributes(result, false)[0]);
                    return str.Copyright.ToString();
                }
                else if (result == typeof(System.Reflection.AssemblyDescriptionAttribute))
                {
                    System.Reflection.AssemblyDescriptionAttribute str = (System.Reflection.AssemblyDescriptionAttribute)(_ass.GetCustomAttributes(result, false)[0]);
                    return str.Description.ToString();
                }
                else if (result == typeof(System.Reflection.AssemblyProductAttribute))
                {
                    System.Reflection.AssemblyProductAttribute str = (System.Reflection.AssemblyProductAttribute)(_ass.GetCustomAttributes(result, false)[0]);
                    return str.Product.ToString();
                }
                else if (result == typeof(System.Reflection.AssemblyTitleAttribute))
                {
                    System.Reflection.AssemblyTitleAttribute str = (System.Reflection.AssemblyTitleAttribute)(_ass.GetCustomAttributes(result, false)[0]);
                    return str.Title.ToString();
                }
                else if (result == typeof(System.Reflection.AssemblyTrademarkAttribute))
                {
                    System.Reflection.AssemblyTrademarkAttribute str = (System.Reflection.AssemblyTrademarkAttribute)(_ass.GetCustomAttributes(result, false)[0]);
                    return str.Trademark.ToString();
                }
                else if (result == typeof(System.Reflection.AssemblyVersionAttribute))
                {
                    System.Version str = _ass.GetName().Version;
                    return str.ToString().Replace(".0.0", "").Replace(".0", "");
                }
                else if (result == typeof(System.Reflection.AssemblyName))
                {
                    return _ass.GetName().Name;
                }
            }
            catch
            {
                return "";
            }
            return "";
        }

        /// <summary>
        /// Scans every assembly loaded in the current AppDomain and returns true at the first one
        /// whose chosen metadata equals strSet exactly, with case-sensitive comparison. Assemblies
        /// without the attribute throw on the [0] index and are skipped by the empty catch.
        /// </summary>
        private bool HasAssemblyAttribute(Type result, string strSet)
        {
            Assembly[] assemblyList = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly ass in assemblyList)
            {
                try
                {
                    if (result == typeof(System.Reflection.AssemblyCompanyAttribute))
                    {
                        System.Reflection.AssemblyCompanyAttribute str = (System.Reflection.AssemblyCompanyAttribute)(ass.GetCustomAttributes(result, false)[0]);
                        if (str.Company.ToString() == strSet)
                        {
                            return true;
                        }
                    }
                    else if (result == typeof(System.Reflection.AssemblyCopyrightAttribute))
                    {
                        System.Reflection.AssemblyCopyrightAttribute str = (System.Reflection.AssemblyCopyrightAttribute)(ass.GetCustomAttributes(result, false)[0]);
                        if (str.Copyright.ToString() == strSet)
                        {
                            return true;
                        }
                    }
                    else if (result == typeof(System.Reflection.AssemblyDescriptionAttribute))
                    {
                        System.Reflection.AssemblyDescriptionAttribute str = (System.Reflection.AssemblyDescriptionAttribute)(ass.GetCustomAttributes(result, false)[0]);
                        if (str.Description.ToString() == strSet)
                        {
                            return true;
                        }
                    }
                    else if (result == typeof(System.Reflection.AssemblyProductAttribute))
                    {
                        System.Reflection.AssemblyProductAttribute str = (System.Reflection.AssemblyProductAttribute)(ass.GetCustomAttributes(result, false)[0]);
                        if (str.Product.ToString() == strSet)
                        {
                            return true;
                        }
                    }
                    else if (result == typeof(System.Reflection.AssemblyTitleAttribute))
                    {
                        System.Reflection.AssemblyTitleAttribute str = (System.Reflection.AssemblyTitleAttribute)(ass.GetCustomAttributes(result, false)[0]);
                        if (str.Title.ToString() == strSet)
                        {
                            return true;
                        }
                    }
                    else if (result == typeof(System.Reflection.AssemblyTrademarkAttribute))
                    {
                        System.Reflection.AssemblyTrademarkAttribute str = (System.Reflection.AssemblyTrademarkAttribute)(ass.GetCustomAttributes(result, false)[0]);
                        if (str.Trademark.ToString() == strSet)
                        {
                            return true;
                        }
                    }
                    else if (result == typeof(System.Reflection.AssemblyVersionAttribute))
                    {
                        System.Version str = ass.GetName().Version;
                        if (str.ToString().Replace(".0.0", "").Replace(".0", "") == strSet.Replace(".0.0", "").Replace(".0", ""))
                        {
                            return true;
                        }
                    }
                    else if (result == typeof(System.Reflection.AssemblyName) && ass.GetName().Name.ToString() == strSet)
                    {
                        return true;
                    }
                }
                catch
                {

                }
            }
            return false;
        }

        #endregion
        #region public methods implementation

        internal static bool IsBlocked()
        {
            return false;
        }
        /// <summary>
        /// Shows a message through the first route that works. First it looks for a type in this
        /// assembly marked with an attribute whose full name is Markers.DisplayAttribute. Then it
        /// falls back to a Windows Forms message box, and finally to LogMessage. Every exception is
        /// swallowed, so callers never see a failure.
        /// </summary>
        internal static void ShowMessage(string message)
        {
            try
            {
                try
                {
                    System.Type[] tlist = typeof(ActivationLicenseProvider).Assembly.GetTypes();
                    for (int i = 0; i < tlist.Length; i++)
                    {
                        foreach (object obj in tlist[i].GetCustomAttributes(false))
                        {
                            if (obj.GetType().FullName == "Markers.DisplayAttribute")
                            {
                                // A null target with InvokeMethod calls a static
                                // ShowMsgBox(string). Only the first marked type is used, and the
                                // method returns without showing the message box.
                                tlist[i].InvokeMember("ShowMsgBox", BindingFlags.InvokeMethod, null, null, new object[] { message });
                                return;
                            }
                        }
                    }
                }
                catch
                {

                }
                try
                {
                    System.Windows.Forms.MessageBox.Show(message);
                }
                catch
                {
                    // This branch runs only when MessageBox.Show throws. The message is wrapped in
                    // a browser alert script that skips pages whose path contains /Login.asmx.
                    LogMessage("if(document.location.pathname.indexOf('/Login.asmx')==-1) { alert('" + message + "');}");
                }
            }
            catch { }
        }

        internal static void LogMessage(string jsCode)
        {
        }

        /// <summary>
        /// Returns the path of the entry executable and caches it in ValidationKeyText after the
        /// first success. Any exception returns an empty string.
        /// </summary>
        private static string GetEntryLocation()
        {
            try
            {
                if (ValidationKeyText == null)
                {
                    System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();
                    if (assembly == null)
                    {
                        try
                        {
                            StringBuilder path = new StringBuilder(260);
                            // With no managed entry assembly, as in an unmanaged host,
                            // GetModuleFileName with a null module handle gives the host
                            // executable's path, read into a 260-character buffer.
                            GetModuleFileName(IntPtr.Zero, path, path.Capacity);
                            ValidationKeyText = Path.GetFullPath(path.ToString());
                        }
                        catch
                        {
                            string codeBase = assembly.EscapedCodeBase;
                            Uri uri = new Uri(codeBase);
                            if (uri.Scheme == System.Uri.UriSchemeFile)
                            {
                                ValidationKeyText = UriToLocalPath(codeBase);
                            }
                            else
                            {
                                ValidationKeyText = uri.ToString();
                            }
                        }
                    }
                    else
                    {
                        string codeBase = assembly.EscapedCodeBase;
                        Uri uri = new Uri(codeBase);
                        // File URIs become local paths through UriToLocalPath. Other schemes are
                        // returned as URI text.
                        if (uri.Scheme == System.Uri.UriSchemeFile)
                        {
                            ValidationKeyText = UriToLocalPath(codeBase);
                        }
                        else
                        {
                            ValidationKeyText = uri.ToString();
                        }
                    }
                }
                return ValidationKeyText;
            }
            catch
            {
                return "";
            }
        }

        internal static string UriToLocalPath(string path)
        {
            Uri aa = new Uri(path);
            string a2sk = aa.LocalPath + aa.Fragment;
            return a2sk;
        }

        #endregion
        #region fingerprint methods
        /// <summary>
        /// Builds a six-group fingerprint under the CachedObjectB lock. For each enabled source,
        /// the UTF-16 text is hashed with MD5, and bytes 3 and 11 are printed in hex. A disabled
        /// group hashes the fingerprint built so far and takes a different byte pair for each
        /// position, so it still depends on the groups before it.
        /// </summary>
        internal static string ComputeFingerprintFallback(bool lStControl, bool lStMainBoardSerial, bool lStProcessorId, bool lStDiskSerial, bool lStOperatingSystem, bool lStNetworkAccount)
        {
            lock (CachedObjectB)
            {
                string fingerprint = "";
                MD5 md5 = new MD5CryptoServiceProvider();
                if (lStOperatingSystem)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(ReadSystemHardwareId()));
                    // The "X" format does not pad with zeros. For example, 0x4F and 0x07 give
                    // "4F7", so a group can be 2 to 4 characters long. The 29-character total that
                    // IsLicenseKeyValid requires holds only when every printed byte is 0x10 or
                    // more.
                    fingerprint = hash[3].ToString("X");
                    fingerprint += hash[11].ToString("X") + "-";
                }
                else
                {
                    // When the first source is disabled, the group is the fixed text 0000 and no
                    // hashing is done.
                    fingerprint = "0000-";
                }
                if (lStControl)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(ReadFallbackHardwareId()));
                    fingerprint += hash[3].ToString("X");
                    fingerprint += hash[11].ToString("X") + "-";
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += hash[6].ToString("X");
                    fingerprint += hash[7].ToString("X") + "-";
                }
                if (lStMainBoardSerial)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(ReadAdapterMacAddress()));
                    fingerprint += hash[3].ToString("X");
                    fingerprint += hash[11].ToString("X") + "-";
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += hash[15].ToString("X");
                    fingerprint += hash[7].ToString("X") + "-";
                }
                if (lStProcessorId)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(ReadPrimaryHardwareId()));
                    fingerprint += hash[3].ToString("X");
                    fingerprint += hash[11].ToString("X") + "-";
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += hash[2].ToString("X");
                    fingerprint += hash[14].ToString("X") + "-";
                }
                if (lStDiskSerial)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(ReadSecondaryHardwareId()));
                    fingerprint += hash[3].ToString("X");
                    fingerprint += hash[11].ToString("X") + "-";
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += hash[1].ToString("X");
                    fingerprint += hash[9].ToString("X") + "-";
                }
                if (lStNetworkAccount)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(ReadBoardSerialNumber()));
                    fingerprint += hash[3].ToString("X");
                    // The last group has no trailing dash. Six groups of 4 characters plus 5
                    // separators make up the 29 characters.
                    fingerprint += hash[11].ToString("X");
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += hash[6].ToString("X");
                    fingerprint += hash[8].ToString("X");
                }
                return fingerprint;
            }
        }
        /// <summary>
        /// GetFingerprint chooses ComputeFingerprintFallback only when this returns "MacAddress".
        /// For any other text it uses ComputeFingerprint.
        /// </summary>
        internal static string GetFingerprintMode()
        {
            return "a1b1c1d1e1f1g1h1i1j1k1l1m1n1o1p1q1r1s1t1u1v1w1x1y1z2p";
        }
        internal static string GetFingerprint(bool lStControl, bool lStMainBoardSerial, bool lStProcessorId, bool lStDiskSerial, bool lStOperatingSystem, bool lStNetworkAccount)
        {
            if (GetFingerprintMode() == "MacAddress")
            {
                return ComputeFingerprintFallback(lStControl, lStMainBoardSerial, lStProcessorId, lStDiskSerial, lStOperatingSystem, lStNetworkAccount);
            }
            else
            {
                return ComputeFingerprint(lStControl, lStMainBoardSerial, lStProcessorId, lStDiskSerial, lStOperatingSystem, lStNetworkAccount);
            }
        }
        /// <summary>
        /// Same layout and byte choices as ComputeFingerprintFallback. The only difference is the
        /// fifth group, which hashes ReadDiskDeviceName instead of ReadSecondaryHardwareId, so the
        /// two results can differ only in that group.
        /// </summary>
        internal static string ComputeFingerprintPrimary(bool lStControl, bool lStMainBoardSerial, bool lStProcessorId, bool lStDiskSerial, bool lStOperatingSystem, bool lStNetworkAccount)
        {
            lock (CachedObjectB)
            {
                string fingerprint = "";
                MD5 md5 = new MD5CryptoServiceProvider();
                if (lStOperatingSystem)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(ReadSystemHardwareId()));
                    fingerprint = hash[3].ToString("X");
                    fingerprint += hash[11].ToString("X") + "-";
                }
                else
                {
                    fingerprint = "0000-";
                }
                if (lStControl)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(ReadFallbackHardwareId()));
                    fingerprint += hash[3].ToString("X");
                    fingerprint += hash[11].ToString("X") + "-";
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += hash[6].ToString("X");
                    fingerprint += hash[7].ToString("X") + "-";
                }
                if (lStMainBoardSerial)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(ReadAdapterMacAddress()));
                    fingerprint += hash[3].ToString("X");
                    fingerprint += hash[11].ToString("X") + "-";
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += hash[15].ToString("X");
                    fingerprint += hash[7].ToString("X") + "-";
                }
                if (lStProcessorId)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(ReadPrimaryHardwareId()));
                    fingerprint += hash[3].ToString("X");
                    fingerprint += hash[11].ToString("X") + "-";
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += hash[2].ToString("X");
                    fingerprint += hash[14].ToString("X") + "-";
                }
                if (lStDiskSerial)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(ReadDiskDeviceName()));
                    fingerprint += hash[3].ToString("X");
                    fingerprint += hash[11].ToString("X") + "-";
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += hash[1].ToString("X");
                    fingerprint += hash[9].ToString("X") + "-";
                }
                if (lStNetworkAccount)
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(ReadBoardSerialNumber()));
                    fingerprint += hash[3].ToString("X");
                    fingerprint += hash[11].ToString("X");
                }
                else
                {
                    byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(fingerprint));
                    fingerprint += hash[6].ToString("X");
                    fingerprint += hash[8].ToString("X");
                }
                return fingerprint;
            }
        }
        #endregion
    }
}
