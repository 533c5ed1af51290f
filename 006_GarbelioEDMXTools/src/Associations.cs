/*
 * Wraps the AssociationSet elements of the conceptual (CSDL) and storage (SSDL) schemas and works
 * out their ends, multiplicities, entity sets, entity types and key pairs. Every property re-reads
 * the XML on each access; none of them stores a result. The abstract base picks the From/To
 * direction from the ReferentialConstraint or the end multiplicities. Each subclass supplies its
 * Association lookup and container name, and maps role names to its own typed wrappers through
 * Index. Removal ends in RemoveSetAndAssociation; the conceptual variant first deletes the
 * navigation properties, designer items and mappings that refer to the association. SchemaNames
 * builds new Association and AssociationSet elements and strips namespace or alias prefixes from
 * qualified names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GarbelioEDMXTools
{
    /// <summary>
    /// An AssociationSet (CSDL or SSDL) with its Association. From is the dependent end of the
    /// ReferentialConstraint; without a constraint the many end, else the 0..1 end facing a 1 end, else the
    /// first End.
    /// </summary>
    public abstract class AssociationSetElement : EDMXElement
    {
        internal AssociationSetElement(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        /// <summary>
        /// Each subclass resolves this through Index from the set's Association attribute. Ends,
        /// Constraint, multiplicities and entity types all read this element, not the
        /// AssociationSet.
        /// </summary>
        internal abstract XmlElement Association { get; }

        internal abstract string ContainerName { get; }

        public override string FullName
        {
            // Container-qualified, not namespace-qualified: container "Ctx" and set
            // "Order_Customer" give "Ctx.Order_Customer".
            get { return ContainerName + "." + Name; }
        }

        private List<XmlElement> Ends
        {
            // The Association's End elements carry Role, Type and Multiplicity. EndEntitySetName
            // reads the AssociationSet's own End elements instead, because only those carry
            // EntitySet. The set's namespace URI is used for the Association's children, so both
            // must be in the same schema namespace.
            get { return XmlHelper.Children(Association, "End", Element.NamespaceURI).ToList(); }
        }

        private XmlElement Constraint
        {
            get { return XmlHelper.Child(Association, "ReferentialConstraint", Element.NamespaceURI); }
        }

        public string FromRoleName
        {
            // Trace for two ends and no constraint: ("1", "*") gives the second role; ("*", "1")
            // falls through to the first; ("1", "0..1") gives the second; ("0..1", "1") and ("*",
            // "*") give the first.
            get
            {
                XmlElement constraint = Constraint;
                if (constraint != null)
                {
                    XmlElement dependent = XmlHelper.Child(constraint, "Dependent", Element.NamespaceURI);
                    // A constraint with no Dependent child does not end the search; the
                    // multiplicity rules below still apply.
                    if (dependent != null)
                    {
                        return dependent.GetAttribute("Role");
                    }
                }
                List<XmlElement> ends = Ends;
                // With no ends there is no role at all. With one end, or three or more, the first
                // End's role is returned.
                if (ends.Count == 0)
                {
                    return null;
                }
                if (ends.Count == 2)
                {
                    string m0 = ends[0].GetAttribute("Multiplicity");
                    string m1 = ends[1].GetAttribute("Multiplicity");
                    // && binds tighter than ||, so this reads as (m0 not "*" and m1 "*") or (m0
                    // "1" and m1 "0..1"). Either way the second end is the dependent side.
                    if (m0 != "*" && m1 == "*" || m0 == "1" && m1 == "0..1")
                    {
                        return ends[1].GetAttribute("Role");
                    }
                }
                return ends[0].GetAttribute("Role");
            }
        }

        public string ToRoleName
        {
            get
            {
                string fromRole = FromRoleName;
                // Takes the first End whose role differs from From. If both ends share one role
                // name, or there are no ends, this gives null.
                XmlElement end = Ends.FirstOrDefault(e => e.GetAttribute("Role") != fromRole);
                return end == null ? null : end.GetAttribute("Role");
            }
        }

        public MultiplicityTypeEnum FromMultiplicity
        {
            get { return EnumMaps.ParseMultiplicity(EndAttribute(FromRoleName, "Multiplicity")); }
        }

        public MultiplicityTypeEnum ToMultiplicity
        {
            get { return EnumMaps.ParseMultiplicity(EndAttribute(ToRoleName, "Multiplicity")); }
        }

        internal string EndAttribute(string role, string attribute)
        {
            // XmlElement.GetAttribute returns an empty string, never null, for a missing
            // attribute. A null role therefore matches no End, and the result is null.
            XmlElement end = Ends.FirstOrDefault(e => e.GetAttribute("Role") == role);
            return end == null ? null : end.GetAttribute(attribute);
        }

        internal string EndEntitySetName(string role)
        {
            // Reads the AssociationSet's End elements, where a role maps to an EntitySet name,
            // unlike EndAttribute, which reads the Association.
            XmlElement end = XmlHelper.Children(Element, "End", Element.NamespaceURI).FirstOrDefault(e => e.GetAttribute("Role") == role);
            return end == null ? null : end.GetAttribute("EntitySet");
        }

        /// <summary>
        /// The (dependent, principal) PropertyRef names of the constraint, by position; empty without one.
        /// </summary>
        internal List<Tuple<string, string>> KeyNames
        {
            get
            {
                List<Tuple<string, string>> result = new List<Tuple<string, string>>();
                XmlElement constraint = Constraint;
                if (constraint == null)
                {
                    return result;
                }
                string ns = Element.NamespaceURI;
                // Dependent and principal PropertyRef names are paired by position in the document
                // order of each list.
                List<string> dependent = XmlHelper.Children(XmlHelper.Child(constraint, "Dependent", ns), "PropertyRef", ns).Select(p => p.GetAttribute("Name")).ToList();
                List<string> principal = XmlHelper.Children(XmlHelper.Child(constraint, "Principal", ns), "PropertyRef", ns).Select(p => p.GetAttribute("Name")).ToList();
                // The shorter list is padded with null: dependent [A, B] and principal [X] give
                // (A, X) and (B, null).
                for (int i = 0; i < Math.Max(dependent.Count, principal.Count); i++)
                {
                    result.Add(new Tuple<string, string>(i < dependent.Count ? dependent[i] : null, i < principal.Count ? principal[i] : null));
                }
                return result;
            }
        }

        /// <summary>
        /// Removes the AssociationSet and its Association.
        /// </summary>
        internal void RemoveSetAndAssociation()
        {
            // The Association is removed only when it resolves, so a set whose Association is
            // already gone can still be removed.
            XmlElement association = Association;
            if (association != null)
            {
                File.RemoveElement(association);
            }
            RemoveElement();
        }
    }

    /// <summary>
    /// A CSDL AssociationSet with its Association.
    /// </summary>
    public class ModelAssociationSet : AssociationSetElement
    {
        internal ModelAssociationSet(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        internal override XmlElement Association
        {
            // The Association attribute holds the qualified Association name that Index resolves
            // in the conceptual schema.
            get { return Index.FindModelAssociation(GetAttribute("Association")); }
        }

        internal override string ContainerName
        {
            get { return File.ConceptualModel.ContainerName; }
        }

        public ModelEntitySet FromEntitySet
        {
            // The From role goes through the set's End to its EntitySet attribute, and Index
            // resolves that name to a wrapper.
            get { return Index.FindModelEntitySet(EndEntitySetName(FromRoleName)); }
        }

        public ModelEntitySet ToEntitySet
        {
            get { return Index.FindModelEntitySet(EndEntitySetName(ToRoleName)); }
        }

        public ModelEntityType FromEntityType
        {
            // The entity type comes from the Association End's Type attribute rather than from the
            // entity set, so each end keeps its own declared type.
            get { return Index.FindModelEntityType(EndAttribute(FromRoleName, "Type")); }
        }

        public ModelEntityType ToEntityType
        {
            get { return Index.FindModelEntityType(EndAttribute(ToRoleName, "Type")); }
        }

        /// <summary>
        /// (From member, To member) pairs of the ReferentialConstraint; a name that does not resolve gives null.
        /// </summary>
        public IEnumerable<Tuple<ModelMemberProperty, ModelMemberProperty>> Keys
        {
            get
            {
                // MemberProperties includes inherited members, root first, so a key declared on a
                // base type still resolves. An unresolved end type gives an empty list, and every
                // pair then holds nulls.
                ModelEntityType fromType = FromEntityType;
                ModelEntityType toType = ToEntityType;
                List<ModelMemberProperty> fromMembers = fromType == null ? new List<ModelMemberProperty>() : fromType.MemberProperties.ToList();
                List<ModelMemberProperty> toMembers = toType == null ? new List<ModelMemberProperty>() : toType.MemberProperties.ToList();
                // Names are matched with == (ordinal, case-sensitive). The result has one tuple
                // per KeyNames entry, in constraint order, and is materialized so the XML is not
                // re-read on each enumeration.
                return KeyNames.Select(k => new Tuple<ModelMemberProperty, ModelMemberProperty>(
                    fromMembers.FirstOrDefault(m => m.Name == k.Item1), toMembers.FirstOrDefault(m => m.Name == k.Item2))).ToList();
            }
        }

        /// <summary>
        /// The storage association of the same name (ignoring case), or null.
        /// </summary>
        public StoreAssociationSet StoreAssociationSet
        {
            get { return File.StorageModel.AssociationSets.FirstOrDefault(s => XmlHelper.NameEquals(s.Name, Name)); }
        }

        /// <summary>
        /// Removes the AssociationSet, the Association, its navigation properties, its mapping and its
        /// designer connector.
        /// </summary>
        public void Remove()
        {
            // When the Association does not resolve, navigation properties and designer items are
            // left alone, but matching mappings and the set itself are still removed.
            XmlElement association = Association;
            if (association != null)
            {
                string associationName = association.GetAttribute("Name");
                foreach (ModelEntityType type in File.ConceptualModel.EntityTypes)
                {
                    // ToList copies the children first, so RemoveChild does not change the list
                    // that is being enumerated.
                    foreach (XmlElement nav in XmlHelper.Children(type.Element, "NavigationProperty", Element.NamespaceURI).ToList())
                    {
                        // Comparing local names matches a Relationship written with either the
                        // namespace or the alias prefix, e.g. "Self.FK_Order" and
                        // "Model.FK_Order".
                        if (File.ConceptualModel.LocalName(nav.GetAttribute("Relationship")) == associationName)
                        {
                            type.Element.RemoveChild(nav);
                        }
                    }
                }
                // Designer items are looked up by the namespace-qualified association name.
                File.RemoveDesignerItems("Association", File.ConceptualModel.Qualify(associationName));
            }
            // Mappings are matched on the set name with exact, case-sensitive equality. They are
            // copied with ToList first because each Remove edits the mapping collection.
            foreach (AssociationSetMapping mapping in File.CSMapping.AssociationSetMappings.Where(m => m.Name == Name).ToList())
            {
                mapping.Remove();
            }
            // The set and its Association go last, after everything that referred to them has been
            // removed.
            RemoveSetAndAssociation();
        }
    }

    /// <summary>
    /// An SSDL AssociationSet with its Association. From is the dependent (foreign key) table.
    /// </summary>
    public class StoreAssociationSet : AssociationSetElement
    {
        internal StoreAssociationSet(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        internal override XmlElement Association
        {
            // Resolves the qualified Association name within the storage schema.
            get { return Index.FindStoreAssociation(GetAttribute("Association")); }
        }

        internal override string ContainerName
        {
            get { return File.StorageModel.ContainerName; }
        }

        public StoreEntitySet FromEntitySet
        {
            // Maps the From (foreign key) role to its store EntitySet through the set's End.
            get { return Index.FindStoreEntitySet(EndEntitySetName(FromRoleName)); }
        }

        public StoreEntitySet ToEntitySet
        {
            get { return Index.FindStoreEntitySet(EndEntitySetName(ToRoleName)); }
        }

        public StoreEntityType FromEntityType
        {
            get { return Index.FindStoreEntityType(EndAttribute(FromRoleName, "Type")); }
        }

        public StoreEntityType ToEntityType
        {
            get { return Index.FindStoreEntityType(EndAttribute(ToRoleName, "Type")); }
        }

        /// <summary>
        /// (foreign key column, primary key column) pairs in constraint order; empty without a constraint.
        /// </summary>
        public IEnumerable<Tuple<StoreMemberProperty, StoreMemberProperty>> Keys
        {
            get
            {
                StoreEntityType fromType = FromEntityType;
                StoreEntityType toType = ToEntityType;
                // A missing table type gives an empty member list, so every pair for that side
                // becomes null rather than failing.
                List<StoreMemberProperty> fromMembers = fromType == null ? new List<StoreMemberProperty>() : fromType.MemberProperties.ToList();
                List<StoreMemberProperty> toMembers = toType == null ? new List<StoreMemberProperty>() : toType.MemberProperties.ToList();
                return KeyNames.Select(k => new Tuple<StoreMemberProperty, StoreMemberProperty>(
                    fromMembers.FirstOrDefault(m => m.Name == k.Item1), toMembers.FirstOrDefault(m => m.Name == k.Item2))).ToList();
            }
        }

        /// <summary>
        /// The conceptual association of the same name (ignoring case), or null.
        /// </summary>
        public ModelAssociationSet ModelAssociationSet
        {
            get { return File.ConceptualModel.AssociationSets.FirstOrDefault(s => XmlHelper.NameEquals(s.Name, Name)); }
        }

        public void Remove()
        {
            // Only the set and its Association are deleted; mappings and designer items are not
            // touched here.
            RemoveSetAndAssociation();
        }
    }

    /// <summary>
    /// Qualified names and the association elements shared by CSDL and SSDL.
    /// </summary>
    internal static class SchemaNames
    {
        /// <summary>
        /// Examples with namespace "Model" and alias "Self": "Model.Customer" and "Self.Customer"
        /// both give "Customer". "Other.Ns.Customer" gives the text after the last dot, "Customer".
        /// The namespace is tried first, so "Model.Sub.X" gives "Sub.X", not "X". Null or empty
        /// input is returned unchanged, and both prefix checks are ordinal and case-sensitive.
        /// </summary>
        public static string LocalName(string qualifiedName, string ns, string alias)
        {
            if (String.IsNullOrEmpty(qualifiedName))
            {
                return qualifiedName;
            }
            if (!String.IsNullOrEmpty(ns) && qualifiedName.StartsWith(ns + ".", StringComparison.Ordinal))
            {
                return qualifiedName.Substring(ns.Length + 1);
            }
            if (!String.IsNullOrEmpty(alias) && qualifiedName.StartsWith(alias + ".", StringComparison.Ordinal))
            {
                return qualifiedName.Substring(alias.Length + 1);
            }
            int dot = qualifiedName.LastIndexOf('.');
            return dot < 0 ? qualifiedName : qualifiedName.Substring(dot + 1);
        }

        /// <summary>
        /// An Association with two Ends and, when keys are given, a ReferentialConstraint whose Principal is
        /// the To role and whose Dependent is the From role.
        /// </summary>
        public static XmlElement CreateAssociation(EDMXFile file, string ns, string name, string fromType, string toType,
            string fromRole, string toRole, MultiplicityTypeEnum fromMultiplicity, MultiplicityTypeEnum toMultiplicity,
            List<Tuple<string, string>> keys)
        {
            // The From End is written before the To End, so a later FromRoleName read that falls
            // back to the first End still returns fromRole.
            XmlElement association = file.CreateElement("Association", ns);
            association.SetAttribute("Name", name);
            association.AppendChild(CreateEnd(file, ns, fromRole, "Type", fromType, EnumMaps.ToXml(fromMultiplicity)));
            association.AppendChild(CreateEnd(file, ns, toRole, "Type", toType, EnumMaps.ToXml(toMultiplicity)));
            // Item1 of each key becomes a Dependent PropertyRef and Item2 a Principal PropertyRef.
            // This mirrors the (dependent, principal) order that KeyNames reads back, so a round
            // trip yields the same pairs.
            if (keys != null && keys.Count > 0)
            {
                XmlElement constraint = file.CreateElement("ReferentialConstraint", ns);
                XmlElement principal = file.CreateElement("Principal", ns);
                principal.SetAttribute("Role", toRole);
                XmlElement dependent = file.CreateElement("Dependent", ns);
                dependent.SetAttribute("Role", fromRole);
                foreach (Tuple<string, string> key in keys)
                {
                    XmlElement principalRef = file.CreateElement("PropertyRef", ns);
                    principalRef.SetAttribute("Name", key.Item2);
                    principal.AppendChild(principalRef);
                    XmlElement dependentRef = file.CreateElement("PropertyRef", ns);
                    dependentRef.SetAttribute("Name", key.Item1);
                    dependent.AppendChild(dependentRef);
                }
                // Principal is appended before Dependent inside the constraint. Each side keeps
                // the key order, so positions line up for KeyNames.
                constraint.AppendChild(principal);
                constraint.AppendChild(dependent);
                association.AppendChild(constraint);
            }
            return association;
        }

        public static XmlElement CreateAssociationSet(EDMXFile file, string ns, string name, string association,
            string fromRole, string fromSet, string toRole, string toSet)
        {
            XmlElement set = file.CreateElement("AssociationSet", ns);
            set.SetAttribute("Name", name);
            set.SetAttribute("Association", association);
            // Set ends pass a null multiplicity, so CreateEnd writes only Role and EntitySet on
            // them.
            set.AppendChild(CreateEnd(file, ns, fromRole, "EntitySet", fromSet, null));
            set.AppendChild(CreateEnd(file, ns, toRole, "EntitySet", toSet, null));
            return set;
        }

        private static XmlElement CreateEnd(EDMXFile file, string ns, string role, string attribute, string value, string multiplicity)
        {
            XmlElement end = file.CreateElement("End", ns);
            end.SetAttribute("Role", role);
            // The attribute name is a parameter, so one builder makes both Association ends (Type)
            // and AssociationSet ends (EntitySet).
            end.SetAttribute(attribute, value);
            if (multiplicity != null)
            {
                end.SetAttribute("Multiplicity", multiplicity);
            }
            return end;
        }
    }
}
