/*
 * Initialises the provider's shared static state once, but first compares a hash of the assembly's
 * Base64-encoded public key token with a fixed value. On a mismatch it loops on Halt and never
 * assigns any field.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace Licensing
{
	internal partial class DecryptingLicenseProvider : LicenseProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		static DecryptingLicenseProvider()
		{
			// The token is read from this type's own assembly, so signing it with a different key
			// changes the hashed input.
			if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(DecryptingLicenseProvider).Assembly.GetName().GetPublicKeyToken()), "Le") != "6Abv00slAe0NZjJRe0qiQwnnknbdxQ/EPJcbSb+cubk=")
			{
				// The loop has no exit, so the constructor never completes even if Halt returns.
				for (;;)
				{
					ResourceStrings.KeyChecker.Halt();
				}
			}

			LicenseLock = new object();
			SyncRoot = new object();
			valueCache = new SortedList();
			keyCache = new SortedList();
			isLicensed2 = false;
			isChecked = false;
			ProductKey = new byte[0];

			// These buffers start zero-filled at fixed lengths, unlike the empty arrays beside
			// them.
			PublicKeyData = new byte[32];
			SignatureData = new byte[16];

			// From here every flag starts false and every string empty; entryPathCache alone
			// starts null.
			LicenseKey2 = "";
			hashBytes2 = new byte[0];
			entryPathCache = null;
			UserName = "";
			CompanyName = "";
			productName = "";
			isTrial = false;
			trialKey = "";
			isActivated2 = false;
			activationCode = "";
			isOffline = false;
			offlineToken = "";
			isRegistered2 = false;
			registrationId = "";
			isExpired2 = false;
			expiryNote = "";
			isBlocked = false;
			blockReason = "";
			isVerified = false;
			verifyToken = "";
			isPrivileged = false;
			contactEmail = "";
			isEnabled2 = false;
		}
	}
}
