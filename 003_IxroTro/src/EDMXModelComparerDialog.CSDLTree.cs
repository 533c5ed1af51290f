/*
 * Builds the conceptual-model (CSDL) half of the comparison dialog's tree view. Each Add* method
 * turns one comparison result list into a subtree under a "Changed" or "Missing" header, and
 * returns null when the list gives nothing to show. Entity-set and entity-type nodes come from
 * shared factory methods and are reused by name or by set key, so several members or subtypes of
 * one set end up under a single set node. SetCSDLTreeComplete finishes the root node held in
 * _csdlNodes and enables the CSDL buttons. The root's context menu clears the conceptual model and
 * mapping, then recompares.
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
        /// Returns null for an empty list; the list itself must be non-null, since Any is called on
        /// it. Otherwise it returns a header labelled with the count, for example "Changed in SSDL
        /// (3)". Under the header, each association node is tagged with its ModelAssociationSet and
        /// has a from-set child and a to-set child, each listing the key columns of its side.
        /// </summary>
        private TreeNode AddChangedCSDLAssociations(List<ModelAssociationSet> changedAssociations)
        {
            TreeNode changedNode = null;
            if (changedAssociations.Any())
            {
                changedNode = new TreeNode("Changed in SSDL (" + changedAssociations.Count.ToString() + ")") { Name = "{changed}", ImageKey = TreeIcons.Changed, SelectedImageKey = TreeIcons.Changed };

                foreach (var changedAssociation in changedAssociations)
                {
                    var changedAssociationNode = new TreeNode(changedAssociation.Name) { Tag = changedAssociation, Name = changedAssociation.Name, ImageKey = TreeIcons.Association, SelectedImageKey = TreeIcons.Association };
                    // The association icon is replaced by the junction icon only when both ends
                    // are Many; a one-to-many association keeps the plain association icon.
                    if ((changedAssociation.FromMultiplicity == MultiplicityTypeEnum.Many) && (changedAssociation.ToMultiplicity == MultiplicityTypeEnum.Many))
                    {
                        // many-many relationship
                        changedAssociationNode.ImageKey = TreeIcons.Junction;
                        changedAssociationNode.SelectedImageKey = TreeIcons.Junction;
                    }
                    changedNode.Nodes.Add(changedAssociationNode);

                    var fromEntitySetNode = new TreeNode(changedAssociation.FromEntitySet.Name + " (" + changedAssociation.FromEntityType.Name + ")") { Name = changedAssociation.FromEntitySet.Name, ImageKey = TreeIcons.EntitySet, SelectedImageKey = TreeIcons.EntitySet };
                    changedAssociationNode.Nodes.Add(fromEntitySetNode); // begin of relationship line
                    // Keys holds column pairs, with Item1 on the from side and Item2 on the to
                    // side, so the two column lists line up by position. A null column is shown as
                    // "[unknown]" instead of being dereferenced.
                    fromEntitySetNode.Nodes.AddRange(changedAssociation.Keys.Select(f => f.Item1).Select(k => new TreeNode(k != null ? k.Name : "[unknown]") { Name = k != null ? k.Name : "[unknown]", ImageKey = TreeIcons.Column, SelectedImageKey = TreeIcons.Column }).ToArray());

                    var toEntitySetNode = new TreeNode(changedAssociation.ToEntitySet.Name + " (" + changedAssociation.ToEntityType.Name + ")") { Name = changedAssociation.ToEntitySet.Name, ImageKey = TreeIcons.EntitySet, SelectedImageKey = TreeIcons.EntitySet };
                    changedAssociationNode.Nodes.Add(toEntitySetNode); // end of relationship line
                    toEntitySetNode.Nodes.AddRange(changedAssociation.Keys.Select(f => f.Item2).Select(k => new TreeNode(k != null ? k.Name : "[unknown]") { Name = k != null ? k.Name : "[unknown]", ImageKey = TreeIcons.Column, SelectedImageKey = TreeIcons.Column }).ToArray());
                }
            }
            return changedNode;
        }

        /// <summary>
        /// Builds the same association subtree as AddChangedCSDLAssociations, under a "Missing in
        /// SSDL" header. Here the key columns are dereferenced directly, so every Item1 and Item2
        /// in Keys must be non-null.
        /// </summary>
        private TreeNode AddMissingCSDLAssociations(List<ModelAssociationSet> missingAssociations)
        {
            TreeNode missingNode = null;
            if (missingAssociations.Any())
            {
                missingNode = new TreeNode("Missing in SSDL (" + missingAssociations.Count.ToString() + ")") { Name = "{missing}", ImageKey = TreeIcons.Missing, SelectedImageKey = TreeIcons.Missing };

                foreach (var missingAssociation in missingAssociations)
                {
                    var missingAssociationNode = new TreeNode(missingAssociation.Name) { Tag = missingAssociation, Name = missingAssociation.Name, ImageKey = TreeIcons.Association, SelectedImageKey = TreeIcons.Association };
                    if ((missingAssociation.FromMultiplicity == MultiplicityTypeEnum.Many) && (missingAssociation.ToMultiplicity == MultiplicityTypeEnum.Many))
                    {
                        // many-many relationship
                        missingAssociationNode.ImageKey = TreeIcons.Junction;
                        missingAssociationNode.SelectedImageKey = TreeIcons.Junction;
                    }
                    missingNode.Nodes.Add(missingAssociationNode);

                    var fromEntitySetNode = new TreeNode(missingAssociation.FromEntitySet.Name + " (" + missingAssociation.FromEntityType.Name + ")") { Name = missingAssociation.FromEntitySet.Name, ImageKey = TreeIcons.EntitySet, SelectedImageKey = TreeIcons.EntitySet };
                    missingAssociationNode.Nodes.Add(fromEntitySetNode); // begin of relationship line
                    fromEntitySetNode.Nodes.AddRange(missingAssociation.Keys.Select(f => f.Item1).Select(k => new TreeNode(k.Name) { Name = k.Name, ImageKey = TreeIcons.Column, SelectedImageKey = TreeIcons.Column }).ToArray());

                    var toEntitySetNode = new TreeNode(missingAssociation.ToEntitySet.Name + " (" + missingAssociation.ToEntityType.Name + ")") { Name = missingAssociation.ToEntitySet.Name, ImageKey = TreeIcons.EntitySet, SelectedImageKey = TreeIcons.EntitySet };
                    missingAssociationNode.Nodes.Add(toEntitySetNode); // end of relationship line
                    toEntitySetNode.Nodes.AddRange(missingAssociation.Keys.Select(f => f.Item2).Select(k => new TreeNode(k.Name) { Name = k.Name, ImageKey = TreeIcons.Column, SelectedImageKey = TreeIcons.Column }).ToArray());
                }
            }
            return missingNode;
        }

        /// <summary>
        /// Merges two inputs into one "Changed" subtree grouped by entity set, then entity type.
        /// Unmapped members get a property node with no store property, which gives the
        /// missing-column icon and tags the node with the member. Changed members get one node per
        /// related store property. Either list may be null or empty. Members whose entity type has
        /// no entity set are skipped. Returns null when no set node was created.
        /// </summary>
        private TreeNode AddChangedCSDLEntitySets(List<ModelMemberProperty> unmappedCSDLMembers, List<Tuple<ModelMemberProperty, IEnumerable<StoreMemberProperty>>> changedCSDLMembers)
        {
            TreeNode changedNode = null;

            // The dictionary is keyed by entity set name and filled by
            // GetOrCreateCSDLESandETNodes. A member of an already-seen set is therefore added to
            // the existing set node instead of creating a duplicate.
            var changedEntitySetNodes = new Dictionary<string, TreeNode>();

            if ((unmappedCSDLMembers != null) && unmappedCSDLMembers.Any())
            {
                foreach (var mmp in unmappedCSDLMembers)
                {
                    // process in 'ConceptualModel', where CSDL and SSDL doesn't have corresponding EntitySet/EntityType/Member
                    if (mmp.EntityType.EntitySet != null)
                    {
                        TreeNode esNode, etNode;
                        GetOrCreateCSDLESandETNodes(changedEntitySetNodes, mmp.EntityType.EntitySet, mmp.EntityType, out esNode, out etNode);
                        var prNode = CreateCSDLPRNode(mmp);
                        etNode.Nodes.Add(prNode);
                    }
                }
            }

            if ((changedCSDLMembers != null) && changedCSDLMembers.Any())
            {
                foreach (var changedCSDLMember in changedCSDLMembers)
                {
                    // process in 'ConceptualModel', where CSDL and SSDL has corresponding EntitySet/EntityType/Member, but those are changed
                    if (changedCSDLMember.Item1.EntityType.EntitySet != null)
                    {
                        TreeNode esNode, etNode;
                        GetOrCreateCSDLESandETNodes(changedEntitySetNodes, changedCSDLMember.Item1.EntityType.EntitySet, changedCSDLMember.Item1.EntityType, out esNode, out etNode);

                        // Item2 can hold several store properties. Each one produces its own
                        // property node under the same type node, so a member related to two store
                        // columns appears twice.
                        foreach (var smp in changedCSDLMember.Item2)
                        {
                            var prNode = CreateCSDLPRNode(changedCSDLMember.Item1, smp);
                            etNode.Nodes.Add(prNode);
                        }
                    }
                }
            }

            if (changedEntitySetNodes.Any())
            {
                // The count is the number of distinct entity sets, not members. For example, five
                // changed members spread over two sets give "Changed (2)".
                changedNode = new TreeNode("Changed (" + changedEntitySetNodes.Count.ToString() + ")") { Name = "{changed}", ImageKey = TreeIcons.Changed, SelectedImageKey = TreeIcons.Changed };
                changedNode.Nodes.AddRange(changedEntitySetNodes.Values.ToArray());
            }
            return changedNode;
        }

        /// <summary>
        /// Both lists must be non-null. The header count adds sets and subtypes together: two
        /// missing sets and one missing subtype give "Missing in SSDL (3)". Missing sets are listed
        /// with their type and all member properties. Each missing subtype is then placed under the
        /// entity set of its top-level base type.
        /// </summary>
        private TreeNode AddMissingCSDLEntitySets(List<ModelEntitySet> unmappedCSDLEntitySets, List<ModelEntityType> unmappedEntitySubTypes)
        {
            TreeNode missingNode = null;
            if (unmappedCSDLEntitySets.Any() || unmappedEntitySubTypes.Any())
            {
                missingNode = new TreeNode("Missing in SSDL (" + (unmappedCSDLEntitySets.Count + unmappedEntitySubTypes.Count).ToString() + ")") { Name = "{missing}", ImageKey = TreeIcons.Missing, SelectedImageKey = TreeIcons.Missing };
            }
            // The dictionary is keyed by the ModelEntitySet object itself. It lets a subtype
            // attach to a set node already created in the first loop, so the set is not shown
            // twice.
            var entitySetNodes = new Dictionary<ModelEntitySet, TreeNode>();

            // add missing entity sets
            if (unmappedCSDLEntitySets.Any())
            {
                foreach (var mes in unmappedCSDLEntitySets)
                {
                    var esNode = CreateCSDLESNode(mes);
                    // missingNode is non-null here because the header was created whenever either
                    // list is non-empty.
                    missingNode.Nodes.Add(esNode);
                    entitySetNodes.Add(mes, esNode);

                    if (mes.EntityType != null)
                    {
                        var etNode = CreateCSDLETNode(mes.EntityType);
                        esNode.Nodes.Add(etNode);

                        foreach (var mmp in mes.EntityType.MemberProperties)
                        {
                            // Passing the entity type lets CreateCSDLPRNode recognise properties
                            // whose EntityType differs from it and give them the inherited icon.
                            var prNode = CreateCSDLPRNode(mmp, mes.EntityType);
                            etNode.Nodes.Add(prNode);
                        }
                    }
                }
            }

            // add missing entity subtypes
            if (unmappedEntitySubTypes.Any())
            {
                foreach (var met in unmappedEntitySubTypes)
                {
                    // If the base type's set was not itself missing, a new set node is created
                    // under the header. That set node then holds only the subtype nodes added
                    // through this loop.
                    var baseES = met.TopLevelBaseType.EntitySet;
                    TreeNode esNode = null;
                    if (entitySetNodes.ContainsKey(baseES))
                        esNode = entitySetNodes[baseES];
                    else
                    {
                        esNode = CreateCSDLESNode(baseES);
                        missingNode.Nodes.Add(esNode);
                        entitySetNodes.Add(baseES, esNode);
                    }

                    var etNode = CreateCSDLETNode(met);
                    esNode.Nodes.Add(etNode);

                    foreach (var mmp in met.MemberProperties)
                    {
                        var prNode = CreateCSDLPRNode(mmp, met);
                        etNode.Nodes.Add(prNode);
                    }
                }
            }

            return missingNode;
        }

        /// <summary>
        /// Finds or creates the set node in the dictionary by set name, then finds or creates the
        /// type node among that set node's children. Both lookups rely on the Name property set by
        /// CreateCSDLESNode and CreateCSDLETNode. This is why repeated calls for the same set and
        /// type return the same pair of nodes.
        /// </summary>
        private void GetOrCreateCSDLESandETNodes(Dictionary<string, TreeNode> csdlNodes, ModelEntitySet entitySet, ModelEntityType entityType, out TreeNode esNode, out TreeNode etNode)
        {
            string etName = entityType.Name;
            string esName = entitySet.Name;
            if (csdlNodes.ContainsKey(esName))
                esNode = csdlNodes[esName];
            else
            {
                esNode = CreateCSDLESNode(entitySet);
                csdlNodes.Add(esNode.Name, esNode);
            }

            // TreeNodeCollection.ContainsKey and its string indexer match a child's Name, which
            // here is the entity type name.
            if (esNode.Nodes.ContainsKey(etName))
            {
                etNode = esNode.Nodes[etName];
                return;
            }

            etNode = CreateCSDLETNode(entityType);
            esNode.Nodes.Add(etNode);
        }

        /// <summary>
        /// Expects _csdlNodes to already contain the "{entities}", "{associations}" and "{root}"
        /// nodes. The root is renamed to the conceptual model's namespace, given the model icon and
        /// context menu, then expanded and scrolled into view.
        /// </summary>
        private void SetCSDLTreeComplete()
        {
            _csdlNodes["{entities}"].Expand();
            _csdlNodes["{associations}"].Expand();

            var csdlRootNode = _csdlNodes["{root}"];
            csdlRootNode.Text = EDMXFile.ConceptualModel.Namespace;
            csdlRootNode.ImageKey = TreeIcons.Model;
            csdlRootNode.SelectedImageKey = TreeIcons.Model;
            csdlRootNode.ContextMenu = CSDLRootContextMenu;
            csdlRootNode.Expand();
            csdlRootNode.EnsureVisible();

            btnCSDLIgnore.Enabled = true;
            btnCSDLUpdateCSDL.Enabled = true;
            btnCSDLUpdateSSDL.Enabled = true;
            // OK is enabled only when the DB, SSDL and CSDL update buttons are all enabled.
            // Whichever tree finishes last can therefore switch it on.
            btnOK.Enabled = btnDBUpdateDB.Enabled && btnSSDLUpdateSSDL.Enabled && btnCSDLUpdateCSDL.Enabled;
        }

        /// <summary>
        /// Created on first access and cached in _csdlRootContextMenu, so every later access
        /// returns the same menu.
        /// </summary>
        private ContextMenu CSDLRootContextMenu
        {
            get
            {
                if (_csdlRootContextMenu == null)
                {
                    _csdlRootContextMenu = new ContextMenu();
                    _csdlRootContextMenu.MenuItems.Add(new MenuItem("Clear CSDL+MSL", ClearCSDL));
                }
                return _csdlRootContextMenu;
            }
        }

        /// <summary>
        /// Clears both the conceptual model and the conceptual-to-store mapping before Recompare
        /// rebuilds the comparison. Any exception is passed to ReportError instead of leaving the
        /// menu handler.
        /// </summary>
        private void ClearCSDL(object sender, EventArgs e)
        {
            try
            {
                this.EDMXFile.ConceptualModel.Clear();
                this.EDMXFile.CSMapping.Clear();
                this.Recompare();
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
        }

        private TreeNode CreateCSDLPRNode(ModelMemberProperty mmp)
        {
            return CreateCSDLPRNode(mmp, null, null);
        }

        private TreeNode CreateCSDLPRNode(ModelMemberProperty mmp, ModelEntityType met)
        {
            return CreateCSDLPRNode(mmp, null, met);
        }

        private TreeNode CreateCSDLPRNode(ModelMemberProperty mmp, StoreMemberProperty smp)
        {
            return CreateCSDLPRNode(mmp, smp, null);
        }

        /// <summary>
        /// Chooses the icon and tag. Without a store property, an own member gets the missing icon
        /// and is tagged with itself. With a store property, an own member gets the column icon and
        /// is tagged with a (member, store property) tuple. A non-key member whose EntityType
        /// differs from met gets the inherited icon and a null tag. A key member keeps the key icon
        /// even then: the missing-key icon without a store property, the primary-key icon with one.
        /// For example, a key defined on the base type and shown under a subtype without a store
        /// property gets the missing-key icon and no tag.
        /// </summary>
        private TreeNode CreateCSDLPRNode(ModelMemberProperty mmp, StoreMemberProperty smp, ModelEntityType met)
        {
            string iconKey = null;
            object tag = null;
            if (smp == null)
            {
                // A null met means there is no type context, so the property is always treated as
                // the type's own.
                if ((met != null) && (mmp.EntityType != met))
                {
                    iconKey = mmp.IsKey
                        ? TreeIcons.MissingPKColumn : TreeIcons.InheritedColumn;
                }
                else
                {
                    iconKey = mmp.IsKey
                        ? TreeIcons.MissingPKColumn : TreeIcons.MissingColumn;
                    tag = mmp;
                }
            }
            else
            {
                if ((met != null) && (mmp.EntityType != met))
                {
                    iconKey = mmp.IsKey
                        ? TreeIcons.PKColumn : TreeIcons.InheritedColumn;
                }
                else
                {
                    iconKey = mmp.IsKey
                        ? TreeIcons.PKColumn : TreeIcons.Column;
                    tag = new Tuple<ModelMemberProperty, StoreMemberProperty>(mmp, smp);
                }
            }
            // The label is the member name, its type description and, when a store property is
            // present, "/" plus the store type description. The tooltip repeats the same text
            // without the name.
            return new TreeNode(mmp.Name + " " + mmp.TypeDescription + (smp != null ? "/" + smp.DataTypeLongDescription : string.Empty))
                {
                    Tag = tag,
                    Name = mmp.Name,
                    ToolTipText = mmp.TypeDescription + (smp != null ? "/" + smp.DataTypeLongDescription : string.Empty),
                    ImageKey = iconKey,
                    SelectedImageKey = iconKey
                };
        }

        /// <summary>
        /// Name is set to the type name so GetOrCreateCSDLESandETNodes can find this node among a
        /// set node's children.
        /// </summary>
        private TreeNode CreateCSDLETNode(ModelEntityType met)
        {
            return new TreeNode(met.Name)
            {
                Tag = met,
                Name = met.Name,
                ImageKey = TreeIcons.EntityType,
                SelectedImageKey = TreeIcons.EntityType
            };
        }

        /// <summary>
        /// Name is set to the set name, which GetOrCreateCSDLESandETNodes also uses as its
        /// dictionary key.
        /// </summary>
        private TreeNode CreateCSDLESNode(ModelEntitySet mes)
        {
            return new TreeNode(mes.Name)
            {
                Tag = mes,
                Name = mes.Name,
                ImageKey = TreeIcons.EntitySet,
                SelectedImageKey = TreeIcons.EntitySet
            };
        }

        /// <summary>
        /// Passes the checked or unchecked node to CheckUncheckChildren. Any exception is reported
        /// instead of escaping the TreeView event.
        /// </summary>
        private void tvwCSDL_AfterCheck(object sender, TreeViewEventArgs e)
        {
            try
            {
                e.Node.CheckUncheckChildren();
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
        }

        private void tvwCSDL_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
        }
    }
}
