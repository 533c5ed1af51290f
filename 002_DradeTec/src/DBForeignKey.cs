/*
 * Reads foreign-key constraints from SQL Server catalog tables through a LINQ data context and
 * turns each one into a DBForeignKey with both tables' schema and name and their column lists in
 * matching order. The string overload opens and disposes a context and hands off to the context
 * overload. That overload picks one of two query shapes by server version. The newer catalog views
 * give one row per constraint with its referential actions, while the SQL Server 2000 tables give
 * one row per key column, which is grouped back into constraints. Both paths can be limited to
 * constraints that touch one table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace DradeTec
{
    partial class DBForeignKey
    {
        public string ConstraintName { get; set; }
        public string ParentTableName { get; set; }
        public string ParentTableSchema { get; set; }
        /// <summary>
        /// Built on each read from the current schema and name, so it follows later changes to
        /// either; NameTools.QualifyTableName decides the format.
        /// </summary>
        public string ParentTableQualifiedName { get { return NameTools.QualifyTableName(ParentTableSchema, ParentTableName); } }
        public List<string> ParentColumns { get; set; }
        public string ReferencedTableName { get; set; }
        public string ReferencedTableSchema { get; set; }
        public string ReferencedTableQualifiedName { get { return NameTools.QualifyTableName(ReferencedTableSchema, ReferencedTableName); } }
        public List<string> ReferencedColumns { get; set; }
        /// <summary>
        /// Left null by the SQL Server 2000 path, which does not read referential actions; the
        /// matching descriptions stay null there too.
        /// </summary>
        public Nullable<byte> DeleteReferentialAction { get; set; }
        public string DeleteReferentialActionDesc { get; set; }
        public Nullable<byte> UpdateReferentialAction { get; set; }
        public string UpdateReferentialActionDesc { get; set; }
        /// <summary>
        /// True for a key that the model comparer works out from matching columns; keys read from
        /// the database are declared ones.
        /// </summary>
        public bool IsInferred { get; set; }
        /// <summary>
        /// These four properties are second names for the schema and table properties above and
        /// share their storage, so setting ParentTable also changes ParentTableName.
        /// </summary>
        public string ParentSchema { get { return ParentTableSchema; } set { ParentTableSchema = value; } }
        public string ParentTable { get { return ParentTableName; } set { ParentTableName = value; } }
        public string ReferencedSchema { get { return ReferencedTableSchema; } set { ReferencedTableSchema = value; } }
        public string ReferencedTable { get { return ReferencedTableName; } set { ReferencedTableName = value; } }

        /// <summary>
        /// Returns a List of DBForeignKey objects representaing all FK constraints that either makes reference to or is referenced by the target table.
        /// </summary>
        public static List<DBForeignKey> GetTableForeignKeys(string connectString, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            try
            {
                // The context is disposed when the call returns; the results are already copied
                // into lists by then, so the returned keys do not need the open connection.
                using (DBSchemaDataContext ctx = new DBSchemaDataContext(connectString))
                {
                    return GetTableForeignKeys(ctx, qualifiedTableName, dbServerVersion);
                }
            }
            catch (Exception e)
            {
                // Any failure, whether in connecting or in querying, goes on to the caller as the
                // same exception object.
                throw e;
            }
        }

        /// <summary>
        /// Reads the FK constraints where the table is the parent or the referenced side, or all of
        /// them when qualifiedTableName is null, with their columns in constraint order.
        /// </summary>
        public static List<DBForeignKey> GetTableForeignKeys(DBSchemaDataContext dc, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            // Both stay null when no table is given; the filters below only run when a name was
            // given, so these nulls are never compared.
            string schemaName = null, tableName = null;
            if (qualifiedTableName != null)
                NameTools.UnQualifyTableName(qualifiedTableName, out schemaName, out tableName);

            // Every listed version uses the sys catalog tables; any other value, including an
            // unknown version, reaches the exception at the end.
            if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008 || dbServerVersion == DBServerVersion.SQLAzure || dbServerVersion == DBServerVersion.SQL2012 || dbServerVersion == DBServerVersion.SQL2014)
            {
                // Gives one row per constraint, joining each side's object to its schema; the
                // (int?) cast gives both sides of the referenced-object join the same type.
                var keys = from fk in dc.SysForeignKeys
                           join po in dc.SysObjects on fk.ParentObjectID equals po.ObjectID
                           join ps in dc.SysSchemas on po.SchemaID equals ps.SchemaID
                           join ro in dc.SysObjects on fk.ReferencedObjectID equals (int?)ro.ObjectID
                           join rs in dc.SysSchemas on ro.SchemaID equals rs.SchemaID
                           select new { fk.ObjectID, fk.Name, ParentSchema = ps.Name, ParentTable = po.Name, ReferencedSchema = rs.Name, ReferencedTable = ro.Name, fk.DeleteReferentialAction, fk.DeleteReferentialActionDesc, fk.UpdateReferentialAction, fk.UpdateReferentialActionDesc };
                // Keeps constraints where the table is on either side; a self-referencing key
                // passes both tests but still yields one row.
                if (qualifiedTableName != null)
                    keys = keys.Where(k => (k.ParentSchema == schemaName && k.ParentTable == tableName) || (k.ReferencedSchema == schemaName && k.ReferencedTable == tableName));
                // Column rows are joined to the filtered key query, and each side's column ID is
                // paired with its object ID to find the column name. The sort by
                // ConstraintColumnID runs in memory after the fetch, and the per-key Where below
                // keeps that order, so ParentColumns[i] pairs with ReferencedColumns[i]; a
                // two-column key with IDs 1 and 2 lists column 1 first on both sides.
                var columnList = (from fkc in dc.SysForeignKeyColumns
                                  join k in keys on fkc.ConstraintObjectID equals k.ObjectID
                                  join pc in dc.SysColumns on new { ObjectID = fkc.ParentObjectID, ColumnID = fkc.ParentColumnID } equals new { pc.ObjectID, pc.ColumnID }
                                  join rc in dc.SysColumns on new { ObjectID = fkc.ReferencedObjectID, ColumnID = fkc.ReferencedColumnID } equals new { rc.ObjectID, rc.ColumnID }
                                  select new { fkc.ConstraintObjectID, fkc.ConstraintColumnID, ParentColumn = pc.Name, ReferencedColumn = rc.Name }
                                 ).ToList().OrderBy(c => c.ConstraintColumnID).ToList();
                // Keys are fetched before the projection, so the column lookups run against the
                // in-memory list; a key with no column rows gets two empty lists.
                return keys.ToList().Select(k => new DBForeignKey
                {
                    ConstraintName = k.Name
                  , ParentTableSchema = k.ParentSchema
                  , ParentTableName = k.ParentTable
                  , ParentColumns = columnList.Where(c => c.ConstraintObjectID == k.ObjectID).Select(c => c.ParentColumn).ToList()
                  , ReferencedTableSchema = k.ReferencedSchema
                  , ReferencedTableName = k.ReferencedTable
                  , ReferencedColumns = columnList.Where(c => c.ConstraintObjectID == k.ObjectID).Select(c => c.ReferencedColumn).ToList()
                  , DeleteReferentialAction = k.DeleteReferentialAction
                  , DeleteReferentialActionDesc = k.DeleteReferentialActionDesc
                  , UpdateReferentialAction = k.UpdateReferentialAction
                  , UpdateReferentialActionDesc = k.UpdateReferentialActionDesc
                }).ToList();
            }
            else if (dbServerVersion == DBServerVersion.SQL2000)
            {
                // SQL Server 2000 keeps one sysforeignkeys row per key column; the constraint's
                // name is its sysobjects row. Its referential actions are not in these tables.
                var columns = from fkc in dc.oldSysForeignKeys
                              join fo in dc.oldSysObjects on fkc.constid equals fo.id
                              join po in dc.oldSysObjects on fkc.fkeyid equals po.id
                              join pu in dc.oldSysUsers on po.uid equals pu.uid
                              join pc in dc.oldSysColumns on new { id = fkc.fkeyid, colid = fkc.fkey } equals new { pc.id, pc.colid }
                              join ro in dc.oldSysObjects on fkc.rkeyid equals ro.id
                              join ru in dc.oldSysUsers on ro.uid equals ru.uid
                              join rc in dc.oldSysColumns on new { id = fkc.rkeyid, colid = fkc.rkey } equals new { rc.id, rc.colid }
                              select new { fkc.constid, fkc.keyno, Name = fo.name, ParentSchema = pu.name, ParentTable = po.name, ParentColumn = pc.name, ReferencedSchema = ru.name, ReferencedTable = ro.name, ReferencedColumn = rc.name };
                // The table filter applies to each column row, but every row of one constraint
                // carries the same tables, so a constraint is kept or dropped as a whole.
                if (qualifiedTableName != null)
                    columns = columns.Where(k => (k.ParentSchema == schemaName && k.ParentTable == tableName) || (k.ReferencedSchema == schemaName && k.ReferencedTable == tableName));
                // Rows are sorted by keyno before grouping, and GroupBy keeps the source order
                // inside each group, so both column lists follow the key's column order. Names
                // come from the group's first row because every row of a constraint repeats them.
                // The owner name from sysusers fills the schema fields.
                return columns.ToList().OrderBy(c => c.keyno).GroupBy(c => c.constid).Select(g => new DBForeignKey
                {
                    ConstraintName = g.First().Name
                  , ParentTableSchema = g.First().ParentSchema
                  , ParentTableName = g.First().ParentTable
                  , ParentColumns = g.Select(c => c.ParentColumn).ToList()
                  , ReferencedTableSchema = g.First().ReferencedSchema
                  , ReferencedTableName = g.First().ReferencedTable
                  , ReferencedColumns = g.Select(c => c.ReferencedColumn).ToList()
                }).ToList();
            }
            else
            {
                // Reached for any version outside the two branches above, such as
                // DBServerVersion.Unknown.
                throw new NotImplementedException("Unsupported database version.");
            }
        }
    }

}
