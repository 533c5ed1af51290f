/*
 * Reads the names of user tables and views from a SQL Server catalog through the schema
 * DataContext and returns them as schema-qualified names. GetDBTables picks the catalog by server
 * version: sys.objects joined to sys.schemas for 2005 and 2008, sysobjects joined to sysusers for
 * 2000; any other version throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garbelio.DBMLTools.Runtime
{
    /// <summary>
    /// A table or view in the database ('sys.objects' and 'sys.schemas'); only what the schema
    /// update reads: its qualified name.
    /// </summary>
    class DBTable
    {
        public string TableName { get; set; }
        public string SchemaName { get; set; }

        /// <summary>
        /// Built on each read from SchemaName and TableName, so it follows later changes to either.
        /// </summary>
        public string QualifiedTableName
        {
            get
            {
                return NameTools.QualifyTableName(SchemaName, TableName);
            }
        }

        /// <summary>
        /// Returns one DBTable for each table and/or view in the database of the DataContext.
        /// </summary>
        public static List<DBTable> GetDBTables(DBSchemaDataContext dc, DBServerVersion dbServerVersion, bool includeTables, bool includeViews)
        {
            if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008)
            {
                // Type "U" marks user tables and "V" views; with both flags false the query
                // matches nothing and an empty list is returned.
                return (from tbl in dc.SysObjects
                        join sch in dc.SysSchemas
                        on tbl.SchemaID equals sch.SchemaID
                        where (includeTables == true && tbl.Type == "U" || includeViews == true && tbl.Type == "V")
                        select new DBTable
                        {
                            TableName = tbl.Name
                          , SchemaName = sch.Name
                        }
                    ).ToList();
            }
            else if (dbServerVersion == DBServerVersion.SQL2000)
            {
                // SQL Server 2000 has no schemas, so the owning user (uid) stands in as the schema
                // name.
                return (from tbl in dc.oldSysObjects
                        join sch in dc.oldSysUsers
                        on tbl.uid equals sch.uid
                        where ((includeTables == true && tbl.xtype == "U") || (includeViews == true && tbl.xtype == "V" && tbl.status >= 0))
                        select new DBTable
                        {
                            TableName = tbl.name
                          , SchemaName = sch.name
                        }
                    ).ToList();
            }
            else
            {
                throw new NotImplementedException("Unsupported database version.");
            }
        }
    }
}
