using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DradeTec
{
    partial class DBForeignKey
    {
        public string ConstraintName { get; set; }
        public string ParentTableName { get; set; }
        public string ParentTableSchema { get; set; }
        /// <summary>
        /// Built from the schema and table name each time it is read, so it always reflects the
        /// current values of both properties.
        /// </summary>
        public string ParentTableQualifiedName { get { return NameTools.QualifyTableName(ParentTableSchema, ParentTableName); } }
        public List<string> ParentColumns { get; set; }
        public string ReferencedTableName { get; set; }
        public string ReferencedTableSchema { get; set; }
        public string ReferencedTableQualifiedName { get { return NameTools.QualifyTableName(ReferencedTableSchema, ReferencedTableName); } }
        public List<string> ReferencedColumns { get; set; }
        public Nullable<byte> DeleteReferentialAction { get; set; }
        public string DeleteReferentialActionDesc { get; set; }
        public Nullable<byte> UpdateReferentialAction { get; set; }
        public string UpdateReferentialActionDesc { get; set; }

        /// <summary>
        /// Returns a List of DBForeignKey objects representaing all FK constraints that either makes reference to or is referenced by the target table.
        /// </summary>
        public static List<DBForeignKey> GetTableForeignKeys(string connectString, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            // Owns the data context for the duration of the call and disposes it before the result
            // is returned.
            try
            {
                using (DBSchemaDataContext ctx = new DBSchemaDataContext(connectString))
                {
                    return GetTableForeignKeys(ctx, qualifiedTableName, dbServerVersion);
                }
            }
            catch (Exception e)
            {
                // Rethrowing with "throw e" resets the exception's stack trace to this point.
                throw e;
            }
        }
    }

}
