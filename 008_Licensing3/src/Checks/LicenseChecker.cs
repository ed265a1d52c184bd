/*
 * Runs license queries and key checks through LicenseKeyProvider.GetLicenseCore and records the
 * outcome on the shared license state. Each query holds LicenseKeyProvider.LicenseLock while it
 * clears licenseResult, calls GetLicenseCore with this type, marks the primary, secondary and
 * tertiary licenses through LicenseStatus.GetLicense and reads licenseResult back. GetLicense
 * takes the same lock again, which works because Monitor locks are re-entrant.
 */
using System;
using De;
using Helpers;
using LicenseState;
using Licensing3;
using ProcessMemory;

namespace Checks
{
	internal class LicenseChecker
	{
		/// <summary>
		/// Cleared before each query and read after GetLicenseCore returns. Holding LicenseLock
		/// across the reset, the call and the read stops other lock holders from changing it in
		/// between.
		/// </summary>
		internal static string licenseResult;

		/// <summary>
		/// Both message helpers show a stored message and return false, so a caller can return
		/// their result directly as a failed check.
		/// </summary>
		public static bool ShowMessageAndFail()
		{
			LicenseKeyProvider.ShowMessage(ProcessMemoryHelper.LoadDecryptedString(13678));
			return false;
		}

		public static bool ShowMessageAndDeny()
		{
			LicenseKeyProvider.ShowMessage(ProcessMemoryHelper.LoadDecryptedString(13810));
			return false;
		}

		public static string GetLicenseResult()
		{
			object obj = LicenseKeyProvider.LicenseLock;
			string result;
			lock (obj)
			{
				LicenseChecker.licenseResult = "";
				new LicenseKeyProvider().GetLicenseCore(null, typeof(LicenseChecker), null, true, false, true, false, "", "", null, false, false, false);
				LicenseStatus.GetLicense().set_PrimaryLicense(ActionKind.Queried);
				LicenseStatus.GetLicense().set_SecondaryLicense(ActionKind.Queried);
				LicenseStatus.GetLicense().set_TertiaryLicense(ActionKind.Queried);
				result = LicenseChecker.licenseResult;
			}
			return result;
		}

		public static string GetLicenseResultFor(bool option1, bool option2, bool option3, bool option4, bool option5, bool option6)
		{
			object obj = LicenseKeyProvider.LicenseLock;
			string result;
			lock (obj)
			{
				LicenseChecker.licenseResult = "";
				// Same as GetLicenseResult, except that the key comes from GetKeyForVersion with
				// the six options in the order given.
				new LicenseKeyProvider().GetLicenseCore(null, typeof(LicenseChecker), null, true, false, true, false, LicenseKeyProvider.GetKeyForVersion(option1, option2, option3, option4, option5, option6), "", null, false, false, false);
				LicenseStatus.GetLicense().set_PrimaryLicense(ActionKind.Queried);
				LicenseStatus.GetLicense().set_SecondaryLicense(ActionKind.Queried);
				LicenseStatus.GetLicense().set_TertiaryLicense(ActionKind.Queried);
				result = LicenseChecker.licenseResult;
			}
			return result;
		}

		public static bool ValidateKey(string e)
		{
			object obj = LicenseKeyProvider.LicenseLock;
			bool result;
			lock (obj)
			{
				// Here the caller's key is passed and the sixth and seventh flags are swapped.
				// Only a non-null result marks the licenses Validated; a null result returns false
				// and leaves the state as it was.
				bool flag = new LicenseKeyProvider().GetLicenseCore(null, typeof(LicenseChecker), null, true, false, false, true, e, "", null, false, false, false) != null;
				if (flag)
				{
					LicenseStatus.GetLicense().set_PrimaryLicense(ActionKind.Validated);
					LicenseStatus.GetLicense().set_SecondaryLicense(ActionKind.Validated);
					LicenseStatus.GetLicense().set_TertiaryLicense(ActionKind.Validated);
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		public LicenseChecker() : base()
		{
			Utility.Reset();
		}

		static LicenseChecker()
		{
			// Type initialization continues only if the Base64 public key token, passed through
			// EncryptToBase64 with this type's key string, equals the fixed value; otherwise
			// VerifyAssemblyKey is called in a loop with no break.
			if (ProcessMemoryHelper.EncryptToBase64(Convert.ToBase64String(typeof(LicenseChecker).Assembly.GetName().GetPublicKeyToken()), "Ke") != "IW0mG8+3lkemhS+2uYEFzftsb1TOKD4RhhGPjZzkrpo=")
			{
				while (true)
				{
					ProcessMemoryHelper.VerifyAssemblyKey();
				}
			}
			Utility.Reset();
			LicenseChecker.licenseResult = "";
		}
	}
}
