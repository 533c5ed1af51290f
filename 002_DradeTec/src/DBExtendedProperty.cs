/*
 * Reads SQL Server extended properties for one table and its columns and returns them as flat
 * records. The qualified name is split into schema and table, then one of two query paths runs by
 * server version: catalog views for 2005 through 2014 and Azure, legacy system tables for 2000.
 * Each path builds a property query and a column query, narrows the properties by name and by the
 * table-only flag, and then maps each property's column id to a column name in memory. Any other
 * version throws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace DradeTec
{
    partial class DBExtendedProperty
    {
        /// <summary>
        /// Name of the extended property as stored on the server.
        /// </summary>
        public string PropertyName { get; set; }
        /// <summary>
        /// Null for a property on the table itself; otherwise the column's name, or null when no
        /// column has the property's column id.
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// The value exactly as the data context returns it, untyped.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Reads both the table's own properties and its columns' properties.
        /// </summary>
        public static List<DBExtendedProperty> GetTableExtendedProps(string connectString, string qualifiedTableName, string extendedPropertyName, DBServerVersion dbServerVersion)
        {
            return GetTableExtendedProps(connectString, qualifiedTableName, extendedPropertyName, false, dbServerVersion);
        }

        /// <summary>
        /// Reads the extended properties of a table and of its columns (ColumnName null for the
        /// table's own), or only the table's own when tableOnly is set; a null
        /// extendedPropertyName reads every property.
        /// </summary>
        public static List<DBExtendedProperty> GetTableExtendedProps(string connectString, string qualifiedTableName, string extendedPropertyName, bool tableOnly, DBServerVersion dbServerVersion)
        {
            string schemaName = null, tableName = null;
            // Both query branches filter on these two parts.
            NameTools.UnQualifyTableName(qualifiedTableName, out schemaName, out tableName);

            // The context is disposed when the method returns, so each query is materialized with
            // ToList inside this block.
            using (DBSchemaDataContext dc = new DBSchemaDataContext(connectString))
            {
                if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008 || dbServerVersion == DBServerVersion.SQLAzure || dbServerVersion == DBServerVersion.SQL2012 || dbServerVersion == DBServerVersion.SQL2014)
                {
                    // Class 1 covers properties on objects and their columns; MinorID 0 marks the
                    // object itself, and any other value is a column id.
                    var props = from ep in dc.SysExtendedProperties
                                join o in dc.SysObjects on ep.MajorID equals o.ObjectID
                                join s in dc.SysSchemas on o.SchemaID equals s.SchemaID
                                where ep.Class == 1 && o.Name == tableName && s.Name == schemaName
                                select new { ep.MinorID, ep.Name, ep.Value };
                    var columns = from c in dc.SysColumns
                                  join o in dc.SysObjects on c.ObjectID equals o.ObjectID
                                  join s in dc.SysSchemas on o.SchemaID equals s.SchemaID
                                  where o.Name == tableName && s.Name == schemaName
                                  select new { c.ColumnID, c.Name };
                    // These filters are composed onto the query before it runs, so they execute on
                    // the server.
                    if (extendedPropertyName != null)
                        props = props.Where(ep => ep.Name == extendedPropertyName);
                    if (tableOnly)
                        props = props.Where(ep => ep.MinorID == 0);
                    // Columns are loaded once and searched in memory for each property instead of
                    // being joined in SQL.
                    var columnList = columns.ToList();
                    // ToList runs the query before the Select, so the column lookup is not
                    // translated to SQL. For example, a property with MinorID 3 gets the Name of
                    // the column whose ColumnID is 3.
                    return props.ToList().Select(ep => new DBExtendedProperty
                    {
                        PropertyName = ep.Name
                      , ColumnName = ep.MinorID == 0 ? null : columnList.Where(c => c.ColumnID == ep.MinorID).Select(c => c.Name).FirstOrDefault()
                      , Value = ep.Value
                    }).ToList();
                }
                else if (dbServerVersion == DBServerVersion.SQL2000)
                {
                    // SQL Server 2000's sysproperties: type 3 is a table's own property, type 4 a
                    // column's, with the column's colid in smallid.
                    var props = from ep in dc.oldSysProperties
                                join o in dc.oldSysObjects on ep.id equals o.id
                                join u in dc.oldSysUsers on o.uid equals u.uid
                                where (ep.type == 3 || ep.type == 4) && o.name == tableName && u.name == schemaName
                                select new { ep.type, ep.smallid, ep.name, ep.value };
                    // The owner from oldSysUsers plays the part of the schema here.
                    var columns = from c in dc.oldSysColumns
                                  join o in dc.oldSysObjects on c.id equals o.id
                                  join u in dc.oldSysUsers on o.uid equals u.uid
                                  where o.name == tableName && u.name == schemaName
                                  select new { c.colid, c.name };
                    if (extendedPropertyName != null)
                        props = props.Where(ep => ep.name == extendedPropertyName);
                    // In this path, tableOnly keeps only type 3 rows.
                    if (tableOnly)
                        props = props.Where(ep => ep.type == 3);
                    var columnList = columns.ToList();
                    // A type 4 row whose smallid matches no colid gets a null ColumnName.
                    return props.ToList().Select(ep => new DBExtendedProperty
                    {
                        PropertyName = ep.name
                      , ColumnName = ep.type == 3 ? null : columnList.Where(c => c.colid == ep.smallid).Select(c => c.name).FirstOrDefault()
                      , Value = ep.value
                    }).ToList();
                }
                else
                {
                    // The using block still disposes the context when this throws.
                    throw new System.NotImplementedException("Unsupported database version.");
                }
            }
        }
    }

}
