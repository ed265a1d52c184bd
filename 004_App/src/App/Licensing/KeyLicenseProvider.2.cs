using System;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;

namespace App.Licensing
{
    internal partial class KeyLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Answers a LicenseManager request. A call made while another check is still running gets
        /// a placeholder ProductLicense with an empty key, and no second check starts. Otherwise
        /// the check runs in one of two ways. If the probe comparison fails, Pme runs on a
        /// thread-pool thread and the caller gets the placeholder at once. If it passes, Pme runs
        /// inline and its License is returned.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            // This flag is set on every call, including the early return for a nested request. The
            // matching dn() call runs only where a check finishes: at the end of the inline path
            // or in OnLicenseAsyncComplete.
            LicenseSession.AppHost.da = true;
            // IsCheckingLicense stops a second check from starting while one is in progress on
            // either path. Such a nested call gets an empty-key license instead.
            if (IsCheckingLicense)
            {
                return new ProductLicense(this, "");
            }

            // The flag must be set before either path branches. The inline path clears it after
            // Pme returns. The background path clears it only in OnLicenseAsyncComplete, so the
            // flag stays set until the worker has finished.
            IsCheckingLicense = true;

            // This compares ExpectedProbe with the value read back through GetExpectedProbe. Only
            // a mismatch sends the check to the background.
            if (GetExpectedProbe() != ExpectedProbe)
            {
                // BeginInvoke on a delegate is the .NET Framework asynchronous-delegate pattern.
                // It queues CreateLicenseInternal to the thread pool with the same four arguments.
                // OnLicenseAsyncComplete is the callback, and no state object is passed.
                LicenseDelegate pie = new LicenseDelegate(CreateLicenseInternal);
                pie.BeginInvoke(context, type, instance, allowExceptions, new AsyncCallback(OnLicenseAsyncComplete), null);
                return new ProductLicense(this, "");
            }

            // The trailing flags, strings and null are the same values CreateLicenseInternal
            // passes. Both paths therefore run the same check and differ only in the thread they
            // run on.
            License l = Pme(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
            IsCheckingLicense = false;
            LicenseSession.AppHost.dn();
            return l;
        }


        /// <summary>
        /// Worker body for the background path. It holds SyncLock so it cannot overlap
        /// InitializeLicensing or a completion callback that takes the same lock. Its returned
        /// License goes only to EndInvoke in OnLicenseAsyncComplete, where it is discarded.
        /// </summary>
        License CreateLicenseInternal(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            lock (SyncLock)
            {
                return Pme(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
            }
        }

        /// <summary>
        /// Returns the same static field it is compared against in GetLicense.
        /// </summary>
        static int GetExpectedProbe()
        {
            return ExpectedProbe;
        }

        /// <summary>
        /// Completion callback for the background check, run on the thread-pool thread. The
        /// IAsyncResult is cast to the remoting AsyncResult to recover the delegate that started
        /// the call. EndInvoke then pairs with the earlier BeginInvoke, and it rethrows any
        /// exception Pme raised. Only after EndInvoke returns are the busy flag and the session's
        /// dn() state reset.
        /// </summary>
        void OnLicenseAsyncComplete(IAsyncResult result)
        {
            lock (SyncLock)
            {
                System.Runtime.Remoting.Messaging.AsyncResult res = (System.Runtime.Remoting.Messaging.AsyncResult)result;
                LicenseDelegate del = (LicenseDelegate)res.AsyncDelegate;
                del.EndInvoke(result);
                IsCheckingLicense = false;
                LicenseSession.AppHost.dn(); 
            }
        }

        /// <summary>
        /// One-time start-up check. It calls Pme with no LicenseContext, with this provider's own
        /// type as the type argument and with true as both the instance and allowExceptions
        /// arguments. IsInitialized is set before the lock is taken, so later calls return at once.
        /// </summary>
        internal static void InitializeLicensing()
        {
            if (!IsInitialized)
            {
                IsInitialized = true;

                lock (SyncLock)
                {
                    new KeyLicenseProvider().Pme(null, typeof(KeyLicenseProvider), true, true, false, false, false, "", "", null, false, false, false);
                    LicenseSession.AppHost.dn();
                }
            }
        }

        /// <summary>
        /// Builds a path next to the module assembly. The file name is the simple name of the
        /// ILLicenseModule assembly, a fixed connector string and the parameter. The name and the
        /// folder from GetAssemblyDirectory are then merged through a fixed format string.
        /// </summary>
        internal static string GetLicenseFilePath(string parameter)
        {
            string loc = GetAssemblyDirectory(LicenseManager.CurrentContext);

            string file = typeof(ILLicenseModule).Assembly.GetName().Name + global::LicenseValidator.a5e(26) + parameter;

            return string.Format(global::LicenseValidator.a5e(0), loc, file);
        }

        /// <summary>
        /// Same naming scheme as GetLicenseFilePath, but rooted in the user's temp folder from
        /// Path.GetTempPath and using different connector and format strings.
        /// </summary>
        internal static string GetTempLicenseFilePath(string parameter)
        {
            string file = typeof(ILLicenseModule).Assembly.GetName().Name + global::LicenseValidator.a5e(58) + parameter;

            return string.Format(global::LicenseValidator.a5e(32), System.IO.Path.GetTempPath(), file);           
        }

        /// <summary>
        /// Hashes a string with MD5 and returns hex text. Null or empty input gives string.Empty
        /// and no hash is computed. Encoding.Default is the machine's ANSI code page under .NET
        /// Framework, so non-ASCII input can hash differently on machines with different code
        /// pages.
        /// </summary>
        internal static string ComputeMd5Hash(string ts)
        {
            if (ts == null || ts.Length == 0)
                return string.Empty;

            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] fromData = System.Text.Encoding.Default.GetBytes(ts);

            byte[] targetData = md5.ComputeHash(fromData);

            // BitConverter.ToString writes each byte as two uppercase hex digits joined by
            // hyphens, so the 16-byte digest becomes 47 characters. The Replace then removes every
            // occurrence of a fixed substring from that text.
            return System.BitConverter.ToString(targetData).Replace(global::LicenseValidator.a5e(64), "");
        }

