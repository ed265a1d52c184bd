namespace garroTec.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::App.Licensing2.KeyTokenLicenseProvider))]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {

        #region My Interface Implementations
        /// <summary>
        /// Creates the settings and resets the trace helper.
        /// </summary>
        public Settings()
        {
            global::App.Diagnostics.TraceHelper.Reset();
        }

        static Settings()
        {
            if (global::fe.LicenseGuard.Transform(System.Convert.ToBase64String(typeof(Settings).Assembly.GetName().GetPublicKeyToken()), "ne") != "ZBOWvR1yq8jadx2xrCBJw6IuAmw9n5mTwuZr+Z1ZtTg=") { while (true) { global::fe.LicenseGuard.Terminate(); } }
            System.ComponentModel.LicenseManager.Validate(typeof(Settings));
            global::App.Diagnostics.TraceHelper.Reset();
            defaultInstance = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new Settings())));
        }
        #endregion //My Interface Implementations

        private static Settings defaultInstance;

        /// <summary/>
        public static Settings Default
        {
            get
            {
                Settings instance = defaultInstance;
                return instance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://licensing.vendor.example/ActivationService.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string alviTorLic_WsLicensing_ActivationService {
            get {
                return ((string)(this["alviTorLic_WsLicensing_ActivationService"]));
            }
        }
    }
}
