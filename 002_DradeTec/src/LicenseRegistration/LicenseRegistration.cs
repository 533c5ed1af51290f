namespace DradeTec.LicenseRegistration {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LicenseRegistrationSoap", Namespace="http://licensing.example/LicensingService/")]
    internal class LicenseRegistration : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetRuntimeLicenseOperationCompleted;
        
        private System.Threading.SendOrPostCallback RegisterLicenseExOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public LicenseRegistration() {
            this.Url = global::IxroTro.Properties.Settings.Default.DradeTec_LicenseRegistration_LicenseRegistration;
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
        public event GetRuntimeLicenseCompletedEventHandler GetRuntimeLicenseCompleted;
        
        /// <remarks/>
        public event RegisterLicenseExCompletedEventHandler RegisterLicenseExCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://licensing.example/LicensingService/GetRuntimeLicense", RequestNamespace="http://licensing.example/LicensingService/", ResponseNamespace="http://licensing.example/LicensingService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRuntimeLicense(string licenseName, string emailAddress, string licenseKey, string assemblyName) {
            object[] results = this.Invoke("GetRuntimeLicense", new object[] {
                        licenseName,
                        emailAddress,
                        licenseKey,
                        assemblyName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetRuntimeLicenseAsync(string licenseName, string emailAddress, string licenseKey, string assemblyName) {
            this.GetRuntimeLicenseAsync(licenseName, emailAddress, licenseKey, assemblyName, null);
        }
        
        /// <remarks/>
        public void GetRuntimeLicenseAsync(string licenseName, string emailAddress, string licenseKey, string assemblyName, object userState) {
            if ((this.GetRuntimeLicenseOperationCompleted == null)) {
                this.GetRuntimeLicenseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRuntimeLicenseOperationCompleted);
            }
            this.InvokeAsync("GetRuntimeLicense", new object[] {
                        licenseName,
                        emailAddress,
                        licenseKey,
                        assemblyName}, this.GetRuntimeLicenseOperationCompleted, userState);
        }
        
        private void OnGetRuntimeLicenseOperationCompleted(object arg) {
            if ((this.GetRuntimeLicenseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRuntimeLicenseCompleted(this, new GetRuntimeLicenseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://licensing.example/LicensingService/RegisterLicenseEx", RequestNamespace="http://licensing.example/LicensingService/", ResponseNamespace="http://licensing.example/LicensingService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LicenseRegistrationResult RegisterLicenseEx(decimal version, string licenseName, string emailAddress, string licenseKey, string machineName, string domainName, string userName, string requestKey, string reserved) {
            object[] results = this.Invoke("RegisterLicenseEx", new object[] {
                        version,
                        licenseName,
                        emailAddress,
                        licenseKey,
                        machineName,
                        domainName,
                        userName,
                        requestKey,
                        reserved});
            return ((LicenseRegistrationResult)(results[0]));
        }
        
        /// <remarks/>
        public void RegisterLicenseExAsync(decimal version, string licenseName, string emailAddress, string licenseKey, string machineName, string domainName, string userName, string requestKey, string reserved) {
            this.RegisterLicenseExAsync(version, licenseName, emailAddress, licenseKey, machineName, domainName, userName, requestKey, reserved, null);
        }
        
        /// <remarks/>
        public void RegisterLicenseExAsync(decimal version, string licenseName, string emailAddress, string licenseKey, string machineName, string domainName, string userName, string requestKey, string reserved, object userState) {
            if ((this.RegisterLicenseExOperationCompleted == null)) {
                this.RegisterLicenseExOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRegisterLicenseExOperationCompleted);
            }
            this.InvokeAsync("RegisterLicenseEx", new object[] {
                        version,
                        licenseName,
                        emailAddress,
                        licenseKey,
                        machineName,
                        domainName,
                        userName,
                        requestKey,
                        reserved}, this.RegisterLicenseExOperationCompleted, userState);
        }
        
        private void OnRegisterLicenseExOperationCompleted(object arg) {
            if ((this.RegisterLicenseExCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RegisterLicenseExCompleted(this, new RegisterLicenseExCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://licensing.example/LicensingService/")]
    public partial class LicenseRegistrationResult {
        
        private bool registrationSuccessfulField;
        
        private int licenseLevelField;
        
        private decimal versionField;
        
        private System.DateTime expiryDateField;
        
        private string licenseDataField;
        
        /// <remarks/>
        public bool RegistrationSuccessful {
            get {
                return this.registrationSuccessfulField;
            }
            set {
                this.registrationSuccessfulField = value;
            }
        }
        
        /// <remarks/>
        public int LicenseLevel {
            get {
                return this.licenseLevelField;
            }
            set {
                this.licenseLevelField = value;
            }
        }
        
        /// <remarks/>
        public decimal Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime ExpiryDate {
            get {
                return this.expiryDateField;
            }
            set {
                this.expiryDateField = value;
            }
        }
        
        /// <remarks/>
        public string LicenseData {
            get {
                return this.licenseDataField;
            }
            set {
                this.licenseDataField = value;
            }
        }
    }
}
