namespace DradeTec.LicenseRegistration
{
    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "2.0.50727.4016")]
    public delegate void GetRuntimeLicenseCompletedEventHandler(object sender, GetRuntimeLicenseCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "2.0.50727.4016")]
    public delegate void RegisterLicenseExCompletedEventHandler(object sender, RegisterLicenseExCompletedEventArgs e);
}
