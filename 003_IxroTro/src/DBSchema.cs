/*
 * Reads the database's schemas as id and name pairs through a LINQ to SQL context, choosing the
 * system catalog by server version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Linq.Expressions;

namespace IxroTro
{
    internal class DBSchema
    {
        public int SchemaID { get; set; }
        public string SchemaName { get; set; }

        static public List<DBSchema> GetDBSchemas(string connectString, DBServerVersion dbServerVersion)
        {
            List<DBSchema> ret = null;
            using (DBSchemaDataContext context = new DBSchemaDataContext(connectString))
            {
                // The listed newer versions read SysSchemas, SQL 2000 reads oldSysUsers with uid
                // cast to int, and any other version throws inside the using block.
                if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008 || dbServerVersion == DBServerVersion.SQLAzure || dbServerVersion == DBServerVersion.SQL2012 || dbServerVersion == DBServerVersion.SQL2014)
                    ret = (from sch in context.SysSchemas select new DBSchema { SchemaID = sch.SchemaID, SchemaName = sch.Name }).ToList();
                else if (dbServerVersion == DBServerVersion.SQL2000)
                    ret = (from sch in context.oldSysUsers select new DBSchema { SchemaID = (int)sch.uid, SchemaName = sch.name }).ToList();
                else
                    throw new NotImplementedException("Unsupported database version.");
            }
            // ToList runs each query before the context is disposed, which a deferred query
            // returned here could not.
            return ret;
        }
    }
}
