using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace DradeTec
{
    partial class DBExtendedProperty
    {
        public string PropertyName { get; set; }
        public string ColumnName { get; set; }
        public object Value { get; set; }

        /// <summary>
        /// Shorthand for the full overload with its boolean argument passed as false.
        /// </summary>
        public static List<DBExtendedProperty> GetTableExtendedProps(string connectString, string qualifiedTableName, string extendedPropertyName, DBServerVersion dbServerVersion)
        {
            return GetTableExtendedProps(connectString, qualifiedTableName, extendedPropertyName, false, dbServerVersion);
        }
    }

}
