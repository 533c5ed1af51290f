/*
 * Fills the database tree of the comparer dialog with the database objects that are missing from
 * the storage model or differ from it, and turns checked nodes into ignore-list entries.
 * PopulateDBTree clears the category nodes held in _dbNodes. It then calls one helper per
 * category, and each helper adds a "{missing}" or "{changed}" group node only when it has
 * something to show. Data nodes carry their source object in Tag, and the ignore handlers later
 * read that Tag. Each ignore button walks its whole tree recursively, maps every checked node's
 * Tag type to a list in the compare options, and then calls Recompare.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using GarbelioEDMXTools;

namespace IxroTro
{
    internal partial class EDMXModelComparerDialog : Form
    {
		/// <summary>
		/// Expects _dbNodes to already hold nodes keyed "{root}", "{tables}", "{views}", "{foreign
		/// key constraints}" and "{procedures}". The table lists serve both tables and views, and
		/// each helper filters them by IsView.
		/// </summary>
		private void PopulateDBTree(List<DBTable> tablesMissingInModel, List<Tuple<DBTable, StoreEntitySet, List<DBColumn>>> membersMissingInModel, List<Tuple<DBTable, StoreEntitySet, List<Tuple<DBColumn, StoreMemberProperty>>>> membersDifferentInModel, List<DBForeignKey> fksMissingInModel, List<DBProcedure> procsMissingInModel, List<Tuple<DBProcedure, StoreFunction>> procsDifferentInModel)
		{
			// Category children are cleared first, so that filling the tree again after a
			// recompare does not stack old results under the new ones.
			_dbNodes["{tables}"].Nodes.Clear();
			_dbNodes["{views}"].Nodes.Clear();
			_dbNodes["{foreign key constraints}"].Nodes.Clear();
			_dbNodes["{procedures}"].Nodes.Clear();

			AddMissingTablesOrViews(_dbNodes["{tables}"], false, tablesMissingInModel);
			AddChangedTablesOrViews(_dbNodes["{tables}"], false, membersMissingInModel, membersDifferentInModel);
			_dbNodes["{tables}"].Expand();

			AddMissingTablesOrViews(_dbNodes["{views}"], true, tablesMissingInModel);
			AddChangedTablesOrViews(_dbNodes["{views}"], true, membersMissingInModel, membersDifferentInModel);
			_dbNodes["{views}"].Expand();

			AddMissingProcs(_dbNodes["{procedures}"], procsMissingInModel);
			AddChangedProcs(_dbNodes["{procedures}"], procsDifferentInModel);
			_dbNodes["{procedures}"].Expand();

			AddMissingFKConstraints(_dbNodes["{foreign key constraints}"], fksMissingInModel);
			_dbNodes["{foreign key constraints}"].Expand();

			// The animation is stopped before the root node gets its final icon and label.
			StopLoadAnimation();

			TreeNode rootNode = _dbNodes["{root}"];
			rootNode.ImageKey = TreeIcons.DB;
			rootNode.SelectedImageKey = TreeIcons.DB;
			// For example, a database "Sales" on server "S1" shows as "Sales (S1)", and with an
			// empty server name it shows as "Sales".
			rootNode.Text = _dbName + (!string.IsNullOrEmpty(_dbServerName) ? " (" + _dbServerName + ")" : string.Empty);
			rootNode.ToolTipText = ConnectString;
			rootNode.Expand();
			rootNode.EnsureVisible();

			btnDBIgnore.Enabled = true;
			btnDBUpdateDB.Enabled = true;
			btnDBUpdateModel.Enabled = true;
			// OK is enabled only once the DB, SSDL and CSDL update buttons are all enabled, so it
			// stays off until every comparison tree has been filled.
			btnOK.Enabled = btnDBUpdateDB.Enabled && btnSSDLUpdateSSDL.Enabled && btnCSDLUpdateCSDL.Enabled;
		}

		private void AddMissingFKConstraints(TreeNode parentNode, List<DBForeignKey> fksMissingInModel)
		{
			// An empty list adds no group node at all, so the category stays without children.
			if (fksMissingInModel.Any())
			{
				TreeNode missingNode = new TreeNode("Missing in storage model (" + fksMissingInModel.Count.ToString() + ")")
				{
					Name = "{missing}",
					ImageKey = TreeIcons.Missing,
					SelectedImageKey = TreeIcons.Missing
				};
				parentNode.Nodes.Add(missingNode);

				// The query is lazy and sorted by constraint name, so the nodes are built while
				// the foreach below runs. Inferred keys get their own icon and tooltip.
				IEnumerable<TreeNode> fkNodes = fksMissingInModel
					.OrderBy(fk => fk.ConstraintName)
					.Select(fk => new TreeNode(fk.ConstraintName)
					{
						Tag = fk,
						Name = fk.ConstraintName,
						ImageKey = fk.IsInferred ? TreeIcons.InferredFK : TreeIcons.Missing,
						SelectedImageKey = fk.IsInferred ? TreeIcons.InferredFK : TreeIcons.Missing,
						ToolTipText = fk.IsInferred ? "Inferred FK not found in the storage model/SSDL" : "Missing in storage model / SSDL"
					});

				foreach (TreeNode fkNode in fkNodes)
				{
					DBForeignKey foreignKey = (DBForeignKey)fkNode.Tag;
					missingNode.Nodes.Add(fkNode);

					// Child names are prefixed with the constraint name. Each key node holds the
					// parent table with its columns, then the referenced table with its columns.
					TreeNode parentTableNode = new TreeNode(foreignKey.ParentTableQualifiedName)
					{
						Name = foreignKey.ConstraintName + "." + foreignKey.ParentTableQualifiedName,
						ImageKey = TreeIcons.Table,
						SelectedImageKey = TreeIcons.Table
					};
					// Column nodes are built from plain name strings in ParentColumns order. They
					// get no Tag, so checking them adds nothing to the ignore lists.
					parentTableNode.Nodes.AddRange(foreignKey.ParentColumns.Select(c => new TreeNode(c)
					{
						Name = c,
						ImageKey = TreeIcons.Column,
						SelectedImageKey = TreeIcons.Column
					}).ToArray());
					fkNode.Nodes.Add(parentTableNode);

					TreeNode referencedTableNode = new TreeNode(foreignKey.ReferencedTableQualifiedName)
					{
						Name = foreignKey.ConstraintName + "." + foreignKey.ReferencedTableQualifiedName,
						ImageKey = TreeIcons.Table,
						SelectedImageKey = TreeIcons.Table
					};
					referencedTableNode.Nodes.AddRange(foreignKey.ReferencedColumns.Select(c => new TreeNode(c)
					{
						Name = c,
						ImageKey = TreeIcons.Column,
						SelectedImageKey = TreeIcons.Column
					}).ToArray());
					fkNode.Nodes.Add(referencedTableNode);
				}
			}
		}

		/// <summary>
		/// Changed procedures keep their input order and show only the database side of each pair.
		/// </summary>
		private void AddChangedProcs(TreeNode parentNode, List<Tuple<DBProcedure, StoreFunction>> procsDifferentInModel)
		{
			if (procsDifferentInModel.Any())
			{
				TreeNode changedNode = new TreeNode("Changed (" + procsDifferentInModel.Count.ToString() + ")")
				{
					Name = "{changed}",
					ImageKey = TreeIcons.Changed,
					SelectedImageKey = TreeIcons.Changed
				};
				parentNode.Nodes.Add(changedNode);

				foreach (Tuple<DBProcedure, StoreFunction> proc in procsDifferentInModel)
				{
					TreeNode procNode = new TreeNode(proc.Item1.QualifiedName)
					{
						Tag = proc.Item1,
						Name = proc.Item1.QualifiedName,
						ImageKey = proc.Item1.IsComposable ? TreeIcons.ChangedFunc : TreeIcons.ChangedProc,
						SelectedImageKey = proc.Item1.IsComposable ? TreeIcons.ChangedFunc : TreeIcons.ChangedProc
					};
					changedNode.Nodes.Add(procNode);
					// Parameters with a ParameterID of 0 or less are left out. Every other
					// parameter is labelled "name type" and tagged with itself, so the ignore walk
					// can record it in IgnoreProcParams.
					procNode.Nodes.AddRange(proc.Item1.Parameters
						.Where(p => p.ParameterID > 0)
						.Select(p => new TreeNode(p.EscapedParamName + " " + p.DBType)
						{
							Tag = p,
							Name = p.EscapedParamName,
							ImageKey = TreeIcons.ChangedColumn,
							SelectedImageKey = TreeIcons.ChangedColumn
						}).ToArray());
				}
			}
		}

		private void AddMissingProcs(TreeNode parentNode, List<DBProcedure> procsMissingInModel)
		{
			if (procsMissingInModel.Any())
			{
				TreeNode missingNode = new TreeNode("Missing in storage model (" + procsMissingInModel.Count.ToString() + ")")
				{
					Name = "{missing}",
					ImageKey = TreeIcons.Missing,
					SelectedImageKey = TreeIcons.Missing
				};
				parentNode.Nodes.Add(missingNode);

				// Sorted by schema and then by procedure name, and built lazily during the
				// foreach.
				IEnumerable<TreeNode> procNodes = procsMissingInModel
					.OrderBy(pr => pr.SchemaName)
					.ThenBy(pr => pr.ProcedureName)
					.Select(pr => new TreeNode(pr.QualifiedName)
					{
						Tag = pr,
						Name = pr.QualifiedName,
						ImageKey = pr.IsComposable ? TreeIcons.MissingFunc : TreeIcons.MissingProc,
						SelectedImageKey = pr.IsComposable ? TreeIcons.MissingFunc : TreeIcons.MissingProc,
						ToolTipText = "Missing in storage model / SSDL"
					});

				foreach (TreeNode procNode in procNodes)
				{
					missingNode.Nodes.Add(procNode);
					string objectType = ((DBProcedure)procNode.Tag).ObjectType;
					// For these three object type codes, the generic tooltip is replaced with the
					// unsupported-function message.
					if (objectType == "TF" || objectType == "FT" || objectType == "IF")
					{
						procNode.ToolTipText = "Unsupported function: Table Valued Functions are not supported by Entity Framework v4.";
					}
					// The empty child gives the node an expand sign without its parameters being
					// built here.
					procNode.Nodes.Add(new TreeNode("") { Name = "{placeholder}" });
				}
			}
		}

		private void AddChangedTablesOrViews(TreeNode parentNode, bool views, List<Tuple<DBTable, StoreEntitySet, List<DBColumn>>> membersMissingInModel, List<Tuple<DBTable, StoreEntitySet, List<Tuple<DBColumn, StoreMemberProperty>>>> membersDifferentInModel)
		{
			// The group node is added only if either list has an entry of the requested kind
			// (table or view).
			if (membersMissingInModel.Any(t => t.Item1.IsView == views) || membersDifferentInModel.Any(t => t.Item1.IsView == views))
			{
				// The label reads changed/missing column counts. For example, two changed tables
				// with 1 and 2 differing columns, plus one table with 4 missing columns, give
				// "(3/4)".
				TreeNode changedNode = new TreeNode("Changed or added columns ("
					+ membersDifferentInModel.Where(t => t.Item1.IsView == views).SelectMany(t => t.Item3).Count().ToString()
					+ "/"
					+ membersMissingInModel.Where(t => t.Item1.IsView == views).SelectMany(t => t.Item3).Count().ToString()
					+ ")");
				changedNode.Name = "{changed}";
				changedNode.ImageKey = TreeIcons.Changed;
				changedNode.SelectedImageKey = TreeIcons.Changed;
				parentNode.Nodes.Add(changedNode);

				// A table that appears in both lists shares one node. The missing loop creates and
				// records that node, and the different loop reuses it.
				Dictionary<DBTable, TreeNode> tableNodes = new Dictionary<DBTable, TreeNode>();

				foreach (Tuple<DBTable, StoreEntitySet, List<DBColumn>> missing in membersMissingInModel.Where(m => m.Item1.IsView == views))
				{
					TreeNode tableNode = new TreeNode(missing.Item1.QualifiedTableName)
					{
						Tag = missing.Item1,
						Name = missing.Item1.QualifiedTableName,
						ImageKey = TreeIcons.Table,
						SelectedImageKey = TreeIcons.Table
					};
					tableNodes.Add(missing.Item1, tableNode);
					changedNode.Nodes.Add(tableNode);
					// Each missing column shows its name followed by StorageColDescription.
					tableNode.Nodes.AddRange(missing.Item3.Select(mc => new TreeNode(mc.ColName + " " + StorageColDescription(mc))
					{
						Tag = mc,
						Name = mc.ColName,
						ImageKey = TreeIcons.MissingColumn,
						SelectedImageKey = TreeIcons.MissingColumn,
						ToolTipText = mc.EDMXUnsupported ? "Unsupported type: " + mc.TypeName : "Missing in storage model"
					}).ToArray());
				}

				foreach (Tuple<DBTable, StoreEntitySet, List<Tuple<DBColumn, StoreMemberProperty>>> different in membersDifferentInModel.Where(m => m.Item1.IsView == views))
				{
					TreeNode tableNode = null;
					if (tableNodes.ContainsKey(different.Item1))
					{
						tableNode = tableNodes[different.Item1];
					}
					else
					{
						// A table found only in the different list gets its own node here. Such
						// nodes come after every table from the missing loop.
						tableNode = new TreeNode(different.Item1.QualifiedTableName)
						{
							Tag = different.Item1,
							Name = different.Item1.QualifiedTableName,
							ImageKey = TreeIcons.Table,
							SelectedImageKey = TreeIcons.Table
						};
						changedNode.Nodes.Add(tableNode);
					}
					// Changed columns are tagged with the whole pair, and the label shows the
					// database description followed by the store description.
					tableNode.Nodes.AddRange(different.Item3.Select(c => new TreeNode(c.Item1.ColName + " " + StorageColDifference(c))
					{
						Tag = c,
						Name = c.Item1.ColName,
						ImageKey = TreeIcons.ChangedColumn,
						SelectedImageKey = TreeIcons.ChangedColumn
					}).ToArray());
				}
			}
		}

		private void AddMissingTablesOrViews(TreeNode parentNode, bool views, List<DBTable> tablesMissingInModel)
		{
			// Only entries of the requested kind are counted for the label and listed below it.
			if (tablesMissingInModel.Any(t => t.IsView == views))
			{
				TreeNode missingNode = new TreeNode("Missing in storage model (" + tablesMissingInModel.Count(t => t.IsView == views).ToString() + ")")
				{
					Name = "{missing}",
					ImageKey = TreeIcons.Missing,
					SelectedImageKey = TreeIcons.Missing
				};
				parentNode.Nodes.Add(missingNode);

				// Sorted by schema and then by table name.
				IEnumerable<TreeNode> tableNodes = tablesMissingInModel
					.Where(tm => tm.IsView == views)
					.OrderBy(tm => tm.SchemaName)
					.ThenBy(tm => tm.TableName)
					.Select(tm => new TreeNode(tm.QualifiedTableName)
					{
						Tag = tm,
						Name = tm.QualifiedTableName,
						ImageKey = TreeIcons.MissingTable,
						SelectedImageKey = TreeIcons.MissingTable,
						ToolTipText = "Missing in storage model"
					});

				foreach (TreeNode tableNode in tableNodes)
				{
					missingNode.Nodes.Add(tableNode);
					// The empty child only gives the node an expand sign, and its columns are not
					// built here.
					tableNode.Nodes.Add(new TreeNode("") { Name = "{placeholder}" });
				}
			}
		}

		/// <summary>
		/// Builds a comma-joined summary of the column. For example, an "int" primary key with
		/// IsIdentity set and no default or collation gives "int, PK, identity".
		/// </summary>
		private string StorageColDescription(DBColumn dbColumn)
		{
			return dbColumn.DBType
				+ (dbColumn.IsPrimaryKey ? ", PK" : string.Empty)
				+ (dbColumn.IsAlternateKey ? ", AK" : string.Empty)
				+ (dbColumn.IsIdentity || (dbColumn.IsPrimaryKey && _compareOptions.DB.IdentityConstraints.Any(ic => DBTools.ConstraintEquals(ic, dbColumn.DefaultConstraint))) ? ", identity" : string.Empty)
				+ (!dbColumn.IsIdentity && (dbColumn.IsComputed || dbColumn.IsTimestamp || _compareOptions.DB.ComputedConstraints.Any(ic => DBTools.ConstraintEquals(ic, dbColumn.DefaultConstraint))) ? ", computed" : string.Empty)
				+ (!string.IsNullOrEmpty(dbColumn.DefaultConstraint) ? ", default " + dbColumn.DefaultConstraint : string.Empty)
				+ (!string.IsNullOrEmpty(dbColumn.Collation) ? ", collate " + dbColumn.Collation : string.Empty);
		}

		private string StorageColDifference(Tuple<DBColumn, StoreMemberProperty> col)
		{
			DBColumn dbColumn = col.Item1;
			StoreMemberProperty storeMember = col.Item2;
			// The result has the form "database description / store description", so the
			// difference shows up on a single line.
			return StorageColDescription(dbColumn) + " / " + storeMember.DataTypeLongDescription;
		}

		private void btnDBIgnore_Click(object sender, EventArgs e)
		{
			try
			{
				// The walk starts at the tree roots. Recompare then rebuilds the trees using the
				// extended ignore lists, and any failure is reported instead of escaping the click
				// handler.
				AddToIgnoreLists(_compareOptions.DB, tvwDatabase.Nodes);
				Recompare();
			}
			catch (Exception ex)
			{
				ReportError(ex);
			}
		}

		/// <summary>
		/// Visits nodes depth first and always descends into children, so checking a table and some
		/// of its columns adds entries for both. Each checked node adds at most one entry, chosen
		/// by the first matching Tag type.
		/// </summary>
		private void AddToIgnoreLists(DBCompareOptions dbCompareOptions, TreeNodeCollection treeNodeCollection)
		{
			foreach (TreeNode node in treeNodeCollection)
			{
				// Nodes without a Tag, such as group nodes, placeholders and key table or column
				// nodes, are skipped even when checked.
				if (node.Checked && node.Tag != null)
				{
					if (node.Tag is DBTable)
					{
						dbCompareOptions.IgnoreTablesViews.Add(new IgnoreItem(true, ((DBTable)node.Tag).QualifiedTableName));
					}
					else if (node.Tag is DBColumn)
					{
						dbCompareOptions.IgnoreMembers.Add(new IgnoreItem(true, ((DBColumn)node.Tag).FullName));
					}
					else if (node.Tag is Tuple<DBColumn, StoreMemberProperty>)
					{
						// For a changed column, the database column's full name is recorded.
						dbCompareOptions.IgnoreMembers.Add(new IgnoreItem(true, ((Tuple<DBColumn, StoreMemberProperty>)node.Tag).Item1.FullName));
					}
					else if (node.Tag is DBProcedure)
					{
						dbCompareOptions.IgnoreProcs.Add(new IgnoreItem(true, ((DBProcedure)node.Tag).QualifiedName));
					}
					else if (node.Tag is DBProcedureParameter)
					{
						dbCompareOptions.IgnoreProcParams.Add(new IgnoreItem(true, ((DBProcedureParameter)node.Tag).FullName));
					}
					else if (node.Tag is DBForeignKey)
					{
						// Foreign keys are ignored by constraint name alone.
						dbCompareOptions.IgnoreFKs.Add(new IgnoreItem(true, ((DBForeignKey)node.Tag).ConstraintName));
					}
				}
				AddToIgnoreLists(dbCompareOptions, node.Nodes);
			}
		}

		private void btnSSDLIgnore_Click(object sender, EventArgs e)
		{
			try
			{
				AddToIgnoreLists(_compareOptions.SSDL, tvwSSDL.Nodes);
				Recompare();
			}
			catch (Exception ex)
			{
				ReportError(ex);
			}
		}

		/// <summary>
		/// This is the storage-model counterpart, and it walks the nodes the same way with the
		/// store object types.
		/// </summary>
		private void AddToIgnoreLists(SSDLCompareOptions ssdlCompareOptions, TreeNodeCollection treeNodeCollection)
		{
			foreach (TreeNode node in treeNodeCollection)
			{
				if (node.Checked && node.Tag != null)
				{
					if (node.Tag is StoreEntitySet)
					{
						ssdlCompareOptions.IgnoreEntitySets.Add(new IgnoreItem(true, ((StoreEntitySet)node.Tag).FullName));
					}
					else if (node.Tag is StoreEntityType)
					{
						ssdlCompareOptions.IgnoreEntityTypes.Add(new IgnoreItem(true, ((StoreEntityType)node.Tag).FullName));
					}
					else if (node.Tag is StoreFunction)
					{
						ssdlCompareOptions.IgnoreFunctions.Add(new IgnoreItem(true, ((StoreFunction)node.Tag).FullName));
					}
					else if (node.Tag is StoreAssociationSet)
					{
						ssdlCompareOptions.IgnoreAssociations.Add(new IgnoreItem(true, ((StoreAssociationSet)node.Tag).FullName));
					}
					else if (node.Tag is StoreMemberProperty)
					{
						ssdlCompareOptions.IgnoreMembers.Add(new IgnoreItem(true, ((StoreMemberProperty)node.Tag).FullName));
					}
					else if (node.Tag is Tuple<StoreMemberProperty, ModelMemberProperty>)
					{
						// For a changed member pair, the store-side member's full name is
						// recorded.
						ssdlCompareOptions.IgnoreMembers.Add(new IgnoreItem(true, ((Tuple<StoreMemberProperty, ModelMemberProperty>)node.Tag).Item1.FullName));
					}
					else if (node.Tag is StoreFunctionParameter)
					{
						ssdlCompareOptions.IgnoreFunctionParams.Add(new IgnoreItem(true, ((StoreFunctionParameter)node.Tag).FullName));
					}
				}
				AddToIgnoreLists(ssdlCompareOptions, node.Nodes);
			}
		}
	}
}
