/*
 * Holds per-model SQL DDL generation options and persists them as XML in a file named after the
 * model file plus ".sqlDDLPrefs". GetPreferences loads that file, or returns defaults with every
 * generation option on when it is absent or unreadable. Save writes the object back and adds the
 * file to the project item; FileName is set by both loaders and excluded from serialization.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DradeTec
{
    public class SQLDDLPreferences
    {
        [XmlIgnore]
        public string FileName { get; set; }

        public bool SavePreferences { get; set; }
        public bool SuppressDialog { get; set; }

        public string ConnectString { get; set; }
        public int DBServerVersion { get; set; }
        public bool PersistConnectString { get; set; }
        public bool UseIgnoreLists { get; set; }
        public bool CreateNewTables { get; set; }
        public bool DropMissingTables { get; set; }
        public bool CreateNewFKs { get; set; }
        public bool DropMissingFKs { get; set; }
        public bool RecreateChangedPrimaryKeys { get; set; }
        public bool CreateIndexesForFKs { get; set; }

        public static SQLDDLPreferences GetDefaultPreferences(string preferenceFile)
        {
            return new SQLDDLPreferences
            {
                FileName = preferenceFile,
                SavePreferences = true,
                SuppressDialog = false,
                UseIgnoreLists = true,
                CreateNewTables = true,
                DropMissingTables = true,
                CreateNewFKs = true,
                DropMissingFKs = true,
                RecreateChangedPrimaryKeys = true,
                CreateIndexesForFKs = true
            };
        }

        public static SQLDDLPreferences GetPreferences(string modelFile)
        {
            string prefFile = modelFile + ".sqlDDLPrefs";

            // Any failure while opening or deserializing is swallowed and yields defaults bound to
            // the same file, which the next Save overwrites because it uses FileMode.Create.
            try
            {
                if (new FileInfo(prefFile).Exists)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SQLDDLPreferences));
                    SQLDDLPreferences opts;
                    using (FileStream sr = new FileStream(prefFile, FileMode.Open, FileAccess.Read))
                    {
                        opts = (SQLDDLPreferences)serializer.Deserialize(sr);
                    }
                    // FileName is XmlIgnore, so it has to be reassigned after deserializing.
                    opts.FileName = prefFile;

                    return opts;
                }
                return GetDefaultPreferences(prefFile);
            }
            catch
            {
                return GetDefaultPreferences(prefFile);
            }
        }

        public void Save(EnvDTE.ProjectItem projectItem)
        {
            try
            {
                // Unless persistence is requested, the connection string and server version are
                // cleared on this object itself, so they stay blank in memory after saving too.
                if (!PersistConnectString)
                {
                    ConnectString = null;
                    DBServerVersion = (int)IxroTro.DBServerVersion.Unknown;
                }

                // The value returned here is passed back to SetAttributes once the write
                // completes.
                var attr = IOExtensions.MakeFileWriteable(FileName);

                XmlSerializer serializer = new XmlSerializer(typeof(SQLDDLPreferences));
                FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write);
                serializer.Serialize(fs, this);
                fs.Flush();
                fs.Close();
                IOExtensions.SetAttributes(FileName, attr);

                // AddFromFile on the item's ProjectItems adds the preferences file as a child of
                // the model's project item.
                if (projectItem != null && projectItem.ProjectItems != null)
                    projectItem.ProjectItems.AddFromFile(FileName);
            }
            catch
            {
                // Any failure is only reported in a message box and is not rethrown, so callers
                // cannot tell that saving failed.
                MessageBox.Show("Saving SQL-DDL preferences failed.", AddinSettings.Settings.AppName);
            }
        }
    }
}
