/*
 * Declares an attribute with no data for classes and structs, allowed once per target and not
 * inherited.
 */
using System;
using Helpers;
using ProcessMemory;

namespace Markers
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
	internal sealed class MarkerAttribute : Attribute
	{
		public MarkerAttribute() : base()
		{
			Utility.Reset();
		}

		static MarkerAttribute()
		{
			// Same public key token check as the other types, with its own key string and expected
			// value.
			if (ProcessMemoryHelper.EncryptToBase64(Convert.ToBase64String(typeof(MarkerAttribute).Assembly.GetName().GetPublicKeyToken()), "0e") != "ZAdTh9ZQUeu3ayKHTyV2HyoCTwhrYLe2SH7x4RQrSNQ=")
			{
				while (true)
				{
					ProcessMemoryHelper.VerifyAssemblyKey();
				}
			}
		}
	}
}
