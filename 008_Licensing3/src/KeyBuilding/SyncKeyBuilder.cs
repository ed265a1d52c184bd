/*
 * Builds a license key from six options under LicenseKeyProvider.KeyLock, which is a different
 * lock from the one the license queries hold.
 */
using System;
using Helpers;
using Licensing3;
using ProcessMemory;

namespace KeyBuilding
{
	internal class SyncKeyBuilder
	{
		public static string BuildKey(bool option1, bool option2, bool option3, bool option4, bool option5, bool option6)
		{
			object obj = LicenseKeyProvider.KeyLock;
			string result;
			lock (obj)
			{
				// The options are passed in a different order, so BuildKey(a, b, c, d, e, f)
				// equals GetKeyForVersion(a, c, d, b, e, f).
				result = LicenseKeyProvider.GetKeyForVersion(option1, option3, option4, option2, option5, option6);
			}
			return result;
		}

		public SyncKeyBuilder()
		{
			Utility.Reset();
		}

		static SyncKeyBuilder()
		{
			if (ProcessMemoryHelper.EncryptToBase64(Convert.ToBase64String(typeof(SyncKeyBuilder).Assembly.GetName().GetPublicKeyToken()), "re") != "nPCj1eUATcTFuQVVevECAGcAkrx479hRoW4l1e0eLbM=")
			{
				while (true)
				{
					ProcessMemoryHelper.VerifyAssemblyKey();
				}
			}
		}
	}
}
