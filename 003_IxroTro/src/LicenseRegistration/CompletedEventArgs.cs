namespace IxroTro.LicenseRegistration
{
    // The event arguments of VerifyLicense, named by a delegate in Reference.cs, in the form wsdl.exe
    // gives them; the other delegates there name DradeTec.LicenseRegistration's. This namespace's
    // proxy class is not in the sources, so nothing builds them yet; VerifyLicense's result type is
    // unknown, so its arguments carry none.

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class VerifyLicenseCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal VerifyLicenseCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }
}
