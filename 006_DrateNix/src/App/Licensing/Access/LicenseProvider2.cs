using App.Licensing;

namespace App.Licensing.Access
{
	internal static class LicenseProvider2
	{
		/// <summary>
		/// Each call asks the default LicenseHost for its host.
		/// </summary>
		public static	LicenseManager2		GetLicense(){return OEe.LicenseHost.Default.GetHost();}

		public static	OKe.ActivationRecord		GetActiveRecord(){return OEe.LicenseHost.Default.GetHost().GetPrimaryRecord();}
	}
}
