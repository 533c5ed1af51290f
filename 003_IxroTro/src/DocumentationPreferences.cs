/*
 * Loads and saves per-model documentation settings as XML in a file named by appending ".docPrefs"
 * to the model path. GetPreferences returns either the settings read from that file or the
 * defaults from GetDefaultPreferences. In both cases FileName holds the path, so a later Save
 * writes back to the same place. Save removes the connection details unless PersistConnectString
 * is set, rewrites the file and, when given a project item, attaches the file to it.
 */
namespace IxroTro
{
    using System.IO;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    public class DocumentationPreferences
    {
        /// <summary>
        /// Builds the settings used when no readable file exists. ConnectString and DBServerVersion
        /// are not set here, so they stay null and 0.
        /// </summary>
        public static DocumentationPreferences GetDefaultPreferences(string preferenceFile)
        {
            return new DocumentationPreferences
            {
                FileName = preferenceFile,
                SavePreferences = true,
                SuppressDialog = false,
                PrefixEntityDocWithTableName = true,
                PrefixMemberDocWithColumnName = true,
                UseExtendedProperties = true,
                ExtendedPropertyName = "MS_Description",
                UseIndexDefinitions = true,
                StoreAsSummaryComment = true,
                StoreAsAttribute = true,
                AttributeName = "System.ComponentModel.Description"
            };
        }

        public static DocumentationPreferences GetPreferences(string modelFile)
        {
            string preferenceFile = modelFile + ".docPrefs";

            try
            {
                if (!new FileInfo(preferenceFile).Exists)
                {
                    preferenceFile = modelFile + ".docPrefs";
                }

                if (new FileInfo(preferenceFile).Exists)
                {
                    XmlSerializer x = new XmlSerializer(typeof(DocumentationPreferences));
                    FileStream stream = new FileStream(preferenceFile, FileMode.Open, FileAccess.Read);
                    DocumentationPreferences result = (DocumentationPreferences)x.Deserialize(stream);
                    stream.Close();
                    // FileName is XmlIgnore, so it is never stored in the file and has to be set
                    // again after reading.
                    result.FileName = preferenceFile;
                    return result;
                }
                else
                {
                    return GetDefaultPreferences(preferenceFile);
                }
            }
            catch
            {
                // Any failure while reading, such as malformed XML, returns defaults that point at
                // the same path, so the next Save overwrites the unreadable file.
                return GetDefaultPreferences(preferenceFile);
            }
        }

        [XmlIgnore]
        public string FileName { get; set; }

        public bool SavePreferences { get; set; }

        public bool SuppressDialog { get; set; }

        public string ConnectString { get; set; }

        public int DBServerVersion { get; set; }

        public bool PersistConnectString { get; set; }

        public bool PrefixEntityDocWithTableName { get; set; }

        public bool PrefixMemberDocWithColumnName { get; set; }

        public bool UseExtendedProperties { get; set; }

        public string ExtendedPropertyName { get; set; }

        public bool UseIndexDefinitions { get; set; }

        public bool StoreAsSummaryComment { get; set; }

        public bool StoreAsAttribute { get; set; }

        public string AttributeName { get; set; }

        public void Save(EnvDTE.ProjectItem projectItem)
        {
            try
            {
                // The values are cleared on this instance, so after Save the in-memory connect
                // string is gone as well, not just the stored one.
                if (!this.PersistConnectString)
                {
                    this.ConnectString = null;
                    this.DBServerVersion = (int)IxroTro.DBServerVersion.Unknown;
                }

                var fa = FileName.MakeFileWriteable();
                XmlSerializer x = new XmlSerializer(typeof(DocumentationPreferences));
                // FileMode.Create truncates an existing file before the new XML is written.
                FileStream stream = new FileStream(this.FileName, FileMode.Create, FileAccess.Write);
                x.Serialize(stream, this);
                stream.Flush();
                stream.Close();

                this.FileName.SetAttributes(fa);

                if (projectItem != null && projectItem.ProjectItems != null)
                {
                    VSProject.AddRelatedFile(projectItem, FileName);
                }
            }
            catch
            {
                MessageBox.Show("Saving documentation preferences failed.", AddinSettings.Settings.AppName);
            }
        }
    }
}
