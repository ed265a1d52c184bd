using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using ProcessMemory;

namespace Licensing3
{
	internal partial class LicenseKeyProvider : LicenseProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		static LicenseKeyProvider()
		{
			// The assembly's public key token is encoded and compared with a fixed value, so a
			// rebuild signed with any other key fails here.
			if (ProcessMemoryHelper.EncryptToBase64(Convert.ToBase64String(typeof(LicenseKeyProvider).Assembly.GetName().GetPublicKeyToken()), "Le") != "6Abv00slAe0NZjJRe0qiQwnnknbdxQ/EPJcbSb+cubk=")
			{
				// On a mismatch this loop never exits, so the type never finishes initializing and
				// none of the state below is set.
				for (;;)
				{
					ProcessMemoryHelper.VerifyAssemblyKey();
				}
			}

			LicenseLock = new object();
			KeyLock = new object();
			valueTable = new SortedList();
			keyTable = new SortedList();
			initialized = false;
			isInitialized = false;
			KeyMaterial = new byte[0];

			LicenseBlob = new byte[32];
			SignatureBlob = new byte[16];

			KeyPrefix = "";
			protectedData = new byte[0];
			cachedEntryPath = null;
			LicenseKey2 = "";
			ProductVersion = "";
			// Each cached serial starts empty, with its flag false to mark it as not yet read.
			biosSerial = "";
			biosSerialRead = false;
			cachedTextB = "";
			cachedFlagB = false;
			baseBoardSerial = "";
			baseBoardSerialRead = false;
			cachedTextD = "";
			cachedFlagD = false;
			cachedTextE = "";
			cachedFlagE = false;
			cachedTextF = "";
			cachedFlagF = false;
			cachedTextG = "";
			cachedFlagG = false;
			cachedTextH = "";
			cachedFlagH = false;
			cachedTextI = "";
			cachedFlagI = false;
		}
	}
}
