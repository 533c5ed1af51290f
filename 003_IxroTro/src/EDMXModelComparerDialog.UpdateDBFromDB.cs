/*
 * Turns the database objects the user ticked in the tree into SQL-DDL statements that bring the
 * database in line with the storage model, and handles a button that runs an update and then
 * recompares. UpdateDBFromDB makes ordered passes over the selected nodes: extra tables and views
 * are dropped, changed tables are altered, extra foreign keys and routines are dropped, and
 * routines whose signature differs only get a note. Each handled object is added to the DB ignore
 * lists in _compareOptions, so a later comparison leaves it out. All statements are appended to
 * DDLProvider.CodeStatements, and the rendered SQL is then published through DDLUpdatedHandlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using IxroTro.DDLProvider;

namespace IxroTro
{
    internal partial class EDMXModelComparerDialog : Form
    {
        private void UpdateDBFromDB()
        {
            // Each result is a tuple of comparison status, database object, and a detail list; the
            // passes below read Item3 only for changed tables.
            var nodes = GetSelectedDBObjects(tvwDatabase.Nodes, 0, string.Empty);

            // New here means the object exists in the database but not in the storage model, which
            // is why every New pass drops it.
            foreach (var o in from o in nodes where o.Item2 is DBTable && o.Item1 == ObjectStatusEnum.New select o)
            {
                var table = (DBTable)o.Item2;

                if (!table.IsView)
                {
                    // Foreign keys from other tables that point at this table are dropped first,
                    // because the table cannot be dropped while it is still referenced.
                    if (_schemaComparer.TableFKConstraints.ContainsKey(table))
                    {
                        foreach (var fk in _schemaComparer.TableFKConstraints[table])
                        {
                            this.DDLProvider.CodeStatements.Add(new DropForeignKeyStatement()
                            {
                                SchemaName = fk.ParentTableSchema,
                                TableName = fk.ParentTableName,
                                ConstraintName = fk.ConstraintName,
                                CommentText = "Constraint references dropped table " + table.QualifiedTableName,
                            });
                        }
                    }

                    this.DDLProvider.CodeStatements.Add(new DropTableStatement()
                    {
                        SchemaName = table.SchemaName,
                        TableName = table.TableName,
                        CommentText = "Table not present in storage model, dropped for consistency with model.",
                    });
                }
                else
                {
                    this.DDLProvider.CodeStatements.Add(new DropViewStatement()
                    {
                        SchemaName = table.SchemaName,
                        TableName = table.TableName,
                        CommentText = "View not present in storage model, dropped for consistency with model.",
                    });
                }

                // The table or view is ignored by its qualified name even though the drop has only
                // been generated, not run, so the recompare does not list it again.
                _compareOptions.DB.IgnoreTablesViews.Add(new IgnoreItem(false, table.QualifiedTableName));
            }

            foreach (var n in from o in nodes where o.Item2 is DBTable && o.Item1 == ObjectStatusEnum.Changed select o)
            {
                var dbTable = (DBTable)n.Item2;

                // The storage-model entity set is matched on schema and table name, ignoring case;
                // it is read only when the primary key is rebuilt below.
                var ssdlTable = EDMXFile.StorageModel.EntitySets.FirstOrDefault(es => es.Schema.Equals(dbTable.SchemaName, StringComparison.InvariantCultureIgnoreCase) 
                            && es.TableName.Equals(dbTable.TableName, StringComparison.InvariantCultureIgnoreCase));

                // Item3 mixes two kinds of entry: a bare DBColumn is a column only the database
                // has, and a column/property tuple is a column present on both sides that differs.
                var dbColsOnly = n.Item3.OfType<DBColumn>().ToList();

                var matchingCols = n.Item3.OfType<Tuple<DBColumn, GarbelioEDMXTools.StoreMemberProperty>>().ToList();

                // One ALTER per table carries both lists; changed columns take their name, type
                // and default from the storage model side (Item2), not from the database.
                this.DDLProvider.CodeStatements.Add(new AlterTableColsStatement()
                {
                    SchemaName = dbTable.SchemaName,
                    TableName = dbTable.TableName,
                    DropColumns = dbColsOnly.Select(c => new TableColumn() { Name = c.ColName }).ToList(),
                    ChangedColumns = matchingCols.Select(c => new TableColumn() { Name = c.Item2.Name, DataType = c.Item2.DataTypeDescription, DefaultValue = DBDefaultFromSMDefault(c.Item2) }).ToList(),
                    CommentText = "Table differences between database and storage model - updating database for consistency with model.",
                });

                //If PK constraint(s) are dropped or added, we need to re-create the PK
                if (dbColsOnly.Any(pk => pk.IsPrimaryKey) || matchingCols.Any(col => col.Item1.IsPrimaryKey || col.Item2.IsKey))
                {
                    // The key is rebuilt if any dropped column was a PK member, or any changed
                    // column is a key on either side. For example, if only the type of key column
                    // Id changes, the PK is still dropped and re-added.
                    var warning = "Table changes for " + dbTable.QualifiedTableName + " involve primary key changes. PK dropped and recreated.";

                    // The old key is dropped before the new one is added, so the two statements
                    // keep this order.
                    this.DDLProvider.CodeStatements.Add(new DropTablePKStatement()
                    {
                        SchemaName = dbTable.SchemaName,
                        TableName = dbTable.TableName,
                        CommentText = warning,
                    });

                    // The new key columns come from the storage model's key properties, so the
                    // rebuilt PK follows the model rather than the database.
                    var pkCols = from k in ssdlTable.EntityType.MemberProperties where k.IsKey select k;

                    var cols = pkCols.Select(col => new TableColumn() { Name = col.Name, DataType = col.DataTypeDescription, DefaultValue = DBDefaultFromSMDefault(col) }).ToList();

                    this.DDLProvider.CodeStatements.Add(new AddPKStatement()
                    {
                        SchemaName = dbTable.SchemaName,
                        TableName = dbTable.TableName,
                        PrimaryKeyMembers = cols,
                        CommentText = warning,
                    });
                }

                // Update the compare options to skip the updated columns
                // DB-only columns
                _compareOptions.DB.IgnoreMembers.AddRange(dbColsOnly.Select(m => new IgnoreItem(false, m.FullName)));

                // Matching columns - switch to DB names before adding.
                _compareOptions.DB.IgnoreMembers.AddRange(matchingCols.Select(c => new IgnoreItem(false, c.Item1.FullName)));
            }

            // Foreign keys found only in the database are dropped from their referencing table and
            // ignored by constraint name.
            foreach (var o in from o in nodes where o.Item2 is DBForeignKey && o.Item1 == ObjectStatusEnum.New select o)
            {
                var fk = (DBForeignKey)o.Item2;

                this.DDLProvider.CodeStatements.Add(new DropForeignKeyStatement()
                {
                    SchemaName = fk.ParentTableSchema,
                    TableName = fk.ParentTableName,
                    ConstraintName = fk.ConstraintName,
                    CommentText = "FK constraint not present in storage model, dropped for consistency with model.",
                });

                _compareOptions.DB.IgnoreFKs.Add(new IgnoreItem(false, fk.ConstraintName));
            }

            foreach (var n in from o in nodes where o.Item2 is DBProcedure && o.Item1 == ObjectStatusEnum.New select o)
            {
                var proc = (DBProcedure)n.Item2;

                // System-shipped routines get no DROP, but they still reach the ignore list below
                // so they stop appearing as differences.
                if (!proc.IsMSShipped)
                {
                    // Composable routines are treated as functions and the rest as stored
                    // procedures, which need different DROP statements.
                    if (proc.IsComposable)
                    {
                        this.DDLProvider.CodeStatements.Add(new DropFunctionStatement()
                        {
                            SchemaName = proc.SchemaName,
                            FunctionName = proc.ProcedureName,
                            CommentText = "Function not represented in storage model, dropped for consistency with model.",
                        });
                    }
                    else
                    {
                        this.DDLProvider.CodeStatements.Add(new DropProcedureStatement()
                        {
                            SchemaName = proc.SchemaName,
                            ProcedureName = proc.ProcedureName,
                            CommentText = "Procedure not represented in storage model, dropped for consistency with model.",
                        });
                    }
                }

                _compareOptions.DB.IgnoreProcs.Add(new IgnoreItem(false, proc.QualifiedName));
            }

            // Routines with a different signature are not altered automatically; only a comment
            // note is emitted, asking for a manual change.
            foreach (var n in from o in nodes where o.Item2 is DBProcedure && o.Item1 == ObjectStatusEnum.Changed select o)
            {
                var proc = (DBProcedure)n.Item2;

                if (!proc.IsMSShipped)
                {
                    if (proc.IsComposable)
                    {
                        this.DDLProvider.CodeStatements.Add(new DDLComment()
                        {
                            CommentText = "NOTE: Function " + proc.QualifiedName + " has a different signature in the storage model and database. Manual updating required.",
                        });
                    }
                    else
                    {
                        this.DDLProvider.CodeStatements.Add(new DDLComment()
                        {
                            CommentText = "NOTE: Procedure " + proc.QualifiedName + " has a different signature in the storage model and database. Manual updating required.",
                        });
                    }
                }

                _compareOptions.DB.IgnoreProcs.Add(new IgnoreItem(false, proc.QualifiedName));
            }

            WriteLog("Generated SQL-DDL for selected differences between the database and storage model.");

            // Subscribers, if any, receive the SQL text rendered from the provider's accumulated
            // statements.
            if (DDLUpdatedHandlers != null)
            {
                DDLUpdatedHandlers(this, new DDLEventArgs() { SQLDDL = this.DDLProvider.GetSQLDDL() });
            }
        }

        /// <summary>
        /// Runs UpdateDBFromSSDL and then Recompare behind a progress dialog; any exception goes to
        /// ReportError instead of escaping the click.
        /// </summary>
        private void btnSSDLUpdateDB_Click(object sender, EventArgs e)
        {
            try
            {
                Application.UseWaitCursor = true;

                ShowProgressDialog();

                UpdateDBFromSSDL();

                Recompare();
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
            finally
            {
                // The dialog is hidden and the wait cursor reset in finally, so the UI recovers
                // even when the update or the recompare throws.
                HideProgressDialog();
                Application.UseWaitCursor = false;
            }
        }
    }
}
