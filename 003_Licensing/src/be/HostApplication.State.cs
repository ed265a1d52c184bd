using System;
using System.Collections;

namespace be
{
	/// <summary>
	/// The licence status that the runtime reports and NagDialog reads. GetInstance returns the one
	/// instance; GetLicenseCore and the checkers write into it, and every value stays as last set.
	/// </summary>
	internal partial class HostApplication : Ue.IEventSink
	{
		internal delegate void ExpiredHandler();

		internal delegate void RefreshedHandler();

		/// <summary>
		/// Before any setter runs, modes read as None, counts as zero and flags as false.
		/// licenseKeyText starts empty rather than null.
		/// </summary>
		private b.LicenseMode licenseMode;
		private a.DisplayMode displayMode;
		private a.DisplayMode trialStatus;
		private a.DisplayMode licensedStatus;
		private Actions.LicenseStatus status;
		private Actions.LicenseStatus hidStatus;
		/// <summary>
		/// SetProperties stores the given reference without copying, so the caller's Hashtable is
		/// shared. If null is stored, GetProperties returns null.
		/// </summary>
		private Hashtable properties = new Hashtable();
		private string licenseKeyText = "";
		/// <summary>
		/// limit, serverLimit and webLimit are separate. ApplyServerLimit and ApplyWebLimit never
		/// change what GetLimitValue returns.
		/// </summary>
		private int limit;
		private int serverLimit;
		private int webLimit;
		private int elapsedDays;
		private int runCount;
		private int counter;
		private int runtimeValue;
		private int attemptCount;
		private bool active, valid, inactive, revoked, trial, offline, strict, network;
		private bool locked, disposed, secure, debug, isChecked, audit, enabled, sync;

		/// <summary>
		/// These auto-properties are separate from the fields above. For example, Runtime is
		/// unrelated to runtimeValue, which SetRuntimeValue writes.
		/// </summary>
		public int Executions { get; set; }
		public int Instances { get; set; }
		public int Runtime { get; set; }
		public int GlobalTime { get; set; }
		public int ExpirationDays { get; set; }
		public DateTime ExpirationDate { get; set; }
		public string HardwareID { get; set; }
		public string LicenseServer { get; set; }
		public bool FloatingLicense { get; set; }

		public b.LicenseMode GetLicenseMode() { return licenseMode; }
		public void SetLicenseMode(b.LicenseMode mode) { licenseMode = mode; }
		public a.DisplayMode GetDisplayMode() { return displayMode; }
		public void SetDisplayMode(a.DisplayMode mode) { displayMode = mode; }
		/// <summary>
		/// trialStatus and licensedStatus have no getters. GetDisplayMode returns only displayMode.
		/// </summary>
		public void SetTrialStatus(a.DisplayMode mode) { trialStatus = mode; }
		public void SetLicensedStatus(a.DisplayMode mode) { licensedStatus = mode; }

		public Actions.LicenseStatus GetStatus() { return status; }
		public void SetStatus(Actions.LicenseStatus value) { status = value; }
		/// <summary>
		/// hidStatus is separate from status, so setting one leaves GetStatus or GetHidStatus of
		/// the other unchanged.
		/// </summary>
		public Actions.LicenseStatus GetHidStatus() { return hidStatus; }
		public void SetHidStatus(Actions.LicenseStatus value) { hidStatus = value; }

		/// <summary>
		/// The attribute pairs of the current licence (Title, Name, Email, ...).
		/// </summary>
		public Hashtable GetProperties() { return properties; }
		public void SetProperties(Hashtable value) { properties = value; }

		public int GetLimitValue() { return limit; }
		public void SetLimit(int value) { limit = value; }
		public void ApplyServerLimit(int value) { serverLimit = value; }
		public void ApplyWebLimit(int value) { webLimit = value; }
		public void SetElapsedDays(int value) { elapsedDays = value; }
		public void SetRunCount(int value) { runCount = value; }
		public void SetCounter(int value) { counter = value; }
		public void SetRuntimeValue(int value) { runtimeValue = value; }
		public void SetAttemptCount(int value) { attemptCount = value; }
		public void SetLicenseKeyText(string value) { licenseKeyText = value; }

		public void SetActive(bool value) { active = value; }
		public void SetValid(bool value) { valid = value; }
		public void SetInactive(bool value) { inactive = value; }
		public void SetRevoked(bool value) { revoked = value; }
		public void SetTrial(bool value) { trial = value; }
		public void SetOffline(bool value) { offline = value; }
		public void SetStrict(bool value) { strict = value; }
		public void SetNetwork(bool value) { network = value; }
		public void SetLocked(bool value) { locked = value; }
		public void SetDisposed(bool value) { disposed = value; }
		public void SetSecure(bool value) { secure = value; }
		public void SetDebug(bool value) { debug = value; }
		public void SetChecked(bool value) { isChecked = value; }
		public void SetAudit(bool value) { audit = value; }
		public void SetEnabled(bool value) { enabled = value; }
		public void SetSync(bool value) { sync = value; }
	}
}
