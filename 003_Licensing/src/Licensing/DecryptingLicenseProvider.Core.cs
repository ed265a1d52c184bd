using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using be;
using DisplayMode = a.DisplayMode;
using LicenseMode = b.LicenseMode;

namespace Licensing
{
	internal partial class DecryptingLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// The asynchronous form of GetLicenseLocked that GetLicense starts with BeginInvoke.
		/// </summary>
		private delegate License GetLicenseHandler(LicenseContext context, Type type, object instance, bool allowExceptions);

		internal delegate void ActivateCompletedEventHandler(object sender, ActivateCompletedEventArgs e);

		/// <summary>
		/// The licence decision. It reads the signed licence (the file or bytes passed in when
		/// activate is set, otherwise the one saved in the licence context, the licence file or its
		/// temp copy), verifies and parses it, checks the machine key, the server activation and
		/// the number of running instances, then loads the usage record and starts the checkers
		/// for the limits the licence sets. The host (HostApplication) gets the result. A licence
		/// that fails any check is refused: the host gets the refusal status and null is returned,
		/// which LicenseManager.Validate turns into a LicenseException for the component. At
		/// startup (not for a licence handed in to activate) the startup handler is started as
		/// well. Nothing is thrown here, because HostApplication and NagDialog read the outcome
		/// from the host's status, whatever allowExceptions says. No caller sets option6, option7,
		/// optionText, option11, option12 or option13; they are not read.
		/// </summary>
		internal License GetLicenseCore(LicenseContext context, Type type, object instance, bool allowExceptions, bool activate, bool option6, bool option7, string optionText, string licenseFile, byte[] licenseBytes, bool option11, bool option12, bool option13)
		{
			// Marks the host as loaded first, so HostApplication.GetInstance does not start a
			// second check from inside this one.
			HostApplication.licenseLoaded = true;
			HostApplication host = HostApplication.GetInstance();
			LicenseData data = new LicenseData();
			Actions.LicenseStatus refusal = Actions.LicenseStatus.INVALID;
			try
			{
				byte[] bytes = activate ? ReadSuppliedLicense(licenseFile, licenseBytes) : ReadStoredLicense(context);
				if (bytes != null && bytes.Length != 0 && data.VerifySignature(bytes) && data.ParseLicenseData(bytes))
				{
					ProductKey = bytes;
					// Builds UserName and CompanyName, which name the usage record's storage.
					BuildProductKey();
					// A licence that carries a machine key must match this machine's key.
					if (data.ServerUrl != LicenseKeys.ResultKey && !IsKeyValid(data.MaxUsers, data))
					{
						refusal = Actions.LicenseStatus.MISMATCH_HID;
					}
					else
					{
						DisplayMode mode = DisplayMode.None;
						if (!data.AllowOnline || TryDecryptLicense(PublicKeyData, SignatureData, bytes, data, data, ref mode))
						{
							if (!data.IsDeactivated || Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length <= data.MaxSessions)
							{
								LicenseState state = ReadUsageRecord(type);
								StartCheckers(data, state, type);
								host.SetStatus(Actions.LicenseStatus.OK);
								host.SetHidStatus(Actions.LicenseStatus.OK);
								host.SetProperties(data.Attributes);
								host.SetLicenseMode(data.AllowOnline ? LicenseMode.Server : (data.IsFresh ? LicenseMode.Licensed : LicenseMode.Trial));
								host.SetDisplayMode(DisplayMode.None);
								host.SetLimit(data.MaxSessions);
								host.Executions = state.ExecutionCount;
								host.Instances = state.InstanceCount;
								host.Runtime = state.RuntimeLimit;
								host.GlobalTime = (int)state.GlobalTime;
								host.ExpirationDays = data.RenewDays;
								host.ExpirationDate = data.ExpiryDate;
								host.HardwareID = CompanyName;
								host.LicenseServer = data.Message;
								host.FloatingLicense = state.FloatingFlag;
								host.SetLicenseKeyText(UserName);
								return new LicenseInfo(this, Convert.ToBase64String(bytes));
							}
							mode = DisplayMode.Disabled;
						}
						host.SetDisplayMode(mode);
					}
				}
			}
			catch
			{
			}
			// Refusal.
			host.SetStatus(refusal);
			host.SetHidStatus(refusal);
			if (host.GetDisplayMode() == DisplayMode.None)
			{
				host.SetDisplayMode(DisplayMode.Invalid);
			}
			if (!activate && LicenseStartupHandler.Current == null)
			{
				LicenseStartupHandler.Current = new LicenseStartupHandler(data, type.Assembly);
				LicenseStartupHandler.Current.StartupTimer = new System.Threading.Timer(LicenseStartupHandler.Current.HandleStartup, null, 1000, Timeout.Infinite);
			}
			return null;
		}

		/// <summary>
		/// The licence handed to LoadLicenseFile (a file name) or to an activation (raw bytes).
		/// </summary>
		private static byte[] ReadSuppliedLicense(string licenseFile, byte[] licenseBytes)
		{
			if (licenseBytes != null)
			{
				return licenseBytes;
			}
			if (licenseFile != null && licenseFile.Length > 0)
			{
				return ReadAllBytes(licenseFile);
			}
			return null;
		}

