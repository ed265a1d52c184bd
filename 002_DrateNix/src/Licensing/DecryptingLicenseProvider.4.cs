/*
 * Counts trial usage on timer ticks and provides the RSA and big-integer types used by the license
 * provider. UsageTracker.OnTimerTick and ExpirationTimer.OnExpiryTick both run under the shared
 * DecryptingLicenseProvider.SyncRoot lock. Each advances a counter in its KeyProtector state and
 * writes state.EncryptLicense output to a registry value, next to the host assembly and to a file
 * under the common application-data folder. Once the counter reaches a LicenseSettings limit, each
 * sets a license status, disposes its own timer, may show a message and may end the process.
 * PaddedRsa does RSA with PKCS#1 v1.5 style padding on top of BigNumber, which stores unsigned
 * values as 32-bit words.
 */
using System;
using System.IO;
using System.Xml;
using System.Security;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Management;
using App.Shared;
using Engine;
using States;
using Actions;
using LicenseGuard;

namespace Licensing
{
    partial class DecryptingLicenseProvider : LicenseProvider
    {
        partial class UsageTracker
        {
            /// <summary>
            /// Derives a value from the assembly's public key token via LicenseChecker.fge and
            /// compares it with the embedded constant. On a mismatch the type initializer never
            /// returns and keeps calling LicenseChecker.ce4DmfsmSrOT856tDgfrkMb, so any first use
            /// of UsageTracker blocks on that thread.
            /// </summary>
            static UsageTracker()
            {
                if (LicenseChecker.fge(Convert.ToBase64String(typeof(UsageTracker).Assembly.GetName().GetPublicKeyToken()), "Pte") != "57l5kbqjd3hqXTLLWTV5Cv0xXhAy3HV5A8kDoyPMCnk=") while (true) LicenseChecker.ce4DmfsmSrOT856tDgfrkMb();
            }

