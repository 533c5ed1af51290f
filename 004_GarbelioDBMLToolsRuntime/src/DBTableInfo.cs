/*
 * Looks up one table's metadata by its schema-qualified name and gathers it into a single object.
 * The server version picks which system catalogs are queried for the name and its creation and
 * modification times. The same data context then supplies space usage, columns, indexes and
 * foreign keys, and the context is disposed when the lookup ends, whether it succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;

namespace Garbelio.DBMLTools.Runtime
{
    class DBTableInfo
    {
        public string TableName { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public DateTime ModifiedDateTime { get; set; }

        public int MaxRecordSize { get; set; } // Sum of the maximum lengths of all columns
        public spSpaceUsedResult SpaceUsed { get; set; } // Row count and total size and data space

        public List<DBColumn> Columns { get; set; }
        public List<DBIndex> Indexes { get; set; }
        public List<DBForeignKey> ForeignKeys { get; set; }

        public static DBTableInfo GetTableInfo(string connectString, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            string schemaName = "", tableName = "";
            // Both parts come back unbracketed, so "[dbo].Orders" gives the schema "dbo" that the
            // queries below match.
            NameTools.UnQualifyTableName(qualifiedTableName, out schemaName, out tableName); 

            DBSchemaDataContext dbsc = new DBSchemaDataContext(connectString);
            try
            {
                DBTableInfo ti = null;

                // Newer servers join objects to schemas by schema id; SQL 2000 joins objects to
                // users by uid, so the owner name is matched against the schema part.
                if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008)
                    ti = (from so in dbsc.SysObjects
                          join ss in dbsc.SysSchemas on so.SchemaID equals ss.SchemaID
                          where so.Name == tableName && ss.Name == schemaName
                              select new DBTableInfo
                              {
                                  TableName = so.Name,
                                  CreatedDateTime = so.CreateDate,
                                  ModifiedDateTime = so.ModifyDate
                              }).ToList().FirstOrDefault();
                else if (dbServerVersion == DBServerVersion.SQL2000)
                    ti = (from so in dbsc.oldSysObjects
                          join ss in dbsc.oldSysUsers on so.uid equals ss.uid
                          where so.name == tableName && ss.name == schemaName
                          select new DBTableInfo
                          {
                              TableName = so.name,
                              CreatedDateTime = so.crdate,
                              ModifiedDateTime = so.refdate.HasValue ? so.refdate.Value : so.crdate
                          }).ToList().FirstOrDefault();
                else
                    throw new NotImplementedException("Unsupported database version.");

                // A name that matches no row in the chosen catalog ends here with an argument
                // error rather than a partly filled object.
                if (ti == null)
                    throw new ArgumentException("Table not found: " + qualifiedTableName, "qualifiedTableName");

                // The qualified table name is passed here, so the lookup uses the schema.
                ti.SpaceUsed = dbsc.spSpaceUsed(qualifiedTableName, "false").FirstOrDefault();

                // Columns must be loaded before the size total below, which reads them.
                ti.Columns = DBColumn.GetTableColumns(dbsc, qualifiedTableName, dbServerVersion);
                ti.Indexes = DBIndex.GetTableIndexes(dbsc, qualifiedTableName, dbServerVersion);
                ti.ForeignKeys = DBForeignKey.GetTableForeignKeys(dbsc, qualifiedTableName, dbServerVersion);
                // For example, columns with maximum lengths 4, 50 and 8 give a total of 62.
                ti.MaxRecordSize = ti.Columns.Select(ci => ci.MaxLength).Sum(ml => ml);
                return ti;
            }
            finally
            {
                dbsc.Dispose();
            }
        }
    }
}
