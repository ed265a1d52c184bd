namespace garroTec.WsLicensing {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    [System.ComponentModel.LicenseProviderAttribute(typeof(App.Licensing.KeyLicenseProvider))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ActivationServiceSoap", Namespace="http://tempuri.org/")]
    [System.ComponentModel.ToolboxItem(false)]
    public class ActivationService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback activateOperationCompleted;

        private System.Threading.SendOrPostCallback activateHIDOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        static ActivationService() {
            if (oe.LicenseValidator.Poe(System.Convert.ToBase64String(typeof(ActivationService).Assembly.GetName().GetPublicKeyToken()), "xe") != "FLDGWwZJCNnynhLZgqJVSu0mnaOoyfyRXtL2VFGGszE=") {
                while (true) {
                    oe.LicenseValidator.ce4DmfsmSrOT856tDgfrkMb();
                }
            }
            System.ComponentModel.LicenseManager.Validate(typeof(ActivationService));
        }

        /// <remarks/>
        public ActivationService() {
            Common.Helpers.Execute();
            this.Url = global::garroTec.Properties.Settings.Default.nrCommLic_WsLicensing_ActivationService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event ActivateCompletedEventHandler ActivateCompleted;
        
        /// <remarks/>
        public event ActivateHIDCompletedEventHandler ActivateHIDCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Activate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] Activate([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] license) {
            object[] results = this.Invoke("Activate", new object[] {
                        license});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void ActivateAsync(byte[] license) {
            this.ActivateAsync(license, null);
        }
        
        /// <remarks/>
        public void ActivateAsync(byte[] license, object userState) {
            if ((this.activateOperationCompleted == null)) {
                this.activateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnActivateOperationCompleted);
            }
            this.InvokeAsync("Activate", new object[] {
                        license}, this.activateOperationCompleted, userState);
        }
        
        private void OnActivateOperationCompleted(object arg) {
            if ((this.ActivateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ActivateCompleted(this, new ActivateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ActivateHID", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] ActivateHID([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] license, string hid) {
            object[] results = this.Invoke("ActivateHID", new object[] {
                        license,
                        hid});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void ActivateHIDAsync(byte[] license, string hid) {
            this.ActivateHIDAsync(license, hid, null);
        }
        
        /// <remarks/>
        public void ActivateHIDAsync(byte[] license, string hid, object userState) {
            if ((this.activateHIDOperationCompleted == null)) {
                this.activateHIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnActivateHIDOperationCompleted);
            }
            this.InvokeAsync("ActivateHID", new object[] {
                        license,
                        hid}, this.activateHIDOperationCompleted, userState);
        }
        
        private void OnActivateHIDOperationCompleted(object arg) {
            if ((this.ActivateHIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ActivateHIDCompleted(this, new ActivateHIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    [System.ComponentModel.LicenseProviderAttribute(typeof(App.Licensing.KeyLicenseProvider))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ActivateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;

        static ActivateCompletedEventArgs() {
            if (oe.LicenseValidator.Poe(System.Convert.ToBase64String(typeof(ActivateCompletedEventArgs).Assembly.GetName().GetPublicKeyToken()), "Re") != "wLoN56d8bAj56qL+lGHs+kk+JQ0n+mgoSIGThUvaCDU=") {
                while (true) {
                    oe.LicenseValidator.ce4DmfsmSrOT856tDgfrkMb();
                }
            }
            System.ComponentModel.LicenseManager.Validate(typeof(ActivateCompletedEventArgs));
        }

        internal ActivateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            Common.Helpers.Execute();
            this.results = results;
        }
        
        /// <remarks/>
        public byte[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[0]));
            }
        }
    }
}
