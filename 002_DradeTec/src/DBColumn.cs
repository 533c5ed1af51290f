/*
 * Describes one database column read from schema metadata and derives mapping values from its SQL
 * type name: whether a length or precision applies, the LINQ to SQL update check, a DbType string,
 * the CLR type and a readable summary. Each type check lower-cases TypeName first, so TypeName
 * must be set before these are read. GetTableColumns opens a schema data context, passes it to the
 * overload that takes the context, and disposes the context once the list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq.Mapping;

namespace DradeTec
{
    internal partial class DBColumn
    {
        public int Ordinal { get; set; }

        private string _colName;
        public string ColName
        {
            get
            {
                return _colName;
            }
            set
            {
                _colName = value;
            }
        }

        /// <summary>
        /// Recomputed on each read from ColName through NameTools.EscapeName; the setter does
        /// nothing, so assigning to it has no effect.
        /// </summary>
        public string EscapedColName { get { return NameTools.EscapeName(ColName); } private set { } }

        public string TypeName { get; set; }
        public bool IsNullable { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsComputed { get; set; }
        public string DefaultConstraint { get; set; }

        /// <summary>
        /// Type names match in any case, so "VarChar" counts here, but a null TypeName throws.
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
        private short _maxLength;
        public short MaxLength
        {
            get
            {
                // For nvarchar, nchar and sysname, a positive stored value is halved with integer
                // division, so 100 reads as 50; zero and negatives such as -1 pass through
                // unchanged.
                if (IsUnicode && _maxLength > 0)
                {
                    return (short)(_maxLength / 2);
                }
                return _maxLength;
            }
            set
            {
                _maxLength = value;
            }
        }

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
        public Byte Precision { get; set; }  //numeric and decimal only
        public Byte Scale { get; set; }  //numeric and decimal only
        public bool IsPrimaryKey { get; set; }

        public string SchemaName { get; set; }
        public string TableName { get; set; }

        public object ExtPropDescription { get; set; }
        /// <summary>
        /// ExtPropDescription is kept as object, and only a string value is exposed here; any other
        /// value gives null.
        /// </summary>
        public string DescriptionText
        {
            get
            {
                if (ExtPropDescription != null && ExtPropDescription is string)
                {
                    return (string)ExtPropDescription;
                }
                return null;
            }
        }
        public string Collation { get; set; }

        /// <summary>
        /// A column counts as generated by the database when it is an identity column, is computed,
        /// has type timestamp, or has a default whose normalized text appears in
        /// preferences.AutoGenConstraints.
        /// </summary>
        public bool IsDBGenerated(SyncPreferences preferences)
        {
            string normalDefaultConstraint = null;
            // Defaults of two characters or fewer, such as "()", stay null and never match the
            // preference list.
            if (DefaultConstraint != null && DefaultConstraint.Length > 2)
            {
                normalDefaultConstraint = DefaultConstraint.ToLower().Trim();
                if (normalDefaultConstraint.StartsWith("(") && normalDefaultConstraint.EndsWith(")"))
                {
                    // One pair of enclosing parentheses is stripped after lower-casing and
                    // trimming, so "(GETDATE())" becomes "getdate()", and "((0))" becomes "(0)".
                    normalDefaultConstraint = normalDefaultConstraint.Substring(1, normalDefaultConstraint.Length - 2);
                }
            }
            return (IsIdentity || IsComputed || TypeName.ToLower() == "timestamp" ||
                (normalDefaultConstraint != null && preferences.AutoGenConstraints.Contains(normalDefaultConstraint)));
        }

        /// <summary>
        /// Large-value and binary types map to UpdateCheck.Never, which keeps them out of LINQ to
        /// SQL conflict detection; every other name, unknown ones included, gets Always.
        /// </summary>
        public System.Data.Linq.Mapping.UpdateCheck UpdateCheck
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
                        return System.Data.Linq.Mapping.UpdateCheck.Never;
                }
                return System.Data.Linq.Mapping.UpdateCheck.Always;
            }
            private set { }
        }

        /// <summary>
        /// The string has the SQL type, then an optional length or precision suffix, then " NOT
        /// NULL" when the column is not nullable and " IDENTITY" when it is an identity column.
        /// </summary>
        public string DBType
        {
            get
            {
                switch (TypeName.ToLower())
                {
                    // These two types are renamed, so a non-null timestamp becomes "rowversion NOT
                    // NULL".
                    case "sql_variant":
                        return "Variant" + (IsNullable ? "" : " NOT NULL") + (IsIdentity ? " IDENTITY" : "");
                    case "timestamp":
                        return "rowversion" + (IsNullable ? "" : " NOT NULL") + (IsIdentity ? " IDENTITY" : "");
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
                        // TypeName is written with its original casing, because only the switch
                        // key is lower-cased.
                        return TypeName + (IsNullable ? "" : " NOT NULL") + (IsIdentity ? " IDENTITY" : "");
                    case "decimal":
                    case "numeric":
                        // The precision and scale are added whenever the precision is above zero,
                        // so decimal(18,0) keeps both.
                        return "decimal" + (Precision > 0 ? "(" + Precision + "," + Scale + ")" : "") + (!IsNullable ? " NOT NULL" : "") + (IsIdentity ? " IDENTITY" : "");
                    case "varbinary":
                    case "varchar":
                    case "char":
                    case "binary":
                        // A positive MaxLength is written in parentheses, -1 gives "(max)" and
                        // zero adds nothing, so a non-null varchar of length 50 gives "varchar(50)
                        // NOT NULL".
                        return TypeName + (MaxLength > 0 ? "(" + MaxLength.ToString() + ")" : (MaxLength == -1 ? "(max)" : "")) + (!IsNullable ? " NOT NULL" : "") + (IsIdentity ? " IDENTITY" : "");
                    case "nvarchar":
                    case "nchar":
                    case "sysname":
                        // MaxLength is already halved for these types, so a stored 100 is written
                        // as nvarchar(50).
                        return TypeName + (MaxLength > 0 ? "(" + MaxLength.ToString() + ")" : (MaxLength == -1 ? "(max)" : "")) + (!IsNullable ? " NOT NULL" : "") + (IsIdentity ? " IDENTITY" : "");
                    // hierarchyid, geometry and geography map to a plain string or binary type,
                    // and IDENTITY is never appended to them.
                    case "hierarchyid":
                        return "nvarchar" + (!IsNullable ? " NOT NULL" : "");
                    case "geometry":
                    case "geography":
                        return "varbinary" + (!IsNullable ? " NOT NULL" : "");
                    default:
                        return TypeName + (!IsNullable ? " NOT NULL" : "") + (IsIdentity ? " IDENTITY" : "");
                }
            }
        }

        public string CLRType
        {
            get
            {
                return DBTools.CLRTypeFromDBType(TypeName, MaxLength);
            }
        }

        /// <summary>
        /// Opens a schema data context, queries through the overload and disposes the context; any
        /// exception is thrown again to the caller.
        /// </summary>
        public static List<DBColumn> GetTableColumns(string connectString, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            try
            {
                using (var dbSchema = new DBSchemaDataContext(connectString))
                {
                    return GetTableColumns(dbSchema, qualifiedTableName, dbServerVersion);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string FullName
        {
            get
            {
                return SchemaName + "." + TableName + "." + ColName;
            }
            private set { }
        }

        public string DBTypeDescription
        {
            get
            {
                // Appends tags to DBType, so an int identity primary key gives "int NOT NULL
                // IDENTITY, PK, identity".
                return DBType +
                    (IsPrimaryKey ? ", PK" : string.Empty) +
                    (IsIdentity ? ", identity" : string.Empty) +
                    (IsComputed ? ", computed" : string.Empty) +
                    (!string.IsNullOrEmpty(DefaultConstraint) ? ", default:" + DefaultConstraint : string.Empty);

            }
            private set { }
        }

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
