/*
 * Holds the options for a schema sync, read from and written to an XML file beside a model file
 * through XmlSerializer. GetPreferences looks for the ".syncPrefs" file, then the legacy ".prefs"
 * file, fills gaps left by older files, and falls back to GetDefaultPreferences when no file
 * exists or reading fails. Save writes the object back, renaming a .prefs path to .syncPrefs,
 * clearing the connection string unless it is to persist, and adding the file to the Visual Studio
 * project item. FileName and GenerateDDL are not serialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using EnvDTE;

namespace DradeTec {
    public class SyncPreferences {

        /// <summary>
        /// Builds a fresh set with explicit starting values; the given path becomes FileName, so a
        /// later Save writes there. The sysdiagrams table and the diagram stored procedures start
        /// out ignored.
        /// </summary>
        public static SyncPreferences GetDefaultPreferences(string preferenceFile) {
            var syncPreferences = new SyncPreferences {
                FileName = preferenceFile,
                AdvancedMode = false, SchemaLessMode = false, SavePreferences = true, NewTables = true, NewViews = true, DroppedTables = true, DroppedViews = true, NewColumns = true, PreserveColumnOrder = true, AlphabeticalColumnOrder = false, DroppedColumns = true, ModifiedColumns = true, ModifiedDataType = true,
                IgnoreCustomTypes = true, ModifiedNullability = true, ModifiedAutoGen = true, SetToDefaultUpdateCheck=false,
                AutoGenConstraints = new List<string>(), PrimaryKeyChanges = true, NewForeignKeys = true, DroppedForeignKeys = true, NewStoredProcedures = true, ChangedStoredProcedures = false, DroppedStoredProcedures = true, IgnoreTables = new List<string> { "dbo.sysdiagrams" }, IgnoreColumns = new List<string>(), IgnoreFKs = new List<string>(), IgnoreStoredProcs = new List<string> { "dbo.sp_upgraddiagrams", "dbo.sp_helpdiagrams", "dbo.sp_helpdiagramdefinition", "dbo.sp_creatediagram", "dbo.sp_renamediagram", "dbo.sp_alterdiagram", "dbo.sp_dropdiagram", "dbo.fn_diagramobjects" }, IgnoreTypes = new List<string>(), IgnoreMembers = new List<string>(), IgnoreAssociations = new List<string>(), IgnoreFunctions = new List<string>(), 
                SuppressDialog = false, UpdateDocumentation = false, CreateNestedEPClasses = false, CreateRequiredOptionalInterfaces=false, GenerateDDL=false,Disable381883=false
                ,SmartNavigationNaming=true
            };
            AddDefaultAutogen(syncPreferences);
            return syncPreferences;
        }

        /// <summary>
        /// Always assigns a new list, dropping any existing entries, then adds four default
        /// entries.
        /// </summary>
        private static void AddDefaultAutogen(SyncPreferences syncPreferences) {
            syncPreferences.AutoGenConstraints=new List<string>();
            syncPreferences.AutoGenConstraints.Add("auto");
            syncPreferences.AutoGenConstraints.Add("newid()");
            syncPreferences.AutoGenConstraints.Add("newsequentialid()");
            syncPreferences.AutoGenConstraints.Add("getdate()");
        }

        public static SyncPreferences GetPreferences(string dbmlFile) {
            // With dbmlFile "Model.dbml" the first path tried is "Model.dbml.syncPrefs".
            string preferenceFile = dbmlFile + ".syncPrefs";
            try {
                // look for .prefs (legacy) if .syncPrefs isn't found
                if (!new FileInfo(preferenceFile).Exists) {
                    preferenceFile = dbmlFile + ".prefs";
                }
                // If neither file exists, preferenceFile stays on the .prefs path, so the defaults
                // returned below carry that name and Save later deletes and renames it.
                if (new FileInfo(preferenceFile).Exists) {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SyncPreferences));
                    // Any exception while opening or deserializing, including malformed XML, is
                    // caught below and yields default preferences.
                    FileStream readStream = new FileStream(preferenceFile, FileMode.Open, FileAccess.Read);
                    var syncPreferences = (SyncPreferences)xmlSerializer.Deserialize(readStream);
                    readStream.Close();
                    syncPreferences.FileName = preferenceFile;
                    // When ModifiedColumns is set but all three finer flags are false, all three
                    // are turned on; if any one is already true they stay as stored.
                    if (syncPreferences.ModifiedColumns && !syncPreferences.ModifiedDataType && !syncPreferences.ModifiedNullability && !syncPreferences.ModifiedAutoGen) {
                        syncPreferences.ModifiedDataType = true;
                        syncPreferences.ModifiedNullability = true;
                        syncPreferences.ModifiedAutoGen = true;
                    }
                    // A missing or empty list is treated alike and gets the default entries.
                    if (syncPreferences.AutoGenConstraints == null || syncPreferences.AutoGenConstraints.Count == 0) {
                        AddDefaultAutogen(syncPreferences);
                    }
                    // Nullable options absent from an older file deserialize as null; the view
                    // options then copy the matching table options.
                    if (!syncPreferences.IgnoreCustomTypes.HasValue) {
                        syncPreferences.IgnoreCustomTypes = true;
                    }
                    if (!syncPreferences.NewViews.HasValue) {
                        syncPreferences.NewViews = syncPreferences.NewTables;
                    }
                    if (!syncPreferences.DroppedViews.HasValue) {
                        syncPreferences.DroppedViews = syncPreferences.DroppedTables;
                    }
                    // An empty list is treated like a missing one and gets the same entries
                    // GetDefaultPreferences uses.
                    if (syncPreferences.IgnoreStoredProcs == null || syncPreferences.IgnoreStoredProcs.Count == 0) {
                        syncPreferences.IgnoreStoredProcs = new List<string> { "dbo.sp_upgraddiagrams", "dbo.sp_helpdiagrams", "dbo.sp_helpdiagramdefinition", "dbo.sp_creatediagram", "dbo.sp_renamediagram", "dbo.sp_alterdiagram", "dbo.sp_dropdiagram", "dbo.fn_diagramobjects" };
                    }
                    return syncPreferences;
                }
                // The catch on any exception also returns defaults, named after whichever path was
                // last tried.
                return GetDefaultPreferences(preferenceFile); ;
            } catch { return GetDefaultPreferences(preferenceFile); }
        }


        public void Save(ProjectItem projectItem) {
            // The legacy file is deleted, with failures ignored, and the six-character suffix
            // swapped, so "Model.dbml.prefs" becomes "Model.dbml.syncPrefs"; the check is
            // case-insensitive, and any case still has six characters.
            if(FileName.ToLower().EndsWith(".prefs")) {
                var prevFile=new FileInfo(FileName);
                if(prevFile.Exists) {
                    try {
                        prevFile.Delete();
                    } catch { }
                }
                FileName=FileName.Substring(0,FileName.Length-6) + ".syncPrefs";
            }
            // The connection string is cleared on this object itself, not only in the written
            // file.
            if (!PersistConnectString) { ConnectString = null; }
            // The attributes returned here are handed back to SetAttributes once the write is
            // done.
            FileAttributes? fileAttributes = IOExtensions.MakeFileWriteable(FileName);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SyncPreferences));
            // FileMode.Create overwrites an existing file from the start.
            FileStream writeStream = new FileStream(FileName, FileMode.Create, FileAccess.Write);
            xmlSerializer.Serialize(writeStream, this);
            writeStream.Flush();
            writeStream.Close();
            IOExtensions.SetAttributes(FileName, fileAttributes);
            // A null project item or item collection just skips adding the file to the project.
            if (projectItem != null && projectItem.ProjectItems != null) {
                projectItem.ProjectItems.AddFromFile(FileName);
            }
        }

        /// <summary>
        /// Set from the path used to load or create the preferences and excluded from the XML.
        /// </summary>
        [XmlIgnore]
        public string FileName { get; set; }
        public bool NewTables { get; set; }
        /// <summary>
        /// Nullable so GetPreferences can tell an element missing from the file apart from false.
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
        /// Not serialized, so it is false after loading from a file and is set only in memory.
        /// </summary>
        [XmlIgnore]
        public bool GenerateDDL { get; set; }
        public bool Disable381883 { get; set; }
        public bool AdvancedMode { get; set; }
        public bool SchemaLessMode { get; set; }
        public bool VerboseOutput { get; set; }
    }
}
