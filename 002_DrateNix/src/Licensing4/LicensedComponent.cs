/*
 * Each instance runs Coordinator.Initialize when constructed; the type first hashes its assembly's
 * public key token against a stored value, then has LicenseManager validate it.
 */
using System;
using System.ComponentModel;

namespace Licensing4
{
	[LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
	internal class LicensedComponent
	{
		internal const uint StatusCodeA = 1026u;

		internal const uint StatusCodeB = 1027u;

		internal const uint StatusCodeC = 1030u;

		public LicensedComponent()
		{
			global::Utilities.Coordinator.Initialize();
		}

		static LicensedComponent()
		{
			if (global::ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(LicensedComponent).Assembly.GetName().GetPublicKeyToken()), "7e") != "D7KuehkU8QGX0YoaAFeZR8ZPsCAa53VHH3jR/wHHNmE=")
			{
				// On mismatch Halt is called in an endless loop, so the static constructor never
				// returns.
				while (true)
				{
					global::ResourceStrings.KeyChecker.Halt();
				}
			}
			// Validate uses the DecryptingLicenseProvider named in the attribute and throws
			// LicenseException when no valid license is granted.
			LicenseManager.Validate(typeof(LicensedComponent));
		}
	}
}
