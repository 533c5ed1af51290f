/*
 * Wraps the conceptual schema of an EDMX document, together with its entity sets, entity types,
 * navigation properties, complex types and designer diagram shapes. Collection reads and name
 * lookups go through the file's Index, and XML elements become wrapper objects through File.Wrap.
 * The GetOrCreate and Add methods insert new elements after existing siblings of the same kind and
 * then call File.Changed. Names are written qualified with the schema Namespace, and are compared
 * by local name so that Namespace and Alias prefixes match. Members and navigation properties of
 * an entity type are gathered along its BaseType chain, root first, and the diagram auto-layout
 * uses those counts to size a new shape.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace GarbelioEDMXTools
{
    /// <summary>
    /// The conceptual model: edmx:Runtime/edmx:ConceptualModels/edm:Schema.
    /// </summary>
    public class ConceptualModel : EDMXElement
    {
        /// <summary>
        /// Created once in the constructor; Queries hands back this same instance on every read.
        /// </summary>
        private ConceptualModelQueries _queries;

        internal ConceptualModel(EDMXFile file, XmlElement schema)
            : base(file, schema)
        {
            _queries = new ConceptualModelQueries(this);
        }

        public string Namespace
        {
            get { return Element.GetAttribute("Namespace"); }
        }

        internal string Alias
        {
            get { return Element.GetAttribute("Alias"); }
        }

        public override string FullName
        {
            get { return Namespace; }
        }

        public string ContainerName
        {
            get { return Container.GetAttribute("Name"); }
        }

        internal XmlElement Container
        {
            get { return XmlHelper.GetOrCreateChild(Element, "EntityContainer", Element.NamespaceURI); }
        }

        public IEnumerable<ModelEntitySet> EntitySets
        {
            get { return Index.ModelEntitySets; }
        }

        public IEnumerable<ModelEntityType> EntityTypes
        {
            get { return Index.ModelEntityTypes; }
        }

        public IEnumerable<ModelAssociationSet> AssociationSets
        {
            get { return Index.ModelAssociationSets; }
        }

        public ConceptualModelQueries Queries
        {
            get { return _queries; }
        }

        internal string Qualify(string name)
        {
            // Always qualifies with Namespace, never Alias: namespace "Model" and "Customer" give
            // "Model.Customer".
            return Namespace + "." + name;
        }

        /// <summary>
        /// The unqualified name of "Namespace.Name" or "Alias.Name".
        /// </summary>
        internal string LocalName(string qualifiedName)
        {
            return SchemaNames.LocalName(qualifiedName, Namespace, Alias);
        }

        internal bool SameName(string qualifiedName1, string qualifiedName2)
        {
            // With namespace "Model" and alias "Self", "Self.Customer" and "Model.Customer" count
            // as the same name.
            return LocalName(qualifiedName1) == LocalName(qualifiedName2);
        }

        public ModelEntitySet GetOrCreateEntitySet(string name)
        {
            ModelEntitySet set = XmlHelper.FindByName(EntitySets, name);
            if (set == null)
            {
                // The new set has only a Name; its EntityType has to be assigned separately
                // through ModelEntitySet.EntityType.
                XmlElement element = File.CreateElement("EntitySet", Element.NamespaceURI);
                element.SetAttribute("Name", name);
                XmlHelper.InsertAfterLast(Container, element, "EntitySet");
                File.Changed();
                set = WrapEntitySet(element);
            }
            return set;
        }

        public ModelEntityType GetOrCreateEntityType(string name)
        {
            ModelEntityType type = XmlHelper.FindByName(EntityTypes, name);
            if (type == null)
            {
                XmlElement element = File.CreateElement("EntityType", Element.NamespaceURI);
                element.SetAttribute("Name", name);
                // The new type starts with an empty Key element. GetOrCreateMember places
                // properties after that Key when the type has no Property yet.
                element.AppendChild(File.CreateElement("Key", Element.NamespaceURI));
                XmlHelper.InsertAfterLast(Element, element, "EntityType", "EntityContainer");
                File.Changed();
                type = WrapEntityType(element);
            }
            return type;
        }

        /// <summary>
        /// Adds an Association, its AssociationSet and the two navigation properties. keys pairs the From
        /// (dependent) members with the To (principal) members; null or empty writes no ReferentialConstraint.
        /// </summary>
        public ModelAssociationSet AddAssociation(string name, ModelEntitySet fromEntitySet, ModelEntitySet toEntitySet,
            ModelEntityType fromEntityType, ModelEntityType toEntityType,
            MultiplicityTypeEnum fromMultiplicity, MultiplicityTypeEnum toMultiplicity,
            string fromNavigationProperty, string toNavigationProperty,
            IEnumerable<Tuple<ModelMemberProperty, ModelMemberProperty>> keys)
        {
            string ns = Element.NamespaceURI;
            // Role names are the entity type names. A self-association, e.g. Employee to Employee,
            // gets roles "Employee" and "Employee1" so the two ends stay distinct.
            string fromRole = fromEntityType.Name;
            string toRole = toEntityType.Name;
            if (toRole == fromRole)
            {
                toRole = toRole + "1";
            }
            // Key pairs become (From member name, To member name). CreateAssociation therefore
            // makes the From end the Dependent and the To end the Principal. Null keys pass null,
            // and no ReferentialConstraint is written.
            XmlElement association = SchemaNames.CreateAssociation(File, ns, name, Qualify(fromEntityType.Name), Qualify(toEntityType.Name),
                fromRole, toRole, fromMultiplicity, toMultiplicity,
                keys == null ? null : keys.Select(k => new Tuple<string, string>(k.Item1.Name, k.Item2.Name)).ToList());
            XmlHelper.InsertAfterLast(Element, association, "Association", "ComplexType", "EntityType", "EntityContainer");

            // The set's Association attribute is the namespace-qualified association name, which
            // ModelAssociationSet.Association later resolves.
            XmlElement set = SchemaNames.CreateAssociationSet(File, ns, name, Qualify(name), fromRole, fromEntitySet.Name, toRole, toEntitySet.Name);
            XmlHelper.InsertAfterLast(Container, set, "AssociationSet", "EntitySet");

            // The From type's property navigates From to To, and the To type's property goes the
            // other way. A null or empty name skips that side, which gives a one-directional
            // association.
            AddNavigationProperty(fromEntityType, fromNavigationProperty, name, fromRole, toRole);
            AddNavigationProperty(toEntityType, toNavigationProperty, name, toRole, fromRole);
            // Called once after the association, the set and both navigation properties have been
            // added.
            File.Changed();
            return WrapAssociationSet(set);
        }

        private void AddNavigationProperty(ModelEntityType type, string name, string association, string fromRole, string toRole)
        {
            // Nothing is written for a missing name. File.Changed is left to the caller.
            if (String.IsNullOrEmpty(name))
            {
                return;
            }
            XmlElement nav = File.CreateElement("NavigationProperty", Element.NamespaceURI);
            nav.SetAttribute("Name", name);
            nav.SetAttribute("Relationship", Qualify(association));
            nav.SetAttribute("FromRole", fromRole);
            nav.SetAttribute("ToRole", toRole);
            type.Element.AppendChild(nav);
        }

        /// <summary>
        /// Removes every entity type, complex type, association, entity set, association set and function
        /// import, and the designer diagram contents.
        /// </summary>
        public void Clear()
        {
            // The children are copied before removal. Only EntityType, ComplexType and Association
            // elements go; other schema children stay.
            foreach (XmlElement child in XmlHelper.Children(Element, null, Element.NamespaceURI).ToList())
            {
                if (child.LocalName == "EntityType" || child.LocalName == "ComplexType" || child.LocalName == "Association")
                {
                    Element.RemoveChild(child);
                }
            }
            XmlElement container = Container;
            // Only EntitySet, AssociationSet and FunctionImport entries leave the container, and
            // the container element itself is kept.
            foreach (XmlElement child in XmlHelper.Children(container, null, Element.NamespaceURI).ToList())
            {
                if (child.LocalName == "EntitySet" || child.LocalName == "AssociationSet" || child.LocalName == "FunctionImport")
                {
                    container.RemoveChild(child);
                }
            }
            XmlElement diagram = File.GetDiagram(false);
            // Every child of the diagram in the EDMX namespace is removed, whatever its kind.
            foreach (XmlElement shape in XmlHelper.Children(diagram, null, File.EdmxNamespace).ToList())
            {
                diagram.RemoveChild(shape);
            }
            File.Changed();
        }

        internal ModelEntitySet WrapEntitySet(XmlElement element)
        {
            // Each Wrap method passes File.Wrap a factory for its own wrapper type, so wrapper
            // construction for this schema goes through these four methods.
            return File.Wrap(element, e => new ModelEntitySet(File, e));
        }

        internal ModelEntityType WrapEntityType(XmlElement element)
        {
            return File.Wrap(element, e => new ModelEntityType(File, e));
        }

        internal ModelAssociationSet WrapAssociationSet(XmlElement element)
        {
            return File.Wrap(element, e => new ModelAssociationSet(File, e));
        }

        internal ModelMemberProperty WrapMember(XmlElement element)
        {
            return File.Wrap(element, e => new ModelMemberProperty(File, e));
        }
    }

    /// <summary>
    /// A CSDL EntitySet.
    /// </summary>
    public class ModelEntitySet : EDMXElement
    {
        internal ModelEntitySet(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        public override string FullName
        {
            // Container-qualified, e.g. "Ctx.Customers", unlike entity types, which are
            // namespace-qualified.
            get { return File.ConceptualModel.ContainerName + "." + Name; }
        }

        public ModelEntityType EntityType
        {
            get { return Index.FindModelEntityType(GetAttribute("EntityType")); }
            set
            {
                // Stores the namespace-qualified type name, e.g. "Model.Customer", which the
                // getter resolves again through Index.
                Element.SetAttribute("EntityType", File.ConceptualModel.Qualify(value.Name));
                File.Changed();
            }
        }

        public EntitySetMapping EntitySetMapping
        {
            get { return Index.EntitySetMappingFor(this); }
        }

        /// <summary>
        /// Kept as a vendor attribute on the EntitySet; absent is Unknown.
        /// </summary>
        public EDMXInheritanceStrategyEnum InheritanceStrategy
        {
            get { return EnumMaps.ParseInheritanceStrategy(Element.GetAttribute("InheritanceStrategy", EDMXFile.VendorNamespace)); }
            set
            {
                // A value that EnumMaps.ToXml maps to null removes the attribute, so the getter
                // falls back to Unknown.
                string text = EnumMaps.ToXml(value);
                if (text == null)
                {
                    Element.RemoveAttribute("InheritanceStrategy", EDMXFile.VendorNamespace);
                }
                else
                {
                    // SetAttributeNode replaces an existing attribute with the same local name and
                    // namespace, so repeated sets do not add duplicates.
                    XmlAttribute attribute = Element.OwnerDocument.CreateAttribute("garbelio", "InheritanceStrategy", EDMXFile.VendorNamespace);
                    attribute.Value = text;
                    Element.SetAttributeNode(attribute);
                }
            }
        }

        public IEnumerable<ModelAssociationSet> AssociationsFrom
        {
            // Materialized with ToList, so later edits to the XML do not change a list that was
            // already returned.
            get { return File.ConceptualModel.AssociationSets.Where(a => a.FromEntitySet == this).ToList(); }
        }

        public IEnumerable<ModelAssociationSet> AssociationsTo
        {
            get { return File.ConceptualModel.AssociationSets.Where(a => a.ToEntitySet == this).ToList(); }
        }

        /// <summary>
        /// Removes the EntitySet and a mapping left with its name.
        /// </summary>
        public void Remove()
        {
            // Any mapping is removed before the EntitySet element itself.
            EntitySetMapping mapping = EntitySetMapping;
            if (mapping != null)
            {
                mapping.Remove();
            }
            RemoveElement();
        }
    }

    /// <summary>
    /// A CSDL EntityType.
    /// </summary>
    public class ModelEntityType : EDMXElement
    {
        internal ModelEntityType(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        public override string FullName
        {
            get { return File.ConceptualModel.Qualify(Name); }
        }

        /// <summary>
        /// The set holding this type; for a subtype, the set of its top level base type.
        /// </summary>
        public ModelEntitySet EntitySet
        {
            // For Manager : Employee : Person, with set "People" typed on Person, Manager's
            // EntitySet is People.
            get { return Index.ModelEntitySetFor(TopLevelBaseType); }
        }

        public ModelEntityType BaseType
        {
            get
            {
                string baseType = GetAttribute("BaseType");
                return String.IsNullOrEmpty(baseType) ? null : Index.FindModelEntityType(baseType);
            }
        }

        /// <summary>
        /// The base types from the direct base up to the root.
        /// </summary>
        public IEnumerable<ModelEntityType> BaseTypes
        {
            get
            {
                List<ModelEntityType> result = new List<ModelEntityType>();
                ModelEntityType type = BaseType;
                // Guards against a cyclic BaseType chain. If A's base is B and B's base is A,
                // A.BaseTypes is [B] and the walk stops on reaching A again.
                while (type != null && type != this && !result.Contains(type))
                {
                    result.Add(type);
                    type = type.BaseType;
                }
                return result;
            }
        }

        public ModelEntityType TopLevelBaseType
        {
            // A type with no base type is its own top-level base type.
            get { return BaseTypes.LastOrDefault() ?? this; }
        }

        public bool HasBaseType
        {
            // Checks only that the attribute is present, so this is true even when BaseType fails
            // to resolve and returns null.
            get { return !String.IsNullOrEmpty(GetAttribute("BaseType")); }
        }

        public bool HasSubTypes
        {
            // Looks only for direct subtypes, that is, types whose BaseType is this type.
            get { return File.ConceptualModel.EntityTypes.Any(t => t.BaseType == this); }
        }

        /// <summary>
        /// The scalar properties of this type and its base types, root first.
        /// </summary>
        public IEnumerable<ModelMemberProperty> MemberProperties
        {
            // For Person(Id) and Employee : Person(Salary), Employee's members are [Id, Salary].
            get { return BaseTypes.Reverse().Concat(new[] { this }).SelectMany(t => t.OwnMembers).ToList(); }
        }

        internal IEnumerable<ModelMemberProperty> OwnMembers
        {
            get { return Index.MembersOf(Element).Select(e => File.ConceptualModel.WrapMember(e)); }
        }

        public IEnumerable<ModelNavigationProperty> NavigationProperties
        {
            get
            {
                return BaseTypes.Reverse().Concat(new[] { this })
                    .SelectMany(t => Index.NavigationPropertiesOf(t.Element))
                    .Select(e => File.Wrap(e, x => new ModelNavigationProperty(File, x))).ToList();
            }
        }

        public DiagramShape DiagramShape
        {
            get
            {
                // Shapes are matched by local name, so either "Self.X" or "Model.X" finds the
                // shape. Reading this property can add a new shape element to the diagram.
                XmlElement diagram = File.GetDiagram(true);
                XmlElement shape = XmlHelper.Children(diagram, "EntityTypeShape", File.EdmxNamespace)
                    .FirstOrDefault(s => File.ConceptualModel.SameName(s.GetAttribute("EntityType"), Name));
                if (shape == null)
                {
                    shape = File.CreateElement("EntityTypeShape", File.EdmxNamespace);
                    shape.SetAttribute("EntityType", FullName);
                    // The shape is inserted before AutoPosition runs, because AutoPosition reads
                    // Element.ParentNode and the sibling shapes.
                    XmlHelper.InsertAfterLast(diagram, shape, "EntityTypeShape");
                    DiagramShape newShape = File.Wrap(shape, e => new DiagramShape(File, e));
                    newShape.AutoPosition();
                    return newShape;
                }
                return File.Wrap(shape, e => new DiagramShape(File, e));
            }
        }

        /// <summary>
        /// Finds an own member by name, else adds a String property after the last property.
        /// </summary>
        public ModelMemberProperty GetOrCreateMember(string name)
        {
            // Only this type's own members are searched, so a name that exists only on a base type
            // gets a new property on this type.
            ModelMemberProperty member = XmlHelper.FindByName(OwnMembers, name);
            if (member == null)
            {
                XmlElement element = File.CreateElement("Property", Element.NamespaceURI);
                element.SetAttribute("Name", name);
                element.SetAttribute("Type", "String");
                element.SetAttribute("Nullable", "true");
                // A new property goes after the last Property, or after Key when the type has
                // none, which keeps properties below the Key.
                XmlHelper.InsertAfterLast(Element, element, "Property", "Key");
                File.Changed();
                member = File.ConceptualModel.WrapMember(element);
            }
            return member;
        }

        public void Remove()
        {
            // Designer items are removed by the namespace-qualified name before the type element
            // goes.
            File.RemoveDesignerItems("EntityType", FullName);
            RemoveElement();
        }
    }

    /// <summary>
    /// An EntityTypeShape of the designer diagram.
    /// </summary>
    public class DiagramShape : EDMXElement
    {
        internal DiagramShape(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        public override string FullName
        {
            get { return Element.GetAttribute("EntityType"); }
        }

        public bool IsExpanded
        {
            get { return GetBool("IsExpanded", true); }
            set { SetBool("IsExpanded", value); }
        }

        /// <summary>
        /// Places the shape right of the rightmost shape on the same row, or at the start of a new row when the
        /// row is full.
        /// </summary>
        public void AutoPosition()
        {
            const double width = 1.5;
            const double gap = 0.75;
            const double rowWidth = 12;
            // The type is found by local name, so a shape written with either prefix sizes
            // correctly.
            string type = Element.GetAttribute("EntityType");
            ModelEntityType entityType = File.ConceptualModel.EntityTypes.FirstOrDefault(t => File.ConceptualModel.SameName(t.FullName, type));
            // The number of rows is members plus navigation properties, inherited ones included.
            // An unresolved type counts as one row.
            int members = entityType == null ? 1 : entityType.MemberProperties.Count() + entityType.NavigationProperties.Count();
            // 4 rows give a height of 0.6 + 0.2 × 4 = 1.4; 0 or 1 row gives 0.8.
            double height = 0.6 + 0.2 * Math.Max(1, members);

            // Leaves out this shape and any shape that has never been positioned (no PointX).
            List<XmlElement> others = XmlHelper.Children((XmlElement)Element.ParentNode, "EntityTypeShape", File.EdmxNamespace)
                .Where(s => s != Element && s.HasAttribute("PointX")).ToList();
            double x = 0.75;
            double y = 0.75;
            if (others.Any())
            {
                // The current row is the set of shapes with the largest PointY.
                double rowTop = others.Max(s => Number(s, "PointY"));
                List<XmlElement> row = others.Where(s => Number(s, "PointY") == rowTop).ToList();
                // Row shapes at x 0.75 and 3.0, both 1.5 wide, end at 4.5, so the new shape goes
                // at 5.25.
                x = row.Max(s => Number(s, "PointX") + Number(s, "Width")) + gap;
                y = rowTop;
                // It wraps once x exceeds 10.5. x then returns to 0.75 and y becomes the lowest
                // bottom edge of all shapes plus the gap; for PointY 0.75 and Height 1.4 that is
                // 2.9.
                if (x + width > rowWidth)
                {
                    x = 0.75;
                    y = others.Max(s => Number(s, "PointY") + Number(s, "Height")) + gap;
                }
            }
            // Invariant culture keeps '.' as the decimal separator whatever the machine's locale,
            // matching how Number reads the values back.
            Element.SetAttribute("PointX", x.ToString(CultureInfo.InvariantCulture));
            Element.SetAttribute("PointY", y.ToString(CultureInfo.InvariantCulture));
            Element.SetAttribute("Width", width.ToString(CultureInfo.InvariantCulture));
            Element.SetAttribute("Height", height.ToString(CultureInfo.InvariantCulture));
        }

        private static double Number(XmlElement element, string attribute)
        {
            double value;
            // A missing or unparsable attribute counts as 0.
            return Double.TryParse(element.GetAttribute(attribute), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }

    /// <summary>
    /// A CSDL NavigationProperty.
    /// </summary>
    public class ModelNavigationProperty : EDMXElement
    {
        internal ModelNavigationProperty(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        public override string FullName
        {
            // The parent entity type's name goes before the property name, e.g.
            // "Model.Customer.Orders".
            get { return File.ConceptualModel.Qualify(((XmlElement)Element.ParentNode).GetAttribute("Name") + "." + Name); }
        }
    }

    /// <summary>
    /// A CSDL ComplexType.
    /// </summary>
    public class ModelComplexType : EDMXElement
    {
        internal ModelComplexType(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        public override string FullName
        {
            get { return File.ConceptualModel.Qualify(Name); }
        }
    }
}
