/*
 * Holds one table index with its name, id, primary-key flag and member columns. GetTableIndexes
 * opens a schema data context, passes it to the overload that takes the context, and disposes the
 * context afterwards.
 */
using System.Collections.Generic;
using System.Data.Linq;

namespace DradeTec
{
    internal partial class DBIndex
    {
        public string IndexName { get; set; }
        public int IndexID { get; set; }
        public bool IsPK { get; set; }
        public List<DBColumn> Columns { get; set; }

        public static List<DBIndex> GetTableIndexes(string connectString, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            using (var dbSchema = new DBSchemaDataContext(connectString))
            {
                return GetTableIndexes(dbSchema, qualifiedTableName, dbServerVersion);
            }
        }
    }
}
