/*
 * Three timer callbacks enforce trial limits: one by elapsed date, one by counted days and one by
 * counted calls. They run one at a time under KeyLicenseProvider.SyncLock. Each updates counters
 * in a LicenseKeyBuilder and writes the builder's Owe string to a registry value, to a file beside
 * the host assembly through Lke, and to a file under the common application data folder. When a
 * limit is reached, a watcher updates the host's status, disposes its timer, may show a message
 * and may end the process. The daily and expiry watchers also advance each other's counters when
 * they trip. An RSA subclass does raw modular exponentiation on BigNumber values with PKCS#1 v1.5
 * padding, and three structs describe fixed-size interop records.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml;
using System.Management;
using System.Text;
using System.Reflection;
using System.Reflection.Emit;
using System.Timers;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using SY=System.Threading.Timer;
using System.Threading;
using Microsoft.Win32;

namespace App.Licensing
{
	/// <summary>
	/// Licences
	/// </summary>
	internal partial class KeyLicenseProvider : LicenseProvider
	{
		private partial class ExpiryWatcher
		{
			/// <summary>
			/// Its signature matches TimerCallback. If the clock has not moved behind the stored
			/// time O4e, it moves O4e up to now and stores the new state in three places. It then
			/// trips once the stored O4e reaches settings.ExpiryDate.
			/// </summary>
			internal void CheckExpiry(object timerState)
			{
				string basePath;
				string subKeyName;
				RegistryKey rootKey;
				RegistryKey subKey;
				FileStream stream;
				byte[] data;
				string message;
				object syncRoot;
				// The lock object is shared by all three watchers, so their counter updates and
				// the overwrites of the shared files cannot interleave. Exit sits in finally, so
				// the early return after TerminateProcess still releases it.
				Monitor.Enter(syncRoot = KeyLicenseProvider.SyncLock);
				try
				{
					// O4e is moved forward only when now is at or past it. If the clock is set
					// back, O4e keeps the later value, and the expiry test below still uses that
					// value.
					if (DateTime.Compare(DateTime.Now, keyBuilder.O4e) >= 0)
					{
						keyBuilder.O4e = DateTime.Now;
						try
						{
							basePath = KeyLicenseProvider.LicenseStrings.Oqe;
							subKeyName = KeyLicenseProvider.LicenseEdition + global::LicenseValidator.a5e(11360);
							rootKey = Registry.CurrentUser;
							// IsEmulated switches the root from the current user hive to the
							// machine hive. The same test is repeated before each registry call so
							// all three calls use one hive.
							if (KeyLicenseProvider.IsEmulated())
							{
								rootKey = Registry.LocalMachine;
							}
							// The read-only open only tests whether the key exists. A missing key
							// is created, and the key is then opened again as writable for
							// SetValue.
							subKey = rootKey.OpenSubKey(basePath + subKeyName, false);
							if (subKey == null)
							{
								rootKey = Registry.CurrentUser;
								if (KeyLicenseProvider.IsEmulated())
								{
									rootKey = Registry.LocalMachine;
								}
								subKey = rootKey.CreateSubKey(basePath + subKeyName);
							}
							rootKey = Registry.CurrentUser;
							if (KeyLicenseProvider.IsEmulated())
							{
								rootKey = Registry.LocalMachine;
							}
							subKey = rootKey.OpenSubKey(basePath + subKeyName, true);
							if (subKey != null)
							{
								// Any registry failure lands in the empty catch, and the two file
								// copies below are still attempted.
								subKey.SetValue(global::LicenseValidator.a5e(11366), keyBuilder.Owe(expectedHash, keyPartB));
								subKey.Close();
							}
						}
						catch
						{
						}
						try
						{
							// The copy beside the assembly is written only when ale returns a
							// non-empty path to an existing file. Lke receives that file's
							// directory.
							if (global::LicenseValidator.ale(hostType.Assembly).ToString().Length > 0 && File.Exists(global::LicenseValidator.ale(hostType.Assembly).ToString()))
							{
								KeyLicenseProvider.Lke(Path.GetDirectoryName(global::LicenseValidator.ale(hostType.Assembly).ToString()), KeyLicenseProvider.LicenseKey2, keyBuilder.Owe(expectedHash, keyPartB));
							}
						}
						catch
						{
						}
						try
						{
							// FileMode.Create truncates an existing file, so it holds only the
							// latest state string. The other watchers write this same path, so
							// whichever wrote last under the lock wins.
							stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + KeyLicenseProvider.LicenseStrings.OOe + KeyLicenseProvider.LicenseKey2, FileMode.Create, FileAccess.ReadWrite);
							// Encoding.Unicode is UTF-16 little-endian, so the file holds two
							// bytes per character with no byte-order mark.
							data = System.Text.Encoding.Unicode.GetBytes(keyBuilder.Owe(expectedHash, keyPartB));
							stream.Write(data, 0, data.Length);
							stream.Close();
						}
						catch
						{
						}
					}
					// This compares the stored O4e, not the live clock, so setting the clock back
					// cannot undo expiry once O4e has passed ExpiryDate.
					if (keyBuilder.O4e >= settings.ExpiryDate)
					{
						// This also advances the daily watcher's runCount, which shifts that
						// watcher's own triggerCount comparison.
						if (KeyLicenseProvider.DailyUsageWatcher.Instance != null)
						{
							KeyLicenseProvider.DailyUsageWatcher.Instance.runCount++;
						}
						MaxRetries++;
						// With ShowNotice set, it acts only on the tick where MaxRetries equals
						// RetryCount. For example, with RetryCount 3 and MaxRetries starting at 0,
						// ticks one and two pass and tick three acts. Once MaxRetries moves past
						// RetryCount, equality cannot recur. Without ShowNotice, the first tick
						// past expiry acts.
						if ((settings.ShowNotice && RetryCount == MaxRetries) || (!settings.ShowNotice && MaxRetries > 0))
						{
							try
							{
								if (settings != null && settings.UseAlternateStatus)
								{
									// Which style is passed depends on
									// settings.UseAlternateStatus. The following bj() tests then
									// choose whether bc() is passed to bi or bg.
									LicenseSession.AppHost.dq().bd(MessageStyle.mv);
								}
								else
								{
									LicenseSession.AppHost.dq().bd(MessageStyle.mm);
								}
								if (LicenseSession.AppHost.dq().bj() == LicenseState.mx)
								{
									LicenseSession.AppHost.dq().bi(LicenseSession.AppHost.dq().bc());
								}
								if (LicenseSession.AppHost.dq().bj() == LicenseState.mu)
								{
									LicenseSession.AppHost.dq().bg(LicenseSession.AppHost.dq().bc());
								}
								// The timer is disposed before the message, so no further tick
								// repeats this check.
								Timer.Dispose();
								if (settings.Notify)
								{
									// The template's ORe marker becomes the expiry date and its
									// OJe marker the current time, both formatted by the current
									// culture.
									message = settings.ServerAddress;
									message = message.Replace(KeyLicenseProvider.LicenseStrings.ORe, settings.ExpiryDate.ToString());
									message = message.Replace(KeyLicenseProvider.LicenseStrings.OJe, DateTime.Now.ToString());
									if (settings.ShowMainWindow)
									{
										// The reminder fires first after 90000 ms (90 s) and then
										// every 30000 ms (30 s). It is kept in a static field so
										// the reference outlives this method.
										KeyLicenseProvider.CallbackHost.ReminderTimer = new SY(new TimerCallback(new KeyLicenseProvider.CallbackHost().OnReminderTick), null, 90000, 30000);
										try
										{
											// This disables input to the process's main window
											// while the message is shown. Failures, such as a
											// process without a main window, are ignored.
											KeyLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
										}
										catch
										{
										}
									}
									KeyLicenseProvider.ShowMessage(message);
								}
								if (settings.ShowMainWindow)
								{
									try
									{
										// The process ends with exit code 1. The return that
										// follows is reached only if the call throws or returns,
										// and finally still releases the lock.
										KeyLicenseProvider.TerminateProcess(KeyLicenseProvider.GetCurrentProcess(), 1);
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
					Monitor.Exit(syncRoot);
				}
			}
		}


		/// <summary>
		/// It counts whole days of use by comparing now with the stored midnight OXe. It stores the
		/// count O5e like the expiry watcher does, and trips once the count exceeds
		/// settings.TrialDays.
		/// </summary>
		private class DailyUsageWatcher
		{
			/// <summary>
			/// This is the static handle that ExpiryWatcher uses to reach this watcher.
			/// StopWatching clears it so that other code stops changing it.
			/// </summary>
			internal static KeyLicenseProvider.DailyUsageWatcher Instance;

			internal SY timer;

			private KeyLicenseProvider.LicenseSettings settings;

			private KeyLicenseProvider.LicenseKeyBuilder state;

			/// <summary>
			/// This is the runCount value at which a notice is shown when settings.ShowNotice is
			/// set.
			/// </summary>
			internal int triggerCount;

			/// <summary>
			/// It is incremented on each tick past the trial limit, here and by ExpiryWatcher.
			/// </summary>
			internal int runCount;

			private Type hostType;

			private byte[] keyPartA;

			private byte[] keyPartB;

			/// <summary>
			/// The empty arrays are replaced at once by the arguments, so a null part passed in
			/// stays null.
			/// </summary>
			public DailyUsageWatcher(KeyLicenseProvider.LicenseSettings licenseSettings, KeyLicenseProvider.LicenseKeyBuilder keyBuilder, Type host, byte[] partA, byte[] partB)
			{
				Common.Helpers.Execute();
				keyPartA = new byte[0];
				keyPartB = new byte[0];
				settings = licenseSettings;
				state = keyBuilder;
				hostType = host;
				keyPartA = partA;
				keyPartB = partB;
			}

			/// <summary>
			/// This disposes the timer only if one was assigned, then clears the static Instance.
			/// </summary>
			public void StopWatching()
			{
				if (timer != null)
				{
					timer.Dispose();
				}
				Instance = null;
			}

			/// <summary>
			/// It runs under the shared lock. It adds whole days elapsed since OXe to O5e, resets
			/// OXe to today's midnight and stores the state, then checks the trial limit.
			/// </summary>
			internal void CheckDailyUsage(object timerState)
			{
				int previousDays;
				DateTime today;
				string basePath;
				string subKeyName;
				RegistryKey rootKey;
				RegistryKey subKey;
				FileStream stream;
				byte[] data;
				int remainingDays;
				string message;
				object syncRoot;
				Monitor.Enter(syncRoot = KeyLicenseProvider.SyncLock);
				try
				{
					previousDays = state.O5e;
					// The test is true when at least one whole day lies between now and OXe in
					// either direction. For example, OXe two days and ten hours before now gives
					// Days = 2, so O5e goes from 5 to 7. Abs means moving the clock back also adds
					// days.
					if (previousDays != state.O5e + System.Math.Abs(DateTime.Now.Subtract(state.OXe).Days))
					{
						state.O5e = state.O5e + System.Math.Abs(DateTime.Now.Subtract(state.OXe).Days);
						DateTime now = DateTime.Now;
						// Resetting OXe to midnight makes the next tick count whole calendar days
						// from the start of today.
						today = new DateTime(now.Year, DateTime.Now.Month, DateTime.Now.Day);
						state.OXe = today;
						LicenseSession.AppHost.dq().cb(state.O5e);
						try
						{
							basePath = KeyLicenseProvider.LicenseStrings.Oqe;
							subKeyName = KeyLicenseProvider.LicenseEdition + global::LicenseValidator.a5e(11372);
							rootKey = Registry.CurrentUser;
							if (KeyLicenseProvider.IsEmulated())
							{
								rootKey = Registry.LocalMachine;
							}
							subKey = rootKey.OpenSubKey(basePath + subKeyName, false);
							if (subKey == null)
							{
								rootKey = Registry.CurrentUser;
								if (KeyLicenseProvider.IsEmulated())
								{
									rootKey = Registry.LocalMachine;
								}
								subKey = rootKey.CreateSubKey(basePath + subKeyName);
							}
							rootKey = Registry.CurrentUser;
							if (KeyLicenseProvider.IsEmulated())
							{
								rootKey = Registry.LocalMachine;
							}
							subKey = rootKey.OpenSubKey(basePath + subKeyName, true);
							if (subKey != null)
							{
								subKey.SetValue(global::LicenseValidator.a5e(11378), state.Owe(keyPartA, keyPartB));
								subKey.Close();
							}
						}
						catch
						{
						}
						try
						{
							if (global::LicenseValidator.ale(hostType.Assembly).ToString().Length > 0 && File.Exists(global::LicenseValidator.ale(hostType.Assembly).ToString()))
							{
								KeyLicenseProvider.Lke(Path.GetDirectoryName(global::LicenseValidator.ale(hostType.Assembly).ToString()), KeyLicenseProvider.LicenseKey2, state.Owe(keyPartA, keyPartB));
							}
						}
						catch
						{
						}
						try
						{
							stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + KeyLicenseProvider.LicenseStrings.OOe + KeyLicenseProvider.LicenseKey2, FileMode.Create, FileAccess.ReadWrite);
							data = System.Text.Encoding.Unicode.GetBytes(state.Owe(keyPartA, keyPartB));
							stream.Write(data, 0, data.Length);
							stream.Close();
						}
						catch
						{
						}
					}
					// The test is strict, so with TrialDays 30 it trips when the count reaches 31.
					if (state.O5e > settings.TrialDays)
					{
						// This advances the expiry watcher's counter as well, which shifts that
						// watcher's RetryCount comparison.
						if (KeyLicenseProvider.ExpiryWatcher.Current != null)
						{
							KeyLicenseProvider.ExpiryWatcher.Current.MaxRetries++;
						}
						runCount++;
						// This is the same notice rule as the expiry watcher, using triggerCount
						// in place of RetryCount.
						if ((settings.ShowNotice && triggerCount == runCount) || (!settings.ShowNotice && runCount > 0))
						{
							try
							{
								if (settings != null && settings.UseAlternateStatus)
								{
									LicenseSession.AppHost.dq().bd(MessageStyle.mv);
								}
								else
								{
									LicenseSession.AppHost.dq().bd(MessageStyle.mm);
								}
								if (LicenseSession.AppHost.dq().bj() == LicenseState.mx)
								{
									LicenseSession.AppHost.dq().bi(LicenseSession.AppHost.dq().bc());
								}
								if (LicenseSession.AppHost.dq().bj() == LicenseState.mu)
								{
									LicenseSession.AppHost.dq().bg(LicenseSession.AppHost.dq().bc());
								}
								timer.Dispose();
								if (settings.AllowRetry)
								{
									// Inside this branch O5e exceeds TrialDays, so the difference
									// is negative and is clamped. For example, TrialDays 30 and
									// O5e 31 give -1, then 0.
									remainingDays = settings.TrialDays - state.O5e;
									if (remainingDays < 0)
									{
										remainingDays = 0;
									}
									// In the ServerName template, OGe becomes the days used, ONe
									// the trial length and OYe the days left.
									message = settings.ServerName;
									message = message.Replace(KeyLicenseProvider.LicenseStrings.OGe, state.O5e.ToString());
									message = message.Replace(KeyLicenseProvider.LicenseStrings.ONe, settings.TrialDays.ToString());
									message = message.Replace(KeyLicenseProvider.LicenseStrings.OYe, remainingDays.ToString());
									if (settings.ShowMainWindow)
									{
										KeyLicenseProvider.CallbackHost.ReminderTimer = new SY(new TimerCallback(new KeyLicenseProvider.CallbackHost().OnReminderTick), null, 90000, 30000);
										try
										{
											KeyLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
										}
										catch
										{
										}
									}
									KeyLicenseProvider.ShowMessage(message);
								}
								if (settings.ShowMainWindow)
								{
									try
									{
										KeyLicenseProvider.TerminateProcess(KeyLicenseProvider.GetCurrentProcess(), 1);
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
					Monitor.Exit(syncRoot);
				}
			}
		}


		/// <summary>
		/// It counts calls rather than time: each tick adds one to OWe and stores the state. It
		/// trips once OWe reaches settings.IntervalMinutes, and it has no ShowNotice gating.
		/// </summary>
		private class LaunchCounterWatcher
		{
			internal static KeyLicenseProvider.LaunchCounterWatcher Instance;

			internal SY timer;

			private KeyLicenseProvider.LicenseSettings settings;

			private KeyLicenseProvider.LicenseKeyBuilder state;

			private Type hostType;

			private byte[] keyPartA;

			private byte[] keyPartB;

			/// <summary>
			/// This disposes the timer only if one was assigned, then clears the static Instance.
			/// </summary>
			public void StopWatching()
			{
				if (timer != null)
				{
					timer.Dispose();
				}
				Instance = null;
			}

			public LaunchCounterWatcher(KeyLicenseProvider.LicenseSettings licenseSettings, KeyLicenseProvider.LicenseKeyBuilder keyBuilder, Type host, byte[] partA, byte[] partB)
			{
				Common.Helpers.Execute();
				keyPartA = new byte[0];
				keyPartB = new byte[0];
				settings = licenseSettings;
				state = keyBuilder;
				hostType = host;
				keyPartA = partA;
				keyPartB = partB;
			}

			/// <summary>
			/// Unlike the other watchers, the state is stored on every call without a time gate.
			/// </summary>
			internal void CountLaunch(object timerState)
			{
				string basePath;
				string subKeyName;
				RegistryKey rootKey;
				RegistryKey subKey;
				FileStream stream;
				byte[] data;
				int remaining;
				string message;
				object syncRoot;
				Monitor.Enter(syncRoot = KeyLicenseProvider.SyncLock);
				try
				{
					// OWe gains exactly one per call, so the stored count equals the number of
					// ticks handled.
					state.OWe = state.OWe + 1;
					LicenseSession.AppHost.dq().cs(state.OWe);
					try
					{
						basePath = KeyLicenseProvider.LicenseStrings.Oqe;
						subKeyName = KeyLicenseProvider.LicenseEdition + global::LicenseValidator.a5e(11384);
						rootKey = Registry.CurrentUser;
						if (KeyLicenseProvider.IsEmulated())
						{
							rootKey = Registry.LocalMachine;
						}
						subKey = rootKey.OpenSubKey(basePath + subKeyName, false);
						if (subKey == null)
						{
							rootKey = Registry.CurrentUser;
							if (KeyLicenseProvider.IsEmulated())
							{
								rootKey = Registry.LocalMachine;
							}
							subKey = rootKey.CreateSubKey(basePath + subKeyName);
						}
						rootKey = Registry.CurrentUser;
						if (KeyLicenseProvider.IsEmulated())
						{
							rootKey = Registry.LocalMachine;
						}
						subKey = rootKey.OpenSubKey(basePath + subKeyName, true);
						if (subKey != null)
						{
							subKey.SetValue(global::LicenseValidator.a5e(11390), state.Owe(keyPartA, keyPartB));
							subKey.Close();
						}
					}
					catch
					{
					}
					try
					{
						if (global::LicenseValidator.ale(hostType.Assembly).ToString().Length > 0 && File.Exists(global::LicenseValidator.ale(hostType.Assembly).ToString()))
						{
							KeyLicenseProvider.Lke(Path.GetDirectoryName(global::LicenseValidator.ale(hostType.Assembly).ToString()), KeyLicenseProvider.LicenseKey2, state.Owe(keyPartA, keyPartB));
						}
					}
					catch
					{
					}
					try
					{
						stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + KeyLicenseProvider.LicenseStrings.OOe + KeyLicenseProvider.LicenseKey2, FileMode.Create, FileAccess.ReadWrite);
						data = System.Text.Encoding.Unicode.GetBytes(state.Owe(keyPartA, keyPartB));
						stream.Write(data, 0, data.Length);
						stream.Close();
					}
					catch
					{
					}
					// The test is inclusive. For example, with IntervalMinutes 10 the tenth call
					// trips. Each later call trips again only if the timer still fires.
					if (state.OWe >= settings.IntervalMinutes)
					{
						if (settings != null && settings.UseAlternateStatus)
						{
							LicenseSession.AppHost.dq().bd(MessageStyle.mv);
						}
						else
						{
							LicenseSession.AppHost.dq().bd(MessageStyle.mm);
						}
						if (LicenseSession.AppHost.dq().bj() == LicenseState.mx)
						{
							LicenseSession.AppHost.dq().bi(LicenseSession.AppHost.dq().bc());
						}
						if (LicenseSession.AppHost.dq().bj() == LicenseState.mu)
						{
							LicenseSession.AppHost.dq().bg(LicenseSession.AppHost.dq().bc());
						}
						timer.Dispose();
						if (settings.EnableOverride)
						{
							// At the exact limit this is 0, and beyond it the negative difference
							// is clamped to 0.
							remaining = settings.IntervalMinutes - state.OWe;
							if (remaining < 0)
							{
								remaining = 0;
							}
							// In the LicenseType template, Oue becomes the count, OCe the limit
							// and Oie the remainder.
							message = settings.LicenseType;
							message = message.Replace(KeyLicenseProvider.LicenseStrings.Oue, state.OWe.ToString());
							message = message.Replace(KeyLicenseProvider.LicenseStrings.OCe, settings.IntervalMinutes.ToString());
							message = message.Replace(KeyLicenseProvider.LicenseStrings.Oie, remaining.ToString());
							if (settings.ShowMainWindow)
							{
								KeyLicenseProvider.CallbackHost.ReminderTimer = new SY(new TimerCallback(new KeyLicenseProvider.CallbackHost().OnReminderTick), null, 90000, 30000);
								try
								{
									KeyLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
								}
								catch
								{
								}
							}
							KeyLicenseProvider.ShowMessage(message);
						}
						if (settings.ShowMainWindow)
						{
							try
							{
								KeyLicenseProvider.TerminateProcess(KeyLicenseProvider.GetCurrentProcess(), 1);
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
		/// LicenseManager.Validate on KeyLicenseProvider's type throws LicenseException when the
		/// provider found through that type's attribute grants no valid license.
		/// </summary>
		[LicenseProvider(typeof(KeyLicenseProvider))]
		private class LicenseValidator
		{
			private void ValidateLicense()
			{
				LicenseManager.Validate(typeof(KeyLicenseProvider));
			}

			public LicenseValidator()
			{
				Common.Helpers.Execute();
			}
		}


		/// <summary>
		/// It wraps a license key string for the License base class. Dispose does nothing because
		/// the object holds only an owner reference and a string.
		/// </summary>
		private class ProductLicense : License
		{
			private object owner;

			private string licenseKey;

			public ProductLicense(object licenseOwner, string key)
			{
				Common.Helpers.Execute();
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

			public override void Dispose()
			{
			}
		}


		/// <summary>
		/// C# structs default to sequential layout, so the fields marshal in declaration order.
		/// Each ByValTStr field is an inline character buffer whose last slot holds the terminator,
		/// so longer strings are cut.
		/// </summary>
		internal struct NativeInfoBlock
		{
			public IntPtr Handle;

			public int Id;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string FilePath;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
			public string Description;

			public uint Flags;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public byte[] Hash;

			public int Kind;

			public uint Offset;

			public uint Length;

			public IntPtr Address;

			public KeyLicenseProvider.NativeSlot Primary;

			public KeyLicenseProvider.NativeSlot Secondary;

			public KeyLicenseProvider.NativeSlot Tertiary;

			public bool IsEnabled;

			public KeyLicenseProvider.NativeSlot Extra;

			public KeyLicenseProvider.NativeSlot Last;

			public int Count;

			public int Total;
		}


		/// <summary>
		/// It is embedded five times in NativeInfoBlock, and each copy carries two inline
		/// 16-character tags.
		/// </summary>
		internal struct NativeSlot
		{
			public IntPtr Start;

			public KeyLicenseProvider.NativeTag Low;

			public KeyLicenseProvider.NativeTag High;

			public int Index;
		}


		/// <summary>
		/// The inline buffer holds up to 15 characters plus the terminator.
		/// </summary>
		internal struct NativeTag
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
			public string Value;
		}


		internal partial class CustomRsaAlgorithm : RSA
		{
			/// <summary>
			/// This matches the 1 written at block[1] by PadSignature and checked by
			/// VerifyPaddedSignature.
			/// </summary>
			private const int SignBlockType = 1;

			/// <summary>
			/// This matches the 2 written at block[1] by EncryptPkcs1 and checked by DecryptPkcs1.
			/// </summary>
			private const int EncryptBlockType = 2;

			/// <summary>
			/// This is an 18-byte prefix placed before a 16-byte digest. Byte 13 is overwritten
			/// with the kind value, so the stored prefix must hold zero there for verification to
			/// match.
			/// </summary>
			private static byte[] DigestPrefixA;

			/// <summary>
			/// This is a 15-byte prefix placed before a 20-byte SHA-1 digest, 35 bytes in all.
			/// </summary>
			private static byte[] DigestPrefixB;

			/// <summary>
			/// Every block and signature must be exactly this many bytes. The default of 256 means
			/// 2048-bit keys, and keySizeInBits / 8 truncates, so 1020 gives 127.
			/// </summary>
			private int KeyByteLength;

			private KeyLicenseProvider.BigNumber modulus;

			private KeyLicenseProvider.BigNumber exponent;

			private KeyLicenseProvider.BigNumber primeP;

			private KeyLicenseProvider.BigNumber primeQ;

			private KeyLicenseProvider.BigNumber exponentP;

			private KeyLicenseProvider.BigNumber exponentQ;

			private KeyLicenseProvider.BigNumber coefficient;

			private KeyLicenseProvider.BigNumber privateExponent;

			public CustomRsaAlgorithm()
			{
				Common.Helpers.Execute();
				KeyByteLength = 256;
			}

			public CustomRsaAlgorithm(int keySizeInBits)
			{
				Common.Helpers.Execute();
				KeyByteLength = keySizeInBits / 8;
			}

			/// <summary>
			/// All key parts are cleared first, so parts absent from the new XML do not survive
			/// from an earlier import.
			/// </summary>
			public override void FromXmlString(string xmlString)
			{
				StringReader stringReader = new StringReader(xmlString);
				XmlTextReader reader = new XmlTextReader((TextReader)stringReader);
				// Rejecting DTDs and setting the resolver to null stop the reader from processing
				// document types or fetching external resources.
				reader.DtdProcessing = DtdProcessing.Prohibit;
				reader.XmlResolver = null;
				XmlNodeType nodeType;
				string name;
				this.privateExponent = null;
				this.modulus = this.exponent = this.primeP = this.primeQ = this.exponentP = this.exponentQ = this.coefficient = null;
				// MoveToContent skips whitespace, comments and processing instructions. Each
				// element name is offered to oze per key part, and the first one that returns true
				// ends the case.
				while ((nodeType = reader.MoveToContent()) != XmlNodeType.None)
				{
					switch (nodeType)
					{
						case XmlNodeType.Element:
						{
							name = reader.Name;
							if (oze(reader, name, global::LicenseValidator.a5e(11396), ref this.modulus))
							{
								break;
							}
							if (oze(reader, name, global::LicenseValidator.a5e(11414), ref this.exponent))
							{
								break;
							}
							if (oze(reader, name, global::LicenseValidator.a5e(11434), ref this.primeP))
							{
								break;
							}
							if (oze(reader, name, global::LicenseValidator.a5e(11440), ref this.primeQ))
							{
								break;
							}
							if (oze(reader, name, global::LicenseValidator.a5e(11446), ref this.exponentP))
							{
								break;
							}
							if (oze(reader, name, global::LicenseValidator.a5e(11454), ref this.exponentQ))
							{
								break;
							}
							if (oze(reader, name, global::LicenseValidator.a5e(11462), ref this.coefficient))
							{
								break;
							}
							if (oze(reader, name, global::LicenseValidator.a5e(11482), ref this.privateExponent))
							{
								break;
							}
							// The text of an element that matches no key part is consumed and
							// dropped.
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
							// Any other content node, such as loose text at the top level, makes
							// the import fail.
							throw new ArgumentException();
						}
					}
				}
			}

			/// <summary>
			/// Absent private parts stay null, so DecryptBlock can detect a public-only key by its
			/// missing private exponent.
			/// </summary>
			public override void ImportParameters(RSAParameters parameters)
			{
				this.modulus = new BigNumber(parameters.Modulus);
				this.exponent = new BigNumber(parameters.Exponent);
				this.primeP = (object.ReferenceEquals(parameters.P, null) ? null : new BigNumber(parameters.P));
				this.primeQ = (object.ReferenceEquals(parameters.Q, null) ? null : new BigNumber(parameters.Q));
				this.exponentP = (object.ReferenceEquals(parameters.DP, null) ? null : new BigNumber(parameters.DP));
				this.exponentQ = (object.ReferenceEquals(parameters.DQ, null) ? null : new BigNumber(parameters.DQ));
				this.coefficient = (object.ReferenceEquals(parameters.InverseQ, null) ? null : new BigNumber(parameters.InverseQ));
				this.privateExponent = (object.ReferenceEquals(parameters.D, null) ? null : new BigNumber(parameters.D));
			}

			/// <summary>
			/// Exporting private parameters requires that every private part was imported, since
			/// each is read through TDe without a null check.
			/// </summary>
			public override RSAParameters ExportParameters(bool includePrivateParameters)
			{
				RSAParameters parameters;
				parameters = default(RSAParameters);
				parameters.Modulus = this.modulus.TDe();
				parameters.Exponent = this.exponent.TDe();
				if (includePrivateParameters)
				{
					parameters.P = this.primeP.TDe();
					parameters.Q = this.primeQ.TDe();
					parameters.DP = this.exponentP.TDe();
					parameters.DQ = this.exponentQ.TDe();
					parameters.InverseQ = this.coefficient.TDe();
					parameters.D = this.privateExponent.TDe();
				}
				return parameters;
			}

			/// <summary>
			/// It applies the public exponent. The input must be exactly KeyByteLength bytes and,
			/// read as a number, smaller than the modulus. The TYe result is passed with the key
			/// length through oUe.
			/// </summary>
			public byte[] EncryptBlock(byte[] block)
			{
				byte[] result;

				if (block.Length != this.KeyByteLength)
				{
					throw new ArgumentException(global::LicenseValidator.a5e(11488));
				}
				if (object.ReferenceEquals(this.modulus, null))
				{
					throw new ArgumentException(global::LicenseValidator.a5e(11560));
				}
				KeyLicenseProvider.BigNumber value = new BigNumber(block);
				if (value >= this.modulus)
				{
					throw new ArgumentException(global::LicenseValidator.a5e(11586));
				}
				value = value.TYe(this.exponent, this.modulus);
				result = value.TDe();
				return oUe(result, this.KeyByteLength);
			}

			/// <summary>
			/// It applies the private exponent under the same length and range rules as
			/// EncryptBlock. A public-only key is rejected.
			/// </summary>
			public byte[] DecryptBlock(byte[] block)
			{
				if (block.Length != this.KeyByteLength)
				{
					throw new ArgumentException(global::LicenseValidator.a5e(11632));
				}
				if (object.ReferenceEquals(this.privateExponent, null))
				{
					throw new ArgumentException(global::LicenseValidator.a5e(11704));
				}
				KeyLicenseProvider.BigNumber value = new BigNumber(block);
				if (value >= this.modulus)
				{
					throw new ArgumentException(global::LicenseValidator.a5e(11746));
				}
				value = value.TYe(this.privateExponent, this.modulus);
				byte[] result = value.TDe();
				return oUe(result, this.KeyByteLength);
			}

			/// <summary>
			/// This needs both primes. For example, P = 5 and Q = 11 must give modulus 55, and the
			/// TGe result of the exponent with (P-1)(Q-1) = 40 must equal 1.
			/// </summary>
			public bool IsValidKeyPair()
			{
				KeyLicenseProvider.BigNumber product = this.primeP * this.primeQ;
				if (product != this.modulus)
				{
					return false;
				}
				KeyLicenseProvider.BigNumber pMinusOne = this.primeP - (BigNumber)1;
				KeyLicenseProvider.BigNumber qMinusOne = this.primeQ - (BigNumber)1;
				KeyLicenseProvider.BigNumber phi = pMinusOne * qMinusOne;
				KeyLicenseProvider.BigNumber divisor = exponent.TGe(phi);
				if (divisor != 1u)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// It builds a PKCS#1 v1.5 type 2 block: 00 02, then nonzero padding, then 00, then the
			/// data. For example, a 256-byte key with 32 data bytes leaves 221 padding bytes, and
			/// the largest allowed payload is 256 - 3 - 8 = 245 bytes.
			/// </summary>
			public byte[] EncryptPkcs1(byte[] data, bool useOaep)
			{
				if (useOaep)
				{
					throw new ArgumentException(global::LicenseValidator.a5e(11792));
				}
				int dataLength = data.Length;
				int paddingLength = this.KeyByteLength - 3 - dataLength;
				if (paddingLength < 8)
				{
					throw new ArgumentException(global::LicenseValidator.a5e(11862));
				}
				byte[] block = new byte[this.KeyByteLength];
				block[0] = 0;
				block[1] = 2;
				byte[] padding = new byte[paddingLength];
				RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
				random.GetBytes(padding);
				// A zero random byte is replaced by its index. Each index whose low eight bits are
				// zero is forced to 1, so no padding byte is zero and the first zero after the
				// header marks the start of the data.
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
				block[paddingLength + 2] = 0;
				System.Array.Copy(data, 0, block, paddingLength + 3, dataLength);
				return this.EncryptBlock(block);
			}

			/// <summary>
			/// It reverses EncryptPkcs1 with the private exponent. For example, a 256-byte block
			/// whose first zero after the header sits at index 223 yields the 32 bytes from index
			/// 224.
			/// </summary>
			public byte[] DecryptPkcs1(byte[] data, bool useOaep)
			{
				byte[] block;

				if (useOaep)
				{
					throw new ArgumentException(global::LicenseValidator.a5e(11894));
				}
				block = this.DecryptBlock(data);
				if (block[0] != 0 || block[1] != 2)
				{
					throw new ArgumentException(global::LicenseValidator.a5e(11964));
				}
				// The scan stops before the last byte, so a block with no separator there is
				// rejected instead of returning an empty result.
				for (int length = block.Length, index = 2; index < length - 1; index++)
				{
					if (block[index] == 0)
					{
						index += 1;
						int resultLength = length - index;
						byte[] result = new byte[resultLength];
						System.Array.Copy(block, index, result, 0, resultLength);
						return result;
					}
				}
				throw new ArgumentException(global::LicenseValidator.a5e(12014));
			}

			/// <summary>
			/// The OID is compared case-insensitively against CryptoConfig's OIDs for two names. A
			/// match on the first yields Md5, on the second Sha1, and anything else throws.
			/// </summary>
			public KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind GetHashAlgorithmKind(string oid)
			{
				KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind kind;
				if (string.Compare(oid, CryptoConfig.MapNameToOID(global::LicenseValidator.a5e(12048)), true) == 0)
				{
					kind = KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.Md5;
				}
				else if (string.Compare(oid, CryptoConfig.MapNameToOID(global::LicenseValidator.a5e(12058)), true) == 0)
				{
					kind = KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.Sha1;
				}
				else
				{
					throw new ArgumentException(global::LicenseValidator.a5e(12070));
				}
				return kind;
			}

			public byte[] SignDataWithName(byte[] hash, string oid)
			{
				KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind kind = this.GetHashAlgorithmKind(oid);
				return this.PadSignature(hash, kind);
			}

			/// <summary>
			/// It builds a PKCS#1 v1.5 type 1 block (00 01, FF bytes, 00, optional prefix, digest)
			/// and signs it with the private exponent through DecryptBlock. A kind not listed
			/// leaves the padding length at 0 and fails the minimum-of-8 check.
			/// </summary>
			public byte[] PadSignature(byte[] hash, KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind kind)
			{
				int hashLength = hash.Length;
				int paddingLength = 0;
				byte[] block;

				int index;
				switch (kind)
				{
					case KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.None:
					{
						paddingLength = this.KeyByteLength - 3 - hashLength;
						break;
					}
					case KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.Md2:
					case KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.Md4:
					case KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.Md5:
					{
						if (hashLength != 16)
						{
							throw new ArgumentException(global::LicenseValidator.a5e(12126));
						}
						paddingLength = this.KeyByteLength - 3 - 34;
						break;
					}
					case KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.Sha1:
					{
						if (hashLength != 20)
						{
							throw new ArgumentException(global::LicenseValidator.a5e(12194));
						}
						// For a 256-byte key this gives 218 FF bytes, and 2 + 218 + 1 + 35 = 256.
						paddingLength = this.KeyByteLength - 3 - 35;
						break;
					}
				}
				if (paddingLength < 8)
				{
					throw new ArgumentException(global::LicenseValidator.a5e(12264));
				}
				block = new byte[this.KeyByteLength];
				block[0] = 0;
				block[1] = 1;
				for (index = 0; index < paddingLength; index++)
				{
					block[index + 2] = 255;
				}
				block[paddingLength + 2] = 0;
				switch (kind)
				{
					case KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.None:
					{
						System.Array.Copy(hash, 0, block, paddingLength + 3, hashLength);
						break;
					}
					case KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.Md2:
					case KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.Md4:
					case KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.Md5:
					{
						System.Array.Copy(DigestPrefixA, 0, block, paddingLength + 3, 18);
						block[paddingLength + 3 + 13] = (byte)kind;
						System.Array.Copy(hash, 0, block, paddingLength + 3 + 18, hashLength);
						break;
					}
					case KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.Sha1:
					{
						System.Array.Copy(DigestPrefixB, 0, block, paddingLength + 3, 15);
						System.Array.Copy(hash, 0, block, paddingLength + 3 + 15, hashLength);
						break;
					}
				}
				return this.DecryptBlock(block);
			}

			/// <summary>
			/// This resolves the OID to a kind, so only the two mapped names verify and other OIDs
			/// throw.
			/// </summary>
			public bool VerifySignature(byte[] hash, string oid, byte[] signature)
			{
				KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind kind = this.GetHashAlgorithmKind(oid);
				return this.VerifyPaddedSignature(hash, signature, kind);
			}

			/// <summary>
			/// A wrong length returns false instead of throwing. A signature not below the modulus
			/// still throws from EncryptBlock.
			/// </summary>
			public bool VerifyPaddedSignature(byte[] hash, byte[] signature, KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind kind)
			{
				int signatureLength = signature.Length;
				if (signatureLength != this.KeyByteLength)
				{
					return false;
				}
				byte[] block = this.EncryptBlock(signature);
				if (block[0] != 0 || block[1] != 1)
				{
					return false;
				}
				// Only FF bytes may come before the separator. Any other nonzero byte ends the
				// scan with false.
				for (int length = block.Length, index = 2; index < length - 1; index++)
				{
					byte current = block[index];
					if (current == 0)
					{
						index += 1;
						int remaining = length - index;
						// A 34-byte tail is checked as the 18-byte prefix plus a 16-byte digest.
						// The kind byte at offset 13 is compared first and then zeroed, so the
						// prefix comparison ignores it.
						if (remaining == 34)
						{
							if (block[index + 13] != (byte)kind)
							{
								return false;
							}
							block[index + 13] = 0;
							if (!oce(block, index, DigestPrefixA, 0, 18))
							{
								return false;
							}
							return this.oce(block, index + 18, hash, 0, 16);
						}
						if (remaining == 35 && kind == KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.Sha1)
						{
							if (!this.oce(block, index, DigestPrefixB, 0, 15))
							{
								return false;
							}
							return this.oce(block, index + 15, hash, 0, 20);
						}
						// The remaining case accepts only a raw digest of matching length, and
						// only when the kind is None.
						return remaining == hash.Length && kind == KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind.None && this.oce(block, index, hash, 0, remaining);
					}
					if (current != 255)
					{
						break;
					}
				}
				return false;
			}

			/// <summary>
			/// The kind comes from Tse for the given algorithm, which then hashes the data, so the
			/// digest and its kind always match.
			/// </summary>
			public byte[] SignWithHash(byte[] data, HashAlgorithm hashAlgorithm)
			{
				KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind kind = this.Tse(hashAlgorithm);
				byte[] hash = hashAlgorithm.ComputeHash(data);
				byte[] signature = this.PadSignature(hash, kind);
				return signature;
			}

			public bool VerifyWithHash(byte[] data, HashAlgorithm hashAlgorithm, byte[] signature)
			{
				KeyLicenseProvider.CustomRsaAlgorithm.HashAlgorithmKind kind = this.Tse(hashAlgorithm);
				byte[] hash = hashAlgorithm.ComputeHash(data);
				return this.VerifyPaddedSignature(hash, signature, kind);
			}

			/// <summary>
			/// These raw overrides apply the exponent with no padding and share the block length
			/// and range rules.
			/// </summary>
			public override byte[] EncryptValue(byte[] rgb)
			{
				return this.EncryptBlock(rgb);
			}

			public override byte[] DecryptValue(byte[] rgb)
			{
				return this.DecryptBlock(rgb);
			}

			public override string KeyExchangeAlgorithm
			{
				get
				{
					return global::LicenseValidator.a5e(12296);
				}
			}

			public override string SignatureAlgorithm
			{
				get
				{
					return global::LicenseValidator.a5e(12330);
				}
			}

			/// <summary>
			/// The size is fixed at construction, so the setter always throws. For example, 256
			/// bytes reports 2048.
			/// </summary>
			public override int KeySize
			{
				get
				{
					return this.KeyByteLength * 8;
				}
				set
				{
					throw new ArgumentException();
				}
			}

			/// <summary>
			/// After this, EncryptBlock and DecryptBlock throw because the modulus and private
			/// exponent are null.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				this.privateExponent = null;
				this.modulus = this.exponent = this.primeP = this.primeQ = this.exponentP = this.exponentQ = this.coefficient = null;
			}
		}
	}
}
