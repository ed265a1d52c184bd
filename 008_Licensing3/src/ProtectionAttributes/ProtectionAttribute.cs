/*
 * Declares a repeatable, non-inherited attribute for most kinds of code element. It carries three
 * on/off settings that are read and changed through paired get and set methods. Its static
 * constructor makes the same public key token check as the other types.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Helpers;
using ProcessMemory;

namespace ProtectionAttributes
{
	[ComVisible(true)]
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
	internal sealed class ProtectionAttribute : Attribute
	{
		private bool enabled;

		private bool verbose;

		private bool strict;

		[SpecialName]
		public bool GetEnabled()
		{
			return this.enabled;
		}

		[SpecialName]
		public void SetEnabled(bool e)
		{
			this.enabled = e;
		}

		[SpecialName]
		public bool GetVerbose()
		{
			return this.verbose;
		}

		[SpecialName]
		public void SetVerbose(bool e)
		{
			this.verbose = e;
		}

		[SpecialName]
		public bool GetStrict()
		{
			return this.strict;
		}

		[SpecialName]
		public void SetStrict(bool e)
		{
			this.strict = e;
		}

		public ProtectionAttribute() : base()
		{
			Utility.Reset();
			// A new instance has all three settings on until a setter turns one off.
			this.enabled = true;
			this.verbose = true;
			this.strict = true;
		}

		static ProtectionAttribute()
		{
			// Each type checks its own pair of key string and expected value, so changing the
			// signing key requires every pair to match again.
			if (ProcessMemoryHelper.EncryptToBase64(Convert.ToBase64String(typeof(ProtectionAttribute).Assembly.GetName().GetPublicKeyToken()), "Be") != "LJ8tD2JFzcZ6XGkf/VcfEGDjhu7CFVhQ6ZfRgrCykl8=")
			{
				while (true)
				{
					ProcessMemoryHelper.VerifyAssemblyKey();
				}
			}
		}
	}
}
