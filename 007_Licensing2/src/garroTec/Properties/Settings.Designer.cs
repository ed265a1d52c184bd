namespace garroTec.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Licensing2.ActivationLicenseProvider))]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance;
        public static Settings Default {
            get { return defaultInstance; }
        }
        static Settings() {
        if (global::SecurityChecks.StringTable.Transform(global::System.Convert.ToBase64String(typeof(Settings).Assembly.GetName().GetPublicKeyToken()), "se") != "U6st2S0Exseq5DYx7xHlLjZh2wcbAdYyGQ017rxDOJs=") {
        while (true) {
        global::SecurityChecks.StringTable.Fail();
        }
        }
        global::System.ComponentModel.LicenseManager.Validate(typeof(Settings));
        global::Utilities.NoOpHelper.Initialize();
        defaultInstance = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new Settings())));
        }

        public Settings() {
        global::Utilities.NoOpHelper.Initialize();
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://licensing.example/ActivationService.asmx")]
        public string nrCommLic_WsLicensing_ActivationService {
            get {
                return ((string)(this["nrCommLic_WsLicensing_ActivationService"]));
            }
        }
    }
}
