/*
 * Builds the SSDL side of the EDMX comparison dialog as WinForms tree nodes. BuildUnmappedSSDLTree
 * takes store entity sets, members and association sets that are missing or changed against the
 * conceptual model. It builds each group as a detached subtree through the Add* and Create*
 * helpers, then posts the finished groups to _uiContext for attachment under the "{entities}" and
 * "{associations}" nodes of the shared _ssdlNodes dictionary. A final post to SetSSDLTreeComplete
 * names the root and enables the action buttons. PopulateSSDLTree fills the database-side groups
 * directly, and tvwSSDL_BeforeExpand swaps "{placeholder}" children for real members on first
 * expand.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Threading;

using GarbelioEDMXTools;
using System.Security;
using VSLangProj;

namespace IxroTro
{
    internal partial class EDMXModelComparerDialog : Form
    {
        /// <summary>
        /// The edmx being compared; SetSSDLTreeComplete reads its StorageModel namespace for the
        /// root label and ClearSSDL clears its storage model and mapping, so it must be set before
        /// either runs.
        /// </summary>
        public EDMXFile EDMXFile { get; set; }

        /// <summary>
        /// Builds up to four groups (missing entity sets, changed entity sets, missing
        /// associations, changed associations) and hands each to the UI context only when it has at
        /// least one child, so empty groups never reach the tree. Any list may be null.
        /// </summary>
        private void BuildUnmappedSSDLTree(
            List<StoreEntitySet> unmappedSSDLEntitySets,
            List<StoreMemberProperty> unmappedSSDLMembers,
            List<Tuple<StoreMemberProperty, IEnumerable<ModelMemberProperty>>> changedSSDLMembers,
            List<StoreAssociationSet> missingSSDLAssociations,
            List<StoreAssociationSet> changedSSDLAssociations)
        {
            List<TreeNode> ssdlNodes;

            // Add missing ES/ET or PR
            ssdlNodes = new List<TreeNode>();

            // A group node with no children is dropped rather than attached, so the tree shows no
            // empty "Missing" header.
            if (unmappedSSDLEntitySets != null && unmappedSSDLEntitySets.Any())
            {
                var missingEntitySetsNode = AddMissingSSDLEntitySets(unmappedSSDLEntitySets);
                if (missingEntitySetsNode != null && missingEntitySetsNode.Nodes.Count > 0)
                {
                    ssdlNodes.Add(missingEntitySetsNode);
                }
            }

            // Entered when either list is non-null; AddChangedSSDLEntitySets checks each list for
            // null and emptiness itself, so one null list is fine here.
            if (unmappedSSDLMembers != null || changedSSDLMembers != null)
            {
                var changedEntitySetsNode = AddChangedSSDLEntitySets(unmappedSSDLMembers, changedSSDLMembers);
                if (changedEntitySetsNode != null && changedEntitySetsNode.Nodes.Count > 0)
                {
                    ssdlNodes.Add(changedEntitySetsNode);
                }
            }

            // Both entity groups are attached in a single posted call, so they appear under
            // "{entities}" together.
            if (ssdlNodes.Any())
            {
                // The delegate captures the local ssdlNodes list, and the tree is only touched
                // inside it. An exception thrown there goes to ReportError.
                _uiContext.Post(delegate
                {
                    try
                    {
                        _ssdlNodes["{entities}"].Nodes.AddRange(ssdlNodes.ToArray());
                    }
                    catch (Exception ex) { ReportError(ex); }
                }, null);
            }

            // Association groups are posted separately from the entity groups. Missing is queued
            // before changed, so both land under "{associations}" in that order.
            if (missingSSDLAssociations != null && missingSSDLAssociations.Any())
            {
                var missingAssociationsNode = AddMissingSSDLAssociations(missingSSDLAssociations);
                if (missingAssociationsNode != null && missingAssociationsNode.Nodes.Count > 0)
                {
                    _uiContext.Post(delegate
                    {
                        try
                        {
                            _ssdlNodes["{associations}"].Nodes.Add(missingAssociationsNode);
                        }
                        catch (Exception ex) { ReportError(ex); }
                    }, null);
                }
            }

            if (changedSSDLAssociations != null && changedSSDLAssociations.Any())
            {
                var changedAssociationsNode = AddChangedSSDLAssociations(changedSSDLAssociations);
                if (changedAssociationsNode != null && changedAssociationsNode.Nodes.Count > 0)
                {
                    _uiContext.Post(delegate
                    {
                        try
                        {
                            _ssdlNodes["{associations}"].Nodes.Add(changedAssociationsNode);
                        }
                        catch (Exception ex) { ReportError(ex); }
                    }, null);
                }
            }

            // Queued after every node addition above, so on the UI context's queue the tree is
            // filled before it is expanded and the buttons are enabled.
            _uiContext.Post(delegate
            {
                try
                {
                    SetSSDLTreeComplete();
                }
                catch (Exception ex) { ReportError(ex); }
            }, null);
        }

        /// <summary>
        /// Returns null for an empty list and throws on a null one, which is why the caller checks
        /// first. Each association becomes a node holding two entity set nodes, the From end and
        /// then the To end, each listing its key columns.
        /// </summary>
        private TreeNode AddChangedSSDLAssociations(List<StoreAssociationSet> changedSSDLAssociations)
        {
            TreeNode changedAssociationsNode = null;
            if (changedSSDLAssociations.Any())
            {
                // Header shows the association count, e.g. three changed associations give
                // "Changed in CSDL (3)".
                changedAssociationsNode = new TreeNode(string.Concat("Changed in CSDL (", changedSSDLAssociations.Count.ToString(), ")"))
                {
                    Name = "{changed}",
                    ImageKey = TreeIcons.Changed,
                    SelectedImageKey = TreeIcons.Changed
                };

                foreach (var edmxAssociation in changedSSDLAssociations)
                {
                    var associationNode = new TreeNode(edmxAssociation.Name)
                    {
                        Tag = edmxAssociation,
                        Name = edmxAssociation.Name,
                        ImageKey = TreeIcons.Association,
                        SelectedImageKey = TreeIcons.Association
                    };
                    changedAssociationsNode.Nodes.Add(associationNode);

                    // From ET
                    var fromEntitySetNode = new TreeNode(string.Concat(edmxAssociation.FromEntitySet.Name, " (", NameTools.QualifyTableName(edmxAssociation.FromEntitySet.Schema, edmxAssociation.FromEntitySet.TableName), ")"))
                    {
                        Name = edmxAssociation.FromEntitySet.Name,
                        ImageKey = TreeIcons.EntitySet,
                        SelectedImageKey = TreeIcons.EntitySet
                    };
                    associationNode.Nodes.Add(fromEntitySetNode);

                    // Keys holds column pairs; Item1 is the From-side column and Item2 the To-side
                    // one. Both ends are filled from the same sequence, so the column at position
                    // n under From pairs with position n under To. Two key pairs give two column
                    // nodes under each end.
                    fromEntitySetNode.Nodes.AddRange(edmxAssociation.Keys.Select(f => f.Item1).Select(k => new TreeNode(k.Name)
                    {
                        Name = k.Name,
                        ImageKey = TreeIcons.Column,
                        SelectedImageKey = TreeIcons.Column
                    }).ToArray());


                    // To ET
                    var toEntitySetNode = new TreeNode(string.Concat(edmxAssociation.ToEntitySet.Name, " (", NameTools.QualifyTableName(edmxAssociation.ToEntitySet.Schema, edmxAssociation.ToEntitySet.TableName), ")"))
                    {
                        Name = edmxAssociation.ToEntitySet.Name,
                        ImageKey = TreeIcons.EntitySet,
                        SelectedImageKey = TreeIcons.EntitySet
                    };
                    associationNode.Nodes.Add(toEntitySetNode);
                    // Same key pairs as the From side, taking the second element of each pair.
                    toEntitySetNode.Nodes.AddRange(edmxAssociation.Keys.Select(f => f.Item2).Select(k => new TreeNode(k.Name)
                    {
                        Name = k.Name,
                        ImageKey = TreeIcons.Column,
                        SelectedImageKey = TreeIcons.Column
                    }).ToArray());
                }
            }
            return changedAssociationsNode;
        }

        /// <summary>
        /// Builds the same structure as AddChangedSSDLAssociations, differing only in header text,
        /// node Name and icon. Returns null for an empty list and throws on null.
        /// </summary>
        private TreeNode AddMissingSSDLAssociations(List<StoreAssociationSet> missingSSDLAssociations)
        {
            TreeNode missingAssociationsNode = null;
            if (missingSSDLAssociations.Any())
            {
                missingAssociationsNode = new TreeNode(string.Concat("Missing in CSDL (", missingSSDLAssociations.Count.ToString(), ")"))
                {
                    Name = "{missing}",
                    ImageKey = TreeIcons.Missing,
                    SelectedImageKey = TreeIcons.Missing
                };

                foreach (var edmxAssociation in missingSSDLAssociations)
                {
                    var associationNode = new TreeNode(edmxAssociation.Name)
                    {
                        Tag = edmxAssociation,
                        Name = edmxAssociation.Name,
                        ImageKey = TreeIcons.Association,
                        SelectedImageKey = TreeIcons.Association
                    };
                    missingAssociationsNode.Nodes.Add(associationNode);

                    // From ET
                    var fromEntitySetNode = new TreeNode(string.Concat(edmxAssociation.FromEntitySet.Name, " (", NameTools.QualifyTableName(edmxAssociation.FromEntitySet.Schema, edmxAssociation.FromEntitySet.TableName), ")"))
                    {
                        Name = edmxAssociation.FromEntitySet.Name,
                        ImageKey = TreeIcons.EntitySet,
                        SelectedImageKey = TreeIcons.EntitySet
                    };
                    associationNode.Nodes.Add(fromEntitySetNode);

                    fromEntitySetNode.Nodes.AddRange(edmxAssociation.Keys.Select(f => f.Item1).Select(k => new TreeNode(k.Name)
                    {
                        Name = k.Name,
                        ImageKey = TreeIcons.Column,
                        SelectedImageKey = TreeIcons.Column
                    }).ToArray());


                    // To ET
                    var toEntitySetNode = new TreeNode(string.Concat(edmxAssociation.ToEntitySet.Name, " (", NameTools.QualifyTableName(edmxAssociation.ToEntitySet.Schema, edmxAssociation.ToEntitySet.TableName), ")"))
                    {
                        Name = edmxAssociation.ToEntitySet.Name,
                        ImageKey = TreeIcons.EntitySet,
                        SelectedImageKey = TreeIcons.EntitySet
                    };
                    associationNode.Nodes.Add(toEntitySetNode);
                    toEntitySetNode.Nodes.AddRange(edmxAssociation.Keys.Select(f => f.Item2).Select(k => new TreeNode(k.Name)
                    {
                        Name = k.Name,
                        ImageKey = TreeIcons.Column,
                        SelectedImageKey = TreeIcons.Column
                    }).ToArray());
                }
            }

            return missingAssociationsNode;
        }

        /// <summary>
        /// Groups property nodes by entity set, so members from one table share one ES node with
        /// its single ET child. Unmapped members get a missing-column node. A changed member gets
        /// one node for each related model property. The header counts entity sets, not members:
        /// five changed columns spread over two tables give "Changed (2)". Returns null when
        /// nothing was added.
        /// </summary>
        private TreeNode AddChangedSSDLEntitySets(List<StoreMemberProperty> unmappedSSDLMembers, List<Tuple<StoreMemberProperty, IEnumerable<ModelMemberProperty>>> changedSSDLMembers)
        {
            TreeNode changedNode = null;

            // Keyed by entity set name; GetOrCreateSSDLESandETNodes looks nodes up and inserts
            // them here.
            var changedEntitySetNodes = new Dictionary<string, TreeNode>();

            if (unmappedSSDLMembers != null && unmappedSSDLMembers.Any())
            {
                foreach (var unmappedMember in unmappedSSDLMembers)
                {
                    // Members whose entity type has no entity set are skipped, because there is no
                    // ES node to hang them under.
                    if (unmappedMember.EntityType.EntitySet != null)
                    {
                        TreeNode esNode;
                        TreeNode etNode;
                        GetOrCreateSSDLESandETNodes(changedEntitySetNodes, unmappedMember.EntityType.EntitySet, out esNode, out etNode);

                        var prNode = CreateSSDLPRNode(unmappedMember);
                        etNode.Nodes.Add(prNode);
                    }
                }
            }

            if (changedSSDLMembers != null && changedSSDLMembers.Any())
            {
                foreach (var changedSSDLMember in changedSSDLMembers)
                {
                    if (changedSSDLMember.Item1.EntityType.EntitySet != null)
                    {
                        TreeNode esNode;
                        TreeNode etNode;
                        GetOrCreateSSDLESandETNodes(changedEntitySetNodes, changedSSDLMember.Item1.EntityType.EntitySet, out esNode, out etNode);

                        // One store member may relate to several model properties, giving several
                        // sibling nodes with the same Name under the ET node.
                        foreach (var modelProperty in changedSSDLMember.Item2)
                        {
                            var prNode = CreateSSDLPRNode(changedSSDLMember.Item1, modelProperty);
                            etNode.Nodes.Add(prNode);
                        }
                    }
                }
            }

            // changedNode stays null when every member was skipped or both lists were empty.
            if (changedEntitySetNodes.Any())
            {
                changedNode = new TreeNode(string.Concat("Changed (", changedEntitySetNodes.Count.ToString(), ")"))
                {
                    Name = "{changed}",
                    ImageKey = TreeIcons.Changed,
                    SelectedImageKey = TreeIcons.Changed
                };
                changedNode.Nodes.AddRange(changedEntitySetNodes.Values.ToArray());
            }

            return changedNode;
        }

        /// <summary>
        /// One ES node per unmapped entity set, each holding its ET node and every member property
        /// as a missing column. Returns null for an empty list and throws on null.
        /// </summary>
        private TreeNode AddMissingSSDLEntitySets(List<StoreEntitySet> unmappedSSDLEntitySets)
        {
            TreeNode missingNode = null;

            if (unmappedSSDLEntitySets.Any())
            {
                missingNode = new TreeNode(string.Concat("Missing in CSDL (", unmappedSSDLEntitySets.Count.ToString(), ")"))
                {
                    Name = "{missing}",
                    ImageKey = TreeIcons.Missing,
                    SelectedImageKey = TreeIcons.Missing
                };

                foreach (var ses in unmappedSSDLEntitySets)
                {
                    var esNode = CreateSSDLESNode(ses);
                    // Junction candidates keep the entity set node but swap to the junction icon,
                    // so they stand out among plain missing tables.
                    if (ses.IsJunctionCandidate)
                    {
                        esNode.ImageKey = TreeIcons.MissingJunction;
                        esNode.SelectedImageKey = TreeIcons.MissingJunction;
                    }
                    missingNode.Nodes.Add(esNode);

                    // An entity set without an entity type gets no ET child, since
                    // CreateSSDLETNode throws on null.
                    if (ses.EntityType != null)
                    {
                        var etNode = CreateSSDLETNode(ses.EntityType);
                        esNode.Nodes.Add(etNode);
                        foreach (var storeProp in ses.EntityType.MemberProperties)
                        {
                            var prNode = CreateSSDLPRNode(storeProp);
                            etNode.Nodes.Add(prNode);
                        }
                    }
                }
            }

            return missingNode;
        }


        

        /// <summary>
        /// Returns the ES node and its ET node for an entity set, creating and registering the pair
        /// on first use. Later calls find the pair by entity set name.
        /// </summary>
        private void GetOrCreateSSDLESandETNodes(Dictionary<string, TreeNode> nodes,  StoreEntitySet entitySet, out TreeNode esNode, out TreeNode etNode)
        {
            // ETs and ESs exist as a pair in the tree
            // so if one exists, so should the other (containing the actual properties.
            // return both in esNode, etNode outputs


            string entitySetName = entitySet.EntityType.Name;

            // Is there an existing entityset node for this property
            var esName = entitySet.Name;


            // The dictionary key is esNode.Name, which CreateSSDLESNode sets to entitySet.Name, so
            // this lookup finds pairs added below.
            if (nodes.ContainsKey(esName))
            {
                esNode = nodes[esName];
                // Relies on the ET node being the first child of the ES node. The creating branch
                // below adds it first and nothing here adds other children to an ES node.
                etNode = esNode.Nodes[0];
            }
            else
            {
                esNode = CreateSSDLESNode(entitySet);
                nodes.Add(esNode.Name, esNode);

                etNode = CreateSSDLETNode(entitySet.EntityType);
                esNode.Nodes.Add(etNode);
            }
        }

        /// <summary>
        /// Touches controls, so it runs through the UI context after all nodes are attached. It
        /// expands both groups, names the root after the storage model namespace, attaches the root
        /// context menu and enables the SSDL buttons.
        /// </summary>
        private void SetSSDLTreeComplete()
        {
            _ssdlNodes["{entities}"].Expand();
            _ssdlNodes["{associations}"].Expand();

            var rootNode = _ssdlNodes["{root}"];
            rootNode.Text = EDMXFile.StorageModel.Namespace;
            rootNode.ImageKey = TreeIcons.Model;
            rootNode.SelectedImageKey = TreeIcons.Model;

            rootNode.ContextMenu = SSDLRootContextMenu;

            rootNode.Expand();
            rootNode.EnsureVisible();

            btnSSDLIgnore.Enabled = true;
            btnSSDLUpdateCSDL.Enabled = true;
            btnSSDLUpdateDB.Enabled = true;
            btnSSDLUpdateSSDL.Enabled = true;
            // OK is enabled only when the DB, SSDL and CSDL update buttons are all enabled. The
            // SSDL one was just switched on, so this depends on the other two trees having
            // finished.
            btnOK.Enabled = btnDBUpdateDB.Enabled
                && btnSSDLUpdateSSDL.Enabled
                && btnCSDLUpdateCSDL.Enabled;
        }


        /// <summary>
        /// Created on first access and reused afterwards, so the root node keeps one menu with one
        /// "Clear SSDL+MSL" item.
        /// </summary>
        private ContextMenu SSDLRootContextMenu
        {
            get
            {
                if (_ssdlRootContextMenu == null)
                {
                    _ssdlRootContextMenu = new ContextMenu();
                    _ssdlRootContextMenu.MenuItems.Add(new MenuItem("Clear SSDL+MSL", new EventHandler(ClearSSDL)));
                }
                return _ssdlRootContextMenu;
            }
        }

        /// <summary>
        /// Empties the storage model and the storage-to-conceptual mapping, then runs the
        /// comparison again so the trees reflect the cleared model. A failure at any step is
        /// reported and the remaining steps are skipped.
        /// </summary>
        private void ClearSSDL(object sender, EventArgs e)
        {
            try
            {
                EDMXFile.StorageModel.Clear();
                EDMXFile.CSMapping.Clear();
                Recompare();
            }
            catch (Exception x)
            {
                ReportError(x);
            }
        }

        /// <summary>
        /// Passing no model property makes the node show as a missing column.
        /// </summary>
        private TreeNode CreateSSDLPRNode(StoreMemberProperty smp)
        {
            return CreateSSDLPRNode(smp, null);
        }

        // there may be a mapping to modelProp, or not
        // if not, show as missing
        private TreeNode CreateSSDLPRNode(StoreMemberProperty smp, ModelMemberProperty mmp)
        {
            // Tag holds the bare store property when there is no mapping, and a (store, model)
            // tuple otherwise, so code reading the Tag must check which one it got. Key columns
            // get the PK variant of each icon.
            string imgKey = null;
            object tag = null;

            if (mmp == null)
            {
                imgKey = smp.IsKey ? TreeIcons.MissingPKColumn : TreeIcons.MissingColumn;
                tag = smp;   // store member property
            }
            else
            {
                imgKey = smp.IsKey ? TreeIcons.PKColumn : TreeIcons.Column;
                tag = new Tuple<StoreMemberProperty, ModelMemberProperty>(smp, mmp);
            }

            // showing types when the type has changed;
            return new TreeNode(smp.Name + " " + smp.DataTypeLongDescription + (mmp != null ? "/" + mmp.TypeDescription : string.Empty))
            {
                Tag = tag,
                Name = smp.Name,
                ToolTipText = smp.DataTypeLongDescription + (mmp != null ? " / " + mmp.TypeDescription : string.Empty),
                ImageKey = imgKey,
                SelectedImageKey = imgKey
            };
        }

        /// <summary>
        /// Throws on null rather than building an ET node without a type; callers check before
        /// calling.
        /// </summary>
        private TreeNode CreateSSDLETNode(StoreEntityType storeEntityType)
        {
            if (storeEntityType == null)
            {
                throw new ArgumentNullException("storeEntityType");
            }

            return new TreeNode(storeEntityType.Name)
            {
                Name = storeEntityType.Name,
                Tag = storeEntityType,
                ImageKey = TreeIcons.EntityType,
                SelectedImageKey = TreeIcons.EntityType
            };
        }


        /// <summary>
        /// Label, Name and Tag all come from the entity set; GetOrCreateSSDLESandETNodes relies on
        /// Name equalling entity set Name.
        /// </summary>
        private TreeNode CreateSSDLESNode(StoreEntitySet ses)
        {
            return new TreeNode(ses.Name)
            {
                Name = ses.Name,
                Tag = ses,
                ImageKey = TreeIcons.EntitySet,
                SelectedImageKey = TreeIcons.EntitySet
            };
        }
        


        /// <summary>
        /// Each check change is passed to CheckUncheckChildren for the toggled node; errors are
        /// reported instead of thrown out of the event.
        /// </summary>
        private void tvwSSDL_AfterCheck(object sender, TreeViewEventArgs e)
        {
            try
            {
                TreeViewExtensions.CheckUncheckChildren(e.Node);
            }
            catch (Exception x)
            {
                ReportError(x);
            }
        }


        /// <summary>
        /// Lazily fills a node on first expand. Only nodes that still hold a "{placeholder}" child
        /// are touched, so later expands leave loaded children alone. The placeholder is cleared
        /// and replaced by the entity type's members or the function's parameters. Items whose
        /// FullName matches an ignore entry, compared case-insensitively, are left out, and new
        /// children take the parent's checked state.
        /// </summary>
        private void tvwSSDL_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                var node = e.Node;

                if (node.Nodes.ContainsKey("{placeholder}"))
                {
                    var tag = e.Node.Tag;

                    // Tags of any other type leave the placeholder in place.
                    if (tag is StoreEntityType)
                    {
                        // Redraw is suspended while the children are swapped, so the tree repaints
                        // once.
                        tvwSSDL.BeginUpdate();
                        node.Nodes.Clear();
                        node.Nodes.AddRange(((StoreEntityType)node.Tag).MemberProperties
                            .Where(tm => !_compareOptions.SSDL.IgnoreMembers.Any(m => m.Name.Equals(tm.FullName, StringComparison.InvariantCultureIgnoreCase)))
                            .Select(tm => new TreeNode(tm.Name + " " + tm.DataTypeDescription)
                            {
                                Tag = tm,
                                Name = tm.Name,
                                ImageKey = TreeIcons.MissingColumn,
                                SelectedImageKey = TreeIcons.MissingColumn,
                                Checked = node.Checked
                            })
                            .ToArray());
                        tvwSSDL.EndUpdate();
                    }
                    else if (tag is StoreFunction)
                    {
                        // Same loading as for entity types, filtered by the ignore list for
                        // function parameters.
                        tvwSSDL.BeginUpdate();
                        node.Nodes.Clear();
                        node.Nodes.AddRange(((StoreFunction)node.Tag).Parameters
                            .Where(tm => !_compareOptions.SSDL.IgnoreFunctionParams.Any(pp => pp.Name.Equals(tm.FullName, StringComparison.InvariantCultureIgnoreCase)))
                            .Select(tm => new TreeNode(tm.Name + " " + tm.DataTypeDescription)
                            {
                                Tag = tm,
                                Name = tm.Name,
                                ImageKey = TreeIcons.MissingColumn,
                                SelectedImageKey = TreeIcons.MissingColumn,
                                Checked = node.Checked
                            })
                            .ToArray());
                        tvwSSDL.EndUpdate();
                    }
                }
            }
            catch (Exception x)
            {
                ReportError(x);
            }
        }


        /// <summary>
        /// Clears the four database-side groups first so a repeated comparison does not stack
        /// duplicates. The tables and views groups are both filled from the same lists, with the
        /// second argument false for tables and true for views.
        /// </summary>
        private void PopulateSSDLTree(List<StoreEntityType> ssdlEntitiesNotInDB, List<Tuple<StoreEntityType, DBTable, List<StoreMemberProperty>>> ssdlMembersNotInDB, List<StoreAssociationSet> associationsMissingInDB, List<StoreFunction> ssdlProcsNotInDB)
        {
            _ssdlNodes["{tables}"].Nodes.Clear();
            _ssdlNodes["{views}"].Nodes.Clear();
            _ssdlNodes["{foreign key constraints}"].Nodes.Clear();
            _ssdlNodes["{procedures}"].Nodes.Clear();

            AddSSDLMissingTablesOrViews(_ssdlNodes["{tables}"], false, ssdlEntitiesNotInDB);
            AddSSDLChangedTablesOrViews(_ssdlNodes["{tables}"], false, ssdlMembersNotInDB);
            _ssdlNodes["{tables}"].Expand();

            AddSSDLMissingTablesOrViews(_ssdlNodes["{views}"], true, ssdlEntitiesNotInDB);
            AddSSDLChangedTablesOrViews(_ssdlNodes["{views}"], true, ssdlMembersNotInDB);
            _ssdlNodes["{views}"].Expand();

            AddSSDLMissingProcs(_ssdlNodes["{procedures}"], ssdlProcsNotInDB);
            _ssdlNodes["{procedures}"].Expand();

            AddSSDLMissingFKs(_ssdlNodes["{foreign key constraints}"], associationsMissingInDB);
            _ssdlNodes["{foreign key constraints}"].Expand();

            // Scrolls the tree so the root is shown once all groups are filled and expanded.
            _ssdlNodes["{root}"].EnsureVisible();
        }
    }
}
