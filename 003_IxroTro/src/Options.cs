/*
 * Holds the options for comparing the database, the SSDL and the CSDL, stored as XML in a file
 * named by appending ".compareOptions" to the model path. LoadOptions reads that file and fills in
 * any settings the stored XML lacks. It returns GetDefault when the file is missing or cannot be
 * read. Either way FileName points at the file for Save. Save stamps the current version, drops
 * non-permanent entries from every ignore list, writes the XML and attaches the file to the
 * project item when one is given.
 */
namespace IxroTro
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;

    using EnvDTE;

    [XmlRoot("CompareOptions", Namespace = "http://tools.example/edmxtools/compareoptions")]
    public class EDMXCompareOptions
    {
        /// <summary>
        /// Stored as an attribute of the root element. Save overwrites it with the current version
        /// every time.
        /// </summary>
        [XmlAttribute]
        public decimal Version { get; set; }

        /// <summary>
        /// XmlSerializer writes only public properties that have both accessors, which is why an
        /// empty setter is present. The fixed text is written to the file, and whatever is read
        /// back is discarded.
        /// </summary>
        public string Description
        {
            get
            {
                return "This file stores the various compare options for the Garbelio EDMX Tools model comparer.";
            }
            set
            {
            }
        }

        /// <summary>
        /// Not stored in the XML. LoadOptions and GetDefault set it to the options file path.
        /// </summary>
        [XmlIgnore]
        public string FileName { get; set; }

        public string ConnectString { get; set; }

        public DBCompareOptions DB { get; set; }

        public SSDLCompareOptions SSDL { get; set; }

        public CSDLCompareOptions CSDL { get; set; }

        public CSDLvsSSDLOptions CSDLvsSSDL { get; set; }

        /// <summary>
        /// Kept separately from ModelFirstOptions.InheritanceStrategy. The two are aligned only
        /// when LoadOptions builds ModelFirstOptions or GetDefault sets both.
        /// </summary>
        public GarbelioEDMXTools.EDMXInheritanceStrategyEnum InheritanceStrategy { get; set; }

        public EFModelFirstOptions ModelFirstOptions { get; set; }

        public static EDMXCompareOptions LoadOptions(string modelFile)
        {
            string preferenceFile = modelFile + ".compareOptions";

            try
            {
                if (new FileInfo(preferenceFile).Exists)
                {
                    XmlSerializer x = new XmlSerializer(typeof(EDMXCompareOptions));
                    EDMXCompareOptions result;
                    // The using block closes the file before the defaulting below runs, and also
                    // when deserialization throws.
                    using (FileStream stream = new FileStream(preferenceFile, FileMode.Open, FileAccess.Read))
                    {
                        result = (EDMXCompareOptions)x.Deserialize(stream);
                    }

                    // Each check below fills a setting that the stored file left null, empty or
                    // Unknown, so a file without it still loads with a usable value.
                    if (result.CSDLvsSSDL == null)
                    {
                        result.CSDLvsSSDL = new CSDLvsSSDLOptions
                        {
                            MemberType = true,
                            KeyMembership = true,
                            Collation = true,
                            DefaultValue = true,
                            StoreGeneratedPattern = true
                        };
                    }

                    if (result.DB.IdentityConstraints == null)
                    {
                        result.DB.IdentityConstraints = new List<string>{ "newid()", "newsequentialid()" };
                    }

                    if (result.DB.ComputedConstraints == null)
                    {
                        result.DB.ComputedConstraints = new List<string>();
                    }

                    // Writes the backing field directly. The public getter would supply the same
                    // value the first time it is read.
                    if (result.DB._guidIdentityDefaultConstraint == null)
                    {
                        result.DB._guidIdentityDefaultConstraint = "newsequentialid()";
                    }

                    // Unknown is treated as unset and replaced with TablePerTypeWithCFK, the same
                    // strategy GetDefault uses.
                    if (result.InheritanceStrategy == GarbelioEDMXTools.EDMXInheritanceStrategyEnum.Unknown)
                    {
                        result.InheritanceStrategy = GarbelioEDMXTools.EDMXInheritanceStrategyEnum.TablePerTypeWithCFK;
                    }

                    if (result.ModelFirstOptions == null)
                    {
                        // Built after the strategy check, so the model-first options copy the
                        // value that has already been resolved.
                        result.ModelFirstOptions =
                             new EFModelFirstOptions()
                             {
                                 InheritanceStrategy = result.InheritanceStrategy,
                                 DefaultSchemaName = "dbo",
                                 LowercaseNames = false,
                                 SplitNames = false,
                                 TableName = TableNameOptionEnum.EntityTypeName
                             };
                    }

                    if (string.IsNullOrEmpty(result.DB.InferFKSideRegexMatch))
                    {
                        // With these defaults, a name made only of word characters, such as
                        // CustomerID, maps to itself on the FK side and to "%pktable%_CustomerID"
                        // on the PK side. The replacement is reset only when the match pattern is
                        // empty, and then any stored replacement is overwritten.
                        result.DB.InferFKSideRegexMatch = @"^([\w\d]*)$";
                        result.DB.InferFKSideRegexReplacement = @"$1";
                    }

                    if (string.IsNullOrEmpty(result.DB.InferPKSideRegexMatch))
                    {
                        result.DB.InferPKSideRegexMatch = @"^([\w\d]*)$";
                        result.DB.InferPKSideRegexReplacement = @"%pktable%_$1";
                    }


                    result.FileName = preferenceFile;
                    return result;
                }
                else
                {
                    return GetDefault(preferenceFile);
                }
            }
            catch
            {
                // Any exception while reading or filling in settings returns the full defaults for
                // the same path, so a later Save replaces the stored file.
                return GetDefault(preferenceFile);
            }
        }

        /// <summary>
        /// Every DB, SSDL, CSDL and CSDLvsSSDL flag set here is true. The Infer settings are left
        /// false and their regex strings null. The table and procedure ignore lists start with
        /// sysdiagrams and the diagram procedures. Every other ignore list is empty but non-null,
        /// so Save can call RemoveAll on each one.
        /// </summary>
        private static EDMXCompareOptions GetDefault(string preferenceFile)
        {
            return new EDMXCompareOptions
            {
                Version = VersionChecker.GetCurrentVersion(),
                FileName = preferenceFile,
                InheritanceStrategy = GarbelioEDMXTools.EDMXInheritanceStrategyEnum.TablePerTypeWithCFK,
                DB = new DBCompareOptions
                {
                    NewTables = true,
                    NewViews = true,
                    NewMembers = true,
                    ChangedMembers = true,
                    MemberDataType = true,
                    MemberNullability = true,
                    MemberMaxLength = true,
                    MemberPrecisionScale = true,
                    MemberIsPrimaryKey = true,
                    MemberIsIdentity = true,
                    MemberIsComputed = true,
                    MemberDefaultConstraints = true,
                    NewFKs = true,
                    NewProcs = true,
                    ChangedProcs = true,
                    ParamCount = true,
                    ParamDataType = true,
                    ParamMaxLength = true,
                    ParamPrecisionScale = true,
                    ProcReturnType = true,
                    IgnoreTablesViews = new List<IgnoreItem>
                    {
                        new IgnoreItem(true, "dbo.sysdiagrams")
                    },
                    IgnoreMembers = new List<IgnoreItem>(),
                    IgnoreFKs = new List<IgnoreItem>(),
                    IgnoreProcs = new List<IgnoreItem>
                    {
                        new IgnoreItem(true, "dbo.sp_upgraddiagrams"),
                        new IgnoreItem(true, "dbo.sp_helpdiagrams"),
                        new IgnoreItem(true,"dbo.sp_helpdiagramdefinition"),
                        new IgnoreItem(true, "dbo.sp_creatediagram"),
                        new IgnoreItem(true, "dbo.sp_renamediagram"),
                        new IgnoreItem(true, "dbo.sp_alterdiagram"),
                        new IgnoreItem(true, "dbo.sp_dropdiagram"),
                        new IgnoreItem(true, "dbo.fn_diagramobjects")
                    },
                    IgnoreProcParams = new List<IgnoreItem>(),
                    IdentityConstraints =
                        new List<string>
                        {
                            "newid()",
                            "newsequentialid()"
                        },
                    GuidIdentityDefaultConstraint = "newsequentialid()",
                    ComputedConstraints = new List<string>()
                },
                SSDL = new SSDLCompareOptions
                {
                    TablesNotInDB = true,
                    ViewsNotInDB = true,
                    MembersNotInDB = true,
                    ProceduresNotInDB = true,
                    FKsNotInDB = true,

                    EntitiesNotInCSDL = true,
                    MembersNotInCSDL = true,
                    AssociationsNotInCSDL = true,
                    FunctionsNotInCSDL = true,

                    IgnoreEntitySets = new List<IgnoreItem>(),
                    IgnoreEntityTypes = new List<IgnoreItem>(),
                    IgnoreMembers = new List<IgnoreItem>(),
                    IgnoreAssociations = new List<IgnoreItem>(),
                    IgnoreFunctions = new List<IgnoreItem>(),
                    IgnoreFunctionParams = new List<IgnoreItem>()
                },

                CSDL = new CSDLCompareOptions
                {
                    EntitiesNotInSSDL = true,
                    MembersNotInSSDL = true,
                    AssociationsNotInSSDL = true,
                    FunctionsNotInSSDL = true,

                    IgnoreEntitySets = new List<IgnoreItem>(),
                    IgnoreEntityTypes = new List<IgnoreItem>(),
                    IgnoreMembers = new List<IgnoreItem>(),
                    IgnoreAssociations = new List<IgnoreItem>(),
                    IgnoreFunctions = new List<IgnoreItem>(),
                    IgnoreFunctionParams = new List<IgnoreItem>()
                },

                CSDLvsSSDL = new CSDLvsSSDLOptions
                {
                    MemberType = true,
                    KeyMembership = true,
                    StoreGeneratedPattern = true,
                    DefaultValue = true,
                    Collation = true
                },

                ModelFirstOptions = new EFModelFirstOptions
                {
                    InheritanceStrategy = GarbelioEDMXTools.EDMXInheritanceStrategyEnum.TablePerTypeWithCFK,
                    DefaultSchemaName = "dbo",
                    LowercaseNames = false,
                    SplitNames = false,
                    TableName = TableNameOptionEnum.EntityTypeName
                }
            };
        }

        public void Save(ProjectItem projectItem)
        {
            // The version is stamped before writing, so the stored file records the version that
            // wrote it.
            this.Version = VersionChecker.GetCurrentVersion();
            // Removes entries whose Permanent is false from all seventeen lists below. This
            // changes the in-memory lists as well as the file. Each list must be non-null here, or
            // RemoveAll throws.
            RemoveTemp(this.DB.IgnoreFKs);
            RemoveTemp(this.DB.IgnoreMembers);
            RemoveTemp(this.DB.IgnoreProcParams);
            RemoveTemp(this.DB.IgnoreProcs);
            RemoveTemp(this.DB.IgnoreTablesViews);

            RemoveTemp(this.SSDL.IgnoreAssociations);
            RemoveTemp(this.SSDL.IgnoreEntitySets);
            RemoveTemp(this.SSDL.IgnoreEntityTypes);
            RemoveTemp(this.SSDL.IgnoreFunctionParams);
            RemoveTemp(this.SSDL.IgnoreFunctions);
            RemoveTemp(this.SSDL.IgnoreMembers);

            RemoveTemp(this.CSDL.IgnoreAssociations);
            RemoveTemp(this.CSDL.IgnoreEntitySets);
            RemoveTemp(this.CSDL.IgnoreEntityTypes);
            RemoveTemp(this.CSDL.IgnoreFunctionParams);
            RemoveTemp(this.CSDL.IgnoreFunctions);
            RemoveTemp(this.CSDL.IgnoreMembers);

            // The value returned here is passed back to SetAttributes after the write. Exceptions
            // from the write reach the caller, but failures while attaching the file to the
            // project are swallowed below.
            var fa = FileName.MakeFileWriteable();
            XmlSerializer x = new XmlSerializer(typeof(EDMXCompareOptions));
            // FileMode.Create truncates an existing file, so the new XML replaces all earlier
            // contents.
            FileStream stream = new FileStream(this.FileName, FileMode.Create, FileAccess.Write);
            x.Serialize(stream, this);
            stream.Flush();
            stream.Close();

            this.FileName.SetAttributes(fa);

            if (projectItem != null && projectItem.ProjectItems != null)
            {
                try
                {
                    VSProject.AddRelatedFile(projectItem, FileName);
                }
                catch
                {
                }
            }
        }

        private void RemoveTemp(List<IgnoreItem> list)
        {
            list.RemoveAll(t => t.Permanent == false);
        }
    }

    /// <summary>
    /// Database-side compare switches, ignore lists and FK-inference settings. Each public
    /// read/write property is serialized as a child element.
    /// </summary>
    public class DBCompareOptions
    {
        public bool NewTables { get; set; }

        public bool NewViews { get; set; }

        public bool NewMembers { get; set; }

        public bool ChangedMembers { get; set; }

        public bool MemberDataType { get; set; }

        public bool MemberNullability { get; set; }

        public bool MemberMaxLength { get; set; }

        public bool MemberPrecisionScale { get; set; }

        public bool MemberIsPrimaryKey { get; set; }

        public bool MemberIsIdentity { get; set; }

        public bool MemberIsComputed { get; set; }

        public bool MemberDefaultConstraints { get; set; }

        public bool NewFKs { get; set; }

        public bool NewProcs { get; set; }

        public bool ChangedProcs { get; set; }

        public bool ParamCount { get; set; }

        public bool ParamDataType { get; set; }

        public bool ParamMaxLength { get; set; }

        public bool ParamPrecisionScale { get; set; }

        public bool ProcReturnType { get; set; }

        public List<IgnoreItem> IgnoreTablesViews { get; set; }

        public List<IgnoreItem> IgnoreMembers { get; set; }

        public List<IgnoreItem> IgnoreFKs { get; set; }

        public List<IgnoreItem> IgnoreProcs { get; set; }

        public List<IgnoreItem> IgnoreProcParams { get; set; }

        /// <summary>
        /// Serialized as an IdentityConstraints element that holds one Constraint element per
        /// string.
        /// </summary>
        [XmlArray("IdentityConstraints")]
        [XmlArrayItem("Constraint")]
        public List<string> IdentityConstraints { get; set; }

        [XmlArray("ComputedConstraints")]
        [XmlArrayItem("Constraint")]
        public List<string> ComputedConstraints { get; set; }

        /// <summary>
        /// Because the field is internal, LoadOptions can test it for null directly, without going
        /// through the getter's fallback.
        /// </summary>
        internal string _guidIdentityDefaultConstraint;

        public string GuidIdentityDefaultConstraint
        {
            get
            {
                // A null or empty value is replaced with newsequentialid() and stored back, so the
                // fallback runs once and then stays in the field.
                if (string.IsNullOrEmpty(_guidIdentityDefaultConstraint))
                {
                    _guidIdentityDefaultConstraint = "newsequentialid()";
                }
                return _guidIdentityDefaultConstraint;
            }
            set
            {
                _guidIdentityDefaultConstraint = value;
            }
        }

        public bool InferForeignKeyConstraintsForTables { get; set; }

        public bool InferForeignKeyConstraintsForViews { get; set; }

        public bool InferFKsWithPKTablePrefix { get; set; }

        public bool InferredFKsUseUnderscoreSeparator { get; set; }

        public bool InferOneToOneFKs { get; set; }

        public bool InferUsingRegexMatching { get; set; }

        /// <summary>
        /// LoadOptions checks only the match strings. An empty match string causes both the match
        /// and the replacement to be reset.
        /// </summary>
        public string InferFKSideRegexMatch { get; set; }

        public string InferFKSideRegexReplacement { get; set; }

        public string InferPKSideRegexMatch { get; set; }

        public string InferPKSideRegexReplacement { get; set; }
    }

    /// <summary>
    /// SSDL-side report switches, plus six ignore lists that Save prunes of non-permanent entries.
    /// </summary>
    public class SSDLCompareOptions
    {
        public bool TablesNotInDB { get; set; }

        public bool ViewsNotInDB { get; set; }

        public bool MembersNotInDB { get; set; }

        public bool ProceduresNotInDB { get; set; }

        public bool FKsNotInDB { get; set; }

        public bool EntitiesNotInCSDL { get; set; }

        public bool MembersNotInCSDL { get; set; }

        public bool AssociationsNotInCSDL { get; set; }

        public bool FunctionsNotInCSDL { get; set; }

        public List<IgnoreItem> IgnoreEntitySets { get; set; }

        public List<IgnoreItem> IgnoreEntityTypes { get; set; }

        public List<IgnoreItem> IgnoreMembers { get; set; }

        public List<IgnoreItem> IgnoreAssociations { get; set; }

        public List<IgnoreItem> IgnoreFunctions { get; set; }

        public List<IgnoreItem> IgnoreFunctionParams { get; set; }
    }
}
