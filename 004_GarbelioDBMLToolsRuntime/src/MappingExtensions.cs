using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Garbelio.DBMLTools.Runtime.DDLProvider;

namespace Garbelio.DBMLTools.Runtime
{
    public static class MappingExtensions
    {
        /// <summary>
        /// Detects associations/foreign keys that don't exist in the db and tries to create them.
        /// Its a fire and forget method - it doesn't verify that key is created correctly, or if the creation succeeds.
        /// FK columns that are not indexed get an index.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="connection"></param>
        public static void AddMissingFKs(this MetaTable table, IDbConnection connection)
        {
            AddMissingFKs(table, connection, true);
        }

        /// <summary>
        /// Detects associations/foreign keys that don't exist in the db and tries to create them.
        /// Its a fire and forget method - it doesn't verify that key is created correctly, or if the creation succeeds.
        /// If createIndexesForFKs is set, FK columns that are not indexed get an index.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="connection"></param>
        /// <param name="createIndexesForFKs"></param>
        public static void AddMissingFKs(this MetaTable table, IDbConnection connection, bool createIndexesForFKs)
        {
            // Fetched once so the cached table info of every table touched below can be dropped
            // after the loop.
            var ci = connection.GetConnectionInfo();

            List<string> FKTablesAltered = new List<string>();

            foreach (MetaAssociation a in table.RowType.Associations)
            {
                // Associations that are not the foreign key side are skipped, so each constraint
                // is created from the child side only.
                if (!a.ExistsInDB(connection) && a.IsForeignKey)
                {
                    // The index is created before the constraint so the foreign key columns are
                    // already covered when the constraint is added.
                    if (createIndexesForFKs && !a.IsIndexed(connection))
                    {
                        connection.ExecuteCommand(a.AddIndexStatement());
                    }
                    connection.ExecuteCommand(a.AddFKStatement());

                    // Both tables are recorded, each once, because a new constraint changes the
                    // cached key information of the referencing and the referenced table.
                    if (!FKTablesAltered.Contains(a.OtherType.Table.TableName))
                        FKTablesAltered.Add(a.OtherType.Table.TableName);
                    if (!FKTablesAltered.Contains(a.ThisMember.DeclaringType.Table.TableName))
                        FKTablesAltered.Add(a.ThisMember.DeclaringType.Table.TableName);
                }

            }
            // Cache entries are removed only after all statements ran, so the checks inside the
            // loop still read the state cached before this call.
            foreach (string s in FKTablesAltered)
                ci.RemoveCachedTableInfo(s);

        }

        /// <summary>
        /// Detects if the PK constraint is missing on the specified table in the db, and if so attempts to create it using the existing PK dbml-members. 
        /// Its a fire and forget method - it doesn't verify that the constraint is not added incorrectly and it doesn't check if there were errors adding the PK, e.g. because of existing duplicate keys in the database etc.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="connection"></param>
        public static void CreateMissingPK(this MetaTable table, IDbConnection connection)
        {
            // No statement is issued when a primary key already exists, even if its columns differ
            // from the mapping.
            if (!table.PKExistsInDB(connection))
            {
                // Association members are excluded here and in CreatePKStatement, so a table whose
                // key is made only of such members gets no statement.
                if (table.RowType.DataMembers.Where(m => m.IsPersistent && m.IsPrimaryKey && !m.IsAssociation).Count() > 0)
                {
                    connection.ExecuteCommand(table.CreatePKStatement());
                    connection.GetConnectionInfo().RemoveCachedTableInfo(table.TableName);
                }
            }
        }

        /// <summary>
        /// Detects if the PK constraint on the table in the database, has the same columns as the primary key defined in the dbml file - 
        /// and if not, drops it.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="connection"></param>
        public static void DropPKIfIncorrect(this MetaTable table, IDbConnection connection)
        {
            if (!table.PKMembersCorrect(connection))
            {
                // The cache is cleared only after the drop, so later calls reload the index list
                // without the old key.
                connection.ExecuteCommand(table.DropPKStatement());
                connection.GetConnectionInfo().RemoveCachedTableInfo(table.TableName);
            }
        }

        /// <summary>
        /// Detects missing dbml members on existing tables in the db (i.e. tables that are not new), and tries to add them.
        /// Its a fire and forget method - it doesn't verify that the column is added correctly or if the creation succeeds.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="connection"></param>
        public static void AddMissingMembers(this MetaTable table, IDbConnection connection)
        {
            // Association members have no column of their own, so only persistent plain members
            // are compared.
            foreach (MetaDataMember m in table.RowType.DataMembers.Where(m => m.IsPersistent && !m.IsAssociation))
            {
                if (!m.ExistsInDB(connection))
                {
                    connection.ExecuteCommand(m.AddColumnStatement());
                }
            }
        }

