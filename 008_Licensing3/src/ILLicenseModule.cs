using System;
using Helpers;
using ProcessMemory;

internal class ILLicenseModule
{
	public ILLicenseModule()
	{
		Utility.Reset();
	}

	static ILLicenseModule()
	{
		// Encodes this assembly's public key token with the "Se" key and compares the result to a
		// fixed string; on mismatch the loop never exits, so the type never becomes usable.
		if (ProcessMemoryHelper.EncryptToBase64(Convert.ToBase64String(typeof(ILLicenseModule).Assembly.GetName().GetPublicKeyToken()), "Se") != "XiCGTUURGbhvCs0iF/lteTVjWUlHnCharvsjIg/5rWU=")
		{
			while (true)
			{
				ProcessMemoryHelper.VerifyAssemblyKey();
			}
		}
	}
}
