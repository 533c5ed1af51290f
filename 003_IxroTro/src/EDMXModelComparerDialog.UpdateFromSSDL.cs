/*
 * Reconciles the storage and conceptual halves of an EDMX model inside a comparison dialog,
 * working from the nodes checked in the storage-model tree. The first method prunes and rebuilds
 * the storage model. It drops storage objects marked new, rebuilds changed tables and functions
 * from the schema comparer's tables and procedures, and then brings surviving storage members and
 * associations in line with their conceptual counterparts. The second method runs from a button
 * handler that afterwards calls Recompare. It adds conceptual entity sets, types, members and
 * associations for the checked storage objects and updates those already mapped. Each selection
 * entry is a tuple of status, model object and a list of child items, and every change is written
 * to the log.
 */
using GarbelioEDMXTools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace IxroTro
{
    internal partial class EDMXModelComparerDialog : Form
    {
        #region Methods
        /// <summary>
        /// The selection is read twice. The first read, taken before anything is removed, drives
        /// the passes for new and changed objects. The second read is taken after those removals
        /// with the last argument false and drives the passes over dependent sets and associations.
        /// </summary>
        private void UpdateSSDLFromSSDL()
        {
            // In each entry, Item1 is the object's status and Item2 the storage object itself.
            // Item3 holds its selected children: storage member properties, or pairs of a storage
            // member and the conceptual member it should match.
            var selectedNodes = GetSelectedSSDLObjects(tvwSSDL.Nodes, 0, string.Empty, true);
            /* Order of updates: remove new entity sets and types, update changed tables, remove new association
             * sets, remove new functions, update changed functions, then update or remove dependent objects */
            /* Remove new entity sets and entity types */
            foreach (var essetnode in selectedNodes.Where(o => o.Item2 is StoreEntitySet && o.Item1 == ObjectStatusEnum.New))
            {
                StoreEntitySet ses = (StoreEntitySet)essetnode.Item2;
                // Associations touching the new set from either end, and its set mappings, are
                // taken out before the set itself, so nothing is left referring to it; ToList
                // materializes each list before any removal starts.
                List<StoreAssociationSet> removeAssocSets = EDMXFile.StorageModel.AssociationSets.Where(aset => aset.FromEntitySet == ses || aset.ToEntitySet == ses).ToList();
                removeAssocSets.ForEach(aset => aset.Remove());
                List<EntitySetMapping> removeESMs = ses.EntitySetMappings.ToList();
                removeESMs.ForEach(esm => esm.Remove());
                // The type name is read before the type is removed because the log line is written
                // afterwards; it stays empty when the set has no type.
                string entityTypeName = string.Empty;
                if (ses.EntityType != null)
                {
                    entityTypeName = ses.EntityType.Name;
                    ses.EntityType.Remove();
                }
                ses.Remove();
                WriteLog("Removed entity set " + ses.Name + ", entity type " + entityTypeName + " from storage model.");
            }
            /* Update changed tables */
            foreach (var essetnode in selectedNodes.Where(o => o.Item2 is StoreEntitySet && o.Item1 == ObjectStatusEnum.Changed))
            {
                StoreEntitySet ses = (StoreEntitySet)essetnode.Item2;
                List<StoreMemberProperty> smpList = essetnode.Item3.Cast<StoreMemberProperty>().ToList();
                // The database table is matched by schema and table name, both ignoring case.
                DBTable table = _schemaComparer.Tables.FirstOrDefault(t => t.SchemaName.Equals(ses.Schema, StringComparison.InvariantCultureIgnoreCase) &&
                    t.TableName.Equals(ses.TableName, StringComparison.InvariantCultureIgnoreCase));
                /* Remove deleted columns */
                List<DBColumn> columns = _schemaComparer.TableMembers[table];
                // A selected member whose name matches no column of that table counts as a deleted
                // column: with columns Id and Name, a member named Fax is removed and a member
                // named NAME is kept.
                List<StoreMemberProperty> removeSMPs = smpList.Where(mem => !columns.Any(c => c.ColName.Equals(mem.Name, StringComparison.InvariantCultureIgnoreCase))).ToList();
                foreach (StoreMemberProperty smp in removeSMPs)
                {
                    // Member mappings in every set mapping of the member's set are dropped before
                    // the member itself, so no mapping keeps pointing at it.
                    foreach (EntitySetMapping esm in smp.EntityType.EntitySet.EntitySetMappings)
                        esm.RemoveMemberMapping(smp);
                    smp.Remove();
                }
                /* Add/replace columns */
                List<DBColumn> replaceCols = (from smp in smpList from column in columns where smp.Name.Equals(column.ColName, StringComparison.InvariantCultureIgnoreCase) select column).ToList();
                AddOrUpdateTableToSSDL(table, replaceCols.Cast<object>().ToList());
            }
            /* Remove new association sets */
            foreach (var assocsetnode in selectedNodes.Where(o => o.Item2 is StoreAssociationSet && o.Item1 == ObjectStatusEnum.New))
            {
                StoreAssociationSet assocset = (StoreAssociationSet)assocsetnode.Item2;
                assocset.Remove();
                WriteLog("Removed association " + assocset.Name + " from storage model.");
            }
            /* Remove new functions */
            foreach (var funcnode in selectedNodes.Where(o => o.Item2 is StoreFunction && o.Item1 == ObjectStatusEnum.New))
            {
                StoreFunction smFunction = (StoreFunction)funcnode.Item2;
                smFunction.Remove();
                WriteLog("Removed function " + smFunction.Name + " (" + NameTools.QualifyTableName(smFunction.Schema, smFunction.FunctionName) + " from storage model.");
            }
            /* Update functions */
            foreach (var funcnode in selectedNodes.Where(o => o.Item2 is StoreFunction && o.Item1 == ObjectStatusEnum.Changed))
            {
                StoreFunction smFunction = (StoreFunction)funcnode.Item2;
                // The procedure is found by schema and function name ignoring case, and its whole
                // parameter list is handed over.
                DBProcedure dbProcedure = _schemaComparer.Procedures.FirstOrDefault(proc => proc.SchemaName.Equals(smFunction.Schema, StringComparison.InvariantCultureIgnoreCase) &&
                    proc.ProcedureName.Equals(smFunction.FunctionName, StringComparison.InvariantCultureIgnoreCase));
                AddOrUpdateProcToSSDL(dbProcedure, dbProcedure.Parameters);
            }
            /* When entity objects are deleted, delete all dependent objects. */
            selectedNodes = GetSelectedSSDLObjects(tvwSSDL.Nodes, 0, string.Empty, false);
            // A node may carry either the set or its type; both branches end with the matching
            // pair, so one body handles both cases.
            foreach (var esnode in selectedNodes.Where(o => o.Item2 is StoreEntitySet || o.Item2 is StoreEntityType))
            {
                StoreEntitySet ses = null;
                StoreEntityType storeEntityType = null;
                if (esnode.Item2 is StoreEntitySet)
                {
                    ses = (StoreEntitySet)esnode.Item2;
                    storeEntityType = ses.EntityType;
                }
                else
                {
                    storeEntityType = (StoreEntityType)esnode.Item2;
                    ses = storeEntityType.EntitySet;
                }
                // A set with no remaining set mapping has no conceptual counterpart. It is removed
                // together with its associations in both directions and its type.
                if (!ses.EntitySetMappings.Any())
                {
                    // Each association list is copied with ToList before removal begins.
                    ses.AssociationsFrom.ToList().ForEach(af => af.Remove());
                    ses.AssociationsTo.ToList().ForEach(at => at.Remove());
                    ses.Remove();
                    // The type can be null here, so the log line falls back to an empty type name.
                    if (storeEntityType != null)
                        storeEntityType.Remove();
                    WriteLog("Removed entity set " + ses.Name + " and entity type " + (storeEntityType != null ? storeEntityType.Name : string.Empty) + " from storage model.");
                }
                else
                {
                    // A set that is still mapped keeps its place; each selected member in it is
                    // either removed or updated.
                    WriteLog("Updated store entity set " + ses.Name + " / entity type " + storeEntityType.Name);
                    foreach (StoreMemberProperty member in esnode.Item3.OfType<StoreMemberProperty>())
                    {
                        // A member with no conceptual counterpart is removed, along with any
                        // outgoing association whose foreign key uses it and any incoming
                        // association whose primary key uses it.
                        if (!member.ModelMembers.Any())
                        {
                            ses.AssociationsFrom.Where(a => a.Keys.Any(k => k.Item1 == member)).Concat(ses.AssociationsTo.Where(a => a.Keys.Any(k => k.Item2 == member))).Distinct().ToList().ForEach(mem => mem.Remove());
                            member.Remove();
                            WriteLog("  Removed member " + member.EntityType.Name + "." + member.Name + " from storage model.");
                        }
                        else
                        {
                            // When a storage member maps to several conceptual members, only the
                            // first one supplies the properties.
                            var modelMember = member.ModelMembers.FirstOrDefault();
                            SetSMMemberProperties(member, modelMember);
                            WriteLog("  Updated storage model member " + member.EntityType.Name + "." + member + " to correspond to model member " +
                                ((modelMember.EntityType != null) ? modelMember.EntityType.Name + "." : string.Empty)
                                    + modelMember.Name);
                        }
                    }
                    // For each pair, the storage member takes the conceptual member's properties.
                    // Any exception while building the log message is swallowed, so it cannot stop
                    // the remaining updates.
                    foreach (Tuple<StoreMemberProperty, ModelMemberProperty> dependentMember in esnode.Item3.OfType<Tuple<StoreMemberProperty, ModelMemberProperty>>())
                    {
                        SetSMMemberProperties(dependentMember.Item1, dependentMember.Item2);
                        try
                        {
                            WriteLog("  Updated storage model member " + dependentMember.Item1.EntityType.Name + "." + dependentMember.Item1 + " to correspond to model member " + dependentMember.Item2.EntityType.Name + "." + dependentMember.Item2.Name);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // Associations are matched to the conceptual model by name only, ignoring case. One
            // with no match is removed; otherwise it is rebuilt from the conceptual association.
            foreach (var assocsetnode in selectedNodes.Where(o => o.Item2 is StoreAssociationSet))
            {
                StoreAssociationSet storeAssoc = (StoreAssociationSet)assocsetnode.Item2;
                ModelAssociationSet modelAssoc = EDMXFile.ConceptualModel.AssociationSets.FirstOrDefault(aset => aset.Name.Equals(storeAssoc.Name, StringComparison.InvariantCultureIgnoreCase));
                if (modelAssoc == null)
                {
                    storeAssoc.Remove();
                    WriteLog("Removed storage model association " + storeAssoc.Name + " from storage model.");
                }
                else
                {
                    storeAssoc = ReplaceStoreAssociation(storeAssoc, modelAssoc);
                    // ReplaceStoreAssociation returns null when the association cannot be
                    // re-created; then the old one is kept and nothing is logged.
                    if (storeAssoc != null)
                        WriteLog("Replaced association " + storeAssoc.Name + " in the storage model.");
                }
            }
        }
        #endregion
        /// <summary>
        /// Shows the wait cursor and progress dialog while the update and Recompare run. Any
        /// exception is passed to ReportError instead of propagating, and the finally block
        /// restores the cursor and hides the dialog either way.
        /// </summary>
        private void btnSSDLUpdateCSDL_Click(object sender, EventArgs e)
        {
            try
            {
                Application.UseWaitCursor = true;
                ShowProgressDialog();
                UpdateCSDLFromSSDL();
                Recompare();
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
            finally
            {
                HideProgressDialog();
                Application.UseWaitCursor = false;
            }
        }
        /// <summary>
        /// Creates or updates conceptual objects for the checked storage objects in three passes:
        /// first entity sets and members, then junction sets, then associations.
        /// </summary>
        void UpdateCSDLFromSSDL()
        {
            List<Tuple<ObjectStatusEnum, object, List<object>>> selectedNodes = GetSelectedSSDLObjects(tvwSSDL.Nodes, 0, string.Empty, false);
            // Junction candidates are only collected in the first loop. AddCSManyToMany runs on
            // them after every other selected set has been handled.
            List<StoreEntitySet> junctionESs = new List<StoreEntitySet>();
            /* Add new entity sets/types for new tables, members for new columns */
            foreach (var esnode in selectedNodes.Where(o => o.Item2 is StoreEntitySet || o.Item2 is StoreEntityType))
            {
                StoreEntitySet ses = null;
                StoreEntityType storeEntityType = null;
                if (esnode.Item2 is StoreEntitySet)
                {
                    ses = (StoreEntitySet)esnode.Item2;
                    storeEntityType = ses.EntityType;
                }
                else
                {
                    storeEntityType = (StoreEntityType)esnode.Item2;
                    ses = storeEntityType.EntitySet;
                }
                var newES = default(ModelEntitySet);
                var newET = default(ModelEntityType);
                // A junction candidate gets no conceptual entity set of its own in this loop.
                if (ses.IsJunctionCandidate)
                {
                    junctionESs.Add(ses);
                }
                else
                {
                    // An unmapped storage set gets a brand-new conceptual set and type, with a
                    // member for every storage member of its type, not only the selected ones.
                    if (!ses.EntitySetMappings.Any())
                    {
                        string entitySetName = NameTools.MemberName(ses.Name, _namePreferences.EntitySetPrefs, BrinoTia.NameContextEnum.EntitySet);
                        int n = 1;
                        // Name clashes are checked case-insensitively. If "Orders" is taken,
                        // "Orders1" is tried, then "Orders2", and so on; the number is always
                        // appended to the base name, not to the last attempt.
                        while (EDMXFile.ConceptualModel.EntitySets.Any(es => es.Name.Equals(entitySetName, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            entitySetName = NameTools.MemberName(ses.Name, _namePreferences.EntitySetPrefs, BrinoTia.NameContextEnum.EntitySet) + n.ToString();
                            n++;
                        }
                        string entityTypeName = NameTools.MemberName(storeEntityType.Name, _namePreferences.EntityTypePrefs, BrinoTia.NameContextEnum.EntityType);
                        // The counter restarts at 1 for the type name, which is made unique the
                        // same way against existing entity types.
                        n = 1;
                        while (EDMXFile.ConceptualModel.EntityTypes.Any(et => et.Name.Equals(entityTypeName, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            entityTypeName = NameTools.MemberName(storeEntityType.Name, _namePreferences.EntityTypePrefs, BrinoTia.NameContextEnum.EntityType) + n.ToString();
                            n++;
                        }
                        newES = EDMXFile.ConceptualModel.GetOrCreateEntitySet(entitySetName);
                        // Descriptions are copied only when non-empty, for both the set and the
                        // type.
                        if (!string.IsNullOrEmpty(ses.ShortDescription))
                            newES.ShortDescription = ses.ShortDescription;
                        if (!string.IsNullOrEmpty(ses.LongDescription))
                            newES.LongDescription = ses.LongDescription;
                        newET = EDMXFile.ConceptualModel.GetOrCreateEntityType(entityTypeName);
                        newES.EntityType = newET;
                        // The new type's diagram shape is expanded and placed automatically.
                        newET.DiagramShape.IsExpanded = true;
                        newET.DiagramShape.AutoPosition();
                        if (!string.IsNullOrEmpty(storeEntityType.ShortDescription))
                            newET.ShortDescription = storeEntityType.ShortDescription;
                        if (!string.IsNullOrEmpty(storeEntityType.LongDescription))
                            newET.LongDescription = storeEntityType.LongDescription;
                        // A single mapping links the new conceptual set to the storage set. Each
                        // storage member gets a new conceptual member and a member mapping within
                        // that mapping.
                        EntitySetMapping esm = EDMXFile.CSMapping.AddMapping(newES, ses);
                        foreach (var member in storeEntityType.MemberProperties)
                        {
                            ModelMemberProperty newMember = AddModelMember(newET, member);
                            esm.AddMemberMapping(newMember, member);
                        }
                        // The log message lists every new member with its type, and "PK" for keys;
                        // an exception while building it is swallowed.
                        try
                        {
                            WriteLog("Added entity set " + newES.Name + " and entity type " + newET.Name + " to conceptual model:\r\n  " + string.Join("\r\n  ", newET.MemberProperties.Select(mmp => mmp.Name + " " + mmp.TypeDescription + (mmp.IsKey ? " PK" : string.Empty))));
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // For an already mapped set, only the selected members are handled; a
                        // member with no conceptual counterpart is added once for every set
                        // mapping of the set.
                        foreach (var member in esnode.Item3.OfType<StoreMemberProperty>())
                        {
                            if (!member.ModelMembers.Any())
                            {
                                foreach (EntitySetMapping esm in ses.EntitySetMappings)
                                {
                                    newES = esm.ModelEntitySet;
                                    // The target type comes from the mapping's lookup for the
                                    // member's set, falling back to the mapped conceptual set's
                                    // own type when that lookup returns null.
                                    newET = esm.EntityTypeFor(member.EntityType.EntitySet);
                                    if (newET == null)
                                        newET = newES.EntityType;
                                    ModelMemberProperty newMember = AddModelMember(newET, member);
                                    esm.AddMemberMapping(newMember, member);
                                    try
                                    {
                                        WriteLog("Added member " + newMember.Name + " " + newMember.TypeDescription + " to conceptual model type " + newET.Name + " (" + newES.Name + ")");
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            else
                            {
                                // A member that is already mapped updates every conceptual member
                                // it maps to, unlike the storage-side pass, which uses only the
                                // first.
                                foreach (ModelMemberProperty modelMember in member.ModelMembers)
                                {
                                    SetCSMemberProperties(modelMember, member);
                                    try
                                    {
                                        WriteLog("Updated member " + modelMember.Name + " " + modelMember.TypeDescription + " in conceptual model type " + modelMember.EntityType.Name + " (" + modelMember.EntityType.EntitySet.Name + ")");
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        // Each pair updates its conceptual member from its storage member. The log
                        // line leaves out the type or set name when either is null.
                        foreach (Tuple<StoreMemberProperty, ModelMemberProperty> dependentMember in esnode.Item3.OfType<Tuple<StoreMemberProperty, ModelMemberProperty>>())
                        {
                            ModelMemberProperty csMember = dependentMember.Item2;
                            SetCSMemberProperties(dependentMember.Item2, dependentMember.Item1);
                            try
                            {
                                WriteLog("Updated member " + csMember.Name + " " + csMember.TypeDescription + " in conceptual model type " + ((csMember.EntityType != null) ? csMember.EntityType.Name + ((csMember.EntityType.EntitySet != null) ? " (" + csMember.EntityType.EntitySet.Name + ")" : string.Empty) : string.Empty));
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            /* Junction tables become many-to-many associations */
            foreach (StoreEntitySet junctionES in junctionESs)
            {
                AddCSManyToMany(junctionES);
            }
            /* Add associations */
            foreach (var assocsetnode in selectedNodes.Where(o => o.Item2 is StoreAssociationSet))
            {
                StoreAssociationSet storeAssoc = (StoreAssociationSet)assocsetnode.Item2;
                ModelAssociationSet modelAssoc = EDMXFile.ConceptualModel.AssociationSets.FirstOrDefault(aset => aset.Name.Equals(storeAssoc.Name, StringComparison.InvariantCultureIgnoreCase));
                if (modelAssoc == null)
                {
                    modelAssoc = AddModelAssociation(storeAssoc);
                    if (modelAssoc != null)
                        WriteLog("Added association " + modelAssoc.Name + " to conceptual model.");
                }
                else
                {
                    modelAssoc = ReplaceModelAssociation(modelAssoc, storeAssoc);
                    // ReplaceModelAssociation returns AddModelAssociation's result, which can be
                    // null; then the old association is kept and nothing is logged.
                    if (modelAssoc != null)
                        WriteLog("Replaced association " + modelAssoc.Name + " in the conceptual model.");
                }
            }
        }
        /// <summary>
        /// Swaps a conceptual association for one rebuilt from the storage association. It returns
        /// the new association, or null after putting the old one back.
        /// </summary>
        ModelAssociationSet ReplaceModelAssociation(ModelAssociationSet modelAssoc, StoreAssociationSet storeAssoc)
        {
            // The old association is removed first so that the re-added one does not collide with
            // its name. The nodes the removal takes out are noted with their places, and put back
            // when the new one cannot be added, so that the old association is kept as it was.
            List<Tuple<XmlNode, XmlNode, XmlNode>> removed = new List<Tuple<XmlNode, XmlNode, XmlNode>>();
            // Each removed node goes to the front of the list, so the restore runs in reverse
            // order of removal. If A and then its next sibling B are removed, and B's next sibling
            // is C, then B is put back before C and A before B. A null next sibling makes
            // InsertBefore append the node at the end of its old parent.
            XmlNodeChangedEventHandler noteRemoved = (sender, e) => removed.Insert(0, new Tuple<XmlNode, XmlNode, XmlNode>(e.Node, e.OldParent, e.Node.NextSibling));
            EDMXFile.EDMXDocument.NodeRemoving += noteRemoved;
            modelAssoc.Remove();
            // The handler is detached straight after Remove, so nodes removed inside
            // AddModelAssociation are not recorded.
            EDMXFile.EDMXDocument.NodeRemoving -= noteRemoved;
            ModelAssociationSet newAssoc = AddModelAssociation(storeAssoc);
            if (newAssoc == null)
            {
                removed.ForEach(r => r.Item2.InsertBefore(r.Item1, r.Item3));
                EDMXFile.Changed();
            }
            return newAssoc;
        }
    }
}
