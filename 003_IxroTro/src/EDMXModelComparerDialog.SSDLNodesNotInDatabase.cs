/*
 * Builds tree-view branches that list store-model objects absent from the database (foreign keys,
 * procedures and functions, tables or views, and columns), and walks the checked nodes back into a
 * flat list of selected objects. Each Add method creates a group node whose Name, "{missing}" or
 * "{changed}", is a status marker. GetSelectedSSDLObjects later reads that marker to classify
 * whatever was checked beneath it. Leaf and entity nodes carry the model objects in Tag, so
 * selection recovers them by type test rather than by label. BuildUnmappedCSDLTree attaches its
 * conceptual-model branches and a completion call by posting each one to _uiContext.
 */
using EnvDTE;
using GarbelioEDMXTools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace IxroTro
{
	/// <summary>
	/// This dialog allows a developer to inspect the objects in a model which are not present in other models and
	/// differences between identical objects in different versions of the model, then select the objects that should be
	/// copied into one of the models to remedy the missing items.
	/// </summary>
	internal partial class EDMXModelComparerDialog : Form
	{
		/// <summary>
		/// Adds one "Missing in database" group, with one node per association sorted by name, and
		/// under each node the from-table and to-table with their key columns.
		/// </summary>
		private void AddSSDLMissingFKs(TreeNode parentNode, List<StoreAssociationSet> associationsMissingInDB)
		{
			// An empty list leaves parentNode untouched, so no empty group appears.
			if (associationsMissingInDB.Any())
			{
				// The "{missing}" Name makes GetSelectedSSDLObjects report every checked
				// association below this node as Missing.
				TreeNode ssdlFKNode = new TreeNode("Missing in database (" + associationsMissingInDB.Count.ToString() + ")")
				{
					Name = "{missing}",
					ImageKey = TreeIcons.Missing,
					SelectedImageKey = TreeIcons.Missing
				};
				parentNode.Nodes.Add(ssdlFKNode);

				// The query is deferred, so the nodes are created as the foreach enumerates it,
				// and only once.
				IEnumerable<TreeNode> assocNodes =
					from fk in associationsMissingInDB
					orderby fk.Name
					select new TreeNode(fk.Name)
					{
						Tag = fk, Name = fk.Name, ImageKey = TreeIcons.Missing,
						SelectedImageKey = TreeIcons.Missing, ToolTipText="Missing in database"
					};

				foreach (TreeNode assocNode in assocNodes)
				{
					// The association is read back from Tag so that the node and its data stay
					// paired after sorting.
					StoreAssociationSet assoc = (StoreAssociationSet)assocNode.Tag;
					ssdlFKNode.Nodes.Add(assocNode);

					// Prefixing the association name keeps node keys distinct when two
					// associations touch the same table.
					TreeNode fromNode = new TreeNode(NameTools.QualifyTableName(
						assoc.FromEntitySet.Schema, assoc.FromEntitySet.TableName)) { Name = assoc.Name + "." + 
						NameTools.QualifyTableName(assoc.FromEntitySet.Schema, assoc.FromEntitySet.TableName), 
						ImageKey = TreeIcons.Table, SelectedImageKey = TreeIcons.Table };
					// Each key pair contributes its first column to the from-side, and a null
					// column shows as "[Missing]"; for example, the pair (OrderId, null) gives
					// OrderId here and [Missing] on the to-side.
					fromNode.Nodes.AddRange(
						assoc.Keys.Select((c) => new TreeNode(c.Item1 == null ? "[Missing]" : c.Item1.Name) { Name = c.Item1 == null ? "[Missing]" : c.Item1.Name, ImageKey = TreeIcons.Column, SelectedImageKey = TreeIcons.Column }).ToArray());
					assocNode.Nodes.Add(fromNode);

					TreeNode toNode = new TreeNode(NameTools.QualifyTableName(assoc.ToEntitySet.Schema, assoc.ToEntitySet.TableName)) { 
						Name = assoc.Name + "." + NameTools.QualifyTableName(assoc.ToEntitySet.Schema, assoc.ToEntitySet.TableName), 
						ImageKey = TreeIcons.Table, SelectedImageKey = TreeIcons.Table };
					// This reads the same key list but takes the second element, so both sides
					// have the same number of column rows in matching order.
					toNode.Nodes.AddRange(
						assoc.Keys.Select((c) => new TreeNode(c.Item2 == null ? "[Missing]" : c.Item2.Name) { Name = c.Item2 == null ? "[Missing]" : c.Item2.Name, ImageKey = TreeIcons.Column, SelectedImageKey = TreeIcons.Column }).ToArray());
					assocNode.Nodes.Add(toNode);
				}
			}
		}

		/// <summary>
		/// Adds the procedures and functions missing from the database, sorted by schema and then
		/// function name. Composable entries get the function icon and the others get the procedure
		/// icon.
		/// </summary>
		private void AddSSDLMissingProcs(TreeNode parentNode, List<StoreFunction> ssdlProcsNotInDB)
		{
			if (ssdlProcsNotInDB.Any())
			{
				TreeNode ssdlProcFuncNode = new TreeNode("Procedures/functions not in database (" + ssdlProcsNotInDB.Count.ToString() + ")")
				{
					Name = "{missing}",
					ImageKey = TreeIcons.Missing,
					SelectedImageKey = TreeIcons.Missing
				};
				parentNode.Nodes.Add(ssdlProcFuncNode);

				IEnumerable<TreeNode> ssdlProcNodes =
					from pr in ssdlProcsNotInDB
					orderby pr.Schema, pr.FunctionName
					select new TreeNode(pr.Name + " (" + NameTools.QualifyTableName(pr.Schema, pr.FunctionName) + ")") 
						{ Tag = pr, Name = NameTools.QualifyTableName(pr.Schema, pr.FunctionName), 
						ImageKey = pr.IsComposable ? TreeIcons.MissingFunc : TreeIcons.MissingProc, 
						SelectedImageKey = pr.IsComposable ? TreeIcons.MissingFunc : TreeIcons.MissingProc,
						ToolTipText="Missing in database" };

				foreach (TreeNode ssdlProcNode in ssdlProcNodes)
				{
					// The key Name is the qualified name, while the label shows both the model
					// name and the qualified name.
					ssdlProcFuncNode.Nodes.Add(ssdlProcNode);
					// The unnamed "{placeholder}" child lets the node show an expand marker. It
					// has no Tag, so selection never reports it.
					ssdlProcNode.Nodes.Add(new TreeNode("") { Name = "{placeholder}" });
				}
			}
		}

		/// <summary>
		/// The filter expression parses as (StoreType == View) == isView, so isView false keeps
		/// every non-view entity set. The count sums columns across the kept entries; for example,
		/// two tables with 2 and 3 missing columns give "(5)".
		/// </summary>
		private void AddSSDLChangedTablesOrViews(TreeNode parentNode, bool isView, List<Tuple<StoreEntityType, DBTable, List<StoreMemberProperty>>> ssdlMembersNotInDB)
		{
			if (ssdlMembersNotInDB.Any(t => t.Item1.EntitySet != null && t.Item1.EntitySet.StoreType == StoreTypeEnum.View == isView))
			{
				TreeNode ssdlEntityNode = new TreeNode("Columns not in database (" + ssdlMembersNotInDB.Where(t => t.Item1.EntitySet != null && t.Item1.EntitySet.StoreType == StoreTypeEnum.View == isView).SelectMany((i) => i.Item3).Count().ToString() + ")")
				{
					// The "{changed}" marker makes checked columns under this group come back as
					// Changed.
					Name = "{changed}",
					ImageKey = TreeIcons.Changed,
					SelectedImageKey = TreeIcons.Changed
				};
				parentNode.Nodes.Add(ssdlEntityNode);

				foreach (Tuple<StoreEntityType, DBTable, List<StoreMemberProperty>> tuple in
					ssdlMembersNotInDB.Where(m => m.Item1.EntitySet != null && m.Item1.EntitySet.StoreType == StoreTypeEnum.View == isView).ToArray())
				{
					StoreEntitySet entitySet = tuple.Item1.EntitySet;
					// Entries without an entity set get no node.
					if (entitySet != null)
					{
						// Tag holds the StoreEntityType, not the set. Selection handles that type
						// by gathering its checked child column nodes directly.
						TreeNode entitySetNode = new TreeNode(entitySet.Name + " (" + NameTools.QualifyTableName(entitySet.Schema, entitySet.TableName) + ")") 
							{ Tag = tuple.Item1, Name = NameTools.QualifyTableName(entitySet.Schema, entitySet.TableName), 
							ImageKey = TreeIcons.Table, SelectedImageKey = TreeIcons.Table };
						ssdlEntityNode.Nodes.Add(entitySetNode);

						// Each column node is tagged with its StoreMemberProperty, which selection
						// reports as an individual object.
						entitySetNode.Nodes.AddRange(tuple.Item3.Select((mc) => new TreeNode(mc.Name) 
						{ 
							Tag = mc, Name = mc.Name, ImageKey = TreeIcons.MissingColumn, 
							SelectedImageKey = TreeIcons.MissingColumn,
							ToolTipText="Missing in database" }).ToArray());
					}
				}
			}
		}

		/// <summary>
		/// Adds one node per missing table or view of the requested kind, sorted by schema and then
		/// table name. Entity types without an entity set are excluded.
		/// </summary>
		private void AddSSDLMissingTablesOrViews(TreeNode parentNode, bool isView, List<StoreEntityType> ssdlEntitiesNotInDB)
		{
			if (ssdlEntitiesNotInDB.Any(t => t.EntitySet != null && t.EntitySet.StoreType == StoreTypeEnum.View == isView))
			{
				TreeNode ssdlEntityNode = new TreeNode("Tables not in database (" + ssdlEntitiesNotInDB.Count(t => t.EntitySet != null && t.EntitySet.StoreType == StoreTypeEnum.View == isView).ToString() + ")")
				{
					Name = "{missing}",
					ImageKey = TreeIcons.Missing,
					SelectedImageKey = TreeIcons.Missing
				};
				parentNode.Nodes.Add(ssdlEntityNode);

				IEnumerable<TreeNode> ssdlEntityNodes =
					from tm in ssdlEntitiesNotInDB.Where(tm => tm.EntitySet != null && tm.EntitySet.StoreType == StoreTypeEnum.View == isView)
					orderby tm.EntitySet.Schema, tm.EntitySet.TableName
					select new TreeNode(tm.EntitySet.Name + " (" + NameTools.QualifyTableName(tm.EntitySet.Schema, tm.EntitySet.TableName) + ")") 
						{ Tag = tm, Name = tm.Name, ImageKey = TreeIcons.MissingTable, 
						SelectedImageKey = TreeIcons.MissingTable,
						ToolTipText="Missing in database" };

				foreach (TreeNode ssdlEntiyNode in ssdlEntityNodes)
				{
					ssdlEntityNode.Nodes.Add(ssdlEntiyNode);
					// The placeholder gives an expand marker. It is untagged, so recursing into it
					// yields nothing.
					ssdlEntiyNode.Nodes.Add(new TreeNode("") { Name = "{placeholder}" });
				}
			}
		}

		/// <summary>
		/// Recursively collects checked, tagged nodes as tuples of status, object and child
		/// objects, choosing which group branches to skip by dbDiffs.
		/// </summary>
		private List<Tuple<ObjectStatusEnum, object, List<object>>> GetSelectedSSDLObjects(TreeNodeCollection treeNodeCollection, int level, string status, bool dbDiffs)
		{
			List<Tuple<ObjectStatusEnum, object, List<object>>> selectedObjects = new List<Tuple<ObjectStatusEnum, object, List<object>>>();

			foreach (TreeNode treeNode in treeNodeCollection)
			{
				string name = treeNode.Name;
				// Any braced Name resets status for this node, the later siblings in this
				// collection, and everything below them. Only "{missing}" maps to Missing; any
				// other marker maps to Changed.
				if (name.StartsWith("{") && name.EndsWith("}"))
					status = name;

				// A checked node with a Tag becomes one entry. Its subtree is searched only for
				// entity sets and entity types, where matches become that entry's children.
				if (treeNode.Checked && treeNode.Tag != null)
				{
					Tuple<ObjectStatusEnum, object, List<object>> selectedObject = null;
					ObjectStatusEnum objStatus = ObjectStatusEnum.None;
					if (treeNode.Tag is StoreEntitySet)
					{
						StoreEntitySet entitySet = (StoreEntitySet)treeNode.Tag;
						objStatus = status == "{missing}" ? ObjectStatusEnum.Missing : ObjectStatusEnum.Changed;
						selectedObject = new Tuple<ObjectStatusEnum, object, List<object>>(objStatus, entitySet, new List<object>());

						// With exactly one child, the grandchildren are searched, and only their
						// objects (Item2) are kept as children.
						if (treeNode.Nodes.Count == 1)
							selectedObject.Item3.AddRange(GetSelectedSSDLObjects(treeNode.Nodes[0].Nodes, level + 1, status, dbDiffs).Select((mp) => mp.Item2));
					}
					else if (treeNode.Tag is StoreEntityType)
					{
						StoreEntityType entityType = (StoreEntityType)treeNode.Tag;
						objStatus = status == "{missing}" ? ObjectStatusEnum.Missing : ObjectStatusEnum.Changed;
						// Item2 stores the type's EntitySet rather than the type itself, and
						// checked child nodes such as columns become its children.
						selectedObject = new Tuple<ObjectStatusEnum, object, List<object>>(objStatus, entityType.EntitySet, new List<object>());
						selectedObject.Item3.AddRange(GetSelectedSSDLObjects(treeNode.Nodes, level + 1, status, dbDiffs).Select((mp) => mp.Item2));
					}
					else if (treeNode.Tag is StoreFunction)
					{
						StoreFunction func = (StoreFunction)treeNode.Tag;
						objStatus = status == "{missing}" ? ObjectStatusEnum.Missing : ObjectStatusEnum.Changed;
						// Functions, associations, columns and column/property pairs are leaves:
						// they get an empty child list and no recursion.
						selectedObject = new Tuple<ObjectStatusEnum, object, List<object>>(objStatus, func, new List<object>());
					}
					else if (treeNode.Tag is StoreAssociationSet)
					{
						StoreAssociationSet assoc = (StoreAssociationSet)treeNode.Tag;
						objStatus = status == "{missing}" ? ObjectStatusEnum.Missing : ObjectStatusEnum.Changed;
						selectedObject = new Tuple<ObjectStatusEnum, object, List<object>>(objStatus, assoc, new List<object>());
					}
					else if (treeNode.Tag is StoreMemberProperty)
					{
						StoreMemberProperty col = (StoreMemberProperty)treeNode.Tag;
						objStatus = status == "{missing}" ? ObjectStatusEnum.Missing : ObjectStatusEnum.Changed;
						selectedObject = new Tuple<ObjectStatusEnum, object, List<object>>(objStatus, col, new List<object>());
					}
					else if (treeNode.Tag is Tuple<StoreMemberProperty, ModelMemberProperty>)
					{
						Tuple<StoreMemberProperty, ModelMemberProperty> colPropPair = (Tuple<StoreMemberProperty, ModelMemberProperty>)treeNode.Tag;
						objStatus = status == "{missing}" ? ObjectStatusEnum.Missing : ObjectStatusEnum.Changed;
						selectedObject = new Tuple<ObjectStatusEnum, object, List<object>>(objStatus, colPropPair, new List<object>());
					}

					// A Tag of any other type produces nothing, and that node is not searched
					// further.
					if (selectedObject != null)
						selectedObjects.Add(selectedObject);
				}
				else if (dbDiffs)
				{
					// When collecting database differences, the conceptual-model group branches
					// are skipped, and `continue` resumes the foreach. All other unchecked or
					// untagged nodes are searched recursively.
					switch (treeNode.Name)
					{
						case "{entities}":
						case "{associations}":
						case "{functions}":
						case "{conceptual model differences}":
							continue;
						default:
							selectedObjects.AddRange(GetSelectedSSDLObjects(treeNode.Nodes, level + 1, status, dbDiffs));
							break;
					}
				}
				else
				{
					// Otherwise the database-side group branches are skipped, so only
					// conceptual-model selections are returned.
					switch (treeNode.Name)
					{
						case "{tables}":
						case "{views}":
						case "{foreign key constraints}":
						case "{procedures}":
						case "{database differences}":
							continue;
						default:
							selectedObjects.AddRange(GetSelectedSSDLObjects(treeNode.Nodes, level + 1, status, dbDiffs));
							break;
					}
				}
			}

			return selectedObjects;
		}

		/// <summary>
		/// Builds each non-empty conceptual-model group, drops any group that ends up with no
		/// children, and posts each attach to _uiContext. SetCSDLTreeComplete is posted last.
		/// </summary>
		private void BuildUnmappedCSDLTree(List<ModelEntitySet> unmappedCSDLEntitySets, List<ModelEntityType> unmappedEntitySubTypes,
			List<ModelMemberProperty> unmappedCSDLMembers, List<Tuple<ModelMemberProperty, IEnumerable<StoreMemberProperty>>> changedCSDLMembers,
			List<ModelAssociationSet> missingAssociations, List<ModelAssociationSet> changedAssociations)
		{
			List<TreeNode> csdlNodes = new List<TreeNode>();

			// Add missing CSDL entities
			if ((unmappedCSDLEntitySets != null && unmappedCSDLEntitySets.Any()) || (unmappedEntitySubTypes != null && unmappedEntitySubTypes.Any()))
			{
				TreeNode csdlEntityNode = AddMissingCSDLEntitySets(unmappedCSDLEntitySets, unmappedEntitySubTypes);
				if (csdlEntityNode != null && csdlEntityNode.Nodes.Count > 0)
					csdlNodes.Add(csdlEntityNode);
			}

			/* Add changed CSDL entities */
			if (unmappedCSDLMembers != null || changedCSDLMembers != null)
			{
				TreeNode csdlEntityNode = AddChangedCSDLEntitySets(unmappedCSDLMembers, changedCSDLMembers);
				if (csdlEntityNode != null && csdlEntityNode.Nodes.Count > 0)
					csdlNodes.Add(csdlEntityNode);
			}

			// add csdlNodes to dialog
			if (csdlNodes.Any())
				_uiContext.Post(a => { try { _csdlNodes["{entities}"].Nodes.AddRange(csdlNodes.ToArray()); } catch (Exception exc) { ReportError(exc); } }, null);

			// add missing associations to dialog
			if (missingAssociations != null && missingAssociations.Any())
			{
				TreeNode missingAssociationsNode = AddMissingCSDLAssociations(missingAssociations);
				if (missingAssociationsNode != null && missingAssociationsNode.Nodes.Count > 0)
					_uiContext.Post(a => { try { _csdlNodes["{associations}"].Nodes.Add(missingAssociationsNode); } catch (Exception exc) { ReportError(exc); } }, null);
			}

			// add changed associations to dialog
			if (changedAssociations != null && changedAssociations.Any())
			{
				TreeNode changedAssociationsNode = AddChangedCSDLAssociations(changedAssociations);
				if (changedAssociationsNode != null && changedAssociationsNode.Nodes.Count > 0)
					_uiContext.Post(a => { try { _csdlNodes["{associations}"].Nodes.Add(changedAssociationsNode); } catch (Exception exc) { ReportError(exc); } }, null);
			}

			// Posted after every attach above, so it is queued behind them on the same context.
			_uiContext.Post(a => { try { SetCSDLTreeComplete(); } catch (Exception exc) { ReportError(exc); } }, null);
		}
	}
}
