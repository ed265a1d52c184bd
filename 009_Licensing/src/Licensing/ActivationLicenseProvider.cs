/*
 * Static initialization first compares a hash of the assembly's public key token with a fixed
 * string and, on mismatch, calls KeyVerifier.Halt in an endless loop so the constructor never
 * returns. Only when they match does it create the shared lock objects and sorted tables, set the
 * cipher key and IV, and clear the cached strings.
 */
using StringResources;
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Licensing
{
	internal partial class ActivationLicenseProvider : LicenseProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		static ActivationLicenseProvider()
		{
			// The token bytes are Base64-encoded before KeyVerifier.ComputeHash is applied with
			// the second argument, so the check compares two strings.
			if (KeyVerifier.ComputeHash(Convert.ToBase64String(typeof(ActivationLicenseProvider).Assembly.GetName().GetPublicKeyToken()), "7e") != "D7KuehkU8QGX0YoaAFeZR8ZPsCAa53VHH3jR/wHHNmE=")
			{
				// The loop keeps the type from finishing initialization even if Halt returns.
				while (true)
				{
					KeyVerifier.Halt();
				}
			}

			SyncRoot = new object();
			HashSyncRoot = new object();
			ResultTable = new SortedList();
			LicenseTable = new SortedList();
			licenseRequested = false;
			staticInitialized = false;
			CachedKeyBytes = new byte[0];

			// placeholder key material
			byte[] key = new byte[32];
			CipherKey = key;

			// placeholder initialization vector
			byte[] iv = new byte[16];
			CipherIv = iv;

			KeyPrefix = "";
			CachedHash = new byte[0];
			cachedAppPath = null;
			HardwareKey = "";
			SystemKey = "";
			// Each cached string from here on starts empty and is paired with its own ...Done flag
			// set to false.
			CachedFirstWmiSerial = "";
			firstWmiSerialDone = false;
			CachedCombinedWmiIds = "";
			combinedWmiIdsDone = false;
			CachedMacFromWmi = "";
			macFromWmiDone = false;
			CachedPrimaryMac = "";
			primaryMacDone = false;
			CachedCompositeWmiId = "";
			compositeWmiIdDone = false;
			CachedSystemUuid = "";
			systemUuidDone = false;
			CachedAdapterMac = "";
			adapterMacDone = false;
			CachedConfigMac = "";
			configMacDone = false;
			CachedDiskDeviceId = "";
			diskDeviceIdDone = false;
		}
	}
}
