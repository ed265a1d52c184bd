/*
 * Runs the component licensing check for the library and supplies the helpers it relies on: a
 * reentrancy-guarded GetLicense entry point, path and MD5 helpers, a four-word xorshift random
 * generator, machine-bound key builders, a server round trip that validates a license and starts a
 * heartbeat, and failure handlers that show a message and may end the process. GetLicense,
 * InitializeStatics and the async callback all funnel into XRe while holding LicenseLock, then
 * call LicenseState.LicenseStatus.ScanAndNotify so listeners see the outcome. The generator
 * methods share the rngState fields, so each call advances the same sequence. The key builders
 * share KeyLock and produce six four-character slices that IsKeyAcceptable compares against
 * settings.ProductId.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Management;
using System.Reflection;
using ProcessMemory;

namespace Licensing3
{
    internal partial class LicenseKeyProvider : System.ComponentModel.LicenseProvider
    {
        /// <summary>
        /// Thread-pool target for the asynchronous branch of GetLicense; taking LicenseLock keeps
        /// this XRe call from overlapping the one in InitializeStatics or the cleanup in
        /// EndLicenseRequest.
        /// </summary>
        private System.ComponentModel.License GetLicenseSynchronized(System.ComponentModel.LicenseContext context,
                System.Type type, object instance, bool allowExceptions)
        {
            lock (LicenseLock)
            {
                // Passes the same fixed flag set and empty strings as the synchronous branch of
                // GetLicense, so both branches ask XRe for the same kind of check.
                return XRe(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
            }
        }

        /// <summary>
        /// Returns the static expectedToken unchanged; GetLicense compares this result with the
        /// field itself to choose between its asynchronous and synchronous branches.
        /// </summary>
        private static int GetExpectedCode()
        {
            return expectedToken;
        }

        /// <summary>
        /// AsyncCallback for the BeginInvoke in GetLicense; it runs on a thread-pool thread once
        /// GetLicenseSynchronized returns, and it must run for the initialized guard to be cleared.
        /// </summary>
        private void EndLicenseRequest(IAsyncResult ar)
        {
            lock (LicenseLock)
            {
                // The IAsyncResult handed to a delegate callback is a remoting AsyncResult, and
                // this cast is the only way to get back the delegate instance that began the call.
                System.Runtime.Remoting.Messaging.AsyncResult ar2 = (System.Runtime.Remoting.Messaging.AsyncResult)ar;
                LicenseDelegate licenseDelegate = (LicenseDelegate)ar2.AsyncDelegate;
                // EndInvoke completes the BeginInvoke pairing; any exception thrown inside XRe on
                // the worker thread is rethrown here.
                licenseDelegate.EndInvoke(ar);
                // Clears the reentrancy guard only after the background check has finished, so
                // GetLicense calls made in the meantime keep getting the placeholder license.
                initialized = false;
                LicenseState.LicenseStatus.ScanAndNotify();
            }
        }

        /// <summary>
        /// Checks are serialized through the initialized flag: the first caller runs the check and
        /// later callers get a placeholder ProviderLicense until the flag is cleared. The
        /// synchronous branch returns what XRe returned. The asynchronous branch returns the
        /// placeholder at once and leaves the result to EndLicenseRequest.
        /// </summary>
        public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
        {
            // Marks the shared status as failed before any check runs, so the status stays failed
            // unless XRe or ScanAndNotify later changes it.
            LicenseState.LicenseStatus.isFailed = true;
            // A check is already running, for example a nested call during XRe or a background
            // request still in flight, so no second check starts and a placeholder with an empty
            // key is returned.
            if (initialized)
            {
                return new ProviderLicense(this, "");
            }
            // Set before the check runs and cleared after it, which is what makes the guard above
            // work; this is a plain field, not an interlocked flag.
            initialized = true;

            if (GetExpectedCode() != expectedToken)
            {
                LicenseDelegate caller = new LicenseDelegate(GetLicenseSynchronized);
                // Starts GetLicenseSynchronized through delegate BeginInvoke, a .NET Framework
                // asynchronous delegate call, with EndLicenseRequest registered to clear the guard
                // and notify when it completes.
                caller.BeginInvoke(context, type, instance, allowExceptions, new AsyncCallback(EndLicenseRequest), null);

                return new ProviderLicense(this, "");
            }
            else
            {
                // Runs outside LicenseLock, unlike the asynchronous branch and InitializeStatics,
                // and reuses the same argument set as GetLicenseSynchronized.
                System.ComponentModel.License license = XRe(context, type, instance, allowExceptions, false,
                    false, false, "", "", null, false, false, false);
                // Reset before notifying, so a listener that calls GetLicense from ScanAndNotify
                // starts a fresh check instead of getting the placeholder.
                initialized = false;
                LicenseState.LicenseStatus.ScanAndNotify();

                return license;
            }
        }


        /// <summary>
        /// One-time static setup: it runs a check with no license context, the provider type and a
        /// boxed true as the instance, then notifies listeners.
        /// </summary>
        internal static void InitializeStatics()
        {
            if (!isInitialized)
            {
                // The flag is set before the lock is taken, so a second caller returns at once
                // even while the first is still inside XRe.
                isInitialized = true;

                lock (LicenseLock)
                {
                    new LicenseKeyProvider().XRe(null, typeof(LicenseKeyProvider), (object)true, true, false, false, false, "", "", null, false, false, false);
                    LicenseState.LicenseStatus.ScanAndNotify();
                }
            }
        }

        /// <summary>
        /// Formats a path string from the licensed assembly's directory and a file-name part, which
        /// is the assembly's simple name, a stored suffix and ss in that order; the layout comes
        /// from the stored format string.
        /// </summary>
        internal static string BuildLicensePath(string ss)
        {
            // The directory is resolved through the current LicenseManager context, so at design
            // time it can be the path reported by the designer's type resolution service instead
            // of the load location.
            string s = GetAssemblyDirectory(System.ComponentModel.LicenseManager.CurrentContext);
            return String.Format(ProcessMemoryHelper.LoadDecryptedString(0), s, typeof(ILLicenseModule).Assembly.GetName().Name + ProcessMemoryHelper.LoadDecryptedString(26) + ss);
        }

        /// <summary>
        /// Works like BuildLicensePath, but the directory comes from Path.GetTempPath and the
        /// format and suffix strings come from other stored entries.
        /// </summary>
        internal static string BuildTempLicensePath(string ss)
        {
            return String.Format(ProcessMemoryHelper.LoadDecryptedString(32), System.IO.Path.GetTempPath(), typeof(ILLicenseModule).Assembly.GetName().Name + ProcessMemoryHelper.LoadDecryptedString(58) + ss);
        }

        // Get MD5 hex from string
        internal static string ComputeMd5Hex(string ss)
        {
            // Null and empty input both give string.Empty without hashing. Otherwise the text is
            // encoded with Encoding.Default, which on .NET Framework is the system ANSI code page,
            // so non-ASCII input can hash differently on machines set to different code pages.
            if ((ss == null) || (ss.Length == 0))
            {
                return string.Empty;
            }
            else
            {
                System.Security.Cryptography.MD5 md5Service = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] bTemp = System.Text.Encoding.Default.GetBytes(ss);
                byte[] bTemp1 = md5Service.ComputeHash(bTemp);
                // BitConverter.ToString yields uppercase two-digit hex pairs joined by hyphens (16
                // bytes give 47 characters); every occurrence of the stored string is then removed
                // from that text.
                return BitConverter.ToString(bTemp1).Replace(ProcessMemoryHelper.LoadDecryptedString(64), "");
            }
        }


        // Get directory of the licensed assembly
        internal static string GetAssemblyDirectory(System.ComponentModel.LicenseContext context)
        {
            // Starts as null so the fallback below runs whenever the context is missing or has no
            // type resolution service.
            string workingDirectory = null;

            if (context != null)
            {
                // Only a design-time context usually provides ITypeResolutionService; at run time
                // GetService returns null here and the CodeBase fallback is used.
                System.ComponentModel.Design.ITypeResolutionService ts = (System.ComponentModel.Design.ITypeResolutionService)context.GetService(typeof(System.ComponentModel.Design.ITypeResolutionService));
                if (ts != null)
                {
                    workingDirectory = System.IO.Path.GetDirectoryName(ts.GetPathOfAssembly(typeof(ILLicenseModule).Assembly.GetName()));
                }
            }

            if (workingDirectory != null)
            {
                return workingDirectory;
            }
            else
            {
                // CodeBase is a URI-form location. When it starts with the stored prefix, a stored
                // string is stripped to leave a file path; otherwise the module's
                // FullyQualifiedName is used, which is already a file-system path.
                workingDirectory = typeof(ILLicenseModule).Assembly.CodeBase;

                if (workingDirectory.StartsWith(ProcessMemoryHelper.LoadDecryptedString(70)))
                {
                    workingDirectory = workingDirectory.Replace(ProcessMemoryHelper.LoadDecryptedString(90), "");
                }
                else
                {
                    workingDirectory = typeof(ILLicenseModule).Module.FullyQualifiedName;
                }

                // Both branches end with a full file path, so taking its directory gives the
                // folder that holds the licensed assembly.
                return System.IO.Path.GetDirectoryName(workingDirectory);
            }
        }

        //
        // Summary:
        //     Seeds the generator state.
        internal void SeedGenerator(int seed)
        {
            // Only the first state word depends on the seed; the other three come from the
            // initialSeed fields, so equal seeds replay equal sequences, and a zero seed still
            // leaves the combined state nonzero whenever one of those fields is nonzero.
            rngStateA = (uint)seed;
            rngStateB = (uint)initialSeedB;
            rngStateC = (uint)initialSeedC;
            rngStateD = (uint)initialSeedD;
        }

        //
        // Summary:
        //     Generates a random number on the range [0,0x7fffffff).
        internal int NextInt()
        {
            // One xorshift128 step: the oldest word is mixed with shifts 11 and 8, the state
            // window slides by one word, and the new last word combines itself shifted by 19 with
            // the mixed value.
            uint x = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB; rngStateB = rngStateC; rngStateC = rngStateD;

            rngStateD = rngStateD ^ (rngStateD >> 19) ^ (x ^ (x >> 8));
            // Masking keeps the low 31 bits. When the result equals 0x7fffffff, the method
            // recurses and draws again, which makes the upper bound exclusive.
            uint ret = 0x7fffffff & rngStateD;
            if (ret == 0x7fffffff)
            {
                return NextInt();
            }
            else
            {
                return (int)ret;
            }

        }

        //
        // Summary:
        //     Generates a random number between 0 and the given max.
        //
        // Parameters:
        //   max:
        //     Max random number.
        //
        // Returns:
        //     A random number.
        internal int NextIntBelow(int max)
        {
            // A negative max throws before the state advances, so a rejected call does not consume
            // a value from the sequence.
            if (max < 0)
            {
                throw new Exception(ProcessMemoryHelper.LoadDecryptedString(110)
                          + max.ToString() + ProcessMemoryHelper.LoadDecryptedString(136));
            }

            uint x = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB; rngStateB = rngStateC; rngStateC = rngStateD;

            // The step result is assigned back to rngStateD inside the expression. Its low 31 bits
            // are scaled by inverseIntMax and then by max, and the cast to int truncates toward
            // zero. The 0x7fffffff value is not redrawn here as it is in NextInt.
            return (int)(inverseIntMax * (int)((rngStateD = rngStateD ^ (rngStateD >> 19) ^ x ^ (x >> 8)) & 0x7fffffff) * max);
        }

        //
        // Summary:
        //     Generates a random number between the bounds of the given min and max.
        //
        // Returns:
        //     A random number.
        internal int NextIntInRange(int min, int max)
        {
            // Any value outside min..max, for example one produced through the overflow branch of
            // NextIntRangeCore, is replaced by max instead of being redrawn.
            int value = NextIntRangeCore(min, max);
            if (value >= min && value <= max)
            {
                return value;
            }
            else
            {
                return max;
            }
        }

        /// <summary>
        /// Generates a random number between the bounds of the given min and max.
        /// </summary>
        /// <param name="min"> smallest number in resulting number</param>
        /// <param name="max"> largest possible value in the generated number </param>
        /// <returns> A random number in the given min and max bounds. </returns>
        private int NextIntRangeCore(int min, int max)
        {
            // Throws when min is greater than max, before the state advances. When min equals max,
            // the span is 0 and the result is min.
            if (min > max)
            {
                throw new Exception(ProcessMemoryHelper.LoadDecryptedString(188));
            }

            uint x = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB; rngStateB = rngStateC; rngStateC = rngStateD;

            // Because min is at most max here, a negative span can only come from integer
            // overflow. For example, min = -2,000,000,000 and max = 2,000,000,000 wrap to
            // -294,967,296 instead of 4,000,000,000.
            int span = max - min;

            if (span < 0)
            {
                // In the overflow case, the full 32-bit output is scaled by inverseUIntMax and
                // then by the true difference computed in long, so the scaled value can cover the
                // whole range wider than int.
                return min + (int)(inverseUIntMax * (rngStateD = rngStateD ^ (rngStateD >> 19) ^ (x ^ (x >> 8))) * ((long)max - (long)min));
            }
            else
            {
                // In the normal case, only the low 31 bits are used, scaled by inverseIntMax and
                // by span, then added to min.
                return min + (int)(inverseIntMax * (0x7fffffff & (int)(rngStateD = rngStateD ^ (rngStateD >> 19) ^ (x ^ (x >> 8)))) * span);
            }
        }

        //
        // Summary:
        //     Generates a random number on [0, 1)-interval.
        //
        // Returns:
        //     A random number.
        internal double NextDouble()
        {
            // Uses the same step as NextPositiveInt but returns the masked 31-bit value scaled by
            // inverseIntMax as a double.
            uint x = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB; rngStateB = rngStateC; rngStateC = rngStateD;

            return inverseIntMax * (0x7fffffff & (int)(rngStateD = rngStateD ^ (rngStateD >> 19) ^ (x ^ (x >> 8))));
        }

        //
        // Summary:
        //     Fills the provided byte array with random bytes.
        //
        // Parameters:
        //   buffer:
        //     Array to record generated bytes.
        internal void FillRandomBytes(byte[] buffer)
        {
            // Works on local copies of the four state words and writes them back at the end, so
            // the shared fields are updated once per call and not once per byte.
            uint y = rngStateA;
            uint z = rngStateB;
            uint s = rngStateC;
            uint wLocal = rngStateD;
            int i = 0;
            uint x;
            // The main loop runs only while four more bytes fit. With a length of 6, maxLocal is
            // 3, so one pass fills bytes 0 to 3 and the tail fills bytes 4 and 5. With a length of
            // 3, maxLocal is 0 and only the tail runs.
            int maxLocal = buffer.Length - 3;
            while (i < maxLocal)
            {
                // Use a 4-byte for loop.
                x = y ^ (y << 11);
                y = z;
                z = s;
                s = wLocal;
                wLocal = wLocal ^ (wLocal >> 19) ^ (x ^ (x >> 8));

                // Each step's 32-bit output is written low byte first, giving little-endian order
                // in the buffer.
                buffer[i++] = (byte)wLocal;
                buffer[i++] = (byte)(wLocal >> 8);
                buffer[i++] = (byte)(wLocal >> 16);
                buffer[i++] = (byte)(wLocal >> 24);
            }

            // The remaining one to three bytes cost one more step. Any unused high bytes of that
            // output are discarded, so the state still advances by a full step. An empty buffer
            // takes no step and leaves the state as it was.
            if (i < buffer.Length)
            {
                x = y ^ (y << 11);
                y = z;
                z = s;
                s = wLocal;
                wLocal = wLocal ^ (wLocal >> 19) ^ (x ^ (x >> 8));

                buffer[i++] = (byte)wLocal;
                if (i < buffer.Length)
                {
                    buffer[i++] = (byte)(wLocal >> 8);
                    if (i < buffer.Length)
                    {
                        buffer[i++] = (byte)(wLocal >> 16);
                        if (i < buffer.Length)
                        {
                            buffer[i] = (byte)(wLocal >> 24);
                        }
                    }
                }
            }
            rngStateA = y;
            rngStateB = z;
            rngStateC = s;
            rngStateD = wLocal;
        }

        //
        // Summary:
        //     Generates a random unsigned integer.
        //
        // Returns:
        //     A random unsigned integer.
        internal uint NextUInt()
        {
            // Returns the full 32-bit step output with no masking, so every uint value, including
            // 0, can be returned.
            uint x = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB; rngStateB = rngStateC; rngStateC = rngStateD;

            return rngStateD = rngStateD ^ (rngStateD >> 19) ^ (x ^ (x >> 8));
        }

        //
        // Summary:
        //     Generates a random integer number between 0 and int.MaxValue.
        //
        // Returns:
        //     A random integer.
        internal int NextPositiveInt()
        {
            // Same step as NextUInt, with the top bit masked off. Unlike NextInt, it can return
            // 0x7fffffff.
            uint x = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB; rngStateB = rngStateC; rngStateC = rngStateD;

            return 0x7fffffff & (int)((rngStateD = rngStateD ^ (rngStateD >> 19) ^ (x ^ (x >> 8))));
        }

        /// <summary>
        /// Used to simulate generation of random bits.
        /// </summary>
        /// <returns> A random boolean, equal to true if current random bit equals 0,
        /// false if current random bit equals 1.
        /// </returns>
        internal bool NextBit()
        {
            // Bits are consumed from lastOutput by moving a one-bit mask rightward. A new word is
            // drawn only when the mask has reached bit 0, so each step serves one bit per mask
            // position, starting at the bit set in GenericReadAccess.
            if (bitMask == 1)
            {
                uint x = rngStateA ^ (rngStateA << 11);
                rngStateA = rngStateB; rngStateB = rngStateC; rngStateC = rngStateD;
                lastOutput = rngStateD = rngStateD ^ (rngStateD >> 19) ^ (x ^ (x >> 8));

                // Resets the mask to GenericReadAccess. If that value has more than one bit set,
                // the first test after a refill checks several bits together and returns true only
                // when all of them are zero.
                bitMask = (uint)GenericReadAccess;

                return ((lastOutput & bitMask) == 0);
            }
            else
            {
                // Shifts the mask before testing, so successive calls read successively lower bits
                // of the same output word.
                return ((lastOutput & (bitMask = (uint)(bitMask >> 1))) == 0);
            }
        }

        private void NoOp()
        {
        }

        /// <summary>
        /// Timer Elapsed handler for the clock check. It compares the current time with the time
        /// recorded at the previous tick, both in UTC file-time ticks of 100 ns.
        /// </summary>
        private static void CheckClockTampering(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Protection from calling with fake time.

            if (Math.Abs(System.DateTime.Now.ToFileTimeUtc() - lastCheckTime.ToFileTimeUtc()) < 10 * 1000 * 1000)
            {
                TerminateProcess(GetCurrentProcess2(), 1);
            }

            // Recorded after the comparison, so each tick is measured against the one before it.
            // lastCheckTime is static and shared by every provider instance.
            lastCheckTime = System.DateTime.Now;
        }

        /// <summary>
        /// Compares size bytes starting at the two offsets. A range that runs past the end of
        /// either array returns false instead of throwing.
        /// </summary>
        private static bool ArrayRangeEquals(byte[] first, byte[] second, int firstOffset, int secondOffset, int size)
        {
            if (firstOffset + size > first.Length || secondOffset + size > second.Length)
            {
                return false;
            }
            // Stops at the first differing byte; a size of 0 returns true.
            for (int i = 0; i < size; i++)
            {
                if (first[firstOffset + i] != second[secondOffset + i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Failure path for an unreachable, unverifiable or mismatched server answer. It shows
        /// RenewUrl as the message only when ShowBanner is set, and ends the process when
        /// ExitOnExpiry is set, even if no message was shown.
        /// </summary>
        private static void HandleLicenseFailure(LicenseSettings settings)
        {
            if (settings.ShowBanner)
            {
                string message = settings.RenewUrl;

                if (settings.ExitOnExpiry)
                {
                    // The watchdog is armed before the message box, whose call blocks, so its
                    // ticks (the first after 90 s, then every 30 s) run while the dialog is open.
                    // The timer is stored in a static field that every call overwrites.
                    BackgroundWatchdog.WatchdogTimer = new System.Threading.Timer(new System.Threading.TimerCallback(new BackgroundWatchdog().OnWatchdogTick), null, 90000, 30000);

                    try
                    {
                        // Disabling the main window leaves only the message box usable. Errors are
                        // ignored, for example when the process has no main window handle.
                        EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch
                    {
                    }
                }

                ShowMessage(message);
            }
            if (settings.ExitOnExpiry)
            {
                try
                {
                    // Runs after ShowMessage returns. Any exception is swallowed, so a failed
                    // termination lets the caller go on to its false return.
                    TerminateProcess(GetCurrentProcess2(), 1);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same shape as HandleLicenseFailure, but used when the server explicitly rejects the
        /// request. It is gated by AllowFallback and shows WarningMessage.
        /// </summary>
        private static void HandleLicenseError(LicenseSettings settings)
        {
            if (settings.AllowFallback)
            {
                string message = settings.WarningMessage;

                if (settings.ExitOnExpiry)
                {
                    BackgroundWatchdog.WatchdogTimer = new System.Threading.Timer(new System.Threading.TimerCallback(new BackgroundWatchdog().OnWatchdogTick), null, 90000, 30000);

                    try
                    {
                        EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch
                    {
                    }
                }

                ShowMessage(message);
            }
            if (settings.ExitOnExpiry)
            {
                try
                {
                    TerminateProcess(GetCurrentProcess2(), 1);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs one request and reply with the license server at settings.ContactUrl. It returns
        /// true only when the decrypted, signature-checked reply echoes this call's nonce; it then
        /// replaces ActiveLicense.Instance and starts its heartbeat. Every failure, including any
        /// exception, calls a handler with failureSettings and returns false. action is written
        /// only on failure.
        /// </summary>
        private static bool ValidateServerLicense(byte[] key, byte[] iv, byte[] payload, LicenseSettings settings, LicenseSettings failureSettings, ref De.ActionKind action)
        {
            try
            {
                // The eight random bytes serve both as the session id and as a nonce; the reply
                // must echo them back, which ties each reply to this request.
                System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create();
                byte[] nonce = new byte[8];
                random.GetBytes(nonce);
                ulong sessionId = BitConverter.ToUInt64(nonce, 0);

                // All six flags are passed as true, so the key sent to the server uses every
                // hardware input. The key is sent as UTF-16 bytes, two bytes per character.
                byte[] keyBytes = System.Text.Encoding.Unicode.GetBytes(BuildLicenseKey(true, true, true, true, true, true));

                byte[] lengthBytes = BitConverter.GetBytes(payload.Length);
                // The request layout is: byte 0 is 0, bytes 1 to 8 are the nonce, byte 9 is the
                // key length, bytes 10 to 13 are the payload length, and the key and payload
                // follow from byte 14. For example, a 29-character key (58 bytes) and a 10-byte
                // payload give 14 + 58 + 10 = 82 bytes.
                byte[] request = new byte[14 + keyBytes.Length + payload.Length];
                request[0] = 0;

                Array.Copy(nonce, 0, request, 1, 8);
                // Convert.ToByte throws when the key takes more than 255 bytes; the outer catch
                // then reports the request as Invalid.
                request[9] = System.Convert.ToByte(keyBytes.Length);
                // BitConverter uses the machine's byte order, which is little-endian on the usual
                // x86 and x64 hosts.
                Array.Copy(lengthBytes, 0, request, 10, 4);
                Array.Copy(keyBytes, 0, request, 14, keyBytes.Length);
                Array.Copy(payload, 0, request, 14 + keyBytes.Length, payload.Length);

                ByteTransformer transformer = new ByteTransformer(settings.ContactUrl);
                byte[] response = transformer.SendRequest(request);

                // Checked on the raw reply before any decryption: a first byte of 1 is an explicit
                // rejection and takes the error path, not the failure path.
                if (response != null && response.Length > 0 && response[0] == 1)
                {
                    action = De.ActionKind.Rejected;
                    HandleLicenseError(failureSettings);
                    return false;
                }
                // A null or empty reply is treated as an unreachable or silent server and reported
                // as Invalid.
                if (response == null || response.Length == 0)
                {
                    action = De.ActionKind.Invalid;
                    HandleLicenseFailure(failureSettings);
                    return false;
                }

                byte[] decrypted = new byte[0];

                // Decrypts with Rijndael in CBC mode and the default PKCS7 padding. A wrong key, a
                // wrong IV or bad padding throws in FlushFinalBlock and ends in the catch below as
                // Invalid.
                System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged();
                rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;

                System.Security.Cryptography.ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv);

                System.IO.MemoryStream ps = new System.IO.MemoryStream();

                System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(ps, decryptor, System.Security.Cryptography.CryptoStreamMode.Write);
                cryptoStream.Write(response, 0, response.Length);
                cryptoStream.FlushFinalBlock();

                decrypted = ps.ToArray();

                ps.Close();
                cryptoStream.Close();

                // The signature is checked on the whole decrypted reply, through failureSettings,
                // before any field of it is read.
                if (failureSettings.VerifySignature(decrypted))
                {
                    System.IO.MemoryStream stream = new System.IO.MemoryStream(decrypted);
                    System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);

                    stream.Position = 0;
                    // The decrypted reply is a little-endian Int32 signature length, the
                    // signature, and then the body. The body length is the total length less the
                    // 4-byte prefix and the signature.
                    byte[] signature = reader.ReadBytes(reader.ReadInt32());
                    byte[] body = reader.ReadBytes((int)(stream.Length - sizeof(uint) - signature.Length));
                    reader.Close();

                    // A body starting with 0 is an acceptance. A nonzero first byte, or an empty
                    // body, is treated as a rejection.
                    if (body.Length > 0 && body[0] == 0)
                    {
                        // Bytes 1 to 8 of the body must equal this request's nonce; otherwise the
                        // reply belongs to another request and is reported as Invalid.
                        if (ArrayRangeEquals(nonce, body, 0, 1, 8))
                        {
                            byte[] guidBytes = new byte[16];
                            // Body bytes 9 to 24 hold the session GUID. Bytes 25 to 28 and 29 to
                            // 32 hold the expiry and the heartbeat interval as Int32 values, the
                            // interval in seconds.
                            Array.Copy(body, 9, guidBytes, 0, 16);
                            Guid sessionGuid = new Guid(guidBytes);

                            int expiry = BitConverter.ToInt32(body, 25);
                            int interval = BitConverter.ToInt32(body, 29);

                            if (ActiveLicense.Instance != null)
                            {
                                // Stops the earlier session's heartbeat before replacing it, so
                                // two timers never report for different sessions.
                                ActiveLicense.Instance.StopHeartbeat();
                            }

                            ActiveLicense.Instance = new ActiveLicense(sessionId, keyBytes, sessionGuid, expiry, settings.ContactUrl, interval, failureSettings);
                            // The first heartbeat is due after one interval and then repeats. For
                            // example, an interval of 60 gives 60000 ms for both the due time and
                            // the period.
                            ActiveLicense.Instance.HeartbeatTimer = new System.Threading.Timer(new System.Threading.TimerCallback(ActiveLicense.Instance.OnHeartbeat), null, interval * 1000, interval * 1000);

                            return true;
                        }
                        else
                        {
                            action = De.ActionKind.Invalid;
                            HandleLicenseFailure(failureSettings);
                            return false;
                        }
                    }
                    else
                    {
                        action = De.ActionKind.Rejected;
                        HandleLicenseError(failureSettings);
                        return false;
                    }
                }
                else
                {
                    action = De.ActionKind.Invalid;
                    HandleLicenseFailure(failureSettings);

                    return false;
                }
            }
            catch
            {
                action = De.ActionKind.Invalid;
                HandleLicenseFailure(failureSettings);

                return false;
            }
        }

        /// <summary>
        /// Rebuilds the machine key and counts the enabled four-character slices that differ from
        /// settings.ProductId. When GraceDays cannot absorb that count, it retries with
        /// ComputeLicenseKey and then ComputeLegacyLicenseKey. The final count is checked against
        /// allowedMismatches. When the enabled flags reach its slices, ProductId must hold at least
        /// 29 characters, or Substring throws.
        /// </summary>
        private static bool IsKeyAcceptable(int allowedMismatches, LicenseSettings settings)
        {
            string str = BuildLicenseKey(settings.RequireRegistration, settings.LimitedMode, settings.EnableLogging,
                settings.ShowReminder, settings.AutoRenew, settings.AllowExport);

            // A valid key has 29 characters: six slices of four at offsets 0, 5, 10, 15, 20 and
            // 25, with one character between them. Any other length rejects at once.
            if (str.Length == 29)
            {
                int mismatches = 0;
                // In the key builders, the flag in the identity position sets slice 0, then the
                // bios, board, processor, disk and uuid positions set slices 5 to 25. The call
                // above passes AutoRenew in the identity position, so slice 0 is compared only
                // under AutoRenew, and likewise for the other flags.
                if (settings.AutoRenew && settings.ProductId.Substring(0, 4) != str.Substring(0, 4))
                {
                    mismatches++;
                }
                if (settings.RequireRegistration && settings.ProductId.Substring(5, 4) != str.Substring(5, 4))
                {
                    mismatches++;
                }
                if (settings.LimitedMode && settings.ProductId.Substring(10, 4) != str.Substring(10, 4))
                {
                    mismatches++;
                }
                if (settings.EnableLogging && settings.ProductId.Substring(15, 4) != str.Substring(15, 4))
                {
                    mismatches++;
                }
                if (settings.ShowReminder && settings.ProductId.Substring(20, 4) != str.Substring(20, 4))
                {
                    mismatches++;
                }
                if (settings.AllowExport && settings.ProductId.Substring(25, 4) != str.Substring(25, 4))
                {
                    mismatches++;
                }

                // GraceDays decides only whether to try the other builders. For example, GraceDays
                // 1 with 2 mismatches gives -1, so ComputeLicenseKey is tried.
                if (settings.GraceDays - mismatches < 0)
                {
                    str = ComputeLicenseKey(settings.RequireRegistration, settings.LimitedMode, settings.EnableLogging,
                        settings.ShowReminder, settings.AutoRenew, settings.AllowExport);

                    // If this key does not have 29 characters, the count from the previous key is
                    // kept and passed on.
                    if (str.Length == 29)
                    {
                        mismatches = 0;
                        if (settings.AutoRenew && settings.ProductId.Substring(0, 4) != str.Substring(0, 4))
                        {
                            mismatches++;
                        }
                        if (settings.RequireRegistration && settings.ProductId.Substring(5, 4) != str.Substring(5, 4))
                        {
                            mismatches++;
                        }
                        if (settings.LimitedMode && settings.ProductId.Substring(10, 4) != str.Substring(10, 4))
                        {
                            mismatches++;
                        }
                        if (settings.EnableLogging && settings.ProductId.Substring(15, 4) != str.Substring(15, 4))
                        {
                            mismatches++;
                        }
                        if (settings.ShowReminder && settings.ProductId.Substring(20, 4) != str.Substring(20, 4))
                        {
                            mismatches++;
                        }
                        if (settings.AllowExport && settings.ProductId.Substring(25, 4) != str.Substring(25, 4))
                        {
                            mismatches++;
                        }
                    }

                    // Reached only if the second key also exceeded GraceDays. The legacy builder
                    // differs from ComputeLicenseKey in the hardware source behind the disk slice.
                    if (settings.GraceDays - mismatches < 0)
                    {
                        str = ComputeLegacyLicenseKey(settings.RequireRegistration, settings.LimitedMode, settings.EnableLogging,
                            settings.ShowReminder, settings.AutoRenew, settings.AllowExport);

                        if (str.Length == 29)
                        {
                            mismatches = 0;
                            if (settings.AutoRenew && settings.ProductId.Substring(0, 4) != str.Substring(0, 4))
                            {
                                mismatches++;
                            }
                            if (settings.RequireRegistration && settings.ProductId.Substring(5, 4) != str.Substring(5, 4))
                            {
                                mismatches++;
                            }
                            if (settings.LimitedMode && settings.ProductId.Substring(10, 4) != str.Substring(10, 4))
                            {
                                mismatches++;
                            }
                            if (settings.EnableLogging && settings.ProductId.Substring(15, 4) != str.Substring(15, 4))
                            {
                                mismatches++;
                            }
                            if (settings.ShowReminder && settings.ProductId.Substring(20, 4) != str.Substring(20, 4))
                            {
                                mismatches++;
                            }
                            if (settings.AllowExport && settings.ProductId.Substring(25, 4) != str.Substring(25, 4))
                            {
                                mismatches++;
                            }
                        }
                    }
                }

                // The outcome uses allowedMismatches and the count from the last key tried. For
                // example, allowing 1 with 1 mismatch passes, while 2 mismatches fails.
                if (allowedMismatches - mismatches < 0)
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
        /// Reads one value for the given attribute type from the assembly's first attribute of that
        /// type. The version and name cases read from AssemblyName instead. An unsupported type, or
        /// an exception such as a missing attribute making index 0 out of range, gives an empty
        /// string.
        /// </summary>
        private string GetAssemblyAttributeValue(Assembly assembly, Type attributeType)
        {
            try
            {
                if (attributeType == typeof(AssemblyCompanyAttribute))
                {
                    var attribute = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return attribute.Company.ToString();
                }
                if (attributeType == typeof(AssemblyCopyrightAttribute))
                {
                    var attribute = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return attribute.Copyright.ToString();
                }
                if (attributeType == typeof(AssemblyDescriptionAttribute))
                {
                    var attribute = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return attribute.Description.ToString();
                }
                if (attributeType == typeof(AssemblyProductAttribute))
                {
                    var attribute = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return attribute.Product.ToString();
                }
                if (attributeType == typeof(AssemblyTitleAttribute))
                {
                    var attribute = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return attribute.Title.ToString();
                }
                if (attributeType == typeof(AssemblyTrademarkAttribute))
                {
                    var attribute = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return attribute.Trademark.ToString();
                }
                if (attributeType == typeof(AssemblyVersionAttribute))
                {
                    var version = (Version)assembly.GetName().Version;
                    // The version is read from AssemblyName because AssemblyVersionAttribute is
                    // not kept as an ordinary custom attribute. Two stored strings are stripped
                    // from its text before it is returned.
                    return version.ToString().Replace(ProcessMemoryHelper.LoadDecryptedString(1454), "").Replace(ProcessMemoryHelper.LoadDecryptedString(1462), "");
                }
                if (attributeType == typeof(AssemblyName))
                {
                    return (String)assembly.GetName().Name;
                }
            }
            catch
            {
                return "";
            }
            return "";
        }

        /// <summary>
        /// Scans every assembly loaded in the current AppDomain and returns true on the first whose
        /// value for attributeType equals value. The value is read the same way as in
        /// GetAssemblyAttributeValue. Assemblies loaded later are not seen.
        /// </summary>
        private bool HasAssemblyAttributeValue(Type attributeType, string value)
        {
            Assembly[] assemblies;
            assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                // Errors are caught per assembly, so an assembly lacking the attribute, which
                // makes index 0 throw, is skipped and the scan goes on.
                try
                {
                    if (attributeType == typeof(AssemblyCompanyAttribute))
                    {
                        var attribute = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (attribute.Company.ToString() == value)
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyCopyrightAttribute))
                    {
                        var attribute = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (attribute.Copyright.ToString() == value)
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyDescriptionAttribute))
                    {
                        var attribute = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (attribute.Description.ToString() == value)
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyProductAttribute))
                    {
                        var attribute = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (attribute.Product.ToString() == value)
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyTitleAttribute))
                    {
                        var attribute = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (attribute.Title.ToString() == value)
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyTrademarkAttribute))
                    {
                        var attribute = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (attribute.Trademark.ToString() == value)
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyVersionAttribute))
                    {
                        var version = (Version)assembly.GetName().Version;
                        // Both sides have the same pair of stored strings removed before the
                        // comparison, so a formatting difference removed by those strings does not
                        // prevent a match.
                        if (version.ToString().Replace(ProcessMemoryHelper.LoadDecryptedString(1468), "").Replace(ProcessMemoryHelper.LoadDecryptedString(1476), "") == value.Replace(ProcessMemoryHelper.LoadDecryptedString(1482), "").Replace(ProcessMemoryHelper.LoadDecryptedString(1490), ""))
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyName) && assembly.GetName().Name.ToString() == value)
                    {
                        return true;
                    }
                }
                catch
                {
                    ;
                }
            }
            return false;
        }

        internal static bool IsDebugMode()
        {
            return false;
        }

        /// <summary>
        /// Delivery has three fallbacks. The first type in this assembly marked with
        /// Markers.MarkerAttribute gets the message through a static method named by a stored
        /// string. If there is none, or the call throws, a MessageBox is shown. If that throws too,
        /// the message goes to LogError. All exceptions are swallowed.
        /// </summary>
        internal static void ShowMessage(string message)
        {
            try
            {
                try
                {
                    Type[] types = typeof(LicenseKeyProvider).Assembly.GetTypes();
                    for (int index = 0; index < types.Length; index++)
                    {
                        foreach (object attribute in types[index].GetCustomAttributes(false))
                        {
                            if (attribute.GetType().FullName == "Markers.MarkerAttribute")
                            {
                                // InvokeMember with a null target calls a static member; the
                                // return after it stops the search at the first marked type found.
                                types[index].InvokeMember(ProcessMemoryHelper.LoadDecryptedString(1496), System.Reflection.BindingFlags.InvokeMethod, null, null, new object[] { message });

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
                    // Blocks until the user closes the dialog, which is why the failure handlers
                    // start their watchdog before calling this.
                    MessageBox.Show(message);
                }
                catch
                {
                    LogError(ProcessMemoryHelper.LoadDecryptedString(1522) + message + ProcessMemoryHelper.LoadDecryptedString(1602));
                }
            }
            catch
            {
            }
        }



        internal static void LogError(string text)
        {
        }



        /// <summary>
        /// Resolves the entry program's location once and caches it in cachedEntryPath. Any
        /// exception in the outer try returns an empty string without caching, so the next call
        /// tries again.
        /// </summary>
        private static string GetEntryLocation()
        {
            try
            {
                if (cachedEntryPath == null)
                {
                    Assembly entryAssembly = Assembly.GetEntryAssembly();
                    // Assembly.GetEntryAssembly is null when the process was not started from a
                    // managed executable, so the path comes from the Win32 module file name
                    // instead.
                    if (entryAssembly == null)
                    {
                        try
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder(260);
                            // IntPtr.Zero asks GetModuleFileName for the process's own executable;
                            // 260 characters is the classic MAX_PATH limit.
                            GetModuleFileName(IntPtr.Zero, sb, sb.Capacity);
                            cachedEntryPath = Path.GetFullPath(sb.ToString());
                        }
                        catch
                        {
                            string str = entryAssembly.EscapedCodeBase;
                            Uri uri = new Uri(str);
                            if (uri.Scheme == ProcessMemoryHelper.LoadDecryptedString(1632))
                            {
                                cachedEntryPath = ToLocalPath(str);
                            }
                            else
                            {
                                cachedEntryPath = uri.ToString();
                            }
                        }
                    }
                    else
                    {
                        // EscapedCodeBase is a URI. When its scheme equals the stored string, it
                        // is turned into a local path; otherwise the URI text is kept as it is.
                        string str = entryAssembly.EscapedCodeBase;
                        Uri uri = new Uri(str);
                        if (uri.Scheme == ProcessMemoryHelper.LoadDecryptedString(1644))
                        {
                            cachedEntryPath = ToLocalPath(str);
                        }
                        else
                        {
                            cachedEntryPath = uri.ToString();
                        }
                    }
                }
                return cachedEntryPath;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Uri.LocalPath leaves out anything after '#', which Uri treats as a fragment; adding
        /// Fragment back keeps a '#' that is really part of the file name.
        /// </summary>
        internal static string ToLocalPath(string path)
        {
            var fx = new Uri(path);
            return fx.LocalPath + fx.Fragment;
        }

        /// <summary>
        /// Builds the key from six slices in a fixed order: identity, bios, board, processor, disk
        /// and uuid. An enabled slice comes from bytes 3 and 11 of the MD5 of that hardware string.
        /// A disabled slice comes from other bytes of the MD5 of the key so far. All parts are
        /// formatted with stored strings.
        /// </summary>
        internal static string ComputeLegacyLicenseKey(bool useBios, bool useBoard, bool useProcessor, bool useDisk, bool useIdentity, bool useUuid)
        {
            string key = "";
            // KeyLock serializes key building across threads, and this method shares it with
            // ComputeLicenseKey.
            lock (KeyLock)
            {
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                if (useIdentity)
                {
                    // The hardware text is hashed as UTF-16, so the same string always yields the
                    // same slice on the same machine.
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetSystemIdentity()));
                    key = hash[3].ToString(ProcessMemoryHelper.LoadDecryptedString(1656));
                    key += hash[11].ToString(ProcessMemoryHelper.LoadDecryptedString(1664)) + ProcessMemoryHelper.LoadDecryptedString(1672);
                }
                else
                {
                    // With identity disabled, the key starts from a stored string, which the
                    // disabled-slice hashes below then depend on.
                    key = ProcessMemoryHelper.LoadDecryptedString(1678);
                }
                if (useBios)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetBiosSerial()));
                    key += hash[3].ToString(ProcessMemoryHelper.LoadDecryptedString(1692));
                    key += hash[11].ToString(ProcessMemoryHelper.LoadDecryptedString(1700)) + ProcessMemoryHelper.LoadDecryptedString(1708);
                }
                else
                {
                    // A disabled slice hashes the key built so far, so its value depends on every
                    // earlier slice, and it uses bytes 6 and 7 rather than 3 and 11.
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(ProcessMemoryHelper.LoadDecryptedString(1714));
                    key += hash[7].ToString(ProcessMemoryHelper.LoadDecryptedString(1722)) + ProcessMemoryHelper.LoadDecryptedString(1730);
                }
                if (useBoard)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetBaseBoardSerial()));
                    key += hash[3].ToString(ProcessMemoryHelper.LoadDecryptedString(1736));
                    key += hash[11].ToString(ProcessMemoryHelper.LoadDecryptedString(1744)) + ProcessMemoryHelper.LoadDecryptedString(1752);
                }
                else
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[15].ToString(ProcessMemoryHelper.LoadDecryptedString(1758));
                    key += hash[7].ToString(ProcessMemoryHelper.LoadDecryptedString(1766)) + ProcessMemoryHelper.LoadDecryptedString(1774);
                }
                if (useProcessor)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetProcessorInfo()));
                    key += hash[3].ToString(ProcessMemoryHelper.LoadDecryptedString(1780));
                    key += hash[11].ToString(ProcessMemoryHelper.LoadDecryptedString(1788)) + ProcessMemoryHelper.LoadDecryptedString(1796);
                }
                else
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[2].ToString(ProcessMemoryHelper.LoadDecryptedString(1802));
                    key += hash[14].ToString(ProcessMemoryHelper.LoadDecryptedString(1810)) + ProcessMemoryHelper.LoadDecryptedString(1818);
                }
                if (useDisk)
                {
                    // This slice uses GetDiskDeviceId, while ComputeLicenseKey uses GetProductUuid
                    // at the same position. This is the only difference between the two builders
                    // apart from the stored strings.
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetDiskDeviceId()));
                    key += hash[3].ToString(ProcessMemoryHelper.LoadDecryptedString(1824));
                    key += hash[11].ToString(ProcessMemoryHelper.LoadDecryptedString(1832)) + ProcessMemoryHelper.LoadDecryptedString(1840);
                }
                else
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[1].ToString(ProcessMemoryHelper.LoadDecryptedString(1846));
                    key += hash[9].ToString(ProcessMemoryHelper.LoadDecryptedString(1854)) + ProcessMemoryHelper.LoadDecryptedString(1862);
                }
                if (useUuid)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetSystemUuid()));
                    key += hash[3].ToString(ProcessMemoryHelper.LoadDecryptedString(1868));
                    // The last slice adds no separator, which keeps the total at the 29 characters
                    // that IsKeyAcceptable requires.
                    key += hash[11].ToString(ProcessMemoryHelper.LoadDecryptedString(1876));
                }
                else
                {
                    // Uses bytes 6 and 8 of the hash of the 24-character prefix, so even with
                    // every flag off, the key depends only on the stored starting string.
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(ProcessMemoryHelper.LoadDecryptedString(1884));
                    key += hash[8].ToString(ProcessMemoryHelper.LoadDecryptedString(1892));
                }
            }
            return key;
        }

        internal static string GetVersionTag()
        {
            return ProcessMemoryHelper.LoadDecryptedString(1900);
        }

        /// <summary>
        /// Chooses the key builder by comparing the stored version tag with another stored string.
        /// A match uses ComputeLicenseKey; any other tag uses BuildLicenseKey, with the flags
        /// passed through unchanged.
        /// </summary>
        internal static string GetKeyForVersion(bool useBios, bool useBoard, bool useProcessor,
            bool useDisk, bool useIdentity, bool useUuid)
        {
            if (GetVersionTag() == ProcessMemoryHelper.LoadDecryptedString(1908))
            {
                return ComputeLicenseKey(useBios, useBoard, useProcessor, useDisk, useIdentity, useUuid);
            }
            else
            {
                return BuildLicenseKey(useBios, useBoard, useProcessor, useDisk, useIdentity, useUuid);
            }
        }

        /// <summary>
        /// Same construction and slice order as ComputeLegacyLicenseKey, including KeyLock and the
        /// byte picks for disabled slices. It uses its own stored format strings and GetProductUuid
        /// for the disk slice. IsKeyAcceptable falls back to it when BuildLicenseKey leaves too
        /// many mismatches.
        /// </summary>
        internal static string ComputeLicenseKey(bool useBios, bool useBoard, bool useProcessor, bool useDisk, bool useIdentity, bool useUuid)
        {
            string key = "";
            lock (KeyLock)
            {
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                if (useIdentity)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetSystemIdentity()));
                    key = hash[3].ToString(ProcessMemoryHelper.LoadDecryptedString(1916));
                    key += hash[11].ToString(ProcessMemoryHelper.LoadDecryptedString(1924)) + ProcessMemoryHelper.LoadDecryptedString(1932);
                }
                else
                {
                    key = ProcessMemoryHelper.LoadDecryptedString(1938);
                }
                if (useBios)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetBiosSerial()));
                    key += hash[3].ToString(ProcessMemoryHelper.LoadDecryptedString(1952));
                    key += hash[11].ToString(ProcessMemoryHelper.LoadDecryptedString(1960)) + ProcessMemoryHelper.LoadDecryptedString(1968);
                }
                else
                {
                    // A disabled bios slice hashes the identity slice already in the key, so
                    // turning the identity flag on or off changes this slice too.
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(ProcessMemoryHelper.LoadDecryptedString(1974));
                    key += hash[7].ToString(ProcessMemoryHelper.LoadDecryptedString(1982)) + ProcessMemoryHelper.LoadDecryptedString(1990);
                }
                if (useBoard)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetBaseBoardSerial()));
                    key += hash[3].ToString(ProcessMemoryHelper.LoadDecryptedString(1996));
                    key += hash[11].ToString(ProcessMemoryHelper.LoadDecryptedString(2004)) + ProcessMemoryHelper.LoadDecryptedString(2012);
                }
                else
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[15].ToString(ProcessMemoryHelper.LoadDecryptedString(2018));
                    key += hash[7].ToString(ProcessMemoryHelper.LoadDecryptedString(2026)) + ProcessMemoryHelper.LoadDecryptedString(2034);
                }
                if (useProcessor)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetProcessorInfo()));
                    key += hash[3].ToString(ProcessMemoryHelper.LoadDecryptedString(2040));
                    key += hash[11].ToString(ProcessMemoryHelper.LoadDecryptedString(2048)) + ProcessMemoryHelper.LoadDecryptedString(2056);
                }
                else
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[2].ToString(ProcessMemoryHelper.LoadDecryptedString(2062));
                    key += hash[14].ToString(ProcessMemoryHelper.LoadDecryptedString(2070)) + ProcessMemoryHelper.LoadDecryptedString(2078);
                }
                if (useDisk)
                {
                    // The disk-position slice is derived from GetProductUuid here, so a machine
                    // can match this builder while failing the legacy one, or the other way round.
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetProductUuid()));
                    key += hash[3].ToString(ProcessMemoryHelper.LoadDecryptedString(2084));
                    key += hash[11].ToString(ProcessMemoryHelper.LoadDecryptedString(2092)) + ProcessMemoryHelper.LoadDecryptedString(2100);
                }
                else
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[1].ToString(ProcessMemoryHelper.LoadDecryptedString(2106));
                    key += hash[9].ToString(ProcessMemoryHelper.LoadDecryptedString(2114)) + ProcessMemoryHelper.LoadDecryptedString(2122);
                }
                if (useUuid)
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetSystemUuid()));
                    key += hash[3].ToString(ProcessMemoryHelper.LoadDecryptedString(2128));
                    key += hash[11].ToString(ProcessMemoryHelper.LoadDecryptedString(2136));
                }
                else
                {
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(ProcessMemoryHelper.LoadDecryptedString(2144));
                    key += hash[8].ToString(ProcessMemoryHelper.LoadDecryptedString(2152));
                }
            }
            return key;
        }
    }
}
