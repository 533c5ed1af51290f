using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GarbelioEDMXTools
{
    /// <summary>
    /// The conceptual to storage mapping: edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping.
    /// </summary>
    public class CSMapping : EDMXElement
    {
        internal CSMapping(EDMXFile file, XmlElement containerMapping)
            : base(file, containerMapping)
        {
        }

        public override string FullName
        {
            get { return Element.GetAttribute("CdmEntityContainer"); }
        }

        public IEnumerable<AssociationSetMapping> AssociationSetMappings
        {
            get { return Index.AssociationSetMappings; }
        }

        /// <summary>
        /// Removes every entity set, association set and function import mapping.
        /// </summary>
        public void Clear()
        {
            foreach (XmlElement child in XmlHelper.Children(Element, null, Element.NamespaceURI).ToList())
            {
                Element.RemoveChild(child);
            }
            File.Changed();
        }

        public EntitySetMapping AddMapping(ModelEntitySet modelEntitySet, StoreEntitySet storeEntitySet)
        {
            return AddMapping(modelEntitySet, new[] { storeEntitySet });
        }

        /// <summary>
        /// Adds an EntitySetMapping with an IsTypeOf EntityTypeMapping of the set's type and one empty
        /// MappingFragment per store set.
        /// </summary>
        public EntitySetMapping AddMapping(ModelEntitySet modelEntitySet, IEnumerable<StoreEntitySet> storeEntitySets)
        {
            XmlElement mapping = File.CreateElement("EntitySetMapping", Element.NamespaceURI);
            mapping.SetAttribute("Name", modelEntitySet.Name);
            XmlHelper.InsertAfterLast(Element, mapping, "EntitySetMapping");
            EntitySetMapping result = File.Wrap(mapping, e => new EntitySetMapping(File, e));
            ModelEntityType type = modelEntitySet.EntityType;
            if (type != null)
            {
                foreach (StoreEntitySet storeEntitySet in storeEntitySets)
                {
                    result.GetOrCreateFragment(type, storeEntitySet);
                }
            }
            File.Changed();
            return result;
        }

        /// <summary>
        /// Maps a many-to-many association onto a junction table: each EndProperty maps the end type's key
        /// members onto the junction columns of the store association to that end's table.
        /// </summary>
        public AssociationSetMapping AddAssociationMapping(string name, ModelAssociationSet modelAssociationSet, StoreEntitySet junction,
            StoreAssociationSet fromAssociation, StoreAssociationSet toAssociation)
        {
            XmlElement mapping = CreateAssociationSetMapping(name, modelAssociationSet, junction);
            AddEndProperty(mapping, modelAssociationSet.FromRoleName, fromAssociation.Keys, modelAssociationSet.FromEntityType);
            AddEndProperty(mapping, modelAssociationSet.ToRoleName, toAssociation.Keys, modelAssociationSet.ToEntityType);
            File.Changed();
            return File.Wrap(mapping, e => new AssociationSetMapping(File, e));
        }

        /// <summary>
        /// Maps an independent association onto the foreign key table (the From set of the store association).
        /// </summary>
        public AssociationSetMapping AddAssociationMapping(string name, ModelAssociationSet modelAssociationSet, StoreAssociationSet storeAssociationSet)
        {
            StoreEntitySet fkTable = storeAssociationSet.FromEntitySet;
            XmlElement mapping = CreateAssociationSetMapping(name, modelAssociationSet, fkTable);
            ModelEntityType fromType = modelAssociationSet.FromEntityType;
            List<Tuple<StoreMemberProperty, StoreMemberProperty>> fromKeys = new List<Tuple<StoreMemberProperty, StoreMemberProperty>>();
            if (fromType != null)
            {
                foreach (ModelMemberProperty key in fromType.MemberProperties.Where(m => m.IsKey))
                {
                    StoreMemberProperty column = key.StoreMembers.FirstOrDefault(c => c.EntityType == fkTable.EntityType) ?? key.StoreMembers.FirstOrDefault();
                    if (column != null)
                    {
                        fromKeys.Add(new Tuple<StoreMemberProperty, StoreMemberProperty>(column, column));
                    }
                }
            }
            AddEndProperty(mapping, modelAssociationSet.FromRoleName, fromKeys, fromType);
            AddEndProperty(mapping, modelAssociationSet.ToRoleName, storeAssociationSet.Keys, modelAssociationSet.ToEntityType);
            if (modelAssociationSet.ToMultiplicity == MultiplicityTypeEnum.One)
            {
                foreach (Tuple<StoreMemberProperty, StoreMemberProperty> key in storeAssociationSet.Keys.Where(k => k.Item1 != null))
                {
                    XmlElement condition = File.CreateElement("Condition", Element.NamespaceURI);
                    condition.SetAttribute("ColumnName", key.Item1.Name);
                    condition.SetAttribute("IsNull", "false");
                    mapping.AppendChild(condition);
                }
            }
            File.Changed();
            return File.Wrap(mapping, e => new AssociationSetMapping(File, e));
        }

        private XmlElement CreateAssociationSetMapping(string name, ModelAssociationSet modelAssociationSet, StoreEntitySet storeEntitySet)
        {
            XmlElement mapping = File.CreateElement("AssociationSetMapping", Element.NamespaceURI);
            mapping.SetAttribute("Name", name);
            XmlElement association = modelAssociationSet.Association;
            mapping.SetAttribute("TypeName", File.ConceptualModel.Qualify(association != null ? association.GetAttribute("Name") : name));
            mapping.SetAttribute("StoreEntitySet", storeEntitySet.Name);
            XmlHelper.InsertAfterLast(Element, mapping, "AssociationSetMapping", "EntitySetMapping");
            return mapping;
        }

        /// <summary>
        /// An EndProperty: for each (column, end table key column) pair, the end type's member mapped to the key
        /// column, mapped onto the column.
        /// </summary>
        private void AddEndProperty(XmlElement mapping, string role, IEnumerable<Tuple<StoreMemberProperty, StoreMemberProperty>> keys, ModelEntityType endType)
        {
            XmlElement end = File.CreateElement("EndProperty", Element.NamespaceURI);
            end.SetAttribute("Name", role);
            foreach (Tuple<StoreMemberProperty, StoreMemberProperty> key in keys)
            {
                if (key.Item1 == null || key.Item2 == null)
                {
                    continue;
                }
                ModelMemberProperty member = key.Item2.ModelMembers.FirstOrDefault(m => endType == null || endType.MemberProperties.Contains(m));
                if (member == null)
                {
                    continue;
                }
                XmlElement scalar = File.CreateElement("ScalarProperty", Element.NamespaceURI);
                scalar.SetAttribute("Name", member.Name);
                scalar.SetAttribute("ColumnName", key.Item1.Name);
                end.AppendChild(scalar);
            }
            mapping.AppendChild(end);
        }

        /// <summary>
        /// Removes the ScalarProperty mappings of a model member.
        /// </summary>
        internal void RemoveScalarProperties(ModelMemberProperty member)
        {
            foreach (XmlElement scalar in Index.ScalarPropertiesOf(member))
            {
                scalar.ParentNode.RemoveChild(scalar);
            }
            File.Changed();
        }

        /// <summary>
        /// Removes the ScalarProperty mappings of a column.
        /// </summary>
        internal void RemoveScalarProperties(StoreMemberProperty column)
        {
            foreach (XmlElement scalar in Index.ScalarPropertiesOf(column))
            {
                scalar.ParentNode.RemoveChild(scalar);
            }
            File.Changed();
        }
    }

    /// <summary>
    /// An EntitySetMapping: EntityTypeMappings of the set's types, each with MappingFragments per table.
    /// </summary>
    public class EntitySetMapping : EDMXElement
    {
        internal EntitySetMapping(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        public override string FullName
        {
            get { return File.ConceptualModel.ContainerName + "." + Name; }
        }

        public ModelEntitySet ModelEntitySet
        {
            get { return Index.FindModelEntitySet(Name); }
        }

        /// <summary>
        /// The distinct store sets of the fragments, in document order.
        /// </summary>
        public IEnumerable<StoreEntitySet> StoreEntitySets
        {
            get { return Index.FragmentsOf(this).Select(f => f.StoreEntitySet).Where(s => s != null).Distinct().ToList(); }
        }

        /// <summary>
        /// The store sets of the fragments of the type's EntityTypeMappings.
        /// </summary>
        public IEnumerable<StoreEntitySet> StoreEntitySetsFor(ModelEntityType type)
        {
            return Index.FragmentsOf(this).Where(f => f.Types.Contains(type)).Select(f => f.StoreEntitySet).Where(s => s != null).Distinct().ToList();
        }

        /// <summary>
        /// The type of the first EntityTypeMapping with a fragment for the store set, or null.
        /// </summary>
        public ModelEntityType EntityTypeFor(StoreEntitySet storeEntitySet)
        {
            return Index.FragmentsOf(this).Where(f => f.StoreEntitySet == storeEntitySet).SelectMany(f => f.Types).FirstOrDefault();
        }

        /// <summary>
        /// (column, model member, mapped type) for every ScalarProperty of the fragments.
        /// </summary>
        public IEnumerable<Tuple<StoreMemberProperty, ModelMemberProperty, ModelEntityType>> MemberMappings
        {
            get { return Index.MemberMappingsOf(this); }
        }

        public void AddMemberMapping(ModelMemberProperty modelMember, StoreMemberProperty storeMember)
        {
            AddMemberMapping(modelMember, storeMember, modelMember.EntityType);
        }

        /// <summary>
        /// Adds a ScalarProperty to the fragment of the type for the column's table.
        /// </summary>
        public void AddMemberMapping(ModelMemberProperty modelMember, StoreMemberProperty storeMember, ModelEntityType type)
        {
            XmlElement fragment = GetOrCreateFragment(type, storeMember.EntityType.EntitySet);
            bool exists = XmlHelper.Children(fragment, "ScalarProperty", Element.NamespaceURI)
                .Any(s => s.GetAttribute("Name") == modelMember.Name && s.GetAttribute("ColumnName") == storeMember.Name);
            if (!exists)
            {
                XmlElement scalar = File.CreateElement("ScalarProperty", Element.NamespaceURI);
                scalar.SetAttribute("Name", modelMember.Name);
                scalar.SetAttribute("ColumnName", storeMember.Name);
                XmlHelper.InsertBefore(fragment, scalar, "Condition");
                File.Changed();
            }
        }

        /// <summary>
        /// Adds the type's EntityTypeMapping, with a fragment for the store type's set when there is one.
        /// </summary>
        public void AddEntityTypeMapping(ModelEntityType type, StoreEntityType storeEntityType)
        {
            StoreEntitySet set = storeEntityType == null ? null : storeEntityType.EntitySet;
            if (set != null)
            {
                GetOrCreateFragment(type, set);
            }
            else
            {
                GetOrCreateTypeMapping(type);
            }
            File.Changed();
        }

        /// <summary>
        /// Sets the Condition on the column in the type's fragment for the column's table (table per hierarchy).
        /// </summary>
        public void AddMappingCondition(ModelEntityType type, StoreMemberProperty column, string value)
        {
            XmlElement fragment = GetOrCreateFragment(type, column.EntityType.EntitySet);
            foreach (XmlElement old in XmlHelper.Children(fragment, "Condition", Element.NamespaceURI).Where(c => c.GetAttribute("ColumnName") == column.Name).ToList())
            {
                fragment.RemoveChild(old);
            }
            XmlElement condition = File.CreateElement("Condition", Element.NamespaceURI);
            condition.SetAttribute("ColumnName", column.Name);
            condition.SetAttribute("Value", value);
            fragment.AppendChild(condition);
            File.Changed();
        }

        /// <summary>
        /// Removes the ScalarProperty mappings of the column in this set mapping.
        /// </summary>
        public void RemoveMemberMapping(StoreMemberProperty storeMember)
        {
            StoreEntitySet set = storeMember.EntityType == null ? null : storeMember.EntityType.EntitySet;
            foreach (MappingFragmentInfo fragment in Index.FragmentsOf(this).Where(f => f.StoreEntitySet == set))
            {
                foreach (XmlElement scalar in fragment.ScalarProperties.Where(s => s.GetAttribute("ColumnName") == storeMember.Name).ToList())
                {
                    scalar.ParentNode.RemoveChild(scalar);
                }
            }
            File.Changed();
        }

        public void Remove()
        {
            RemoveElement();
        }

        /// <summary>
        /// The EntityTypeMapping naming the type; a new IsTypeOf one when there is none.
        /// </summary>
        private XmlElement GetOrCreateTypeMapping(ModelEntityType type)
        {
            ConceptualModel model = File.ConceptualModel;
            XmlElement typeMapping = XmlHelper.Children(Element, "EntityTypeMapping", Element.NamespaceURI)
                .FirstOrDefault(m => ModelIndex.TypeNames(m.GetAttribute("TypeName")).Any(n => model.SameName(n, type.Name)));
            if (typeMapping == null)
            {
                typeMapping = File.CreateElement("EntityTypeMapping", Element.NamespaceURI);
                typeMapping.SetAttribute("TypeName", "IsTypeOf(" + type.FullName + ")");
                Element.AppendChild(typeMapping);
            }
            return typeMapping;
        }

        internal XmlElement GetOrCreateFragment(ModelEntityType type, StoreEntitySet storeEntitySet)
        {
            XmlElement typeMapping = GetOrCreateTypeMapping(type);
            XmlElement fragment = XmlHelper.Children(typeMapping, "MappingFragment", Element.NamespaceURI)
                .FirstOrDefault(f => f.GetAttribute("StoreEntitySet") == storeEntitySet.Name);
            if (fragment == null)
            {
                fragment = File.CreateElement("MappingFragment", Element.NamespaceURI);
                fragment.SetAttribute("StoreEntitySet", storeEntitySet.Name);
                typeMapping.AppendChild(fragment);
                File.Changed();
            }
            return fragment;
        }
    }

    /// <summary>
    /// An AssociationSetMapping.
    /// </summary>
    public class AssociationSetMapping : EDMXElement
    {
        internal AssociationSetMapping(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        public override string FullName
        {
            get { return File.ConceptualModel.ContainerName + "." + Name; }
        }

        public void Remove()
        {
            RemoveElement();
        }
    }
}
