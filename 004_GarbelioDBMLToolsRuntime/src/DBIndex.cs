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
    }
}
