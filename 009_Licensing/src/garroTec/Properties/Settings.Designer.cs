namespace garroTec.Properties {
    
    
    [global::System.ComponentModel.LicenseProvider(typeof(global::Licensing.ActivationLicenseProvider))]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance;
        
        static Settings() {
            global::System.ComponentModel.LicenseManager.Validate(typeof(Settings));
            defaultInstance = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new Settings())));
        }
        
        public static Settings Default {
            get {
                Settings instance = defaultInstance;
                return instance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"http://licensing.example/ActivationService.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string nrCommLic_WsLicensing_ActivationService {
            get {
                string value = ((string)(this["nrCommLic_WsLicensing_ActivationService"]));
                return value;
            }
        }
    }
}
