/*
 * Shows two checkbox trees, one built from a DBML model document and one from the live database
 * schema, and turns the checked nodes into ignore lists on a SyncPreferences object. Preferences,
 * DBMLFile and NameSpaceManager must be set before the form loads, and ConnectString and
 * DBServerVersion before the second tab is opened. On load the model tree is filled and the
 * database tree gets a placeholder node. The schema is read from SQL Server only when the second
 * tab is first selected, and a table's columns and keys are read only when the table is expanded,
 * unless the preferences already mention them. Each node's ImageKey records its kind and its Name
 * holds the string written to the preference lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System.Data.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.Data.SqlClient;

namespace DradeTec
{
	internal partial class IgnoreListDialog : Form
	{
		/// <summary>
		/// Read at load to pre-check nodes, and its lists are replaced on OK, so it must be set
		/// before the form loads.
		/// </summary>
		public SyncPreferences Preferences
		{
			get { return _preferences; }
			set { _preferences = value; }
		}

		private SyncPreferences _preferences;

		/// <summary>
		/// Each use opens a new SqlConnection: once for the whole schema load and once for each
		/// lazily expanded table.
		/// </summary>
		public string ConnectString { get; set; }

		public DBServerVersion DBServerVersion { get; set; }
		
		private XmlDocument _dbmlFile;
		/// <summary>
		/// The setter reads the root element's attributes right away, so a null document throws
		/// here. Missing attributes come back as empty strings.
		/// </summary>
		public XmlDocument DBMLFile
		{
			get { return _dbmlFile;}
			set
			{
				_dbmlFile = value;
				_dcName = _dbmlFile.DocumentElement.GetAttribute("Class");
				_dcNamespace = _dbmlFile.DocumentElement.GetAttribute("ContextNamespace");
				_entityNamespace = _dbmlFile.DocumentElement.GetAttribute("EntityNamespace");
			}
		}

		/// <summary>
		/// Every XPath query here uses the "dbml:" prefix, so this manager must map that prefix to
		/// the DBML namespace.
		/// </summary>
		private XmlNamespaceManager _nsm;
		public XmlNamespaceManager NameSpaceManager
		{
			get { return _nsm;}
			set { _nsm = value; }
		}

		private string _dcName;
		private string _dcNamespace;
		private string _entityNamespace;

		/// <summary>
		/// Set only after a full schema load succeeds. It gates both the deferred load and whether
		/// the database lists are rebuilt on OK.
		/// </summary>
		private bool _dbTreeLoaded;


		public IgnoreListDialog()
		{
			InitializeComponent();	
			
		}

		/// <summary>
		/// A failure is reported in a message box and the dialog stays open. The font is applied
		/// after the finally block, so it is set even then.
		/// </summary>
		private void IgnoreListDialog_Load(object sender, EventArgs e)
		{
			try
			{
				Application.UseWaitCursor = true;

				PopulateDBMLTree();

				// Populate the dummy in the 2nd tree
				tvwDB.Nodes.Clear();
				// PopulateDBTree later reuses this placeholder as Nodes[0] to show its progress
				// text.
				tvwDB.Nodes.Add("Loading...");
			}
			catch(Exception ex)
			{
				MessageBox.Show("Loading object lists failed. " + ex.Message, AddinSettings.Settings.AppName);
			}
			finally
			{
				Application.UseWaitCursor = false;
			}
			UIFont.SetUIFont(this);
		}

		/// <summary>
		/// Builds a DataContext root with one child per Table element, sorted by display text,
		/// followed by one child per Function element. Each table node holds its inheritance
		/// subtypes (with their columns), then its columns, then its associations.
		/// </summary>
		private void PopulateDBMLTree()
		{
			tvwDBML.Nodes.Clear();

			// Root node is the DataContext
			TreeNode dcNode = new TreeNode
			{
				Name = _dcNamespace + "." + _dcName, 
				ToolTipText = _dcNamespace + "." + _dcName, 
				Text = _dcName,
				ImageKey = NodeTypeCodes.DataContext, 
				SelectedImageKey = NodeTypeCodes.DataContext
			};
			
			tvwDBML.Nodes.Add(dcNode);

			var tables = new SortedList<string, TreeNode>();
			// Populate model
			foreach (XmlElement tableNode in _dbmlFile.DocumentElement.SelectNodes("dbml:Table", _nsm))
			{
				var rowtypeNode = (XmlElement)tableNode.SelectSingleNode("dbml:Type", _nsm);
				string member = tableNode.GetAttribute("Member");
				string rowType = rowtypeNode.GetAttribute("Name");
				string tableName = tableNode.GetAttribute("Name");
				TreeNode tNode = new TreeNode
				{
					Name = rowType,
					Text = rowType + " (" + tableName + ")",
					ToolTipText = "Table: " + tableName,
					Checked = _preferences.IgnoreTypes.Contains(rowType),
					ImageKey = NodeTypeCodes.Table,
					SelectedImageKey = NodeTypeCodes.Table
				};
				// SortedList orders the tables by text, such as "Customer (dbo.Customers)". A
				// second table with the same text would make Add throw.
				tables.Add(tNode.Text, tNode);

				foreach (XmlElement inhClassNode in rowtypeNode.SelectNodes("dbml:Type", _nsm))
				{
					string inhClassName = inhClassNode.GetAttribute("Name");
					TreeNode iNode = new TreeNode
					{
						Name = inhClassName,
						Text = inhClassName,
						Checked = _preferences.IgnoreTypes.Contains(inhClassName),
						ImageKey = NodeTypeCodes.Table,
						SelectedImageKey = NodeTypeCodes.Table
					};
					tNode.Nodes.Add(iNode);
					foreach (XmlElement inhClassColNode in inhClassNode.SelectNodes("dbml:Column", _nsm))
					{
						string inhClassColMember = inhClassColNode.GetAttribute("Member");
						string colName = inhClassColNode.GetAttribute("Name");
						// GetAttribute returns an empty string for an absent Member, so the column
						// Name is used as the member name.
						if (inhClassColMember == null || inhClassColMember.Length == 0)
						{
							inhClassColMember = colName;
						}
						// An absent IsPrimaryKey attribute gives an empty string, so the column
						// counts as not a key.
						bool inhClassColIsPK = inhClassColNode.GetAttribute("IsPrimaryKey").ToLower() == "true";
						string inhClassColNodeKey = inhClassColIsPK ? NodeTypeCodes.ColumnPK : NodeTypeCodes.Column;
						var cNode = new TreeNode()
						{
							Name = inhClassName + "." + inhClassColMember,
							Text = inhClassColMember,
							ToolTipText = "Col: " + colName,
							Checked = _preferences.IgnoreMembers.Contains(inhClassName + "." + inhClassColMember),
							ImageKey = inhClassColNodeKey,
							SelectedImageKey = inhClassColNodeKey
						};
						iNode.Nodes.Add(cNode);
					}
				}

				// Names take the form RowType.Member, for example "Order.OrderID", which is the
				// same form ParseDBMLTree writes to IgnoreMembers.
				foreach (XmlElement colNode in rowtypeNode.SelectNodes("dbml:Column", _nsm))
				{
					string colMember = colNode.GetAttribute("Member");
					string colName = colNode.GetAttribute("Name");
					if (colMember == null || colMember.Length == 0)
					{
						colMember = colName;
					}
					bool isPK = colNode.GetAttribute("IsPrimaryKey").ToLower() == "true";
					string colNodeKey = isPK ? NodeTypeCodes.ColumnPK : NodeTypeCodes.Column;
					var cNode = new TreeNode()
					{
						Name = rowType + "." + colMember,
						Text = colMember,
						ToolTipText = "Col: " + colName,
						Checked = _preferences.IgnoreMembers.Contains(rowType + "." + colMember),
						ImageKey = colNodeKey,
						SelectedImageKey = colNodeKey
					};
					tNode.Nodes.Add(cNode);
				}

				// Keyed by the association Name. The member name is only the label.
				foreach (XmlElement assocNode in rowtypeNode.SelectNodes("dbml:Association", _nsm))
				{
					string assocMember = assocNode.GetAttribute("Member");
					string assocName = assocNode.GetAttribute("Name");
					TreeNode aNode = new TreeNode()
					{
						Name = assocName,
						Text = assocMember,
						ToolTipText = assocName,
						Checked = _preferences.IgnoreAssociations.Contains(assocName),
						ImageKey = NodeTypeCodes.AssociationWrapper,
						SelectedImageKey = NodeTypeCodes.AssociationWrapper
					};
					tNode.Nodes.Add(aNode);
				}
				
			}

			// Added after the loop so tables appear in sorted order and before the functions.
			dcNode.Nodes.AddRange(tables.Values.ToArray());

            var sprocs = new SortedList<string, TreeNode>();
			// Populate stored procedures
			foreach (XmlElement functionNode in _dbmlFile.DocumentElement.SelectNodes("dbml:Function", NameSpaceManager))
			{
				string method = functionNode.GetAttribute("Method");
                string functionName = functionNode.GetAttribute("Name");
                // Only changes the tooltip wording. Both kinds are stored in IgnoreFunctions.
                bool composable = functionNode.GetAttribute("IsComposable").Equals("true", StringComparison.InvariantCultureIgnoreCase);
                TreeNode fNode = new TreeNode
				{
					Name = method,
					Text = method + " (" + functionName + ")",
                    ToolTipText = (composable ? "Function: " : "Stored proc: ") + functionName,
					Checked = _preferences.IgnoreFunctions.Contains(method),
					ImageKey = NodeTypeCodes.StoredProcedure,
					SelectedImageKey = NodeTypeCodes.StoredProcedure
				};
				// Sorted by "Method (Name)" text. A duplicate text would make Add throw.
				sprocs.Add(fNode.Text, fNode);
			}

			dcNode.Nodes.AddRange(sprocs.Values.ToArray());

			dcNode.Expand();
		}

		/// <summary>
		/// Reuses the placeholder node as a progress label while it reads the database name, the
		/// tables and the procedures over one open connection. A procedure load failure is reported
		/// on its own, and the tree is then built without procedures. At the end the placeholder is
		/// replaced by the finished root.
		/// </summary>
		private void PopulateDBTree()
		{
			var schemaNode = tvwDB.Nodes[0];
			schemaNode.Text = "Loading schema...";
			TreeNode dbNode = null;
			List<DBTable> dbTables = null;
			List<DBProcedure> dbStoredProcs = null;
			var tables = new SortedList<string, TreeNode>();
			var sprocs = new SortedList<string, TreeNode>();

			dbNode = new TreeNode
			{
				Name = "root",
				ToolTipText = String.Empty,
				Text = String.Empty,
				ImageKey = NodeTypeCodes.DataContext,
				SelectedImageKey = NodeTypeCodes.DataContext
			};

			using (SqlConnection conn = new SqlConnection(ConnectString))
			{
				conn.Open();
				string dbName = null;
				using (var dc = new DBSchemaDataContext(conn))
				{
					dbName = dc.ExecuteQuery(typeof(string), "select db_name() as dbname").Cast<String>().FirstOrDefault();
					// Preferences.NewViews is read through .Value, so it must hold a value here.
					dbTables = DBTable.GetDBTables(dc, DBServerVersion, Preferences.NewTables, Preferences.NewViews.Value);
					try
					{
						dbStoredProcs = DBProcedure.GetProcedures(dc, DBServerVersion);
					}
					catch(Exception ex)
					{
						MessageBox.Show("Loading stored procedures definitions failed: " + ex.Message, Application.ProductName);
					}
				}

				dbNode.Name = dbName;
				dbNode.ToolTipText = dbName;
				dbNode.Text = dbName;

				int total = dbTables.Count;
				schemaNode.Text = String.Format("Loading schema ({0} tables)...", total);
				tvwDB.Refresh();
				int lastTick = Environment.TickCount;
				int index = 0;
				foreach (var table in dbTables)
				{
					string qualTableName = table.QualifiedTableName;
					string tableName = table.DisplayName;
					string tableType = table.DBType;

					// Find already set values
					// Get representation from model
					var tElement = (XmlElement)_dbmlFile.SelectSingleNode("//dbml:Table[@Name=" + NameTools.XSLTLiteral(table.QualifiedTableName) + "]", _nsm);
					// Get rowType and set to Text
					string type = String.Empty;
					if (tElement != null)
					{
						var tTypeElement = (XmlElement)tElement.SelectSingleNode("dbml:Type", _nsm);
						if (tTypeElement != null)
						{
							type = tElement.GetAttribute("Member") + " / " + tTypeElement.GetAttribute("Name");
						}
					}

					// Updates the label at most once a second. Refresh forces a repaint because
					// this runs on the UI thread and blocks normal painting.
					if (lastTick < Environment.TickCount - 1000)
					{
						// update node once a second
						schemaNode.Text = "Loading schema (table " + index + " of " + total + ": " + qualTableName + ")";
						tvwDB.Refresh();
						lastTick = Environment.TickCount;
					}

					var tNode = new TreeNode
					{
						Name = qualTableName,
						Text = tableName + (!String.IsNullOrEmpty(type) ? " (" + type + ")" : string.Empty),
						ToolTipText = qualTableName,
						Checked = _preferences.IgnoreTables.Contains(table.QualifiedTableName),
						ImageKey = NodeTypeCodes.Table,
						SelectedImageKey = NodeTypeCodes.Table
					};
					// Prefixing the DB type keeps objects of one type together in the sorted
					// order. Duplicate keys would make Add throw.
					tables.Add(tableType + tNode.Text, tNode);

					// Tables that already have ignored columns or keys are loaded now, so their
					// checked children exist in the tree. ParseDBTree rebuilds IgnoreColumns and
					// IgnoreFKs only from nodes that exist, so children left unloaded would drop
					// out of the lists on OK.
					if (_preferences.IgnoreColumns.Any(c => c.StartsWith(table.QualifiedTableName)) ||
					    _preferences.IgnoreFKs.Any(k => k.StartsWith(table.QualifiedTableName)))
					{
						LoadTableColsFKs(conn, table.QualifiedTableName, tNode);
					}
					else
					{
						// Create an empty node so that the explorer renders a handle
						TreeNode cNode = new TreeNode
						{
							Name = table.QualifiedTableName + ".dummy",
							Text = "Loading...",
							Checked = false,
							ImageKey = NodeTypeCodes.Column,
							SelectedImageKey = NodeTypeCodes.Column,
						};
						tNode.Nodes.Add(cNode);
					}
					index++;
				}
				if (conn.State == ConnectionState.Open)
				{
					conn.Close();
				}
			}
			dbNode.Nodes.AddRange(tables.Values.ToArray());

			// Populate stored procedures
			if (dbStoredProcs != null)
			{
				foreach (DBProcedure sp in dbStoredProcs)
				{
					// A matching model Function adds its Method name to the label.
					var functionNode = (XmlElement) _dbmlFile.SelectSingleNode(
						"//dbml:Function[@Name=" + NameTools.XSLTLiteral(sp.QualifiedName) + "]", _nsm);
					string method = string.Empty;
					if (functionNode != null)
					{
						method = functionNode.GetAttribute("Method");
					}

					var fNode = new TreeNode
					{
						Name = sp.QualifiedName,
						Text = sp.DisplayName + (!string.IsNullOrEmpty(method) ? " (" + method + ")" : string.Empty),
						ToolTipText = sp.QualifiedName,
						Checked = _preferences.IgnoreStoredProcs.Contains(sp.QualifiedName),
						ImageKey = NodeTypeCodes.StoredProcedure,
						SelectedImageKey = NodeTypeCodes.StoredProcedure
					};
					sprocs.Add(fNode.Text, fNode);
				}
				dbNode.Nodes.AddRange(sprocs.Values.ToArray());
			}

			tvwDB.Nodes.Clear();
			tvwDB.Nodes.Add(dbNode);

			dbNode.Expand();
		}

		/// <summary>
		/// Replaces the table's children (the dummy, if present) with its columns and then with
		/// every key where the table is either parent or referenced side. The caller owns the
		/// connection, which must already be open. Both kinds of key node are named
		/// Table.Constraint, so on save a bare constraint name in IgnoreFKs comes back in the
		/// qualified form.
		/// </summary>
		private void LoadTableColsFKs(SqlConnection conn, string qualifiedTableName, TreeNode tableNode)
		{
			tableNode.Nodes.Clear();

			List<DBColumn> dBColumns = null;
			List<DBForeignKey> dbFKs = null;
			using (var dbsdc = new DBSchemaDataContext(conn))
			{
				dBColumns = DBColumn.GetTableColumns(dbsdc, qualifiedTableName, DBServerVersion);
				dbFKs = DBForeignKey.GetTableForeignKeys(dbsdc, qualifiedTableName, DBServerVersion);
			}

			foreach (var col in dBColumns)
			{
				string colNodeKey = col.IsPrimaryKey ? NodeTypeCodes.ColumnPK : NodeTypeCodes.Column;
				var cNode = new TreeNode()
				{
					Name = qualifiedTableName + "." + col.EscapedColName,
					Text = col.EscapedColName,
					ToolTipText = col.EscapedColName + " " + col.DBType,
					Checked = _preferences.IgnoreColumns.Contains(qualifiedTableName + "." + col.EscapedColName),
					ImageKey = colNodeKey,
					SelectedImageKey = colNodeKey
				};
				tableNode.Nodes.Add(cNode);
			}
			// Keys declared on this table, shown with the ForeignKey icon.
			var fkChildren = from f in dbFKs
							 where f.ParentTableQualifiedName == qualifiedTableName
							 select f;
			foreach (var f in fkChildren)
			{
				var fkChildNode = new TreeNode
				{
					Name = qualifiedTableName + "." + f.ConstraintName,
					Text = f.ConstraintName,
					ToolTipText = f.ParentTableQualifiedName + "(" + String.Join(", ",f.ParentColumns.ToArray()) + ") -> " +
						f.ReferencedTableQualifiedName + "(" + String.Join(", ", f.ReferencedColumns.ToArray()) + ")",
					Checked = _preferences.IgnoreFKs.Contains(f.ParentTableQualifiedName + "." + f.ConstraintName) ||
						_preferences.IgnoreFKs.Contains(f.ConstraintName),
					ImageKey = NodeTypeCodes.ForeignKey,
					SelectedImageKey = NodeTypeCodes.ForeignKey
				};
				tableNode.Nodes.Add(fkChildNode);
			}
			// Keys in other tables that point to this one, shown with the ForeignKeyReference
			// icon.
			var fkParents = from f in dbFKs
							where f.ReferencedTableQualifiedName == qualifiedTableName
							select f;
			foreach (var f in fkParents)
			{
				var fkParentNode = new TreeNode
				{
					Name = qualifiedTableName + "." + f.ConstraintName,
					Text = f.ConstraintName,
					ToolTipText = f.ParentTableQualifiedName + "(" + String.Join(", ", f.ParentColumns.ToArray()) + ") -> " +
						f.ReferencedTableQualifiedName + "(" + String.Join(", ", f.ReferencedColumns.ToArray()) + ")",
					Checked = _preferences.IgnoreFKs.Contains(f.ReferencedTableQualifiedName + "." + f.ConstraintName) ||
						_preferences.IgnoreFKs.Contains(f.ConstraintName),
					ImageKey = NodeTypeCodes.ForeignKeyReference,
					SelectedImageKey = NodeTypeCodes.ForeignKeyReference
				};
				tableNode.Nodes.Add(fkParentNode);
			}
		}
		private void btnOK_Click(object sender, EventArgs e)
		{
			UpdatePreferences();
		}

		/// <summary>
		/// Replaces the lists instead of clearing them, then refills them from the checked nodes.
		/// </summary>
		private void UpdatePreferences()
		{
			// Parse models trees
			_preferences.IgnoreAssociations = new List<string>();
			_preferences.IgnoreMembers = new List<string>();
			_preferences.IgnoreTypes = new List<string>();
			_preferences.IgnoreFunctions = new List<string>();
			ParseDBMLTree(this.tvwDBML.Nodes);
			// If the schema never loaded, the database lists keep their previous contents, since
			// there are no nodes to read them from.
			if (_dbTreeLoaded)
			{
				_preferences.IgnoreColumns = new List<string>();
				_preferences.IgnoreFKs = new List<string>();
				_preferences.IgnoreTables = new List<string>();
				_preferences.IgnoreStoredProcs = new List<string>();
				ParseDBTree(this.tvwDB.Nodes);
			}
		}

		/// <summary>
		/// Walks the tree depth-first and uses ImageKey to pick the list. The DataContext root is
		/// never recorded, but its children are visited. Subtype nodes also carry the Table key, so
		/// they land in IgnoreTypes.
		/// </summary>
		private void ParseDBMLTree(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Checked)
				{
					if (node.ImageKey == NodeTypeCodes.Table)
					{
						_preferences.IgnoreTypes.Add(node.Name);
					}
					else if (node.ImageKey == NodeTypeCodes.Column || node.ImageKey == NodeTypeCodes.ColumnPK)
					{
						_preferences.IgnoreMembers.Add(node.Name);
					}
					else if (node.ImageKey == NodeTypeCodes.AssociationWrapper)
					{
						_preferences.IgnoreAssociations.Add(node.Name);
					}
					else if (node.ImageKey == NodeTypeCodes.StoredProcedure)
					{
						_preferences.IgnoreFunctions.Add(node.Name);
					}
				}
				ParseDBMLTree(node.Nodes);
			}
		}

		/// <summary>
		/// Same walk for the database tree. Table names, Table.Column names, Table.Constraint names
		/// and procedure names go to their own lists.
		/// </summary>
		private void ParseDBTree(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Checked)
				{
					if (node.ImageKey == NodeTypeCodes.Table)
					{
						_preferences.IgnoreTables.Add(node.Name);
					}
					else if (node.ImageKey == NodeTypeCodes.Column || node.ImageKey == NodeTypeCodes.ColumnPK)
					{
						_preferences.IgnoreColumns.Add(node.Name);
					}
					else if (node.ImageKey == NodeTypeCodes.ForeignKey || node.ImageKey == NodeTypeCodes.ForeignKeyReference)
					{
						_preferences.IgnoreFKs.Add(node.Name);
					}
					else if (node.ImageKey == NodeTypeCodes.StoredProcedure)
					{
						_preferences.IgnoreStoredProcs.Add(node.Name);
					}
				}
				ParseDBTree(node.Nodes);
			}
		}

		private void tvwDBML_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Only a check on a root node is handed to CheckUncheckChildren. Checks on other nodes
			// affect only that node.
			if(e.Node.Parent == null)
			{
				TreeViewExtensions.CheckUncheckChildren(e.Node);
			}
		}

		private void tvwDB_AfterCheck(object sender, TreeViewEventArgs e)
		{
			if (e.Node.Parent == null)
			{
				TreeViewExtensions.CheckUncheckChildren(e.Node);
			}
		}

		private void txtFindInDatabase_TextChanged(object sender, EventArgs e)
		{
			// Searches only the root's direct children, so tables and procedures match but columns
			// do not. Before the schema loads, the placeholder has no children and nothing is
			// selected.
			var match = FindFirstTreeNode(this.tvwDB.Nodes[0].Nodes, txtFindInDatabase.Text);
			if (match != null)
			{
				// if found, make it the selected node
				this.tvwDB.SelectedNode = match;
			}
		}

		/// <summary>
		/// Case-insensitive substring search over one collection, with no recursion. The node whose
		/// match starts earliest wins, for example "ord" picks "Orders" (index 0) over
		/// "CustomerOrders" (index 8). OrderBy is stable, so ties keep tree order. An empty search
		/// matches every node at index 0 and returns the first one.
		/// </summary>
		private TreeNode FindFirstTreeNode(TreeNodeCollection nodes, string searchString)
		{
			searchString = searchString.ToLowerInvariant();
			var matches = new List<KeyValuePair<int, TreeNode>>();
			foreach (TreeNode n in nodes)
			{
				string nodeText = n.Text.ToLowerInvariant();
				if (nodeText.Contains(searchString))
				{
					matches.Add(new KeyValuePair<int, TreeNode>(nodeText.IndexOf(searchString), n));
				}
			}
			if (matches.Count > 0)
			{
				// matches is non-empty here, so FirstOrDefault always returns a node.
				return matches.OrderBy(kvp => kvp.Key).Select(n => n.Value).FirstOrDefault();
			}
			return null;
		}

		private void txtFindInModel_TextChanged(object sender, EventArgs e)
		{
			// Nodes[0] is the DataContext root, so only tables and functions are searched.
			var match = FindFirstTreeNode(this.tvwDBML.Nodes[0].Nodes, txtFindInModel.Text);
			if (match != null)
			{
				// if found, make it the selected node
				this.tvwDBML.SelectedNode = match;
			}

		}

		private void tabIgnoreList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// First tab is model, 2nd db find, activate on 2nd tab
			if (tabIgnoreList.SelectedIndex == 1 && !_dbTreeLoaded)
			{
				// Load db schema
				Application.UseWaitCursor = true;
				// Wait doesn't show up without this timer
				var loadDBTree = new Timer();
				loadDBTree.Tick += loadDBTree_Tick;
				// The short delay lets the wait cursor appear before the blocking schema load
				// starts.
				loadDBTree.Interval = 50;
				loadDBTree.Start();
			}
		}

		void loadDBTree_Tick(object sender, EventArgs e)
		{
			var t = (Timer)sender;
			// Stopped first so the load runs once per timer, even if the load is slow or throws.
			t.Stop();
			try
			{
				PopulateDBTree();
				// Reached only when PopulateDBTree finished without throwing.
				_dbTreeLoaded = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Loading database schema failed. " + ex.Message, AddinSettings.Settings.AppName);
			}
			finally
			{
				Application.UseWaitCursor = false;
			}
		}

		/// <summary>
		/// Lazily fills a table whose only child is the ".dummy" placeholder. It opens its own
		/// connection because the schema load's connection is already closed.
		/// </summary>
		private void tvwDB_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			var pNode = e.Node;
			if (pNode.ImageKey == NodeTypeCodes.Table && pNode.Nodes.Count == 1 && pNode.Nodes[0].Name.EndsWith("dummy", StringComparison.InvariantCultureIgnoreCase))
			{
				// dummy - need to populate columns
				string qualTableName = pNode.Name;
				using (var conn = new SqlConnection(ConnectString))
				{
					conn.Open();
					LoadTableColsFKs(conn, qualTableName, pNode);
					conn.Close();
				}
			}
		}
	}
}
