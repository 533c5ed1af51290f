/*
 * Holds the naming settings for one model file, stored as XML beside it in "<model
 * file>.namePrefs". A NamePreference is kept for each of entity sets, entity types, properties and
 * procedures. GetPreferences deserializes the file, fills values that older files leave Unknown or
 * missing, and falls back to GetDefaultPreferences when the file is absent or cannot be read. Save
 * writes the object back in place and registers the file with the project item, so the path in
 * FileName must be set before Save is called.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using EnvDTE;
using System.IO;

namespace IxroTro
{
    public class NamePreferences
    {
        /// <summary>
        /// Not serialized: the path is set from the model file name after each load or default, so
        /// a moved file still points at its own location.
        /// </summary>
        [XmlIgnore]
        public string FileName { get; set; }

        public NamePreference EntitySetPrefs { get; set; }
        public NamePreference EntityTypePrefs { get; set; }
        public NamePreference PropertyPrefs { get; set; }
        public NamePreference ProcedurePrefs { get; set; }


        public bool SavePreferences { get; set; }
        /// <summary>
        /// Kept and serialized as a flag; it defaults to false.
        /// </summary>
        public bool Disable381883 { get; set; }
        public bool AdvancedMode { get; set; }
        public bool UseExternalNameTool { get; set; }
        public string ExternalNameTool { get; set; }
        public NameBaseEnum NameBase { get; set; }

        /// <summary>
        /// Defaults differ only in Pluralization: entity sets pluralize, entity types singularize,
        /// and properties and procedures are left alone. NameBase starts at DBObject here, while a
        /// loaded file without one becomes CurrentName.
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
                },
                Disable381883 = false,
                UseExternalNameTool = false
            };
        }

        public static NamePreferences GetPreferences(string modelFile)
        {
            // The preferences path is the model path with ".namePrefs" added, for example
            // "Model.edmx.namePrefs".
            var fileName = modelFile + ".namePrefs";

            try
            {
                var prefFile = new FileInfo(fileName);

                if (prefFile.Exists)
                {
                    var x = new XmlSerializer(typeof(NamePreferences));
                    var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                    // The stream is closed only after a successful Deserialize. If Deserialize
                    // throws, the catch below returns the defaults.
                    var prefs = (NamePreferences)x.Deserialize(fs);
                    fs.Close();

                    // Files written by older versions can deserialize with Unknown or missing values;
                    // these checks fill them with defaults.
                    if (prefs.EntitySetPrefs.Pluralization == PluralizationType.Unknown)
                        prefs.EntitySetPrefs.Pluralization = PluralizationType.Pluralize;
                    if (prefs.EntityTypePrefs.Pluralization == PluralizationType.Unknown)
                        prefs.EntityTypePrefs.Pluralization = PluralizationType.Singularize;
                    if (prefs.PropertyPrefs.Pluralization == PluralizationType.Unknown)
                        prefs.PropertyPrefs.Pluralization = PluralizationType.None;

                    // A null value here means the file had no value. Properties are then given
                    // true, unlike the false that entity sets, entity types and
                    // GetDefaultPreferences use.
                    if (!prefs.EntitySetPrefs.DualLetterEndingToUpper.HasValue)
                        prefs.EntitySetPrefs.DualLetterEndingToUpper = false;
                    if (!prefs.EntityTypePrefs.DualLetterEndingToUpper.HasValue)
                        prefs.EntityTypePrefs.DualLetterEndingToUpper = false;
                    if (!prefs.PropertyPrefs.DualLetterEndingToUpper.HasValue)
                        prefs.PropertyPrefs.DualLetterEndingToUpper = true;

                    if (prefs.EntitySetPrefs.RegExUsage == RegExUsage.Unknown)
                        prefs.EntitySetPrefs.RegExUsage = RegExUsage.NoRegex;
                    if (prefs.EntityTypePrefs.RegExUsage == RegExUsage.Unknown)
                        prefs.EntityTypePrefs.RegExUsage = RegExUsage.NoRegex;
                    if (prefs.PropertyPrefs.RegExUsage == RegExUsage.Unknown)
                        prefs.PropertyPrefs.RegExUsage = RegExUsage.NoRegex;

                    // Procedure settings missing from the file are filled in full; when present
                    // they are not checked for Unknown values the way the other three are.
                    if (prefs.ProcedurePrefs == null)
                    {
                        prefs.ProcedurePrefs = new NamePreference()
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

                    // Older files may lack a name base; an Unknown one becomes CurrentName.
                    if (prefs.NameBase == NameBaseEnum.Unknown)
                    {
                        prefs.NameBase = NameBaseEnum.CurrentName;
                    }

                    // FileName is set last so Save writes back to the same file that was read.
                    prefs.FileName = fileName;
                    return prefs;
                }
                else
                {
                    // A missing file gives defaults with FileName already pointing where Save will
                    // create it.
                    return GetDefaultPreferences(fileName);
                }
            }
            catch
            {
                // Any failure, including a file that lacks EntitySetPrefs and so throws on the
                // checks above, gives full defaults. Every setting stored in that file is then
                // ignored.
                return GetDefaultPreferences(fileName);
            }
        }

        public void Save(ProjectItem projectItem)
        {
            // The file's attributes are saved and restored around the write, so a file that could
            // not be written to keeps its attributes after being overwritten.
            var attrs = IOExtensions.MakeFileWriteable(this.FileName);

            var x = new System.Xml.Serialization.XmlSerializer(typeof(NamePreferences));
            // FileMode.Create truncates an existing file, so no part of a longer earlier file
            // remains.
            var fs = new FileStream(this.FileName, FileMode.Create, FileAccess.Write);
            x.Serialize(fs, this);
            fs.Flush();
            fs.Close();

            IOExtensions.SetAttributes(this.FileName, attrs);

            // The file is added as a related file of the model's project item only when there is
            // one with a ProjectItems collection.
            if (projectItem != null && projectItem.ProjectItems != null)
                VSProject.AddRelatedFile(projectItem, this.FileName);
        }
    }

    public class NamePreference
    {
        public NamePreference()
        {
        }

        /// <summary>
        /// Each read builds a new instance, so a caller can change the result without affecting
        /// other callers. The setter is empty, so an assignment is ignored.
        /// </summary>
        public static NamePreference Default
        {
            get
            {
                return new NamePreference()
                {
                    ProperCase = true,
                    RemoveUnderscore = true,
                    RemovePrefixes = new List<string>(),
                    RemoveSuffixes = new List<string>(),
                    Pluralization = PluralizationType.None,
                    DualLetterEndingToUpper = false,
                    RegExUsage = RegExUsage.NoRegex,
                    PreserveLeadingParentName = false,
                    AllowCSKeywords = false,
                    AllowVBKeywords = false,
                    FullyQualifiedName = false
                };
            }
            private set { }
        }

        public bool ProperCase { get; set; }
        public bool RemoveUnderscore { get; set; }
        public List<string> RemovePrefixes { get; set; }
        public List<string> RemoveSuffixes { get; set; }
        public string AddPrefix { get; set; }
        public string AddSuffix { get; set; }
        public PluralizationType Pluralization { get; set; }
        /// <summary>
        /// Nullable so that GetPreferences can treat null as a value missing from the file and fill
        /// it in.
        /// </summary>
        public Nullable<bool> DualLetterEndingToUpper { get; set; }
        public bool PreserveLeadingParentName { get; set; }

        /// <summary>
        /// Unknown is the value GetPreferences replaces with NoRegex for entity sets, entity types
        /// and properties.
        /// </summary>
        public RegExUsage RegExUsage { get; set; }
        public string RegEx { get; set; }
        public string RegExReplacement { get; set; }

        public bool AllowCSKeywords { get; set; }
        public bool AllowVBKeywords { get; set; }
        public bool FullyQualifiedName { get; set; }
    }
}
