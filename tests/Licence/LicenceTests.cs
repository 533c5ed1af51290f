using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using DradeTec;
using Xunit;

namespace Tests.Licence
{
    public class LicenceTests
    {
        private const string UrlSetting = "DradeTec_LicenseRegistration_LicenseRegistration";

        private static string SourceFolder([CallerFilePath] string file = "")
        {
            return Path.GetDirectoryName(file);
        }

        /// <summary>
        /// LicenseWindow's register path (btnRegister_Click) calls License.RegisterLicense and, when it
        /// returns false, shows a modal MessageBox; the test makes the same call, against the licence
        /// server stand-in (stubs/LicenseServer), which always refuses.
        /// </summary>
        [Fact]
        public void RegistrationIsRefusedAndLeavesTheAddinUnlicensed()
        {
            string script = Path.GetFullPath(Path.Combine(SourceFolder(), "../../stubs/LicenseServer/licence_server.py"));
            ProcessStartInfo start = new ProcessStartInfo("python3", "\"" + script + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["LICENCE_SERVER_PORT"] = "0";
            using (Process server = Process.Start(start))
            {
                try
                {
                    string url = server.StandardOutput.ReadLine();
                    // The add-in reads the service URL through its Settings.Default; the test sets it in memory.
                    IxroTro.Properties.Settings.Default[UrlSetting] = url;

                    string requestKey;
                    Assert.False(License.RegisterLicense("A User", "user@example.org", "KEY-1", out requestKey));
                    Assert.False(string.IsNullOrEmpty(requestKey));
                    License license = License.GetLicense();
                    Assert.False(license.IsValid());
                    Assert.Equal(0, license.LicenseLevel);
                    Assert.False(File.Exists(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "garbelio"), "GarbelioDBMLEDMXTools.lic")));
                }
                finally
                {
                    server.Kill();
                }
            }
        }
    }
}
