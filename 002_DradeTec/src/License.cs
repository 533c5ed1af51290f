using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace DradeTec
{
	/// <summary>
	/// The add-in's licence: what the licence web service answered to a successful registration,
	/// stored with XmlSerializer in GarbelioDBMLEDMXTools.lic in the settings folder ("garbelio"
	/// under local application data). Without that file, or past its expiry date, the licence is
	/// not valid.
	/// </summary>
	public class License
	{
		private LicenseRegistration.LicenseRegistrationResult _registration;

		private License(LicenseRegistration.LicenseRegistrationResult registration)
		{
			_registration = registration;
		}

		/// <summary>
		/// The stored level, 0 when nothing is stored. Callers use 0 while the licence is not valid.
		/// </summary>
		public int LicenseLevel
		{
			get { return _registration == null ? 0 : _registration.LicenseLevel; }
		}

		public bool IsValid()
		{
			return _registration != null && _registration.RegistrationSuccessful && DateTime.Now <= _registration.ExpiryDate;
		}

		/// <summary>
		/// Reads the stored licence again on every call, so a registration made in the meantime is
		/// seen. Never null: a missing or unreadable file gives a licence that is not valid.
		/// </summary>
		public static License GetLicense()
		{
			LicenseRegistration.LicenseRegistrationResult registration = null;
			string licenseFile = GetLicenseFileName();
			if (File.Exists(licenseFile))
			{
				try
				{
					using (FileStream fs = new FileStream(licenseFile, FileMode.Open, FileAccess.Read))
					{
						registration = (LicenseRegistration.LicenseRegistrationResult)new XmlSerializer(typeof(LicenseRegistration.LicenseRegistrationResult)).Deserialize(fs);
					}
				}
				catch
				{
				}
			}
			return new License(registration);
		}

		/// <summary>
		/// Asks the licence web service to register the licence for this machine and user, and stores
		/// the answer only when the service reports success. The request key holds the registration
		/// details; it is handed back either way, for the user to send in when the service refuses.
		/// Errors reaching the service are thrown to the caller.
		/// </summary>
		public static bool RegisterLicense(string name, string email, string key, out string requestKey)
		{
			decimal version = VersionChecker.GetCurrentVersion();
			string requestData = string.Join("\n", new string[] { version.ToString(CultureInfo.InvariantCulture), name, email, key,
				Environment.MachineName, Environment.UserDomainName, Environment.UserName, Guid.NewGuid().ToString() });
			requestKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(requestData));

			LicenseRegistration.LicenseRegistrationResult result;
			using (LicenseRegistration.LicenseRegistration service = new LicenseRegistration.LicenseRegistration())
			{
				result = service.RegisterLicenseEx(version, name, email, key, Environment.MachineName, Environment.UserDomainName, Environment.UserName, requestKey, null);
			}
			if (result == null || !result.RegistrationSuccessful)
				return false;

			string licenseFile = GetLicenseFileName();
			Directory.CreateDirectory(Path.GetDirectoryName(licenseFile));
			using (FileStream fs = new FileStream(licenseFile, FileMode.Create, FileAccess.Write))
			{
				new XmlSerializer(typeof(LicenseRegistration.LicenseRegistrationResult)).Serialize(fs, result);
			}
			return true;
		}

		/// <summary>
		/// The target of the .lic move in AddinSettings.MoveAddinSettingFiles.
		/// </summary>
		private static string GetLicenseFileName()
		{
			return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "garbelio"), "GarbelioDBMLEDMXTools.lic");
		}
	}
}
