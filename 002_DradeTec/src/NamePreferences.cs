/*
 * Holds the naming rules for a model and stores them as XML in a file named after the model file
 * plus ".namePrefs". GetPreferences deserializes that file and fills in some unset values. It
 * returns GetDefaultPreferences instead when the file is missing or cannot be read, and either way
 * FileName is set to the preference path. Save serializes the object back to FileName and can add
 * the file to the project. Each of the four NamePreference groups governs one kind of generated
 * name.
 */
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Xml.Serialization;

namespace DradeTec
{
    public class NamePreferences
    {
        /// <summary>
        /// Kept out of the XML, so it is set on every load and every default; Save writes to this
        /// path.
        /// </summary>
        [XmlIgnore]
        public string FileName { get; set; }
        /// <summary>
        /// Rules for four kinds of names; DBProcedure applies ProcedurePrefs to function method
        /// names and PropertyPrefs to result-column members.
        /// </summary>
        public NamePreference EntitySetPrefs { get; set; }
        public NamePreference EntityTypePrefs { get; set; }
        public NamePreference PropertyPrefs { get; set; }
        public NamePreference ProcedurePrefs { get; set; }
        public bool SavePreferences { get; set; }
        public bool Disable381883 { get; set; }
        public bool AdvancedMode { get; set; }
        public bool UseExternalNameTool { get; set; }
        public string ExternalNameTool { get; set; }
        public NameBaseEnum NameBase { get; set; }

        /// <summary>
        /// Defaults shared by new models and failed loads. Entity sets pluralize, entity types
        /// singularize, and properties and procedures use no pluralization. All four groups
        /// proper-case names, drop underscores, use no regular expressions and set both keyword
        /// flags false.
        /// </summary>
        public static NamePreferences GetDefaultPreferences(string preferenceFile)
        {
            return new NamePreferences()
            {
                FileName = preferenceFile,
                SavePreferences = true,
                AdvancedMode = false,
                NameBase = NameBaseEnum.DBObject,
                EntitySetPrefs = new NamePreference()
                {
                    ProperCase = true,
                    RemoveUnderscore = true,
                    RemovePrefixes = new List<string>(),
                    RemoveSuffixes = new List<string>(),
                    Pluralization = PluralizationType.Pluralize,
                    DualLetterEndingToUpper = false,
                    RegExUsage = RegExUsage.NoRegex,
                    AllowCSKeywords = false,
                    AllowVBKeywords = false,
                    PreserveLeadingParentName = false,
                    FullyQualifiedName = false
                },
                EntityTypePrefs = new NamePreference()
                {
                    ProperCase = true,
                    RemoveUnderscore = true,
                    RemovePrefixes = new List<string>(),
                    RemoveSuffixes = new List<string>(),
                    Pluralization = PluralizationType.Singularize,
                    DualLetterEndingToUpper = false,
                    RegExUsage = RegExUsage.NoRegex,
                    AllowCSKeywords = false,
                    AllowVBKeywords = false,
                    PreserveLeadingParentName = false,
                    FullyQualifiedName = false
                },
                PropertyPrefs = new NamePreference()
                {
                    ProperCase = true,
                    RemoveUnderscore = true,
                    RemovePrefixes = new List<string>(),
                    RemoveSuffixes = new List<string>(),
                    Pluralization = PluralizationType.None,
                    DualLetterEndingToUpper = false,
                    RegExUsage = RegExUsage.NoRegex,
                    AllowCSKeywords = false,
                    AllowVBKeywords = false,
                    PreserveLeadingParentName = false,
                    FullyQualifiedName = false
                },
                ProcedurePrefs = new NamePreference()
                {
                    ProperCase = true,
                    RemoveUnderscore = true,
                    RemovePrefixes = new List<string>(),
                    RemoveSuffixes = new List<string>(),
                    Pluralization = PluralizationType.None,
                    DualLetterEndingToUpper = false,
                    RegExUsage = RegExUsage.NoRegex,
                    AllowCSKeywords = false,
                    AllowVBKeywords = false,
                    PreserveLeadingParentName = false,
                    FullyQualifiedName = false
                }
                ,
                Disable381883 = false,
                UseExternalNameTool = false
            };
        }

