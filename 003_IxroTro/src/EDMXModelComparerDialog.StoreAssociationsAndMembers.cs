/*
 * Synchronizes the storage and conceptual parts of the open EDMX model from the comparer dialog.
 * On the store side, it builds a store association from a conceptual one in one of three ways:
 * directly from its key members, as an independent association with generated foreign key columns,
 * or as a junction table with two associations for many-to-many. A replacement undoes itself
 * through the XML document's NodeRemoving event when the new association cannot be built. On the
 * conceptual side, the button handler walks the selected tree items, removing conceptual objects
 * that have lost their store counterpart and refreshing the rest before recomparing. Every method
 * shares EDMXFile, the naming options and WriteLog, whose own failures are always swallowed.
 */
using GarbelioEDMXTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace IxroTro
{
    internal partial class EDMXModelComparerDialog : Form
    {
        /// <summary>
        /// The old store association is removed before the new one is built. AddStoreAssociation
        /// also removes any store association named like the model association, so the returned set
        /// is the only one left under that name. The nodes both removals take out are noted with
        /// their places, and put back when the new one cannot be built (null), so that the old
        /// associations are kept as they were.
        /// </summary>
        private StoreAssociationSet ReplaceStoreAssociation(StoreAssociationSet storeAssoc, ModelAssociationSet modelAssoc)
        {
            // Each entry holds the removed node, its parent and the sibling that followed it.
            // NodeRemoving fires before the node is taken out, so OldParent and NextSibling still
            // describe its place at that moment.
            List<Tuple<XmlNode, XmlNode, XmlNode>> removed = new List<Tuple<XmlNode, XmlNode, XmlNode>>();
            // Inserting at index 0 keeps the list newest first. Example: removing A and then its
            // next sibling B gives [B, A], so B is restored before A is inserted in front of it.
            XmlNodeChangedEventHandler noteRemoved = (sender, e) => removed.Insert(0, new Tuple<XmlNode, XmlNode, XmlNode>(e.Node, e.OldParent, e.Node.NextSibling));
            // The handler is attached only around the two removals, so nodes removed elsewhere in
            // the document are not recorded.
            EDMXFile.EDMXDocument.NodeRemoving += noteRemoved;
            storeAssoc.Remove();
            StoreAssociationSet newAssoc = AddStoreAssociation(modelAssoc);
            EDMXFile.EDMXDocument.NodeRemoving -= noteRemoved;
            if (newAssoc == null)
            {
                // InsertBefore with a null reference sibling appends to the parent, which restores
                // a node that was last among its siblings.
                removed.ForEach(r => r.Item2.InsertBefore(r.Item1, r.Item3));
                // The nodes were put back directly in the XML rather than through the model
                // objects, and Changed follows that.
                EDMXFile.Changed();
            }
            return newAssoc;
        }

        /// <summary>
        /// With both options on, if SplitCamelCase gives "Order" and "Line" for "OrderLine", the
        /// result is "order_line". The split runs before lowercasing, so it still sees the original
        /// capitals.
        /// </summary>
        private string ApplyStoreNamingOptions(string name)
        {
            if (_compareOptions.ModelFirstOptions.SplitNames)
                name = string.Join("_", Pluralizer.SplitCamelCase(name));
            if (_compareOptions.ModelFirstOptions.LowercaseNames)
                name = name.ToLower();
            return name;
        }

        /// <summary>
        /// Builds a many-to-many store association as a junction table. The new store entity set
        /// and type have key columns that copy the keys of both ends. Two Many-to-One store
        /// associations run from the junction to each end, and an association set mapping ties the
        /// conceptual association to them. Each end is the first store entity set mapped from its
        /// conceptual set. If either end is missing, the method logs and returns without adding
        /// anything.
        /// </summary>
        private void AddSSDLManyToManyAssociation(ModelAssociationSet modelAssoc)
        {
            try
            {
                StoreEntitySet fromSet = modelAssoc.FromEntitySet.EntitySetMapping.StoreEntitySets.FirstOrDefault();
                StoreEntitySet toSet = modelAssoc.ToEntitySet.EntitySetMapping.StoreEntitySets.FirstOrDefault();
                if (fromSet == null)
                {
                    try
                    {
                        WriteLog("Storage entity set for conceptual entity set " + modelAssoc.FromEntitySet.Name + " not found in model, storage association not added for conceptual association " + modelAssoc.Name);
                    }
                    catch { }
                    return;
                }
                if (toSet == null)
                {
                    try
                    {
                        WriteLog("Storage entity set for conceptual entity set " + modelAssoc.ToEntitySet.Name + " not found in model, storage association not added for conceptual association " + modelAssoc.Name);
                    }
                    catch { }
                    return;
                }

                // The junction set takes the conceptual association's name, with a counter
                // appended until no storage entity set has that name, ignoring case. With
                // OrderProduct and OrderProduct1 taken, it becomes OrderProduct2.
                string junctionSetName = modelAssoc.Name;
                int suffix = 1;
                while (EDMXFile.StorageModel.EntitySets.Any(es => es.Name.Equals(junctionSetName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    junctionSetName = modelAssoc.Name + suffix.ToString();
                    suffix++;
                }

                StoreEntitySet junctionSet = EDMXFile.StorageModel.GetOrCreateEntitySet(junctionSetName);
                junctionSet.StoreType = StoreTypeEnum.Table;
                // The junction table uses the from end's schema, and its table name is the set
                // name after the naming options.
                junctionSet.Schema = fromSet.Schema;
                junctionSet.TableName = ApplyStoreNamingOptions(junctionSetName);

                // The type name starts from the chosen set name and keeps its own counter,
                // separate from the set's.
                string junctionTypeName = junctionSetName;
                suffix = 1;
                while (EDMXFile.StorageModel.EntityTypes.Any(et => et.Name.Equals(junctionTypeName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    junctionTypeName = junctionSetName + suffix.ToString();
                    suffix++;
                }
                StoreEntityType junctionType = EDMXFile.StorageModel.GetOrCreateEntityType(junctionTypeName);
                junctionSet.EntityType = junctionType;

                string fromRole = modelAssoc.FromRoleName;
                string toRole = modelAssoc.ToRoleName;

                // Each pair holds a new junction column and the from end's key member it refers
                // to. These pairs become the key columns of the association from the junction to
                // the from end.
                var fromKeys = new List<Tuple<StoreMemberProperty, StoreMemberProperty>>();
                foreach (StoreMemberProperty keyMember in fromSet.EntityType.MemberProperties.Where(k => k.IsKey))
                {
                    // Columns are named role_key: role Order and key Id give Order_Id. On a clash
                    // the counter goes on the key part before the naming options run, giving
                    // Order_Id1. IsKey is forced on after copying, so the junction's key spans the
                    // keys of both ends.
                    string memberName = ApplyStoreNamingOptions(fromRole + "_" + keyMember.Name);
                    suffix = 1;
                    while (junctionType.MemberProperties.Any(mp => mp.Name.Equals(memberName, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        memberName = ApplyStoreNamingOptions(fromRole + "_" + keyMember.Name + suffix.ToString());
                        suffix++;
                    }
                    StoreMemberProperty junctionMember = junctionType.GetOrCreateMember(memberName);
                    junctionMember.CopyAttributes(keyMember);
                    junctionMember.IsKey = true;
                    fromKeys.Add(new Tuple<StoreMemberProperty, StoreMemberProperty>(junctionMember, keyMember));
                }

                var toKeys = new List<Tuple<StoreMemberProperty, StoreMemberProperty>>();
                // The to end's keys are added the same way under the to role. The clash check also
                // covers the columns already added for the from end, so equal role and key names
                // still give distinct columns.
                foreach (StoreMemberProperty keyMember in toSet.EntityType.MemberProperties.Where(k => k.IsKey))
                {
                    string memberName = ApplyStoreNamingOptions(toRole + "_" + keyMember.Name);
                    suffix = 1;
                    while (junctionType.MemberProperties.Any(mp => mp.Name.Equals(memberName, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        memberName = ApplyStoreNamingOptions(toRole + "_" + keyMember.Name + suffix.ToString());
                        suffix++;
                    }
                    StoreMemberProperty junctionMember = junctionType.GetOrCreateMember(memberName);
                    junctionMember.CopyAttributes(keyMember);
                    junctionMember.IsKey = true;
                    toKeys.Add(new Tuple<StoreMemberProperty, StoreMemberProperty>(junctionMember, keyMember));
                }

                // The association name is the end's set name, an underscore and the junction set
                // name, with a counter appended on a case-insensitive clash.
                string fromAssociationName = fromSet.Name + "_" + junctionSetName;
                suffix = 1;
                while (EDMXFile.StorageModel.AssociationSets.Any(aset => aset.Name.Equals(fromAssociationName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    fromAssociationName = fromSet.Name + "_" + junctionSetName + suffix.ToString();
                    suffix++;
                }
                // The junction is the Many side and the from end the One side, so each junction
                // row refers to one from row. The two entity type names serve as the role names.
                StoreAssociationSet fromAssociation = EDMXFile.StorageModel.AddAssociation(fromAssociationName, junctionSet, fromSet, junctionType, fromSet.EntityType, junctionTypeName, fromSet.EntityType.Name, MultiplicityTypeEnum.Many, MultiplicityTypeEnum.One, fromKeys);

                string toAssociationName = toSet.Name + "_" + junctionSetName;
                suffix = 1;
                while (EDMXFile.StorageModel.AssociationSets.Any(aset => aset.Name.Equals(toAssociationName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    toAssociationName = toSet.Name + "_" + junctionSetName + suffix.ToString();
                    suffix++;
                }
                StoreAssociationSet toAssociation = EDMXFile.StorageModel.AddAssociation(toAssociationName, junctionSet, toSet, junctionType, toSet.EntityType, junctionTypeName, toSet.EntityType.Name, MultiplicityTypeEnum.Many, MultiplicityTypeEnum.One, toKeys);

                // The mapping is added only when no association set mapping already has the
                // conceptual association's name, ignoring case.
                if (!EDMXFile.CSMapping.AssociationSetMappings.Any(map => map.Name.Equals(modelAssoc.Name, StringComparison.InvariantCultureIgnoreCase)))
                {
                    EDMXFile.CSMapping.AddAssociationMapping(modelAssoc.Name, modelAssoc, junctionSet, fromAssociation, toAssociation);
                }
            }
            catch (Exception ex)
            {
                // The error is reported and then logged, and the method returns normally with
                // whatever was added before the exception.
                ReportError(ex);
                try
                {
                    WriteLog("Failed to add SSDL many-to-many association corresponding to conceptual model association " + modelAssoc.Name + " to the model due to an unexpected error: " + ex.ToString());
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns the new store association, or null when an end or key member has no store
        /// counterpart or an exception occurs. The existing same-named store association has
        /// already been removed even when null comes back.
        /// </summary>
        private StoreAssociationSet AddStoreAssociation(ModelAssociationSet modelAssoc)
        {
            try
            {
                // Only the first store association whose name matches, ignoring case, is removed.
                StoreAssociationSet storeAssoc = EDMXFile.StorageModel.AssociationSets.FirstOrDefault(aset => aset.Name.Equals(modelAssoc.Name, StringComparison.InvariantCultureIgnoreCase));
                if (storeAssoc != null)
                {
                    storeAssoc.Remove();
                    try
                    {
                        WriteLog("Removed existing store association " + storeAssoc.Name + " due to differences with the model association " + modelAssoc.Name);
                    }
                    catch { }
                }

                StoreEntitySet fromSet = null;
                StoreEntityType fromType = null;
                StoreEntitySet toSet = null;
                StoreEntityType toType = null;

                // The ends are taken first from the first key pair: the store entity type that
                // holds the first store member of each key member. This takes precedence over the
                // entity set mapping used below.
                Tuple<ModelMemberProperty, ModelMemberProperty> firstKey = modelAssoc.Keys.FirstOrDefault();
                if (firstKey != null)
                {
                    StoreMemberProperty storeMember = firstKey.Item1.StoreMembers.FirstOrDefault();
                    if (storeMember != null && storeMember.EntityType != null)
                    {
                        fromSet = storeMember.EntityType.EntitySet;
                        fromType = storeMember.EntityType;
                    }
                    storeMember = firstKey.Item2.StoreMembers.FirstOrDefault();
                    if (storeMember != null && storeMember.EntityType != null)
                    {
                        toSet = storeMember.EntityType.EntitySet;
                        toType = storeMember.EntityType;
                    }
                }
                // This fallback applies when there are no keys, or when a key member has no store
                // member or that member has no type. It uses the first store entity set mapped
                // from the conceptual set.
                if (fromSet == null)
                {
                    fromSet = modelAssoc.FromEntitySet.EntitySetMapping.StoreEntitySets.FirstOrDefault();
                    fromType = fromSet != null ? fromSet.EntityType : null;
                }
                if (toSet == null)
                {
                    toSet = modelAssoc.ToEntitySet.EntitySetMapping.StoreEntitySets.FirstOrDefault();
                    toType = toSet != null ? toSet.EntityType : null;
                }
                if (fromSet == null)
                {
                    try
                    {
                        WriteLog("Storage entity set for conceptual entity set " + modelAssoc.FromEntitySet.Name + " not found in model, storage association not added for conceptual association " + modelAssoc.Name);
                    }
                    catch { }
                    return null;
                }
                if (toSet == null)
                {
                    try
                    {
                        WriteLog("Storage entity set for conceptual entity set " + modelAssoc.ToEntitySet.Name + " not found in model, storage association not added for conceptual association " + modelAssoc.Name);
                    }
                    catch { }
                    return null;
                }

                MultiplicityTypeEnum fromMultiplicity = modelAssoc.FromMultiplicity;
                MultiplicityTypeEnum toMultiplicity = modelAssoc.ToMultiplicity;
                var keys = new List<Tuple<StoreMemberProperty, StoreMemberProperty>>();
                // Every conceptual key pair must resolve on the chosen tables. The from member is
                // the column mapped from key.Item1 for the association's from entity type, and
                // likewise for the to side. One miss ends the method with null.
                foreach (Tuple<ModelMemberProperty, ModelMemberProperty> key in modelAssoc.Keys)
                {
                    StoreMemberProperty fromMember = fromSet.EntityType.MemberProperties.FirstOrDefault(mem => mem.ModelMembers.Any(mm => mm == key.Item1 && mm.EntityType == modelAssoc.FromEntityType));
                    if (fromMember == null)
                    {
                        try
                        {
                            WriteLog("Association key member " + key.Item1.Name + " not found in " + fromSet.Name + " / " + fromSet.EntityType.Name);
                        }
                        catch { }
                        return null;
                    }
                    StoreMemberProperty toMember = toSet.EntityType.MemberProperties.FirstOrDefault(mem => mem.ModelMembers.Any(mm => mm == key.Item2 && mm.EntityType == modelAssoc.ToEntityType));
                    if (toMember == null)
                    {
                        try
                        {
                            WriteLog("Association key member " + key.Item2.Name + " not found in " + toSet.Name + " / " + toSet.EntityType.Name);
                        }
                        catch { }
                        return null;
                    }
                    keys.Add(new Tuple<StoreMemberProperty, StoreMemberProperty>(fromMember, toMember));
                }

                // With no conceptual keys the association is independent, and foreign key columns
                // are generated on the from table for each key of the to table.
                bool independentAssociation = false;
                if (!keys.Any())
                {
                    independentAssociation = true;
                    // A One or ZeroOrOne from end facing a One to end becomes Many, so One-to-One
                    // is stored as Many-to-One. Other combinations keep their multiplicities.
                    if (fromMultiplicity == MultiplicityTypeEnum.One || fromMultiplicity == MultiplicityTypeEnum.ZeroOrOne)
                    {
                        if (toMultiplicity == MultiplicityTypeEnum.One)
                            fromMultiplicity = MultiplicityTypeEnum.Many;
                    }
                    foreach (StoreMemberProperty keyMember in toSet.EntityType.MemberProperties.Where(k => k.IsKey))
                    {
                        // Columns are named toTable_key after the naming options: table Customer
                        // with key Id gives Customer_Id. The column is nullable only when the to
                        // end is ZeroOrOne. Length, precision and scale are copied only where they
                        // apply to the key.
                        string memberName = ApplyStoreNamingOptions(toSet.TableName + "_" + keyMember.Name);
                        StoreMemberProperty foreignKeyMember = fromSet.EntityType.GetOrCreateMember(memberName, keyMember.DataType);
                        foreignKeyMember.Nullable = toMultiplicity == MultiplicityTypeEnum.ZeroOrOne;
                        if (keyMember.MaxLengthApplies)
                            foreignKeyMember.MaxLength = keyMember.MaxLength;
                        if (keyMember.PrecisionScaleApplies)
                        {
                            foreignKeyMember.Precision = keyMember.Precision;
                            foreignKeyMember.Scale = keyMember.Scale;
                        }
                        keys.Add(new Tuple<StoreMemberProperty, StoreMemberProperty>(foreignKeyMember, keyMember));
                    }
                }

                storeAssoc = EDMXFile.StorageModel.AddAssociation(modelAssoc.Name, fromSet, toSet, fromType, toType, modelAssoc.FromRoleName, modelAssoc.ToRoleName, fromMultiplicity, toMultiplicity, keys);
                // Only independent associations get an association set mapping here, linking the
                // conceptual association to the generated columns.
                if (independentAssociation)
                    EDMXFile.CSMapping.AddAssociationMapping(modelAssoc.Name, modelAssoc, storeAssoc);

                try
                {
                    // The log lists the from columns and the to columns in key order, for example
                    // Orders (CustomerId) -> Customers (Id).
                    WriteLog("Added association " + storeAssoc.Name + " to storage model, " + fromSet.Name + " (" + string.Join(", ", keys.Select(k => k.Item1.Name)) + ") -> " + toSet.Name + " (" + string.Join(", ", keys.Select(k => k.Item2.Name)) + ")");
                }
                catch { }
                return storeAssoc;
            }
            catch (Exception ex)
            {
                // Any exception is reported and turns into null, the same result as a missing end.
                ReportError(ex);
                return null;
            }
        }

        /// <summary>
        /// Copies a conceptual member's facets onto a store column. The data type is set first, and
        /// the MaxLengthApplies and PrecisionScaleApplies checks are read after it. Collation and
        /// both descriptions are overwritten only by non-empty values, so existing store values
        /// survive empty ones. Nullability, key flag, store-generated pattern and default value are
        /// always overwritten.
        /// </summary>
        private void SetSMMemberProperties(StoreMemberProperty storeMember, ModelMemberProperty modelMember)
        {
            storeMember.DataType = modelMember.SSDLType;
            storeMember.Nullable = modelMember.Nullable;
            if (!string.IsNullOrEmpty(modelMember.Collation))
                storeMember.Collation = modelMember.Collation;
            if (storeMember.MaxLengthApplies)
            {
                storeMember.MaxLength = modelMember.MaxLength;
                storeMember.FixedLength = modelMember.FixedLength;
            }
            if (storeMember.PrecisionScaleApplies)
            {
                storeMember.Precision = modelMember.Precision;
                storeMember.Scale = modelMember.Scale;
            }
            storeMember.IsKey = modelMember.IsKey;
            storeMember.StoreGeneratedPattern = modelMember.StoreGeneratedPattern;
            storeMember.DefaultValue = modelMember.DefaultValue;
            if (!string.IsNullOrEmpty(modelMember.ShortDescription))
                storeMember.ShortDescription = modelMember.ShortDescription;
            if (!string.IsNullOrEmpty(modelMember.LongDescription))
                storeMember.LongDescription = modelMember.LongDescription;
        }

        /// <summary>
        /// The finally sits outside the catch, so the progress dialog is hidden and the wait cursor
        /// cleared when the update succeeds, fails, or ReportError itself throws.
        /// </summary>
        private void btnCSDLUpdateCSDL_Click(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    Application.UseWaitCursor = true;
                    ShowProgressDialog();
                    UpdateCSDLFromCSDL();
                    Recompare();
                }
                catch (Exception ex)
                {
                    ReportError(ex);
                }
            }
            finally
            {
                HideProgressDialog();
                Application.UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Brings the selected conceptual objects in line with the storage model. Entity sets and
        /// their members are handled first, then associations.
        /// </summary>
        private void UpdateCSDLFromCSDL()
        {
            // Each selected item holds a status, the selected object and a list of its selected
            // children, such as member properties or model/store member pairs.
            List<Tuple<ObjectStatusEnum, object, List<object>>> selected = GetSelectedCSDLObjects(tvwCSDL.Nodes, 0, string.Empty);

            // An item may be a set, a type or a set/type pair, and each form is resolved into both
            // a set and a type.
            foreach (var item in selected.Where(o => o.Item2 is ModelEntitySet || o.Item2 is ModelEntityType || o.Item2 is Tuple<ModelEntitySet, ModelEntityType>))
            {
                ModelEntitySet entitySet = null;
                ModelEntityType entityType = null;
                if (item.Item2 is ModelEntitySet)
                {
                    entitySet = (ModelEntitySet)item.Item2;
                    entityType = entitySet.EntityType;
                }
                else if (item.Item2 is ModelEntityType)
                {
                    entityType = (ModelEntityType)item.Item2;
                    entitySet = entityType.EntitySet;
                }
                else if (item.Item2 is Tuple<ModelEntitySet, ModelEntityType>)
                {
                    var pair = (Tuple<ModelEntitySet, ModelEntityType>)item.Item2;
                    entitySet = pair.Item1;
                    entityType = pair.Item2;
                }

                // An entity set with no store mapping is removed with its type and every
                // association starting or ending at it. ToList takes a copy, so the removals do
                // not alter the sequence being walked.
                if (entitySet.EntitySetMapping == null)
                {
                    entitySet.AssociationsFrom.ToList().ForEach(assoc => assoc.Remove());
                    entitySet.AssociationsTo.ToList().ForEach(assoc => assoc.Remove());
                    entitySet.Remove();
                    entityType.Remove();
                    try
                    {
                        WriteLog("Removed entity set " + entitySet.Name + " and entity type " + entityType.Name + " from conceptual model.");
                    }
                    catch { }
                    continue;
                }

                try
                {
                    WriteLog("Updated entity set " + entitySet.Name + " / entity type " + entityType.Name + " in the conceptual model.");
                }
                catch { }

                foreach (ModelMemberProperty member in item.Item3.OfType<ModelMemberProperty>())
                {
                    // A member that no longer maps to any store member is removed.
                    if (!member.StoreMembers.Any())
                    {
                        // Associations starting at this entity that use the member as a from key,
                        // and associations ending at it that use the member as a to key, are
                        // removed with it.
                        entitySet.AssociationsFrom.Where(a => a.Keys.Any(k => k.Item1 == member)).Concat(entitySet.AssociationsTo.Where(a => a.Keys.Any(k => k.Item2 == member))).Distinct().ToList().ForEach(assoc => assoc.Remove());
                        member.Remove();
                        try
                        {
                            WriteLog("  Removed member " + entityType.Name + "." + member.Name + " from conceptual model.");
                        }
                        catch { }
                        continue;
                    }
                    // Otherwise the member's facets are refreshed from the first store member it
                    // maps to.
                    SetCSMemberProperties(member, member.StoreMembers.FirstOrDefault());
                }

                // Explicit model/store pairs are refreshed from the paired store member rather
                // than the first mapped one.
                foreach (Tuple<ModelMemberProperty, StoreMemberProperty> memberPair in item.Item3.OfType<Tuple<ModelMemberProperty, StoreMemberProperty>>())
                {
                    SetCSMemberProperties(memberPair.Item1, memberPair.Item2);
                }
            }

            // Associations are matched to store associations by name, ignoring case. One without a
            // match is removed. Otherwise it is rebuilt from the store association, and the
            // returned set is the one named in the log.
            foreach (var item in selected.Where(o => o.Item2 is ModelAssociationSet))
            {
                ModelAssociationSet modelAssoc = (ModelAssociationSet)item.Item2;
                StoreAssociationSet storeAssoc = EDMXFile.StorageModel.AssociationSets.FirstOrDefault(aset => aset.Name.Equals(modelAssoc.Name, StringComparison.InvariantCultureIgnoreCase));
                if (storeAssoc == null)
                {
                    modelAssoc.Remove();
                    try
                    {
                        WriteLog("Removed association " + modelAssoc.Name + " from conceptual model.");
                    }
                    catch { }
                    continue;
                }
                modelAssoc = ReplaceModelAssociation(modelAssoc, storeAssoc);
                WriteLog("Replaced association " + modelAssoc.Name + " in the conceptual model.");
            }
        }
    }
}
