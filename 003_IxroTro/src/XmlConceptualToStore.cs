/*
 * Defines XML-serializable reports of members that differ between the conceptual and store sides
 * of the model, one direction per class pair. A change set holds an entity header built with an
 * empty member list, plus one entry per changed member. Each entry wraps that member together with
 * the members on the other side it is paired with. XsltExtensions supplies a text helper for line
 * breaks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarbelioEDMXTools;
using System.Xml.Serialization;

namespace IxroTro
{
    public class XmlCSChangeSet
    {
        public XmlCSChangeSet() { }

        /// <summary>
        /// Each tuple pairs one conceptual member with the store members listed against it; an
        /// empty tuple sequence gives an empty ChangedMembers element.
        /// </summary>
        internal XmlCSChangeSet(ModelEntitySet modelEntitySet, IEnumerable<Tuple<ModelMemberProperty, IEnumerable<StoreMemberProperty>>> members)
        {
            Entity = new XmlConceptualEntity(modelEntitySet, new List<ModelMemberProperty>() );
            Members = members.Select(mem => new XmlConceptualToStoreChangedMember(mem.Item1, mem.Item2)).ToList();
        }

        [XmlElement("Entity")]
        public XmlConceptualEntity Entity { get; set; }


        [XmlArray("ChangedMembers")]
        [XmlArrayItem("Member")]
        public List<XmlConceptualToStoreChangedMember> Members { get; set; }
    }

    public class XmlSCChangeSet
    {
        public XmlSCChangeSet() { }

        /// <summary>
        /// Mirror of the conceptual-to-store change set: the header is a store entity without
        /// members, and each tuple starts from a store member.
        /// </summary>
        internal XmlSCChangeSet(StoreEntitySet es, 
                                IEnumerable<Tuple<StoreMemberProperty, IEnumerable<ModelMemberProperty>>> members)
        {
            Entity = new XmlStoreEntity(es, new List<StoreMemberProperty>() );
            Members = members.Select(mem => new XmlStoreToConceptualChangedMember(mem.Item1, mem.Item2)).ToList();
        }

        [XmlElement("Entity")]
        public XmlStoreEntity Entity { get; set; }

        [XmlArray("ChangedMembers")]
        [XmlArrayItem("Member")]
        public List<XmlStoreToConceptualChangedMember> Members { get; set; }
    }

    public class XmlConceptualToStoreChangedMember
    {
        public XmlConceptualToStoreChangedMember() { }

        internal XmlConceptualToStoreChangedMember(ModelMemberProperty mmp,
                                                    IEnumerable<StoreMemberProperty> smp)
        {
            ConceptualMember = new XmlConceptualEntityMember(mmp);
            StoreMembers = smp.Select(sm => new XmlStoreEntityMember(sm)).ToList();
        }

        /// <summary>
        /// Both the wrapped member and the list items use the element name Member; the list sits
        /// inside DifferentMembers, so the two stay apart in the XML.
        /// </summary>
        [XmlElement("Member")]
        public XmlConceptualEntityMember ConceptualMember { get; set; }

        [XmlArray("DifferentMembers")]
        [XmlArrayItem("Member")]
        public List<XmlStoreEntityMember> StoreMembers { get; set; }
    }

    public class XmlStoreToConceptualChangedMember
    {
        public XmlStoreToConceptualChangedMember() { }

        internal XmlStoreToConceptualChangedMember(StoreMemberProperty smp, 
                                                    IEnumerable<ModelMemberProperty> mmp)
        {
            StoreMember = new XmlStoreEntityMember(smp);
            ConceptualMembers = mmp.Select(cm => new XmlConceptualEntityMember(cm)).ToList();
        }

        [XmlElement("Member")]
        public XmlStoreEntityMember StoreMember { get; set; }

        [XmlArray("DifferentMembers")]
        [XmlArrayItem("Member")]
        public List<XmlConceptualEntityMember> ConceptualMembers { get; set; }
    }

    internal class XsltExtensions
    {
        /// <summary>
        /// Null yields an empty string; otherwise each newline keeps its place and gets a &lt;br
        /// /&gt; after it, so "a\nb" becomes "a\n&lt;br /&gt;b".
        /// </summary>
        public string LineBreak(string text)
        {
            return ( text != null ) ? text.Replace( "\n", "\n<br />" ) : string.Empty;
        }
    }
}