        /// <summary>
        /// Finds the folder of the ILLicenseModule assembly. A design-time context that supplies
        /// ITypeResolutionService is asked first, since a designer host may resolve the assembly
        /// from a different place. Without that service or a context, the assembly's CodeBase is
        /// used.
        /// </summary>
        internal static string GetAssemblyDirectory(LicenseContext context)
        {
            string location = null;

            if (context != null)
            {
                ITypeResolutionService isn = (ITypeResolutionService)context.GetService(typeof(ITypeResolutionService));
                if (isn != null)
                {
                    location = Path.GetDirectoryName(isn.GetPathOfAssembly(typeof(ILLicenseModule).Assembly.GetName()));
                }
            }

            if (location != null)
                return location;

            location = typeof(ILLicenseModule).Assembly.CodeBase;

            // When CodeBase begins with a fixed prefix, a fixed substring is removed from it to
            // leave a path. Any other CodeBase form falls back to the module's FullyQualifiedName.
            if (location.StartsWith(global::LicenseValidator.a5e(70)))
            {
                location = location.Replace(global::LicenseValidator.a5e(90), "");
            }
            else
            {
                location = typeof(ILLicenseModule).Module.FullyQualifiedName;
            }

            return Path.GetDirectoryName(location);
        }

        /// <summary>
        /// Seeds the four-word xorshift128 state shared by every Next* method and FillRandomBytes.
        /// Only the first word comes from the seed; the other three are constants. The same seed
        /// therefore always replays the same sequence, and every generator call advances this one
        /// shared state.
        /// </summary>
        internal void SeedGenerator(int seed)
        {
            RandomStateA = (uint)seed;
            RandomStateB = MixConstantA;
            RandomStateC = MixConstantB;
            RandomStateD = MixConstantC;
        }

        /// <summary>
        /// Takes one xorshift128 step and clears the sign bit, which gives 0 to int.MaxValue. An
        /// exact int.MaxValue is discarded and another step taken, so results lie in 0 to
        /// int.MaxValue - 1 and a call may use more than one step.
        /// </summary>
        internal int NextPositiveInt()
        {
            uint t = RandomStateA ^ (RandomStateA << 11);
            RandomStateA = RandomStateB;
            RandomStateB = RandomStateC;
            RandomStateC = RandomStateD;
            uint i = (RandomStateD = (RandomStateD = RandomStateD ^ (RandomStateD >> 19)) ^ (t ^ (t >> 8))) & 0x7FFFFFFFu;

            if (i == 0x7FFFFFFFu)
                return NextPositiveInt();

            return (int)i;
        }

        /// <summary>
        /// Scales a 31-bit step value r (0 to int.MaxValue) to InverseIntMax × r × p1 and truncates
        /// toward zero. A negative p1 throws before the state advances. A p1 of 0 always gives 0
        /// but still uses one step.
        /// </summary>
        internal int NextIntBelow(int p1)
        {
            if (p1 < 0)
                throw new Exception(global::LicenseValidator.a5e(110) + p1.ToString() + global::LicenseValidator.a5e(136));

            uint t = RandomStateA ^ (RandomStateA << 11);

            RandomStateA = RandomStateB;
            RandomStateB = RandomStateC;
            RandomStateC = RandomStateD;

            return (int)(InverseIntMax * (int.MaxValue & (int)(RandomStateD = (RandomStateD = RandomStateD ^ (RandomStateD >> 19)) ^ (t ^ (t >> 8)))) * p1);
        }

        /// <summary>
        /// Wrapper around NextIntInRangeCore. Any result outside [minValue, maxValue], which could
        /// come from floating-point rounding in the scaling, is replaced by maxValue.
        /// </summary>
        internal int NextIntInRange(int minValue, int maxValue)
        {
            int r = NextIntInRangeCore(minValue, maxValue);

            if (r < minValue || r > maxValue)
                return maxValue;

            return r;
        }


        /// <summary>
        /// Maps one xorshift128 step onto a range starting at minValue. It throws before advancing
        /// the state when minValue exceeds maxValue.
        /// </summary>
        int NextIntInRangeCore(int minValue, int maxValue)
        {

            if (minValue > maxValue)
                throw new Exception(global::LicenseValidator.a5e(188));

            uint t = RandomStateA ^ (RandomStateA << 11);
            RandomStateA = RandomStateB;
            RandomStateB = RandomStateC;
            RandomStateC = RandomStateD;

            // maxValue - minValue is computed in int and turns negative only on overflow. For
            // example, minValue = -2,000,000,000 and maxValue = 2,000,000,000 give a true span of
            // 4,000,000,000, which wraps below zero.
            int range = maxValue - minValue; 
            if (range < 0)
            {

                // Overflow case. It scales the full 32-bit step value by InverseUIntMax and
                // multiplies by the span computed in long. That keeps the true 4,000,000,000 span
                // from the example instead of the wrapped int.
                return minValue + (int)(InverseUIntMax * (RandomStateD = (RandomStateD = RandomStateD ^ (RandomStateD >> 19)) ^ (t ^ (t >> 8))) * ((long)maxValue - (long)minValue));
            }

            // Normal case. The 31-bit step value is scaled by InverseIntMax and by the int span,
            // then added to minValue.
            return minValue + (int)(InverseIntMax * (int.MaxValue & (int)(RandomStateD = (RandomStateD = RandomStateD ^ (RandomStateD >> 19)) ^ (t ^ (t >> 8)))) * range);
        }

