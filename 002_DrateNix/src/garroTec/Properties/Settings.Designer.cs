namespace garroTec.Properties
{
    /// <summary>
    /// Class Settings.
    /// Implements the <see cref="global::System.Configuration.ApplicationSettingsBase" />
    /// </summary>
    /// <seealso cref="global::System.Configuration.ApplicationSettingsBase" />
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    [global::System.ComponentModel.LicenseProvider(typeof(global::Licensing.DecryptingLicenseProvider))]
    internal sealed class Settings
        : System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// The default instance
        /// </summary>
        static Settings defaultInstance;

        /// <summary>
        /// Gets the default.
        /// </summary>
        /// <value>The default.</value>
        public static Settings Default => defaultInstance;
        /// <summary>
        /// Gets the URL Web URL.
        /// </summary>
        /// <value>The URL.</value>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://licensing.example/ActivationService.asmx")]
        public string nrCommLic_WsLicensing_ActivationService => ((string)(this["nrCommLic_WsLicensing_ActivationService"]));

        /// <summary>
        /// Initializes a new instance of the <see cref="Settings" /> class.
        /// </summary>
        public Settings() => global::Utilities.Coordinator.Initialize();

        /// <summary>
        /// Initializes static members of the <see cref="Settings" /> class.
        /// </summary>
        static Settings()
        {
            if (global::ResourceStrings.KeyChecker.ComputeHash(global::System.Convert.ToBase64String(typeof(Settings).Assembly.GetName().GetPublicKeyToken()), "P5e") != "v2T5IfySkxhgTkGC3rGZeCYp0dMRMicegJ3aB2eBAW8=") { while (true) { global::ResourceStrings.KeyChecker.Halt(); } }
            global::System.ComponentModel.LicenseManager.Validate(typeof(Settings));
            global::Utilities.Coordinator.Initialize();
            defaultInstance = (Settings)global::System.Configuration.SettingsBase.Synchronized(new Settings());
        }
    }
}
