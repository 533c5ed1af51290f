/*
 * Holds one column as read from the SQL Server catalog and derives from its TypeName a
 * column-definition type string, a .NET type name and an update-check setting for System.Data.Linq
 * mapping. GetTableColumns fills the stored properties from the catalog, picking the sys views for
 * 2005 and 2008 or the older system tables for 2000. The derived properties are computed from
 * TypeName on each read and call ToLower on it, so TypeName must be set before they are used.
 */
using System.Linq;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Garbelio.DBMLTools.Runtime
{
    internal partial class DBColumn
    {


        public string ColName { get; set; }

        public string TypeName { get; set; }

        public bool IsNullable { get; set; }

        public bool IsIdentity { get; set; }

        public bool IsComputed { get; set; }

        public string DefaultConstraint { get; set; }

        /// <summary>
        /// Catalog byte length: -1 means max, and for nvarchar, nchar and sysname it counts two
        /// bytes per character, which is why DBType and CLRType adjust for it.
        /// </summary>
        public short MaxLength { get; set; }

        public byte Precision { get; set; }

        public byte Scale { get; set; }

        public bool IsPrimaryKey { get; set; }

        /// <summary>
        /// Returns Never for the large-object, variant and binary types listed and Always for every
        /// other type; the private setter ignores any value it is given.
        /// </summary>
        public UpdateCheck UpdateCheck
        {
            get
            {
                // special exceptions to the usually "Always" default:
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
            private set
            {
            }
        }

        /// <summary>
        /// Builds the column type text, adding length or precision where the type takes one, " NOT
        /// NULL" when IsNullable is false, and " IDENTITY" for most types when IsIdentity is true.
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

                        // These fixed-size types are written with their catalog name as is, with
                        // no length, for example "int NOT NULL IDENTITY".
                        return TypeName + (IsNullable ? "" : " NOT NULL") + (IsIdentity ? " IDENTITY" : "");

                    case "sql_variant":

                        return "Variant" + (IsNullable ? "" : " NOT NULL") + (IsIdentity ? " IDENTITY" : "");

                    // The catalog name timestamp is written as rowversion.
                    case "timestamp":
                        return "rowversion" + (IsNullable ? "" : " NOT NULL") + (IsIdentity ? " IDENTITY" : "");

                    case "decimal":
                    case "numeric":
                        // Precision and scale are written whenever precision is above zero, so
                        // decimal(10,0) keeps its precision.
                        return "decimal" + (Precision > 0 ? "(" + Precision + "," + Scale + ")" : "") + (IsNullable ? "" : " NOT NULL") + (IsIdentity ? " IDENTITY" : "");

                    case "varbinary":
                    case "varchar":
                    case "char":
                    case "binary":
                        // MaxLength 50 gives varchar(50), -1 gives varchar(max), and 0 writes no
                        // length at all.
                        return TypeName + (MaxLength > 0 ? "(" + MaxLength.ToString() + ")" : ((MaxLength == -1) ? "(max)" : "")) + (IsNullable ? "" : " NOT NULL") + (IsIdentity ? " IDENTITY" : "");

                    case "nvarchar":
                    case "nchar":
                    case "sysname":
                        // The byte length is halved into characters: a non-nullable nvarchar with
                        // MaxLength 100 gives "nvarchar(50) NOT NULL".
                        return TypeName + (MaxLength > 0 ? "(" + (MaxLength / 2).ToString() + ")" : ((MaxLength == -1) ? "(max)" : "")) + (IsNullable ? "" : " NOT NULL") + (IsIdentity ? " IDENTITY" : "");

                    case "hierarchyid":
                        // we can 'describe' the type as nvarchar, but we won't be able to get the actual hierarchical value from it.
                        return "nvarchar" + (IsNullable ? "" : " NOT NULL");

                    // Spatial types are written as varbinary with no length and no identity,
                    // matching the Binary mapping in CLRType.
                    case "geometry":
                    case "geography":
                        return "varbinary" + (IsNullable ? "" : " NOT NULL");

                    default:
                        return TypeName + (IsNullable ? "" : " NOT NULL") + (IsIdentity ? " IDENTITY" : "");
                }
            }
        }

        /// <summary>
        /// Returns full .NET type names as strings. Binary-like types map to
        /// System.Data.Linq.Binary, and any type not listed falls back to System.String.
        /// </summary>
        public string CLRType
        {
            get
            {
                switch (TypeName.ToLower())
                {
                    #region Exact Numerics
                    case "tinyint":
                        return "System.Byte";
                    case "smallint":
                        return "System.Int16";
                    case "int":
                        return "System.Int32";
                    case "bigint":
                        return "System.Int64";
                    case "decimal":
                    case "numeric":
                    case "money":
                    case "smallmoney":
                        return "System.Decimal";
                    #endregion

                    #region Approximate Numerics
                    case "real":
                        return "System.Single";
                    case "float":
                        return "System.Double";
                    #endregion

                    #region Date and Time
                    case "smalldatetime":
                    case "datetime":
                    case "datetime2":
                    case "date":
                        return "System.DateTime";
                    case "time":
                        return "System.TimeSpan";
                    #endregion

                    #region other
                    case "image":
                        return "System.Data.Linq.Binary";
                    case "text":
                        return "System.String";
                    case "uniqueidentifier":
                        return "System.Guid";
                    case "sql_variant":
                        return "System.Object";
                    case "ntext":
                        return "System.String";
                    case "bit":
                        return "System.Boolean";
                    case "varbinary":
                        return "System.Data.Linq.Binary";
                    case "binary":
                        return "System.Data.Linq.Binary";
                    case "timestamp":
                        return "System.Data.Linq.Binary";
                    case "nvarchar":
                    case "varchar":
                        return "System.String";
                    case "char":
                        // char(1) has a catalog length of 1 and nchar(1) has a length of 2 bytes,
                        // so each single-character column maps to System.Char.
                        return (this.MaxLength == 1) ? "System.Char" : "System.String";
                    case "nchar":
                        return (this.MaxLength == 2) ? "System.Char" : "System.String";
                    case "xml":
                        return "System.Xml.Linq.XElement";
                    case "sysname":
                        return "System.String";
                    case "datetimeoffset":
                        return "System.DateTimeOffset";
                    case "hierarchyid":
                        return "System.String";
                    case "geometry":// CLR User-Defined Type
                    case "geography":
                        return "System.Data.Linq.Binary";
                    #endregion

                    default:
                        return "System.String";
                }
            }
        }

        /// <summary>
        /// Opens a DBSchemaDataContext for this call only, disposes it when the read completes, and
        /// lets any exception reach the caller.
        /// </summary>
        public static List<DBColumn> GetTableColumns(string connectString, string qualifiedTableName, DBServerVersion dbServerVersion)
        {

            try
            {
                using (var dcSchema = new DBSchemaDataContext(connectString))
                {
                    return GetTableColumns(dcSchema, qualifiedTableName, dbServerVersion);
                }
            } catch(System.Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Reads the columns of a table from the catalog, in column order.
        /// </summary>
        public static List<DBColumn> GetTableColumns(DBSchemaDataContext dc, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            string schemaName = null, tableName = null;
            // Splits the qualified name into a schema and a table, which the catalog queries then
            // match by exact name.
            NameTools.UnQualifyTableName(qualifiedTableName, out schemaName, out tableName);

            // Both branches run the catalog query in SQL, materialise the rows with ToList, and
            // then build the DBColumn objects in memory. DefaultConstraint and IsPrimaryKey are
            // not filled and keep their default values. In the 2005/2008 branch, a null
            // nullability value counts as not nullable because it is compared with true. In the
            // 2000 branch, a null status counts as 0, so the column is not marked as an identity.
            if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008)
            {
                return (from c in dc.SysColumns
                        join o in dc.SysObjects on c.ObjectID equals o.ObjectID
                        join s in dc.SysSchemas on o.SchemaID equals s.SchemaID
                        join t in dc.SysTypes on c.UserTypeID equals t.UserTypeID
                        where o.Name == tableName && s.Name == schemaName
                        orderby c.ColumnID
                        select new { c.Name, TypeName = t.Name, c.IsNullable, c.IsIdentity, c.IsComputed, c.MaxLength, c.Precision, c.Scale }
                    ).ToList()
                    .Select(r => new DBColumn
                    {
                        ColName = r.Name
                      , TypeName = r.TypeName
                      , IsNullable = r.IsNullable == true
                      , IsIdentity = r.IsIdentity
                      , IsComputed = r.IsComputed
                      , MaxLength = r.MaxLength
                      , Precision = r.Precision
                      , Scale = r.Scale
                    }).ToList();
            }
            else if (dbServerVersion == DBServerVersion.SQL2000)
            {
                // SQL Server 2000: owners stand in for schemas and identity is status bit 0x80.
                return (from c in dc.oldSysColumns
                        join o in dc.oldSysObjects on c.id equals o.id
                        join u in dc.oldSysUsers on o.uid equals u.uid
                        join t in dc.oldSysTypes on c.xusertype equals t.xusertype
                        where o.name == tableName && u.name == schemaName
                        orderby c.colid
                        select new { c.name, TypeName = t.name, c.isnullable, c.status, c.iscomputed, c.length, c.xprec, c.xscale }
                    ).ToList()
                    .Select(r => new DBColumn
                    {
                        ColName = r.name
                      , TypeName = r.TypeName
                      , IsNullable = r.isnullable == 1
                      , IsIdentity = ((r.status ?? 0) & 0x80) != 0
                      , IsComputed = r.iscomputed == 1
                      , MaxLength = r.length
                      , Precision = r.xprec
                      , Scale = r.xscale
                    }).ToList();
            }
            else
            {
                // Any server version other than the three handled above ends up here.
                throw new System.NotImplementedException("Unsupported database version.");
            }
        }
    }

}
