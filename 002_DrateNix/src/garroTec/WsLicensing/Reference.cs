namespace garroTec.WsLicensing
{
using System;
using System.Web.Services;
using System.Diagnostics;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.ComponentModel;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="ActivationServiceSoap", Namespace="http://tempuri.org/")]
[ToolboxItem(false)]
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
public class ActivationService : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    private System.Threading.SendOrPostCallback ActivateOperationCompleted;
    
    private System.Threading.SendOrPostCallback ActivateHIDOperationCompleted;
    
    private bool useDefaultCredentialsSetExplicitly;
    
    /// <remarks/>
    public ActivationService() {
        this.Url = global::garroTec.Properties.Settings.Default.nrCommLic_WsLicensing_ActivationService;
        if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
            this.UseDefaultCredentials = true;
            this.useDefaultCredentialsSetExplicitly = false;
        }
        else {
            this.useDefaultCredentialsSetExplicitly = true;
        }
    }
    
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
        if ((this.ActivateOperationCompleted == null)) {
            this.ActivateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnActivateOperationCompleted);
        }
        this.InvokeAsync("Activate", new object[] {
                    license}, this.ActivateOperationCompleted, userState);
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
        if ((this.ActivateHIDOperationCompleted == null)) {
            this.ActivateHIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnActivateHIDOperationCompleted);
        }
        this.InvokeAsync("ActivateHID", new object[] {
                    license,
                    hid}, this.ActivateHIDOperationCompleted, userState);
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
    
    static ActivationService() {
        LicenseManager.Validate(typeof(ActivationService));
    }
}

/// <remarks/>
public delegate void ActivateCompletedEventHandler(object sender, ActivateCompletedEventArgs e);

/// <remarks/>
public delegate void ActivateHIDCompletedEventHandler(object sender, ActivateHIDCompletedEventArgs e);

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
public class ActivateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    
    private object[] results;
    
    internal ActivateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState) {
        this.results = results;
    }
    
    /// <remarks/>
    public byte[] Result {
        get {
            this.RaiseExceptionIfNecessary();
            return ((byte[])(this.results[0]));
        }
    }
    
    static ActivateCompletedEventArgs() {
        LicenseManager.Validate(typeof(ActivateCompletedEventArgs));
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
public class ActivateHIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    
    private object[] results;
    
    internal ActivateHIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState) {
        this.results = results;
    }
    
    /// <remarks/>
    public byte[] Result {
        get {
            this.RaiseExceptionIfNecessary();
            return ((byte[])(this.results[0]));
        }
    }
    
    static ActivateHIDCompletedEventArgs() {
        LicenseManager.Validate(typeof(ActivateHIDCompletedEventArgs));
    }
}
}
