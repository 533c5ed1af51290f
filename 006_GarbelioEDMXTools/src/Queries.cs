using System;
using System.Collections.Generic;
using System.Linq;

namespace GarbelioEDMXTools
{
    /// <summary>
    /// What in the conceptual model is not mapped to, or differs from, the storage model. The ignore lists
    /// hold FullNames, matched ignoring case.
    /// </summary>
    public class ConceptualModelQueries
    {
        private readonly ConceptualModel _model;

        internal ConceptualModelQueries(ConceptualModel model)
        {
            _model = model;
        }

        /// <summary>
        /// Entity sets without a mapping fragment.
        /// </summary>
        public IEnumerable<ModelEntitySet> GetUnmappedEntitySets()
        {
            return _model.EntitySets.Where(s => s.EntitySetMapping == null || !s.EntitySetMapping.StoreEntitySets.Any()).ToList();
        }

        /// <summary>
        /// Derived types that no EntityTypeMapping names.
        /// </summary>
        public IEnumerable<ModelEntityType> GetUnmappedEntitySubTypes(IEnumerable<string> ignoreEntitySets, IEnumerable<string> ignoreEntityTypes)
        {
            ModelIndex index = _model.Index;
            return _model.EntityTypes.Where(t => t.HasBaseType && !index.MappedTypes.Contains(t)
                && !IsIgnored(t, ignoreEntitySets, ignoreEntityTypes)).ToList();
        }

        /// <summary>
        /// Declared members, of types in sets not ignored, that are mapped to no column.
        /// </summary>
        public IEnumerable<ModelMemberProperty> GetUnmappedScalarMembers(IEnumerable<string> ignoreEntitySets, IEnumerable<string> ignoreEntityTypes, IEnumerable<string> ignoreMembers)
        {
            return (from t in _model.EntityTypes
                    where !IsIgnored(t, ignoreEntitySets, ignoreEntityTypes)
                    from m in t.OwnMembers
                    where !m.StoreMembers.Any() && !XmlHelper.IsIgnored(ignoreMembers, m.FullName)
                    select m).ToList();
        }

