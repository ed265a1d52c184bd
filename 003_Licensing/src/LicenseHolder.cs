/// <summary>
/// Holds no members; its static constructor runs the same public key token hash check and
/// LicenseManager.Validate call as the other classes, with an endless Halt loop on a mismatch.
/// </summary>
[global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
internal class LicenseHolder
{
	static LicenseHolder()
	{
		if (global::ResourceStrings.KeyChecker.ComputeHash(global::System.Convert.ToBase64String(typeof(LicenseHolder).Assembly.GetName().GetPublicKeyToken()), "xe") != "FLDGWwZJCNnynhLZgqJVSu0mnaOoyfyRXtL2VFGGszE=")
		{
			for (; ; )
			{
				global::ResourceStrings.KeyChecker.Halt();
			}
		}
		global::System.ComponentModel.LicenseManager.Validate(typeof(LicenseHolder));
	}
}
