using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Linq.Mapping;

namespace IxroTro
{
    partial class DBColumn
    {

        public int Ordinal { get; set; }

        private string _colName;
        public string ColName
        {
            get { return _colName; }
            set { _colName = value; }
        }

        /// <summary>
        /// The setter ignores the value; the escaped name is always worked out from ColName.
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
        /// Types whose DDL can take a length; only the char and binary kinds get one in DBType.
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
        /// <summary>
        /// Unicode lengths are stored in bytes and returned in characters, e.g. nvarchar stored 100
        /// gives 50; -1 (max) and 0 are returned as they are.
        /// </summary>
        public short MaxLength
        {
            get
            {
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
        public object ExtPropDescription { get; set; }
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

        public string Collation { get; set; }


        /// <summary>
        /// A value is DB-generated for identity, computed and timestamp columns, or when the
        /// default matches a configured constraint with outer parentheses and case removed, e.g.
        /// "(GETDATE())" becomes "getdate()".
        /// </summary>
        public bool IsDBGenerated(SyncPreferences preferences)
        {
            string cleanConstraint = null;
            // Defaults of two characters or fewer are never cleaned and never match.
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
        /// Large, binary and variant types can't take part in optimistic concurrency checks, so
        /// they are never compared.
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
                    case "binary":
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
                    case "sql_variant":
                        return ("Variant" + (!IsNullable ? " NOT NULL" : "")
                             + (IsIdentity ? " IDENTITY" : ""));
                    case "timestamp":
                        return ("rowversion" + (!IsNullable ? " NOT NULL" : "")
                             + (IsIdentity ? " IDENTITY" : ""));
                    case "decimal":
                    case "numeric":
                        // Precision and scale are written only when both are positive, so
                        // decimal(10,0) comes out as plain "decimal".
                        return ("decimal" + ((Precision > 0 && Scale > 0) ? "(" + Precision + "," + Scale + ")" : "")
                            + (!IsNullable ? " NOT NULL" : "") + (IsIdentity ? " IDENTITY" : ""));

                    case "varbinary":
                    case "varchar":
                    case "char":
                        // MaxLength -1 means max; 0 writes no length.
                        return (TypeName + (MaxLength > 0 ? "(" + MaxLength.ToString() + ")" : (MaxLength == -1 ? "(max)" : ""))
                           + (!IsNullable ? " NOT NULL" : "") + (IsIdentity ? " IDENTITY" : ""));

                    case "nvarchar":
                    case "nchar":
                    case "sysname":
                        return (TypeName + (MaxLength > 0 ? "(" + MaxLength.ToString() + ")" : (MaxLength == -1 ? "(max)" : ""))
                           + (!IsNullable ? " NOT NULL" : "") + (IsIdentity ? " IDENTITY" : ""));

                    // These types are mapped to a plain varbinary or nvarchar with no length and
                    // no IDENTITY.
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
                return DBTools.CLRTypeFromDBType(TypeName, MaxLength);
            }
        }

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
        /// Opens and disposes a schema context on each call; the catch rethrows with throw x, which
        /// resets the stack trace.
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

        public string FullName
        {
            get { return this.SchemaName + "." + this.TableName + "." + this.ColName; }
            private set
            { }
        }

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
