/*
 * Compares the database schema with the storage model in both directions, writes each difference
 * to the log and the diff report, and shows the results in two tree views. CompareDBSchemaToModel
 * does the comparing and hands every tree update to _uiContext through Post, so controls are only
 * touched inside the posted delegates. Table and procedure nodes in the database tree hold a
 * "{placeholder}" child until they are expanded, and BeforeExpand then replaces it with columns or
 * parameters. GetSelectedDBObjects walks the checked nodes later. Nodes named in braces act as
 * status headers for it, and unexpanded placeholders become full member lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GarbelioEDMXTools;

namespace IxroTro
{
	internal partial class EDMXModelComparerDialog : Form
	{
		/// <summary>
		/// Runs the whole comparison once, guarded by _comparingSchemaToModel. Database-side
		/// differences are found first and posted to the database tree, then model-side differences
		/// are found and posted to the storage-model tree. Each kind of difference is logged and
		/// added to _modelDiffReport only when it is non-empty.
		/// </summary>
		private void CompareDBSchemaToModel(object state)
		{
			// A call that finds a run in progress returns here, so that the finally below does not
			// clear the running one's flag.
			if (this._comparingSchemaToModel) return;
			// Any exception thrown by the comparer or the logging ends the run; the catch below
			// posts a failure message to the UI context.
			try
			{
				if (!this._comparingSchemaToModel)
				{
					this._comparingSchemaToModel = true;

					// The report gets the full table-to-columns map before any difference lists
					// are added to it.
					this._modelDiffReport.AddColumnDictionary(this._schemaComparer.TableMembers);

					// Only tables the model already has are passed to the member comparisons
					// below.
					List<DBTable> notMissingTables = this._schemaComparer.GetTablesPresentInModel();

					var missingTables = this._schemaComparer.GetTablesMissingInModel();
					if (missingTables.Any())
					{
						// log database tables missing in the storage model
						this.WriteLog("Tables missing in the storage model:\r\n  " + string.Join(",\r\n  ",
							missingTables.Select(tm => tm.QualifiedTableName).ToArray()) + "\r\n");
						this._modelDiffReport.AddMissingDBTables(missingTables);
					}

					// Each entry pairs a table (Item1) with its missing columns (Item3), and is
					// logged as "table: col type, col type".
					var missingMembers = this._schemaComparer.GetMembersMissingInModel(notMissingTables);
					if (missingMembers.Any())
					{
						// log database columns missing in the storage model
						this.WriteLog("Database columns missing in the storage model:\r\n  " + string.Join(",\r\n  ",
							missingMembers.Select(tb => tb.Item1.QualifiedTableName + ": " +
								string.Join(", ", tb.Item3.Select(m => m.ColName + " " + m.DBType))).ToArray()) + "\r\n");
						this._modelDiffReport.AddMissingDBColumns(missingMembers);
					}

					// Item3 holds pairs of a database column and its store member, logged as
					// "column dbtype / name modeltype" under the table name.
					var changedMembers = this._schemaComparer.GetMembersDifferentInModel(notMissingTables);
					if (changedMembers.Any())
					{
						// log columns present in both the database and the storage model, but different
						this.WriteLog("Members different between database and storage model:\r\n  " + string.Join(",\r\n  ",
							changedMembers.Select(tb => tb.Item1.QualifiedTableName + ":\r\n    " +
								string.Join(",\r\n    ", tb.Item3.Select(m => m.Item1.ColName + " " + m.Item1.DBType + " / " +
									m.Item2.Name + " " + m.Item2.DataTypeDescription))).ToArray()) + "\r\n");
						this._modelDiffReport.AddChangedDBColumns(changedMembers);
					}

					try
					{
						// A failure here is logged and shown as a warning but does not stop the
						// run; the missing-FK query below still executes.
						this._schemaComparer.InferForeignKeys();
					}
					catch (Exception ex)
					{
						this.WriteLog("Inferring foreign key constraints failed; " + ex.ToString());
						MessageBox.Show("Inferring foreign key constraints failed: " + ex.Message, AddinSettings.Settings.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}

					var missingFKs = this._schemaComparer.GetFKsMissingInModel();
					if (missingFKs.Any())
					{
						// log FKs present in the database but not in the storage model
						this.WriteLog("Foreign key constraints not present in the storage model:\r\n  " + string.Join(",\r\n  ",
							missingFKs.Select(fk =>
								fk.ConstraintName + " " + fk.ParentTableQualifiedName + " -> " +
								fk.ReferencedTableQualifiedName).ToArray()) + "\r\n");
						this._modelDiffReport.AddMissingDBFKs(missingFKs);
					}

					List<DBProcedure> notMissingProcs = this._schemaComparer.GetProcsPresentInModel();

					// Return-value parameters are left out of the printed signature. Composable
					// routines print as "func returns X", all others as "proc".
					var missingProcs = this._schemaComparer.GetProcsMissingInModel();
					if (missingProcs.Any())
					{
						// log stored procedures present in the database but not in the storage model
						this.WriteLog("Stored procedures and functions not present in the storage model:\r\n  " + string.Join(",\r\n  ",
							missingProcs.Select(pr =>
								pr.QualifiedName + "(" + string.Join(", ", pr.Parameters.Where(p => !p.IsReturnValue).Select(p =>
									p.ParamName + " " + p.TypeName).ToArray()) + ") " +
									(pr.IsComposable ? "func returns " + pr.ReturnType : "proc")).ToArray()) + "\r\n");
						this._modelDiffReport.AddMissingDBProcs(missingProcs);
					}

					// Each entry is logged on two lines: the database signature, then after "->"
					// the model's signature under the model's schema and the database procedure
					// name.
					var changedProc = this._schemaComparer.GetProcsDifferentInModel(notMissingProcs);
					if (changedProc.Any())
					{
						// log stored procedures present in the database and the storage model, but different
						this.WriteLog("Stored procedures and functions with different signature in database and storage model:\r\n  " + string.Join(",\r\n  ",
							changedProc.Select(pr =>
								pr.Item1.QualifiedName + "(" + string.Join(", ", pr.Item1.Parameters.Where(p => !p.IsReturnValue).Select(p =>
									p.ParamName + " " + p.TypeName).ToArray()) + ") " +
									(pr.Item1.IsComposable ? "func returns " + pr.Item1.ReturnType : "proc") + "\r\n    -> " +
									NameTools.QualifyTableName(pr.Item2.Schema, pr.Item1.ProcedureName) + " (" +
									string.Join(", ", pr.Item2.Parameters.Select(p =>
										p.Name + " " + p.DataTypeDescription).ToArray()) + ") " +
									(pr.Item2.IsComposable ? "func returns " + pr.Item2.ReturnType : "proc")).ToArray()) + "\r\n");
						this._modelDiffReport.AddChangedDBProcs(changedProc);
					}

					// Post queues the delegate rather than running it here, so the outer catch
					// cannot see its exceptions; it reports them itself.
					this._uiContext.Post(delegate
					{
						try
						{
							this.PopulateDBTree(missingTables, missingMembers, changedMembers, missingFKs, missingProcs, changedProc);
						}
						catch (Exception exc)
						{
							this.ReportError(exc);
						}
					}, null);

					// now check the other way

					var ssdlEntitiesNotInDB = this._schemaComparer.GetEntitiesNotInDB();
					if (ssdlEntitiesNotInDB.Any())
					{
						// log storage model entities not present in the database
						this.WriteLog("Storage model entities not in the database:\r\n  " + string.Join(",\r\n  ",
							ssdlEntitiesNotInDB.Select(ent => NameTools.QualifyTableName(ent.EntitySet.Schema, ent.EntitySet.TableName)).ToArray()) + "\r\n");
						this._modelDiffReport.AddSSDLEntitiesNotInDB(ssdlEntitiesNotInDB);
					}

					var ssdlMembersNotInDB = this._schemaComparer.GetEntityMembersNotInDB();
					if (ssdlMembersNotInDB.Any())
					{
						// log storage model members not present in the database
						this.WriteLog("Storage model members not in the database:\r\n  " + string.Join(",\r\n  ",
							ssdlMembersNotInDB.Select(ent =>
								NameTools.QualifyTableName(ent.Item1.EntitySet.Schema, ent.Item1.EntitySet.TableName) + ": " +
								string.Join(", ", ent.Item3.Select(mem => mem.Name + " " + mem.DataTypeDescription))).ToArray()) + "\r\n");
						this._modelDiffReport.AddSSDLMembersNotInDB(ssdlMembersNotInDB);
					}

					var associationsMissingInDB = this._schemaComparer.GetAssociationsMissingInDB();
					if (associationsMissingInDB.Any())
					{
						// log storage model associations not present in the database
						this.WriteLog("Storage model associations not in the database:\r\n  " + string.Join(",\r\n  ",
							associationsMissingInDB.Select(ma => ma.Name + " " +
								NameTools.QualifyTableName(ma.FromEntitySet.Schema, ma.FromEntitySet.TableName) + " -> " +
								NameTools.QualifyTableName(ma.ToEntitySet.Schema, ma.ToEntitySet.TableName)).ToArray()) + "\r\n");
						this._modelDiffReport.AddSSDLAssociationsNotInDB(associationsMissingInDB);
					}

					var ssdlProcsNotInDB = this._schemaComparer.GetModelFunctionsNotInDB();
					if (ssdlProcsNotInDB.Any())
					{
						// log storage model functions not present in the database
						this.WriteLog("Storage model functions not in the database:\r\n  " + string.Join(",\r\n  ",
							ssdlProcsNotInDB.Select(pr => NameTools.QualifyTableName(pr.Schema, pr.FunctionName) + " (" +
								string.Join(", ", pr.Parameters.Select(p =>
									p.Name + " " + p.DataTypeDescription).ToArray()) + ") " +
									(pr.IsComposable ? "func returns " + pr.ReturnType : "proc")).ToArray()) + "\r\n");
						this._modelDiffReport.AddSSDLProcsNotInDB(ssdlProcsNotInDB);
					}

					// LoadCompleted runs only after the storage-model tree is filled, as the last
					// UI step of a successful run.
					this._uiContext.Post(delegate
					{
						try
						{
							this.PopulateSSDLTree(ssdlEntitiesNotInDB, ssdlMembersNotInDB, associationsMissingInDB, ssdlProcsNotInDB);
							this.LoadCompleted();
						}
						catch (Exception exc)
						{
							this.ReportError(exc);
						}
					}, null);
				}
			}
			catch (Exception ex)
			{
				// On failure the database root node is marked "Failed..."; if that assignment
				// throws, for example when "{root}" is not in _dbNodes, the catch still reports
				// the original exception.
				this._uiContext.Post(delegate
				{
					try
					{
						this._dbNodes["{root}"].Text = "Failed...";
						this.ReportError(ex);
					}
					catch
					{
						this.ReportError(ex);
					}
				}, null);
			}
			finally
			{
				// Cleared on success and failure alike, so a later call can start a new
				// comparison. Delegates posted above may still be waiting to run at that point.
				this._comparingSchemaToModel = false;
			}

		}

		/// <summary>
		/// Loads children on demand, and only for nodes that still hold the "{placeholder}" child.
		/// Table columns are filtered against IgnoreMembers by FullName, ignoring case. Each new
		/// node copies the parent's checked state, so expanding a checked table yields checked
		/// columns.
		/// </summary>
		private void tvwDatabase_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			try
			{
				TreeNode node = e.Node;
				if (e.Node.Nodes.ContainsKey("{placeholder}"))
				{
					object tag = e.Node.Tag;
					if (tag is DBTable)
					{
						// table - add the items
						node.Nodes.Clear();
						node.Nodes.AddRange(
							this._schemaComparer.TableMembers[(DBTable)node.Tag].Where(tm =>
								!this._compareOptions.DB.IgnoreMembers.Any(m => m.Name.Equals(tm.FullName, StringComparison.InvariantCultureIgnoreCase))).Select(tm =>
									new TreeNode(tm.ColName + " " + tm.DBTypeDescription)
									{
										Tag = tm,
										Name = tm.ColName,
										ImageKey = TreeIcons.MissingColumn,
										SelectedImageKey = TreeIcons.MissingColumn,
										Checked = node.Checked
									}).ToArray()
							);
					}
					else if (tag is DBProcedure)
					{
						// proc - add the parameters
						node.Nodes.Clear();
						// Return-value parameters and those listed in IgnoreProcParams, matched by
						// FullName ignoring case, are left out.
						node.Nodes.AddRange(
							((DBProcedure)node.Tag).Parameters.Where(tm => !tm.IsReturnValue).Where(tm =>
								!this._compareOptions.DB.IgnoreProcParams.Any(pp => pp.Name.Equals(tm.FullName, StringComparison.InvariantCultureIgnoreCase))).Select(tm =>
									new TreeNode(tm.EscapedParamName + " " + tm.DBType)
									{
										Tag = tm,
										Name = tm.EscapedParamName,
										ImageKey = TreeIcons.MissingColumn,
										SelectedImageKey = TreeIcons.MissingColumn,
										Checked = node.Checked
									}).ToArray()
							);
					}
				}
			}
			catch (Exception exc)
			{
				this.ReportError(exc);
			}
		}

		/// <summary>
		/// Runs after every check change and passes the changed node to CheckUncheckChildren.
		/// </summary>
		private void tvwDatabase_AfterCheck(object sender, TreeViewEventArgs e)
		{
			try
			{
				TreeViewExtensions.CheckUncheckChildren(e.Node);
			}
			catch (Exception exc)
			{
				this.ReportError(exc);
			}
		}

		/// <summary>
		/// Hides the progress dialog, drops the wait cursor and clears the status text. The report
		/// is loaded only when the reports tab is the one showing.
		/// </summary>
		private void LoadCompleted()
		{
			HideProgressDialog();
			Application.UseWaitCursor = false;
			SetStatus(string.Empty);
			if (this.tabMain.SelectedTab == this.tpReports)
			{
				this.LoadReport();
			}
		}

		/// <summary>
		/// Recursively collects checked, tagged nodes as (status, object, children) tuples. The
		/// status string passed down comes from the nearest brace-named node above or before the
		/// current one.
		/// </summary>
		private List<Tuple<ObjectStatusEnum, object, List<object>>> GetSelectedDBObjects(
			TreeNodeCollection treeNodeCollection, int level, string status)
		{
			var result = new List<Tuple<ObjectStatusEnum, object, List<object>>>();
			foreach (TreeNode child in treeNodeCollection)
			{
				// check if node is status
				string name = child.Name;
				// A brace-named node, e.g. "{missing}", sets the status for itself, for its later
				// siblings in this loop and for its descendants.
				if (name.StartsWith("{") && name.EndsWith("}"))
				{
					status = name;
				}

				// An unchecked or untagged node is not returned, but its subtree is still
				// searched. A checked column under an unchecked table therefore appears as its own
				// top-level item.
				if (child.Checked && child.Tag != null)
				{
					Tuple<ObjectStatusEnum, object, List<object>> item = null;
					ObjectStatusEnum stat = ObjectStatusEnum.None;

					if (child.Tag is DBTable)
					{
						DBTable table = (DBTable)child.Tag;
						// Only the exact status "{missing}" gives Missing; any other status,
						// including none, gives Changed.
						stat = status == "{missing}" ? ObjectStatusEnum.Missing : ObjectStatusEnum.Changed;
						item = new Tuple<ObjectStatusEnum, object, List<object>>(stat, table, new List<object>());
						// An unexpanded table adds every column from TableMembers. An expanded one
						// adds only the Item2 objects of its checked descendants, and their
						// statuses are dropped.
						if (child.Nodes.Count == 1 && child.Nodes[0].Name == "{placeholder}")
						{
							// children have not been loaded - add all
							item.Item3.AddRange(this._schemaComparer.TableMembers[table]);
						}
						else
						{
							// children were loaded - we need to go through them
							item.Item3.AddRange(GetSelectedDBObjects(child.Nodes, level + 1, status).Select(p => p.Item2));
						}
					}
					else if (child.Tag is DBColumn)
					{
						DBColumn colum = (DBColumn)child.Tag;
						stat = ObjectStatusEnum.New;
						item = new Tuple<ObjectStatusEnum, object, List<object>>(stat, colum, new List<object>());
					}
					else if (child.Tag is Tuple<DBColumn, StoreMemberProperty>)
					{
						Tuple<DBColumn, StoreMemberProperty> member = (Tuple<DBColumn, StoreMemberProperty>)child.Tag;
						stat = ObjectStatusEnum.Changed;
						item = new Tuple<ObjectStatusEnum, object, List<object>>(stat, member, new List<object>());
					}
					else if (child.Tag is DBProcedure)
					{
						DBProcedure proc = (DBProcedure)child.Tag;
						stat = status == "{missing}" ? ObjectStatusEnum.Missing : ObjectStatusEnum.Changed;
						item = new Tuple<ObjectStatusEnum, object, List<object>>(stat, proc, new List<object>());
						// Same placeholder rule as for tables: unexpanded procedures add all their
						// Parameters, including any return value. Expanded ones add only the
						// checked parameter nodes.
						if (child.Nodes.Count == 1 && child.Nodes[0].Name == "{placeholder}")
						{
							// children have not been loaded - add all
							item.Item3.AddRange(proc.Parameters);
						}
						else
						{
							// children were loaded - we need to go through them
							item.Item3.AddRange(GetSelectedDBObjects(child.Nodes, level + 1, status).Select(p => p.Item2));
						}
					}
					else if (child.Tag is DBProcedureParameter)
					{
						DBProcedureParameter param = (DBProcedureParameter)child.Tag;
						// A parameter keeps the status None, since stat is not reassigned for this
						// tag type.
						item = new Tuple<ObjectStatusEnum, object, List<object>>(stat, param, new List<object>());
					}
					else if (child.Tag is DBForeignKey)
					{
						DBForeignKey fk = (DBForeignKey)child.Tag;
						stat = ObjectStatusEnum.New;
						item = new Tuple<ObjectStatusEnum, object, List<object>>(stat, fk, new List<object>());
					}


					// A checked node whose tag matches none of the types above gives no item, and
					// its children are not searched.
					if (item != null)
					{
						result.Add(item);
					}
				}
				else
				{
					result.AddRange(GetSelectedDBObjects(child.Nodes, level + 1, status));
				}
			}
			return result;
		}
	}
}
