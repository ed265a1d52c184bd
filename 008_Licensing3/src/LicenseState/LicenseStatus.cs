/*
 * Holds the process-wide license state, loads it lazily and tells subscribers when the license
 * changes or expires. GetLicense and the two Activate methods run GetLicenseCore under
 * LicenseKeyProvider.LicenseLock and then call ScanAndNotify. On its first run ScanAndNotify
 * invokes marked methods in the assembly, and on every run it raises LicenseChanged. If a
 * notification arrives while nobody is subscribed, a two-second timer retries until a handler
 * appears. SaveLicense and SetLicenseKey only store bytes and do not reload the license.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Checks;
using Helpers;
using Licensing;
using Licensing3;
using ProcessMemory;

namespace LicenseState
{
	internal partial class LicenseStatus
	{
		/// <summary>
		/// Created in the static constructor. GetLicense returns it whether or not loading
		/// succeeded.
		/// </summary>
		private static LicenseState2 license;

		/// <summary>
		/// GetLicense calls GetLicenseCore again on every access while isLoaded and isFailed are
		/// both false.
		/// </summary>
		internal static bool isLoaded;

		internal static bool isFailed;

		/// <summary>
		/// Each timer is non-null only while its notification is waiting for a subscriber, and it
		/// is cleared once that notification is delivered.
		/// </summary>
		internal static Timer changedTimer;

		internal static Timer expiredTimer;

		private static LicenseStatus.LicenseChangedHandler licenseChangedHandler;

		private static LicenseStatus.LicenseExpiredHandler licenseExpiredHandler;

		internal static bool scanned;

		internal static event LicenseStatus.LicenseChangedHandler LicenseChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				LicenseStatus.licenseChangedHandler = (LicenseStatus.LicenseChangedHandler)Delegate.Combine(LicenseStatus.licenseChangedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				LicenseStatus.licenseChangedHandler = (LicenseStatus.LicenseChangedHandler)Delegate.Remove(LicenseStatus.licenseChangedHandler, value);
			}
		}

		public static event LicenseStatus.LicenseExpiredHandler LicenseExpired
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				LicenseStatus.licenseExpiredHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				LicenseStatus.licenseExpiredHandler -= value;
			}
		}

		internal static void NotifyExpired()
		{
			object obj = LicenseKeyProvider.LicenseLock;
			lock (obj)
			{
				// With a subscriber, any pending retry timer is stopped first, so the same expiry
				// is not delivered twice. Without one, a timer firing at 2000 ms and then every
				// 2000 ms is started unless one already exists. Handlers run while LicenseLock is
				// held.
				bool flag = LicenseStatus.licenseExpiredHandler != null;
				if (flag)
				{
					bool flag2 = LicenseStatus.expiredTimer != null;
					if (flag2)
					{
						LicenseStatus.expiredTimer.Change(-1, -1);
						LicenseStatus.expiredTimer = null;
					}
					LicenseStatus.licenseExpiredHandler();
				}
				else
				{
					bool flag3 = LicenseStatus.expiredTimer == null;
					if (flag3)
					{
						LicenseStatus.expiredTimer = new Timer(new TimerCallback(LicenseStatus.OnExpiredTick), null, 2000, 2000);
					}
				}
			}
		}

		internal static void OnExpiredTick(object e)
		{
			object obj = LicenseKeyProvider.LicenseLock;
			lock (obj)
			{
				// The timer check makes a tick that was queued before NotifyExpired cleared the
				// timer do nothing. Change(-1, -1) disables further ticks.
				bool flag = LicenseStatus.licenseExpiredHandler != null && LicenseStatus.expiredTimer != null;
				if (flag)
				{
					LicenseStatus.expiredTimer.Change(-1, -1);
					LicenseStatus.expiredTimer = null;
					LicenseStatus.licenseExpiredHandler();
				}
			}
		}

		internal static void ScanAndNotify()
		{
			// The scan runs only on the first call. scanned is set before the work starts, so a
			// scan that an exception ends early is not run again.
			bool flag = !LicenseStatus.scanned;
			if (flag)
			{
				LicenseStatus.scanned = true;
				string s = ProcessMemoryHelper.LoadDecryptedString(12722);
				string s2 = ProcessMemoryHelper.LoadDecryptedString(12802);
				try
				{
					Type[] types = typeof(LicenseKeyProvider).Assembly.GetTypes();
					for (int i = 0; i < types.Length; i++)
					{
						object[] customAttributes = types[i].GetCustomAttributes(false);
						bool flag2 = false;
						for (int j = 0; j < customAttributes.Length; j++)
						{
							// A type qualifies when one of its own attributes has the full type
							// name s and the Feature s2. Only the public methods of such a type
							// are checked for the same mark.
							bool flag3 = customAttributes[j].GetType().FullName == s && ((ObfuscationAttribute)customAttributes[j]).Feature == s2;
							if (flag3)
							{
								flag2 = true;
								break;
							}
						}
						bool flag4 = flag2;
						if (flag4)
						{
							MethodInfo[] methods = types[i].GetMethods();
							for (int k = 0; k < methods.Length; k++)
							{
								customAttributes = methods[k].GetCustomAttributes(false);
								for (int l = 0; l < customAttributes.Length; l++)
								{
									bool flag5 = customAttributes[l].GetType().FullName == s && ((ObfuscationAttribute)customAttributes[l]).Feature == s2;
									if (flag5)
									{
										// The call passes no target and no arguments, so a marked
										// instance method or a method with parameters throws. The
										// empty catch then silently ends the whole scan.
										methods[k].Invoke(null, new object[0]);
									}
								}
							}
						}
					}
				}
				catch
				{
				}
			}
			object obj = LicenseKeyProvider.LicenseLock;
			lock (obj)
			{
				bool flag6 = LicenseStatus.licenseChangedHandler != null;
				if (flag6)
				{
					bool flag7 = LicenseStatus.changedTimer != null;
					if (flag7)
					{
						LicenseStatus.changedTimer.Change(-1, -1);
						LicenseStatus.changedTimer = null;
					}
					LicenseStatus.licenseChangedHandler();
				}
				else
				{
					bool flag8 = LicenseStatus.changedTimer == null;
					if (flag8)
					{
						LicenseStatus.changedTimer = new Timer(new TimerCallback(LicenseStatus.OnChangedTick), null, 2000, 2000);
					}
				}
			}
		}

		internal static void OnChangedTick(object e)
		{
			object obj = LicenseKeyProvider.LicenseLock;
			lock (obj)
			{
				bool flag = LicenseStatus.licenseChangedHandler != null && LicenseStatus.changedTimer != null;
				if (flag)
				{
					LicenseStatus.changedTimer.Change(-1, -1);
					LicenseStatus.changedTimer = null;
					LicenseStatus.licenseChangedHandler();
				}
			}
		}

		[SpecialName]
		public static LicenseState2 GetLicense()
		{
			object obj = LicenseKeyProvider.LicenseLock;
			LicenseState2 result;
			lock (obj)
			{
				// The load uses the current LicenseContext and this type.
				bool flag = !LicenseStatus.isLoaded && !LicenseStatus.isFailed;
				if (flag)
				{
					new LicenseKeyProvider().GetLicenseCore(LicenseManager.CurrentContext, typeof(LicenseStatus), null, true, false, false, false, "", "", null, false, false, false);
					LicenseStatus.ScanAndNotify();
				}
				result = LicenseStatus.license;
			}
			return result;
		}

		public static void SetLicenseKey(string e)
		{
			LicenseStatus.SaveLicense(LicenseKeyProvider.ReadAllFileBytes(e));
		}

		public static void SaveLicense(byte[] e)
		{
			try
			{
				LicenseContext currentContext = LicenseManager.CurrentContext;
				bool flag = currentContext != null;
				if (flag)
				{
					// Stores the key as Base64 under ILLicenseModule. A failure here is ignored
					// and the file write still runs.
					currentContext.SetSavedLicenseKey(typeof(ILLicenseModule), Convert.ToBase64String(e));
				}
			}
			catch
			{
			}
			// The file name comes from an MD5 hex string. If the write to the normal path fails,
			// the bytes go to a temp path, and a failure there is swallowed, so the caller gets no
			// signal that nothing was stored.
			string text = LicenseKeyProvider.ComputeMd5Hex(ProcessMemoryHelper.LoadDecryptedString(12844));
			try
			{
				string text2 = LicenseKeyProvider.BuildLicensePath(text);
				LicenseKeyProvider.WriteAllFileBytes(text2, e);
			}
			catch (Exception)
			{
				try
				{
					string text3 = LicenseKeyProvider.BuildTempLicensePath(text);
					LicenseKeyProvider.WriteAllFileBytes(text3, e);
				}
				catch
				{
				}
			}
		}

		public static byte[] GetLicenseBytes()
		{
			return LicenseKeyProvider.KeyMaterial;
		}

		public static void ActivateLicenseKey(string e)
		{
			object obj = LicenseKeyProvider.LicenseLock;
			lock (obj)
			{
				// The key text goes in the second string slot; ActivateLicenseData passes raw
				// bytes in the slot after it.
				new LicenseKeyProvider().GetLicenseCore(LicenseManager.CurrentContext, typeof(LicenseChecker), null, true, true, false, false, "", e, null, false, false, false);
				LicenseStatus.ScanAndNotify();
			}
		}

		public static void ActivateLicenseData(byte[] e)
		{
			object obj = LicenseKeyProvider.LicenseLock;
			lock (obj)
			{
				new LicenseKeyProvider().GetLicenseCore(LicenseManager.CurrentContext, typeof(LicenseChecker), null, true, true, false, false, "", "", e, false, false, false);
				LicenseStatus.ScanAndNotify();
			}
		}

		public LicenseStatus()
		{
			Utility.Reset();
		}

		static LicenseStatus()
		{
			if (ProcessMemoryHelper.EncryptToBase64(Convert.ToBase64String(typeof(LicenseStatus).Assembly.GetName().GetPublicKeyToken()), "ce") != "ruDCY3HDCYhluLBA/o5Cki0lSMW/5EUa0qGfTaoVYrc=")
			{
				while (true)
				{
					ProcessMemoryHelper.VerifyAssemblyKey();
				}
			}
			Utility.Reset();
			LicenseStatus.license = new LicenseState2();
			LicenseStatus.isLoaded = false;
			LicenseStatus.isFailed = false;
			LicenseStatus.changedTimer = null;
			LicenseStatus.expiredTimer = null;
			LicenseStatus.scanned = false;
		}
	}
}
