using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Threading;

namespace be
{
    internal partial class HostApplication
    {
        /// <summary>
        /// Synchronized static accessors lock on the type, not on LicenseLock, so subscribing does not
        /// wait for a handler running under LicenseLock.
        /// </summary>
        internal static event HostApplication.ExpiredHandler Expired
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                HostApplication.expired += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                HostApplication.expired -= value;
            }
        }

        public static event HostApplication.RefreshedHandler Refreshed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                HostApplication.refreshed += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                HostApplication.refreshed -= value;
            }
        }

        /// <summary>
        /// Raises Refreshed at once if anyone listens. Otherwise it starts a 2-second repeating
        /// timer that retries until a handler appears. Handlers run while LicenseLock is held, so they
        /// must not wait on another thread that takes LicenseLock.
        /// </summary>
        internal static void RefreshStatus()
        {
            object obj;
            Monitor.Enter(obj = Licensing.DecryptingLicenseProvider.LicenseLock);
            try
            {
                if (HostApplication.refreshed != null)
                {
                    if (HostApplication.refreshTimer != null)
                    {
                        // Stopping the pending retry keeps the timer from raising the notification
                        // a second time.
                        HostApplication.refreshTimer.Change(-1, -1);
                        HostApplication.refreshTimer = null;
                    }
                    HostApplication.refreshed();
                }
                else if (HostApplication.refreshTimer == null)
                {
                    HostApplication.refreshTimer = new System.Threading.Timer(new TimerCallback(HostApplication.OnRefreshTimer), null, 2000, 2000);
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Fires only once a handler exists, then stops its own timer. Checking refreshTimer as
        /// well keeps a callback already queued after RefreshStatus from firing again.
        /// </summary>
        internal static void OnRefreshTimer(object state)
        {
            object obj;
            Monitor.Enter(obj = Licensing.DecryptingLicenseProvider.LicenseLock);
            try
            {
                if (HostApplication.refreshed != null && HostApplication.refreshTimer != null)
                {
                    HostApplication.refreshTimer.Change(-1, -1);
                    HostApplication.refreshTimer = null;
                    HostApplication.refreshed();
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Only on the first call, scans for public methods on types carrying the attribute named
        /// by resource 12722 whose Feature equals resource 12802. Each marked method is invoked
        /// with no target and no arguments, so it must be static and parameterless. Afterwards it
        /// raises Expired or starts its retry timer, as RefreshStatus does for Refreshed.
        /// </summary>
        internal static void NotifyLicenseChecked()
        {
            if (!HostApplication.scanned)
            {
                // Set before scanning, so a scan that throws is not retried on a later call.
                HostApplication.scanned = true;
                string systemObfuscationName = ResourceStrings.KeyChecker.GetString(12722);
                string featureMethodSystemRenameInvoke = ResourceStrings.KeyChecker.GetString(12802);

                // Any exception, including one from a marked method, silently ends the whole scan.
                // Methods after it are not run.
                try
                {
                    Type[] types = typeof(Licensing.DecryptingLicenseProvider).Assembly.GetTypes();
                    for (int i = 0; i < types.Length; i++)
                    {
                        bool useSystemObfuscation = false;
                        object[] attrs = types[i].GetCustomAttributes(false);
                        for (int j = 0; j < attrs.Length; j++)
                        {
                            if (attrs[j].GetType().FullName != systemObfuscationName) continue;
                            if (((ObfuscationAttribute)attrs[j]).Feature != featureMethodSystemRenameInvoke) continue;
                            useSystemObfuscation = true;
                            break;
                        }
                        if (!useSystemObfuscation) continue;
                        MethodInfo[] methods = types[i].GetMethods();
                        foreach (MethodInfo mi in methods)
                        {
                            attrs = mi.GetCustomAttributes(false);
                            for (int j = 0; j < attrs.Length; j++)
                            {
                                if (attrs[j].GetType().FullName != systemObfuscationName) continue;
                                if (((ObfuscationAttribute)attrs[j]).Feature != featureMethodSystemRenameInvoke) continue;
                                mi.Invoke(null, new object[] { });
                            }
                        }
                    }
                }
                catch { }
            }
            object obj;
            Monitor.Enter(obj = Licensing.DecryptingLicenseProvider.LicenseLock);
            try
            {
                if (HostApplication.expired != null)
                {
                    if (HostApplication.expiryTimer != null)
                    {
                        HostApplication.expiryTimer.Change(-1, -1);
                        HostApplication.expiryTimer = null;
                    }
                    HostApplication.expired();
                }
                else if (HostApplication.expiryTimer == null)
                {
                    HostApplication.expiryTimer = new System.Threading.Timer(new TimerCallback(HostApplication.OnExpiryTimer), null, 2000, 2000);
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Same retry rule as OnRefreshTimer, for Expired.
        /// </summary>
        internal static void OnExpiryTimer(object state)
        {
            object obj;
            Monitor.Enter(obj = Licensing.DecryptingLicenseProvider.LicenseLock);
            try
            {
                if (HostApplication.expired != null && HostApplication.expiryTimer != null)
                {
                    HostApplication.expiryTimer.Change(-1, -1);
                    HostApplication.expiryTimer = null;
                    HostApplication.expired();
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Loads the license on first use unless it is already loaded or a licence request has
        /// started, then runs the marked methods. Both happen under LicenseLock.
        /// </summary>
        [SpecialName]
        public static HostApplication GetInstance()
        {
            object obj;
            HostApplication result;
            Monitor.Enter(obj = Licensing.DecryptingLicenseProvider.LicenseLock);
            try
            {
                if (!HostApplication.licenseLoaded && !HostApplication.LicenseRequested)
                {
                    new Licensing.DecryptingLicenseProvider().GetLicenseCore(LicenseManager.CurrentContext, typeof(HostApplication), null, true, false, false, false, string.Empty, string.Empty, null, false, false, false);
                    HostApplication.NotifyLicenseChecked();
                }
                result = HostApplication.defaultLicense;
            }
            finally
            {
                Monitor.Exit(obj);
            }
            return result;
        }

        /// <summary>
        /// Exceptions from reading the file are not caught here. Only the saving steps swallow
        /// errors.
        /// </summary>
        public static void RegisterLicense(string fileName)
        {
            HostApplication.ProcessKeyBytes(Licensing.DecryptingLicenseProvider.ReadAllBytes(fileName));
        }

        /// <summary>
        /// Stores the data twice: first as base64 in the current license context under
        /// ILLicenseModule, then as a file. It neither loads nor registers the data. Every failure
        /// is swallowed, so the caller cannot tell whether anything was saved.
        /// </summary>
        public static void ProcessKeyBytes(byte[] licenseData)
        {
            try
            {
                LicenseContext licCtx = LicenseManager.CurrentContext;
                if (licCtx != null)
                    licCtx.SetSavedLicenseKey(typeof(ILLicenseModule),
                                              Convert.ToBase64String(licenseData));
            }
            catch { }
            // The file name is the MD5 hex of a fixed resource string, so every call writes to the
            // same name.
            string file = Licensing.DecryptingLicenseProvider.ComputeMd5Hex(ResourceStrings.KeyChecker.GetString(12844));
            try
            {
                string path = Licensing.DecryptingLicenseProvider.BuildLicensePath(file);
                Licensing.DecryptingLicenseProvider.WriteAllBytes(path, licenseData);
            }
            catch (Exception)
            {
                // Falls back to the temp location when the primary license file cannot be written.
                try
                {
                    string path = Licensing.DecryptingLicenseProvider.BuildTempLicensePath(file);
                    Licensing.DecryptingLicenseProvider.WriteAllBytes(path, licenseData);
                }
                catch
                {
                }
            }
        }

        public static byte[] GetLicenseBytes()
        {
            return Licensing.DecryptingLicenseProvider.ProductKey;
        }

        /// <summary>
        /// Loads the given licence file for Licensing4.LicensedComponent under LicenseLock, then runs the marked
        /// methods and raises Expired or schedules it.
        /// </summary>
        public static void LoadLicenseFile(string licenseKey)
        {
            object obj;
            Monitor.Enter(obj = Licensing.DecryptingLicenseProvider.LicenseLock);
            try
            {
                new Licensing.DecryptingLicenseProvider().GetLicenseCore(LicenseManager.CurrentContext, typeof(Licensing4.LicensedComponent), null, true, true, false, false, string.Empty, licenseKey, null, false, false, false);
                HostApplication.NotifyLicenseChecked();
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Same as LoadLicenseFile, but passes raw license data instead of a key string.
        /// </summary>
        public static void RegisterLicenseData(byte[] licenseData)
        {
            object obj;
            Monitor.Enter(obj = Licensing.DecryptingLicenseProvider.LicenseLock);
            try
            {
                new Licensing.DecryptingLicenseProvider().GetLicenseCore(LicenseManager.CurrentContext, typeof(Licensing4.LicensedComponent), null, true, true, false, false, string.Empty, string.Empty, licenseData, false, false, false);
                HostApplication.NotifyLicenseChecked();
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        public HostApplication()
        {
        }

        /// <summary>
        /// Starts unloaded, unrequested, unscanned and with no retry timers. GetInstance relies
        /// on these flags to trigger its first load.
        /// </summary>
        static HostApplication()
        {
            HostApplication.defaultLicense = new HostApplication();
            HostApplication.licenseLoaded = false;
            HostApplication.LicenseRequested = false;
            HostApplication.expiryTimer = null;
            HostApplication.refreshTimer = null;
            HostApplication.scanned = false;
        }

        private static HostApplication defaultLicense;

        internal static bool licenseLoaded;

        internal static bool LicenseRequested;

        internal static System.Threading.Timer expiryTimer;

        internal static System.Threading.Timer refreshTimer;

        private static HostApplication.ExpiredHandler expired;

        private static HostApplication.RefreshedHandler refreshed;

        /// <summary>
        /// Guards the one-time scan in NotifyLicenseChecked.
        /// </summary>
        internal static bool scanned;
    }
}