		/// <summary>
		/// Reads the licence from the places HostApplication.ProcessKeyBytes saves it to, in the
		/// same order: the licence context, the licence file, then its temp copy.
		/// </summary>
		private static byte[] ReadStoredLicense(LicenseContext context)
		{
			try
			{
				string saved = context == null ? null : context.GetSavedLicenseKey(typeof(ILLicenseModule), null);
				if (saved != null && saved.Length > 0)
				{
					return Convert.FromBase64String(saved);
				}
			}
			catch
			{
			}
			string file = ComputeMd5Hex(ResourceStrings.KeyChecker.GetString(12844));
			try
			{
				string path = BuildLicensePath(file);
				if (File.Exists(path))
				{
					return ReadAllBytes(path);
				}
			}
			catch
			{
			}
			try
			{
				string path = BuildTempLicensePath(file);
				if (File.Exists(path))
				{
					return ReadAllBytes(path);
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Reads the usage record from each place the checkers write it to (the registry, the file
		/// beside the assembly, the common application data file) and keeps the one that has
		/// counted the most use (days, then launches), so an older copy put back in one place
		/// cannot roll the counters back. A place that is missing or does not decrypt is skipped;
		/// with none, a new record starts with the LicenseState defaults.
		/// </summary>
		private static LicenseState ReadUsageRecord(Type type)
		{
			LicenseState newest = null;
			try
			{
				RegistryKey hive = IsDesignModeActive() ? Registry.LocalMachine : Registry.CurrentUser;
				RegistryKey key = hive.OpenSubKey(LicenseKeys.ServerKey + CompanyName + ResourceStrings.KeyChecker.GetString(11360), false);
				if (key != null)
				{
					object text = key.GetValue(ResourceStrings.KeyChecker.GetString(11366));
					key.Close();
					newest = PickMostUsed(newest, (string)text);
				}
			}
			catch
			{
			}
			try
			{
				string assemblyPath = ResourceStrings.KeyChecker.GetAssemblyPath(type.Assembly);
				if (assemblyPath.Length > 0 && File.Exists(assemblyPath))
				{
					newest = PickMostUsed(newest, ReadSecureStringSafe(Path.GetDirectoryName(assemblyPath), UserName));
				}
			}
			catch
			{
			}
			try
			{
				string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + LicenseKeys.SessionKey + UserName;
				if (File.Exists(path))
				{
					newest = PickMostUsed(newest, Encoding.Unicode.GetString(ReadAllBytes(path)));
				}
			}
			catch
			{
			}
			return newest ?? new LicenseState();
		}

		/// <summary>
		/// Decrypts text as a usage record and returns it when it has counted more use than
		/// current; ties keep current, the earlier place.
		/// </summary>
		private static LicenseState PickMostUsed(LicenseState current, string text)
		{
			LicenseState candidate = new LicenseState();
			if (text == null || text.Length == 0 || !candidate.DecryptLicenseData(text, PublicKeyData, SignatureData))
			{
				return current;
			}
			if (current == null || candidate.RuntimeLimit > current.RuntimeLimit || (candidate.RuntimeLimit == current.RuntimeLimit && candidate.InstanceCount > current.InstanceCount))
			{
				return candidate;
			}
			return current;
		}

		/// <summary>
		/// Starts one checker per limit the licence sets: elapsed days against RenewDays and the
		/// expiry date (each replacing the one already running), and the launch count against
		/// TimeoutMinutes (once per process). With any limit set, the clock check runs as well.
		/// </summary>
		private static void StartCheckers(LicenseData data, LicenseState state, Type type)
		{
			if (data.HasExpired)
			{
				if (TrialDaysChecker.Instance != null)
				{
					TrialDaysChecker.Instance.StopTimer();
				}
				TrialDaysChecker.Instance = new TrialDaysChecker(data, state, type, PublicKeyData, SignatureData);
				TrialDaysChecker.Instance.maxCount = data.RetryLimit;
				TrialDaysChecker.Instance.timer = new System.Threading.Timer(TrialDaysChecker.Instance.OnTimerTick, null, 1000, 60000);
			}
			if (data.IsBlocked)
			{
				if (DateTimeChecker.Current != null)
				{
					DateTimeChecker.Current.StopTimer();
				}
				DateTimeChecker.Current = new DateTimeChecker(data, state, type, PublicKeyData, SignatureData);
				DateTimeChecker.Current.RetryAttempts = data.RetryLimit;
				DateTimeChecker.Current.MonitorTimer = new System.Threading.Timer(DateTimeChecker.Current.OnTimerTick, null, 1000, 60000);
			}
			if (data.IsRoaming && UsageCountChecker.Instance == null)
			{
				// One tick per launch, started by the first check of the process: it counts this
				// run and tests the limit.
				UsageCountChecker.Instance = new UsageCountChecker(data, state, type, PublicKeyData, SignatureData);
				UsageCountChecker.Instance.timer = new System.Threading.Timer(UsageCountChecker.Instance.OnTimerTick, null, 1000, Timeout.Infinite);
			}
			if (!data.IsFresh && checkTimer == null)
			{
				lastCheck = DateTime.Now;
				checkTimer = new System.Timers.Timer(5000);
				checkTimer.Elapsed += OnClockCheckTimer;
				checkTimer.Enabled = true;
			}
		}
	}
}
