/*
 * Holds the options that steer synchronizing a model file with its database, and persists them as
 * XML beside that file. GetPreferences looks for a .syncPrefs file, then a .prefs file,
 * deserializes it and fills in values the file lacks. When neither file exists or reading fails,
 * it falls back to GetDefaultPreferences. Save writes the current values back, replacing a .prefs
 * name with .syncPrefs, and attaches the file to its project item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using EnvDTE;

namespace IxroTro
{
    /// <summary>
    /// Persistable synchronization preferences
    /// </summary>
    public class SyncPreferences
    {
        /// <summary>
        /// The defaults turn on most change detection but leave changed stored procedures,
        /// alphabetical column order and the optional generation features off. The ignore lists
        /// start with dbo.sysdiagrams and the listed dbo diagram procedures.
        /// </summary>
        static public SyncPreferences GetDefaultPreferences(string preferenceFile)
        {
            SyncPreferences ret = new SyncPreferences()
            {
                FileName = preferenceFile,
                AdvancedMode = false,
                SchemaLessMode = false,
                SavePreferences = true,
                NewTables = true,
                NewViews = true,
                DroppedTables = true,
                DroppedViews = true,
                NewColumns = true,
                PreserveColumnOrder = true,
                AlphabeticalColumnOrder = false,
                DroppedColumns = true,
                ModifiedColumns = true,
                ModifiedDataType = true,
                IgnoreCustomTypes = true,
                ModifiedNullability = true,
                ModifiedAutoGen = true,
                SetToDefaultUpdateCheck = false,
                AutoGenConstraints = new List<string>(),
                PrimaryKeyChanges = true,
                NewForeignKeys = true,
                DroppedForeignKeys = true,
                NewStoredProcedures = true,
                ChangedStoredProcedures = false,
                DroppedStoredProcedures = true,
                IgnoreTables = new List<string>() { "dbo.sysdiagrams" },
                IgnoreColumns = new List<string>(),
                IgnoreFKs = new List<string>(),
                IgnoreStoredProcs = new List<string>() { 
                "dbo.sp_upgraddiagrams", 
                "dbo.sp_helpdiagrams", 
                "dbo.sp_helpdiagramdefinition", 
                "dbo.sp_creatediagram", 
                "dbo.sp_renamediagram", 
                "dbo.sp_alterdiagram", 
                "dbo.sp_dropdiagram", 
                "dbo.fn_diagramobjects" },
                IgnoreTypes = new List<string>(),
                IgnoreMembers = new List<string>(),
                IgnoreAssociations = new List<string>(),
                IgnoreFunctions = new List<string>(),
                SuppressDialog = false,
                UpdateDocumentation = false,
                CreateNestedEPClasses = false,
                CreateRequiredOptionalInterfaces = false,
                GenerateDDL = false,
                Disable381883 = false,
                SmartNavigationNaming = true
            };
            // The AutoGenConstraints list set above is replaced here by the four default entries.
            AddDefaultAutogen(ret);
            return ret;
        }

        /// <summary>
        /// Replaces rather than extends the list, so any existing entries are dropped.
        /// </summary>
        static private void AddDefaultAutogen(SyncPreferences syncPreferences)
        {
            syncPreferences.AutoGenConstraints = new List<string>();
            syncPreferences.AutoGenConstraints.Add("auto");
            syncPreferences.AutoGenConstraints.Add("newid()");
            syncPreferences.AutoGenConstraints.Add("newsequentialid()");
            syncPreferences.AutoGenConstraints.Add("getdate()");
        }

        static public SyncPreferences GetPreferences(string dbmlFile)
        {
            // The .syncPrefs name is tried first: for Model.dbml that is Model.dbml.syncPrefs,
            // then Model.dbml.prefs.
            string prefsFileName = dbmlFile + ".syncPrefs";

            try
            {
                if (!(new FileInfo(prefsFileName)).Exists)
                    prefsFileName = dbmlFile + ".prefs";

                // If neither file exists, the defaults carry the .prefs name, which Save later
                // rewrites to .syncPrefs.
                if((new FileInfo(prefsFileName)).Exists)
                {
                    XmlSerializer ser = new XmlSerializer(typeof(SyncPreferences));
                    using (FileStream fs = new FileStream(prefsFileName, FileMode.Open, FileAccess.Read))
                    {
                        var ret = (SyncPreferences)ser.Deserialize(fs);
                        fs.Close();

                        // FileName is not serialized, so it is set from the path actually read.
                        ret.FileName = prefsFileName;
                        // When ModifiedColumns is on but DataType, Nullability and AutoGen are all
                        // off, all three are switched on. If any one of them is already on, the
                        // file's values are kept.
                        if (ret.ModifiedColumns &&
                            !ret.ModifiedDataType &&
                            !ret.ModifiedNullability &&
                            !ret.ModifiedAutoGen)
                        {
                            ret.ModifiedDataType = true;
                            ret.ModifiedNullability = true;
                            ret.ModifiedAutoGen = true;
                        }

                        // A missing or empty list gets the four defaults, so a saved empty list
                        // does not survive a reload.
                        if (ret.AutoGenConstraints == null ||
                            ret.AutoGenConstraints.Count == 0)
                            AddDefaultAutogen(ret);
                        
                        // These nullable flags are null when their element is absent from the
                        // file. Views inherit the matching table setting, so NewTables false
                        // leaves NewViews false.
                        if(ret.IgnoreCustomTypes == null)
                            ret.IgnoreCustomTypes = true;

                        if (ret.NewViews == null)
                            ret.NewViews = ret.NewTables;
                        if (ret.DroppedViews == null)
                            ret.DroppedViews = ret.DroppedTables;

                        // A missing or empty procedure list is refilled with the same entries
                        // GetDefaultPreferences uses.
                        if (ret.IgnoreStoredProcs == null ||
                            ret.IgnoreStoredProcs.Count == 0)
                            ret.IgnoreStoredProcs = new List<string>() { "dbo.sp_upgraddiagrams",
                                "dbo.sp_helpdiagrams", 
                                "dbo.sp_helpdiagramdefinition",
                                "dbo.sp_creatediagram", 
                                "dbo.sp_renamediagram", 
                                "dbo.sp_alterdiagram",
                                "dbo.sp_dropdiagram", 
                                "dbo.fn_diagramobjects" };

                        return ret;
                    }
                }
                else
                    return GetDefaultPreferences(prefsFileName);
            }
            catch
            {
                // Any failure while reading, such as malformed XML, yields defaults named after
                // the file chosen above, so a later Save replaces that file.
                return GetDefaultPreferences(prefsFileName);
            }
        }

        /// <summary>
        /// Not serialized: this is the location the preferences were read from or will be saved to.
        /// </summary>
        [XmlIgnore]
        public string FileName { get; set; }

        public bool NewTables { get; set; }
        /// <summary>
        /// Nullable so that an absent element can be detected on load and filled from NewTables.
        /// </summary>
        public bool? NewViews { get; set; }
        public bool DroppedTables { get; set; }
        public bool? DroppedViews { get; set; }
        public bool NewColumns { get; set; }
        public bool PreserveColumnOrder { get; set; }
        public bool AlphabeticalColumnOrder { get; set; }
        public bool DroppedColumns { get; set; }
        public bool ModifiedColumns { get; set; }
        public bool ModifiedDataType { get; set; }
        /// <summary>
        /// Nullable so that a missing element is detected and replaced with true on load.
        /// </summary>
        public bool? IgnoreCustomTypes { get; set; }
        public bool ModifiedNullability { get; set; }
        public bool ModifiedAutoGen { get; set; }
        public bool SetToDefaultUpdateCheck { get; set; }
        public List<string> AutoGenConstraints { get; set; }
        public bool PrimaryKeyChanges { get; set; }
        public bool NewForeignKeys { get; set; }
        public bool ExcludeParentNavProp { get; set; }
        public bool ExcludeChildNavProp { get; set; }
        public bool DroppedForeignKeys { get; set; }
        public bool SmartNavigationNaming { get; set; }
        public bool NewStoredProcedures { get; set; }
        public bool ChangedStoredProcedures { get; set; }
        public bool DroppedStoredProcedures { get; set; }
        public bool UpdateDocumentation { get; set; }
        public bool CreateNestedEPClasses { get; set; }
        public bool CreateRequiredOptionalInterfaces { get; set; }

        /// <summary>
        /// Written to the file only when PersistConnectString is true; otherwise Save clears it
        /// first.
        /// </summary>
        public string ConnectString { get; set; }
        public bool PersistConnectString { get; set; }

        public List<string> IgnoreTables { get; set; }
        public List<string> IgnoreColumns { get; set; }
        public List<string> IgnoreFKs { get; set; }
        public List<string> IgnoreStoredProcs { get; set; }
        public List<string> IgnoreTypes { get; set; }
        public List<string> IgnoreMembers { get; set; }
        public List<string> IgnoreAssociations { get; set; }
        public List<string> IgnoreFunctions { get; set; }

        public bool SavePreferences { get; set; }
        public bool SuppressDialog { get; set; }
        /// <summary>
        /// Not persisted, so it is false after every load and lasts only for the current session.
        /// </summary>
        [XmlIgnore]
        public bool GenerateDDL { get; set; }
        public bool Disable381883 { get; set; }
        public bool AdvancedMode { get; set; }
        public bool SchemaLessMode { get; set; }
        public bool VerboseOutput { get; set; }

        public void Save(EnvDTE.ProjectItem projectItem)
        {
            // ToLower makes the match case-insensitive. The .prefs file is deleted, ignoring
            // failures, and the name is switched by dropping its last six characters:
            // Model.dbml.prefs becomes Model.dbml.syncPrefs.
            if (FileName.ToLower().EndsWith(".prefs"))
            {
                FileInfo prefsFile = new FileInfo(FileName);
                if (prefsFile.Exists)
                    try { prefsFile.Delete(); }
                    catch { }

                FileName = FileName.Substring(0, FileName.Length - 6) + ".syncPrefs";
            }

            // The clearing happens on this instance, so after saving the connection string is gone
            // from memory too.
            if (!PersistConnectString)
                ConnectString = null;

            // The value returned here is passed to SetAttributes after writing, so the two calls
            // bracket the file write.
            FileAttributes? orgAttrs = IOExtensions.MakeFileWriteable(FileName);
            
            XmlSerializer ser = new XmlSerializer(typeof(SyncPreferences));
            // FileMode.Create truncates an existing file, so the XML fully replaces the previous
            // contents.
            FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write);
            ser.Serialize(fs, this);
            fs.Flush();
            fs.Close();

            IOExtensions.SetAttributes(FileName, orgAttrs);
            
            // The file is attached to the project only when a project item with a ProjectItems
            // collection is supplied.
            if (projectItem != null && projectItem.ProjectItems != null)
                VSProject.AddRelatedFile(projectItem, FileName); 
        }
    }
}
