using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.Common;
using System.Data.SqlClient;

namespace Garbelio.DBMLTools.Runtime
{
    partial class DBIndex
    {
        public string IndexName { get; set; }
        public int IndexID { get; set; }
        public bool IsPK { get; set; }
        public List<DBColumn> Columns { get; set; }

        /// <summary>
        /// Gets information about the indexes of a table from the database.
        /// </summary>
        /// <param name="connectString"></param>
        /// <param name="qualifiedTableName">Qualified name of the table containing the index. Must be an exact name, meaning that it can not contain widcards.</param>
        /// <param name="dbServerVersion"></param>
        /// <returns>A list of the indexes on the table.</returns>
        public static List<DBIndex> GetTableIndexes(string connectString, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            // The data context is disposed when the call returns, so the returned index list must
            // not depend on it staying open.
            using (var db = new DBSchemaDataContext(connectString))
            {
                return GetTableIndexes(db, qualifiedTableName, dbServerVersion);
            }
        }

        /// <summary>
        /// Reads the indexes of a table from the catalog, each with its columns in key order.
        /// </summary>
        public static List<DBIndex> GetTableIndexes(DBSchemaDataContext dc, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            string schemaName = null, tableName = null;
            NameTools.UnQualifyTableName(qualifiedTableName, out schemaName, out tableName);

            if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008)
            {
                return (from i in dc.SysIndexes
                        join o in dc.SysObjects on i.ObjectID equals o.ObjectID
                        join s in dc.SysSchemas on o.SchemaID equals s.SchemaID
                        join ic in dc.SysIndexColumns on new { i.ObjectID, i.IndexID } equals new { ic.ObjectID, ic.IndexID }
                        join c in dc.SysColumns on new { ic.ObjectID, ic.ColumnID } equals new { c.ObjectID, c.ColumnID }
                        where o.Name == tableName && s.Name == schemaName && ic.KeyOrdinal > 0
                        orderby i.IndexID, ic.KeyOrdinal
                        select new { i.IndexID, i.Name, i.IsPrimaryKey, ColName = c.Name }
                    ).ToList()
                    .GroupBy(r => r.IndexID)
                    .Select(g => new DBIndex
                    {
                        IndexID = g.Key
                      , IndexName = g.First().Name
                      , IsPK = g.First().IsPrimaryKey == true
                      , Columns = g.Select(r => new DBColumn { ColName = r.ColName }).ToList()
                    }).ToList();
            }
            else if (dbServerVersion == DBServerVersion.SQL2000)
            {
                // indid 1-254 are indexes (0 is the heap, 255 the text pages); status 0x40 marks
                // statistics and 0x20 hypothetical indexes, 0x800 the primary key.
                return (from i in dc.oldSysIndexes
                        join o in dc.oldSysObjects on i.id equals o.id
                        join u in dc.oldSysUsers on o.uid equals u.uid
                        join k in dc.oldSysIndexKeys on new { i.id, i.indid } equals new { k.id, k.indid }
                        join c in dc.oldSysColumns on new { k.id, k.colid } equals new { c.id, c.colid }
                        where o.name == tableName && u.name == schemaName && i.indid > 0 && i.indid < 255 && (i.status & 0x60) == 0
                        orderby i.indid, k.keyno
                        select new { i.indid, i.name, i.status, ColName = c.name }
                    ).ToList()
                    .GroupBy(r => r.indid)
                    .Select(g => new DBIndex
                    {
                        IndexID = g.Key
                      , IndexName = g.First().name
                      , IsPK = (g.First().status & 0x800) != 0
                      , Columns = g.Select(r => new DBColumn { ColName = r.ColName }).ToList()
                    }).ToList();
            }
            else
            {
                throw new System.NotImplementedException("Unsupported database version.");
            }
        }
    }
}