        /// <summary>
        /// Check if the tables exists in the db
        /// </summary>
        /// <param name="table"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static bool ExistsInDB(this MetaTable table, IDbConnection connection)
        {
            var ci = connection.GetConnectionInfo();
            // Matching is an exact string comparison against the mapped name, so the qualification
            // and bracketing must match the cached names.
            return ci.Tables.Where(t => t.QualifiedTableName == table.TableName).Count() > 0;
        }

        /// <summary>
        /// Check if there is an existing primary key constraint in the database for the specified table.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static bool PKExistsInDB(this MetaTable table, IDbConnection connection)
        {
            var ci = connection.GetConnectionInfo();

            return ci.GetTableIndexes(table.TableName).Where(i => i.IsPK).Count() > 0;
        }

        /// <summary>
        /// Given a table in the dbml file, this checks its PK constraint (if it exists in the database) exists, and that it has exactly the same columns as the dbml file has.
        /// The columns in a multi-column PK must have the same names, otherwise it is regarded as an error.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static bool PKMembersCorrect(this MetaTable table, IDbConnection connection)
        {
            var ci = connection.GetConnectionInfo();

            // Unlike the creation methods, this includes every key member, association or not, and
            // compares mapped names.
            List<string> DBMLPKNames = table.RowType.DataMembers.Where(m => m.IsPrimaryKey).Select(n => n.MappedName).ToList();

            DBIndex PKIndex = null;
            
            // Single throws when there is no key and also when more than one index is flagged as a
            // key; both cases leave PKIndex null.
            try
            {
                PKIndex= ci.GetTableIndexes(table.TableName).Where(i => i.IsPK).Single();
            }
            catch { }

            if (PKIndex != null)
            {
                // A database column name matches a mapped name in its raw or its escaped form, since
                // a mapped name keeps brackets only where the mapping wrote them.
                List<string> DBTablePKNames = PKIndex.Columns.Select(n => n.ColName).ToList();
                // Equal counts plus each database name found in the mapping means the same column
                // set; order is not compared.
                if (DBTablePKNames.Count == DBMLPKNames.Count)
                {
                    foreach (string s in DBTablePKNames)
                    {
                        if (!DBMLPKNames.Contains(s) && !DBMLPKNames.Contains(s.EscapeName()))
                            return false;
                    }
                    return true;
                }
                else
                    return false;
            }
            else
            {
                // A table with no key in either the database or the mapping counts as correct.
                if (DBMLPKNames.Count == 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Creates a CREATE TABLE DDL-statement for the table
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static string CreateTableStatement(this MetaTable table)
        {
            string schema = null;
            string name = null;
            // Splits the qualified name into schema and table, which the statement classes take
            // separately.
            NameTools.UnQualifyTableName(table.TableName, out schema, out name);

            var ctstmt = new CreateTableStatement() { SchemaName = schema, TableName = name };

            foreach (MetaDataMember m in table.RowType.DataMembers.Where(m => m.IsPersistent && !m.IsAssociation))
            {
                var col = new TableColumn() { Name = m.MappedName, DataType = m.DbType };

                ctstmt.Columns.Add(col);

                // The same column object goes into both lists, so the key refers to a defined
                // column.
                if (m.IsPrimaryKey)
                    ctstmt.PrimaryKeyMembers.Add(col);
            }

            return ctstmt.GetDDLCode();
        }

        /// <summary>
        /// Creates a DROP TABLE DDL-statement for the table.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static string DropTableStatement(this MetaTable table)
        {

            string schema = null;
            string name = null;
            NameTools.UnQualifyTableName(table.TableName, out schema, out name);

            var droptblstmt = new DropTableStatement() { SchemaName = schema, TableName = name };

            return droptblstmt.GetDDLCode();
        }

        /// <summary>
        /// Creates a ALTER TABLE ADD CONSTRAINT PRIMARY KEY DDL-statement for the table
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static string CreatePKStatement(this MetaTable table)
        {

            string schema = null;
            string name = null;
            NameTools.UnQualifyTableName(table.TableName, out schema, out name);

            var addpkstmt = new AddPKStatement() { SchemaName = schema, TableName = name };
            foreach (MetaDataMember m in table.RowType.DataMembers.Where(m => m.IsPersistent && m.IsPrimaryKey && !m.IsAssociation))
                addpkstmt.PrimaryKeyMembers.Add(new TableColumn() { Name = m.MappedName, DataType = m.DbType });

            return addpkstmt.GetDDLCode();
        }

        /// <summary>
        /// Creates a DROP PRIMARY KEY DDL-statement for the table.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static string DropPKStatement(this MetaTable table)
        {

            string schema = null;
            string name = null;
            NameTools.UnQualifyTableName(table.TableName, out schema, out name);

            var droppkstmt = new DropTablePKStatement() { SchemaName = schema, TableName = name };

            return droppkstmt.GetDDLCode();
        }

        /// <summary>
        /// Checks if a metadatamember exists as a column in the db table of its declaring type.
        /// </summary>
        /// <param name="member"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static bool ExistsInDB(this MetaDataMember member, IDbConnection connection)
        {
            var ci = connection.GetConnectionInfo();

            var table = member.DeclaringType.Table;
            return ci.GetTableColumns(table.TableName).Where(m => m.ColName == member.MappedName || m.ColName.EscapeName() == member.MappedName).Count() > 0;
        }

        /// <summary>
        /// Compares a member (column)'s type in the dbml-file with its type in the db
        /// </summary>
        /// <param name="member"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static bool HasCorrectDBType(this MetaDataMember member, IDbConnection connection)
        {
            var ci = connection.GetConnectionInfo();
            var table = member.DeclaringType.Table;
            // FirstOrDefault returns null when the column is missing, so check ExistsInDB first.
            DBColumn DBCol = ci.GetTableColumns(table.TableName).Where(m => m.ColName == member.MappedName || m.ColName.EscapeName() == member.MappedName).FirstOrDefault();
            // Comparison ignores case and surrounding spaces only; any other difference in the
            // type text counts as a mismatch.
            return DBCol.DBType.Trim().ToLower() == member.DbType.Trim().ToLower();
        }

        /// <summary>
        /// Compares a member (column)'s nullability in the dbml-file with its nullability in the db
        /// </summary>
        /// <param name="member"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static bool HasCorrectDBNullability(this MetaDataMember member, IDbConnection connection)
        {
            var ci = connection.GetConnectionInfo();

            var table = member.DeclaringType.Table;
            DBColumn DBCol = ci.GetTableColumns(table.TableName).Where(m => m.ColName == member.MappedName || m.ColName.EscapeName() == member.MappedName).FirstOrDefault();
            return DBCol.IsNullable == member.CanBeNull;
        }

        /// <summary>
        /// Creates a ALTER TABLE ADD COLUMN DDL-statement for the member
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public static string AddColumnStatement(this MetaDataMember member)
        {

            MetaTable table = member.DeclaringType.Table;

            string schema = null;
            string name = null;
            NameTools.UnQualifyTableName(table.TableName, out schema, out name);

            var addColumnStatement = new AlterTableColsStatement() { SchemaName = schema, TableName = name };
            addColumnStatement.AddColumns.Add(new TableColumn() { Name = member.MappedName.StartsWith("[") && member.MappedName.EndsWith("]") ? member.MappedName.Substring(1, member.MappedName.Length - 2).Replace("]]", "]") : member.MappedName, DataType = member.DbType });

            return addColumnStatement.GetDDLCode();
        }

        /// <summary>
        /// Check if there is an existing foreign key constraint in the database for the specified association.
        /// </summary>
        /// <param name="association"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static bool ExistsInDB(this MetaAssociation association, IDbConnection connection)
        {
            MetaTable FKTable = null;
            MetaTable ParentTable = null;

            // For the non-key side the roles swap, so the constraint is always looked up on the
            // referencing table.
            if (association.IsForeignKey)
            {
                FKTable = association.ThisMember.DeclaringType.Table;
                ParentTable = association.OtherType.Table;
            }
            else
            {
                ParentTable = association.ThisMember.DeclaringType.Table;
                FKTable = association.OtherType.Table;
            }

            var ci = connection.GetConnectionInfo();
            // Both table names and the foreign key flag must match; columns are not compared.
            return ci.GetTableFKs(FKTable.TableName).Where(fk => fk.ReferencedTableName == ParentTable.TableName && fk.ParentTableName == FKTable.TableName && fk.IsForeignKey).Count() > 0;
        }

        /// <summary>
        /// Creates a ALTER TABLE ADD CONSTRAINT FOREIGN KEY ... REFERENCES DDL-statement for the association.
        /// </summary>
        /// <param name="association"></param>
        /// <returns></returns>
        public static string AddFKStatement(this MetaAssociation association)
        {
            MetaTable FKTable = null;
            MetaTable ParentTable = null;
            System.Collections.ObjectModel.ReadOnlyCollection<System.Data.Linq.Mapping.MetaDataMember> FKCols = null;
            System.Collections.ObjectModel.ReadOnlyCollection<System.Data.Linq.Mapping.MetaDataMember> ParentCols = null;

            if (association.IsForeignKey)
            {
                FKTable = association.ThisMember.DeclaringType.Table;
                ParentTable = association.OtherType.Table;
                FKCols = association.ThisKey;
                ParentCols = association.OtherKey;
            }
            else
            {
                ParentTable = association.ThisMember.DeclaringType.Table;
                FKTable = association.OtherType.Table;
                FKCols = association.OtherKey;
                ParentCols = association.ThisKey;
            }

            string Schema = null;
            string ChildTable = null;
            NameTools.UnQualifyTableName(FKTable.TableName, out Schema, out ChildTable);

            string PSchema = null;
            string PTable = null;
            NameTools.UnQualifyTableName(ParentTable.TableName, out PSchema, out PTable);

            var stmt = new AddForeignKeyStatement()
            {
                SchemaName = Schema,
                TableName = ChildTable,
                ReferencedTableSchema = PSchema,
                ReferencedTableName = PTable,
                ParentColumns = FKCols.Select(col => col.MappedName).ToList(),
                ReferencedColumns = ParentCols.Select(col => col.MappedName).ToList(),
                ConstraintName = "FK_" + ChildTable + "_" + PTable + "_" + string.Join("_", FKCols.Select(col => col.MappedName.Trim('[', ']')).ToArray())
            };

            return stmt.GetDDLCode();
        }

        /// <summary>
        /// True when any single index on the referencing table contains all key columns, in any
        /// order and among other columns.
        /// </summary>
        public static bool IsIndexed(this MetaAssociation association, IDbConnection connection)
        {
            MetaTable FKTable = null;
            MetaTable ParentTable = null;
            System.Collections.ObjectModel.ReadOnlyCollection<System.Data.Linq.Mapping.MetaDataMember> FKCols = null;

            if (association.IsForeignKey)
            {
                FKTable = association.ThisMember.DeclaringType.Table;
                ParentTable = association.OtherType.Table;
                FKCols = association.ThisKey;
            }
            else
            {
                ParentTable = association.ThisMember.DeclaringType.Table;
                FKTable = association.OtherType.Table;
                FKCols = association.OtherKey;
            }

            var ci = connection.GetConnectionInfo();

            var MDColNames = FKCols.Select(col => col.MappedName).ToList();

            foreach (var indexinfo in ci.GetTableIndexes(FKTable.TableName))
            {
                var IXColumns = indexinfo.Columns.SelectMany(cn => new[] { cn.ColName, cn.ColName.EscapeName() }).ToList();

                bool IsIndexed = true;
                // An empty key column list leaves IsIndexed true, so any existing index counts.
                foreach (string s in MDColNames)
                {
                    if (!IXColumns.Contains(s))
                    {
                        IsIndexed = false;
                        break;
                    }
                }

                if (IsIndexed)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a CREATE INDEX DDL-statement for the association's column (s).
        /// </summary>
        /// <param name="association"></param>
        /// <returns></returns>
        public static string AddIndexStatement(this MetaAssociation association)
        {
            MetaTable FKTable = null;
            MetaTable ParentTable = null;
            System.Collections.ObjectModel.ReadOnlyCollection<MetaDataMember> FKCols = null;

            if (association.IsForeignKey)
            {
                FKTable = association.ThisMember.DeclaringType.Table;
                ParentTable = association.OtherType.Table;
                FKCols = association.ThisKey;
            }
            else
            {
                ParentTable = association.ThisMember.DeclaringType.Table;
                FKTable = association.OtherType.Table;
                FKCols = association.OtherKey;
            }

            string Schema = null;
            string ChildTable = null;
            NameTools.UnQualifyTableName(FKTable.TableName, out Schema, out ChildTable);

            var stmt = new AddIndexStatement() { SchemaName = Schema, TableName = ChildTable};
            // Columns keep the association key order.
            stmt.Columns.AddRange(FKCols.Select((col) => new TableColumn() { Name = col.MappedName }));
            
            return stmt.GetDDLCode();
        }
    }
}
