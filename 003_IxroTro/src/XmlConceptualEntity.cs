/*
 * Defines XML-serializable snapshots of conceptual model entities, their member properties and
 * associations, built from GarbelioEDMXTools model objects through internal constructors.
 * XmlConceptualEntity copies names and descriptions and wraps each member property in an
 * XmlConceptualEntityMember. XmlConceptualAssociation reuses XmlConceptualEntity for both ends,
 * but with empty member lists, so only header data appears, and turns each key pair into two
 * member entries. The public parameterless constructors let XmlSerializer create instances when
 * reading XML back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarbelioEDMXTools;
using System.Xml.Serialization;

namespace IxroTro
{
    public class XmlConceptualEntity
    {
        public XmlConceptualEntity() { }

        /// <summary>
        /// Builds the entry from an entity type, taking the set name and the set's Type from the
        /// set of the top-level base type, so a derived type reports its root's set. Descriptions
        /// come from the type first and fall back to the set's.
        /// </summary>
        internal XmlConceptualEntity(ModelEntityType et)
        {
            var es = et.TopLevelBaseType.EntitySet;
            EntitySetName = es.Name;
            EntityTypeName = et.Name;
            // Records the runtime class name of the entity set object, not a name taken from the
            // model.
            Type = es.GetType().Name;
            ShortDescription = et.ShortDescription ?? (es.ShortDescription != null ? es.ShortDescription : null );
            LongDescription = et.LongDescription ?? (es.LongDescription != null ? es.LongDescription : null );
            // Keeps only properties whose owning EntityType is this type, so properties whose
            // EntityType is a base type are left out of Members.
            Members = et.MemberProperties.Where( m => m.EntityType == et ).Select(mem => new XmlConceptualEntityMember(mem)).ToList();
            // Joins base type names in the order BaseTypes yields them; for bases named A and B
            // the result is "A : B", and no bases gives an empty string.
            EntityInheritance = string.Join(" : ", et.BaseTypes.Select( t => t.Name ) );
            EntityTypeName = et.Name;
        }

        /// <summary>
        /// Covers a set with every member property of its entity type, passed through to the
        /// general constructor below.
        /// </summary>
        internal XmlConceptualEntity(ModelEntitySet es) : this(es, es.EntityType.MemberProperties)
        {}
        
        /// <summary>
        /// Unlike the type-based constructor, the set's descriptions win here and the entity type's
        /// are the fallback. EntityTypeName and the fallback stay null when the set has no entity
        /// type, and EntityInheritance is not set on this path.
        /// </summary>
        internal XmlConceptualEntity(ModelEntitySet es, IEnumerable<ModelMemberProperty> members)
        {
            EntitySetName = es.Name;
            if( es.EntityType != null )
                EntityTypeName = es.EntityType.Name;
            Type = es.GetType().Name;
            ShortDescription = es.ShortDescription ?? ( es.EntityType != null ? es.EntityType.ShortDescription : null );
            LongDescription = es.LongDescription ?? ( es.EntityType != null ? es.EntityType.LongDescription : null );
            // An empty members sequence gives an empty Members list, which is how association and
            // change-set headers leave members out.
            Members = members.Select(mem => new XmlConceptualEntityMember(mem)).ToList();
        }

        [XmlAttribute]
        public string EntitySetName { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        [XmlAttribute]
        public string EntityTypeName { get; set; }

        [XmlAttribute]
        public string EntityInheritance { get; set; }

        /// <summary>
        /// Descriptions are written as child elements rather than attributes; a null value is left
        /// out of the XML.
        /// </summary>
        [XmlElement]
        public string ShortDescription { get; set; }

        [XmlElement]
        public string LongDescription { get; set; }

        [XmlArray("Members")]
        [XmlArrayItem("Member")]
        public List<XmlConceptualEntityMember> Members { get; set; }
    }

    public class XmlConceptualEntityMember
    {
        public XmlConceptualEntityMember() { }

        /// <summary>
        /// Copies the member's settings one to one; IsKey becomes IsPrimaryKey and
        /// StoreGeneratedPattern is stored as its ToString text.
        /// </summary>
        internal XmlConceptualEntityMember(ModelMemberProperty member)
        {
            Name = member.Name;
            TypeName = member.TypeName;
            TypeDescription = member.TypeDescription;
            MaxLengthApplies = member.MaxLengthApplies;
            MaxLength = member.MaxLength;
            FixedLength = member.FixedLength;
            Precision = member.Precision;
            Scale = member.Scale;
            Nullable = member.Nullable;
            IsPrimaryKey = member.IsKey;
            DefaultValue = member.DefaultValue;
            StoreGeneratedPattern = member.StoreGeneratedPattern.ToString();
            Collation = member.Collation;
            ShortDescription = member.ShortDescription;
            LongDescription = member.LongDescription;
            SSDLType = member.SSDLType;
            // Owner names are filled only when an owner exists; a null string attribute is not
            // written, so a member shows EntityType, ComplexType, both or neither.
            if( member.EntityType != null )
                EntityType = member.EntityType.Name;
            if( member.ModelComplexType != null )
                ComplexType = member.ModelComplexType.Name;
        }

        [XmlAttribute]
        public string EntityType { get; set; }

        [XmlAttribute]
        public string ComplexType { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string TypeName { get; set; }

        [XmlAttribute]
        public string TypeDescription { get; set; }

        [XmlAttribute]
        public string SSDLType { get; set; }

        [XmlAttribute]
        public bool MaxLengthApplies { get; set; }

        [XmlAttribute]
        public int MaxLength { get; set; }

        [XmlAttribute]
        public bool FixedLength { get; set; }

        [XmlAttribute]
        public int Precision { get; set; }

        [XmlAttribute]
        public int Scale { get; set; }

        [XmlAttribute]
        public bool Nullable { get; set; }

        [XmlAttribute]
        public bool IsPrimaryKey { get; set; }

        [XmlAttribute]
        public string DefaultValue { get; set; }

        [XmlAttribute]
        public string StoreGeneratedPattern { get; set; }

        [XmlElement]
        public string Collation { get; set; }

        [XmlElement]
        public string ShortDescription { get; set; }

        [XmlElement]
        public string LongDescription { get; set; }
    }

    public class XmlConceptualAssociation
    {
        public XmlConceptualAssociation() { }

        /// <summary>
        /// Both ends are built with empty member lists, so FromEntity and ToEntity carry only set
        /// names, type and descriptions; a missing end leaves its element out.
        /// </summary>
        internal XmlConceptualAssociation(ModelAssociationSet ass)
        {
            Name = ass.Name;
            if( ass.FromEntitySet != null )
                FromEntitySet = new XmlConceptualEntity(ass.FromEntitySet, new List<ModelMemberProperty>() );
            if( ass.ToEntitySet != null )
                ToEntitySet = new XmlConceptualEntity(ass.ToEntitySet, new List<ModelMemberProperty>() );
            FromMultiplicity = ass.FromMultiplicity.ToString();
            ToMultiplicity = ass.ToMultiplicity.ToString();
            FromRole = ass.FromRoleName;
            ToRole = ass.ToRoleName;
            // Each key pair splits across two lists in the same order, so FromKeys[i] and
            // ToKeys[i] belong to the same pair; with two pairs, both lists hold two members.
            FromKeys = ass.Keys.Select(k => new XmlConceptualEntityMember(k.Item1)).ToList();
            ToKeys = ass.Keys.Select(k => new XmlConceptualEntityMember(k.Item2)).ToList();
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string FromMultiplicity { get; set; }

        [XmlAttribute]
        public string ToMultiplicity { get; set; }

        [XmlAttribute]
        public string FromRole { get; set; }

        [XmlAttribute]
        public string ToRole { get; set; }

        [XmlElement("FromEntity")]
        public XmlConceptualEntity FromEntitySet { get; set; }

        [XmlElement("ToEntity")]
        public XmlConceptualEntity ToEntitySet { get; set; }

        [XmlArray("FromKeys")]
        [XmlArrayItem("Member")]
        public List<XmlConceptualEntityMember> FromKeys { get; set; }

        [XmlArray("ToKeys")]
        [XmlArrayItem("Member")]
        public List<XmlConceptualEntityMember> ToKeys { get; set; }
    }
}
