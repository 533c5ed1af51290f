/*
 * Turns the checked storage-model differences into DDL statements queued on
 * DDLProvider.CodeStatements and raises DDLGenerated with the resulting script. Five passes over
 * the same selection handle, in turn, new entity sets, changed entity sets, new association sets,
 * new functions and changed functions. Each handled item is also added to the SSDL ignore lists of
 * _compareOptions. The click handler at the end runs an update inside a wait cursor and progress
 * dialog, then recompares.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using IxroTro.DDLProvider;
using GarbelioEDMXTools;

namespace IxroTro
{
	internal partial class EDMXModelComparerDialog: Form
	{
		private void UpdateDBFromSSDL()
		{
			// Each tuple holds a difference status, the store object, and, for changed entity
			// sets, the differing members; the selection is read once and filtered by every pass
			// below.
			List<Tuple<ObjectStatusEnum, object, List<object>>> selectedSSDLObjects = this.GetSelectedSSDLObjects(this.tvwSSDL.Nodes, 0, string.Empty, true);
			foreach (Tuple<ObjectStatusEnum, object, List<object>> entitySet in
								 from o in selectedSSDLObjects
								 where o.Item2 is StoreEntitySet && o.Item1 == EDMXModelComparerDialog.ObjectStatusEnum.New
								 select o)
			{
				StoreEntitySet esObj = (StoreEntitySet)entitySet.Item2;

				// A schema is created only when the database lacks it (matched ignoring case) and
				// no CreateSchemaStatement for it is queued yet (exact match), so two new sets in
				// the same new schema queue one statement.
				if (!_schemaComparer.Schemas.Any(s => s.SchemaName.Equals(esObj.Schema, StringComparison.InvariantCultureIgnoreCase))
					&& !this.DDLProvider.CodeStatements.OfType<CreateSchemaStatement>().Any(s => s.SchemaName == esObj.Schema))
				{
					this.DDLProvider.CodeStatements.Add(new CreateSchemaStatement { SchemaName = esObj.Schema });
				}

				// Every member property becomes a column, keeping the entity type's member order,
				// with its default worked out by DBDefaultFromSMDefault.
				List<TableColumn> allTableColumns = esObj.EntityType.MemberProperties.Select(col => new TableColumn
				{
					Name = col.Name,
					DataType = col.DataTypeDescription,
					DefaultValue = this.DBDefaultFromSMDefault(col)
				}
					).ToList();

				// Key columns are picked from allTableColumns by name, so they keep member order:
				// keys OrderId and LineNo declared in that order give a key over OrderId, LineNo.
				List<TableColumn> primaryKeyColumns = allTableColumns.Where(c => esObj.EntityType.MemberProperties.Where(k => k.IsKey).Select(n => n.Name).Contains(c.Name)).ToList();

				this.DDLProvider.CodeStatements.Add(new CreateTableStatement
				{
					SchemaName =
					esObj.Schema,
					TableName =
					esObj.TableName,
					Columns = allTableColumns,
					PrimaryKeyMembers = primaryKeyColumns,
					CommentText = "Table " + NameTools.QualifyTableName(esObj.Schema, esObj.TableName) + " corresponding to storage model entity set " + esObj.Name
				});

                // The set and its entity type are both recorded, each as an IgnoreItem with false
                // as its first argument.
                _compareOptions.SSDL.IgnoreEntitySets.Add(new IgnoreItem(false, esObj.FullName));
                _compareOptions.SSDL.IgnoreEntityTypes.Add(new IgnoreItem(false, esObj.EntityType.FullName));
			}

			foreach (Tuple<ObjectStatusEnum, object, List<object>> entitySet in
								 from o in selectedSSDLObjects
								 where o.Item2 is StoreEntitySet && o.Item1 == EDMXModelComparerDialog.ObjectStatusEnum.Changed
								 select o)
			{
				StoreEntitySet esObj = (StoreEntitySet)entitySet.Item2;
				// Item3 must contain only StoreMemberProperty objects here; Cast throws
				// InvalidCastException on any other element.
				List<StoreMemberProperty> incompleteColumns = entitySet.Item3.Cast<StoreMemberProperty>().ToList();

				// The table is found by schema and name ignoring case; FirstOrDefault yields null
				// if the database has no such table.
				DBTable table = _schemaComparer.Tables
					.FirstOrDefault(t => t.SchemaName.Equals(esObj.Schema, StringComparison.InvariantCultureIgnoreCase)
						&& t.TableName.Equals(esObj.TableName, StringComparison.InvariantCultureIgnoreCase));

				List<DBColumn> columns = this._schemaComparer.TableMembers[table];

				// Members are split by whether a database column has the same name, compared with
				// exact case: member OrderDate against column orderdate lands in the new list, not
				// the changed one.
				List<TableColumn> newTableColumns = incompleteColumns.Where(nc => !columns.Any(c => c.ColName.Equals(nc.Name)))
					.Select(tbc => new TableColumn
					{
						Name = tbc.Name,
						DataType = tbc.DataTypeDescription,
						DefaultValue = this.DBDefaultFromSMDefault(tbc)
					}).ToList();

				List<TableColumn> changedTableColumns = incompleteColumns.Where(nc => columns.Any(c => c.ColName.Equals(nc.Name)))
					.Select(tbc => new TableColumn
					{
						Name = tbc.Name,
						DataType = tbc.DataTypeDescription,
						DefaultValue = this.DBDefaultFromSMDefault(tbc)
					}).ToList();

				// One ALTER statement is queued per changed set, even when both column lists are
				// empty.
				this.DDLProvider.CodeStatements.Add(new AlterTableColsStatement
				{
					SchemaName =
					esObj.Schema,
					TableName =
					esObj.TableName,
					AddColumns = newTableColumns,
					ChangedColumns = changedTableColumns,
					CommentText = "Table " + NameTools.QualifyTableName(esObj.Schema, esObj.TableName) + " has member differences between the storage model and database."
				});

				// If any differing member is a key, the whole key is rebuilt from every key member
				// of the entity type, not only the changed ones: with key (OrderId, LineNo) and
				// only LineNo differing, the new key still covers both.
				if (incompleteColumns.Any(pk => pk.IsKey))
				{
					string commentString = "Table changes for " + NameTools.QualifyTableName(esObj.Schema, esObj.TableName) + " involve primary key changes. PK dropped and recreated.";
					// The drop is queued after the ALTER for the columns; the script still drops
					// keys before it alters columns, as GetSQLDDL writes each kind in its order.
					this.DDLProvider.CodeStatements.Add(new DropTablePKStatement
					{
						SchemaName = esObj.Schema,
						TableName = esObj.TableName,
						CommentText = commentString
					});

					IEnumerable<StoreMemberProperty> pkColumns = esObj.EntityType.MemberProperties.Where(k => k.IsKey);

					List<TableColumn> primaryKeyColumns = pkColumns.Select(col => new TableColumn
					{
						Name = col.Name,
						DataType = col.DataTypeDescription,
						DefaultValue = this.DBDefaultFromSMDefault(col)
					}
					).ToList();

					this.DDLProvider.CodeStatements.Add(new AddPKStatement
					{
						SchemaName = esObj.Schema,
						TableName = esObj.TableName,
						PrimaryKeyMembers = primaryKeyColumns,
						CommentText = commentString
					});
				}

                _compareOptions.SSDL.IgnoreEntitySets.Add(new IgnoreItem(false, esObj.FullName));
                _compareOptions.SSDL.IgnoreEntityTypes.Add(new IgnoreItem(false, esObj.EntityType.FullName));
			}

			foreach (Tuple<ObjectStatusEnum, object, List<object>> association in
					 from o in selectedSSDLObjects
					 where o.Item2 is StoreAssociationSet && o.Item1 == EDMXModelComparerDialog.ObjectStatusEnum.New
					 select o)
			{
				StoreAssociationSet aObj = (StoreAssociationSet)association.Item2;

				// Item1 of each key pair is the referencing column on FromEntitySet and Item2 the
				// referenced column on ToEntitySet; the two lists stay aligned by position.
				this.DDLProvider.CodeStatements.Add(new AddForeignKeyStatement
				{
					ConstraintName = aObj.Name,
					SchemaName = aObj.FromEntitySet.Schema,
					TableName = aObj.FromEntitySet.TableName,
					ParentColumns = aObj.Keys.Select(k => k.Item1.Name).ToList(),
					ReferencedTableSchema = aObj.ToEntitySet.Schema,
					ReferencedTableName = aObj.ToEntitySet.TableName,
					ReferencedColumns = aObj.Keys.Select(k => k.Item2.Name).ToList(),
					CommentText = "Foreign key constraint corresponding to store association set " + aObj.Name
				});

				// When any referenced column is not a key member, one index over all referenced
				// columns is added on the referenced table; its columns carry only names.
				if (aObj.Keys.Any(k => !k.Item2.IsKey))
				{
					this.DDLProvider.CodeStatements.Add(new AddIndexStatement
					{
						SchemaName = aObj.ToEntitySet.Schema,
						TableName = aObj.ToEntitySet.TableName,
						Columns = aObj.Keys.Select(k => new TableColumn { Name = k.Item2.Name }).ToList(),
						CommentText = "Helper index for foreign key constraint " + aObj.Name
					});
				}

				_compareOptions.SSDL.IgnoreAssociations.Add(new IgnoreItem(false, aObj.FullName));
			}

			foreach (Tuple<ObjectStatusEnum, object, List<object>> function in
				from o in selectedSSDLObjects
				where o.Item2 is StoreFunction && o.Item1 == EDMXModelComparerDialog.ObjectStatusEnum.New
				select o)
			{
				StoreFunction sf = (StoreFunction)function.Item2;

				// Same schema check as for new tables, so a schema queued there is not queued
				// twice.
				if (!_schemaComparer.Schemas.Any(s => s.SchemaName.Equals(sf.Schema, StringComparison.InvariantCultureIgnoreCase))
					&& !this.DDLProvider.CodeStatements.OfType<CreateSchemaStatement>().Any(s => s.SchemaName == sf.Schema))
				{
					this.DDLProvider.CodeStatements.Add(new CreateSchemaStatement { SchemaName = sf.Schema });
				}

				// Built-in functions queue no DDL but are still added to the ignore list below.
				if (!sf.BuiltIn)
				{
					// Composable functions become functions with a return type; the rest become
					// procedures without one.
					if (sf.IsComposable)
					{
						this.DDLProvider.CodeStatements.Add(new CreateFunctionStatement
						{
							SchemaName = sf.Schema,
							FunctionName = sf.FunctionName,
							ReturnType = sf.ReturnType,
							Parameters = sf.Parameters.Select(p => new ProcedureParameter { Name = p.Name, DataType = p.DataTypeDescription }).ToList(),
							CommentText = "Function corresponding to store model function " + sf.Name
						});
					}
					else
					{
						this.DDLProvider.CodeStatements.Add(new CreateProcedureStatement
						{
							SchemaName = sf.Schema,
							ProcedureName = sf.FunctionName,
							Parameters = sf.Parameters.Select(p => new ProcedureParameter { Name = p.Name, DataType = p.DataTypeDescription }).ToList(),
							CommentText = "Procedure corresponding to store model function " + sf.Name
						});
					}
				}

				_compareOptions.SSDL.IgnoreFunctions.Add(new IgnoreItem(false, sf.FullName));
			}

			foreach (Tuple<ObjectStatusEnum, object, List<object>> function in
				from o in selectedSSDLObjects
				where o.Item2 is StoreFunction && o.Item1 == EDMXModelComparerDialog.ObjectStatusEnum.Changed
				select o)
			{
				StoreFunction sf = (StoreFunction)function.Item2;

				// Changed signatures are never altered; only a comment naming the parameters is
				// queued for manual work.
				if (!sf.BuiltIn)
				{

					if (sf.IsComposable)
					{
						this.DDLProvider.CodeStatements.Add(new DDLComment
						{
							CommentText =
							"NOTE: Function " + NameTools.QualifyTableName(sf.Schema, sf.FunctionName) + " has a different signature in the database than in the storage model " + sf.Name +
										"Parameters: " + string.Join(", ", sf.Parameters.Select(p => new ProcedureParameter { Name = p.Name, DataType = p.DataTypeDescription })
											.Select(c => c.GetDDLCode())) + (!string.IsNullOrEmpty(sf.ReturnType) ? " returns " + sf.ReturnType : string.Empty) + " Manual updating required."
						});
					}
					else
					{
						this.DDLProvider.CodeStatements.Add(new DDLComment
						{
							CommentText =
							"NOTE: Procedure " + NameTools.QualifyTableName(sf.Schema, sf.FunctionName) + " has a different signature in the database than in the storage model " + sf.Name +
										"Parameters: " + string.Join(", ", sf.Parameters.Select(p => new ProcedureParameter { Name = p.Name, DataType = p.DataTypeDescription })
											.Select(c => c.GetDDLCode())) + " Manual updating required."
						});
					}
				}

				_compareOptions.SSDL.IgnoreFunctions.Add(new IgnoreItem(false, sf.FullName));
			}

			this.WriteLog("Generated SQL-DDL for selected differences between the database and storage model.");
			// GetSQLDDL is called only when a handler is attached; otherwise the queued statements
			// are built but no script is produced here.
			if (this.DDLGenerated != null)
			{
				this.DDLGenerated(this, new DDLEventArgs
				{
					SQLDDL = this.DDLProvider.GetSQLDDL()
				});
			}
		}

		/// <summary>
		/// Chooses the column default for generated DDL from one storage-model member.
		/// </summary>
		private string DBDefaultFromSMDefault(StoreMemberProperty col)
		{
			// Only a key member with an Identity store-generated pattern and data type
			// uniqueidentifier (any case) gets the configured GUID default constraint; all others
			// pass their own default through DBTools.NSQ.
			if (col.IsKey && col.StoreGeneratedPattern == StoreGeneratedPatternEnum.Identity && col.DataType.Equals("uniqueidentifier", StringComparison.InvariantCultureIgnoreCase))
			{
				return this._compareOptions.DB.GuidIdentityDefaultConstraint;
			}
			else
			{
				return DBTools.NSQ(col.DefaultValue);
			}
		}

		private void btnSSDLUpdateSSDL_Click(object sender, EventArgs e)
		{
			try
			{
				Application.UseWaitCursor = true;
				this.ShowProgressDialog();
				// Recompare runs only if the update does not throw; any exception is reported
				// instead.
				this.UpdateSSDLFromSSDL();

				this.Recompare();
			}
			catch (Exception ex)
			{
				this.ReportError(ex);
			}
			finally
			{
				// Runs whether or not an exception was thrown, so the progress dialog and wait
				// cursor are always cleared.
				this.HideProgressDialog();
				Application.UseWaitCursor = false;
			}
		}
	}
}
