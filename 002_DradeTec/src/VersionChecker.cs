/*
 * Reports the executing assembly's version both as full text and as a decimal built from its major
 * and minor parts. VersionInfo is an XML-serializable record of release information whose Reported
 * and RequestID values are written as attributes of the VersionInfo root element.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;

using System.Reflection;
using Microsoft.Win32;
using System.Security.Cryptography;

using System.Globalization;

using System.Xml.Serialization;

namespace DradeTec
{
    /// <summary>
    /// Serialized with VersionInfo as the root element name; properties without XmlAttribute become
    /// child elements.
    /// </summary>
    [XmlRoot("VersionInfo")]
    public sealed class VersionInfo
    {
        public string LatestVersion { get; set; }
        public DateTime ReleaseDate { get; set; }
        public string UpdateMessage { get; set; }
        public String Signature { get; set; }
        [XmlAttribute]
        public DateTime Reported { get; set; }
        [XmlAttribute]
        public Guid RequestID { get; set; }
        public bool? Expired { get; set; }
        public bool? KillBit { get; set; }

        public string UpdateURL { get; set; }
        public string UpdateURLSignature { get; set; }
        
    }


    internal static class VersionChecker
    {

        public static string GetVersionNumber()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            return assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// The add-in's own version as major.minor, the form stored in the compare options.
        /// </summary>
        public static decimal GetCurrentVersion()
        {
            return VersionToDecimal(GetVersionNumber());
        }

        public static void CheckForUpdates(object stateInfo)
        { 
        }

        private static decimal VersionToDecimal(string versionNumber)
        {
            versionNumber = versionNumber.Substring(0, versionNumber.IndexOf(".", versionNumber.IndexOf(".") + 1));
            return decimal.Parse(versionNumber, new CultureInfo("en-us").NumberFormat);    
        }
    }
}
