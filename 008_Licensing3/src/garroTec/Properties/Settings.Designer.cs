using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using Helpers;
using Licensing3;
using ProcessMemory;

namespace garroTec.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
	[LicenseProvider(typeof(LicenseKeyProvider))]
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance;

		public static Settings Default => defaultInstance;

		[DebuggerNonUserCode]
		[DefaultSettingValue("http://licensing.vendor.example/ActivationService.asmx")]
		[ApplicationScopedSetting]
		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		public string alviTorLic_WsLicensing_ActivationService
		{
			get
			{
				return (string)this["alviTorLic_WsLicensing_ActivationService"];
			}
		}

		public Settings()
		{
			Utility.Reset();
		}

		static Settings()
		{
			if (ProcessMemoryHelper.EncryptToBase64(Convert.ToBase64String(typeof(Settings).Assembly.GetName().GetPublicKeyToken()), "Ye") != "RZszr7yieLqnhlivR676Ei2IsbK7F8YNboXBsSawr24=")
			{
				while (true)
				{
					ProcessMemoryHelper.VerifyAssemblyKey();
				}
			}
			LicenseManager.Validate(typeof(Settings));
			Utility.Reset();
			defaultInstance = (Settings)(object)ApplicationSettingsBase.Synchronized((ApplicationSettingsBase)new Settings());
		}
	}
}
