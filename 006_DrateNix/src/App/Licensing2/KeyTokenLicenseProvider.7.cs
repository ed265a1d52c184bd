/*
 * Enforces trial limits on timer callbacks, stores the trial record in several places, and
 * supplies an RSA implementation with PKCS#1 v1.5 style block padding. UsageCounter, Checker and
 * Activator each keep the settings, record, licensed type, key and IV they were built with. Their
 * callbacks lock SyncRoot, update the record and save it through PersistRecord. Once a limit is
 * hit, they call MarkExpired, dispose their own timer, optionally call ShowLockMessage, and then
 * call StopProcess. Every nested type's static constructor hashes the assembly's public key token
 * and compares the result with a constant; on a mismatch it loops forever on Halt. CustomRsa does
 * raw modular exponentiation on BigNumber values and builds type 1 and type 2 blocks around it.
 */
namespace App.Licensing2
{
    partial class KeyTokenLicenseProvider : System.ComponentModel.LicenseProvider
    {
        partial class IntegrityGuard
        {
            /// <summary>
            /// Runs once, before IntegrityGuard is first used. It hashes the Base64 public key
            /// token with the salt "l2e" and compares the result with a fixed string. On a mismatch
            /// the constructor never returns, so every thread that touches the type stays in the
            /// Halt loop.
            /// </summary>
            static IntegrityGuard()
            {
                if (Support.StringCodec.Hash(System.Convert.ToBase64String(typeof (IntegrityGuard).Assembly.GetName().GetPublicKeyToken()), "l2e") != "hrN+5c0seszBXbFtMf6sfDa882uCA6hyTmodFSejWqc=")
                {
                    while (true)
                    {
                        Support.StringCodec.Halt();
                    }
                }
            }
        }
        /// <summary>
        /// Owns the timer that ShowLockMessage arms; when that timer fires, the process ends.
        /// </summary>
        class ExpiryTimerHolder
        {
            /// <summary>
            /// Static so that OnTimerTick can reach it without state. Each ShowLockMessage call
            /// overwrites it with a new timer.
            /// </summary>
            internal static System.Threading.Timer ExpiryTimer;

            /// <summary>
            /// Timer callback. The first tick comes 90000 ms after ShowLockMessage, with a 30000 ms
            /// period after that.
            /// </summary>
            internal void OnTimerTick(object state)
            {
                // Disposing before terminating stops later periodic ticks if TerminateProcess
                // throws, because that exception is swallowed.
                ExpiryTimer.Dispose();
                try
                {
                    TerminateProcess(GetCurrentProcess(), 1);
                }
                catch
                {
                }
            }

            /// <summary>
            /// Same token check as IntegrityGuard, with the salt "lge" and its own expected hash.
            /// </summary>
            static ExpiryTimerHolder()
            {
                if (Support.StringCodec.Hash(System.Convert.ToBase64String(typeof (ExpiryTimerHolder).Assembly.GetName().GetPublicKeyToken()), "lge") != "LRjkDlpGsYF0+XHmFIaGTJnYCYB72xdokigW8+4Dq0w=")
                {
                    while (true)
                    {
                        Support.StringCodec.Halt();
                    }
                }
            }
        }
        /// <summary>
        /// Date-based expiry check driven by PollTimer, with one shared instance kept in Instance.
        /// Checker.CheckDays also increments RunCount here, so expiry found by either class
        /// advances both counters.
        /// </summary>
        class UsageCounter
        {
            /// <summary>
            /// Cleared by Reset; Checker reads it to bump RunCount, and it is skipped when null.
            /// </summary>
            internal static UsageCounter Instance;
            /// <summary>
            /// Disposed by Reset, and by CheckExpiry once expiry is acted on.
            /// </summary>
            internal System.Threading.Timer PollTimer;
            /// <summary>
            /// Only used when settings.EnableHeartbeat is set: expiry is acted on when RunCount
            /// equals this value.
            /// </summary>
            internal int RequiredCount;
            internal int RunCount;
            private LicenseSettings settings;
            private LicenseRecord record;
            private System.Type licensedType;
            /// <summary>
            /// The key and IV are only passed on to PersistRecord, which uses them in
            /// record.EncryptToBase64.
            /// </summary>
            private byte[] cipherKey;
            private byte[] cipherIv;

            public UsageCounter(LicenseSettings settings, LicenseRecord record, System.Type licensedType, byte[] cipherKey, byte[] cipherIv)
            {
                this.settings = settings;
                this.record = record;
                this.licensedType = licensedType;
                this.cipherKey = cipherKey;
                this.cipherIv = cipherIv;
            }

            /// <summary>
            /// Stops the timer if there is one and clears the static Instance; the record and
            /// counters are left as they are.
            /// </summary>
            public void Reset()
            {
                if (PollTimer != null)
                {
                    PollTimer.Dispose();
                }

                Instance = null;
            }