        /// <summary>
        /// Returns InverseIntMax times a 31-bit step value, using the same scaling as NextIntBelow
        /// and the normal range path.
        /// </summary>
        internal double NextDouble()
        {
            uint t = RandomStateA ^ (RandomStateA << 11);
            RandomStateA = RandomStateB;
            RandomStateB = RandomStateC;
            RandomStateC = RandomStateD;

            return InverseIntMax * (int.MaxValue & (int)(RandomStateD = (RandomStateD = RandomStateD ^ (RandomStateD >> 19)) ^ (t ^ (t >> 8))));
        }

        /// <summary>
        /// Fills the buffer with generator output, four bytes per step, low byte first. The state
        /// is copied into locals for the loop and written back once at the end. A null buffer
        /// throws at buffer.Length before anything changes. An empty buffer leaves the state
        /// untouched.
        /// </summary>
        internal void FillRandomBytes(byte[] buffer)
        {
            uint t, t0 = RandomStateA, t1 = RandomStateB, t2 = RandomStateC, t3 = RandomStateD; 
            int k;
            // The loop runs only while a full four-byte group still fits. For a 10-byte buffer,
            // bound is 7: steps fill bytes 0 to 3 and 4 to 7, then k = 8 ends the loop.
            int bound = buffer.Length - 3; 


            for (k = 0; k < bound; ) 
            {

                t = t0 ^ (t0 << 11);
                t0 = t1;
                t1 = t2;
                t2 = t3;

                t3 = (t3 = t3 ^ (t3 >> 19)) ^ (t ^ (t >> 8));

                buffer[k++] = (byte)t3;
                buffer[k++] = (byte)(t3 >> 8);
                buffer[k++] = (byte)(t3 >> 16);
                buffer[k++] = (byte)(t3 >> 24);
            }


            // For a tail of one to three bytes, one more step is taken and only its low bytes are
            // used. The 10-byte buffer gets bytes 8 and 9 from a third step, and that step's upper
            // two bytes are dropped.
            if (k < buffer.Length)
            {

                t = t0 ^ (t0 << 11);
                t0 = t1;
                t1 = t2;
                t2 = t3;
                t3 = (t3 = t3 ^ (t3 >> 19)) ^ (t ^ (t >> 8));

                buffer[k++] = (byte)t3;
                if (k < buffer.Length)
                {
                    buffer[k++] = (byte)(t3 >> 8);
                    if (k < buffer.Length)
                    {
                        buffer[k++] = (byte)(t3 >> 16);
                        if (k < buffer.Length)
                        {
                            buffer[k] = (byte)(t3 >> 24);
                        }
                    }
                }
            }

            // Copying the locals back keeps the shared state in step with the number of generator
            // steps used. For the 10-byte example that is three steps.
            RandomStateA = t0;
            RandomStateB = t1;
            RandomStateC = t2;
            RandomStateD = t3;
        }


        /// <summary>
        /// Returns one full 32-bit step value.
        /// </summary>
        internal uint NextUInt32()
        {
            uint t = RandomStateA ^ (RandomStateA << 11);

            RandomStateA = RandomStateB;
            RandomStateB = RandomStateC;
            RandomStateC = RandomStateD;

            return RandomStateD = (RandomStateD = RandomStateD ^ (RandomStateD >> 19)) ^ (t ^ (t >> 8));
        }


        /// <summary>
        /// Returns one step with the sign bit cleared, so 0 to int.MaxValue inclusive. Unlike
        /// NextPositiveInt, int.MaxValue itself is allowed and there is no retry.
        /// </summary>
        internal int NextInt31()
        {
            uint t = RandomStateA ^ (RandomStateA << 11);

            RandomStateA = RandomStateB;
            RandomStateB = RandomStateC;
            RandomStateC = RandomStateD;

            return int.MaxValue & (int)(RandomStateD = (RandomStateD = RandomStateD ^ (RandomStateD >> 19)) ^ (t ^ (t >> 8)));
        }

        /// <summary>
        /// Hands out the bits of one 32-bit step value, one per call. The value is buffered in
        /// BitBuffer and walked with BitMask. A mask of 1 means the buffer is used up. Each call
        /// returns true when the tested bit is 0.
        /// </summary>
        internal bool NextBit()
        {
            if (BitMask == 1)
            {
                uint t = RandomStateA ^ (RandomStateA << 11);

                RandomStateA = RandomStateB;
                RandomStateB = RandomStateC;
                RandomStateC = RandomStateD;

                // Refill. A new step value is stored and the mask restarts at HighBitMask, whose
                // bit is tested on this call.
                BitBuffer = RandomStateD = (RandomStateD = RandomStateD ^ (RandomStateD >> 19)) ^ (t ^ (t >> 8));
                BitMask = HighBitMask;
                return (BitBuffer & BitMask) == 0; 
            }

            // Later calls shift the mask right one place before testing. The call that shifts the
            // mask to 1 tests the lowest bit, and the call after that refills.
            return (BitBuffer & (BitMask >>= 1)) == 0; 
        }

          /// <summary>
          /// Timer handler that compares the wall-clock gap since its last run, in file-time units
          /// of 100 ns. Fewer than 10,000,000 units (one second) in either direction ends the
          /// current process with exit code 1 through TerminateProcess. LastCheckTime is updated on
          /// each tick that does not end the process.
          /// </summary>
          static void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
          {
              if (Math.Abs(DateTime.Now.ToFileTimeUtc() - LastCheckTime.ToFileTimeUtc()) < 10000000)
              {   
                  TerminateProcess(GetCurrentProcess(), 0x0001);
              }
              LastCheckTime = DateTime.Now;
          }
  
