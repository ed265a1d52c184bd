using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Threading;

namespace Runtime
{
    internal partial class LicenseRegistry
    {
        /// <summary>
        /// Synchronized static accessors lock on the type, not on SyncRoot, so subscribing does not
        /// wait for a handler running under SyncRoot.
        /// </summary>
        internal static event LicenseRegistry.ExpiredHandler Expired
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                LicenseRegistry.expired += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                LicenseRegistry.expired -= value;
            }
        }

        public static event LicenseRegistry.RefreshedHandler Refreshed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                LicenseRegistry.refreshed += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                LicenseRegistry.refreshed -= value;
            }
        }

        /// <summary>
        /// Raises Refreshed at once if anyone listens. Otherwise it starts a 2-second repeating
        /// timer that retries until a handler appears. Handlers run while SyncRoot is held, so they
        /// must not wait on another thread that takes SyncRoot.
        /// </summary>
        internal static void ToggleRefresh()
        {
            object obj;
            Monitor.Enter(obj = Licensing.ActivationLicenseProvider.SyncRoot);
            try
            {
                if (LicenseRegistry.refreshed != null)
                {
                    if (LicenseRegistry.refreshTimer != null)
                    {
                        // Stopping the pending retry keeps the timer from raising the notification
                        // a second time.
                        LicenseRegistry.refreshTimer.Change(-1, -1);
                        LicenseRegistry.refreshTimer = null;
                    }
                    LicenseRegistry.refreshed();
                }
                else if (LicenseRegistry.refreshTimer == null)
                {
                    LicenseRegistry.refreshTimer = new System.Threading.Timer(new TimerCallback(LicenseRegistry.OnRefreshTimer), null, 2000, 2000);
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Fires only once a handler exists, then stops its own timer. Checking refreshTimer as
        /// well keeps a callback already queued after ToggleRefresh from firing again.
        /// </summary>
        internal static void OnRefreshTimer(object state)
        {
            object obj;
            Monitor.Enter(obj = Licensing.ActivationLicenseProvider.SyncRoot);
            try
            {
                if (LicenseRegistry.refreshed != null && LicenseRegistry.refreshTimer != null)
                {
                    LicenseRegistry.refreshTimer.Change(-1, -1);
                    LicenseRegistry.refreshTimer = null;
                    LicenseRegistry.refreshed();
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
        /// raises Expired or starts its retry timer, as ToggleRefresh does for Refreshed.
        /// </summary>
        internal static void InvokeMarkedMethods()
        {
            if (!LicenseRegistry.scanned)
            {
                // Set before scanning, so a scan that throws is not retried on a later call.
                LicenseRegistry.scanned = true;
                string systemObfuscationName = StringResources.KeyVerifier.GetString(12722);
                string featureMethodSystemRenameInvoke = StringResources.KeyVerifier.GetString(12802);

                // Any exception, including one from a marked method, silently ends the whole scan.
                // Methods after it are not run.
                try
                {
                    Type[] types = typeof(Licensing.ActivationLicenseProvider).Assembly.GetTypes();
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
            Monitor.Enter(obj = Licensing.ActivationLicenseProvider.SyncRoot);
            try
            {
                if (LicenseRegistry.expired != null)
                {
                    if (LicenseRegistry.expiryTimer != null)
                    {
                        LicenseRegistry.expiryTimer.Change(-1, -1);
                        LicenseRegistry.expiryTimer = null;
                    }
                    LicenseRegistry.expired();
                }
                else if (LicenseRegistry.expiryTimer == null)
                {
                    LicenseRegistry.expiryTimer = new System.Threading.Timer(new TimerCallback(LicenseRegistry.OnExpiryTimer), null, 2000, 2000);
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
            Monitor.Enter(obj = Licensing.ActivationLicenseProvider.SyncRoot);
            try
            {
                if (LicenseRegistry.expired != null && LicenseRegistry.expiryTimer != null)
                {
                    LicenseRegistry.expiryTimer.Change(-1, -1);
                    LicenseRegistry.expiryTimer = null;
                    LicenseRegistry.expired();
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Loads the license on first use unless it is already loaded or revoked, then runs the
        /// marked methods. Both happen under SyncRoot.
        /// </summary>
        [SpecialName]
        public static Events.EventSource GetDefaultLicense()
        {
            object obj;
            Events.EventSource result;
            Monitor.Enter(obj = Licensing.ActivationLicenseProvider.SyncRoot);
            try
            {
                if (!LicenseRegistry.licenseLoaded && !LicenseRegistry.licenseRevoked)
                {
                    new Licensing.ActivationLicenseProvider().LoadLicense(LicenseManager.CurrentContext, typeof(LicenseRegistry), null, true, false, false, false, string.Empty, string.Empty, null, false, false, false);
                    LicenseRegistry.InvokeMarkedMethods();
                }
                result = LicenseRegistry.defaultLicense;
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
        public static void SetLicenseKey(string fileName)
        {
            LicenseRegistry.SaveLicense(Licensing.ActivationLicenseProvider.ReadAllBytes(fileName));
        }

        /// <summary>
        /// Stores the data twice: first as base64 in the current license context under
        /// ILLicenseModule, then as a file. It neither loads nor registers the data. Every failure
        /// is swallowed, so the caller cannot tell whether anything was saved.
        /// </summary>
        public static void SaveLicense(byte[] licenseData)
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
            string file = Licensing.ActivationLicenseProvider.ComputeMd5Hex(StringResources.KeyVerifier.GetString(12844));
            try
            {
                string path = Licensing.ActivationLicenseProvider.GetLicenseFileName(file);
                Licensing.ActivationLicenseProvider.WriteAllBytes(path, licenseData);
            }
            catch (Exception)
            {
                // Falls back to the temp location when the primary license file cannot be written.
                try
                {
                    string path = Licensing.ActivationLicenseProvider.GetTempLicensePath(file);
                    Licensing.ActivationLicenseProvider.WriteAllBytes(path, licenseData);
                }
                catch
                {
                }
            }
        }

        public static byte[] GetLicenseBytes()
        {
            return Licensing.ActivationLicenseProvider.LicenseData;
        }

        /// <summary>
        /// Loads the given key for De.LicensedComponent under SyncRoot, then runs the marked
        /// methods and raises Expired or schedules it.
        /// </summary>
        public static void RegisterLicenseKey(string licenseKey)
        {
            object obj;
            Monitor.Enter(obj = Licensing.ActivationLicenseProvider.SyncRoot);
            try
            {
                new Licensing.ActivationLicenseProvider().LoadLicense(LicenseManager.CurrentContext, typeof(De.LicensedComponent), null, true, true, false, false, string.Empty, licenseKey, null, false, false, false);
                LicenseRegistry.InvokeMarkedMethods();
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Same as RegisterLicenseKey, but passes raw license data instead of a key string.
        /// </summary>
        public static void RegisterLicenseData(byte[] licenseData)
        {
            object obj;
            Monitor.Enter(obj = Licensing.ActivationLicenseProvider.SyncRoot);
            try
            {
                new Licensing.ActivationLicenseProvider().LoadLicense(LicenseManager.CurrentContext, typeof(De.LicensedComponent), null, true, true, false, false, string.Empty, string.Empty, licenseData, false, false, false);
                LicenseRegistry.InvokeMarkedMethods();
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        public LicenseRegistry()
        {
        }

        /// <summary>
        /// Starts unloaded, unrevoked, unscanned and with no retry timers. GetDefaultLicense relies
        /// on these flags to trigger its first load.
        /// </summary>
        static LicenseRegistry()
        {
            LicenseRegistry.defaultLicense = new Events.EventSource();
            LicenseRegistry.licenseLoaded = false;
            LicenseRegistry.licenseRevoked = false;
            LicenseRegistry.expiryTimer = null;
            LicenseRegistry.refreshTimer = null;
            LicenseRegistry.scanned = false;
        }

        private static Events.EventSource defaultLicense;

        internal static bool licenseLoaded;

        internal static bool licenseRevoked;

        internal static System.Threading.Timer expiryTimer;

        internal static System.Threading.Timer refreshTimer;

        private static LicenseRegistry.ExpiredHandler expired;

        private static LicenseRegistry.RefreshedHandler refreshed;

        /// <summary>
        /// Guards the one-time scan in InvokeMarkedMethods.
        /// </summary>
        internal static bool scanned;
    }
}
