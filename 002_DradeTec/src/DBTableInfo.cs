using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace DradeTec
{
    /// <summary>
    /// Contains information about a table.
    /// </summary>
    internal class DBTableInfo
    {
        /// <summary>
        /// Name of the table.
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// Date/time when the table was created.
        /// </summary>
        public DateTime CreatedDateTime { get; set; }

        /// <summary>
        /// Date/time when the table was last modified.
        /// </summary>
        public DateTime ModifiedDateTime { get; set; }

        /// <summary>
        /// Maximum possible row size.
        /// </summary>
        public int MaxRecordSize { get; set; }

        /// <summary>
        /// Table space usage statistics.
        /// </summary>
        public spSpaceUsedResult SpaceUsed { get; set; }

        /// <summary>
        /// Table columns.
        /// </summary>
        public List<DBColumn> Columns { get; set; }

        /// <summary>
        /// Table indexes.
        /// </summary>
        public List<DBIndex> Indexes { get; set; }

        /// <summary>
        /// Table foreign key constraints.
        /// </summary>
        public List<DBForeignKey> ForeignKeys { get; set; }

        /// <summary>
        /// Retrieves information about a table from SQL metadata views.
        /// </summary>
        /// <param name="connectString">Connection string.</param>
        /// <param name="qualifiedTableName">Qualified table name, in format [schema].[table]. schema is optional.</param>
        /// <param name="dbServerVersion">DBServerVersion.</param>
        public static DBTableInfo GetTableInfo(string connectString, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            string schemaName = "";
            string tableName = "";

            // Splits the qualified name so the catalog queries can match schema and table
            // separately; the caller is expected to have put a schema in the name, since the query
            // compares it with equality.
            NameTools.UnQualifyTableName(qualifiedTableName, out schemaName, out tableName);

            using (DBSchemaDataContext dbsc = new DBSchemaDataContext(connectString))
            {
                DBTableInfo rv = null;
                // SQL Server 2005 and 2008 expose sys.objects and sys.schemas, while SQL Server
                // 2000 only has sysobjects joined to sysusers, so each version gets its own query.
                if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008)
                {
                    // Only the first match is kept; if no table matches, rv stays null and null
                    // is returned.
                    rv = (from so in dbsc.SysObjects
                          join ss in dbsc.SysSchemas
                          on so.SchemaID equals ss.SchemaID
                          where so.Name == tableName
                          && ss.Name == schemaName

                          select new DBTableInfo()
                          {
                              TableName = so.Name,
                              CreatedDateTime = so.CreateDate,
                              ModifiedDateTime = so.ModifyDate
                          }).ToList<DBTableInfo>().FirstOrDefault();
                }
                else if (dbServerVersion == DBServerVersion.SQL2000)
                {
                    rv = (from so in dbsc.oldSysObjects
                          join ss in dbsc.oldSysUsers
                          on so.uid equals ss.uid
                          where so.name == tableName
                          && ss.name == schemaName

                          select new DBTableInfo()
                          {
                              TableName = so.name,
                              CreatedDateTime = so.crdate,
                              ModifiedDateTime = (so.refdate.HasValue ? so.refdate.Value : so.crdate)
                          }).ToList<DBTableInfo>().FirstOrDefault();
                }
                else
                {
                    // Any other server version is rejected before the connection is used for
                    // further queries.
                    throw (new NotImplementedException("Unsupported database version."));
                }

                if (rv == null)
                {
                    return (null);
                }

                // The stored procedure gets the qualified table name, so it also receives the
                // schema.
                var su = dbsc.spSpaceUsed(qualifiedTableName, "false");
                // Space usage is null when the procedure returns no rows.
                rv.SpaceUsed = su.FirstOrDefault();
                // Columns, indexes and foreign keys receive the qualified name and share this
                // context, so they must run inside the using block.
                rv.Columns = DBColumn.GetTableColumns(dbsc, qualifiedTableName, dbServerVersion);
                rv.Indexes = DBIndex.GetTableIndexes(dbsc, qualifiedTableName, dbServerVersion);
                rv.ForeignKeys = DBForeignKey.GetTableForeignKeys(dbsc, qualifiedTableName, dbServerVersion);
                // The maximum row size is the sum of the column maximum lengths, e.g. columns of
                // 4, 50 and 8 bytes give 62.
                rv.MaxRecordSize = (from ci in rv.Columns
                                    select ci.MaxLength).Sum(ml => ml);

                return (rv);
            }
        }
    }
}