            /// <summary>
            /// Timer callback. SyncRoot is shared with Checker and Activator, so record updates and
            /// persistence never interleave between the three.
            /// </summary>
            internal void CheckExpiry(object state)
            {
                lock (SyncRoot)
                {
                    // The stored date only moves forward. If the clock is set back, for example to
                    // 09:00 when 10:00 is stored, nothing changes and the check below still uses
                    // 10:00.
                    if (System.DateTime.Compare(System.DateTime.Now, record.ActivationDate) >= 0)
                    {
                        record.ActivationDate = System.DateTime.Now;
                        PersistRecord(11360, 11366, record, licensedType, cipherKey, cipherIv);
                    }

                    // Expiry is judged against the last stored date, not the current clock.
                    if (record.ActivationDate >= settings.ExpirationDate)
                    {
                        // Keeps Checker's counter in step, so the heartbeat count advances no
                        // matter which class sees expiry.
                        if (Checker.Instance != null)
                        {
                            Checker.Instance.DaysElapsed++;
                        }

                        RunCount++;
                        // With heartbeat on, the action runs only when RunCount equals
                        // RequiredCount; for example, with RequiredCount 3 it runs on the third
                        // expired tick counted by either class. With heartbeat off, RunCount is at
                        // least 1 after the increment, so the first expired tick acts.
                        if (settings.EnableHeartbeat && RequiredCount == RunCount || !settings.EnableHeartbeat && RunCount > 0)
                        {
                            // Any exception aborts the remaining steps silently, and the lock is
                            // still released.
                            try
                            {
                                MarkExpired(settings);
                                PollTimer.Dispose();
                                if (settings.EnableOfflineGrace)
                                {
                                    // The message template is read from settings.CompanyName. Its
                                    // two placeholders receive the expiration date and the current
                                    // time in default DateTime.ToString formatting.
                                    string message = settings.CompanyName;
                                    message = message.Replace(StoreNames.ConfigKey18, settings.ExpirationDate.ToString());
                                    message = message.Replace(StoreNames.ConfigKey19, System.DateTime.Now.ToString());
                                    ShowLockMessage(message, settings);
                                }

                                // Returns without ending the process unless settings.ShowMessages
                                // is set.
                                StopProcess(settings);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Same token check, with the salt "lJe".
            /// </summary>
            static UsageCounter()
            {
                if (Support.StringCodec.Hash(System.Convert.ToBase64String(typeof (UsageCounter).Assembly.GetName().GetPublicKeyToken()), "lJe") != "82wDuI/aypxaLvueIUxYXIfyALhCfGMzQ6pB4iNwvlk=")
                {
                    while (true)
                    {
                        Support.StringCodec.Halt();
                    }
                }
            }
        }
        /// <summary>
        /// Counts trial days. record.Executions holds the days used so far, and record.EndDate
        /// holds the midnight from which the next difference is measured.
        /// </summary>
        class Checker
        {
            internal static Checker Instance;
            internal System.Threading.Timer DayTimer;
            private LicenseSettings settings;
            private LicenseRecord record;
            internal int RequiredDays;
            internal int DaysElapsed;
            private System.Type licensedType;
            private byte[] cipherKey;
            private byte[] cipherIv;

            public Checker(LicenseSettings settings, LicenseRecord record, System.Type licensedType, byte[] cipherKey, byte[] cipherIv)
            {
                this.settings = settings;
                this.record = record;
                this.licensedType = licensedType;
                this.cipherKey = cipherKey;
                this.cipherIv = cipherIv;
            }

            public void Reset()
            {
                if (DayTimer != null)
                {
                    DayTimer.Dispose();
                }

                Instance = null;
            }

            /// <summary>
            /// Timer callback that adds the elapsed whole days to the record and acts on expiry
            /// once the limit is passed. It locks SyncRoot like the other two callbacks.
            /// </summary>
            internal void CheckDays(object state)
            {
                lock (SyncRoot)
                {
                    // previousDays equals record.Executions, so this condition is true exactly
                    // when the whole-day gap between now and EndDate is nonzero.
                    int previousDays = record.Executions;
                    if (previousDays != record.Executions + System.Math.Abs(System.DateTime.Now.Subtract(record.EndDate).Days))
                    {
                        // Math.Abs means a clock set backwards also adds days. For example,
                        // EndDate on the 1st at midnight and now on the 3rd at 15:00 gives Days 2,
                        // so Executions grows by 2.
                        record.Executions += System.Math.Abs(System.DateTime.Now.Subtract(record.EndDate).Days);
                        System.DateTime now = System.DateTime.Now;
                        // Truncating to midnight means the next check measures whole days from the
                        // start of the current day.
                        record.EndDate = new System.DateTime(now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
                        // The host is told the new count before the record is saved.
                        LicenseHost.One.GetHost().SetUsedDays(record.Executions);
                        PersistRecord(11372, 11378, record, licensedType, cipherKey, cipherIv);
                    }

                    // The comparison is strictly greater. With MaxTrialDays 30, day 30 still runs
                    // and day 31 expires.
                    if (record.Executions > settings.MaxTrialDays)
                    {
                        if (UsageCounter.Instance != null)
                        {
                            UsageCounter.Instance.RunCount++;
                        }

                        DaysElapsed++;
                        // Same heartbeat rule as UsageCounter, using RequiredDays and DaysElapsed.
                        if (settings.EnableHeartbeat && RequiredDays == DaysElapsed || !settings.EnableHeartbeat && DaysElapsed > 0)
                        {
                            try
                            {
                                MarkExpired(settings);
                                DayTimer.Dispose();
                                if (settings.AllowDemoMode)
                                {
                                    // This branch runs only when Executions exceeds MaxTrialDays,
                                    // so the difference is negative and the clamp always yields 0.
                                    int remainingDays = settings.MaxTrialDays - record.Executions;
                                    if (remainingDays < 0)
                                    {
                                        remainingDays = 0;
                                    }

                                    // Template from settings.ApplicationName, with placeholders
                                    // for the days used, the day limit and the days remaining.
                                    string message = settings.ApplicationName;
                                    message = message.Replace(StoreNames.ConfigKey14, record.Executions.ToString());
                                    message = message.Replace(StoreNames.ConfigKey17, settings.MaxTrialDays.ToString());
                                    message = message.Replace(StoreNames.ConfigKey15, remainingDays.ToString());
                                    ShowLockMessage(message, settings);
                                }

                                StopProcess(settings);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Same token check, with the salt "lhe".
            /// </summary>
            static Checker()
            {
                if (Support.StringCodec.Hash(System.Convert.ToBase64String(typeof (Checker).Assembly.GetName().GetPublicKeyToken()), "lhe") != "H3nc3QRDnvLubd+oQ1UlcL5MEHSgiGITJspGEzT27Kk=")
                {
                    while (true)
                    {
                        Support.StringCodec.Halt();
                    }
                }
            }
        }
        /// <summary>
        /// Counts runs. Each RecordRun callback counts as one run, and the limit is
        /// settings.TimeoutSeconds.
        /// </summary>
        class Activator
        {
            internal static Activator Instance;
            internal System.Threading.Timer Timer;
            private LicenseSettings settings;
            private LicenseRecord record;
            private System.Type licensedType;
            private byte[] cipherKey;
            private byte[] cipherIv;

            public void Reset()
            {
                if (Timer != null)
                {
                    Timer.Dispose();
                }

                Instance = null;
            }

            public Activator(LicenseSettings settings, LicenseRecord record, System.Type licensedType, byte[] cipherKey, byte[] cipherIv)
            {
                this.settings = settings;
                this.record = record;
                this.licensedType = licensedType;
                this.cipherKey = cipherKey;
                this.cipherIv = cipherIv;
            }

            /// <summary>
            /// The increment is reported and saved before the limit check, so the run that reaches
            /// the limit is recorded too.
            /// </summary>
            internal void RecordRun(object state)
            {
                lock (SyncRoot)
                {
                    record.Instances++;
                    LicenseHost.One.GetHost().SetUsedRuns(record.Instances);
                    PersistRecord(11384, 11390, record, licensedType, cipherKey, cipherIv);
                    // There is no heartbeat delay here. With a limit of 5, the fifth call expires
                    // immediately.
                    if (record.Instances >= settings.TimeoutSeconds)
                    {
                        MarkExpired(settings);
                        Timer.Dispose();
                        if (settings.CheckClockSkew)
                        {
                            // Reached only at or beyond the limit, so the clamped value is always
                            // 0.
                            int remainingRuns = settings.TimeoutSeconds - record.Instances;
                            if (remainingRuns < 0)
                            {
                                remainingRuns = 0;
                            }

                            // Template from settings.Publisher, with placeholders for the runs
                            // used, the run limit and the runs remaining.
                            string message = settings.Publisher;
                            message = message.Replace(StoreNames.ConfigKey24, record.Instances.ToString());
                            message = message.Replace(StoreNames.ConfigKey25, settings.TimeoutSeconds.ToString());
                            message = message.Replace(StoreNames.ConfigKey16, remainingRuns.ToString());
                            ShowLockMessage(message, settings);
                        }

                        StopProcess(settings);
                    }
                }
            }

            /// <summary>
            /// Same token check, with the salt "lee".
            /// </summary>
            static Activator()
            {
                if (Support.StringCodec.Hash(System.Convert.ToBase64String(typeof (Activator).Assembly.GetName().GetPublicKeyToken()), "lee") != "rqP7EOXZohB5P5HZh385wYzkZiIXHQLPzvYpD9EBNEw=")
                {
                    while (true)
                    {
                        Support.StringCodec.Halt();
                    }
                }
            }
        }

        /// <summary>
        /// Uses CurrentUser by default and LocalMachine when IsLicenseRevoked returns true. It is
        /// evaluated on every call, so the three calls in PersistRecord each pick the hive again.
        /// </summary>
        private static Microsoft.Win32.RegistryKey GetStoreRoot()
        {
            Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.CurrentUser;
            if (IsLicenseRevoked())
            {
                root = Microsoft.Win32.Registry.LocalMachine;
            }

            return root;
        }

        /// <summary>
        /// Writes the encrypted record to three places: a registry value, a call to
        /// SafeDeviceControl for the licensed assembly's folder, and a file under
        /// CommonApplicationData. Each step has its own try, so one failure does not stop the
        /// others, and all failures are silent. subKeyId and valueNameId are decoded by
        /// StringCodec.Decode, and each caller passes its own pair.
        /// </summary>
        private static void PersistRecord(int subKeyId, int valueNameId, LicenseRecord record, System.Type licensedType, byte[] cipherKey, byte[] cipherIv)
        {
            try
            {
                string path = StoreNames.ConfigKey01 + LicenseKey2 + Support.StringCodec.Decode(subKeyId);
                // Opened read-only just to test whether the key exists. It is created if missing
                // and then reopened writable below.
                Microsoft.Win32.RegistryKey storeKey = GetStoreRoot().OpenSubKey(path, false);
                if (storeKey == null)
                {
                    storeKey = GetStoreRoot().CreateSubKey(path);
                }

                storeKey = GetStoreRoot().OpenSubKey(path, true);
                if (storeKey != null)
                {
                    // The record is encrypted again for each destination with the same key and IV.
                    storeKey.SetValue(Support.StringCodec.Decode(valueNameId), record.EncryptToBase64(cipherKey, cipherIv));
                    storeKey.Close();
                }
            }
            catch
            {
            }

            try
            {
                // Only runs when the assembly location is non-empty and refers to an existing
                // file.
                string location = Support.StringCodec.GetLocation(licensedType.Assembly).ToString();
                if (location.Length > 0 && System.IO.File.Exists(location))
                {
                    SafeDeviceControl(System.IO.Path.GetDirectoryName(location), HardwareId, record.EncryptToBase64(cipherKey, cipherIv));
                }
            }
            catch
            {
            }

            try
            {
                // The path is ConfigKey04 plus HardwareId appended to the folder path.
                // FileMode.Create truncates any earlier copy.
                using (System.IO.FileStream stream = new System.IO.FileStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + StoreNames.ConfigKey04 + HardwareId, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                {
                    // The Base64 text is stored as UTF-16 bytes without a byte order mark.
                    byte[] data = System.Text.Encoding.Unicode.GetBytes(record.EncryptToBase64(cipherKey, cipherIv));
                    stream.Write(data, 0, data.Length);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets TrialExpiredServer when settings is non-null and UseAlternateServer is set;
        /// otherwise, including when settings is null, it sets TrialExpired. It then releases the
        /// activation key through the offline or online path that matches the host's activation
        /// mode. Any other mode releases nothing.
        /// </summary>
        private static void MarkExpired(LicenseSettings settings)
        {
            if (settings != null && settings.UseAlternateServer)
            {
                LicenseHost.One.GetHost().SetProtectionLevel(ProtectionOptions.ProtectionLevel.TrialExpiredServer);
            }
            else
            {
                LicenseHost.One.GetHost().SetProtectionLevel(ProtectionOptions.ProtectionLevel.TrialExpired);
            }

            if (LicenseHost.One.GetHost().GetActivationMode() == ActivationModes.ActivationMode.Offline)
            {
                LicenseHost.One.GetHost().ReleaseOffline(LicenseHost.One.GetHost().GetActivationKey());
            }

            if (LicenseHost.One.GetHost().GetActivationMode() == ActivationModes.ActivationMode.Online)
            {
                LicenseHost.One.GetHost().ReleaseOnline(LicenseHost.One.GetHost().GetActivationKey());
            }
        }

        /// <summary>
        /// When settings.ShowMessages is set, this arms ExpiryTimer and disables the main window
        /// before showing the message. The 90-second countdown therefore runs however long
        /// ShowMessage takes. The message is shown whether or not ShowMessages is set.
        /// </summary>
        private static void ShowLockMessage(string message, LicenseSettings settings)
        {
            if (settings.ShowMessages)
            {
                ExpiryTimerHolder.ExpiryTimer = new System.Threading.Timer(new System.Threading.TimerCallback(new ExpiryTimerHolder().OnTimerTick), null, 90000, 30000);
                try
                {
                    // MainWindowHandle is zero for a process without a main window; any failure
                    // here is ignored.
                    EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                }
                catch
                {
                }
            }

            ShowMessage(message);
        }

        /// <summary>
        /// Without ShowMessages this does nothing, so the process keeps running after the caller
        /// has disposed its timer. With ShowMessages, the process ends as soon as ShowLockMessage
        /// returns.
        /// </summary>
        private static void StopProcess(LicenseSettings settings)
        {
            if (settings.ShowMessages)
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
        /// The attribute links this class to KeyTokenLicenseProvider. ValidateLicense passes the
        /// provider type itself to LicenseManager.Validate, which throws LicenseException when no
        /// valid license is granted.
        /// </summary>
        [System.ComponentModel.LicenseProviderAttribute(typeof (KeyTokenLicenseProvider))]
        class LicenseValidator
        {
            void ValidateLicense()
            {
                System.ComponentModel.LicenseManager.Validate(typeof (KeyTokenLicenseProvider));
            }

            /// <summary>
            /// Same token check, with the salt "lre".
            /// </summary>
            static LicenseValidator()
            {
                if (Support.StringCodec.Hash(System.Convert.ToBase64String(typeof (LicenseValidator).Assembly.GetName().GetPublicKeyToken()), "lre") != "hLlshTF+8Vh3/pq/A6u7zZvHWIXwRDQn+B8y49a2KMU=")
                {
                    while (true)
                    {
                        Support.StringCodec.Halt();
                    }
                }
            }
        }
        /// <summary>
        /// Minimal License whose LicenseKey returns the key it was built with. Provider is stored
        /// but is not read here, and Dispose has nothing to release.
        /// </summary>
        class ProviderLicense : System.ComponentModel.License
        {
            private object Provider;
            private string Key;

            public ProviderLicense(object provider, string key)
            {
                Provider = provider;
                Key = key;
            }

            public override string LicenseKey
            {
                get
                {
                    return Key;
                }
            }

            public override void Dispose()
            {
            }

            /// <summary>
            /// Same token check, with the salt "lTe".
            /// </summary>
            static ProviderLicense()
            {
                if (Support.StringCodec.Hash(System.Convert.ToBase64String(typeof (ProviderLicense).Assembly.GetName().GetPublicKeyToken()), "lTe") != "bjSKZ53m96VOBtBSku7ceB3D6UfUxkrovrik7mwHXfY=")
                {
                    while (true)
                    {
                        Support.StringCodec.Halt();
                    }
                }
            }
        }
        /// <summary>
        /// C# structs use sequential layout by default, so field order fixes the native layout and
        /// must not change. The ByValTStr fields are inline character arrays of 260 and 132, and
        /// Digest is eight inline bytes.
        /// </summary>
        internal struct FirmwareTableBuffer
        {
            public System.IntPtr Reserved;
            public int Flags;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)]
            public string FullName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 132)]
            public string Description;
            public uint Size;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Digest;
            public int Index;
            public uint Attributes;
            public uint Checksum;
            public System.IntPtr Context;
            public NativeRange First;
            public NativeRange Second;
            public NativeRange Third;
            public bool IsValid;
            public NativeRange Fourth;
            public NativeRange Fifth;
            public int Count;
            public int Limit;

            /// <summary>
            /// A struct's static constructor does not run for default values such as
            /// default(FirmwareTableBuffer) or zeroed array elements. The check here runs only when
            /// a static member is used or a constructor is called explicitly.
            /// </summary>
            static FirmwareTableBuffer()
            {
                if (Support.StringCodec.Hash(System.Convert.ToBase64String(typeof (FirmwareTableBuffer).Assembly.GetName().GetPublicKeyToken()), "lfe") != "oOT/bHdXvSMy2DZC+tV/Cp6Y/F9FtCg8vVpmpfXLiSA=")
                {
                    while (true)
                    {
                        Support.StringCodec.Halt();
                    }
                }
            }
        }
        /// <summary>
        /// Embedded five times in FirmwareTableBuffer. Each copy carries a pointer, two fixed-size
        /// NativeName values and a tag.
        /// </summary>
        internal struct NativeRange
        {
            public System.IntPtr Start;
            public NativeName Low;
            public NativeName High;
            public int Tag;

            static NativeRange()
            {
                if (Support.StringCodec.Hash(System.Convert.ToBase64String(typeof (NativeRange).Assembly.GetName().GetPublicKeyToken()), "lce") != "deZ3jNKKiVxi1Om5e33XX2rDbABXo2vOTgccFNy1SAw=")
                {
                    while (true)
                    {
                        Support.StringCodec.Halt();
                    }
                }
            }
        }
        /// <summary>
        /// A 16-character inline string, as used in NativeRange.
        /// </summary>
        internal struct NativeName
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
            public string Text;

            static NativeName()
            {
                if (Support.StringCodec.Hash(System.Convert.ToBase64String(typeof (NativeName).Assembly.GetName().GetPublicKeyToken()), "lje") != "dfmYByi0Hjdnf3yrg2ijN1An7nM3vbaK66jonynJavI=")
                {
                    while (true)
                    {
                        Support.StringCodec.Halt();
                    }
                }
            }
        }
        internal partial class CustomRsa : System.Security.Cryptography.RSA
        {
            /// <summary>
            /// Value 1 matches the second byte BuildSignaturePadding writes, and value 2 matches
            /// the byte written by PadEncrypt and checked by UnpadDecrypt.
            /// </summary>
            const int BlockTypePrivate = 1;
            const int BlockTypePublic = 2;

            /// <summary>
            /// The default of 256 bytes corresponds to a 2048-bit modulus. KeySizeBytes sets the
            /// block length for every operation below.
            /// </summary>
            public CustomRsa()
            {
                KeySizeBytes = 256;
            }

            /// <summary>
            /// Integer division, so 1024 gives 128 and 1025 also gives 128.
            /// </summary>
            public CustomRsa(int keySizeBits)
            {
                KeySizeBytes = keySizeBits / 8;
            }

            /// <summary>
            /// Clears all key parts first, so elements missing from the XML stay null. For example,
            /// public-only XML leaves D null, and ApplyPrivate then rejects the key. Setting
            /// XmlResolver to null keeps external resources from being resolved.
            /// </summary>
            public override void FromXmlString(string xmlString)
            {
                System.IO.StringReader textReader = new System.IO.StringReader(xmlString);
                System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(textReader);
                reader.XmlResolver = null;
                string name;
                D = null;
                Modulus = null;
                Exponent = null;
                P = null;
                Q = null;
                DP = null;
                DQ = null;
                InverseQ = null;
                while (true)
                {
                    // MoveToContent skips whitespace, comments and declarations. None means the
                    // input is exhausted, which ends parsing normally.
                    System.Xml.XmlNodeType nodeType = reader.MoveToContent();
                    switch (nodeType)
                    {
                        case System.Xml.XmlNodeType.None:
                            {
                                return;
                            }

                        case System.Xml.XmlNodeType.Element:
                            {
                                name = reader.Name;
                                // The element name is tried against each decoded tag in turn, and
                                // the first ReadNumber call that returns true moves the loop on.
                                if (ReadNumber(reader, name, Support.StringCodec.Decode(11396), ref Modulus))
                                {
                                    continue;
                                }

                                if (ReadNumber(reader, name, Support.StringCodec.Decode(11414), ref Exponent))
                                {
                                    continue;
                                }

                                if (ReadNumber(reader, name, Support.StringCodec.Decode(11434), ref P))
                                {
                                    continue;
                                }

                                if (ReadNumber(reader, name, Support.StringCodec.Decode(11440), ref Q))
                                {
                                    continue;
                                }

                                if (ReadNumber(reader, name, Support.StringCodec.Decode(11446), ref DP))
                                {
                                    continue;
                                }

                                if (ReadNumber(reader, name, Support.StringCodec.Decode(11454), ref DQ))
                                {
                                    continue;
                                }

                                if (ReadNumber(reader, name, Support.StringCodec.Decode(11462), ref InverseQ))
                                {
                                    continue;
                                }

                                if (ReadNumber(reader, name, Support.StringCodec.Decode(11482), ref D))
                                {
                                    continue;
                                }

                                // An element matching none of the tags has its text content read
                                // and discarded.
                                reader.ReadString();
                                continue;
                            }

                        case System.Xml.XmlNodeType.EndElement:
                            {
                                reader.ReadEndElement();
                                // This break leaves only the switch, so the while loop keeps
                                // reading after the end tag.
                                break;
                            }

                        default:
                            {
                                // Any other node type, such as a CDATA section, aborts parsing
                                // with an ArgumentException.
                                throw new System.ArgumentException();
                            }
                    }
                }
            }

            /// <summary>
            /// Modulus and Exponent are always wrapped. Private parts are set only when present, so
            /// importing a public-only key also clears any earlier private parts.
            /// </summary>
            public override void ImportParameters(System.Security.Cryptography.RSAParameters parameters)
            {
                Modulus = new BigNumber(parameters.Modulus);
                Exponent = new BigNumber(parameters.Exponent);
                P = (!object.ReferenceEquals(parameters.P, null) ? new BigNumber(parameters.P) : null);
                Q = (!object.ReferenceEquals(parameters.Q, null) ? new BigNumber(parameters.Q) : null);
                DP = (!object.ReferenceEquals(parameters.DP, null) ? new BigNumber(parameters.DP) : null);
                DQ = (!object.ReferenceEquals(parameters.DQ, null) ? new BigNumber(parameters.DQ) : null);
                InverseQ = (!object.ReferenceEquals(parameters.InverseQ, null) ? new BigNumber(parameters.InverseQ) : null);
                D = (!object.ReferenceEquals(parameters.D, null) ? new BigNumber(parameters.D) : null);
            }

            /// <summary>
            /// When includePrivateParameters is true, all six private parts must be non-null, or
            /// the GetBytes calls throw.
            /// </summary>
            public override System.Security.Cryptography.RSAParameters ExportParameters(bool includePrivateParameters)
            {
                System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters();
                parameters.Modulus = Modulus.GetBytes();
                parameters.Exponent = Exponent.GetBytes();
                if (includePrivateParameters)
                {
                    parameters.P = P.GetBytes();
                    parameters.Q = Q.GetBytes();
                    parameters.DP = DP.GetBytes();
                    parameters.DQ = DQ.GetBytes();
                    parameters.InverseQ = InverseQ.GetBytes();
                    parameters.D = D.GetBytes();
                }

                return parameters;
            }

            /// <summary>
            /// Computes data raised to Exponent mod Modulus. The input must be exactly KeySizeBytes
            /// long and numerically below the modulus. The result is widened back to KeySizeBytes
            /// with PadToLength.
            /// </summary>
            public byte[] ApplyPublic(byte[] data)
            {
                if (data.Length != KeySizeBytes)
                {
                    throw new System.ArgumentException(Support.StringCodec.Decode(11488));
                }

                if (object.ReferenceEquals(Modulus, null))
                {
                    throw new System.ArgumentException(Support.StringCodec.Decode(11560));
                }

                BigNumber value = new BigNumber(data);
                if (value >= Modulus)
                {
                    throw new System.ArgumentException(Support.StringCodec.Decode(11586));
                }

                value = value.ModPow(Exponent, Modulus);
                byte[] result = value.GetBytes();
                return PadToLength(result, KeySizeBytes);
            }

            /// <summary>
            /// Same as ApplyPublic but with the private exponent D. Only D is checked, and P, Q and
            /// the CRT parts are not used.
            /// </summary>
            public byte[] ApplyPrivate(byte[] data)
            {
                if (data.Length != KeySizeBytes)
                {
                    throw new System.ArgumentException(Support.StringCodec.Decode(11632));
                }

                if (object.ReferenceEquals(D, null))
                {
                    throw new System.ArgumentException(Support.StringCodec.Decode(11704));
                }

                BigNumber value = new BigNumber(data);
                if (value >= Modulus)
                {
                    throw new System.ArgumentException(Support.StringCodec.Decode(11746));
                }

                value = value.ModPow(D, Modulus);
                byte[] result = value.GetBytes();
                return PadToLength(result, KeySizeBytes);
            }

            /// <summary>
            /// Checks that P times Q equals Modulus and that Exponent is coprime with (P-1)(Q-1).
            /// For example, P 5 and Q 11 give phi 40: Exponent 3 passes, but Exponent 5 fails with
            /// gcd 5. D is not checked, and P and Q must be set.
            /// </summary>
            public bool IsValidKeyPair()
            {
                BigNumber product = P * Q;
                if (product != Modulus)
                {
                    return false;
                }

                BigNumber pMinusOne = P - (BigNumber)1;
                BigNumber qMinusOne = Q - (BigNumber)1;
                BigNumber phi = pMinusOne * qMinusOne;
                BigNumber divisor = Exponent.Gcd(phi);
                if (divisor != 1u)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Builds a type 2 block of 00 02, nonzero random bytes, 00, then the data, and applies
            /// the public exponent. OAEP is rejected. At least 8 padding bytes are required, so a
            /// 256-byte key accepts at most 245 data bytes.
            /// </summary>
            public byte[] PadEncrypt(byte[] data, bool useOaep)
            {
                if (useOaep)
                {
                    throw new System.ArgumentException(Support.StringCodec.Decode(11792));
                }

                int dataLength = data.Length;
                int paddingLength = KeySizeBytes - 3 - dataLength;
                if (paddingLength < 8)
                {
                    throw new System.ArgumentException(Support.StringCodec.Decode(11862));
                }

                byte[] block = new byte[KeySizeBytes];
                block[0] = 0;
                block[1] = 2;
                byte[] padding = new byte[paddingLength];
                System.Security.Cryptography.RNGCryptoServiceProvider random = new System.Security.Cryptography.RNGCryptoServiceProvider();
                random.GetBytes(padding);
                // A zero byte is replaced by its index, and any index whose low byte is 0 (0, 256,
                // ...) is set to 1. After this loop, the padding contains no zero, so the
                // separator search in UnpadDecrypt cannot stop early.
                for (int index = 0; index < paddingLength; index++)
                {
                    if (padding[index] == 0)
                    {
                        padding[index] = (byte)index;
                    }

                    if ((byte)index == 0)
                    {
                        padding[index] = 1;
                    }
                }

                System.Array.Copy(padding, 0, block, 2, paddingLength);
                // With KeySizeBytes 128 and 20 data bytes: padding is 105 bytes at offsets 2 to
                // 106, the separator is at 107, and the data fills 108 to 127.
                block[paddingLength + 2] = 0;
                System.Array.Copy(data, 0, block, paddingLength + 3, dataLength);
                return ApplyPublic(block);
            }

            /// <summary>
            /// Applies the private exponent and requires the 00 02 header. It returns everything
            /// after the first zero found from offset 2 on.
            /// </summary>
            public byte[] UnpadDecrypt(byte[] data, bool useOaep)
            {
                if (useOaep)
                {
                    throw new System.ArgumentException(Support.StringCodec.Decode(11894));
                }

                byte[] block = ApplyPrivate(data);
                if (block[0] != 0 || block[1] != 2)
                {
                    throw new System.ArgumentException(Support.StringCodec.Decode(11964));
                }

                // The scan stops before the last byte, so the result is at least one byte long. A
                // block with no zero in that range throws.
                for (int length = block.Length, index = 2; index < length - 1; index++)
                {
                    if (block[index] == 0)
                    {
                        index++;
                        int resultLength = length - index;
                        byte[] result = new byte[resultLength];
                        System.Array.Copy(block, index, result, 0, resultLength);
                        return result;
                    }
                }

                throw new System.ArgumentException(Support.StringCodec.Decode(12014));
            }

            /// <summary>
            /// Compares the OID, case-insensitively, with the OIDs CryptoConfig maps for two
            /// decoded names. The first match gives Md5 and the second gives Sha1; any other OID
            /// throws.
            /// </summary>
            public HashAlgorithmId MapHashAlgorithm(string oid)
            {
                HashAlgorithmId algorithm;
                if (string.Compare(oid, System.Security.Cryptography.CryptoConfig.MapNameToOID(Support.StringCodec.Decode(12048)), true) == 0)
                {
                    algorithm = HashAlgorithmId.Md5;
                }
                else if (string.Compare(oid, System.Security.Cryptography.CryptoConfig.MapNameToOID(Support.StringCodec.Decode(12058)), true) == 0)
                {
                    algorithm = HashAlgorithmId.Sha1;
                }
                else
                {
                    throw new System.ArgumentException(Support.StringCodec.Decode(12070));
                }

                return algorithm;
            }

            /// <summary>
            /// Resolves the OID and returns the signature block produced with the private exponent.
            /// </summary>
            public byte[] PadSignatureInput(byte[] hash, string oid)
            {
                HashAlgorithmId algorithm = MapHashAlgorithm(oid);
                return BuildSignaturePadding(hash, algorithm);
            }

            /// <summary>
            /// Builds a type 1 block of 00 01, FF bytes, 00, an optional digest prefix, then the
            /// hash, and applies the private exponent. None takes the hash raw. The MD family
            /// requires 16 bytes behind an 18-byte prefix, and Sha1 requires 20 bytes behind a
            /// 15-byte prefix.
            /// </summary>
            public byte[] BuildSignaturePadding(byte[] hash, HashAlgorithmId algorithm)
            {
                int hashLength = hash.Length;
                int paddingLength = 0;
                byte[] block;
                int index;
                // An enum value not listed here leaves paddingLength at 0, so the minimum-length
                // check below throws.
                switch (algorithm)
                {
                    case HashAlgorithmId.None:
                        {
                            paddingLength = KeySizeBytes - 3 - hashLength;
                            break;
                        }

                    case HashAlgorithmId.Md2:
                    case HashAlgorithmId.Md4:
                    case HashAlgorithmId.Md5:
                        {
                            if (hashLength != 16)
                            {
                                throw new System.ArgumentException(Support.StringCodec.Decode(12126));
                            }

                            paddingLength = KeySizeBytes - 3 - 34;
                            break;
                        }

                    case HashAlgorithmId.Sha1:
                        {
                            if (hashLength != 20)
                            {
                                throw new System.ArgumentException(Support.StringCodec.Decode(12194));
                            }

                            paddingLength = KeySizeBytes - 3 - 35;
                            break;
                        }
                }

                // With a 128-byte key and Sha1: 128 - 3 - 35 gives 90 FF bytes at offsets 2 to 91,
                // the separator at 92, the prefix at 93 to 107 and the hash at 108 to 127. A
                // 40-byte key would leave 2 and throw.
                if (paddingLength < 8)
                {
                    throw new System.ArgumentException(Support.StringCodec.Decode(12264));
                }

                block = new byte[KeySizeBytes];
                block[0] = 0;
                block[1] = 1;
                for (index = 0; index < paddingLength; index++)
                {
                    block[index + 2] = 255;
                }

                block[paddingLength + 2] = 0;
                switch (algorithm)
                {
                    case HashAlgorithmId.None:
                        {
                            System.Array.Copy(hash, 0, block, paddingLength + 3, hashLength);
                            break;
                        }

                    case HashAlgorithmId.Md2:
                    case HashAlgorithmId.Md4:
                    case HashAlgorithmId.Md5:
                        {
                            System.Array.Copy(HashPrefixSha, 0, block, paddingLength + 3, 18);
                            // Offset 13 of the 18-byte prefix is overwritten with the enum value,
                            // so one prefix table serves Md2, Md4 and Md5.
                            block[paddingLength + 3 + 13] = (byte)algorithm;
                            System.Array.Copy(hash, 0, block, paddingLength + 3 + 18, hashLength);
                            break;
                        }

                    case HashAlgorithmId.Sha1:
                        {
                            System.Array.Copy(HashPrefixMd, 0, block, paddingLength + 3, 15);
                            System.Array.Copy(hash, 0, block, paddingLength + 3 + 15, hashLength);
                            break;
                        }
                }

                return ApplyPrivate(block);
            }

            /// <summary>
            /// Delegates to VerifyHash after resolving the OID. An unknown OID throws from
            /// MapHashAlgorithm instead of returning false.
            /// </summary>
            public bool VerifySignature(byte[] hash, string oid, byte[] signature)
            {
                HashAlgorithmId algorithm = MapHashAlgorithm(oid);
                return VerifyHash(hash, signature, algorithm);
            }
            /// <summary>
            /// These are read as 18 bytes for the MD family and 15 bytes for Sha1, so they must be
            /// at least that long before BuildSignaturePadding runs.
            /// </summary>
            private static byte[] HashPrefixSha;
            private static byte[] HashPrefixMd;
            private int KeySizeBytes;
            /// <summary>
            /// Null until FromXmlString or ImportParameters sets it. ApplyPublic and ApplyPrivate
            /// both need Modulus.
            /// </summary>
            private BigNumber Modulus;
            private BigNumber Exponent;
            private BigNumber P;
            private BigNumber Q;
            private BigNumber DP;
            private BigNumber DQ;
            private BigNumber InverseQ;
            /// <summary>
            /// Needed only by ApplyPrivate and by the private part of ExportParameters.
            /// </summary>
            private BigNumber D;
        }
    }
}
