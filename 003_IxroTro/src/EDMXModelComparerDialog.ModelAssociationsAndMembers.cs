using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace IxroTro
{
    internal partial class EDMXModelComparerDialog : Form
    {
        /// <summary>
        /// Treats a store entity set whose AssociationsFrom holds at least two distinct association
        /// sets as a many-to-many link table, using the first and last of them as the two ends.
        /// With more than two, the middle ones are ignored. With fewer than two, or when first and
        /// last are the same object, nothing is added.
        /// </summary>
        private void AddCSManyToMany(GarbelioEDMXTools.StoreEntitySet storeEntitySet)
        {
            try
            {
                GarbelioEDMXTools.StoreAssociationSet fromAssociationSet = storeEntitySet.AssociationsFrom.FirstOrDefault();
                GarbelioEDMXTools.StoreAssociationSet toAssociationSet = storeEntitySet.AssociationsFrom.LastOrDefault();
                // The inequality check stops a table with a single outgoing association from being
                // linked to itself as both ends.
                if (fromAssociationSet != null && toAssociationSet != null && fromAssociationSet != toAssociationSet)
                {
                    // pick up navigation properties
                    foreach (GarbelioEDMXTools.EntitySetMapping fromMapping in fromAssociationSet.ToEntitySet.EntitySetMappings)
                    {
                        GarbelioEDMXTools.ModelEntitySet fromModelEntitySet = fromMapping.ModelEntitySet;
                        // that mapping may apply to a fragment with a completely different store-side table, must check for NULL
                        GarbelioEDMXTools.ModelEntityType fromModelEntityType = null;
                        if (fromModelEntitySet != null)
                        {
                            // The entity type is looked up only when a model entity set exists.
                            // When either end yields no type, that pairing is skipped rather than
                            // failing.
                            fromModelEntityType = fromMapping.EntityTypeFor(fromAssociationSet.ToEntitySet);
                        }
                        if (fromModelEntityType != null)
                        {
                            // Every usable mapping on the from side is paired with every usable
                            // mapping on the to side, so an entity set mapped to several model
                            // types can add one association per pairing.
                            foreach (GarbelioEDMXTools.EntitySetMapping toMapping in toAssociationSet.ToEntitySet.EntitySetMappings)
                            {
                                GarbelioEDMXTools.ModelEntitySet toModelEntitySet = toMapping.ModelEntitySet;
                                GarbelioEDMXTools.ModelEntityType toModelEntityType = null;
                                if (toModelEntitySet != null)
                                {
                                    toModelEntityType = toMapping.EntityTypeFor(toAssociationSet.ToEntitySet);
                                }
                                if (toModelEntityType != null)
                                {
                                    // the navigation property name starts out the same as the entity set name for the association name
                                    // if it is already taken in the user-model, still, (this happens because we used the
                                    // EntitySet and not the EntityType name to name the property, so they may collide with an existing
                                    // property by the same name, which is common if the user changed entityset naming rules after
                                    // the initial framework creation) ... we have to make it different anyway
                                    string assocName = NameTools.MemberName(storeEntitySet.Name, _namePreferences.EntitySetPrefs, BrinoTia.NameContextEnum.Association);
                                    // Suffixes are counted from 1 onto the base name, not onto the
                                    // last attempt. If "Orders" is taken, the candidates are
                                    // "Orders1", "Orders2" and so on. The comparison ignores case,
                                    // so "orders" also counts as a clash.
                                    int x = 1;
                                    while (EDMXFile.ConceptualModel.AssociationSets.Any(aset => aset.Name.Equals(assocName, StringComparison.InvariantCultureIgnoreCase)))
                                    {
                                        assocName = NameTools.MemberName(storeEntitySet.Name, _namePreferences.EntitySetPrefs, BrinoTia.NameContextEnum.Association) + x.ToString();
                                        ++x;
                                    }
                                    // define default navigation property names, compute them, finesse them until they are unique to the model classes on either end
                                    string fromNavigationProperty = toModelEntitySet.Name;
                                    x = 1;
                                    while (fromModelEntityType.MemberProperties.Any(mp => mp.Name.Equals(fromNavigationProperty, StringComparison.InvariantCultureIgnoreCase))
                                        || fromModelEntityType.NavigationProperties.Any(np => np.Name.Equals(fromNavigationProperty, StringComparison.InvariantCultureIgnoreCase))
                                        || fromModelEntityType.Name.Equals(fromNavigationProperty, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        fromNavigationProperty = toModelEntitySet.Name + x.ToString(); // must do it again since that Name can change, can call it whatever as long as it is not a clash with anything else
                                        ++x;
                                    }
                                    // Each end is checked against its own type, and in a
                                    // self-referencing pairing the to name is also kept apart
                                    // from the from name.
                                    string toNavigationProperty = fromModelEntitySet.Name;
                                    x = 1;
                                    while (toModelEntityType.MemberProperties.Any(mp => mp.Name.Equals(toNavigationProperty, StringComparison.InvariantCultureIgnoreCase))
                                        || toModelEntityType.NavigationProperties.Any(np => np.Name.Equals(toNavigationProperty, StringComparison.InvariantCultureIgnoreCase))
                                        || toModelEntityType.Name.Equals(toNavigationProperty, StringComparison.InvariantCultureIgnoreCase)
                                        || (toModelEntityType == fromModelEntityType && toNavigationProperty.Equals(fromNavigationProperty, StringComparison.InvariantCultureIgnoreCase)))
                                    {
                                        toNavigationProperty = fromModelEntitySet.Name + x.ToString();  // must do it again since that Name can change, can call it whatever as long as it is not a clash with anything else
                                        ++x;
                                    }
                                    // Both multiplicities are many and no key pairs are passed,
                                    // because the link table itself carries the keys. The store
                                    // association sets are tied in through the mapping added next.
                                    GarbelioEDMXTools.ModelAssociationSet modelAssoc = EDMXFile.ConceptualModel.AddAssociation(assocName,
                                        fromModelEntitySet, toModelEntitySet, fromModelEntityType, toModelEntityType, GarbelioEDMXTools.MultiplicityTypeEnum.many, GarbelioEDMXTools.MultiplicityTypeEnum.many, fromNavigationProperty, toNavigationProperty, null);
                                    // The mapping must use modelAssoc.Name as returned, since
                                    // AddAssociation produced the set that the mapping refers to.
                                    EDMXFile.CSMapping.AddAssociationMapping(modelAssoc.Name, modelAssoc, storeEntitySet, fromAssociationSet, toAssociationSet);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error here is reported and logged, and the dialog carries on. Associations
                // added before the failure are kept.
                this.ReportError(ex);
                this.WriteLog("Failed to add many-to-many CSDL association for entity " + storeEntitySet.Name + " to the model due to an unexpected error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns the new conceptual association, or null when an end, a model set or a key member
        /// cannot be resolved. Null is also returned when an exception is reported.
        /// </summary>
        private GarbelioEDMXTools.ModelAssociationSet AddModelAssociation(GarbelioEDMXTools.StoreAssociationSet storeAssoc)
        {
            try
            {
                // sort out the two ends of the association
                GarbelioEDMXTools.EntitySetMapping fromMapping = storeAssoc.FromEntitySet.EntitySetMappings.FirstOrDefault(es => es.MemberMappings.Any(mm => mm.Item1 == storeAssoc.Keys.FirstOrDefault().Item1));
                if (fromMapping != null)
                {
                    GarbelioEDMXTools.ModelEntitySet fromModelSet = fromMapping.ModelEntitySet;
                    // The entity type is looked up before the null check on the model set below.
                    // The checks below guard only the set, not the type.
                    GarbelioEDMXTools.ModelEntityType fromModelEntityType = fromMapping.EntityTypeFor(storeAssoc.FromEntitySet);

                    GarbelioEDMXTools.EntitySetMapping toMapping = storeAssoc.ToEntitySet.EntitySetMappings.FirstOrDefault(es => es.MemberMappings.Any(mm => mm.Item1 == storeAssoc.Keys.FirstOrDefault().Item2));
                    if (toMapping != null)
                    {
                        GarbelioEDMXTools.ModelEntitySet toModelSet = toMapping.ModelEntitySet;
                        GarbelioEDMXTools.ModelEntityType toModelEntityType = toMapping.EntityTypeFor(storeAssoc.ToEntitySet);

                        if (fromModelSet == null)
                        {
                            try
                            {
                                this.WriteLog("Model entity set for store entity set " + storeAssoc.FromEntitySet.Name + " not found in model, association " + storeAssoc.Name + " not added to the conceptual model.");
                            }
                            catch
                            {
                            }
                            return null;
                        }

                        if (toModelSet == null)
                        {
                            try
                            {
                                this.WriteLog("Model entity set for store entity set " + storeAssoc.ToEntitySet.Name + " not found in model, association " + storeAssoc.Name + " not added to the conceptual model.");
                            }
                            catch
                            {
                            }
                            return null;
                        }

                        // Every store key pair must map to model members on both ends, found
                        // through StoreMembers. One missing member abandons the whole association,
                        // so no association is ever created with partial keys.
                        List<Tuple<GarbelioEDMXTools.ModelMemberProperty, GarbelioEDMXTools.ModelMemberProperty>> associationKeys = new List<Tuple<GarbelioEDMXTools.ModelMemberProperty, GarbelioEDMXTools.ModelMemberProperty>>();
                        foreach (Tuple<GarbelioEDMXTools.StoreMemberProperty, GarbelioEDMXTools.StoreMemberProperty> key in storeAssoc.Keys)
                        {
                            GarbelioEDMXTools.ModelMemberProperty fromModelMember = fromModelEntityType.MemberProperties.FirstOrDefault(mem => mem.StoreMembers.Any(sm => sm == key.Item1));
                            if (fromModelMember == null)
                            {
                                // Logging is wrapped so that a failure while writing the log
                                // cannot hide the null result.
                                try
                                {
                                    this.WriteLog("Association key member " + key.Item1.Name + " not found in " + fromModelEntityType.Name);
                                }
                                catch
                                {
                                }
                                return null;
                            }
                            GarbelioEDMXTools.ModelMemberProperty toModelMember = toModelEntityType.MemberProperties.FirstOrDefault(mem => mem.StoreMembers.Any(sm => sm == key.Item2));
                            if (toModelMember == null)
                            {
                                try
                                {
                                    this.WriteLog("Association key member " + key.Item2.Name + " not found in " + toModelEntityType.Name);
                                }
                                catch
                                {
                                }
                                return null;
                            }
                            associationKeys.Add(new Tuple<GarbelioEDMXTools.ModelMemberProperty, GarbelioEDMXTools.ModelMemberProperty>(fromModelMember, toModelMember));
                        }

                        GarbelioEDMXTools.MultiplicityTypeEnum fromMultiplicity = storeAssoc.FromMultiplicity;
                        GarbelioEDMXTools.MultiplicityTypeEnum toMultiplicity = storeAssoc.ToMultiplicity;

                        // fix navigation property names to be reasonable for the way the object model works, then add the reference in both directions
                        // where the navigation property does not clash with the name of an already-existing entity type (or anything else we
                        // are sharing a model namespace with)
                        string associationName = storeAssoc.Name.Replace(" ", "_");
                        int x = 1;
                        // it is very unlikely the association name is going to clash, because we are using SSDL column names in part of the association name
                        // but if it does, just append "_1" to the association name, or whatever minimally advances it until it no longer clashes (does not look pretty, but who will see it? except in XML code bloat)
                        while (EDMXFile.ConceptualModel.AssociationSets.Any(assoc => assoc.Name.Equals(associationName, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            associationName = storeAssoc.Name.Replace(" ", "_") + "_" + x.ToString();
                            ++x;
                        }
                        // a navigation property whose target end is many uses an EntitySet name, otherwise an EntityType name
                        string fromNavigationProperty = NameTools.MemberName(toModelEntityType.Name, (toMultiplicity == GarbelioEDMXTools.MultiplicityTypeEnum.many) ? _namePreferences.EntitySetPrefs : _namePreferences.EntityTypePrefs, BrinoTia.NameContextEnum.NavigationProperty);
                        x = 1;
                        while (fromModelEntityType.MemberProperties.Any(mp => mp.Name.Equals(fromNavigationProperty, StringComparison.InvariantCultureIgnoreCase))
                            || fromModelEntityType.NavigationProperties.Any(np => np.Name.Equals(fromNavigationProperty, StringComparison.InvariantCultureIgnoreCase))
                            || fromModelEntityType.Name.Equals(fromNavigationProperty, StringComparison.InvariantCultureIgnoreCase))
                        {
                            fromNavigationProperty = NameTools.MemberName(toModelEntityType.Name, (toMultiplicity == GarbelioEDMXTools.MultiplicityTypeEnum.many) ? _namePreferences.EntitySetPrefs : _namePreferences.EntityTypePrefs, BrinoTia.NameContextEnum.NavigationProperty) + x.ToString(); // must do it again since that Name can change, can call it whatever as long as it is not a clash with anything else
                            ++x;
                        }
                        string toNavigationProperty = NameTools.MemberName(fromModelEntityType.Name, (fromMultiplicity == GarbelioEDMXTools.MultiplicityTypeEnum.many) ? _namePreferences.EntitySetPrefs : _namePreferences.EntityTypePrefs, BrinoTia.NameContextEnum.NavigationProperty);
                        x = 1;
                        while (toModelEntityType.MemberProperties.Any(mp => mp.Name.Equals(toNavigationProperty, StringComparison.InvariantCultureIgnoreCase))
                            || toModelEntityType.NavigationProperties.Any(np => np.Name.Equals(toNavigationProperty, StringComparison.InvariantCultureIgnoreCase))
                            || toModelEntityType.Name.Equals(toNavigationProperty, StringComparison.InvariantCultureIgnoreCase)
                            || toNavigationProperty.Equals(fromNavigationProperty, StringComparison.InvariantCultureIgnoreCase))
                        {
                            toNavigationProperty = NameTools.MemberName(fromModelEntityType.Name, (fromMultiplicity == GarbelioEDMXTools.MultiplicityTypeEnum.many) ? _namePreferences.EntitySetPrefs : _namePreferences.EntityTypePrefs, BrinoTia.NameContextEnum.NavigationProperty) + x.ToString(); // must do it again since that Name can change, can call it whatever as long as it is not a clash with anything else
                            ++x;
                        }

                        // Multiplicities are copied from the store association unchanged.
                        return EDMXFile.ConceptualModel.AddAssociation(associationName, fromModelSet, toModelSet, fromModelEntityType, toModelEntityType,
                            fromMultiplicity, toMultiplicity, fromNavigationProperty, toNavigationProperty,
                            associationKeys);
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                this.ReportError(ex);
                return null;
            }
        }

        private GarbelioEDMXTools.ModelMemberProperty AddModelMember(GarbelioEDMXTools.ModelEntityType modelEntityType, GarbelioEDMXTools.StoreMemberProperty storeMember)
        {
            try
            {
                // The property name comes from the store column through the property naming
                // preferences. It is then suffixed 1, 2 and so on until it clashes neither with an
                // existing member nor with the type name, ignoring case. Navigation properties are
                // not checked here.
                string modelMemberName = NameTools.MemberName(storeMember.Name, _namePreferences.PropertyPrefs, BrinoTia.NameContextEnum.Property);
                int x = 1;
                while (modelEntityType.MemberProperties.Any(mp => mp.Name.Equals(modelMemberName, StringComparison.InvariantCultureIgnoreCase)) || modelEntityType.Name.Equals(modelMemberName, StringComparison.InvariantCultureIgnoreCase))
                {
                    modelMemberName = NameTools.MemberName(storeMember.Name, _namePreferences.PropertyPrefs, BrinoTia.NameContextEnum.Property) + x.ToString();
                    ++x;
                } 
                // Because the name was made unique above, GetOrCreateMember is expected to create
                // the member rather than return an existing one.
                GarbelioEDMXTools.ModelMemberProperty modelMember = modelEntityType.GetOrCreateMember(modelMemberName);
                // Facets are copied after creation, so a failure here leaves the named member on
                // the type. The member is left in place and null is returned.
                SetCSMemberProperties(modelMember, storeMember);
                return modelMember;
            }
            catch (Exception ex)
            {
                this.ReportError(ex);
                try
                {
                    this.WriteLog("Failed to add model member property corresponding to store member " + storeMember.Name + " to the conceptual model entity type " + modelEntityType.Name + " due to an unexpected error: " + ex.ToString());
                }
                catch
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Copies type, nullability and facets from the store column onto the conceptual member.
        /// Length and precision facets are written only where the store says they apply, so
        /// existing values survive otherwise.
        /// </summary>
        private void SetCSMemberProperties(GarbelioEDMXTools.ModelMemberProperty modelMember, GarbelioEDMXTools.StoreMemberProperty storeMember)
        {
            modelMember.TypeName = storeMember.CSDLType.CLRTypeName;
            modelMember.Nullable = storeMember.Nullable;
            // IsKey is set only for members that do not belong to a complex type.
            if (modelMember.ModelComplexType == null)
            {
                modelMember.IsKey = storeMember.IsKey;
            }
            modelMember.Collation = storeMember.Collation;
            modelMember.DefaultValue = storeMember.DefaultValue;
            if (storeMember.MaxLengthApplies)
            {
                modelMember.MaxLength = storeMember.MaxLength;
                modelMember.FixedLength = storeMember.FixedLength;
            }
            modelMember.IsUnicode = storeMember.CSDLType.IsUnicode;
            if (storeMember.PrecisionScaleApplies)
            {
                modelMember.Precision = storeMember.Precision;
                modelMember.Scale = storeMember.Scale;
            }
            modelMember.StoreGeneratedPattern = storeMember.StoreGeneratedPattern;
            // Descriptions are copied only when the store has text, so an empty store description
            // never wipes out one written in the model.
            if (!String.IsNullOrEmpty(storeMember.ShortDescription))
            {
                modelMember.ShortDescription = storeMember.ShortDescription;
            }
            if (!String.IsNullOrEmpty(storeMember.LongDescription))
            {
                modelMember.LongDescription = storeMember.LongDescription;
            }
        }

        private void btnCSDLUpdateSSDL_Click(object sender, EventArgs e)
        {
            try
            {
                // The wait cursor and progress dialog are undone in finally, so they are cleared
                // even when the update or the compare throws.
                Application.UseWaitCursor = true;
                ShowProgressDialog();
                UpdateSSDLFromCSDL();
                // The comparison is run again after the SSDL update, so the dialog shows the state
                // after the change. When the update throws, the comparison is skipped.
                Recompare();
            }
            catch (Exception ex)
            {
                this.ReportError(ex);
            }
            finally
            {
                this.HideProgressDialog();
                Application.UseWaitCursor = false;
            }
        }
    }
}