            /// <summary>
            /// Timer callback with the TimerCallback signature, so it can run on a pool thread. Its
            /// argument is ignored. It accumulates elapsed days into state.DaysRemaining, saves the
            /// encrypted state in three places and, once the count passes
            /// settings.CheckIntervalDays, applies the blocking steps.
            /// </summary>
            internal void OnTimerTick(object timerState)
            {
                // Takes the lock shared with OnExpiryTick so the two callbacks never update state
                // or write the same stores at the same time. The finally block below releases it
                // on every path, including the early return.
                System.Threading.Monitor.Enter(DecryptingLicenseProvider.SyncRoot);
                try
                {
                    int previousDays = state.DaysRemaining;
                    // The comparison is true whenever the absolute whole-day gap between now and
                    // state.CurrentDate is nonzero. Because of Math.Abs, moving the clock
                    // backwards adds days just like moving it forwards. Within the same day as the
                    // stored date the gap is 0 and nothing is persisted.
                    if (previousDays != state.DaysRemaining + Math.Abs(System.DateTime.Now.Subtract(state.CurrentDate).Days))
                    {
                        // Example: CurrentDate three days ago and DaysRemaining 5 gives
                        // DaysRemaining 8. The count only grows here and is never reduced by this
                        // method.
                        state.DaysRemaining += Math.Abs(System.DateTime.Now.Subtract(state.CurrentDate).Days);

                        // Stores today at midnight rather than DateTime.Now. Later ticks on the
                        // same day then measure a gap of 0 days, and the counter advances once per
                        // calendar day.
                        DateTime today = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
                        state.CurrentDate = today;

                        // Pushes the new count to the LicenseService instance before persisting
                        // it, so the service sees the update even if every store below fails.
                        LicenseService.cVe().v2e(state.DaysRemaining);

                        //Registry
                        #region Registry
                        try
                        {
                            // The subkey path is LookupText01 plus LicenseServer plus a string
                            // from LicenseChecker.ffe. All three open and create calls below must
                            // build the same path.
                            string basePath = DecryptingLicenseProvider.StringTable.LookupText01;
                            string subKeyPath = DecryptingLicenseProvider.LicenseServer + LicenseChecker.ffe(11372);

                            RegistryKey rootKey;

                            rootKey = Microsoft.Win32.Registry.CurrentUser;
                            // R4e() switches the hive from HKEY_CURRENT_USER to
                            // HKEY_LOCAL_MACHINE. The check is repeated before each registry call
                            // because rootKey is reassigned each time.
                            if (DecryptingLicenseProvider.R4e())
                            {
                                rootKey = Microsoft.Win32.Registry.LocalMachine;
                            }

                            // The first open is read-only and only tests whether the key exists.
                            // When it is missing, CreateSubKey makes it, and the key is then
                            // reopened for writing below.
                            RegistryKey subKey = rootKey.OpenSubKey(basePath + subKeyPath, false);
                            if (subKey == null)
                            {
                                rootKey = Microsoft.Win32.Registry.CurrentUser;
                                if (DecryptingLicenseProvider.R4e())
                                {
                                    rootKey = Microsoft.Win32.Registry.LocalMachine;
                                }

                                subKey = rootKey.CreateSubKey(basePath + subKeyPath);
                            }

                            rootKey = Microsoft.Win32.Registry.CurrentUser;
                            if (DecryptingLicenseProvider.R4e())
                            {
                                rootKey = Microsoft.Win32.Registry.LocalMachine;
                            }

                            // The value is written only when the writable open succeeds. Any
                            // failure in this region, such as missing permission for
                            // HKEY_LOCAL_MACHINE, is swallowed so the other stores still run.
                            subKey = rootKey.OpenSubKey(basePath + subKeyPath, true);
                            if (subKey != null)
                            {
                                subKey.SetValue(LicenseChecker.ffe(11378), state.EncryptLicense(key, iv2));
                                subKey.Close();
                            }
                        }
                        catch
                        {
                        }
                        #endregion

                        //LocalApp
                        #region LocalApp
                        try
                        {
                            // Gets a path from the host type's assembly through
                            // LicenseChecker.f1e. An empty path or a file that does not exist
                            // skips this store without error.
                            string assemblyPath = LicenseChecker.f1e(hostType.Assembly).ToString();
                            if (assemblyPath.Length > 0 && File.Exists(assemblyPath))
                            {
                                // Passes the assembly's directory, the product name and a fresh
                                // EncryptLicense string to GetNumericId. Any exception it raises
                                // is swallowed here.
                                DecryptingLicenseProvider.GetNumericId(Path.GetDirectoryName(assemblyPath), DecryptingLicenseProvider.ProductName, state.EncryptLicense(key, iv2));
                            }
                        }
                        catch
                        {
                        }
                        #endregion

                        //Local File
                        #region Local File
                        try
                        {
                            // FileMode.Create truncates an existing file, so the file holds only
                            // the latest encrypted state. The path is a plain concatenation of the
                            // common application-data folder, LookupText04 and ProductName, with
                            // no separator added.
                            FileStream stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + DecryptingLicenseProvider.StringTable.LookupText04 + DecryptingLicenseProvider.ProductName, FileMode.Create, FileAccess.ReadWrite);
                            // Encodes as UTF-16 (Encoding.Unicode) without a byte-order mark, so
                            // any reader must decode the bytes the same way.
                            byte[] data = System.Text.Encoding.Unicode.GetBytes(state.EncryptLicense(key, iv2));
                            stream.Write(data, 0, data.Length);
                            stream.Close();
                        }
                        catch
                        {
                        }
                        #endregion
                    }

                    //Block
                    if (state.DaysRemaining > settings.CheckIntervalDays)
                    {
                        // The RegistryWatcher singleton may be absent. Its count is bumped only
                        // when an instance exists.
                        if (DecryptingLicenseProvider.RegistryWatcher.Instance != null)
                        {
                            DecryptingLicenseProvider.RegistryWatcher.Instance.count++;
                        }

                        HitCount++;

                        // In count mode, blocking happens on the tick where HitCount equals
                        // TriggerCount exactly; a HitCount already past TriggerCount never
                        // triggers. Otherwise HitCount was just incremented and is always above 0,
                        // so the first tick over the limit blocks.
                        if ((settings.CountMode && TriggerCount == HitCount) || (!settings.CountMode && HitCount > 0))
                        {
                            try
                            {
                                // The demo flag picks one of two LicenseStatus values. The null
                                // check here comes after settings has already been dereferenced
                                // above.
                                if (settings != null && settings.IsDemo)
                                {
                                    LicenseService.cVe().vce((LicenseStatus)12);
                                }
                                else
                                {
                                    LicenseService.cVe().vce((LicenseStatus)3);
                                }

                                // Depending on the ActivationInfo value from vEe, the value from
                                // vOe is passed to vge or to vCe. Other ActivationInfo values call
                                // neither.
                                if (LicenseService.cVe().vEe() == (ActivationInfo)2) LicenseService.cVe().vge(LicenseService.cVe().vOe());
                                if (LicenseService.cVe().vEe() == (ActivationInfo)1) LicenseService.cVe().vCe(LicenseService.cVe().vOe());
                                // Disposing CheckTimer stops further ticks, so the blocking steps
                                // run at most once per tracker.
                                CheckTimer.Dispose();

                                if (settings.AllowDebug)
                                {
                                    // Clamped to zero because the count is already past the limit
                                    // here. Example: limit 30 and count 32 gives -2, shown as 0.
                                    int remaining = settings.CheckIntervalDays - state.DaysRemaining;
                                    if (remaining < 0)
                                    {
                                        remaining = 0;
                                    }

                                    string message = settings.PrimaryMessage;
                                    // Fills three placeholders from the string table in
                                    // PrimaryMessage: the current count, the limit and the clamped
                                    // remainder.
                                    message = message.Replace(DecryptingLicenseProvider.StringTable.LookupText14, state.DaysRemaining.ToString());
                                    message = message.Replace(DecryptingLicenseProvider.StringTable.LookupText17, settings.CheckIntervalDays.ToString());
                                    message = message.Replace(DecryptingLicenseProvider.StringTable.LookupText15, remaining.ToString());

                                    if (settings.RestartApplication)
                                    {
                                        // Starts a RestartTimer whose OnTimeout first fires after
                                        // 90 s and then every 30 s. The main window is disabled so
                                        // the user cannot keep working while the message is up. A
                                        // failure to disable it is ignored.
                                        DecryptingLicenseProvider.RestartTimer.Timer = new System.Threading.Timer(new System.Threading.TimerCallback(new RestartTimer().OnTimeout), null, 90000, 30000);
                                        try
                                        {
                                            DecryptingLicenseProvider.EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    DecryptingLicenseProvider.ShowMessage(message);
                                }

                                // When a restart is configured, the process is ended with exit
                                // code 1 even if no message was shown. The return skips nothing
                                // further in this method, and the finally block still releases the
                                // lock.
                                if (settings.RestartApplication)
                                {
                                    try
                                    {
                                        DecryptingLicenseProvider.TerminateProcess(DecryptingLicenseProvider.GetCurrentProcess(), 1);
                                    }
                                    catch
                                    {
                                    }
                                    return;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(DecryptingLicenseProvider.SyncRoot);
                }
            }

        }

        /// <summary>
        /// Limits use by counting ticks rather than days. Each OnExpiryTick bumps state.Revision,
        /// persists the encrypted state to the same three stores as UsageTracker, and blocks once
        /// Revision reaches settings.Priority.
        /// </summary>
        class ExpirationTimer
        {
            /// <summary>
            /// Holds the active timer object; ReleaseTimer clears it.
            /// </summary>
            internal static ExpirationTimer Instance;
            /// <summary>
            /// The timer that drives OnExpiryTick. It is disposed either by ReleaseTimer or by the
            /// callback itself after blocking.
            /// </summary>
            internal System.Threading.Timer ExpiryTimer;

            LicenseSettings settings;
            KeyProtector state;
            Type hostType;
            /// <summary>
            /// Key and salt passed unchanged to state.EncryptLicense on every save.
            /// </summary>
            byte[] keyMaterial;
            byte[] salt;

            /// <summary>
            /// Tolerates a timer that was never set. Instance is cleared even then, so a later
            /// caller sees no active expiration timer.
            /// </summary>
            public void ReleaseTimer()
            {
                if (ExpiryTimer != null)
                {
                    ExpiryTimer.Dispose();
                }

                ExpirationTimer.Instance = null;
            }

            /// <summary>
            /// Stores the settings, state, host type and key material for later ticks. It does not
            /// start ExpiryTimer, which is assigned from outside through the internal field.
            /// </summary>
            public ExpirationTimer(LicenseSettings licenseSettings, KeyProtector keyProtector, Type type, byte[] keyData, byte[] saltData)
            {
                RuntimeInitializer.Initialize();

                keyMaterial = new byte[0];
                salt = new byte[0];

                settings = licenseSettings;
                state = keyProtector;
                hostType = type;

                keyMaterial = keyData;
                salt = saltData;
            }

            /// <summary>
            /// On first use, compares a value derived from the public key token with the embedded
            /// constant. On a mismatch it loops forever calling
            /// LicenseChecker.ce4DmfsmSrOT856tDgfrkMb.
            /// </summary>
            static ExpirationTimer()
            {
                if (LicenseChecker.fge(Convert.ToBase64String(typeof(ExpirationTimer).Assembly.GetName().GetPublicKeyToken()), "Pze") != "HS1S+JuIbZzjtkOmSPpLlYl00Nr8K952I6vCGAyvpHU=") while (true) LicenseChecker.ce4DmfsmSrOT856tDgfrkMb();
            }

            /// <summary>
            /// Timer callback. It holds the SyncRoot lock shared with UsageTracker for the whole
            /// tick, so state writes and store updates from the two callbacks never overlap.
            /// </summary>
            internal void OnExpiryTick(object timerState)
            {
                System.Threading.Monitor.Enter(DecryptingLicenseProvider.SyncRoot);
                try
                {
                    // Counts ticks, not elapsed time. With Priority 10 the blocking branch first
                    // runs on the tenth tick.
                    state.Revision++;
                    LicenseService.cVe().Ofe(state.Revision);

                    //Registry
                    #region Registry
                    try
                    {
                        string basePath = DecryptingLicenseProvider.StringTable.LookupText01;
                        // Same registry sequence as in UsageTracker: open read-only, create if
                        // missing, then reopen writable. The subkey suffix and the value name come
                        // from different LicenseChecker.ffe entries, so the two trackers keep
                        // separate values.
                        string subKeyPath = DecryptingLicenseProvider.LicenseServer + LicenseChecker.ffe(11384);

                        RegistryKey rootKey;

                        rootKey = Microsoft.Win32.Registry.CurrentUser;
                        if (DecryptingLicenseProvider.R4e())
                        {
                            rootKey = Microsoft.Win32.Registry.LocalMachine;
                        }

                        RegistryKey subKey = rootKey.OpenSubKey(basePath + subKeyPath, false);
                        if (subKey == null)
                        {
                            rootKey = Microsoft.Win32.Registry.CurrentUser;
                            if (DecryptingLicenseProvider.R4e())
                            {
                                rootKey = Microsoft.Win32.Registry.LocalMachine;
                            }

                            subKey = rootKey.CreateSubKey(basePath + subKeyPath);
                        }

                        rootKey = Microsoft.Win32.Registry.CurrentUser;
                        if (DecryptingLicenseProvider.R4e())
                        {
                            rootKey = Microsoft.Win32.Registry.LocalMachine;
                        }

                        subKey = rootKey.OpenSubKey(basePath + subKeyPath, true);
                        if (subKey != null)
                        {
                            subKey.SetValue(LicenseChecker.ffe(11390), state.EncryptLicense(keyMaterial, salt));
                            subKey.Close();
                        }
                    }
                    catch
                    {
                    }
                    #endregion

                    //LocalApp
                    #region LocalApp
                    try
                    {
                        string assemblyPath = LicenseChecker.f1e(hostType.Assembly).ToString();
                        if (assemblyPath.Length > 0 && File.Exists(assemblyPath))
                        {
                            DecryptingLicenseProvider.GetNumericId(Path.GetDirectoryName(assemblyPath), DecryptingLicenseProvider.ProductName, state.EncryptLicense(keyMaterial, salt));
                        }
                    }
                    catch
                    {
                    }
                    #endregion

                    //Local File
                    #region Local File
                    try
                    {
                        // Uses the same file path as UsageTracker. Whichever tracker saves last
                        // overwrites what the other wrote.
                        FileStream stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + DecryptingLicenseProvider.StringTable.LookupText04 + DecryptingLicenseProvider.ProductName, FileMode.Create, FileAccess.ReadWrite);
                        byte[] data = System.Text.Encoding.Unicode.GetBytes(state.EncryptLicense(keyMaterial, salt));
                        stream.Write(data, 0, data.Length);
                        stream.Close();
                    }
                    catch
                    {
                    }
                    #endregion

                    //Block
                    if (state.Revision >= settings.Priority)
                    {
                        if (settings != null && settings.IsDemo)
                        {
                            LicenseService.cVe().vce((LicenseStatus)12);
                        }
                        else
                        {
                            LicenseService.cVe().vce((LicenseStatus)3);
                        }

                        if (LicenseService.cVe().vEe() == (ActivationInfo)2) LicenseService.cVe().vge(LicenseService.cVe().vOe());
                        if (LicenseService.cVe().vEe() == (ActivationInfo)1) LicenseService.cVe().vCe(LicenseService.cVe().vOe());
                        // Disposing the timer stops further ticks, but Instance is not cleared
                        // here as ReleaseTimer would do.
                        ExpiryTimer.Dispose();

                        // The message is built from FailureMessage only when AllowBackup is set.
                        // Its placeholders take the revision count, the limit and the remainder
                        // clamped at zero.
                        if (settings.AllowBackup)
                        {
                            int remaining = settings.Priority - state.Revision;
                            if (remaining < 0)
                            {
                                remaining = 0;
                            }

                            string message = settings.FailureMessage;
                            message = message.Replace(DecryptingLicenseProvider.StringTable.LookupText24, state.Revision.ToString());
                            message = message.Replace(DecryptingLicenseProvider.StringTable.LookupText25, settings.Priority.ToString());
                            message = message.Replace(DecryptingLicenseProvider.StringTable.LookupText16, remaining.ToString());

                            if (settings.RestartApplication)
                            {
                                DecryptingLicenseProvider.RestartTimer.Timer = new System.Threading.Timer(new System.Threading.TimerCallback(new RestartTimer().OnTimeout), null, 90000, 30000);
                                try
                                {
                                    DecryptingLicenseProvider.EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                                }
                                catch
                                {
                                }
                            }
                            DecryptingLicenseProvider.ShowMessage(message);
                        }

                        // Unlike OnTimerTick, there is no return and no enclosing try around the
                        // blocking steps. The process is ended only if settings.RestartApplication
                        // is set.
                        if (settings.RestartApplication)
                        {
                            try
                            {
                                DecryptingLicenseProvider.TerminateProcess(DecryptingLicenseProvider.GetCurrentProcess(), 1);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(DecryptingLicenseProvider.SyncRoot);
                }
            }

        }

        /// <summary>
        /// The attribute names DecryptingLicenseProvider as the provider LicenseManager uses for
        /// this class.
        /// </summary>
        [LicenseProvider(typeof(DecryptingLicenseProvider))]
        class LicenseValidator
        {
            /// <summary>
            /// Asks LicenseManager to validate the DecryptingLicenseProvider type itself, not
            /// LicenseValidator. LicenseManager.Validate throws LicenseException when no valid
            /// license is granted.
            /// </summary>
            private void ValidateLicense()
            {
                System.ComponentModel.LicenseManager.Validate(typeof(DecryptingLicenseProvider));
            }

            public LicenseValidator()
            {
                RuntimeInitializer.Initialize();
            }

            static LicenseValidator()
            {
                if (LicenseChecker.fge(Convert.ToBase64String(typeof(LicenseValidator).Assembly.GetName().GetPublicKeyToken()), "EWe") != "kZAAXCCT5fZPUZiWecP4WC0q7KffYsFpRi6RvB/CZxc=") while (true) LicenseChecker.ce4DmfsmSrOT856tDgfrkMb();
            }
        }

        /// <summary>
        /// License object returned by the provider. It keeps the licensed instance and the key
        /// string, and exposes only the key.
        /// </summary>
        class ProviderLicense : License
        {
            object owner;
            string licenseKey;

            public ProviderLicense(object instance, string key)
            {
                RuntimeInitializer.Initialize();

                owner = instance;
                licenseKey = key;
            }

            public override string LicenseKey
            {
                get { return licenseKey; }
            }

            /// <summary>
            /// Holds no resources, so disposing does nothing and the key stays readable afterwards.
            /// </summary>
            public override void Dispose()
            {
            }

            static ProviderLicense()
            {
                if (LicenseChecker.fge(Convert.ToBase64String(typeof(ProviderLicense).Assembly.GetName().GetPublicKeyToken()), "EPe") != "Xf4FRcBcD+yGl6PGeMfmaASGI7H9Ogeg2DSgZSRdGK0=") while (true) LicenseChecker.ce4DmfsmSrOT856tDgfrkMb();
            }
        }

        /// <summary>
        /// Sequential layout so the fields marshal in declaration order for native calls. The two
        /// strings are stored inline as fixed buffers of 0x104 and 0x84 characters, and the byte
        /// array as exactly 8 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct FirmwareTable
        {
            public IntPtr Handle;
            public int Size;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x104)]
            public string FileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x84)]
            public string ModuleName;
            public uint Usage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Reserved;
            public int Threads;
            public uint ParentId;
            public uint Priority;
            public IntPtr BaseAddress;
            public NativeBlock First;
            public NativeBlock Second;
            public NativeBlock Third;
            /// <summary>
            /// A bool field in a marshaled struct defaults to a 4-byte Win32 BOOL, which affects
            /// the offsets of every field after it.
            /// </summary>
            public bool IsActive;
            public NativeBlock Fourth;
            public NativeBlock Fifth;
            public int Count;
            public int Limit;

            static FirmwareTable()
            {
                if (LicenseChecker.fge(Convert.ToBase64String(typeof(FirmwareTable).Assembly.GetName().GetPublicKeyToken()), "EEe") != "CQgd8c61Ix+Ynj7jUm7peITwsmixBOe0IiPhlRnAOCA=") while (true) LicenseChecker.ce4DmfsmSrOT856tDgfrkMb();
            }
        }

        /// <summary>
        /// Sequential struct nested inside FirmwareTable. Its two NativeName members are each
        /// stored inline, so the size of this struct depends on NativeName's fixed length.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct NativeBlock
        {
            public IntPtr Address;
            public NativeName Primary;
            public NativeName Secondary;
            public int Length;

            static NativeBlock()
            {
                if (LicenseChecker.fge(Convert.ToBase64String(typeof(DecryptingLicenseProvider.NativeBlock).Assembly.GetName().GetPublicKeyToken()), "Ece") != "0hOV5yus0dxCYjH93z34wGYuAZGxIuYdjuYpc5skN0k=") while (true) LicenseChecker.ce4DmfsmSrOT856tDgfrkMb();
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct NativeName
        {
            /// <summary>
            /// Marshaled as an inline buffer of 16 characters. Longer managed strings are truncated
            /// when marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string Text;

            static NativeName()
            {
                if (LicenseChecker.fge(Convert.ToBase64String(typeof(DecryptingLicenseProvider.NativeName).Assembly.GetName().GetPublicKeyToken()), "Ebe") != "hMShEV77feLV921MCqBAfOtUlLXyvsl0Kdn3gXFY2hg=") while (true) LicenseChecker.ce4DmfsmSrOT856tDgfrkMb();
            }
        }

        internal partial class PaddedRsa : RSA
        {
            /// <summary>
            /// Constants for the block type byte. The padding methods below write and check the
            /// literals 1 and 2 directly.
            /// </summary>
            const int blockTypePrivate = 1;
            const int blockTypePublic = 2;

            /// <summary>
            /// DER prefixes placed before the hash in signature blocks. They are filled once by the
            /// static constructor and only read afterwards.
            /// </summary>
            static byte[] md5DigestPrefix;
            static byte[] sha1DigestPrefix;

            /// <summary>
            /// Key length in bytes. Every transform input and output is exactly this long, and it
            /// decides how much padding fits.
            /// </summary>
            int keyBytes;
            BigNumber modulus;
            BigNumber exponent;
            BigNumber primeP;
            BigNumber primeQ;
            BigNumber exponentDp;
            BigNumber exponentDq;
            BigNumber coefficient;
            BigNumber privateExponent;

            /// <summary>
            /// Defaults to 256 bytes, which is 2048 bits. KeySize cannot change it later because
            /// its setter always throws.
            /// </summary>
            public PaddedRsa()
            {
                RuntimeInitializer.Initialize();
                keyBytes = 2048 / 8;
            }

            /// <summary>
            /// Integer division drops any remainder, so a keySize of 1020 gives 127 bytes and
            /// KeySize then reports 1016.
            /// </summary>
            public PaddedRsa(int keySize)
            {
                RuntimeInitializer.Initialize();
                keyBytes = keySize / 8;
            }

            /// <summary>
            /// Parses RSA key XML by element name, case-insensitively. DTDs are refused, and the
            /// reader raises XmlException when it meets one.
            /// </summary>
            public override void FromXmlString(string xml)
            {
                StringReader stringReader = new StringReader(xml);
                XmlTextReader reader = new XmlTextReader(stringReader);
                reader.DtdProcessing = DtdProcessing.Prohibit;

                // Clears every part first, so elements missing from the XML leave their fields
                // null instead of keeping values from an earlier key.
                modulus = exponent = primeP = primeQ = exponentDp = exponentDq = coefficient = privateExponent = null;

                while (true)
                {
                    switch (reader.MoveToContent())
                    {
                        case XmlNodeType.None:
                            return;
                        case XmlNodeType.Element:
                            String name = reader.Name;
                            // Each known element's base64 text becomes a BigNumber. An element may
                            // match at most one name because the first match continues the loop.
                            if (ReadXmlElement(reader, name, LicenseChecker.ffe(11396), ref modulus)) continue;
                            if (ReadXmlElement(reader, name, LicenseChecker.ffe(11414), ref exponent)) continue;
                            if (ReadXmlElement(reader, name, LicenseChecker.ffe(11434), ref primeP)) continue;
                            if (ReadXmlElement(reader, name, LicenseChecker.ffe(11440), ref primeQ)) continue;
                            if (ReadXmlElement(reader, name, LicenseChecker.ffe(11446), ref exponentDp)) continue;
                            if (ReadXmlElement(reader, name, LicenseChecker.ffe(11454), ref exponentDq)) continue;
                            if (ReadXmlElement(reader, name, LicenseChecker.ffe(11462), ref coefficient)) continue;
                            if (ReadXmlElement(reader, name, LicenseChecker.ffe(11482), ref privateExponent)) continue;
                            // Unknown elements are skipped by reading their text content, so their
                            // names are not validated.
                            reader.ReadString();
                            break;
                        case XmlNodeType.EndElement:
                            reader.ReadEndElement();
                            break;
                        // Any node type other than element, end element or end of input throws
                        // ArgumentException with no message.
                        default:
                            throw new ArgumentException();
                    }
                }
            }

            /// <summary>
            /// Modulus and Exponent must be present, since the BigNumber byte-array constructor
            /// reads their length. The private parts are optional and stay null when absent, which
            /// leaves a public-only key.
            /// </summary>
            public override void ImportParameters(RSAParameters parameters)
            {
                modulus = new BigNumber(parameters.Modulus);
                exponent = new BigNumber(parameters.Exponent);
                primeP = !ReferenceEquals(parameters.P, null) ? new BigNumber(parameters.P) : null;
                primeQ = !ReferenceEquals(parameters.Q, null) ? new BigNumber(parameters.Q) : null;
                exponentDp = !ReferenceEquals(parameters.DP, null) ? new BigNumber(parameters.DP) : null;
                exponentDq = !ReferenceEquals(parameters.DQ, null) ? new BigNumber(parameters.DQ) : null;
                coefficient = !ReferenceEquals(parameters.InverseQ, null) ? new BigNumber(parameters.InverseQ) : null;
                privateExponent = !ReferenceEquals(parameters.D, null) ? new BigNumber(parameters.D) : null;
            }

            /// <summary>
            /// Requesting private parameters from a key loaded without them throws
            /// NullReferenceException, because ToByteArray is called on null fields.
            /// </summary>
            public override RSAParameters ExportParameters(bool includePrivateParameters)
            {
                RSAParameters parameters = new RSAParameters();
                parameters.Modulus = modulus.ToByteArray();
                parameters.Exponent = exponent.ToByteArray();
                if (includePrivateParameters)
                {
                    parameters.P = primeP.ToByteArray();
                    parameters.Q = primeQ.ToByteArray();
                    parameters.DP = exponentDp.ToByteArray();
                    parameters.DQ = exponentDq.ToByteArray();
                    parameters.InverseQ = coefficient.ToByteArray();
                    parameters.D = privateExponent.ToByteArray();
                }
                return parameters;
            }

            /// <summary>
            /// Raw public-key operation without padding. Input must be exactly keyBytes long and
            /// numerically below the modulus. The result from value.mv is left-padded back to
            /// keyBytes, so leading zero bytes are kept.
            /// </summary>
            public byte[] PublicExponentTransform(byte[] data)
            {
                if (data.Length != keyBytes) throw new ArgumentException(LicenseChecker.ffe(11488));
                if (ReferenceEquals(modulus, null)) throw new ArgumentException(LicenseChecker.ffe(11560));
                BigNumber value = new BigNumber(data);
                if (value >= modulus) throw new ArgumentException(LicenseChecker.ffe(11586));
                value = value.mv(exponent, modulus);
                byte[] result = value.ToByteArray();
                return PadToLength(result, keyBytes);
            }

            /// <summary>
            /// Raw private-key operation using privateExponent only. The CRT parts P, Q, DP, DQ and
            /// InverseQ are not used. It fails when the key has no private exponent.
            /// </summary>
            public byte[] PrivateExponentTransform(byte[] data)
            {
                if (data.Length != keyBytes) throw new ArgumentException(LicenseChecker.ffe(11632));
                if (ReferenceEquals(privateExponent, null)) throw new ArgumentException(LicenseChecker.ffe(11704));
                BigNumber value = new BigNumber(data);
                if (value >= modulus) throw new ArgumentException(LicenseChecker.ffe(11746));
                value = value.mv(privateExponent, modulus);
                byte[] result = value.ToByteArray();
                return PadToLength(result, keyBytes);
            }

            /// <summary>
            /// Checks that P times Q equals the modulus and that exponent.mu applied to (P-1)(Q-1)
            /// gives 1. Both primes must be loaded. DP, DQ, InverseQ and D are not checked.
            /// </summary>
            public bool ValidateKeyParts()
            {
                BigNumber product = primeP * primeQ;
                if (product != modulus) return false;
                BigNumber pMinusOne = (primeP - (BigNumber)1);
                BigNumber qMinusOne = (primeQ - (BigNumber)1);
                BigNumber phi = pMinusOne * qMinusOne;
                BigNumber gcd = exponent.mu(phi);
                if (gcd != 1u) return false;
                return true;
            }

            /// <summary>
            /// Builds 00 02 PS 00 data and encrypts it with the public key. PS is random and at
            /// least 8 bytes. Example: with 256-byte keys and 32 bytes of data, PS is 221 bytes;
            /// data longer than 245 bytes leaves fewer than 8 and throws.
            /// </summary>
            public byte[] PadAndEncrypt(byte[] data, bool useOaep)
            {
                if (useOaep) throw new ArgumentException(LicenseChecker.ffe(11792));
                int length = data.Length;
                int padLength = keyBytes - 3 - length;
                if (padLength < 8) throw new ArgumentException(LicenseChecker.ffe(11862));
                byte[] block = new byte[keyBytes];
                block[0] = 0;
                block[1] = 2;
                byte[] padding = new byte[padLength];
                RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
                rng.GetBytes(padding);
                // Random bytes that come out zero are replaced by the low byte of their position.
                // Positions whose low byte is zero, such as index 0, are set to 1 unconditionally.
                // This keeps zeros out of the padding so the decrypt scan finds the real
                // separator.
                for (int index = 0; index < padLength; index++)
                {
                    if (padding[index] == 0) padding[index] = ((byte)index);
                    if (((byte)index) == 0) padding[index] = 1;
                }
                System.Array.Copy(padding, 0, block, 2, padLength);
                block[padLength + 2] = 0;
                System.Array.Copy(data, 0, block, padLength + 3, length);
                return PublicExponentTransform(block);
            }

            /// <summary>
            /// Decrypts, requires the leading bytes 00 02, then returns everything after the first
            /// zero at or after index 2. Example: in a 256-byte block with the first zero at index
            /// 223, the result is the 32 bytes from index 224.
            /// </summary>
            public byte[] UnpadAndDecrypt(byte[] data, bool useOaep)
            {
                if (useOaep) throw new ArgumentException(LicenseChecker.ffe(11894));
                byte[] block = PrivateExponentTransform(data);
                if (block[0] != 0 || block[1] != 2) throw new ArgumentException(LicenseChecker.ffe(11964));
                int length = block.Length;
                // The scan stops before the last byte. A separator found only in the final
                // position, or not found at all, ends in the ArgumentException below rather than
                // an empty result.
                for (int index = 2; index < length - 1; index++) if (block[index] == 0)
                    {
                        index++;
                        int resultLength = length - index;
                        byte[] result = new byte[resultLength];
                        System.Array.Copy(block, index, result, 0, resultLength);
                        return result;
                    }
                throw new ArgumentException(LicenseChecker.ffe(12014));
            }

            /// <summary>
            /// Maps an OID to MD5 or SHA-1 by comparing it, case-insensitively, with the OIDs that
            /// CryptoConfig resolves for two names from the string table. Any other OID throws.
            /// </summary>
            public Aqe ResolveHashAlgorithm(string oid)
            {
                if (String.Compare(oid, CryptoConfig.MapNameToOID(LicenseChecker.ffe(12048)), true) == 0) return Aqe.MD5;
                if (String.Compare(oid, CryptoConfig.MapNameToOID(LicenseChecker.ffe(12058)), true) == 0) return Aqe.SHA1;
                throw new ArgumentException(LicenseChecker.ffe(12070));
            }

            public byte[] SignHashNamed(byte[] hash, string oid)
            {
                Aqe algorithm = ResolveHashAlgorithm(oid);
                return SignHash(hash, algorithm);
            }

            /// <summary>
            /// Builds 00 01 FF..FF 00, then DigestInfo and hash (or the raw hash for None), and
            /// applies the private key. Example: 256-byte key and SHA-1 gives padLength 218, the
            /// zero at index 220, the prefix at 221..235 and the hash at 236..255.
            /// </summary>
            public byte[] SignHash(byte[] hash, Aqe algorithm)
            {
                int length = hash.Length;
                int padLength = 0;
                switch (algorithm)
                {
                    case Aqe.None:
                        padLength = keyBytes - 3 - length;
                        break;
                    case Aqe.MD2:
                    case Aqe.MD4:
                    case Aqe.MD5:
                        if (length != 16) throw new ArgumentException(LicenseChecker.ffe(12126));
                        // 34 is the 18-byte MD prefix plus the 16-byte hash. A hash of any other
                        // length is rejected above.
                        padLength = keyBytes - 3 - 34;
                        break;
                    case Aqe.SHA1:
                        if (length != 20) throw new ArgumentException(LicenseChecker.ffe(12194));
                        padLength = keyBytes - 3 - 35;
                        break;
                }
                if (padLength < 8) throw new ArgumentException(LicenseChecker.ffe(12264));
                byte[] block = new byte[keyBytes];
                block[0] = 0;
                block[1] = 1;
                for (int index = 0; index < padLength; index++) block[index + 2] = 0xFF;
                block[padLength + 2] = 0;
                switch (algorithm)
                {
                    case Aqe.None:
                        System.Array.Copy(hash, 0, block, padLength + 3, length);
                        break;
                    case Aqe.MD2:
                    case Aqe.MD4:
                    case Aqe.MD5:
                        // MD2, MD4 and MD5 share one prefix. Byte 13 of the copied prefix is then
                        // overwritten with the Aqe value to tell them apart, and VerifyHash checks
                        // that byte.
                        System.Array.Copy(DecryptingLicenseProvider.PaddedRsa.md5DigestPrefix, 0, block, padLength + 3, 18);
                        block[padLength + 3 + 13] = (byte)algorithm;
                        System.Array.Copy(hash, 0, block, padLength + 3 + 18, length);
                        break;
                    case Aqe.SHA1:
                        System.Array.Copy(DecryptingLicenseProvider.PaddedRsa.sha1DigestPrefix, 0, block, padLength + 3, 15);
                        System.Array.Copy(hash, 0, block, padLength + 3 + 15, length);
                        break;
                }
                return PrivateExponentTransform(block);
            }

            public bool VerifyHashNamed(byte[] hash, string oid, byte[] signature)
            {
                Aqe algorithm = ResolveHashAlgorithm(oid);
                return VerifyHash(hash, signature, algorithm);
            }

            /// <summary>
            /// Applies the public key and checks for 00 01, a run of 0xFF and a zero. The length
            /// after the zero selects the layout: 34 bytes for the MD family, 35 for SHA-1, or the
            /// hash's own length for None. Any mismatch returns false rather than throwing.
            /// </summary>
            public bool VerifyHash(byte[] hash, byte[] signature, Aqe algorithm)
            {
                int signatureLength = signature.Length;
                // A wrong-length signature returns false early, because PublicExponentTransform
                // would otherwise throw.
                if (signatureLength != keyBytes) return false;
                byte[] block = PublicExponentTransform(signature);
                if (block[0] != 0 || block[1] != 1) return false;
                int length = block.Length;
                for (int index = 2; index < length - 1; index++)
                {
                    byte current = block[index];
                    if (current == 0)
                    {
                        index++;
                        int remaining = length - index;
                        if (remaining == 34)
                        {
                            if (block[index + 13] != ((byte)algorithm)) return false;
                            // Resets the algorithm byte before comparing with md5DigestPrefix,
                            // because signing replaced that prefix byte with the algorithm value.
                            block[index + 13] = 0;
                            if (!RangeEquals(block, index, DecryptingLicenseProvider.PaddedRsa.md5DigestPrefix, 0, 18)) return false;
                            return RangeEquals(block, index + 18, hash, 0, 16);
                        }
                        if (remaining == 35 && algorithm == Aqe.SHA1)
                        {
                            if (!RangeEquals(block, index, DecryptingLicenseProvider.PaddedRsa.sha1DigestPrefix, 0, 15)) return false;
                            return RangeEquals(block, index + 15, hash, 0, 20);
                        }
                        if (remaining == hash.Length && algorithm == Aqe.None) return RangeEquals(block, index, hash, 0, remaining);
                        return false;
                    }
                    // Any byte other than 0xFF before the separator ends the scan, so the
                    // signature is rejected.
                    if (current != 0xFF) break;
                }
                return false;
            }

            /// <summary>
            /// Hashes the data with the given algorithm and signs the digest. The algorithm's exact
            /// runtime type decides the prefix; any other type throws before hashing.
            /// </summary>
            public byte[] SignData(byte[] data, HashAlgorithm hashAlgorithm)
            {
                Aqe algorithm = GetHashAlgorithmId(hashAlgorithm);
                byte[] hash = hashAlgorithm.ComputeHash(data);
                return SignHash(hash, algorithm);
            }

            public bool VerifyData(byte[] data, HashAlgorithm hashAlgorithm, byte[] signature)
            {
                Aqe algorithm = GetHashAlgorithmId(hashAlgorithm);
                byte[] hash = hashAlgorithm.ComputeHash(data);
                return VerifyHash(hash, signature, algorithm);
            }

            /// <summary>
            /// Unpadded public-key transform. Callers must supply a keyBytes-long block below the
            /// modulus.
            /// </summary>
            public override byte[] EncryptValue(byte[] rgb)
            {
                return PublicExponentTransform(rgb);
            }

            /// <summary>
            /// Unpadded private-key transform under the same length and range rules as
            /// EncryptValue.
            /// </summary>
            public override byte[] DecryptValue(byte[] rgb)
            {
                return PrivateExponentTransform(rgb);
            }

            public override string KeyExchangeAlgorithm
            {
                get { return LicenseChecker.ffe(12296); }
            }

            public override string SignatureAlgorithm
            {
                get { return LicenseChecker.ffe(12330); }
            }

            /// <summary>
            /// Reports the byte length times 8. Setting it always throws, so the size can only be
            /// chosen in the constructor.
            /// </summary>
            public override int KeySize
            {
                get { return keyBytes * 8; }
                set { throw new ArgumentException(); }
            }

            /// <summary>
            /// Drops references to all key parts. keyBytes is kept, and any later transform fails
            /// its null-key check.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                modulus = exponent = primeP = primeQ = exponentDp = exponentDq = coefficient = privateExponent = null;
            }

            /// <summary>
            /// Compares count bytes from two offsets and does not check bounds. The callers pass
            /// offsets that stay inside a keyBytes block.
            /// </summary>
            private bool RangeEquals(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
            {
                for (int index = 0; index < count; index++) if (first[index + firstOffset] != second[index + secondOffset]) return false;
                return true;
            }

            /// <summary>
            /// Left-pads with zeros up to the given length. Input that is already as long or longer
            /// is returned as it is. Example: a 255-byte result for a 256-byte key gets one leading
            /// zero.
            /// </summary>
            private byte[] PadToLength(byte[] data, int length)
            {
                int dataLength = data.Length;
                if (dataLength >= length) return data;
                byte[] result = new byte[length];
                int offset = length - dataLength;
                for (int index = 0; index < offset; index++) result[index] = 0;
                System.Array.Copy(data, 0, result, offset, dataLength);
                return result;
            }

            private string ToBase64(BigNumber value)
            {
                byte[] bytes = value.ToByteArray();
                return Convert.ToBase64String(bytes);
            }

            /// <summary>
            /// Returns false without reading when the element name does not match,
            /// case-insensitively, so the caller can try the next name. Invalid base64 text throws
            /// FormatException.
            /// </summary>
            private bool ReadXmlElement(XmlReader reader, string name, string expected, ref BigNumber target)
            {
                if (String.Compare(name, expected, true) != 0) return false;
                string text = reader.ReadString();
                byte[] bytes = Convert.FromBase64String(text);
                BigNumber value = new BigNumber(bytes);
                target = value;
                return true;
            }

            /// <summary>
            /// Matches the exact runtime type by reference. Derived classes and other MD5 or SHA-1
            /// implementations are rejected with ArgumentException.
            /// </summary>
            private Aqe GetHashAlgorithmId(HashAlgorithm hashAlgorithm)
            {
                Type type = hashAlgorithm.GetType();
                if (ReferenceEquals(type, typeof(MD5CryptoServiceProvider))) return Aqe.MD5;
                if (ReferenceEquals(type, typeof(SHA1CryptoServiceProvider))) return Aqe.SHA1;
                throw new ArgumentException(LicenseChecker.ffe(12418));
            }

            static PaddedRsa()
            {
                // Runs the same public key token check as the other types before building the
                // prefix tables. On a mismatch the tables are never set.
                if (LicenseChecker.fge(Convert.ToBase64String(typeof(PaddedRsa).Assembly.GetName().GetPublicKeyToken()), "Exe") != "5TPWnCB+lbyZDUc2sCTqcNg/QhBjsyRkgalICT7UiR0=") while (true) LicenseChecker.ce4DmfsmSrOT856tDgfrkMb();
                RuntimeInitializer.Initialize();

                md5DigestPrefix = new byte[] { 0x30, 0x20, 0x30, 0x0c, 0x06, 0x08, 0x2a, 0x86,
                                          0x48, 0x86, 0xf7, 0x0d, 0x02, 0x00, 0x05, 0x00,
                                          0x04, 0x10 };
                sha1DigestPrefix = new byte[] { 0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2b, 0x0e,
                                          0x03, 0x02, 0x1a, 0x05, 0x00, 0x04, 0x14 };
            }
        }

        partial class BigNumber
        {
            uint wordCount; //# of used words
            /// <summary>
            /// Word storage. It can be longer than wordCount, and only the first wordCount entries
            /// are part of the value.
            /// </summary>
            uint[] words;

            /// <summary>
            /// Allocates a zeroed value of the given number of words, with all of them counted as
            /// used. The sign argument is not stored.
            /// </summary>
            public BigNumber(Ahe sign, uint length)
            {
                RuntimeInitializer.Initialize();

                wordCount = 1;
                words = new uint[length];
                wordCount = length;
            }

            public BigNumber(BigNumber other)
            {
                RuntimeInitializer.Initialize();

                wordCount = 1;
                words = (uint[])other.words.Clone();
                wordCount = other.wordCount;
            }

            /// <summary>
            /// Copies into a buffer of the requested size, leaving room for growth. The length must
            /// be at least other.wordCount, or the copy loop goes past the end of the array.
            /// </summary>
            public BigNumber(BigNumber other, uint length)
            {
                RuntimeInitializer.Initialize();

                wordCount = 1;
                words = new uint[length];
                for (uint index = 0; index < other.wordCount; index++)
                    words[index] = other.words[index];
                wordCount = other.wordCount;
            }

            /// <summary>
            /// Reads the bytes as one big-endian number: the last four input bytes form words[0].
            /// Example: six bytes a b c d e f give words[0] = c d e f and words[1] = a b. An empty
            /// array makes a zero-length word array.
            /// </summary>
            public BigNumber(byte[] data)
            {
                RuntimeInitializer.Initialize();

                wordCount = 1;
                wordCount = (uint)(data.Length >> 2);
                int leftover = (data.Length & 0x3);
                if (leftover != 0)
                    wordCount++;
                words = new uint[wordCount];
                // Fills complete 4-byte groups starting from the end of the array. The 1 to 3
                // leading bytes left over are placed in the top word by the switch below.
                for (int byteIndex = data.Length - 1, wordIndex = 0; byteIndex >= 3; byteIndex -= 4, wordIndex++)
                    words[wordIndex] = (uint)((data[byteIndex - 3] << 24) | (data[byteIndex - 2] << 16) | (data[byteIndex - 1] << 8) | data[byteIndex]);
                switch (leftover)
                {
                    case 1:
                        words[wordCount - 1] = data[0];
                        break;
                    case 2:
                        words[wordCount - 1] = (uint)((data[0] << 8) | data[1]);
                        break;
                    case 3:
                        words[wordCount - 1] = (uint)((data[0] << 16) | (data[1] << 8) | data[2]);
                        break;
                }
                mt();
            }

            public BigNumber(uint value)
            {
                RuntimeInitializer.Initialize();

                wordCount = 1;
                words = new uint[] { value };
            }

            public BigNumber(ulong value)
            {
                RuntimeInitializer.Initialize();

                wordCount = 1;
                // Low 32 bits go in words[0] and high 32 bits in words[1]. Both words are counted,
                // then mt() is called.
                words = new uint[] { (uint)value, (uint)(value >> 32) };
                wordCount = 2;
                mt();
            }

            public static implicit operator BigNumber(uint value) => new BigNumber(value);
            /// <summary>
            /// Negative ints are rejected because BigNumber only holds non-negative values.
            /// </summary>
            public static implicit operator BigNumber(int value)
            {
                if (value < 0) throw new ArgumentOutOfRangeException(LicenseChecker.ffe(12464));
                return new BigNumber((uint)value);
            }
            public static implicit operator BigNumber(ulong value) => new BigNumber(value);

            /// <summary>
            /// Adding zero returns a copy of the other operand, never the same instance, so callers
            /// can change the result safely.
            /// </summary>
            public static BigNumber operator +(BigNumber left, BigNumber right)
            {
                if (left == (uint)0) return new BigNumber(right);
                if (right == (uint)0) return new BigNumber(left);
                return AGe.nd(left, right);
            }
            /// <summary>
            /// Results are never negative. Subtracting a nonzero value from zero, or a larger value
            /// from a smaller one as reported by AGe.ni, throws ArithmeticException. Equal operands
            /// give a new zero.
            /// </summary>
            public static BigNumber operator -(BigNumber left, BigNumber right)
            {
                if (right == (uint)0) return new BigNumber(left);
                if (left == (uint)0) throw new ArithmeticException();
                switch (AGe.ni(left, right))
                {
                    case Ahe.Zero:
                        return (BigNumber)0;
                    case Ahe.Positive:
                        return AGe.nf(left, right);
                    case Ahe.Negative:
                        throw new ArithmeticException();
                    default:
                        throw new Exception();
                }
            }
            /// <summary>
            /// A negative divisor is negated before AGe.nk and the result is negated again, so the
            /// sign of the result follows the divisor.
            /// </summary>
            public static int operator %(BigNumber left, int divisor)
            {
                if (divisor > 0) return (int)AGe.nk(left, (uint)divisor);
                return -(int)AGe.nk(left, (uint)(-divisor));
            }
            public static uint operator %(BigNumber left, uint divisor) => AGe.nk(left, divisor);
            public static BigNumber operator %(BigNumber left, BigNumber divisor) => AGe.nn(left, divisor)[1];
            /// <summary>
            /// Only positive int divisors are allowed. Zero or negative throws ArithmeticException.
            /// </summary>
            public static BigNumber operator /(BigNumber left, int divisor)
            {
                if (divisor > 0) return AGe.nl(left, (uint)divisor);
                throw new ArithmeticException();
            }
            /// <summary>
            /// AGe.nn returns a pair; division takes element 0 and the BigNumber % operator takes
            /// element 1.
            /// </summary>
            public static BigNumber operator /(BigNumber left, BigNumber divisor) => AGe.nn(left, divisor)[0];

            /// <summary>
            /// The result gets left.wordCount + right.wordCount words, which always fits the
            /// product. Both operands must have at least wordCount allocated words, or
            /// IndexOutOfRangeException is thrown.
            /// </summary>
            public static BigNumber operator *(BigNumber left, BigNumber right)
            {
                if (left == (uint)0 || right == (uint)0) return (BigNumber)0;
                if (left.words.Length < left.wordCount) throw new IndexOutOfRangeException(LicenseChecker.ffe(12478));
                if (right.words.Length < right.wordCount) throw new IndexOutOfRangeException(LicenseChecker.ffe(12514));
                BigNumber result = new BigNumber(Ahe.Positive, left.wordCount + right.wordCount);
                AGe.vHe(left.words, 0, left.wordCount, right.words, 0, right.wordCount, result.words, 0);
                result.mt();
                return result;
            }
            /// <summary>
            /// Negative factors throw. Factors 0 and 1 are answered directly, and larger factors go
            /// to AGe.nq.
            /// </summary>
            public static BigNumber operator *(BigNumber left, int factor)
            {
                if (factor < 0) throw new ArithmeticException();
                if (factor == 0) return (BigNumber)0;
                if (factor == 1) return new BigNumber(left);
                return AGe.nq(left, (uint)factor);
            }

            public static BigNumber operator <<(BigNumber value, int shift) => AGe.no(value, shift);
            public static BigNumber operator >>(BigNumber value, int shift) => AGe.np(value, shift);
            /// <summary>
            /// Scans the top used word from the BitFlagSign mask downwards until a set bit is
            /// found. Each lower word adds 32 bits through (wordCount - 1) &lt;&lt; 5.
            /// </summary>
            public int BitLength()
            {
                mt();
                uint topWord = words[wordCount - 1];
                uint mask = BitFlagSign;
                uint bits = 32;
                for (; bits > 0 && (topWord & mask) == 0; bits--, mask >>= 1) ;
                bits += ((wordCount - 1) << 5);
                return (int)bits;
            }

            /// <summary>
            /// bitIndex / 32 selects the word and bitIndex % 32 the bit. Example: 37 tests bit 5 of
            /// words[1]. The bit is set when OR-ing the mask leaves the word unchanged, and an
            /// index past the array throws from the array access.
            /// </summary>
            public bool TestBit(int bitIndex)
            {
                if (bitIndex < 0) throw new IndexOutOfRangeException(LicenseChecker.ffe(12550));
                uint wordIndex = (uint)(bitIndex >> 5);
                byte bitOffset = (byte)(bitIndex & ((1 << 5) - 1));
                uint mask = ((uint)1 << bitOffset);
                return ((words[wordIndex] | mask) == (words[wordIndex]));
            }

            public byte[] ToByteArray() => mr();
        }
    }
}