        /// <summary>
        /// Any exception while opening or deserializing is swallowed and defaults are returned, so
        /// a malformed file loses its settings, and a later Save writes the defaults over it.
        /// </summary>
        public static NamePreferences GetPreferences(string modelFile)
        {
            string preferenceFile = modelFile + ".namePrefs";
            try
            {
                FileInfo fi = new FileInfo(preferenceFile);
                if (fi.Exists)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(NamePreferences));
                    System.IO.FileStream streamReader = new System.IO.FileStream(preferenceFile,
                        FileMode.Open, FileAccess.Read);
                    NamePreferences preferences = (NamePreferences)serializer.Deserialize(streamReader);
                    streamReader.Close();

                    // Unknown enum values and a missing DualLetterEndingToUpper are replaced. For
                    // properties, DualLetterEndingToUpper becomes true here, whereas
                    // GetDefaultPreferences sets false. ProcedurePrefs, when present, is not
                    // patched this way.
                    if (preferences.EntitySetPrefs.Pluralization == PluralizationType.Unknown) preferences.EntitySetPrefs.Pluralization = PluralizationType.Pluralize;
                    if (preferences.EntityTypePrefs.Pluralization == PluralizationType.Unknown) preferences.EntityTypePrefs.Pluralization = PluralizationType.Singularize;
                    if (preferences.PropertyPrefs.Pluralization == PluralizationType.Unknown) preferences.PropertyPrefs.Pluralization = PluralizationType.None;
                    if (!preferences.EntitySetPrefs.DualLetterEndingToUpper.HasValue) preferences.EntitySetPrefs.DualLetterEndingToUpper = false;
                    if (!preferences.EntityTypePrefs.DualLetterEndingToUpper.HasValue) preferences.EntityTypePrefs.DualLetterEndingToUpper = false;
                    if (!preferences.PropertyPrefs.DualLetterEndingToUpper.HasValue) preferences.PropertyPrefs.DualLetterEndingToUpper = true;
                    if (preferences.EntitySetPrefs.RegExUsage == RegExUsage.Unknown) preferences.EntitySetPrefs.RegExUsage = RegExUsage.NoRegex;
                    if (preferences.EntityTypePrefs.RegExUsage == RegExUsage.Unknown) preferences.EntityTypePrefs.RegExUsage = RegExUsage.NoRegex;
                    if (preferences.PropertyPrefs.RegExUsage == RegExUsage.Unknown) preferences.PropertyPrefs.RegExUsage = RegExUsage.NoRegex;
                    // A file without ProcedurePrefs gets a procedure rule set that, unlike the
                    // default one, has DualLetterEndingToUpper true.
                    if (preferences.ProcedurePrefs == null)
                    {
                        preferences.ProcedurePrefs = new NamePreference()
                        {
                            ProperCase = true,
                            RemoveUnderscore = true,
                            RemovePrefixes = new List<string>(),
                            RemoveSuffixes = new List<string>(),
                            Pluralization = PluralizationType.None,
                            DualLetterEndingToUpper = true,
                            RegExUsage = RegExUsage.NoRegex,
                            AllowCSKeywords = false,
                            AllowVBKeywords = false,
                            PreserveLeadingParentName = false,
                        };
                    }
                    // Unknown becomes CurrentName here, while fresh defaults use DBObject.
                    if (preferences.NameBase == NameBaseEnum.Unknown) preferences.NameBase = NameBaseEnum.CurrentName;

                    preferences.FileName = preferenceFile;
                    return preferences;
                }
            }
            catch
            {
            }
            return GetDefaultPreferences(preferenceFile);

        }

        /// <summary>
        /// Writes this object with XmlSerializer to FileName. The attributes returned by
        /// IOExtensions.MakeFileWriteable before the write are passed back to
        /// IOExtensions.SetAttributes afterwards.
        /// </summary>
        public void Save(EnvDTE.ProjectItem projectItem)
        {
            System.IO.FileAttributes? fileAttributes = IOExtensions.MakeFileWriteable(this.FileName);

            XmlSerializer serializer = new XmlSerializer(typeof(NamePreferences));
            // FileMode.Create replaces any existing content of the file.
            System.IO.FileStream writeStream = new System.IO.FileStream(this.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            serializer.Serialize(writeStream, this);
            writeStream.Flush();
            writeStream.Close();

            IOExtensions.SetAttributes(this.FileName, fileAttributes);

            // With a project item, the preference file is added beneath it in the project; a null
            // item skips this step.
            if (projectItem != null && projectItem.ProjectItems != null)
            {
                //add file to solution
                projectItem.ProjectItems.AddFromFile(this.FileName);
            }
        }

    }
}