        /// <summary>
        /// Compares noOfBytesToCompare bytes of Licence from startI with patBytes from startP. Both
        /// ranges are length-checked first, so a short array returns false instead of throwing.
        /// TryValidateLicense calls it to compare the 8-byte nonce with RBytes from index 1, which
        /// needs RBytes to hold at least 9 bytes.
        /// </summary>
        static bool BytesEqualAt(byte[] Licence, byte[] patBytes, int startI, int startP, int noOfBytesToCompare)
        {
          if (startI + noOfBytesToCompare > Licence.Length)
            return false;
          if (startP + noOfBytesToCompare > patBytes.Length)
            return false;
          for (int index = 0; index < noOfBytesToCompare; ++index)
          {
            if ((int) Licence[startI] != (int) patBytes[startP])
              return false;
            ++startI;
            ++startP;
          }
          return true;
        }

        /// <summary>
        /// Response to an invalid license. When AllowImport is set, SupportEmail is shown as the
        /// message. When ShowMainWindow is also set, a reminder timer is started first (first tick
        /// after 90 s, then every 30 s) and the main window is disabled. When ShowMainWindow is
        /// set, the process is then terminated with exit code 1.
        /// </summary>
        static void HandleInvalidLicense(LicenseSettings vie)
        {
            if (vie.AllowImport)
            {
                string msg = vie.SupportEmail;

                if (vie.ShowMainWindow)
                {
                    // The timer goes into the static CallbackHost.ReminderTimer, so a second call
                    // replaces the earlier reference. EnableWindow failures, such as a process
                    // without a main window handle, are swallowed.
                    CallbackHost.ReminderTimer = new System.Threading.Timer(new TimerCallback(new CallbackHost().OnReminderTick), null, 90000, 30000);
                    try
                    {
                        EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch
                    {
                    }                 
                }
                // If the message ends up in MessageBox.Show, that box is modal. Termination below
                // then waits until the user dismisses it.
                ShowMessage(msg);
            }
            if (vie.ShowMainWindow)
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
        /// Same sequence as HandleInvalidLicense, except that it is gated by ShowTray instead of
        /// AllowImport and shows SupportUrl instead of SupportEmail.
        /// </summary>
        static void HandleTamperedLicense(LicenseSettings vie)
        {
            if (vie.ShowTray)
            {
                string msg = vie.SupportUrl;

                if (vie.ShowMainWindow)
                {
                    CallbackHost.ReminderTimer = new System.Threading.Timer(new TimerCallback(new CallbackHost().OnReminderTick), null, 90000, 30000);
                    try
                    {
                        EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch
                    {
                    }
                }
                ShowMessage(msg);
            }
            if (vie.ShowMainWindow)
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
        /// Online activation exchange. It sends a random 8-byte nonce and this machine's key to
        /// ActivationGateway for praw.Owner, then decrypts and checks the reply. The reply must
        /// echo the nonce. On success it replaces ActiveLicense.Current and starts its heartbeat.
        /// Every failure, including any exception, sets r3, runs the matching handler and returns
        /// false.
        /// </summary>
        static bool TryValidateLicense(byte[] data, byte[] key2, byte[] iV, LicenseSettings praw, LicenseSettings vie, ref MessageStyle r3)
        {
            try
            {
                RandomNumberGenerator Rnd = new RNGCryptoServiceProvider();
                byte[] bRnd = new byte[8];
                Rnd.GetBytes(bRnd);
                ulong nRnd = BitConverter.ToUInt64(bRnd, 0);

                byte[] buffer = System.Text.Encoding.Unicode.GetBytes(ComputeLicenseKey(true, true, true, true, true, true));

                // Request layout: byte 0 is 0, bytes 1 to 8 hold the nonce, byte 9 the key length
                // in bytes, bytes 10 to 13 the length of iV as an Int32, then the key bytes, then
                // iV. A 29-character key is 58 UTF-16 bytes, so with a 16-byte iV the request is
                // 14 + 58 + 16 = 88 bytes.
                byte[] bLen = BitConverter.GetBytes(iV.Length);
                byte[] sendBuffer = new byte[14 + buffer.Length + iV.Length];
                sendBuffer[0] = 0x00;
                Array.Copy(bRnd, 0, sendBuffer, 1, 8);
                // Convert.ToByte throws OverflowException for a key longer than 255 bytes. The
                // outer catch then reports Invalid.
                sendBuffer[9] = System.Convert.ToByte(buffer.Length);
                Array.Copy(bLen, 0, sendBuffer, 10, 4);
                Array.Copy(buffer, 0, sendBuffer, 14, buffer.Length);
                Array.Copy(iV, 0, sendBuffer, 14 + buffer.Length, iV.Length);

                ActivationGateway wb = new ActivationGateway(praw.Owner);
                byte[] rData = wb.Exchange(sendBuffer);

                // A non-empty reply whose first byte is 1 is treated as Tampered before any
                // decryption is tried.
                if (rData != null && rData.Length > 0 && rData[0] == 1)
                {
                    r3 = MessageStyle.Tampered; 
                    HandleTamperedLicense(vie);
                    return false;
                }

                // A null or empty reply, for example when the gateway returns nothing, counts as
                // Invalid.
                if (rData == null || rData.Length == 0)
                {
                    r3 = MessageStyle.Invalid; 
                    HandleInvalidLicense(vie);
                    return false;
                }

                byte[] returnData = new byte[] { };
                RijndaelManaged rM = new RijndaelManaged();
                rM.Mode = CipherMode.CBC;
                // CreateDecryptor takes the key first and then the IV. Here data is the Rijndael
                // key and key2 the IV, while iV is only sent in the request. The default padding
                // is PKCS7, so a reply with bad padding makes FlushFinalBlock throw and the catch
                // reports Invalid.
                ICryptoTransform cT = rM.CreateDecryptor(data, key2);
                MemoryStream mS = new MemoryStream();
                CryptoStream cS = new CryptoStream(mS, cT, CryptoStreamMode.Write);
                cS.Write(rData, 0, rData.Length);
                cS.FlushFinalBlock();
                returnData = mS.ToArray();
                mS.Close();
                cS.Close();


                // VerifyPayload must accept the whole decrypted buffer before any of it is parsed.
                if (vie.VerifyPayload(returnData))
                {
                    MemoryStream m = new MemoryStream(returnData);
                    BinaryReader r = new BinaryReader(m);
                    m.Position = 0;
                    // The decrypted data begins with an Int32 length L, followed by L bytes that
                    // are read and not used further. Everything after them becomes RBytes, whose
                    // size is total length - 4 - L.
                    byte[] el = r.ReadBytes(r.ReadInt32());
                    byte[] RBytes = r.ReadBytes((int)(m.Length - 4 - el.Length));
                    r.Close();

                    // RBytes must start with 0 and then echo the nonce. That ties the reply to
                    // this request, so an earlier reply fails the nonce check and counts as
                    // Invalid. A first byte other than 0 counts as Tampered.
                    if (RBytes.Length > 0 && RBytes[0] == 0)
                    {
                        if (BytesEqualAt(bRnd, RBytes, 0, 1, 8))
                        {
                            // After the nonce come a GUID at bytes 9 to 24, an Int32 i at 25 to 28
                            // and an Int32 ri at 29 to 32. RBytes therefore needs at least 33
                            // bytes. A shorter reply throws here and ends up Invalid.
                            byte[] gb = new byte[16];
                            Array.Copy(RBytes, 9, gb, 0, 16);
                            System.Guid g = new Guid(gb);

                            int i = BitConverter.ToInt32(RBytes, 25);
                            int ri = BitConverter.ToInt32(RBytes, 29);

                            // Any earlier ActiveLicense is stopped before it is replaced, so only
                            // one heartbeat is left running from here.
                            if (ActiveLicense.Current != null)
                            {
                                ActiveLicense.Current.Stop();
                            }

                            ActiveLicense.Current = new ActiveLicense(nRnd, buffer, g, i, praw.Owner, ri, vie);
                            // ri is in seconds. For ri = 60 the first heartbeat fires after 60,000
                            // ms and then every 60,000 ms. With ri = 0 the timer fires once,
                            // immediately.
                            ActiveLicense.Current.HeartbeatTimer = new System.Threading.Timer(new TimerCallback(ActiveLicense.Current.ValidateHeartbeat), null, ri * 1000, ri * 1000);
                            return true;
                        }
                        else
                        {
                            r3 = MessageStyle.Invalid;
                            HandleInvalidLicense(vie);
                            return false;
                        }
                    }
                    else
                    {
                        r3 = MessageStyle.Tampered; 
                        HandleTamperedLicense(vie);
                        return false;
                    }
                }
                else
                {
                    r3 = MessageStyle.Invalid;
                    HandleInvalidLicense(vie);
                    return false;
                }
            }
            catch
            {
                r3 = MessageStyle.Invalid;
                HandleInvalidLicense(vie);
                return false;
            }
        }

        /// <summary>
        /// Checks the stored vie.Product against keys computed for this machine. Only groups whose
        /// setting flag is on are compared. If the first key mismatches more groups than MaxDevices
        /// allows, the alternate builder is tried and then ComputeLicenseKey2. The last mismatch
        /// count must not exceed iS. A first key that is not 29 characters fails at once.
        /// </summary>
        static bool ValidateKeyMatch(int iS, LicenseSettings vie)
        {
            int nS = 0;
            string Id = ComputeLicenseKey(vie.AllowExtension, vie.RequireNetwork, vie.ShowReminder, vie.ValidateOnStart, vie.ShowDialog, vie.LogActivity);

            // A 29-character key is six 4-character groups at offsets 0, 5, 10, 15, 20 and 25.
            // Product must be at least 29 characters too, or Substring throws for the later
            // groups.
            if (Id.Length == 29)
            {
                // Flag-to-group mapping, which matches the builders' parameters: ShowDialog 0,
                // AllowExtension 1, RequireNetwork 2, ShowReminder 3, ValidateOnStart 4,
                // LogActivity 5.
                if (vie.ShowDialog)
                {
                    if (vie.Product.Substring(0, 4) != Id.Substring(0, 4))
                        nS++;
                }
                if (vie.AllowExtension)
                {
                    if (vie.Product.Substring(5, 4) != Id.Substring(5, 4))
                        nS++;
                }
                if (vie.RequireNetwork)
                {
                    if (vie.Product.Substring(10, 4) != Id.Substring(10, 4))
                        nS++;
                }
                if (vie.ShowReminder)
                {
                    if (vie.Product.Substring(15, 4) != Id.Substring(15, 4))
                        nS++;
                }
                if (vie.ValidateOnStart)
                {
                    if (vie.Product.Substring(20, 4) != Id.Substring(20, 4))
                        nS++;
                }
                if (vie.LogActivity)
                {
                    if (vie.Product.Substring(25, 4) != Id.Substring(25, 4))
                        nS++;
                }

                // Fallback keys are tried only when the mismatches exceed MaxDevices. For example,
                // with MaxDevices = 1 and two mismatched groups, 1 - 2 < 0 and the alternate key
                // is compared next.
                if ((vie.MaxDevices - nS) < 0)
                {
                    Id = ComputeLicenseKeyAlternate(vie.AllowExtension, vie.RequireNetwork, vie.ShowReminder, vie.ValidateOnStart, vie.ShowDialog, vie.LogActivity);

                    // The count is reset only when the fallback key has 29 characters. Otherwise
                    // nS keeps the previous key's count, and that count decides whether the third
                    // builder runs.
                    if (Id.Length == 29)
                    {
                        nS = 0;
                        if (vie.ShowDialog)
                        {
                            if (vie.Product.Substring(0, 4) != Id.Substring(0, 4))
                                nS++;
                        }
                        if (vie.AllowExtension)
                        {
                            if (vie.Product.Substring(5, 4) != Id.Substring(5, 4))
                                nS++;
                        }
                        if (vie.RequireNetwork)
                        {
                            if (vie.Product.Substring(10, 4) != Id.Substring(10, 4))
                                nS++;
                        }
                        if (vie.ShowReminder)
                        {
                            if (vie.Product.Substring(15, 4) != Id.Substring(15, 4))
                                nS++;
                        }
                        if (vie.ValidateOnStart)
                        {
                            if (vie.Product.Substring(20, 4) != Id.Substring(20, 4))
                                nS++;
                        }
                        if (vie.LogActivity)
                        {
                            if (vie.Product.Substring(25, 4) != Id.Substring(25, 4))
                                nS++;
                        }
                    }

                    if ((vie.MaxDevices - nS) < 0)
                    {
                        Id = ComputeLicenseKey2(vie.AllowExtension, vie.RequireNetwork, vie.ShowReminder, vie.ValidateOnStart, vie.ShowDialog, vie.LogActivity);

                        if (Id.Length == 29)
                        {
                            nS = 0;
                            if (vie.ShowDialog)
                            {
                                if (vie.Product.Substring(0, 4) != Id.Substring(0, 4))
                                    nS++;
                            }
                            if (vie.AllowExtension)
                            {
                                if (vie.Product.Substring(5, 4) != Id.Substring(5, 4))
                                    nS++;
                            }
                            if (vie.RequireNetwork)
                            {
                                if (vie.Product.Substring(10, 4) != Id.Substring(10, 4))
                                    nS++;
                            }
                            if (vie.ShowReminder)
                            {
                                if (vie.Product.Substring(15, 4) != Id.Substring(15, 4))
                                    nS++;
                            }
                            if (vie.ValidateOnStart)
                            {
                                if (vie.Product.Substring(20, 4) != Id.Substring(20, 4))
                                    nS++;
                            }
                            if (vie.LogActivity)
                            {
                                if (vie.Product.Substring(25, 4) != Id.Substring(25, 4))
                                    nS++;
                            }
                        }
                    }
                }       

                // The final test uses iS, not MaxDevices. Continuing the example, if the alternate
                // key mismatches one group, nS = 1. With iS = 1 the check passes, because 1 - 1 is
                // not below zero.
                if ((iS - nS) < 0)
                    return false;
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns one assembly attribute as text, chosen by attributeType. Passing
        /// typeof(AssemblyName) selects the assembly's simple name. A missing attribute makes the
        /// [0] index throw, and the catch turns that into "". An unlisted type also gives "".
        /// </summary>
        string GetAssemblyAttributeValue(Assembly assembly, Type attributeType)
        {
            try
            {
                if (attributeType == typeof(AssemblyCompanyAttribute))
                {
                    AssemblyCompanyAttribute a = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return (a.Company.ToString());
                }

                if (attributeType == typeof(AssemblyCopyrightAttribute))
                {
                    AssemblyCopyrightAttribute a = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return (a.Copyright.ToString());
                }

                if (attributeType == typeof(AssemblyDescriptionAttribute))
                {
                    AssemblyDescriptionAttribute a = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return (a.Description.ToString());
                }

                if (attributeType == typeof(AssemblyProductAttribute))
                {
                    AssemblyProductAttribute a = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return (a.Product.ToString());
                }

                if (attributeType == typeof(AssemblyTitleAttribute))
                {
                    AssemblyTitleAttribute a = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return (a.Title.ToString());
                }

                if (attributeType == typeof(AssemblyTrademarkAttribute))
                {
                    AssemblyTrademarkAttribute a = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return (a.Trademark.ToString());
                }

                // AssemblyVersionAttribute is not returned by GetCustomAttributes, so the version
                // comes from GetName().Version. Two fixed substrings are then removed from its
                // text.
                if (attributeType == typeof(AssemblyVersionAttribute))
                {
                    Version a = assembly.GetName().Version;
                    return (a.ToString().Replace(global::LicenseValidator.a5e(1454), "").Replace(global::LicenseValidator.a5e(1462), ""));
                }

                if (attributeType == typeof(AssemblyName))
                {
                    return assembly.GetName().Name;
                }
            }
            catch
            {
                return "";
            }

            return "";
        }

        /// <summary>
        /// True when any assembly loaded in the current AppDomain at call time has the given
        /// attribute value. Per-assembly exceptions are swallowed, so assemblies without the
        /// attribute are just skipped.
        /// </summary>
        bool HasAssemblyAttributeValue(Type attributeType, string val)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    if (attributeType == typeof(AssemblyCompanyAttribute))
                    {
                        AssemblyCompanyAttribute a = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (a.Company.ToString() == val)
                            return true;
                    }

                    if (attributeType == typeof(AssemblyCopyrightAttribute))
                    {
                        AssemblyCopyrightAttribute a = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (a.Copyright.ToString() == val)
                            return true;
                    }

                    if (attributeType == typeof(AssemblyDescriptionAttribute))
                    {
                        AssemblyDescriptionAttribute a = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (a.Description.ToString() == val)
                            return true;
                    }

                    if (attributeType == typeof(AssemblyProductAttribute))
                    {
                        AssemblyProductAttribute a = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (a.Product.ToString() == val)
                            return true;
                    }

                    if (attributeType == typeof(AssemblyTitleAttribute))
                    {
                        AssemblyTitleAttribute a = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (a.Title.ToString() == val)
                            return true;
                    }

                    if (attributeType == typeof(AssemblyTrademarkAttribute))
                    {
                        AssemblyTrademarkAttribute a = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (a.Trademark.ToString() == val)
                            return true;
                    }

                    if (attributeType == typeof(AssemblyVersionAttribute))
                    {
                        Version a = assembly.GetName().Version;
                        // Both sides have the same two substrings removed before comparing, so
                        // version text given in either form can match.
                        if (a.ToString().Replace(global::LicenseValidator.a5e(1468), "").Replace(global::LicenseValidator.a5e(1476), "") == val.Replace(global::LicenseValidator.a5e(1482), "").Replace(global::LicenseValidator.a5e(1490), ""))
                            return true;
                    }

                    if (attributeType == typeof(AssemblyName))
                    {
                        if (assembly.GetName().Name.ToString() == val)
                            return true;
                    }
                }
                catch
                {
                }
            }

            return false;
        }

        internal static bool IsEmulated()
        {
            return false;
        }

        /// <summary>
        /// Shows a message through the first type in this assembly that carries the
        /// App.Markers.UniqueTypeAttribute attribute. It calls a fixed-name static method on that
        /// type with the message. If no such type exists, or the reflective call fails,
        /// MessageBox.Show is used. All failures are swallowed, so this method never throws to its
        /// callers.
        /// </summary>
        internal static void ShowMessage(string message)
        {
            try
            {
                try
                {
                    Type[] t = typeof(KeyLicenseProvider).Assembly.GetTypes();
                    for (int o = 0; o < t.Length; o++)
                    {
                        foreach (object ao in t[o].GetCustomAttributes(false))
                        {
                            if (ao.GetType().FullName == "App.Markers.UniqueTypeAttribute")
                            {
                                // InvokeMember with a null target only reaches a static method.
                                // After the first marked type is used, the method returns without
                                // checking further types.
                                t[o].InvokeMember(global::LicenseValidator.a5e(1496), BindingFlags.InvokeMethod, null, null, new object[] { message });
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
                    MessageBox.Show(message);
                }
                catch
                {
                    // When even the message box fails, the message is wrapped in fixed text and
                    // passed to LogMessage.
                    LogMessage(global::LicenseValidator.a5e(1522) + message + global::LicenseValidator.a5e(1602));
                }
            }
            catch
            {
            }
        }

        internal static void LogMessage(string message)
        {
        }

        /// <summary>
        /// Returns the entry executable path, computed once and cached in CachedEntryPath. If an
        /// exception occurs before the cache is set, "" is returned and the next call tries again.
        /// </summary>
        static string GetEntryAssemblyPath()
        {
            try
            {
                if (CachedEntryPath == null)
                {
                    Assembly currentAssembly = Assembly.GetEntryAssembly();
                    // Assembly.GetEntryAssembly returns null when the process was not started by a
                    // managed executable. GetModuleFileName with a null module handle then gives
                    // the path of the process's own executable, using a 260-character buffer.
                    if (currentAssembly == null)
                    {
                        try
                        {
                            StringBuilder currentExecPath = new StringBuilder(260);
                            GetModuleFileName(IntPtr.Zero, currentExecPath, currentExecPath.Capacity);
                            CachedEntryPath = Path.GetFullPath(currentExecPath.ToString());
                        }
                        catch
                        {
                            string currentAssemblyPath = currentAssembly.EscapedCodeBase;
                            Uri currentAssemblyUri = new Uri(currentAssemblyPath);
                            if (currentAssemblyUri.Scheme == global::LicenseValidator.a5e(1632))
                            {
                                CachedEntryPath = UriToPath(currentAssemblyPath);
                            }
                            else
                            {
                                CachedEntryPath = currentAssemblyUri.ToString();
                            }
                        }
                    }
                    else
                    {
                        // The code base is a URI. When its scheme equals a fixed string, it is
                        // turned into a local path. Otherwise the URI text itself is cached.
                        string currentAssemblyPath = currentAssembly.EscapedCodeBase;
                        Uri currentAssemblyUri = new Uri(currentAssemblyPath);
                        if (currentAssemblyUri.Scheme == global::LicenseValidator.a5e(1644))
                        {
                            CachedEntryPath = UriToPath(currentAssemblyPath);
                        }
                        else
                        {
                            CachedEntryPath = currentAssemblyUri.ToString();
                        }
                    }
                }

                return CachedEntryPath;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Uri.LocalPath leaves out anything the parser took as a fragment. Appending Fragment
        /// keeps a path that contains '#' from being cut short.
        /// </summary>
        internal static string UriToPath(string path)
        {
            Uri u = new Uri(path);
            return u.LocalPath + u.Fragment;
        }

        /// <summary>
        /// Builds a six-group machine key under CacheLock, which it shares with
        /// ComputeLicenseKeyAlternate. Each enabled group hashes its source string with MD5 and
        /// formats digest bytes 3 and 11. Each disabled group after the first hashes the key built
        /// so far and uses other byte positions, so its text depends on every earlier group. Only
        /// the last group has no trailing separator.
        /// </summary>
        internal static string ComputeLicenseKey2(bool useSegment2, bool useSegment3, bool useSegment4, bool useSegment5, bool useSegment1, bool useSegment6)
        {
            lock (CacheLock)
            {
                string s = "";
                MD5 md5 = new MD5CryptoServiceProvider();
                if (useSegment1)
                {
                    byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(LQe()));
                    s = b[3].ToString(global::LicenseValidator.a5e(1656));
                    s += b[11].ToString(global::LicenseValidator.a5e(1664)) + global::LicenseValidator.a5e(1672);
                }
                else { s = global::LicenseValidator.a5e(1678); }
                if (useSegment2)
                {
                    byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(Lie()));
                    s += b[3].ToString(global::LicenseValidator.a5e(1692));
                    s += b[11].ToString(global::LicenseValidator.a5e(1700)) + global::LicenseValidator.a5e(1708);
                }
                else { byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s)); s += b[6].ToString(global::LicenseValidator.a5e(1714)); s += b[7].ToString(global::LicenseValidator.a5e(1722)) + global::LicenseValidator.a5e(1730); }
                if (useSegment3)
                {
                    byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(LRe()));
                    s += b[3].ToString(global::LicenseValidator.a5e(1736));
                    s += b[11].ToString(global::LicenseValidator.a5e(1744)) + global::LicenseValidator.a5e(1752);
                }
                else { byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s)); s += b[15].ToString(global::LicenseValidator.a5e(1758)); s += b[7].ToString(global::LicenseValidator.a5e(1766)) + global::LicenseValidator.a5e(1774); }
                if (useSegment4)
                {
                    byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(LNe()));
                    s += b[3].ToString(global::LicenseValidator.a5e(1780));
                    s += b[11].ToString(global::LicenseValidator.a5e(1788)) + global::LicenseValidator.a5e(1796);
                }
                else { byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s)); s += b[2].ToString(global::LicenseValidator.a5e(1802)); s += b[14].ToString(global::LicenseValidator.a5e(1810)) + global::LicenseValidator.a5e(1818); }
                if (useSegment5)
                {
                    byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(Lre()));
                    s += b[3].ToString(global::LicenseValidator.a5e(1824));
                    s += b[11].ToString(global::LicenseValidator.a5e(1832)) + global::LicenseValidator.a5e(1840);
                }
                else { byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s)); s += b[1].ToString(global::LicenseValidator.a5e(1846)); s += b[9].ToString(global::LicenseValidator.a5e(1854)) + global::LicenseValidator.a5e(1862); }
                if (useSegment6)
                {
                    byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(Lue()));
                    s += b[3].ToString(global::LicenseValidator.a5e(1868));
                    s += b[11].ToString(global::LicenseValidator.a5e(1876));
                }
                else { byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s)); s += b[6].ToString(global::LicenseValidator.a5e(1884)); s += b[8].ToString(global::LicenseValidator.a5e(1892)); }
                return s;
            }
        }

        /// <summary>
        /// Returns a fixed name that ComputeLicenseKeyForPlatform checks to choose a key builder.
        /// </summary>
        internal static string GetPlatformName()
        {
            return global::LicenseValidator.a5e(1900);
        } 

        /// <summary>
        /// Sends the six flags unchanged to the alternate builder when the platform name equals a
        /// fixed value, and to ComputeLicenseKey otherwise.
        /// </summary>
        internal static string ComputeLicenseKeyForPlatform(bool useSegment2, bool useSegment3, bool useSegment4, bool useSegment5, bool useSegment1, bool useSegment6)
        {
            if (GetPlatformName() == global::LicenseValidator.a5e(1908))
                return ComputeLicenseKeyAlternate(useSegment2, useSegment3, useSegment4, useSegment5, useSegment1, useSegment6);
            else
                return ComputeLicenseKey(useSegment2, useSegment3, useSegment4, useSegment5, useSegment1, useSegment6);
        }

        /// <summary>
        /// Same construction as ComputeLicenseKey2, with its own format and separator strings. Its
        /// fifth group hashes LCe() where ComputeLicenseKey2 hashes Lre().
        /// </summary>
        internal static string ComputeLicenseKeyAlternate(bool useSegment2, bool useSegment3, bool useSegment4, bool useSegment5, bool useSegment1, bool useSegment6)
        {
            lock (CacheLock)
            {
                string s = "";
                MD5 md5 = new MD5CryptoServiceProvider();
                if (useSegment1)
                {
                    byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(LQe()));
                    s = b[3].ToString(global::LicenseValidator.a5e(1916));
                    s += b[11].ToString(global::LicenseValidator.a5e(1924)) + global::LicenseValidator.a5e(1932);
                }
                else { s = global::LicenseValidator.a5e(1938); }
                if (useSegment2)
                {
                    byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(Lie()));
                    s += b[3].ToString(global::LicenseValidator.a5e(1952));
                    s += b[11].ToString(global::LicenseValidator.a5e(1960)) + global::LicenseValidator.a5e(1968);
                }
                else { byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s)); s += b[6].ToString(global::LicenseValidator.a5e(1974)); s += b[7].ToString(global::LicenseValidator.a5e(1982)) + global::LicenseValidator.a5e(1990); }
                if (useSegment3)
                {
                    byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(LRe()));
                    s += b[3].ToString(global::LicenseValidator.a5e(1996));
                    s += b[11].ToString(global::LicenseValidator.a5e(2004)) + global::LicenseValidator.a5e(2012);
                }
                else { byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s)); s += b[15].ToString(global::LicenseValidator.a5e(2018)); s += b[7].ToString(global::LicenseValidator.a5e(2026)) + global::LicenseValidator.a5e(2034); }
                if (useSegment4)
                {
                    byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(LNe()));
                    s += b[3].ToString(global::LicenseValidator.a5e(2040));
                    s += b[11].ToString(global::LicenseValidator.a5e(2048)) + global::LicenseValidator.a5e(2056);
                }
                else { byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s)); s += b[2].ToString(global::LicenseValidator.a5e(2062)); s += b[14].ToString(global::LicenseValidator.a5e(2070)) + global::LicenseValidator.a5e(2078); }
                if (useSegment5)
                {
                    byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(LCe()));
                    s += b[3].ToString(global::LicenseValidator.a5e(2084));
                    s += b[11].ToString(global::LicenseValidator.a5e(2092)) + global::LicenseValidator.a5e(2100);
                }
                else { byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s)); s += b[1].ToString(global::LicenseValidator.a5e(2106)); s += b[9].ToString(global::LicenseValidator.a5e(2114)) + global::LicenseValidator.a5e(2122); }
                if (useSegment6)
                {
                    byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(Lue()));
                    s += b[3].ToString(global::LicenseValidator.a5e(2128));
                    s += b[11].ToString(global::LicenseValidator.a5e(2136));
                }
                else { byte[] b = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s)); s += b[6].ToString(global::LicenseValidator.a5e(2144)); s += b[8].ToString(global::LicenseValidator.a5e(2152)); }
                return s;
            }
        }
    }
}
