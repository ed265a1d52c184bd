/*
 * Holds process-wide license state: the LicenseManager2 host, the licensed and blocked flags, and
 * two timers that deliver the Expired and Invalidated2 events once a handler exists. GetHost runs
 * a provider check and RunStartupChecks while neither flag is set, then returns the host.
 * RunStartupChecks invokes attribute-marked methods on its first call, then raises Expired or
 * polls every 2 seconds until a handler subscribes. Subscriptions and timers change under
 * KeyTokenLicenseProvider.jWe; the remaining methods activate with, fetch or persist license bytes
 * through the provider.
 */
using System;
using App.Licensing.Encoding;
using App.Licensing;
using App.Licensing.State;
using OEe;
using App.Diagnostics;
using OKe;
using App.Licensing2;
using System.Reflection;
using fe;
using Microsoft.Win32;
using System.Windows.Forms;

namespace OEe {
  internal partial class One {
    static LicenseManager2 host;
    internal static bool IsLicensed;
    internal static bool IsBlocked;
    /// <summary>
    /// Non-null only while waiting for an Expired subscriber; set back to null when the event is
    /// raised.
    /// </summary>
    internal static System.Threading.Timer ExpiryTimer;
    internal static System.Threading.Timer RetryTimer;
    static OVe expiredHandlers;
    static Oee invalidatedHandlers;
    internal static bool IsInitialized;
    static One() {
      // Same public-key-token check as the other licensing types.
      if (LicenseGuard.dSe(Convert.ToBase64String(typeof(One).Assembly.GetName().GetPublicKeyToken()), "lXe") != "XYhaNFD/WpIK+8zfEJpnIZPxWgJJQW+b8A+hZR24fys=") {
        while(true) {
          LicenseGuard.ce4DmfsmSrOT856tDgfrkMb();
        }
      }
      TraceHelper.Reset();
      host = new LicenseManager2();
      IsLicensed = false;
      IsBlocked = false;
      ExpiryTimer = null;
      RetryTimer = null;
      IsInitialized = false;
    }
    public One() {
      TraceHelper.Reset();
    }
    internal static event OVe Expired {
      // Subscriptions take the provider lock, so they cannot interleave with the timer callbacks
      // that read the delegate.
      add { lock(KeyTokenLicenseProvider.jWe) { expiredHandlers += value; }  }
      remove { lock(KeyTokenLicenseProvider.jWe) { expiredHandlers -= value; }  }
    }
    public static event Oee Invalidated2 {
      add { lock(KeyTokenLicenseProvider.jWe) { invalidatedHandlers += value; }  }
      remove { lock(KeyTokenLicenseProvider.jWe) { invalidatedHandlers -= value; }  }
    }
    /// <summary>
    /// With a handler present, any pending retry timer is stopped and the event is raised at once;
    /// otherwise at most one timer is started, ticking every 2000 ms.
    /// </summary>
    internal static void StartInvalidationWatch() {
      lock(KeyTokenLicenseProvider.jWe) {
        if(invalidatedHandlers != null) {
          if(RetryTimer != null) {
            // A due time and period of -1 (Timeout.Infinite) stop further callbacks; the timer is
            // dropped but not disposed.
            RetryTimer.Change(-1, -1);
            RetryTimer = null;
          }
          invalidatedHandlers();
        } else if(RetryTimer == null) {
          RetryTimer = new System.Threading.Timer(new System.Threading.TimerCallback(OnInvalidationTick), null, 2000, 2000);
        }
      }
    }
    /// <summary>
    /// Raises the event only if both a handler and the timer are still present, so ticks racing
    /// with StartInvalidationWatch raise it once.
    /// </summary>
    internal static void OnInvalidationTick(object state) {
      lock(KeyTokenLicenseProvider.jWe) {
        if(invalidatedHandlers != null) {
          if(RetryTimer != null) {
            RetryTimer.Change(-1, -1);
            RetryTimer = null;
            invalidatedHandlers();
          }
        }
      }
    }
    internal static void RunStartupChecks() {
      // The reflection scan runs only on the first call; the event handling below runs on every
      // call.
      if(!IsInitialized) {
        IsInitialized = true;
        string attributeTypeName = LicenseGuard.MVe(12722);
        string featureName = LicenseGuard.MVe(12802);
        try {
          Type[] types = typeof(KeyTokenLicenseProvider).Assembly.GetTypes();
          for(int i = 0; i < types.Length; i++) {
            Object[] attributes = types[i].GetCustomAttributes(false);
            bool marked = false;
            for(var j = 0; j < attributes.Length; j++) {
              // A type qualifies when one of its own attributes has the decoded full type name and
              // the decoded Feature value; the cast reads that Feature.
              if(attributes[j].GetType().FullName == attributeTypeName && ((ObfuscationAttribute)attributes[j]).Feature == featureName) {
                marked = true;
                break;
              }
            }
            if(marked) {
              foreach(System.Reflection.MethodInfo method in types[i].GetMethods()) {
                attributes = method.GetCustomAttributes(false);
                int k;
                for(k = 0; k < attributes.Length; k++) {
                  if(attributes[k].GetType().FullName == attributeTypeName && ((ObfuscationAttribute)attributes[k]).Feature == featureName) {
                    // The target is null and there are no arguments, so only static parameterless
                    // methods can succeed; any exception ends the whole scan because the single
                    // empty catch wraps every loop.
                    method.Invoke(null, new Object[] {
                    });
                  }
                }
              }
            }
          }
        } catch {
        }
      }
      lock(KeyTokenLicenseProvider.jWe) {
        // Same pattern as StartInvalidationWatch, applied to Expired and ExpiryTimer.
        if(expiredHandlers != null) {
          if(ExpiryTimer != null) {
            ExpiryTimer.Change(-1, -1);
            ExpiryTimer = null;
          }
          expiredHandlers();
        } else if(ExpiryTimer == null) {
          ExpiryTimer = new System.Threading.Timer(new System.Threading.TimerCallback(OnExpiryTick), null, 2000, 2000);
        }
      }
    }
    internal static void OnExpiryTick(object state) {
      lock(KeyTokenLicenseProvider.jWe) {
        if(expiredHandlers != null) {
          if(ExpiryTimer != null) {
            ExpiryTimer.Change(-1, -1);
            ExpiryTimer = null;
            expiredHandlers();
          }
        }
      }
    }
    public static LicenseManager2 GetHost() {
      LicenseManager2 result;
      lock(KeyTokenLicenseProvider.jWe) {
        // Until one of the flags is set, each call repeats the provider call and RunStartupChecks;
        // after that the host is returned directly.
        if(!IsLicensed && !IsBlocked) {
          new KeyTokenLicenseProvider().dNe(System.ComponentModel.LicenseManager.CurrentContext, typeof(One), null, true, false, false, false, "", "", null, false, false, false);
          RunStartupChecks();
        }
        result = host;
      }
      return result;
    }
    public static void RegisterLicenseKey(string key) {
      // cz converts the key to bytes, which are then saved like raw data.
      SaveLicenseData(KeyTokenLicenseProvider.cz(key));
    }
    public static void SaveLicenseData(byte[] data) {
      try {
        // Storing in the component-model license context is best effort; failures are ignored and
        // the file save still runs.
        var context = System.ComponentModel.LicenseManager.CurrentContext;
        if(context != null) {
          context.SetSavedLicenseKey(typeof(ILLicenseModule), Convert.ToBase64String(data));
        }
      } catch {
      }
      string fileName = KeyTokenLicenseProvider.dIe(LicenseGuard.MVe(12844));
      // The path from d6e is tried first and the one from doe only if that write throws; failure
      // at both is swallowed, so callers get no signal that nothing was stored.
      try {
        string file = KeyTokenLicenseProvider.d6e(fileName);
        KeyTokenLicenseProvider.da(file, data);
      } catch(Exception) {
        try {
          string file = KeyTokenLicenseProvider.doe(fileName);
          KeyTokenLicenseProvider.da(file, data);
        } catch {
        }
      }
    }
    public static byte[] GetLicenseData() {
      return KeyTokenLicenseProvider.jxe;
    }
    public static void ActivateWithKey(string key) {
      lock(KeyTokenLicenseProvider.jWe) {
        // The key goes in the second string slot, whereas TryActivate uses the first, and the
        // fifth flag is set; startup checks then run while the lock is still held.
        new KeyTokenLicenseProvider().dNe(System.ComponentModel.LicenseManager.CurrentContext, typeof(LicenseState), null, true, true, false, false, "", key, null, false, false, false);
        RunStartupChecks();
      }
    }
    public static void ActivateWithData(byte[] data) {
      lock(KeyTokenLicenseProvider.jWe) {
        // Same as ActivateWithKey, but the raw bytes go in the data slot instead of a key string.
        new KeyTokenLicenseProvider().dNe(System.ComponentModel.LicenseManager.CurrentContext, typeof(LicenseState), null, true, true, false, false, "", "", data, false, false, false);
        RunStartupChecks();
      }
    }
  }
}
