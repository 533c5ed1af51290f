/*
 * Describes one SQL Server table or view column read from the system catalog, and turns its raw
 * metadata into the forms other code needs. These include a T-SQL type declaration with
 * nullability and identity, a CLR type name, an update-check mode, and flags for key, generated
 * and unsupported columns. GetTableColumns builds the list with separate LINQ queries for columns,
 * defaults, primary or unique index keys and MS_Description properties. It loads the last three
 * into memory and matches them to each column by object id and column id. The SQL Server 2000
 * branch reads the older compatibility tables in the same way. Most derived properties call
 * TypeName.ToLower(), so TypeName must be set before any of them is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data.Linq.Mapping;

namespace IxroTro
{
    partial class DBColumn
    {

        /// <summary>
        /// Catalog column id (column_id or colid); GetTableColumns sorts by it within each table
        /// and matches defaults, keys and descriptions on it.
        /// </summary>
        public int Ordinal { get; set; }

        private string _colName;
        public string ColName
        {
            get { return _colName; }
            set { _colName = value; }
        }

        /// <summary>
        /// Computed from ColName through NameTools.EscapeName on every read; the setter discards
        /// its value, so the escaped form always follows ColName.
        /// </summary>
        public string EscapedColName
        {
            get
            {
                return NameTools.EscapeName(ColName);
            }
            private set
            { }
        }

        public string TypeName { get; set; }

        public bool IsNullable { get; set; }

        public bool IsIdentity { get; set; }

        public bool IsComputed { get; set; }

        public string DefaultConstraint { get; set; }

        /// <summary>
        /// True only for the listed type names whose declaration carries a length; the match
        /// ignores case, and a null TypeName throws here as in the other type switches.
        /// </summary>
        public bool MaxLengthApplies
        {
            get
            {
                switch (TypeName.ToLower())
                {
                    case "varbinary":
                    case "varchar":
                    case "char":
                    case "nvarchar":
                    case "nchar":
                    case "sysname":
                    case "binary":
                    case "xml":
                    case "timestamp":
                    case "rowversion":
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Marks the two-byte character types; MaxLength uses it to turn the stored byte length
        /// into a character count.
        /// </summary>
        public bool IsUnicode
        {
            get
            {
                switch (TypeName.ToLower())
                {
                    case "nvarchar":
                    case "nchar":
                    case "sysname":
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Length in bytes as stored in the catalog; DBType writes -1 as (max), and 0 gets no size
        /// at all.
        /// </summary>
        private short _maxLength;
        /// <summary>
        /// The setter takes bytes and the getter returns characters for Unicode types, so the two
        /// are not symmetric: an nvarchar stored as 100 bytes reads back as 50.
        /// </summary>
        public short MaxLength
        {
            get
            {
                // Only positive lengths are halved, so -1 (max) and 0 pass through unchanged for
                // Unicode types too.
                if (IsUnicode && _maxLength > 0)
                    return (short)(_maxLength / 2);
                else
                    return _maxLength;
            }
            set
            {
                _maxLength = value;
            }
        }

        /// <summary>
        /// True only for decimal and numeric, the types whose declaration takes precision and
        /// scale.
        /// </summary>
        public bool PrecisionScaleApplies
        {
            get
            {
                switch (TypeName.ToLower())
                {
                    case "decimal":
                    case "numeric":
                        return true;
                    default:
                        return false;
                }
            }
        }
        public byte Precision { get; set; }
        public byte Scale { get; set; }

        public bool IsPrimaryKey { get; set; }
        public bool IsAlternateKey { get; set; }
        public string SchemaName { get; set; }
        public string TableName { get; set; }
        /// <summary>
        /// Raw MS_Description value from the extended properties catalog, held as object because
        /// the catalog value is not always a string.
        /// </summary>
        public object ExtPropDescription { get; set; }
        /// <summary>
        /// Returns the description only when the stored value is a string; a missing description
        /// and any other value type both give null.
        /// </summary>
        public string DescriptionText
        {
            get
            {
                if ((ExtPropDescription != null) && (ExtPropDescription is string))
                    return (string)ExtPropDescription;
                else
                    return null;

            }
        }

        /// <summary>
        /// Collation name from the catalog; SQL Server reports none for non-character types.
        /// </summary>
        public string Collation { get; set; }


        /// <summary>
        /// Decides whether the database supplies the value. Identity, computed and timestamp
        /// columns qualify outright; otherwise the default text must match an entry of
        /// preferences.AutoGenConstraints.
        /// </summary>
        public bool IsDBGenerated(SyncPreferences preferences)
        {
            string cleanConstraint = null;
            // Defaults of two characters or fewer are ignored. Otherwise the text is lower-cased
            // and trimmed, and one outer pair of parentheses is removed, so (NEWID()) becomes
            // newid() and ((0)) becomes (0) before the lookup.
            if ((DefaultConstraint != null) && (DefaultConstraint.Length > 2))
            {
                cleanConstraint = DefaultConstraint.ToLower().Trim();
                if (cleanConstraint.StartsWith("(") && cleanConstraint.EndsWith(")"))
                    cleanConstraint = cleanConstraint.Substring(1, cleanConstraint.Length - 2);
            }
            return (IsIdentity || IsComputed ||
                (TypeName.ToLower() == "timestamp") || 
                ((cleanConstraint != null) && (preferences.AutoGenConstraints.Contains(cleanConstraint))));
        }

        /// <summary>
        /// The listed large-object and binary type names get UpdateCheck.Never, which leaves them
        /// out of the optimistic concurrency check Linq-to-SQL makes on update; every other name,
        /// recognised or not, gets Always.
        /// </summary>
        public UpdateCheck UpdateCheck
        {
            get
            {
                switch (TypeName.ToLower())
                {
                    case "text":
                    case "ntext":
                    case "xml":
                    case "image":
                    case "variant":
                    case "binary":
                    case "varbinary":
                        return UpdateCheck.Never;
                    default:
                        return UpdateCheck.Always;
                }
            }
            private set { }
        }

        /// <summary>
        /// Builds the T-SQL type declaration: the type name, a size where one applies, then NOT
        /// NULL when the column is not nullable and IDENTITY when it is an identity. A non-null
        /// identity int gives int NOT NULL IDENTITY.
        /// </summary>
        public string DBType
        {
            get
            {
                switch (TypeName.ToLower())
                {
                    case "uniqueidentifier":
                    case "smalldatetime":
                    case "image":
                    case "datetime":
                    case "datetime2":
                    case "date":
                    case "time":
                    case "bit":
                    case "text":
                    case "tinyint":
                    case "smallint":
                    case "int":
                    case "ntext":
                    case "bigint":
                    case "xml":
                    case "real":
                    case "money":
                    case "float":
                    case "smallmoney":
                        return TypeName + (!IsNullable ? " NOT NULL" : "")
                             + (IsIdentity ? " IDENTITY" : "");
                    // sql_variant is written as Variant and timestamp as rowversion; the
                    // nullability and identity suffixes are added as for the other types.
                    case "sql_variant":
                        return ("Variant" + (!IsNullable ? " NOT NULL" : "")
                             + (IsIdentity ? " IDENTITY" : ""));
                    case "timestamp":
                        return ("rowversion" + (!IsNullable ? " NOT NULL" : "")
                             + (IsIdentity ? " IDENTITY" : ""));
                    // Both names are written as decimal. Precision 10 with Scale 2 gives
                    // decimal(10,2), and Precision 0 writes no size.
                    case "decimal":
                    case "numeric":
                        // Precision and scale are written whenever precision is positive, so
                        // decimal(10,0) keeps its precision.
                        return ("decimal" + ((Precision > 0) ? "(" + Precision + "," + Scale + ")" : "")
                            + (!IsNullable ? " NOT NULL" : "") + (IsIdentity ? " IDENTITY" : ""));

                    case "varbinary":
                    case "varchar":
                    case "char":
                    case "binary":
                        // MaxLength 50 gives varchar(50), -1 gives varchar(max) and 0 gives the
                        // bare type name.
                        return (TypeName + (MaxLength > 0 ? "(" + MaxLength.ToString() + ")" : (MaxLength == -1 ? "(max)" : ""))
                           + (!IsNullable ? " NOT NULL" : "") + (IsIdentity ? " IDENTITY" : ""));

                    case "nvarchar":
                    case "nchar":
                    case "sysname":
                        // MaxLength is already a character count here, so an nvarchar stored as
                        // 200 bytes is written nvarchar(100).
                        return (TypeName + (MaxLength > 0 ? "(" + MaxLength.ToString() + ")" : (MaxLength == -1 ? "(max)" : ""))
                           + (!IsNullable ? " NOT NULL" : "") + (IsIdentity ? " IDENTITY" : ""));

                    // These three types are written as plain nvarchar or varbinary without a
                    // length, and only the NOT NULL suffix is added, never IDENTITY.
                    case "hierarchyid": //db compatibility level 100 and higher
                        return "nvarchar" + (!IsNullable ? " NOT NULL" : "");
                    case "geometry": //db compatibility level 100 and higher
                    case "geography": //db compatibility level 100 and higher
                        return "varbinary" + (!IsNullable ? " NOT NULL" : "");
                    default:
                        return TypeName + (!IsNullable ? " NOT NULL" : "")
                             + (IsIdentity ? " IDENTITY" : "");
                }
            }
        }

        public string CLRType
        {
            get
            {
                // Passes the character-count MaxLength, not the stored byte count, to
                // DBTools.CLRTypeFromDBType.
                return DBTools.CLRTypeFromDBType(TypeName, MaxLength);
            }
        }

        /// <summary>
        /// True only for the four listed type names.
        /// </summary>
        public bool EDMXUnsupported
        {
            get
            {
                switch (TypeName.ToLower())
                {
                    case "geography":
                    case "geometry":
                    case "hierarchyid":
                    case "sql_variant":
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Opens a DBSchemaDataContext on the connection string and disposes it after the overload
        /// below has built its list; any exception goes on to the caller.
        /// </summary>
        public static List<DBColumn> GetTableColumns(string connectString, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            try
            {
                using (DBSchemaDataContext dbschema = new DBSchemaDataContext(connectString))
                {
                    return GetTableColumns(dbschema, qualifiedTableName, dbServerVersion);
                }
            }
            catch (Exception x)
            {
                throw (x);
            }
        }

        /// <summary>
        /// Reads the columns of one table or view, or of all of them when qualifiedTableName is
        /// null, in column order, with their default, key membership and MS_Description.
        /// </summary>
        public static List<DBColumn> GetTableColumns(DBSchemaDataContext dc, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            // Both names stay null when qualifiedTableName is null; the filters below are then
            // skipped, and every user table and view in the database is returned.
            string schemaName = null, tableName = null;
            if (qualifiedTableName != null)
                NameTools.UnQualifyTableName(qualifiedTableName, out schemaName, out tableName);

            // SQL Server 2005 and the later versions listed here, including Azure, share the sys
            // catalog views; a version that is neither these nor SQL2000 throws
            // NotImplementedException.
            if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008 || dbServerVersion == DBServerVersion.SQLAzure || dbServerVersion == DBServerVersion.SQL2012 || dbServerVersion == DBServerVersion.SQL2014)
            {
                // Only user tables (U) and views (V) are kept. The type join on the user type id
                // gives the declared type name, so an alias type appears under its own name and
                // falls to the default branch of each type switch.
                var columns = from c in dc.SysColumns
                              join o in dc.SysObjects on c.ObjectID equals o.ObjectID
                              join s in dc.SysSchemas on o.SchemaID equals s.SchemaID
                              join t in dc.SysTypes on c.UserTypeID equals t.UserTypeID
                              where o.Type == "U" || o.Type == "V"
                              select new { SchemaName = s.Name, TableName = o.Name, c.ObjectID, c.ColumnID, c.Name, TypeName = t.Name, c.MaxLength, c.Precision, c.Scale, c.IsNullable, c.IsIdentity, c.IsComputed, c.CollationName };
                // Default constraints, keyed by parent object id and column id, carrying their
                // definition text.
                var defaults = from d in dc.SysDefaultConstraints
                               join o in dc.SysObjects on d.ParentObjectID equals o.ObjectID
                               join s in dc.SysSchemas on o.SchemaID equals s.SchemaID
                               select new { SchemaName = s.Name, TableName = o.Name, d.ParentObjectID, d.ParentColumnID, d.Definition };
                // KeyOrdinal above 0 skips included columns, so only key columns of a primary key
                // or unique index are read; IsPrimaryKey later splits them into primary and
                // alternate keys.
                var keys = from ic in dc.SysIndexColumns
                           join i in dc.SysIndexes on new { ic.ObjectID, ic.IndexID } equals new { i.ObjectID, i.IndexID }
                           join o in dc.SysObjects on i.ObjectID equals o.ObjectID
                           join s in dc.SysSchemas on o.SchemaID equals s.SchemaID
                           where ic.KeyOrdinal > 0 && (i.IsPrimaryKey == true || i.IsUnique == true)
                           select new { SchemaName = s.Name, TableName = o.Name, ic.ObjectID, ic.ColumnID, i.IsPrimaryKey };
                // Class 1 with a positive minor id selects column-level properties of an object,
                // where the minor id is the column id; minor id 0 would describe the object
                // itself.
                var descriptions = from ep in dc.SysExtendedProperties
                                   join o in dc.SysObjects on ep.MajorID equals o.ObjectID
                                   join s in dc.SysSchemas on o.SchemaID equals s.SchemaID
                                   where ep.Class == 1 && ep.MinorID > 0 && ep.Name == "MS_Description"
                                   select new { SchemaName = s.Name, TableName = o.Name, ep.MajorID, ep.MinorID, ep.Value };
                // The filters are added to the query expressions before they run, so the schema
                // and table tests are done by the server.
                if (qualifiedTableName != null)
                {
                    columns = columns.Where(r => r.SchemaName == schemaName && r.TableName == tableName);
                    defaults = defaults.Where(r => r.SchemaName == schemaName && r.TableName == tableName);
                    keys = keys.Where(r => r.SchemaName == schemaName && r.TableName == tableName);
                    descriptions = descriptions.Where(r => r.SchemaName == schemaName && r.TableName == tableName);
                }
                // The three side lists are loaded once so each column can be matched in memory
                // rather than with one query per column.
                var defaultList = defaults.ToList();
                var keyList = keys.ToList();
                var descriptionList = descriptions.ToList();
                // Sorting happens in memory after loading, by object id then column id, so each
                // table's columns stay together in catalog order. A column takes the first
                // matching default and description. A column in both a primary key and a unique
                // index gets both IsPrimaryKey and IsAlternateKey.
                return columns.ToList().OrderBy(r => r.ObjectID).ThenBy(r => r.ColumnID).Select(r => new DBColumn
                {
                    Ordinal = r.ColumnID
                  , ColName = r.Name
                  , TypeName = r.TypeName
                  , MaxLength = r.MaxLength
                  , Precision = r.Precision
                  , Scale = r.Scale
                  , IsNullable = r.IsNullable == true
                  , IsIdentity = r.IsIdentity
                  , IsComputed = r.IsComputed
                  , Collation = r.CollationName
                  , SchemaName = r.SchemaName
                  , TableName = r.TableName
                  , DefaultConstraint = defaultList.Where(d => d.ParentObjectID == r.ObjectID && d.ParentColumnID == r.ColumnID).Select(d => d.Definition).FirstOrDefault()
                  , IsPrimaryKey = keyList.Any(k => k.ObjectID == r.ObjectID && k.ColumnID == r.ColumnID && k.IsPrimaryKey == true)
                  , IsAlternateKey = keyList.Any(k => k.ObjectID == r.ObjectID && k.ColumnID == r.ColumnID && k.IsPrimaryKey != true)
                  , ExtPropDescription = descriptionList.Where(d => d.MajorID == r.ObjectID && d.MinorID == r.ColumnID).Select(d => d.Value).FirstOrDefault()
                }).ToList();
            }
            else if (dbServerVersion == DBServerVersion.SQL2000)
            {
                // SQL Server 2000: owners stand in for schemas, identity is status bit 0x80, the
                // default's text is in syscomments and keys are read from sysindexes' status bits
                // (0x800 primary key, 0x2 unique).
                var columns = from c in dc.oldSysColumns
                              join o in dc.oldSysObjects on c.id equals o.id
                              join u in dc.oldSysUsers on o.uid equals u.uid
                              join t in dc.oldSysTypes on c.xusertype equals t.xusertype
                              where o.xtype == "U" || o.xtype == "V"
                              select new { SchemaName = u.name, TableName = o.name, c.id, c.colid, c.name, TypeName = t.name, c.length, c.xprec, c.xscale, c.isnullable, c.status, c.iscomputed, c.collation, c.cdefault };
                // sysindexkeys lists the columns of each index; the mask keeps indexes with either
                // bit set. Unlike the sys branch there is no key-ordinal test, so every listed
                // column counts.
                var keys = from k in dc.oldSysIndexKeys
                           join i in dc.oldSysIndexes on new { k.id, k.indid } equals new { i.id, i.indid }
                           join o in dc.oldSysObjects on i.id equals o.id
                           join u in dc.oldSysUsers on o.uid equals u.uid
                           where (i.status & 0x802) != 0
                           select new { SchemaName = u.name, TableName = o.name, k.id, k.colid, IsPrimaryKey = (i.status & 0x800) != 0 };
                // Keeps the rows named MS_Description with the type value shown; smallid holds the
                // column id they are matched on.
                var descriptions = from ep in dc.oldSysProperties
                                   join o in dc.oldSysObjects on ep.id equals o.id
                                   join u in dc.oldSysUsers on o.uid equals u.uid
                                   where ep.type == 4 && ep.name == "MS_Description"
                                   select new { SchemaName = u.name, TableName = o.name, ep.id, ep.smallid, ep.value };
                if (qualifiedTableName != null)
                {
                    columns = columns.Where(r => r.SchemaName == schemaName && r.TableName == tableName);
                    keys = keys.Where(r => r.SchemaName == schemaName && r.TableName == tableName);
                    descriptions = descriptions.Where(r => r.SchemaName == schemaName && r.TableName == tableName);
                }
                // syscomments can split one default's text over several rows numbered by colid.
                // The rows are deduplicated, since several columns can share a default object,
                // then ordered by colid so string.Concat below rebuilds the text in order. Joining
                // on the columns query limits them to defaults the selected columns use.
                var defaultList = (from cm in dc.oldSysComments join r in columns on cm.id equals r.cdefault select new { cm.id, cm.colid, cm.text }).Distinct().ToList().OrderBy(d => d.colid).ToList();
                var columnList = columns.ToList();
                var keyList = keys.ToList();
                var descriptionList = descriptions.ToList();
                // A cdefault of 0 means no default object and gives null; isnullable and
                // iscomputed are compared with 1, and the identity bit is read from status.
                return columnList.OrderBy(r => r.id).ThenBy(r => r.colid).Select(r => new DBColumn
                {
                    Ordinal = r.colid
                  , ColName = r.name
                  , TypeName = r.TypeName
                  , MaxLength = r.length
                  , Precision = r.xprec
                  , Scale = r.xscale
                  , IsNullable = r.isnullable == 1
                  , IsIdentity = (r.status & 0x80) != 0
                  , IsComputed = r.iscomputed == 1
                  , Collation = r.collation
                  , SchemaName = r.SchemaName
                  , TableName = r.TableName
                  , DefaultConstraint = r.cdefault == 0 ? null : string.Concat(defaultList.Where(d => d.id == r.cdefault).Select(d => d.text).ToArray())
                  , IsPrimaryKey = keyList.Any(k => k.id == r.id && k.colid == r.colid && k.IsPrimaryKey)
                  , IsAlternateKey = keyList.Any(k => k.id == r.id && k.colid == r.colid && !k.IsPrimaryKey)
                  , ExtPropDescription = descriptionList.Where(d => d.id == r.id && d.smallid == r.colid).Select(d => d.value).FirstOrDefault()
                }).ToList();
            }
            else
            {
                throw new NotImplementedException("Unsupported database version.");
            }
        }

        /// <summary>
        /// Joins schema, table and column with dots and no escaping; the setter discards its value.
        /// </summary>
        public string FullName
        {
            get { return this.SchemaName + "." + this.TableName + "." + this.ColName; }
            private set
            { }
        }

        /// <summary>
        /// Appends key, identity, computed and default notes to DBType for display. A non-null
        /// identity primary key int reads int NOT NULL IDENTITY, PK, identity, because DBType
        /// already holds IDENTITY.
        /// </summary>
        public string DBTypeDescription
        {
            get
            {
                return DBType
                            + (IsPrimaryKey ? ", PK" : String.Empty)
                            + (IsIdentity ? ", identity" : String.Empty)
                            + (IsComputed ? ", computed" : String.Empty)
                            + (!string.IsNullOrEmpty(DefaultConstraint) ? ", default:" + DefaultConstraint : String.Empty);
            }
            private set { }
        }

        /// <summary>
        /// Matches both names for the row-version type, ignoring case.
        /// </summary>
        public bool IsTimestamp
        {
            get
            {
                switch (TypeName.ToLower())
                {
                    case "timestamp":
                    case "rowversion":
                        return true;
                    default:
                        return false;
                }
            }
        }

    }
}
