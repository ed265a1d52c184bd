using System;

namespace Ue
{
	/// <summary>
	/// The status holder that the licensing runtime reports into (be.HostApplication); the
	/// DecryptingLicenseProvider wrappers call it through this interface.
	/// </summary>
	internal interface IEventSink
	{
		/// <summary>
		/// Only plain get and set are required, so an implementation may store these independently
		/// of the Set methods below.
		/// </summary>
		int Executions { get; set; }
		int Instances { get; set; }
		int Runtime { get; set; }
		int GlobalTime { get; set; }
		int ExpirationDays { get; set; }
		DateTime ExpirationDate { get; set; }
		string HardwareID { get; set; }
		string LicenseServer { get; set; }
		bool FloatingLicense { get; set; }

		/// <summary>
		/// Only the license mode, display mode and status can be read back through this interface.
		/// SetStatus, SetHidStatus and the limit methods of HostApplication are unreachable from
		/// it.
		/// </summary>
		b.LicenseMode GetLicenseMode();
		void SetLicenseMode(b.LicenseMode mode);
		a.DisplayMode GetDisplayMode();
		void SetDisplayMode(a.DisplayMode mode);
		void SetTrialStatus(a.DisplayMode mode);
		void SetLicensedStatus(a.DisplayMode mode);
		Actions.LicenseStatus GetStatus();

		void SetActive(bool value);
		void SetValid(bool value);
		void SetInactive(bool value);
		void SetRevoked(bool value);
		void SetTrial(bool value);
		void SetOffline(bool value);
		void SetStrict(bool value);
		void SetNetwork(bool value);
		void SetLocked(bool value);
		void SetDisposed(bool value);
		void SetSecure(bool value);
		void SetDebug(bool value);
		void SetChecked(bool value);
		void SetAudit(bool value);
		void SetEnabled(bool value);
		void SetSync(bool value);
		void SetCounter(int value);
		void SetLimit(int value);
		void SetRuntimeValue(int value);
		void SetAttemptCount(int value);
		void SetLicenseKeyText(string value);
	}
}
