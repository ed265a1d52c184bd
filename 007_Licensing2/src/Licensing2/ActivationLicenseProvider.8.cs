/*
 * Enforces license limits from timer callbacks and provides an RSA implementation with PKCS#1 v1.5
 * padding. Three trackers each handle one limit: ExpiryChecker a cutoff date, DaysTracker a count
 * of used days, and CountTracker a run count. Each callback takes the shared lock CachedObjectA,
 * updates its state, and writes the serialized state to a registry key, to a store next to the
 * host assembly and to a file under CommonApplicationData. When a limit is reached, the callback
 * sets the license mode, raises the matching limitation, disposes its timer, and may show a
 * message and end the process. ExpiryChecker and DaysTracker increment each other's counters, so
 * either one can push the other toward its trigger count.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Licensing2
{
    internal partial class ActivationLicenseProvider : LicenseProvider
    {
        private partial class ExpiryChecker
        {
            /// <summary>
            /// Timer callback; the object argument is not used. It first persists a forward-moving
            /// install date, then applies the expiry limit on every tick once the stored date has
            /// reached policy.ExpiryDate.
            /// </summary>
            internal void CheckExpiry(object e)
            {
                // The same lock object guards DaysTracker and CountTracker callbacks, so counters
                // and the three persisted copies are never updated by two ticks at once.
                lock (CachedObjectA)
                {
                    // The stored date only moves forward. If the clock is set back before
                    // InstallDate, nothing is updated or written, and the later stored date still
                    // counts against ExpiryDate below.
                    if (DateTime.Compare(DateTime.Now, builder.InstallDate) >= 0)
                    {
                        builder.InstallDate = DateTime.Now;
                        // The first of three independent stores. Each has its own empty catch, so
                        // a failure in one store does not stop the others or the limit check.
                        try
                        {
                            string ae = KeyTable.SettingKey1;
                            string @as = ProductIdentifier + SecurityChecks.StringTable.GetString(11360);
                            // The hive is CurrentUser, or LocalMachine when IsBlocked() returns
                            // true. The same choice is repeated before each open and create below,
                            // so all three calls target the same hive.
                            Microsoft.Win32.RegistryKey be = Microsoft.Win32.Registry.CurrentUser;
                            if (IsBlocked())
                            {
                                be = Microsoft.Win32.Registry.LocalMachine;
                            }
                            // OpenSubKey without a writable flag opens read-only and returns null
                            // when the key is missing. It is used here only to test whether the
                            // key exists.
                            Microsoft.Win32.RegistryKey by = be.OpenSubKey(ae + @as);
                            // A missing key is created first. The writable open further down then
                            // finds it.
                            if (by == null)
                            {
                                be = Microsoft.Win32.Registry.CurrentUser;
                                if (IsBlocked())
                                {
                                    be = Microsoft.Win32.Registry.LocalMachine;
                                }
                                by = be.CreateSubKey(ae + @as);
                            }
                            // The key is reopened with write access because the earlier handle was
                            // read-only.
                            be = Microsoft.Win32.Registry.CurrentUser;
                            if (IsBlocked())
                            {
                                be = Microsoft.Win32.Registry.LocalMachine;
                            }
                            by = be.OpenSubKey(ae + @as, true);
                            // Null means the writable open failed, and in that case this store is
                            // skipped without error.
                            if (by != null)
                            {
                                by.SetValue(SecurityChecks.StringTable.GetString(11366), builder.SaveState(key, initVector));
                                by.Close();
                            }
                        }
                        catch
                        {
                        }
                        // Second copy, handed to TryQueryNativeUInt with the host assembly's
                        // directory and MachineIdentifier. It is skipped when the assembly path is
                        // empty or the file does not exist.
                        try
                        {
                            if (SecurityChecks.StringTable.GetAssemblyPath(hostType.Assembly).ToString().Length > 0 && System.IO.File.Exists(SecurityChecks.StringTable.GetAssemblyPath(hostType.Assembly).ToString()))
                            {
                                TryQueryNativeUInt(System.IO.Path.GetDirectoryName(SecurityChecks.StringTable.GetAssemblyPath(hostType.Assembly).ToString()), MachineIdentifier, builder.SaveState(key, initVector));
                            }
                        }
                        catch
                        {
                        }
                        // Third copy. FileMode.Create truncates any earlier file. The path is
                        // built by plain concatenation, so any directory separator must come from
                        // SettingKey4.
                        try
                        {
                            var fs = new System.IO.FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + KeyTable.SettingKey4 + MachineIdentifier, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                            // The serialized state string is written as UTF-16 (Encoding.Unicode)
                            // bytes.
                            var buffer = System.Text.Encoding.Unicode.GetBytes(builder.SaveState(key, initVector));
                            fs.Write(buffer, 0, buffer.Length);
                            fs.Close();
                        }
                        catch
                        {
                        }
                    }
                    // This runs on every tick at or after expiry, including ticks where the clock
                    // went backward and the block above was skipped.
                    if (builder.InstallDate >= policy.ExpiryDate)
                    {
                        // DaysTracker.Instance is null after its StopTimer, and in that case only
                        // this checker's own count advances.
                        if (DaysTracker.Instance != null)
                        {
                            DaysTracker.Instance.ElapsedCount++;
                        }
                        CurrentCount++;
                        // With AllowRun, the limit fires only on the tick where CurrentCount
                        // equals TargetCount exactly. For example, TargetCount 3 fires on the
                        // third increment, counting increments made by DaysTracker. Without
                        // AllowRun, it fires on the first tick past expiry, because CurrentCount
                        // was just incremented.
                        if (policy.AllowRun && TargetCount == CurrentCount || !policy.AllowRun && CurrentCount > 0)
                        {
                            try
                            {
                                // IsDemo selects the trial mode; any other policy selects the
                                // expiration-date mode.
                                if (policy != null && policy.IsDemo)
                                {
                                    Licensing.LicenseState.GetLicense().SetLicenseMode(c.LicenseMode.TrialLimitation);
                                }
                                else
                                {
                                    Licensing.LicenseState.GetLicense().SetLicenseMode(c.LicenseMode.ExpirationDataLimitation);
                                }
                                // The limitation event matches the activation kind. Kinds other
                                // than Demo and DebugDemo get the mode change but no event.
                                if (Licensing.LicenseState.GetLicense().GetActivationKind() == Ie.ActivationKind.Demo)
                                {
                                    Licensing.LicenseState.GetLicense().RaiseDemoLimitation(Licensing.LicenseState.GetLicense().GetLicenseMode());
                                }
                                if (Licensing.LicenseState.GetLicense().GetActivationKind() == Ie.ActivationKind.DebugDemo)
                                {
                                    Licensing.LicenseState.GetLicense().RaiseDebugDemoLimitation(Licensing.LicenseState.GetLicense().GetLicenseMode());
                                }
                                // Disposing the timer stops further expiry ticks after the limit
                                // fires.
                                CheckTimer.Dispose();
                                // The message template is policy.Publisher, with two placeholders
                                // replaced by the expiry date and the current time in the current
                                // culture's format.
                                if (policy.AllowShare)
                                {
                                    string da = policy.Publisher;
                                    da = da.Replace(KeyTable.SettingKey18, policy.ExpiryDate.ToString());
                                    da = da.Replace(KeyTable.SettingKey19, DateTime.Now.ToString());
                                    if (policy.BringToFront)
                                    {
                                        // The ReactivationTimer tick first runs after 90 seconds
                                        // and then every 30 seconds. It is started before the main
                                        // window is disabled.
                                        ReactivationTimer.timer = new System.Threading.Timer(new ReactivationTimer().Tick, null, 90000, 30000);
                                        try
                                        {
                                            EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    // The message is shown after the window has been disabled when
                                    // BringToFront is set.
                                    ShowMessage(da);
                                }
                                // Termination depends only on BringToFront, whether or not a
                                // message was shown. The process ends with exit code 1.
                                if (policy.BringToFront)
                                {
                                    try
                                    {
                                        TerminateProcess(GetCurrentProcess(), 1);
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
            }
        }
        /// <summary>
        /// Tracks elapsed calendar days in LicenseState and applies the WarnDays limit from a
        /// periodic callback. The static Instance lets ExpiryChecker increment ElapsedCount.
        /// </summary>
        private class DaysTracker
        {
            /// <summary>
            /// Cleared by StopTimer. While it is set, ExpiryChecker adds to ElapsedCount on each
            /// expired tick.
            /// </summary>
            internal static DaysTracker Instance;
            internal System.Threading.Timer CheckTimer;
            private KeyVerifier policy;
            private LicenseState state;
            /// <summary>
            /// The value ElapsedCount must equal exactly for the limit to fire when policy.AllowRun
            /// is set.
            /// </summary>
            internal int TriggerCount;
            /// <summary>
            /// Incremented both here and by ExpiryChecker, so ticks from both trackers count toward
            /// TriggerCount.
            /// </summary>
            internal int ElapsedCount;
            private System.Type hostType;
            private byte[] keyData;
            private byte[] ivData;
            /// <summary>
            /// keyData and ivData are the key and IV passed to state.SaveState each time the state
            /// is persisted. The empty arrays are replaced at once by the arguments.
            /// </summary>
            public DaysTracker(KeyVerifier e, LicenseState ae, System.Type @as, byte[] be, byte[] by)
            {
                keyData = new byte[0];
                ivData = new byte[0];
                policy = e;
                state = ae;
                hostType = @as;
                keyData = be;
                ivData = by;
            }
            /// <summary>
            /// Stops the callback and clears Instance so ExpiryChecker no longer updates this
            /// tracker's counter. This is safe to call when no timer was assigned.
            /// </summary>
            public void StopTimer()
            {
                if (CheckTimer != null)
                {
                    CheckTimer.Dispose();
                }
                Instance = null;
            }
            /// <summary>
            /// Timer callback; the argument is not used. It adds whole days elapsed since
            /// LastRunDate to state.Instances, persists state when the count changed, then checks
            /// the WarnDays limit on every tick.
            /// </summary>
            internal void CheckUsageDays(object e)
            {
                lock (CachedObjectA)
                {
                    // The comparison is true exactly when the whole-day difference from
                    // LastRunDate is non-zero, so same-day ticks skip the update and persistence.
                    int ae = state.Instances;
                    if (ae != state.Instances + Math.Abs(DateTime.Now.Subtract(state.LastRunDate).Days))
                    {
                        // Math.Abs counts days in either direction. For example, LastRunDate at
                        // midnight and now 3 days 10 hours later adds 3, and a clock moved 2 days
                        // back also adds 2.
                        state.Instances += Math.Abs(DateTime.Now.Subtract(state.LastRunDate).Days);
                        {
                            DateTime dj = DateTime.Now;
                            // LastRunDate is reset to midnight of today, so the next difference is
                            // measured from the start of the current day.
                            System.DateTime @as = new DateTime(dj.Year, DateTime.Now.Month, DateTime.Now.Day);
                            state.LastRunDate = @as;
                            // The updated day count is published to the shared license object
                            // before it is persisted.
                            Licensing.LicenseState.GetLicense().SetUsedDays(state.Instances);
                            try
                            {
                                // Same three-store persistence as ExpiryChecker, using its own
                                // value name and state.SaveState(keyData, ivData).
                                string be = KeyTable.SettingKey1;
                                string by = ProductIdentifier + SecurityChecks.StringTable.GetString(11372);
                                Microsoft.Win32.RegistryKey cy = Microsoft.Win32.Registry.CurrentUser;
                                if (IsBlocked())
                                {
                                    cy = Microsoft.Win32.Registry.LocalMachine;
                                }
                                // This read-only open only tests whether the key exists. A missing
                                // key is created, and the key is then reopened writable.
                                Microsoft.Win32.RegistryKey cz = cy.OpenSubKey(be + by);
                                if (cz == null)
                                {
                                    cy = Microsoft.Win32.Registry.CurrentUser;
                                    if (IsBlocked())
                                    {
                                        cy = Microsoft.Win32.Registry.LocalMachine;
                                    }
                                    cz = cy.CreateSubKey(be + by);
                                }
                                cy = Microsoft.Win32.Registry.CurrentUser;
                                if (IsBlocked())
                                {
                                    cy = Microsoft.Win32.Registry.LocalMachine;
                                }
                                cz = cy.OpenSubKey(be + by, true);
                                if (cz != null)
                                {
                                    cz.SetValue(SecurityChecks.StringTable.GetString(11378), state.SaveState(keyData, ivData));
                                    cz.Close();
                                }
                            }
                            catch
                            {
                            }
                            // Second copy, stored next to the host assembly when its path is
                            // non-empty and the file exists.
                            try
                            {
                                if (SecurityChecks.StringTable.GetAssemblyPath(hostType.Assembly).ToString().Length > 0 && System.IO.File.Exists(SecurityChecks.StringTable.GetAssemblyPath(hostType.Assembly).ToString()))
                                {
                                    TryQueryNativeUInt(System.IO.Path.GetDirectoryName(SecurityChecks.StringTable.GetAssemblyPath(hostType.Assembly).ToString()), MachineIdentifier, state.SaveState(keyData, ivData));
                                }
                            }
                            catch
                            {
                            }
                            // Third copy in CommonApplicationData. It overwrites the same file
                            // name that ExpiryChecker and CountTracker use, so the last tracker to
                            // write wins.
                            try
                            {
                                var fs = new System.IO.FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + KeyTable.SettingKey4 + MachineIdentifier, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                                var buffer = System.Text.Encoding.Unicode.GetBytes(state.SaveState(keyData, ivData));
                                fs.Write(buffer, 0, buffer.Length);
                                fs.Close();
                            }
                            catch
                            {
                            }
                        }
                    }
                    // Checked on every tick, even when no day was added, so the limit fires only
                    // from a tick after usage passes WarnDays.
                    if (state.Instances > policy.WarnDays)
                    {
                        // Bumps the expiry checker's counter as well, keeping both trackers'
                        // counts moving together.
                        if (ExpiryChecker.current != null)
                        {
                            ExpiryChecker.current.CurrentCount++;
                        }
                        ElapsedCount++;
                        // With AllowRun, the limit fires only when ElapsedCount reaches
                        // TriggerCount exactly; without AllowRun, it fires on the first tick past
                        // WarnDays.
                        if (policy.AllowRun && TriggerCount == ElapsedCount || !policy.AllowRun && ElapsedCount > 0)
                        {
                            try
                            {
                                if (policy != null && policy.IsDemo)
                                {
                                    Licensing.LicenseState.GetLicense().SetLicenseMode(c.LicenseMode.TrialLimitation);
                                }
                                else
                                {
                                    Licensing.LicenseState.GetLicense().SetLicenseMode(c.LicenseMode.ExpirationDataLimitation);
                                }
                                if (Licensing.LicenseState.GetLicense().GetActivationKind() == Ie.ActivationKind.Demo)
                                {
                                    Licensing.LicenseState.GetLicense().RaiseDemoLimitation(Licensing.LicenseState.GetLicense().GetLicenseMode());
                                }
                                if (Licensing.LicenseState.GetLicense().GetActivationKind() == Ie.ActivationKind.DebugDemo)
                                {
                                    Licensing.LicenseState.GetLicense().RaiseDebugDemoLimitation(Licensing.LicenseState.GetLicense().GetLicenseMode());
                                }
                                CheckTimer.Dispose();
                                if (policy.AllowMove)
                                {
                                    // Remaining days are clamped at zero. Inside this branch
                                    // Instances exceeds WarnDays, so the value shown is always 0.
                                    int dc = policy.WarnDays - state.Instances;
                                    if (dc < 0)
                                    {
                                        dc = 0;
                                    }
                                    // policy.Product is the message template; three placeholders
                                    // receive the used days, the limit and the remaining days.
                                    string dd = policy.Product;
                                    dd = dd.Replace(KeyTable.SettingKey14, state.Instances.ToString());
                                    dd = dd.Replace(KeyTable.SettingKey17, policy.WarnDays.ToString());
                                    dd = dd.Replace(KeyTable.SettingKey15, dc.ToString());
                                    if (policy.BringToFront)
                                    {
                                        ReactivationTimer.timer = new System.Threading.Timer(new ReactivationTimer().Tick, null, 90000, 30000);
                                        try
                                        {
                                            EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    ShowMessage(dd);
                                }
                                // As in ExpiryChecker, BringToFront alone decides whether the
                                // process ends with exit code 1.
                                if (policy.BringToFront)
                                {
                                    try
                                    {
                                        TerminateProcess(GetCurrentProcess(), 1);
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
            }
        }
        /// <summary>
        /// Counts runs in LicenseState.Runtime from a periodic callback and applies the
        /// policy.Period limit. Unlike the other trackers, it persists on every tick and fires as
        /// soon as the count reaches the limit.
        /// </summary>
        private class CountTracker
        {
            /// <summary>
            /// Static handle to the active tracker, cleared by StopTimer.
            /// </summary>
            internal static CountTracker Instance;
            internal System.Threading.Timer CheckTimer;
            private KeyVerifier policy;
            private LicenseState state;
            private System.Type hostType;
            private byte[] keyData;
            private byte[] ivData;
            /// <summary>
            /// Disposes the timer when one is set and clears Instance.
            /// </summary>
            public void StopTimer()
            {
                if (CheckTimer != null)
                {
                    CheckTimer.Dispose();
                }
                Instance = null;
            }
            /// <summary>
            /// Stores the policy, the state, the host type for locating the assembly, and the key
            /// and IV used for SaveState.
            /// </summary>
            public CountTracker(KeyVerifier e, LicenseState ae, System.Type @as, byte[] be, byte[] by)
            {
                keyData = new byte[0];
                ivData = new byte[0];
                policy = e;
                state = ae;
                hostType = @as;
                keyData = be;
                ivData = by;
            }
            /// <summary>
            /// Timer callback; the argument is not used. Each call counts as one run.
            /// </summary>
            internal void CheckUsageCount(object e)
            {
                lock (CachedObjectA)
                {
                    // Runtime grows by one per tick, with no check for repeats within a day.
                    state.Runtime++;
                    Licensing.LicenseState.GetLicense().SetRunCount(state.Runtime);
                    // Registry copy, using the same hive choice and open-create-reopen sequence as
                    // the other trackers.
                    try
                    {
                        string ae = KeyTable.SettingKey1;
                        string @as = ProductIdentifier + SecurityChecks.StringTable.GetString(11384);
                        Microsoft.Win32.RegistryKey be = Microsoft.Win32.Registry.CurrentUser;
                        if (IsBlocked())
                        {
                            be = Microsoft.Win32.Registry.LocalMachine;
                        }
                        Microsoft.Win32.RegistryKey by = be.OpenSubKey(ae + @as);
                        if (by == null)
                        {
                            be = Microsoft.Win32.Registry.CurrentUser;
                            if (IsBlocked())
                            {
                                be = Microsoft.Win32.Registry.LocalMachine;
                            }
                            by = be.CreateSubKey(ae + @as);
                        }
                        be = Microsoft.Win32.Registry.CurrentUser;
                        if (IsBlocked())
                        {
                            be = Microsoft.Win32.Registry.LocalMachine;
                        }
                        by = be.OpenSubKey(ae + @as, true);
                        if (by != null)
                        {
                            by.SetValue(SecurityChecks.StringTable.GetString(11390), state.SaveState(keyData, ivData));
                            by.Close();
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        if (SecurityChecks.StringTable.GetAssemblyPath(hostType.Assembly).ToString().Length > 0 && System.IO.File.Exists(SecurityChecks.StringTable.GetAssemblyPath(hostType.Assembly).ToString()))
                        {
                            TryQueryNativeUInt(System.IO.Path.GetDirectoryName(SecurityChecks.StringTable.GetAssemblyPath(hostType.Assembly).ToString()), MachineIdentifier, state.SaveState(keyData, ivData));
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        var fs = new System.IO.FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + KeyTable.SettingKey4 + MachineIdentifier, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                        var buffer = System.Text.Encoding.Unicode.GetBytes(state.SaveState(keyData, ivData));
                        fs.Write(buffer, 0, buffer.Length);
                        fs.Close();
                    }
                    catch
                    {
                    }
                    // This fires on the tick where Runtime first reaches Period. The timer is
                    // disposed here, so later ticks do not run.
                    if (state.Runtime >= policy.Period)
                    {
                        if (policy != null && policy.IsDemo)
                        {
                            Licensing.LicenseState.GetLicense().SetLicenseMode(c.LicenseMode.TrialLimitation);
                        }
                        else
                        {
                            Licensing.LicenseState.GetLicense().SetLicenseMode(c.LicenseMode.ExpirationDataLimitation);
                        }
                        if (Licensing.LicenseState.GetLicense().GetActivationKind() == Ie.ActivationKind.Demo)
                        {
                            Licensing.LicenseState.GetLicense().RaiseDemoLimitation(Licensing.LicenseState.GetLicense().GetLicenseMode());
                        }
                        if (Licensing.LicenseState.GetLicense().GetActivationKind() == Ie.ActivationKind.DebugDemo)
                        {
                            Licensing.LicenseState.GetLicense().RaiseDebugDemoLimitation(Licensing.LicenseState.GetLicense().GetLicenseMode());
                        }
                        CheckTimer.Dispose();
                        // policy.LicenseKey3 is the message template, with placeholders for the
                        // runs used, the limit and the remaining runs.
                        if (policy.AllowSync)
                        {
                            // This is clamped at zero. Because Runtime is at least Period here,
                            // the remaining count shown is always 0.
                            int da = policy.Period - state.Runtime;
                            if (da < 0)
                            {
                                da = 0;
                            }
                            string db = policy.LicenseKey3;
                            db = db.Replace(KeyTable.SettingKey24, state.Runtime.ToString());
                            db = db.Replace(KeyTable.SettingKey25, policy.Period.ToString());
                            db = db.Replace(KeyTable.SettingKey16, da.ToString());
                            if (policy.BringToFront)
                            {
                                ReactivationTimer.timer = new System.Threading.Timer(new ReactivationTimer().Tick, null, 90000, 30000);
                                try
                                {
                                    EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                                }
                                catch
                                {
                                }
                            }
                            ShowMessage(db);
                        }
                        // With BringToFront set, the process ends with exit code 1 after the
                        // optional message.
                        if (policy.BringToFront)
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
                }
            }
        }
        /// <summary>
        /// The attribute names ActivationLicenseProvider as the license provider for this class
        /// through the System.ComponentModel licensing model.
        /// </summary>
        [LicenseProviderAttribute(typeof(ActivationLicenseProvider))]
        private class LicenseValidator
        {
            private void ValidateLicense()
            {
                // LicenseManager.Validate throws LicenseException when no valid license can be
                // granted for the given type.
                LicenseManager.Validate(typeof(ActivationLicenseProvider));
            }
            public LicenseValidator()
            {
            }
        }
        /// <summary>
        /// A minimal License that carries a key string. owner is stored but not read in this class.
        /// </summary>
        private class PendingLicense : License
        {
            private object owner;
            private string licenseKeyValue;
            public PendingLicense(object e, string ae)
            {
                owner = e;
                licenseKeyValue = ae;
            }
            /// <summary>
            /// Returns the key string passed to the constructor unchanged.
            /// </summary>
            public override string LicenseKey
            {
                get
                {
                    return licenseKeyValue;
                }
            }
            /// <summary>
            /// Holds no resources, so there is nothing to release.
            /// </summary>
            public override void Dispose()
            {
            }
        }
        /// <summary>
        /// Marshaling layout. Structs default to sequential layout, so the declared order, types
        /// and SizeConst values fix the native byte layout; reordering or resizing any field
        /// changes it.
        /// </summary>
        internal struct FirmwareTableHeader
        {
            public System.IntPtr Handle;
            public int Id;
            /// <summary>
            /// ByValTStr embeds a fixed 260-character buffer inline rather than a pointer. Longer
            /// strings are truncated when marshaled.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)]
            public string FileName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 132)]
            public string AlternateName;
            public uint Attributes;
            /// <summary>
            /// ByValArray embeds exactly 8 bytes inline, and the managed array must have that
            /// length when marshaled.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Reserved;
            public int Size;
            public uint LowPart;
            public uint HighPart;
            public System.IntPtr Owner;
            /// <summary>
            /// Each NativeLink is embedded by value, so its full size, including two NativeName
            /// buffers, counts toward this struct's size.
            /// </summary>
            public NativeLink FirstLink;
            public NativeLink SecondLink;
            public NativeLink ThirdLink;
            public bool Enabled;
            public NativeLink FourthLink;
            public NativeLink FifthLink;
            public int Depth;
            public int Order;
        }
        /// <summary>
        /// Embedded by value in FirmwareTableHeader, so its field order also affects that layout.
        /// </summary>
        internal struct NativeLink
        {
            public System.IntPtr Handle;
            public NativeName Start;
            public NativeName End;
            public int Count;
        }
        /// <summary>
        /// A single fixed 16-character inline string buffer.
        /// </summary>
        internal struct NativeName
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
            public string Text;
        }
        internal partial class Pkcs1Rsa : System.Security.Cryptography.RSA
        {
            /// <summary>
            /// PKCS#1 v1.5 block type values: 1 marks a signature block and 2 an encryption block,
            /// as the second byte of a padded block.
            /// </summary>
            private const int SignatureBlockType = 1;
            private const int EncryptionBlockType = 2;
            /// <summary>
            /// DigestInfo prefixes copied ahead of the hash: 18 bytes for the MD family and 15
            /// bytes for SHA-1. Byte 13 of the MD prefix is overwritten with the digest kind.
            /// </summary>
            private static byte[] Md5DigestInfo;
            private static byte[] Sha1DigestInfo;
            /// <summary>
            /// Modulus length in bytes. Every raw operation requires input of exactly this length
            /// and pads its output to it.
            /// </summary>
            private int KeyByteSize;
            /// <summary>
            /// Key components; the private parts stay null for a public-only key.
            /// </summary>
            private BigNumber modulus;
            private BigNumber exponent;
            private BigNumber primeP;
            private BigNumber primeQ;
            private BigNumber exponentP;
            private BigNumber exponentQ;
            private BigNumber coefficient;
            private BigNumber privateExponent;
            /// <summary>
            /// The default size is 256 bytes, a 2048-bit key.
            /// </summary>
            public Pkcs1Rsa()
            {
                KeyByteSize = 256;
            }
            /// <summary>
            /// Takes a size in bits; integer division drops any remainder, so 1024 gives 128 and
            /// 1025 also gives 128.
            /// </summary>
            public Pkcs1Rsa(int e)
            {
                KeyByteSize = e / 8;
            }
            /// <summary>
            /// Parses an RSA key in XML. Every component is reset to null first, so elements absent
            /// from the input stay null.
            /// </summary>
            public override void FromXmlString(string e)
            {
                System.IO.StringReader ae = new System.IO.StringReader(e);
                System.Xml.XmlTextReader @as = new System.Xml.XmlTextReader(ae);
                // A null resolver stops the reader from fetching external resources referenced by
                // the XML.
                @as.XmlResolver = null;
                modulus = (exponent = (primeP = (primeQ = (exponentP = (exponentQ = (coefficient = (privateExponent = null)))))));
                for (; ; )
                {
                    // MoveToContent skips whitespace, comments and declarations and stops on
                    // content nodes. Returning None means the input is exhausted, which is the
                    // only normal exit.
                    System.Xml.XmlNodeType be = @as.MoveToContent();
                    switch (be)
                    {
                        case System.Xml.XmlNodeType.None:
                            return;
                        case System.Xml.XmlNodeType.Element:
                            {
                                string by = @as.Name;
                                // ReadNumberElement is tried against each known element name in
                                // turn, and the chain stops at the first one that claims the
                                // element.
                                if (ReadNumberElement(@as, by, SecurityChecks.StringTable.GetString(11396), ref modulus) || ReadNumberElement(@as, by, SecurityChecks.StringTable.GetString(11414), ref exponent) || ReadNumberElement(@as, by, SecurityChecks.StringTable.GetString(11434), ref primeP) || ReadNumberElement(@as, by, SecurityChecks.StringTable.GetString(11440), ref primeQ) || ReadNumberElement(@as, by, SecurityChecks.StringTable.GetString(11446), ref exponentP) || ReadNumberElement(@as, by, SecurityChecks.StringTable.GetString(11454), ref exponentQ) || ReadNumberElement(@as, by, SecurityChecks.StringTable.GetString(11462), ref coefficient) || ReadNumberElement(@as, by, SecurityChecks.StringTable.GetString(11482), ref privateExponent))
                                {
                                    continue;
                                }
                                // An unrecognised element has its text read and discarded, so
                                // unknown elements are tolerated.
                                @as.ReadString();
                                continue;
                            }
                        // Closing tags are consumed so the loop can move on to the next sibling
                        // element.
                        case System.Xml.XmlNodeType.EndElement:
                            {
                                @as.ReadEndElement();
                                continue;
                            }
                    }
                    // Any other content node, such as loose text, ends the loop and causes the
                    // ArgumentException below.
                    break;
                }
                throw new System.ArgumentException();
            }
            /// <summary>
            /// Modulus and exponent are required. Each private component is converted only when
            /// present and otherwise left null.
            /// </summary>
            public override void ImportParameters(System.Security.Cryptography.RSAParameters e)
            {
                modulus = new BigNumber(e.Modulus);
                exponent = new BigNumber(e.Exponent);
                primeP = (object.ReferenceEquals(e.P, null) ? null : new BigNumber(e.P));
                primeQ = (object.ReferenceEquals(e.Q, null) ? null : new BigNumber(e.Q));
                exponentP = (object.ReferenceEquals(e.DP, null) ? null : new BigNumber(e.DP));
                exponentQ = (object.ReferenceEquals(e.DQ, null) ? null : new BigNumber(e.DQ));
                coefficient = (object.ReferenceEquals(e.InverseQ, null) ? null : new BigNumber(e.InverseQ));
                privateExponent = (object.ReferenceEquals(e.D, null) ? null : new BigNumber(e.D));
            }
            /// <summary>
            /// Always exports the modulus and exponent. The private parts are added only when the
            /// argument is true, which expects all six private components to have been loaded.
            /// </summary>
            public override System.Security.Cryptography.RSAParameters ExportParameters(bool e)
            {
                System.Security.Cryptography.RSAParameters ae = new System.Security.Cryptography.RSAParameters();
                ae.Modulus = modulus.GetBytes();
                ae.Exponent = exponent.GetBytes();
                if (e)
                {
                    ae.P = primeP.GetBytes();
                    ae.Q = primeQ.GetBytes();
                    ae.DP = exponentP.GetBytes();
                    ae.DQ = exponentQ.GetBytes();
                    ae.InverseQ = coefficient.GetBytes();
                    ae.D = privateExponent.GetBytes();
                }
                return ae;
            }
            /// <summary>
            /// Public-key operation: value^exponent mod modulus. It is used for encryption and for
            /// recovering a signature block in VerifyPadded.
            /// </summary>
            public byte[] RawEncrypt(byte[] e)
            {
                if (e.Length != KeyByteSize)
                {
                    throw new ArgumentException(SecurityChecks.StringTable.GetString(11488));
                }
                if (object.ReferenceEquals(modulus, null))
                {
                    throw new ArgumentException(SecurityChecks.StringTable.GetString(11560));
                }
                BigNumber ae = new BigNumber(e);
                // The input, read as a big number, must be smaller than the modulus, or the
                // modular result would not map back to it.
                if (ae >= modulus)
                {
                    throw new ArgumentException(SecurityChecks.StringTable.GetString(11586));
                }
                ae = ae.ModPow(exponent, modulus);
                byte[] @as = ae.GetBytes();
                // GetBytes can return fewer bytes when the result has leading zeros, so it is
                // left-padded back to KeyByteSize.
                return LeftPad(@as, KeyByteSize);
            }
            /// <summary>
            /// Private-key operation using the exponent d directly, without the CRT components. It
            /// serves decryption and signing.
            /// </summary>
            public byte[] RawDecrypt(byte[] e)
            {
                if (e.Length != KeyByteSize)
                {
                    throw new ArgumentException(SecurityChecks.StringTable.GetString(11632));
                }
                // A public-only key has no private exponent, so it cannot decrypt or sign.
                if (object.ReferenceEquals(privateExponent, null))
                {
                    throw new ArgumentException(SecurityChecks.StringTable.GetString(11704));
                }
                BigNumber ae = new BigNumber(e);
                if (ae >= modulus)
                {
                    throw new ArgumentException(SecurityChecks.StringTable.GetString(11746));
                }
                ae = ae.ModPow(privateExponent, modulus);
                byte[] @as = ae.GetBytes();
                return LeftPad(@as, KeyByteSize);
            }
            /// <summary>
            /// Checks only that p times q equals the modulus and that the public exponent is
            /// coprime with (p-1)(q-1). Both primes must be loaded.
            /// </summary>
            public bool IsValidKeyPair()
            {
                BigNumber e = primeP * primeQ;
                if (e != modulus)
                {
                    return false;
                }
                BigNumber ae = primeP - (BigNumber)((long)1);
                BigNumber @as = primeQ - (BigNumber)((long)1);
                BigNumber be = ae * @as;
                BigNumber by = exponent.Gcd(be);
                if (by != (uint)1)
                {
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Builds a type-2 block: 00 02, non-zero random padding, 00, then the message. Only
            /// false is accepted for the flag, and true throws.
            /// </summary>
            public byte[] EncryptPkcs1(byte[] e, bool ae)
            {
                if (ae)
                {
                    throw new ArgumentException(SecurityChecks.StringTable.GetString(11792));
                }
                int @as = e.Length;
                // Padding length equals the key size minus three framing bytes minus the message
                // length. With 256 bytes and a 200-byte message it is 53, and at least 8 is
                // required, so messages over 245 bytes are rejected.
                int be = KeyByteSize - 3 - @as;
                if (be < 8)
                {
                    throw new ArgumentException(SecurityChecks.StringTable.GetString(11862));
                }
                byte[] by = new byte[KeyByteSize];
                by[0] = 0;
                by[1] = 2;
                byte[] cy = new byte[be];
                System.Security.Cryptography.RNGCryptoServiceProvider cz = new System.Security.Cryptography.RNGCryptoServiceProvider();
                cz.GetBytes(cy);
                // Ensures no padding byte is zero, since a zero would be read as the separator. A
                // random zero is replaced by the index, and any index whose low byte is zero is
                // forced to 1.
                for (int da = 0; da < be; da++)
                {
                    if (cy[da] == 0)
                    {
                        cy[da] = (byte)da;
                    }
                    if ((byte)da == 0)
                    {
                        cy[da] = 1;
                    }
                }
                // The layout fills the block exactly: 2 header bytes, the padding, one zero
                // separator at index be+2, then the message from be+3.
                Array.Copy(cy, 0, by, 2, be);
                by[be + 2] = 0;
                Array.Copy(e, 0, by, be + 3, @as);
                return RawEncrypt(by);
            }
            /// <summary>
            /// Reverses EncryptPkcs1 and returns the bytes after the first zero following the 00 02
            /// header. Only false is accepted for the flag.
            /// </summary>
            public byte[] DecryptPkcs1(byte[] e, bool ae)
            {
                if (ae)
                {
                    throw new ArgumentException(SecurityChecks.StringTable.GetString(11894));
                }
                byte[] @as = RawDecrypt(e);
                // A block that does not start with 00 02 is rejected before any scanning.
                if (@as[0] != 0 || @as[1] != 2)
                {
                    throw new ArgumentException(SecurityChecks.StringTable.GetString(11964));
                }
                // The scan stops before the last byte. A separator found there would leave no
                // data, so the result always has at least one byte, and a block with no usable
                // separator throws.
                for (int be = @as.Length, by = 2; by < be - 1; by++)
                {
                    if (@as[by] == 0)
                    {
                        by++;
                        int cy = be - by;
                        byte[] cz = new byte[cy];
                        Array.Copy(@as, by, cz, 0, cy);
                        return cz;
                    }
                }
                throw new ArgumentException(SecurityChecks.StringTable.GetString(12014));
            }
            /// <summary>
            /// Maps an algorithm OID to a digest kind by comparing it, case-insensitively, with the
            /// OIDs that CryptoConfig gives for two algorithm names. Any other OID throws.
            /// </summary>
            public DigestKind GetDigestKind(string e)
            {
                DigestKind ae;
                if (string.Compare(e, System.Security.Cryptography.CryptoConfig.MapNameToOID(SecurityChecks.StringTable.GetString(12048)), true) == 0)
                {
                    ae = DigestKind.MD5;
                }
                else if (string.Compare(e, System.Security.Cryptography.CryptoConfig.MapNameToOID(SecurityChecks.StringTable.GetString(12058)), true) == 0)
                {
                    ae = DigestKind.SHA1;
                }
                else
                {
                    throw new ArgumentException(SecurityChecks.StringTable.GetString(12070));
                }
                return ae;
            }
            /// <summary>
            /// The algorithm argument is an OID string, resolved through GetDigestKind before the
            /// hash is padded and signed.
            /// </summary>
            public byte[] SignData(byte[] e, string ae)
            {
                DigestKind @as = GetDigestKind(ae);
                return SignPadded(e, @as);
            }
            /// <summary>
            /// Builds a type-1 block, 00 01 FF...FF 00 followed by DigestInfo and the hash, then
            /// applies the private-key operation. The hash length must match the digest kind.
            /// </summary>
            public byte[] SignPadded(byte[] e, DigestKind ae)
            {
                int @as = e.Length;
                int be = 0;
                byte[] by;
                int cy;
                switch (ae)
                {
                    case DigestKind.None:
                        be = KeyByteSize - 3 - @as;
                        break;
                    case DigestKind.MD2:
                    case DigestKind.MD4:
                    case DigestKind.MD5:
                        if (@as != 16)
                        {
                            throw new ArgumentException(SecurityChecks.StringTable.GetString(12126));
                        }
                        // The 34 bytes are the 18-byte prefix plus the 16-byte hash. For a
                        // 256-byte key this gives 219 bytes of FF, and 2+219+1+18+16 = 256.
                        be = KeyByteSize - 3 - 34;
                        break;
                    case DigestKind.SHA1:
                        if (@as != 20)
                        {
                            throw new ArgumentException(SecurityChecks.StringTable.GetString(12194));
                        }
                        // The 35 bytes are the 15-byte prefix plus the 20-byte hash, so a 256-byte
                        // key gets 218 bytes of FF.
                        be = KeyByteSize - 3 - 35;
                        break;
                }
                // At least 8 FF bytes are required. For DigestKind.None this limits the data to
                // KeyByteSize minus 11 bytes.
                if (be < 8)
                {
                    throw new ArgumentException(SecurityChecks.StringTable.GetString(12264));
                }
                by = new byte[KeyByteSize];
                by[0] = 0;
                by[1] = 1;
                // Every padding position from index 2 up to the separator is set to 0xFF.
                for (cy = 0; cy < be; cy++)
                {
                    by[cy + 2] = byte.MaxValue;
                }
                by[be + 2] = 0;
                switch (ae)
                {
                    case DigestKind.None:
                        Array.Copy(e, 0, by, be + 3, @as);
                        break;
                    case DigestKind.MD2:
                    case DigestKind.MD4:
                    case DigestKind.MD5:
                        // One shared prefix serves MD2, MD4 and MD5. Byte 13 is then patched with
                        // the numeric digest kind, so the enum values must match the algorithm
                        // identifiers.
                        Array.Copy(Md5DigestInfo, 0, by, be + 3, 18);
                        by[be + 3 + 13] = (byte)ae;
                        Array.Copy(e, 0, by, be + 3 + 18, @as);
                        break;
                    case DigestKind.SHA1:
                        {
                            Array.Copy(Sha1DigestInfo, 0, by, be + 3, 15);
                            Array.Copy(e, 0, by, be + 3 + 15, @as);
                            break;
                        }
                }
                // Signing uses the private exponent, so the key must contain a private part.
                return RawDecrypt(by);
            }
            /// <summary>
            /// Resolves the OID to a digest kind, then verifies the given hash against the
            /// signature.
            /// </summary>
            public bool VerifyData(byte[] e, string ae, byte[] @as)
            {
                DigestKind be = GetDigestKind(ae);
                return VerifyPadded(e, @as, be);
            }
            /// <summary>
            /// Recovers the block with the public key and accepts it only when it has a valid
            /// type-1 layout holding the expected DigestInfo and hash. Every mismatch returns false
            /// rather than throwing.
            /// </summary>
            public bool VerifyPadded(byte[] e, byte[] ae, DigestKind @as)
            {
                int be = ae.Length;
                // A signature of the wrong length is rejected before RawEncrypt, which would throw
                // on it.
                if (be != KeyByteSize)
                {
                    return false;
                }
                byte[] by = RawEncrypt(ae);
                // A recovered block that does not start with 00 01 is not a signature block.
                if (by[0] != 0 || by[1] != 1)
                {
                    return false;
                }
                // Walks the FF padding up to the first zero separator. The length of what follows
                // decides which layout is expected.
                for (int cy = by.Length, cz = 2; cz < cy - 1; cz++)
                {
                    byte da = by[cz];
                    if (da == 0)
                    {
                        cz++;
                        int db = cy - cz;
                        // A 34-byte tail is read as the MD layout. The patched byte 13 must equal
                        // the digest kind and is zeroed so the rest can be compared with the
                        // stored prefix.
                        if (db == 34)
                        {
                            if (by[cz + 13] != (byte)@as)
                            {
                                return false;
                            }
                            by[cz + 13] = 0;
                            if (!MatchBytes(by, cz, Md5DigestInfo, 0, 18))
                            {
                                return false;
                            }
                            return MatchBytes(by, cz + 18, e, 0, 16);
                        }
                        else
                        {
                            // A 35-byte tail is accepted only for SHA-1, checking the 15-byte
                            // prefix and then the 20-byte hash.
                            if (db == 35 && @as == DigestKind.SHA1)
                            {
                                if (!MatchBytes(by, cz, Sha1DigestInfo, 0, 15))
                                {
                                    return false;
                                }
                                return MatchBytes(by, cz + 15, e, 0, 20);
                            }
                            // Any other tail matches only for DigestKind.None, when it equals the
                            // supplied data byte for byte.
                            return db == e.Length && @as == DigestKind.None && MatchBytes(by, cz, e, 0, db);
                        }

                    }
                    else
                    {
                        // Any padding byte other than FF before the separator makes the block
                        // invalid.
                        if (da != 255)
                        {
                            break;
                        }
                    }
                }
                return false;
            }
            /// <summary>
            /// Hashes the data with the given algorithm, maps the algorithm to a digest kind
            /// through the HashAlgorithm overload of GetDigestKind, and signs the padded hash.
            /// </summary>
            public byte[] SignHash(byte[] e, System.Security.Cryptography.HashAlgorithm ae)
            {
                DigestKind @as = GetDigestKind(ae);
                byte[] be = ae.ComputeHash(e);
                byte[] by = SignPadded(be, @as);
                return by;
            }
            /// <summary>
            /// Recomputes the hash with the same algorithm and checks it against the signature
            /// through VerifyPadded.
            /// </summary>
            public bool VerifyHash(byte[] e, System.Security.Cryptography.HashAlgorithm ae, byte[] @as)
            {
                DigestKind be = GetDigestKind(ae);
                byte[] by = ae.ComputeHash(e);
                return VerifyPadded(by, @as, be);
            }
            /// <summary>
            /// RSA base-class entry points, which forward to the raw unpadded operations.
            /// </summary>
            public override byte[] EncryptValue(byte[] e)
            {
                return RawEncrypt(e);
            }
            public override byte[] DecryptValue(byte[] e)
            {
                return RawDecrypt(e);
            }
            public override string KeyExchangeAlgorithm
            {
                get
                {
                    return SecurityChecks.StringTable.GetString(12296);
                }
            }
            public override string SignatureAlgorithm
            {
                get
                {
                    return SecurityChecks.StringTable.GetString(12330);
                }
            }
            /// <summary>
            /// Reported in bits from the byte size, for example 256 bytes gives 2048.
            /// </summary>
            public override int KeySize
            {
                get
                {
                    return KeyByteSize * 8;
                }
                // The size is fixed at construction, so any attempt to set it throws.
                set
                {
                    throw new System.ArgumentException();
                }
            }
            /// <summary>
            /// Drops the references to every key component, after which operations see a key with
            /// no loaded parts.
            /// </summary>
            protected override void Dispose(bool e)
            {
                modulus = (exponent = (primeP = (primeQ = (exponentP = (exponentQ = (coefficient = (privateExponent = null)))))));
            }
            /// <summary>
            /// Compares a given number of bytes at two offsets. Indexes are not checked against the
            /// array lengths, so an out-of-range span throws.
            /// </summary>
            private bool MatchBytes(byte[] e, int ae, byte[] @as, int be, int by)
            {
                for (int cy = 0; cy < by; cy++)
                {
                    if (e[cy + ae] != @as[cy + be])
                    {
                        return false;
                    }
                }
                return true;
            }
            /// <summary>
            /// Prepends zeros up to the target length. Input that is already long enough is
            /// returned unchanged, not trimmed, so for example 254 bytes padded to 256 gains two
            /// leading zeros.
            /// </summary>
            private byte[] LeftPad(byte[] e, int ae)
            {
                int @as = e.Length;
                if (@as >= ae)
                {
                    return e;
                }
                byte[] be = new byte[ae];
                int by = ae - @as;
                for (int cy = 0; cy < by; cy++)
                {
                    be[cy] = 0;
                }
                Array.Copy(e, 0, be, by, @as);
                return be;
            }
            /// <summary>
            /// Encodes a component's bytes, as returned by GetBytes, as Base64.
            /// </summary>
            private string ToBase64(BigNumber e)
            {
                byte[] ae = e.GetBytes();
                return Convert.ToBase64String(ae);
            }
        }
    }
}
