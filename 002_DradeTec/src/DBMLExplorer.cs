/*
 * Opens a Linq-to-SQL designer (.dbml) document and prepares it for exploring. It resolves the
 * model's database connection string, either from the file's Connection element or, in AppSettings
 * mode, from the project configuration. It then checks that the database can be reached and gets
 * the server version. It compares the model's table count with the table limit of the current
 * license. Any failure, or any exception, is reported in a message box and ends the method.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;

namespace DradeTec
{
    static class DBMLExplorer
    {
        public static void ShowExplorer(DTE2 applicationObject, Document document)
        {
            try
            {
                // The extension test ignores case, so "Model.DBML" passes as well as "Model.dbml".
                if (!document.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                {
                    MessageBox.Show("The active document is not a Linq-to-SQL class designer.\r\n", AddinSettings.Settings.AppName);
                    return;
                }

                string documentFileName = document.FullName;
                ProjectItem projectItem = document.ProjectItem;
                string projectFolder = VSProject.GetProjectPath(projectItem);

                // The XML is read from disk next, so unsaved designer edits must be written first.
                // A read-only document is never saved, and it is then read as it stands on disk.
                if (document.ReadOnly == false && document.Saved == false)
                    document.Save(documentFileName); //save the document before beginning

                XmlNamespaceManager nsm;
                // The returned namespace manager defines the "dbml" prefix that every XPath query
                // below depends on.
                XmlDocument dbmlFile = DBMLFile.LoadDBMLFile(documentFileName, out nsm);

                bool connectionStringChanged = false;
                string connectString = null;
                DBServerVersion serverVersion = DBServerVersion.Unknown;
                XmlElement dbmlConnection = (XmlElement)dbmlFile.DocumentElement.SelectSingleNode("dbml:Connection", nsm);
                // A model with no Connection element still goes through validation, with the
                // placeholder "unknown".
                if (dbmlConnection == null)
                {
                    connectString = "unknown";
                }
                else
                {
                    // In AppSettings mode the key is built from two attributes. For example,
                    // SettingsObjectName "Settings" and SettingsPropertyName "MyConn" give
                    // "Settings.MyConn".
                    if (dbmlConnection.GetAttribute("Mode") == "AppSettings")
                    {
                        //the datacontext and connection are stored in a project config file. 
                        //Read the string from that file
                        string settingsObjectAndPropertyName = dbmlConnection.GetAttribute("SettingsObjectName") + "." + dbmlConnection.GetAttribute("SettingsPropertyName");
                        ProjectConfigFile configFile = new ProjectConfigFile(applicationObject, projectItem.ContainingProject);
                        connectString = configFile.GetConnectionString(settingsObjectAndPropertyName);
                    }
                    else
                    {
                        connectString = dbmlConnection.GetAttribute("ConnectionString");
                    }
                }

                // connectString is passed by ref and may come back rewritten, for example with new
                // login details. connectionStringChanged reports whether that happened.
                if (!DBTools.ValidateConnectString(ref connectString, out connectionStringChanged, out serverVersion, projectFolder))
                {   //get a checked connection
                    MessageBox.Show("Unable to connect to the database.\r\n", AddinSettings.Settings.AppName);
                    return;
                }
                if (connectionStringChanged)
                {   //update the connection string if we have new login information
                    // This looks up the element again and writes only if it exists, so the
                    // "unknown" case changes nothing. The change is made only to the in-memory
                    // XmlDocument.
                    dbmlConnection = (XmlElement)dbmlFile.DocumentElement.SelectSingleNode("dbml:Connection", nsm);
                    if (dbmlConnection != null)
                        dbmlConnection.SetAttribute("ConnectionString", connectString);
                }

                License license = License.GetLicense();
                // maxTables starts at the license level. It is forced to 0 when the license or the
                // strong-name check fails, so any model with at least one table then triggers the
                // limit message below.
                int maxTables = license.LicenseLevel;
                if (!license.IsValid() || !StrongName.VerifyStrongName()) 
                {
                    MessageBox.Show("Your license for the Garbelio DBML Tools has expired, or has not been activated.\r\n\r\nPlease visit http://www.vendor.example/dbmltools/ "
                        + "to update your license."
                        , AddinSettings.Settings.AppName);
                    maxTables = 0;
                }

                // Only Table elements that are direct children of the root element are counted.
                int tableCount = dbmlFile.DocumentElement.SelectNodes("dbml:Table", nsm).Count;
                if (tableCount > maxTables)
                {   //maxtables==0 invalid license
                    MessageBox.Show("Your current license for the Garbelio DBML Tools allows a maximum of " + maxTables.ToString() + " tables per DBML file. "
                        + "The current DBML diagram contains " + tableCount.ToString() + " tables.\r\n"
                        , AddinSettings.Settings.AppName);
                }
            }
            catch (Exception exception)
            {
                // Catches every exception from the steps above and shows its full text, stack
                // trace included, instead of letting it reach the host.
                MessageBox.Show("Initializing DBML Explorer failed due to exception: " + exception.ToString() + "\r\n", AddinSettings.Settings.AppName);
            }
        }
    }
}
