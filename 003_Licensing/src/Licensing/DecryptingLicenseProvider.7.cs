/*
 * Nested types of DecryptingLicenseProvider that enforce a license at run time and supply an RSA
 * implementation. Three timer-driven checkers enforce an expiry date, a count of elapsed days and
 * a run count. On each tick a checker takes LicenseLock, updates the shared license state and
 * writes its serialized form to a registry value, to the assembly's folder through
 * ComputeChecksumSafe and to a file under the common application data folder. Once a limit is
 * reached, the checker switches the host's display mode, stops its own timer, can show a message
 * built from a template, and can end the process. PkcsRsaProvider does raw RSA with PKCS#1 v1.5
 * padding for encryption and signatures, and most types also run a public key token check in their
 * static constructors.
 */
using System.Text;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Management;

namespace Licensing
{
    internal partial class DecryptingLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Carries the LicenseProvider attribute so that LicenseManager.Validate on this type is
        /// routed to DecryptingLicenseProvider.
        /// </summary>
        [LicenseProvider(typeof(DecryptingLicenseProvider))]
        class LicenseValidator
        {
            /// <summary>
            /// LicenseManager.Validate throws a LicenseException when the provider grants no valid
            /// license, so a normal return from this method means validation passed.
            /// </summary>
            void ValidateLicense()
            {
                LicenseManager.Validate(typeof(DecryptingLicenseProvider));
            }
            /// <summary>
            /// Utilities.Coordinator.Initialize runs first here, as it does in the other
            /// constructors in this file.
            /// </summary>
            public LicenseValidator()
            {
                Utilities.Coordinator.Initialize();
            }
            /// <summary>
            /// Hashes the Base64 form of this assembly's public key token together with a short
            /// second argument and compares the result with a fixed string. On any mismatch the
            /// type initializer loops on Halt and never finishes. Signing the assembly with a
            /// different key therefore stops every use of this type, and the same pattern repeats
            /// in the other static constructors below.
            /// </summary>
            static LicenseValidator()
            {
                if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(LicenseValidator).Assembly.GetName().GetPublicKeyToken()), "Ze") != "fg8o8qfEQqa5tzoQ4fo4GCWV0MsEpWMF6w9lgDMgHQo=")
                    while (true)
                        ResourceStrings.KeyChecker.Halt();
            }
        }
        partial class DateTimeChecker
        {
            /// <summary>
            /// Runs the same public key token check as LicenseValidator, using its own second
            /// argument and expected hash.
            /// </summary>
            static DateTimeChecker()
            {
                if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(DateTimeChecker).Assembly.GetName().GetPublicKeyToken()), "fe") != "7DI1E5W3xiz0kDmtt/nnOhnR9dM36x5qaBbrEWXL0mg=")
                    while (true)
                        ResourceStrings.KeyChecker.Halt();
            }

            /// <summary>
            /// Timer callback for the expiry-date check. It records the latest run time, persists
            /// the state to three places, and then counts ticks past the expiry date until the
            /// retry rule says to enforce. All work is done under LicenseLock, which
            /// TrialDaysChecker and UsageCountChecker share, so two checkers never change or write
            /// the state at the same time.
            /// </summary>
            internal void OnTimerTick(object timerState)
            {
                object syncRoot;
                // Enter sits outside the try, so the finally only calls Exit after the lock is
                // really held. The early return further down still releases the lock through that
                // finally.
                Monitor.Enter(syncRoot = LicenseLock);
                try
                {
                    // LastRunDate only moves forward. If the clock is set back, this block is
                    // skipped and the later stored date is kept, so the expiry comparison below
                    // still sees the furthest time ever reached.
                    if (DateTime.Compare(DateTime.Now, state.LastRunDate) >= 0)
                    {
                        state.LastRunDate = DateTime.Now;
                        try
                        {
                            string rootPath;

                            string subPath;

                            // The key path is LicenseKeys.ServerKey, then CompanyName, then a
                            // suffix from the string table. The other checkers use the same path
                            // pattern but read a different suffix.
                            rootPath = LicenseKeys.ServerKey;
                            subPath = CompanyName + ResourceStrings.KeyChecker.GetString(11360);

                            Microsoft.Win32.RegistryKey hive;

                            // The hive is CurrentUser unless IsDesignModeActive reports true, in
                            // which case LocalMachine is used. The same choice is repeated before
                            // each open so all three calls use one hive.
                            hive = Microsoft.Win32.Registry.CurrentUser;

                            if (IsDesignModeActive()) hive = Microsoft.Win32.Registry.LocalMachine;

                            Microsoft.Win32.RegistryKey key;
                            // This first open is read-only and only tests whether the key exists.
                            // CreateSubKey runs only when the open returned null.
                            key = hive.OpenSubKey(rootPath + subPath, false);

                            if (key == null)
                            {
                                hive = Microsoft.Win32.Registry.CurrentUser;

                                if (IsDesignModeActive()) hive = Microsoft.Win32.Registry.LocalMachine;

                                key = hive.CreateSubKey(rootPath + subPath);

                            }

                            hive = Microsoft.Win32.Registry.CurrentUser;

                            if (IsDesignModeActive()) hive = Microsoft.Win32.Registry.LocalMachine;

                            // The key is opened again with write access whether it was found or
                            // just created, because the earlier handle may be read-only. If this
                            // open returns null, nothing is written and no error is raised.
                            key = hive.OpenSubKey(rootPath + subPath, true);

                            if (key != null)
                            {
                                // The value holds the state serialized with encryptionKey and
                                // encryptionIv. Any failure in this block is swallowed, so the
                                // file writes below still run.
                                key.SetValue(ResourceStrings.KeyChecker.GetString(11366), state.SerializeLicenseData(encryptionKey, encryptionIv));
                                key.Close();
                            }
                        }
                        catch 
                        {
                            
                        }
                        try
                        {
                            // Runs only when GetAssemblyPath yields a non-empty path that exists
                            // as a file. The directory of that path, the user name and the
                            // serialized state are then passed to ComputeChecksumSafe.
                            if (ResourceStrings.KeyChecker.GetAssemblyPath(assemblyType.Assembly).ToString().Length > 0)
                                if (File.Exists(ResourceStrings.KeyChecker.GetAssemblyPath(assemblyType.Assembly).ToString()))
                                    ComputeChecksumSafe(Path.GetDirectoryName(ResourceStrings.KeyChecker.GetAssemblyPath(assemblyType.Assembly).ToString()), UserName, state.SerializeLicenseData(encryptionKey, encryptionIv));
                        }
                        catch { }
                        try
                        {
                            // FileMode.Create replaces any earlier file, so each tick leaves one
                            // copy of the state, as UTF-16 bytes, at the common application data
                            // path followed by SessionKey and UserName.
                            FileStream stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + LicenseKeys.SessionKey + UserName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                            byte[] data;
                            data = System.Text.Encoding.Unicode.GetBytes(state.SerializeLicenseData(encryptionKey, encryptionIv));
                            stream.Write(data, 0, data.Length);
                            stream.Close();

                        }
                        catch { }
                    }

                    // This test runs on every tick, even when the clock was set back, and it uses
                    // the stored LastRunDate rather than the current time.
                    if (state.LastRunDate >= license.ExpiryDate)
                    {
                        // Also advances the trial checker's counter while that checker is still
                        // registered, so the two checkers' counts advance together.
                        if (TrialDaysChecker.Instance != null)
                            TrialDaysChecker.Instance.currentCount++;
                        MaxRetries++;
                        // With AllowOffline, enforcement waits until MaxRetries equals
                        // RetryAttempts. For example, with RetryAttempts 3 and MaxRetries starting
                        // at 0, the first two expired ticks pass and the third enforces. Without
                        // AllowOffline, the first expired tick enforces as long as MaxRetries did
                        // not start below zero.
                        if ((license.AllowOffline == true && RetryAttempts == MaxRetries) || (license.AllowOffline == false && MaxRetries > 0))
                        {
                            try
                            {
                                // ShowWarning picks which of the two display modes the host
                                // application instance is switched to.
                                if (license != null && license.ShowWarning == true)
                                    be.HostApplication.GetInstance().SetDisplayMode(a.DisplayMode.PlatinumEdition);
                                else
                                    be.HostApplication.GetInstance().SetDisplayMode(a.DisplayMode.AnyEdition);

                                // GetLimitValue is passed on to ApplyServerLimit or ApplyWebLimit,
                                // depending on which of these two modes the host currently
                                // reports. Any other mode gets neither call.
                                if (be.HostApplication.GetInstance().GetLicenseMode() == b.LicenseMode.Server)
                                    be.HostApplication.GetInstance().ApplyServerLimit(be.HostApplication.GetInstance().GetLimitValue());

                                if (be.HostApplication.GetInstance().GetLicenseMode() == b.LicenseMode.WebDisabled)
                                    be.HostApplication.GetInstance().ApplyWebLimit(be.HostApplication.GetInstance().GetLimitValue());

                                // Disposing the timer stops further ticks, so the enforcement runs
                                // at most once for this timer.
                                MonitorTimer.Dispose();
                                if (license.AllowSharing == true)
                                {
                                    string message;
                                    // CompanyName is used here as the message template. The
                                    // PathKey placeholder becomes the expiry date and the
                                    // CultureKey placeholder becomes the current time.
                                    message = license.CompanyName;
                                    message = message.Replace(LicenseKeys.PathKey, license.ExpiryDate.ToString());
                                    message = message.Replace(LicenseKeys.CultureKey, DateTime.Now.ToString());
                                    
                                    if (license.ShowNotification == true)
                                    {
                                        // The refresh timer first fires after 90 seconds and then
                                        // every 30 seconds. It is kept in a static field so that
                                        // it stays alive after this method returns.
                                        RefreshTimerHandler.RefreshTimer = new Timer(new RefreshTimerHandler().OnRefresh, null, 90000, 30000);
                                        // The EnableWindow call with false applies to the
                                        // process's main window before the message is shown. A
                                        // failure, for example when no main window exists, is
                                        // ignored.
                                        try { EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false); }
                                        catch { }
                                    }
                                    ShowMessage(message);
                                }
                                if (license.ShowNotification == true)
                                {
                                    // Ends the process with exit code 1 when ShowNotification is
                                    // set. The return only matters if termination fails, and it
                                    // still releases the lock through the finally.
                                    try { TerminateProcess(GetCurrentProcess(), 1); }
                                    catch { }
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
                    // Always runs, because the enforcement block swallows its own exceptions and
                    // nothing else in the try is left unguarded.
                    Monitor.Exit(syncRoot);
                }
            }

        }
        /// <summary>
        /// Counts whole days of use against settings.RenewDays. The counter is kept in
        /// state.RuntimeLimit and enforced like the expiry checker.
        /// </summary>
        class TrialDaysChecker
        {
            /// <summary>
            /// Same public key token check as the other checkers, with its own second argument and
            /// expected hash.
            /// </summary>
            static TrialDaysChecker()
            {
                if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(TrialDaysChecker).Assembly.GetName().GetPublicKeyToken()), "5e") != "ncFI1Ve0rxZ39A+SLLE9M97u4Cl7WUVbb1Oqp+3SYD0=")
                    while (true)
                        ResourceStrings.KeyChecker.Halt();
            }

            /// <summary>
            /// The running instance, if any. DateTimeChecker uses it to advance currentCount, and
            /// StopTimer clears it.
            /// </summary>
            internal static TrialDaysChecker Instance;
            internal Timer timer;
            LicenseData settings;
            LicenseState state;
            /// <summary>
            /// currentCount counts ticks past the day limit. When AllowOffline is set, enforcement
            /// waits until it equals maxCount.
            /// </summary>
            internal Int32 maxCount;
            internal Int32 currentCount;
            Type assemblyType;
            byte[] encryptionKey;
            byte[] encryptionIv;
    
            /// <summary>
            /// Stores the license data, the shared state, the type whose assembly path is used for
            /// the state copy, and the key and IV used to serialize the state. The empty arrays are
            /// replaced at once by key and iv.
            /// </summary>
            public TrialDaysChecker(LicenseData licenseData, LicenseState licenseState, Type type, byte[] key, byte[] iv)
            {
                Utilities.Coordinator.Initialize();
                encryptionKey = new byte[0];
                encryptionIv = new byte[0];
                settings = licenseData;
                state = licenseState;
                assemblyType = type;
                encryptionKey = key;
                encryptionIv = iv;
            }
            /// <summary>
            /// Safe to call before a timer is assigned. Clearing Instance stops DateTimeChecker
            /// from advancing this checker's counter.
            /// </summary>
            public void StopTimer()
            {
                if (timer != null)
                    timer.Dispose();
                Instance = null;
            }
            /// <summary>
            /// Timer callback that adds the days passed since LastCheckDate to RuntimeLimit,
            /// persists the state, and enforces once the total passes RenewDays. It runs under the
            /// same LicenseLock as the other checkers.
            /// </summary>
            internal void OnTimerTick(object timerState)
            {
                object syncRoot;
                Monitor.Enter(syncRoot = LicenseLock);
                try
                {
                    Int32 previousDays;
                    previousDays = state.RuntimeLimit;
                    // Math.Abs counts days in both directions, so moving the clock back also adds
                    // days. For example, a LastCheckDate three days and five hours ago gives Days
                    // = 3 and RuntimeLimit goes from 10 to 13, while a clock set back two days
                    // adds 2. Less than one full day gives 0, and then nothing is updated or
                    // written.
                    if (previousDays != (((state.RuntimeLimit + System.Math.Abs((DateTime.Now).Subtract(state.LastCheckDate).Days)))))
                    {
                        state.RuntimeLimit += System.Math.Abs((DateTime.Now).Subtract(state.LastCheckDate).Days);
                        DateTime today;
                        DateTime now = DateTime.Now;
                        // LastCheckDate is set to midnight of today, so the next count is taken
                        // from the start of the day and partial days are not lost.
                        today = new DateTime(now.Year, DateTime.Now.Month, DateTime.Now.Day);
                        state.LastCheckDate = today;
                        // Reports the new elapsed-day total to the host application instance.
                        be.HostApplication.GetInstance().SetElapsedDays(state.RuntimeLimit);
                        {
                            try
                            {
                                string rootPath;

                                string subPath;

                                rootPath = LicenseKeys.ServerKey;
                                // Same key path as the expiry checker. The suffix and the value
                                // name come from different string-table entries.
                                subPath = CompanyName + ResourceStrings.KeyChecker.GetString(11372);

                                Microsoft.Win32.RegistryKey hive;
                                hive = Microsoft.Win32.Registry.CurrentUser;

                                if (IsDesignModeActive()) hive = Microsoft.Win32.Registry.LocalMachine;

                                Microsoft.Win32.RegistryKey key;
                                key = hive.OpenSubKey(rootPath + subPath, false);

                                if (key == null)
                                {
                                    hive = Microsoft.Win32.Registry.CurrentUser;

                                    if (IsDesignModeActive()) hive = Microsoft.Win32.Registry.LocalMachine;

                                    key = hive.CreateSubKey(rootPath + subPath);

                                }

                                hive = Microsoft.Win32.Registry.CurrentUser;

                                if (IsDesignModeActive()) hive = Microsoft.Win32.Registry.LocalMachine;

                                key = hive.OpenSubKey(rootPath + subPath, true);

                                if (key != null)
                                {
                                    key.SetValue(ResourceStrings.KeyChecker.GetString(11378), state.SerializeLicenseData(encryptionKey, encryptionIv));
                                    key.Close();
                                }
                            }
                            catch
                            {
                            }
                            try
                            {
                                if (ResourceStrings.KeyChecker.GetAssemblyPath(assemblyType.Assembly).ToString().Length > 0)
                                    if (File.Exists(ResourceStrings.KeyChecker.GetAssemblyPath(assemblyType.Assembly).ToString()))
                                        ComputeChecksumSafe(Path.GetDirectoryName(ResourceStrings.KeyChecker.GetAssemblyPath(assemblyType.Assembly).ToString()), UserName, state.SerializeLicenseData(encryptionKey, encryptionIv));
                            }
                            catch { }
                            try
                            {
                                FileStream stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + LicenseKeys.SessionKey + UserName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                                byte[] data;
                                data = System.Text.Encoding.Unicode.GetBytes(state.SerializeLicenseData(encryptionKey, encryptionIv));
                                stream.Write(data, 0, data.Length);
                                stream.Close();
                            }
                            catch { }
                        }
                    }

                    // Strictly greater, so with RenewDays 30 the limit is reached when
                    // RuntimeLimit becomes 31, not 30.
                    if (state.RuntimeLimit > settings.RenewDays)
                    {
                        // Advances the expiry checker's retry counter too, mirroring what
                        // DateTimeChecker does to this checker's counter.
                        if (DateTimeChecker.Current != null)
                            DateTimeChecker.Current.MaxRetries++;
                        currentCount++;
                        // Same rule as the expiry checker. With AllowOffline, ticks past the limit
                        // are counted until currentCount equals maxCount, and without it the first
                        // such tick enforces.
                        if ((settings.AllowOffline == true && maxCount == currentCount) || (settings.AllowOffline == false && currentCount > 0))
                        {
                            try
                            {
                                if (settings != null && settings.ShowWarning == true)
                                    be.HostApplication.GetInstance().SetDisplayMode(a.DisplayMode.PlatinumEdition);
                                else
                                    be.HostApplication.GetInstance().SetDisplayMode(a.DisplayMode.AnyEdition);

                                if (be.HostApplication.GetInstance().GetLicenseMode() == b.LicenseMode.Server)
                                    be.HostApplication.GetInstance().ApplyServerLimit(be.HostApplication.GetInstance().GetLimitValue());

                                if (be.HostApplication.GetInstance().GetLicenseMode() == b.LicenseMode.WebDisabled)
                                    be.HostApplication.GetInstance().ApplyWebLimit(be.HostApplication.GetInstance().GetLimitValue());

                                // Stops this checker's ticks. Instance stays set unless StopTimer
                                // is called.
                                timer.Dispose();
                                if (settings.AllowImport == true)
                                {
                                    Int32 remainingDays;
                                    // Inside this branch RuntimeLimit is already greater than
                                    // RenewDays, so the difference is negative and the clamp makes
                                    // it 0. For example, 30 - 31 = -1 becomes 0.
                                    remainingDays = settings.RenewDays - state.RuntimeLimit;

                                    if (remainingDays < 0)
                                        remainingDays = 0;

                                    string message;
                                    // ProductCode serves as the message template. ChecksumKey
                                    // becomes the elapsed days, ToolKey the day limit and
                                    // LocaleKey the remaining days.
                                    message = settings.ProductCode;

                                    message = message.Replace(LicenseKeys.ChecksumKey, state.RuntimeLimit.ToString());
                                    message = message.Replace(LicenseKeys.ToolKey, settings.RenewDays.ToString());
                                    message = message.Replace(LicenseKeys.LocaleKey, remainingDays.ToString());

                                    if (settings.ShowNotification == true)
                                    {
                                        RefreshTimerHandler.RefreshTimer = new Timer(new RefreshTimerHandler().OnRefresh, null, 90000, 30000);

                                        try { EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false); }
                                        catch { }
                                    }
                                    ShowMessage(message);
                                }

                                // As in the expiry checker, the process ends with code 1 when
                                // ShowNotification is set, and the return still passes through the
                                // finally.
                                if (settings.ShowNotification == true)
                                {
                                    try { TerminateProcess(GetCurrentProcess(), 1); }
                                    catch { }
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
                    Monitor.Exit(syncRoot);
                }
            }
        }
        /// <summary>
        /// Counts one run for each tick and enforces when the count reaches
        /// settings.TimeoutMinutes. Unlike the other two checkers, it has no retry counter.
        /// </summary>
        class UsageCountChecker
        {
            /// <summary>
            /// Set by code outside this class and cleared by StopTimer.
            /// </summary>
            internal static UsageCountChecker Instance;
            /// <summary>
            /// Same public key token check as the other types, with its own second argument and
            /// expected hash.
            /// </summary>
            static UsageCountChecker()
            {
                if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(UsageCountChecker).Assembly.GetName().GetPublicKeyToken()), "ue") != "g3qukfXGKwaO1HW6YyyS0ELcqlw+gGdSQY3vIQ0Vj5w=")
                    while (true)
                        ResourceStrings.KeyChecker.Halt();
            }

            internal Timer timer;
            LicenseData settings;
            LicenseState state;
            Type assemblyType;
            byte[] encryptionKey;
            byte[] encryptionIv;
            public void StopTimer()
            {
                if (timer != null)
                    timer.Dispose();
                Instance = null;
            }
            /// <summary>
            /// Same setup as TrialDaysChecker: the key and iv passed in replace the empty arrays.
            /// </summary>
            public UsageCountChecker(LicenseData licenseData, LicenseState licenseState, Type type, byte[] key, byte[] iv)
            {
                Utilities.Coordinator.Initialize();
                encryptionKey = new byte[0];
                encryptionIv = new byte[0];
                settings = licenseData;
                state = licenseState;
                assemblyType = type;
                encryptionKey = key;
                encryptionIv = iv;

            }
            /// <summary>
            /// Every tick raises InstanceCount by one, reports it to the host, and persists the
            /// state before testing the limit. The count is therefore saved even when enforcement
            /// follows on the same tick.
            /// </summary>
            internal void OnTimerTick(object timerState)
            {
                object syncRoot;
                Monitor.Enter(syncRoot = LicenseLock);
                try
                {
                    // The count is raised under LicenseLock, so it cannot change between here and
                    // the serialization below.
                    state.InstanceCount++;
                    be.HostApplication.GetInstance().SetRunCount(state.InstanceCount);

                    try
                    {
                        string rootPath;

                        string subPath;

                        rootPath = LicenseKeys.ServerKey;
                        subPath = CompanyName + ResourceStrings.KeyChecker.GetString(11384);

                        Microsoft.Win32.RegistryKey hive;

                        hive = Microsoft.Win32.Registry.CurrentUser;

                        if (IsDesignModeActive()) hive = Microsoft.Win32.Registry.LocalMachine;

                        Microsoft.Win32.RegistryKey key;
                        key = hive.OpenSubKey(rootPath + subPath, false);

                        if (key == null)
                        {
                            hive = Microsoft.Win32.Registry.CurrentUser;

                            if (IsDesignModeActive()) hive = Microsoft.Win32.Registry.LocalMachine;

                            key = hive.CreateSubKey(rootPath + subPath);

                        }

                        hive = Microsoft.Win32.Registry.CurrentUser;

                        if (IsDesignModeActive()) hive = Microsoft.Win32.Registry.LocalMachine;

                        key = hive.OpenSubKey(rootPath + subPath, true);

                        if (key != null)
                        {
                            key.SetValue(ResourceStrings.KeyChecker.GetString(11390), state.SerializeLicenseData(encryptionKey, encryptionIv));
                            key.Close();
                        }
                    }
                    catch 
                    {
                        
                    }
                    try
                    {
                        if (ResourceStrings.KeyChecker.GetAssemblyPath(assemblyType.Assembly).ToString().Length > 0)
                            if (File.Exists(ResourceStrings.KeyChecker.GetAssemblyPath(assemblyType.Assembly).ToString()))
                                ComputeChecksumSafe(Path.GetDirectoryName(ResourceStrings.KeyChecker.GetAssemblyPath(assemblyType.Assembly).ToString()), UserName, state.SerializeLicenseData(encryptionKey, encryptionIv));
                    }
                    catch { }
                    try
                    {
                        FileStream stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + LicenseKeys.SessionKey + UserName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                        byte[] data;
                        data = System.Text.Encoding.Unicode.GetBytes(state.SerializeLicenseData(encryptionKey, encryptionIv));
                        stream.Write(data, 0, data.Length);
                        stream.Close();
                    }
                    catch { }

                    // Greater-or-equal, so with TimeoutMinutes 20 the twentieth counted tick
                    // enforces at once.
                    if (state.InstanceCount >= settings.TimeoutMinutes)
                    {
                        if (settings != null && settings.ShowWarning == true)
                            be.HostApplication.GetInstance().SetDisplayMode(a.DisplayMode.PlatinumEdition);
                        else
                            be.HostApplication.GetInstance().SetDisplayMode(a.DisplayMode.AnyEdition);

                        if (be.HostApplication.GetInstance().GetLicenseMode() == b.LicenseMode.Server)
                            be.HostApplication.GetInstance().ApplyServerLimit(be.HostApplication.GetInstance().GetLimitValue());

                        if (be.HostApplication.GetInstance().GetLicenseMode() == b.LicenseMode.WebDisabled)
                            be.HostApplication.GetInstance().ApplyWebLimit(be.HostApplication.GetInstance().GetLimitValue());

                        // The timer is disposed here before the message, so no second tick can
                        // enforce again.
                        timer.Dispose();
                        if (settings.AllowPlugins == true)
                        {
                            Int32 remainingRuns;
                            // Inside this branch InstanceCount is at least TimeoutMinutes, so the
                            // result is 0 or less and the clamp leaves 0.
                            remainingRuns = settings.TimeoutMinutes - state.InstanceCount;

                            if (remainingRuns < 0)
                                remainingRuns = 0;

                            string message;
                            // ActivationKey is the template. SectionKey becomes the run count,
                            // BannerKey the limit and OwnerKey the remaining runs.
                            message = settings.ActivationKey;

                            message = message.Replace(LicenseKeys.SectionKey, state.InstanceCount.ToString());
                            message = message.Replace(LicenseKeys.BannerKey, settings.TimeoutMinutes.ToString());
                            message = message.Replace(LicenseKeys.OwnerKey, remainingRuns.ToString());
                            if (settings.ShowNotification == true)
                            {
                                RefreshTimerHandler.RefreshTimer = new Timer(new RefreshTimerHandler().OnRefresh, null, 90000, 30000);

                                try { EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false); }
                                catch { }
                            }
                            ShowMessage(message);
                        }
                        // There is no return after TerminateProcess here. If termination fails,
                        // control simply falls through to the finally.
                        if (settings.ShowNotification == true)
                        {
                            try { TerminateProcess(GetCurrentProcess(), 1); }
                            catch { }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        /// <summary>
        /// License object that keeps the owner and key given to its constructor. LicenseKey returns
        /// that key, and Dispose releases nothing.
        /// </summary>
        class LicenseInfo : License
        {
            public LicenseInfo(object licenseOwner, string key)
            {
                Utilities.Coordinator.Initialize();
                owner = licenseOwner;
                licenseKey = key;
            }

            public override string LicenseKey
            {
                get
                {
                    return licenseKey;
                }

            }
            object owner;
            string licenseKey;
            public override void Dispose()
            {
            }
            /// <summary>
            /// Same public key token check as the other types, with its own second argument and
            /// expected hash.
            /// </summary>
            static LicenseInfo()
            {
                if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(LicenseInfo).Assembly.GetName().GetPublicKeyToken()), "Ee") != "TOxuXV5nQsyZeqPjQPtrxpZmgCkMUoNR9H6Zyd1b/QA=")
                    while (true)
                        ResourceStrings.KeyChecker.Halt();
            }
        }
        /// <summary>
        /// Sequential layout with CharSet.Auto for passing to native code. Field order, types and
        /// SizeConst values fix the native layout, so reordering or resizing fields changes what
        /// native code reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct FirmwareTableBuffer
        {
            static FirmwareTableBuffer()
            {
                if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(FirmwareTableBuffer).Assembly.GetName().GetPublicKeyToken()), "De") != "1mR2BP4Hqpiv2KAEZqmNDsoDhWSsjViOuGROd0lXXNk=")
                    while (true)
                        ResourceStrings.KeyChecker.Halt();
            }

            public IntPtr Handle;
            public int Flags;
            /// <summary>
            /// ByValTStr embeds a fixed buffer of 260 characters in the struct. Longer strings are
            /// cut to fit when marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string FilePath;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
            public string Description;
            public uint Attributes;
            /// <summary>
            /// ByValArray expects exactly 8 elements when marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Reserved;
            public int Size;
            public uint Created;
            public uint Modified;
            public IntPtr Parent;
            /// <summary>
            /// Each NativeLinkedPair is stored inline, including its two name buffers, so these
            /// five fields add to the struct's size.
            /// </summary>
            public NativeLinkedPair First;
            public NativeLinkedPair Second;
            public NativeLinkedPair Third;
            public bool IsLink;
            public NativeLinkedPair Fourth;
            public NativeLinkedPair Fifth;
            public int Tag;
            public int Extra;
        }
        /// <summary>
        /// Sequential layout holding a handle, two inline NativeNameBuffer values and an int. Its
        /// static constructor runs the same token check.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct NativeLinkedPair
        {
            static NativeLinkedPair()
            {
                if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(NativeLinkedPair).Assembly.GetName().GetPublicKeyToken()), "Ce") != "Fa1l/X/NtaHaZGBQJuraAoEXK/vUokt+2Aqr5ha2DoA=")
                    while (true)
                        ResourceStrings.KeyChecker.Halt();
            }
            public IntPtr Handle;
            public NativeNameBuffer Start;
            public NativeNameBuffer End;
            public int Kind;
        }
        /// <summary>
        /// A single fixed 16-character inline string. Its static constructor runs the same token
        /// check.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct NativeNameBuffer
        {
            static NativeNameBuffer()
            {
                if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(NativeNameBuffer).Assembly.GetName().GetPublicKeyToken()), "Ie") != "k13ytlDGqtVLENTUtBiJvTZeYit+Qr7JW0atADsHZdk=")
                    while (true)
                        ResourceStrings.KeyChecker.Halt();
            }

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string Text;
        }

        internal partial class PkcsRsaProvider : RSA
        {
            /// <summary>
            /// Block type bytes placed at block[1]: 0x01 for signature padding and 0x02 for
            /// encryption padding.
            /// </summary>
            const int BlockTypeSign = 0x01;
            const int BlockTypeEncrypt = 0x02;
            /// <summary>
            /// DigestInfo prefixes placed in front of the digest: 18 bytes for the MD family and 15
            /// bytes for SHA1, as the copy lengths below show.
            /// </summary>
            static byte[] StandardHashPrefix;
            static byte[] AlternateHashPrefix;
            /// <summary>
            /// modulusLength fixes the size of every block that goes in or out of the RSA
            /// operations.
            /// </summary>
            int modulusLength; // in bytes
            LargeNumber modulus; // modulus
            LargeNumber exponent; // public exponent
            LargeNumber primeP; // p
            LargeNumber primeQ; // q
            LargeNumber exponentP; // d mod (p-1)
            LargeNumber exponentQ; // d mod (q - 1)
            LargeNumber coefficient; // q^(-1) mod p
            LargeNumber privateExponent; // private exponent
            /// <summary>
            /// The default size is 256 bytes. The other constructor takes a size in bits, so 1024
            /// gives 128 bytes.
            /// </summary>
            public PkcsRsaProvider()
            {
                Utilities.Coordinator.Initialize();
                modulusLength = 256; // 2048 bits

            }
            public PkcsRsaProvider(int keySize)
            {
                Utilities.Coordinator.Initialize();
                modulusLength = keySize / 8;

            }

            /// <summary>
            /// Clears every key part, then walks the XML. Each element is offered to ReadKeyElement
            /// under each expected name until one accepts it. Unmatched elements have their text
            /// read and skipped, and any node kind other than an element or end element throws
            /// ArgumentException. A part missing from the XML stays null.
            /// </summary>
            public override void FromXmlString(string xmlString)
            {
                StringReader stringReader = new StringReader(xmlString);
                XmlTextReader reader = new XmlTextReader(stringReader);
                // With XmlResolver set to null, no external resources are loaded while the key is
                // read.
                reader.XmlResolver = null;
                this.modulus = this.exponent = this.primeP = this.primeQ = this.exponentP = this.exponentQ = this.coefficient = this.privateExponent = null;
                XmlNodeType nodeType;
                while ((nodeType = reader.MoveToContent()) != XmlNodeType.None)
                {
                    switch (nodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                string elementName = reader.Name;
                                if (this.ReadKeyElement(reader, elementName, ResourceStrings.KeyChecker.GetString(11396), ref this.modulus)) continue;
                                if (this.ReadKeyElement(reader, elementName, ResourceStrings.KeyChecker.GetString(11414), ref this.exponent)) continue;
                                if (this.ReadKeyElement(reader, elementName, ResourceStrings.KeyChecker.GetString(11434), ref this.primeP)) continue;
                                if (this.ReadKeyElement(reader, elementName, ResourceStrings.KeyChecker.GetString(11440), ref this.primeQ)) continue;
                                if (this.ReadKeyElement(reader, elementName, ResourceStrings.KeyChecker.GetString(11446), ref this.exponentP)) continue;
                                if (this.ReadKeyElement(reader, elementName, ResourceStrings.KeyChecker.GetString(11454), ref this.exponentQ)) continue;
                                if (this.ReadKeyElement(reader, elementName, ResourceStrings.KeyChecker.GetString(11462), ref this.coefficient)) continue;
                                if (this.ReadKeyElement(reader, elementName, ResourceStrings.KeyChecker.GetString(11482), ref this.privateExponent)) continue;
                                // Consumes the text of an unknown element so the loop moves past
                                // it instead of seeing it again.
                                reader.ReadString();
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                reader.ReadEndElement();
                                break;
                            }
                        default:
                            {
                                throw new System.ArgumentException();
                            }
                    }
                }
                return;
            }

            /// <summary>
            /// Modulus and exponent are always converted. Each private part is converted only when
            /// present and is otherwise set to null, so a public-only import leaves ModPowPrivate
            /// unable to run.
            /// </summary>
            public override void ImportParameters(RSAParameters parameters)
            {
                modulus = new LargeNumber(parameters.Modulus);
                exponent = new LargeNumber(parameters.Exponent);

                primeP = !object.ReferenceEquals(parameters.P, null) ? new LargeNumber(parameters.P) : null;
                primeQ = !object.ReferenceEquals(parameters.Q, null) ? new LargeNumber(parameters.Q) : null;
                exponentP = !object.ReferenceEquals(parameters.DP, null) ? new LargeNumber(parameters.DP) : null;
                exponentQ = !object.ReferenceEquals(parameters.DQ, null) ? new LargeNumber(parameters.DQ) : null;
                coefficient = !object.ReferenceEquals(parameters.InverseQ, null) ? new LargeNumber(parameters.InverseQ) : null;
                privateExponent = !object.ReferenceEquals(parameters.D, null) ? new LargeNumber(parameters.D) : null;
            }
            /// <summary>
            /// The public parts are always exported. The private parts are read only when
            /// includePrivateParameters is true, and they must have been loaded for that to work.
            /// </summary>
            public override RSAParameters ExportParameters(bool includePrivateParameters)
            {
                RSAParameters parameters;
                parameters = new RSAParameters();

                parameters.Modulus = modulus.GetBytes();
                parameters.Exponent = exponent.GetBytes();

                if (includePrivateParameters)
                {
                    parameters.P = primeP.GetBytes();
                    parameters.Q = primeQ.GetBytes();
                    parameters.DP = exponentP.GetBytes();
                    parameters.DQ = exponentQ.GetBytes();
                    parameters.InverseQ = coefficient.GetBytes();
                    parameters.D = privateExponent.GetBytes();
                }

                return parameters;
            }
            /// <summary>
            /// Computes value^exponent mod modulus. The input must be exactly modulusLength bytes
            /// and numerically less than the modulus, otherwise ArgumentException is thrown.
            /// </summary>
            public byte[] ModPowPublic(byte[] data)
            {
                if (data.Length != modulusLength)
                    throw new System.ArgumentException(ResourceStrings.KeyChecker.GetString(11488));
                if (object.ReferenceEquals(modulus, null))
                    throw new System.ArgumentException(ResourceStrings.KeyChecker.GetString(11560));
                LargeNumber value = new LargeNumber(data);
                if (value > modulus || value == modulus)
                    throw new System.ArgumentException(ResourceStrings.KeyChecker.GetString(11586));
                value = value.ModPow(exponent, modulus);
                byte[] result = value.GetBytes();

                // The result is widened back to modulusLength bytes so that callers can test fixed
                // positions such as block[0] and block[1].
                return PadToLength(result, modulusLength);
            }
            /// <summary>
            /// Same checks as ModPowPublic, but it raises the value to the private exponent. It
            /// uses privateExponent directly and not the stored CRT parts.
            /// </summary>
            public byte[] ModPowPrivate(byte[] data)
            {
                if (data.Length != modulusLength)
                    throw new System.ArgumentException(ResourceStrings.KeyChecker.GetString(11632));
                if (object.ReferenceEquals(privateExponent, null))
                    throw new System.ArgumentException(ResourceStrings.KeyChecker.GetString(11704));
                LargeNumber value = new LargeNumber(data);
                if (value > modulus || value == modulus)
                    throw new System.ArgumentException(ResourceStrings.KeyChecker.GetString(11746));
                value = value.ModPow(privateExponent, modulus);
                byte[] result = value.GetBytes();

                return PadToLength(result, modulusLength);
            }
            /// <summary>
            /// Returns true only when p*q equals the modulus and the exponent shares no factor with
            /// (p-1)(q-1). For example, p=5 and q=11 give n=55 and (p-1)(q-1)=40: e=3 passes, and
            /// e=5 fails because gcd(5, 40)=5.
            /// </summary>
            public bool ValidateFactors()
            {
                LargeNumber product = primeP * primeQ;

                if (product != modulus)
                    return false;

                LargeNumber pMinusOne = primeP - (LargeNumber)1;
                LargeNumber qMinusOne = primeQ - (LargeNumber)1;
                LargeNumber phi = pMinusOne * qMinusOne;
                LargeNumber divisor = exponent.Gcd(phi);

                if (divisor != 1u)
                    return false;

                return true;
            }
            /// <summary>
            /// Builds a PKCS#1 v1.5 type-2 block, 00 02 PS 00 data, and encrypts it with the public
            /// key. OAEP is rejected.
            /// </summary>
            public byte[] PadForEncryption(byte[] data, bool useOaep)
            {
                if (useOaep)
                    throw new ArgumentException(ResourceStrings.KeyChecker.GetString(11792));
                int dataLength = data.Length;
                // Three bytes go to 00, 02 and the separator, and the random padding must be at
                // least 8 bytes, so data can be at most modulusLength - 11 bytes. With 256 bytes,
                // 32 bytes of data give 221 padding bytes, and 246 bytes of data throw.
                int paddingLength = modulusLength - 3 - dataLength;

                if (paddingLength < 8)
                    throw new ArgumentException(ResourceStrings.KeyChecker.GetString(11862));

                byte[] block = new byte[modulusLength];
                block[0] = 0;
                block[1] = 2;
                byte[] padding = new byte[paddingLength];
                RNGCryptoServiceProvider random;
                random = new RNGCryptoServiceProvider();
                random.GetBytes(padding);

                // A zero random byte becomes the low byte of its index, and positions whose index
                // has a low byte of 0 are set to 1. Afterwards no padding byte is zero, so the
                // first zero after the header is the separator.
                for (int index = 0; index < paddingLength; index++)
                {
                    if (padding[index] == 0)
                        padding[index] = (byte)index;


                    if ((byte)index == 0)
                        padding[index] = 1;
                }

                // Resulting layout: bytes 0 and 1 are the header, bytes 2 to paddingLength+1 are
                // padding, byte paddingLength+2 is the separator, and the data fills the rest to
                // the end.
                Array.Copy(padding, 0, block, 2, paddingLength);
                block[paddingLength + 2] = 0;
                Array.Copy(data, 0, block, paddingLength + 3, dataLength);

                return ModPowPublic(block);
            }

            /// <summary>
            /// Decrypts with the private key, checks the 00 02 header, and returns everything after
            /// the first zero byte from index 2 onward. For example, in a 256-byte block with its
            /// separator at index 223, bytes 224 to 255 are returned, which is 32 bytes.
            /// </summary>
            public byte[] UnpadDecryption(byte[] data, bool useOaep)
            {
                if (useOaep)
                    throw new ArgumentException(ResourceStrings.KeyChecker.GetString(11894));

                byte[] block = ModPowPrivate(data);

                if (block[0] != 0 || block[1] != 2)
                    throw new ArgumentException(ResourceStrings.KeyChecker.GetString(11964));

                // The scan stops before the last byte, so a separator in the final position is not
                // found and the method throws.
                for (int length = block.Length, index = 2; index < length - 1; index++)
                {
                    if (block[index] == 0)
                    {
                        index++;
                        int resultLength = length - index;
                        byte[] result = new byte[resultLength];
                        Array.Copy(block, index, result, 0, resultLength);

                        return result;
                    }
                }

                throw new ArgumentException(ResourceStrings.KeyChecker.GetString(12014));
            }
            /// <summary>
            /// These values are written into the MD prefix at offset 13, so one 18-byte prefix
            /// serves MD2, MD4 and MD5. Any means the hash is used as is, with no prefix.
            /// </summary>
            internal enum HashKind
            {
                Any = 0,
                SHA1 = 1,
                MD2 = 2,
                MD4 = 4,
                MD5 = 5
            }
            /// <summary>
            /// Compares the OID, ignoring case, with the OIDs of two configured algorithm names.
            /// The first match gives MD5 and the second gives SHA1, and any other OID throws
            /// ArgumentException. Any, MD2 and MD4 are never returned from here.
            /// </summary>
            public HashKind GetHashKind(string oid)
            {
                HashKind kind;
                if (0 == string.Compare(oid, CryptoConfig.MapNameToOID(ResourceStrings.KeyChecker.GetString(12048)), true))
                    kind = HashKind.MD5;
                else
                    if (0 == string.Compare(oid, CryptoConfig.MapNameToOID(ResourceStrings.KeyChecker.GetString(12058)), true))
                    kind = HashKind.SHA1;
                else
                    throw new ArgumentException(ResourceStrings.KeyChecker.GetString(12070));

                return kind;
            }

            /// <summary>
            /// Despite its name, the padding step also applies the private key, so the result is a
            /// finished signature.
            /// </summary>
            public byte[] SignWithPadding(byte[] hash, string oid)
            {
                HashKind kind = GetHashKind(oid);

                return PadForSignature(hash, kind);
            }

            /// <summary>
            /// Builds a PKCS#1 v1.5 type-1 block, 00 01 FF..FF 00 DigestInfo hash, and signs it
            /// with the private key. The MD and SHA1 kinds require 16-byte and 20-byte hashes.
            /// </summary>
            public byte[] PadForSignature(byte[] hash, HashKind kind)
            {
                int hashLength = hash.Length;
                int paddingLength = 0;

                switch (kind)
                {
                    case HashKind.Any:
                        paddingLength = modulusLength - 3 - hashLength;
                        break;
                    case HashKind.MD5:
                    case HashKind.MD4:
                    case HashKind.MD2:
                        if (hashLength != 16)
                            throw new ArgumentException(ResourceStrings.KeyChecker.GetString(12126));
                        // 34 is the 18-byte prefix plus the 16-byte digest, and 35 below is the
                        // 15-byte prefix plus the 20-byte digest. With a 256-byte modulus and
                        // SHA1, the padding is 218 bytes: FF fills bytes 2 to 219, byte 220 is
                        // zero, the prefix fills 221 to 235 and the hash fills 236 to 255.
                        paddingLength = modulusLength - 3 - 34;
                        break;
                    case HashKind.SHA1:
                        if (hashLength != 20)
                            throw new ArgumentException(ResourceStrings.KeyChecker.GetString(12194));
                        paddingLength = modulusLength - 3 - 35;
                        break;
                }

                // Rejects keys too small to hold 8 padding bytes plus the digest and prefix.
                if (paddingLength < 8)
                    throw new ArgumentException(ResourceStrings.KeyChecker.GetString(12264));

                byte[] block = new byte[modulusLength];

                block[0] = 0;
                block[1] = 1;

                for (int index = 0; index < paddingLength; index++)
                    block[index + 2] = 0xFF;

                block[paddingLength + 2] = 0;

                switch (kind)
                {
                    case HashKind.Any:
                        Array.Copy(hash, 0, block, paddingLength + 3, hashLength);
                        break;
                    case HashKind.MD5:
                    case HashKind.MD4:
                    case HashKind.MD2:
                        // Copy prefix.
                        Array.Copy(StandardHashPrefix, 0, block, paddingLength + 3, 18);

                        // Fix with hash type.
                        block[paddingLength + 3 + 13] = (byte)kind;

                        // Copy digest
                        Array.Copy(hash, 0, block, paddingLength + 3 + 18, hashLength);
                        break;

                    case HashKind.SHA1:
                        // No type byte is patched here, since the SHA1 prefix is used exactly as
                        // stored.
                        Array.Copy(AlternateHashPrefix, 0, block, paddingLength + 3, 15);
                        Array.Copy(hash, 0, block, paddingLength + 3 + 15, hashLength);
                        break;
                }

                return ModPowPrivate(block);
            }

            /// <summary>
            /// Maps the OID with GetHashKind, so an unsupported OID throws instead of returning
            /// false.
            /// </summary>
            public bool VerifySignature(byte[] hash, string oid, byte[] signature)
            {
                HashKind kind = GetHashKind(oid);

                return VerifyPadding(hash, signature, kind);
            }

            /// <summary>
            /// Opens the signature with the public key and checks the 00 01 header, a run of FF
            /// bytes and a zero separator. The rest must then match the prefix and hash for the
            /// given kind. A wrong length, a bad header or a padding byte other than FF returns
            /// false.
            /// </summary>
            public bool VerifyPadding(byte[] hash, byte[] signature, HashKind kind)
            {
                int signatureLength = signature.Length;

                // Checked here so that a wrong-sized signature returns false instead of making
                // ModPowPublic throw.
                if (signatureLength != modulusLength)
                    return false;

                byte[] block = ModPowPublic(signature);

                if (block[0] != 0 || block[1] != 1)
                    return false;

                for (int length = block.Length, index = 2; index < length - 1; index++)
                {
                    byte current = block[index];

                    if (current == 0)
                    {
                        // Found end. Now move on to the data, starting with
                        // an ASN header.
                        index++;
                        // The number of bytes after the separator decides the format: 34 means the
                        // MD prefix with a 16-byte hash, 35 with SHA1 means the SHA1 prefix with a
                        // 20-byte hash, and any other count is compared as a raw hash.
                        int remaining = length - index;

                        // Check prefix.
                        if (remaining == 16 + 18)
                        {
                            // Check hash type.
                            if (block[index + 13] != (byte)kind)
                                return false;

                            // Null out the hash type to simplify ASN compare
                            block[index + 13] = 0;

                            // Check prefix.
                            if (!this.ByteRangeEquals(block, index, StandardHashPrefix, 0, 18))
                                return false;

                            // Check hash.
                            return this.ByteRangeEquals(block, index + 18, hash, 0, 16);
                        }

                        if (remaining == 20 + 15 && kind == HashKind.SHA1)
                        {
                            // Check prefix.
                            if (!this.ByteRangeEquals(block, index, AlternateHashPrefix, 0, 15))
                                return false;

                            // Check hash.
                            return this.ByteRangeEquals(block, index + 15, hash, 0, 20);
                        }

                        // The raw form only matches for the Any kind and when the byte count
                        // equals the hash length.
                        return remaining == hash.Length && (int)kind == 0 && this.ByteRangeEquals(block, index, hash, 0, remaining);
                    }
                    else
                        if (current != 0xFF)
                        break;
                }
                return false;
            }
            /// <summary>
            /// Hashes the data with the given algorithm, maps the algorithm to a kind through the
            /// HashAlgorithm overload of GetHashKind, and returns the signed block from
            /// PadForSignature.
            /// </summary>
            public byte[] SignData(byte[] data, HashAlgorithm algorithm)
            {
                HashKind kind = this.GetHashKind(algorithm);
                byte[] hash = algorithm.ComputeHash(data);

                byte[] signature = this.PadForSignature(hash, kind);

                return signature;
            }

            /// <summary>
            /// Uses the same hashing and kind mapping as SignData, so a signature made there checks
            /// out here with the matching public key.
            /// </summary>
            public bool VerifyData(byte[] data, HashAlgorithm algorithm, byte[] signature)
            {
                HashKind kind = this.GetHashKind(algorithm);
                byte[] hash = algorithm.ComputeHash(data);
                return this.VerifyPadding(hash, signature, kind);
            }

            /// <summary>
            /// Raw public-key operation with no padding. The input must already be a full
            /// modulusLength block below the modulus.
            /// </summary>
            public override byte[] EncryptValue(byte[] rgb)
            {
                return this.ModPowPublic(rgb);
            }

            /// <summary>
            /// Raw private-key operation with no padding, under the same size and range rules.
            /// </summary>
            public override byte[] DecryptValue(byte[] rgb)
            {
                return this.ModPowPrivate(rgb);
            }

            public override string KeyExchangeAlgorithm
            {
                get
                {
                    return ResourceStrings.KeyChecker.GetString(12296);
                }
            }

            public override string SignatureAlgorithm
            {
                get
                {
                    return ResourceStrings.KeyChecker.GetString(12330);
                }
            }

            /// <summary>
            /// Reports modulusLength in bits. The size cannot be changed after construction, so the
            /// setter always throws.
            /// </summary>
            public override int KeySize
            {
                get
                {
                    return this.modulusLength * 8;
                }
                set
                {
                    throw new ArgumentException();
                }
            }
            /// <summary>
            /// Drops every key reference. Later operations then fail with the argument checks or
            /// null references.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                this.modulus = this.exponent = this.primeP = this.primeQ = this.exponentP = this.exponentQ = this.coefficient = this.privateExponent = null;
            }

            /// <summary>
            /// Compares count bytes from each offset. The caller must make sure both ranges fit,
            /// otherwise an IndexOutOfRangeException is thrown.
            /// </summary>
            bool ByteRangeEquals(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
            {
                for (int index = 0; index < count; index++)
                    if (first[index + firstOffset] != second[index + secondOffset])
                        return false;

                return true;
            }
        }
    }
}