        /// <summary>
        /// Mapped members with the columns that differ from them under the enabled checks.
        /// </summary>
        public IEnumerable<Tuple<ModelMemberProperty, IEnumerable<StoreMemberProperty>>> GetChangedScalarMembers(IEnumerable<string> ignoreEntitySets,
            IEnumerable<string> ignoreEntityTypes, IEnumerable<string> ignoreMembers,
            bool memberType, bool keyMembership, bool storeGeneratedPattern, bool defaultValue, bool collation)
        {
            List<Tuple<ModelMemberProperty, IEnumerable<StoreMemberProperty>>> result = new List<Tuple<ModelMemberProperty, IEnumerable<StoreMemberProperty>>>();
            foreach (ModelEntityType type in _model.EntityTypes.Where(t => !IsIgnored(t, ignoreEntitySets, ignoreEntityTypes)))
            {
                foreach (ModelMemberProperty member in type.OwnMembers.Where(m => !XmlHelper.IsIgnored(ignoreMembers, m.FullName)))
                {
                    List<StoreMemberProperty> changed = member.StoreMembers
                        .Where(c => MemberComparer.Differs(member, c, memberType, keyMembership, storeGeneratedPattern, defaultValue, collation)).ToList();
                    if (changed.Any())
                    {
                        result.Add(new Tuple<ModelMemberProperty, IEnumerable<StoreMemberProperty>>(member, changed));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Associations with neither a storage association of the same name nor an association set mapping.
        /// </summary>
        public IEnumerable<ModelAssociationSet> GetMissingAssociations(IEnumerable<string> ignoreEntitySets, IEnumerable<string> ignoreAssociations)
        {
            List<AssociationSetMapping> mappings = _model.File.CSMapping.AssociationSetMappings.ToList();
            return _model.AssociationSets.Where(a => !IsIgnored(a, ignoreEntitySets, ignoreAssociations)
                && a.StoreAssociationSet == null && !mappings.Any(m => XmlHelper.NameEquals(m.Name, a.Name))).ToList();
        }

        /// <summary>
        /// Associations whose key members are not mapped, pair by pair, to the columns of the storage
        /// association of the same name.
        /// </summary>
        public IEnumerable<ModelAssociationSet> GetChangedAssociations(IEnumerable<string> ignoreEntitySets, IEnumerable<string> ignoreAssociations)
        {
            return _model.AssociationSets.Where(a => !IsIgnored(a, ignoreEntitySets, ignoreAssociations)
                && a.StoreAssociationSet != null && MemberComparer.KeysDiffer(a.Keys.ToList(), a.StoreAssociationSet.Keys.ToList())).ToList();
        }

        private static bool IsIgnored(ModelEntityType type, IEnumerable<string> ignoreEntitySets, IEnumerable<string> ignoreEntityTypes)
        {
            ModelEntitySet set = type.EntitySet;
            return set == null || XmlHelper.IsIgnored(ignoreEntitySets, set.FullName) || XmlHelper.IsIgnored(ignoreEntityTypes, type.FullName);
        }

        private static bool IsIgnored(ModelAssociationSet association, IEnumerable<string> ignoreEntitySets, IEnumerable<string> ignoreAssociations)
        {
            ModelEntitySet from = association.FromEntitySet;
            ModelEntitySet to = association.ToEntitySet;
            return XmlHelper.IsIgnored(ignoreAssociations, association.FullName)
                || (from != null && XmlHelper.IsIgnored(ignoreEntitySets, from.FullName))
                || (to != null && XmlHelper.IsIgnored(ignoreEntitySets, to.FullName));
        }
    }

    /// <summary>
    /// What in the storage model is not mapped to, or differs from, the conceptual model.
    /// </summary>
    public class StorageModelQueries
    {
        private readonly StorageModel _model;

        internal StorageModelQueries(StorageModel model)
        {
            _model = model;
        }

        /// <summary>
        /// Store sets used by no mapping fragment and no association set mapping.
        /// </summary>
        public IEnumerable<StoreEntitySet> GetUnmappedEntitySets(IEnumerable<string> ignoreEntitySets)
        {
            ModelIndex index = _model.Index;
            return _model.EntitySets.Where(s => !s.EntitySetMappings.Any() && !index.AssociationMappedSets.Contains(s)
                && !XmlHelper.IsIgnored(ignoreEntitySets, s.FullName)).ToList();
        }

        /// <summary>
        /// Columns mapped to no member and used by no condition or association set mapping.
        /// </summary>
        public IEnumerable<StoreMemberProperty> GetUnmappedScalarMembers(IEnumerable<string> ignoreEntitySets, IEnumerable<string> ignoreEntityTypes, IEnumerable<string> ignoreMembers)
        {
            ModelIndex index = _model.Index;
            return (from s in _model.EntitySets
                    where !XmlHelper.IsIgnored(ignoreEntitySets, s.FullName)
                    let t = s.EntityType
                    where t != null && !XmlHelper.IsIgnored(ignoreEntityTypes, t.FullName)
                    from c in t.MemberProperties
                    where !c.ModelMembers.Any() && !index.OtherwiseMappedColumns.Contains(c) && !XmlHelper.IsIgnored(ignoreMembers, c.FullName)
                    select c).ToList();
        }

        /// <summary>
        /// Mapped columns with the members that differ from them under the enabled checks.
        /// </summary>
        public IEnumerable<Tuple<StoreMemberProperty, IEnumerable<ModelMemberProperty>>> GetChangedScalarMembers(IEnumerable<string> ignoreEntitySets,
            IEnumerable<string> ignoreEntityTypes, IEnumerable<string> ignoreMembers,
            bool memberType, bool keyMembership, bool storeGeneratedPattern, bool defaultValue, bool collation)
        {
            List<Tuple<StoreMemberProperty, IEnumerable<ModelMemberProperty>>> result = new List<Tuple<StoreMemberProperty, IEnumerable<ModelMemberProperty>>>();
            foreach (StoreEntitySet set in _model.EntitySets.Where(s => !XmlHelper.IsIgnored(ignoreEntitySets, s.FullName)))
            {
                StoreEntityType type = set.EntityType;
                if (type == null || XmlHelper.IsIgnored(ignoreEntityTypes, type.FullName))
                {
                    continue;
                }
                foreach (StoreMemberProperty column in type.MemberProperties.Where(c => !XmlHelper.IsIgnored(ignoreMembers, c.FullName)))
                {
                    List<ModelMemberProperty> changed = column.ModelMembers
                        .Where(m => MemberComparer.Differs(m, column, memberType, keyMembership, storeGeneratedPattern, defaultValue, collation)).ToList();
                    if (changed.Any())
                    {
                        result.Add(new Tuple<StoreMemberProperty, IEnumerable<ModelMemberProperty>>(column, changed));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Foreign keys with no conceptual association of the same name, unless an association set mapping
        /// maps their columns (junction tables, independent associations).
        /// </summary>
        public IEnumerable<StoreAssociationSet> GetMissingAssociations(IEnumerable<string> ignoreEntitySets, IEnumerable<string> ignoreAssociations)
        {
            ModelIndex index = _model.Index;
            return _model.AssociationSets.Where(a => !IsIgnored(a, ignoreEntitySets, ignoreAssociations)
                && a.ModelAssociationSet == null && !IsMappedByAssociationSetMapping(a, index) && !IsInheritanceLink(a)).ToList();
        }

        /// <summary>
        /// The foreign key from a subtype's table to its base type's table (table per type) is the
        /// inheritance itself, not an association.
        /// </summary>
        private static bool IsInheritanceLink(StoreAssociationSet association)
        {
            StoreEntitySet from = association.FromEntitySet;
            StoreEntitySet to = association.ToEntitySet;
            if (from == null || to == null)
            {
                return false;
            }
            foreach (EntitySetMapping mapping in from.EntitySetMappings)
            {
                ModelEntityType type = mapping.EntityTypeFor(from);
                if (type != null && type.BaseTypes.Any(b => mapping.StoreEntitySetsFor(b).Contains(to)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Foreign keys whose columns are not mapped, pair by pair, to the key members of the conceptual
        /// association of the same name.
        /// </summary>
        public IEnumerable<StoreAssociationSet> GetChangedAssociations(IEnumerable<string> ignoreEntitySets, IEnumerable<string> ignoreAssociations)
        {
            return _model.AssociationSets.Where(a => !IsIgnored(a, ignoreEntitySets, ignoreAssociations)
                && a.ModelAssociationSet != null && MemberComparer.KeysDiffer(a.ModelAssociationSet.Keys.ToList(), a.Keys.ToList())).ToList();
        }

        private static bool IsMappedByAssociationSetMapping(StoreAssociationSet association, ModelIndex index)
        {
            List<Tuple<StoreMemberProperty, StoreMemberProperty>> keys = association.Keys.ToList();
            return association.FromEntitySet != null && index.AssociationMappedSets.Contains(association.FromEntitySet)
                && keys.Any() && keys.All(k => k.Item1 != null && index.OtherwiseMappedColumns.Contains(k.Item1));
        }

        private static bool IsIgnored(StoreAssociationSet association, IEnumerable<string> ignoreEntitySets, IEnumerable<string> ignoreAssociations)
        {
            StoreEntitySet from = association.FromEntitySet;
            StoreEntitySet to = association.ToEntitySet;
            return XmlHelper.IsIgnored(ignoreAssociations, association.FullName)
                || (from != null && XmlHelper.IsIgnored(ignoreEntitySets, from.FullName))
                || (to != null && XmlHelper.IsIgnored(ignoreEntitySets, to.FullName));
        }
    }

    /// <summary>
    /// The one comparison of a member with a column, used in both directions.
    /// </summary>
    internal static class MemberComparer
    {
        public static bool Differs(ModelMemberProperty member, StoreMemberProperty column,
            bool memberType, bool keyMembership, bool storeGeneratedPattern, bool defaultValue, bool collation)
        {
            if (memberType && TypeDiffers(member, column))
            {
                return true;
            }
            if (keyMembership && member.EntityType != null && member.IsKey != column.IsKey)
            {
                return true;
            }
            if (storeGeneratedPattern && member.StoreGeneratedPattern != column.StoreGeneratedPattern && IsDeclaringTable(member, column))
            {
                return true;
            }
            if (defaultValue && (member.DefaultValue ?? String.Empty) != (column.DefaultValue ?? String.Empty))
            {
                return true;
            }
            if (collation && !XmlHelper.NameEquals(member.Collation ?? String.Empty, column.Collation ?? String.Empty))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// False for the table of a subtype that repeats an inherited key (table per type): the key is
        /// generated in the base type's table only.
        /// </summary>
        private static bool IsDeclaringTable(ModelMemberProperty member, StoreMemberProperty column)
        {
            ModelEntitySet set = member.EntityType == null ? null : member.EntityType.EntitySet;
            EntitySetMapping mapping = set == null ? null : set.EntitySetMapping;
            return mapping == null || column.EntityType == null || mapping.StoreEntitySetsFor(member.EntityType).Contains(column.EntityType.EntitySet);
        }

        private static bool TypeDiffers(ModelMemberProperty member, StoreMemberProperty column)
        {
            CSDLType csdlType = column.CSDLType;
            if (csdlType.CLRTypeName != member.TypeName || member.Nullable != column.Nullable)
            {
                return true;
            }
            if (column.MaxLengthApplies && member.MaxLength != column.MaxLength)
            {
                return true;
            }
            if (member.TypeName == "String" && member.IsUnicode != csdlType.IsUnicode)
            {
                return true;
            }
            if (column.PrecisionScaleApplies && (member.Precision != column.Precision || member.Scale != column.Scale))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the model key pairs, mapped to their columns, are not the store key pairs in order.
        /// Associations without key pairs (independent, many-to-many) are not compared.
        /// </summary>
        public static bool KeysDiffer(List<Tuple<ModelMemberProperty, ModelMemberProperty>> modelKeys, List<Tuple<StoreMemberProperty, StoreMemberProperty>> storeKeys)
        {
            if (!modelKeys.Any())
            {
                return false;
            }
            if (modelKeys.Count != storeKeys.Count)
            {
                return true;
            }
            for (int i = 0; i < modelKeys.Count; i++)
            {
                if (!Maps(modelKeys[i].Item1, storeKeys[i].Item1) || !Maps(modelKeys[i].Item2, storeKeys[i].Item2))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool Maps(ModelMemberProperty member, StoreMemberProperty column)
        {
            return member != null && column != null && member.StoreMembers.Contains(column);
        }
    }
}
