/*
 * Wraps the SSDL schema of an EDMX document, with its tables, columns, functions and parameters,
 * as objects that read and write attributes of the underlying XmlElements directly. Reads of the
 * sets, types, associations and functions go through the file's shared Index. The adding methods
 * build elements in the schema's own namespace URI, place them with XmlHelper.InsertAfterLast,
 * call File.Changed and return a wrapper obtained from File.Wrap. Each GetOrCreate method looks
 * for an existing element by name first, so repeated calls with one name return the same element.
 * Sets with a DefiningQuery keep their schema and table name in store: attributes instead of the
 * plain ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GarbelioEDMXTools
{
    /// <summary>
    /// The storage model: edmx:Runtime/edmx:StorageModels/ssdl:Schema.
    /// </summary>
    public class StorageModel : EDMXElement
    {
        /// <summary>
        /// Created once in the constructor, so Queries always returns the same instance.
        /// </summary>
        private StorageModelQueries _queries;

        internal StorageModel(EDMXFile file, XmlElement schema)
            : base(file, schema)
        {
            // The StorageModelQueries constructor only stores the reference, so passing this
            // before construction ends reads nothing from the model yet.
            _queries = new StorageModelQueries(this);
        }

        public string Namespace
        {
            // XmlElement.GetAttribute returns an empty string when the attribute is missing, so
            // with no Namespace Qualify("Orders") yields ".Orders".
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

        /// <summary>
        /// Reads the Name of the element returned by Container; StoreEntitySet.FullName prefixes
        /// set names with it.
        /// </summary>
        internal string ContainerName
        {
            get { return Container.GetAttribute("Name"); }
        }

        public string ProviderManifestToken
        {
            get { return Element.GetAttribute("ProviderManifestToken"); }
            set { Element.SetAttribute("ProviderManifestToken", value); }
        }

        internal XmlElement Container
        {
            // Searching in the schema's own namespace URI lets the lookup work whatever SSDL
            // namespace the document uses.
            get { return XmlHelper.GetOrCreateChild(Element, "EntityContainer", Element.NamespaceURI); }
        }

        public IEnumerable<StoreEntitySet> EntitySets
        {
            get { return Index.StoreEntitySets; }
        }

        public IEnumerable<StoreEntityType> EntityTypes
        {
            get { return Index.StoreEntityTypes; }
        }

        public IEnumerable<StoreAssociationSet> AssociationSets
        {
            get { return Index.StoreAssociationSets; }
        }

        public IEnumerable<StoreFunction> Functions
        {
            get { return Index.StoreFunctions; }
        }

        public StorageModelQueries Queries
        {
            get { return _queries; }
        }

        /// <summary>
        /// Type and association names are qualified by the namespace, e.g. Namespace "App.Store"
        /// and "Orders" give "App.Store.Orders"; set names are not qualified this way.
        /// </summary>
        internal string Qualify(string name)
        {
            return Namespace + "." + name;
        }

        internal string LocalName(string qualifiedName)
        {
            // Passes both the namespace and the alias of this schema to SchemaNames.LocalName.
            return SchemaNames.LocalName(qualifiedName, Namespace, Alias);
        }

        public StoreEntitySet GetOrCreateEntitySet(string name)
        {
            // A new set gets store:Type "Tables" but no EntityType attribute, so the caller must
            // assign EntityType afterwards.
            StoreEntitySet set = XmlHelper.FindByName(EntitySets, name);
            if (set == null)
            {
                XmlElement element = File.CreateElement("EntitySet", Element.NamespaceURI);
                element.SetAttribute("Name", name);
                // Creating the attribute with the store prefix and namespace makes it serialize as
                // store:Type; a plain SetAttribute would put Type in no namespace.
                XmlAttribute type = File.EDMXDocument.CreateAttribute("store", "Type", EDMXFile.StoreNamespace);
                type.Value = "Tables";
                element.SetAttributeNode(type);
                XmlHelper.InsertAfterLast(Container, element, "EntitySet");
                File.Changed();
                set = WrapEntitySet(element);
            }
            return set;
        }

        /// <summary>
        /// Model first: the set of the table schema.table if there is one, else a new set for it, with the
        /// descriptions of the model set and type.
        /// </summary>
        public StoreEntitySet GetOrCreateEntitySet(ModelEntitySet modelEntitySet, ModelEntityType modelEntityType, string schema, string table)
        {
            // Looks first for a set whose Schema and TableName both match, then for a set whose
            // name is exactly the table name, e.g. table "Orders" in schema "sales" reuses a set
            // named "Orders" even if it belongs to another schema.
            StoreEntitySet set = EntitySets.FirstOrDefault(s => XmlHelper.NameEquals(s.Schema, schema) && XmlHelper.NameEquals(s.TableName, table))
                ?? EntitySets.FirstOrDefault(s => s.Name == table);
            if (set != null)
            {
                return set;
            }
            string name = table;
            // The name is rebuilt from the table each pass, so suffixes don't pile up: if "Orders"
            // and "Orders1" are taken, the tries are Orders1, then Orders2.
            for (int i = 1; EntitySets.Any(s => XmlHelper.NameEquals(s.Name, name)); i++)
            {
                name = table + i.ToString();
            }
            set = GetOrCreateEntitySet(name);
            set.Schema = schema;
            set.TableName = table;
            // Each description is taken from the model type when it has one, otherwise from the
            // model set, independently of the other.
            set.ShortDescription = modelEntityType.ShortDescription ?? modelEntitySet.ShortDescription;
            set.LongDescription = modelEntityType.LongDescription ?? modelEntitySet.LongDescription;
            return set;
        }

        public StoreEntityType GetOrCreateEntityType(string name)
        {
            StoreEntityType type = XmlHelper.FindByName(EntityTypes, name);
            if (type == null)
            {
                XmlElement element = File.CreateElement("EntityType", Element.NamespaceURI);
                element.SetAttribute("Name", name);
                // The new type starts with an empty Key, which GetOrCreateMember uses as an anchor
                // when no Property exists yet.
                element.AppendChild(File.CreateElement("Key", Element.NamespaceURI));
                XmlHelper.InsertAfterLast(Element, element, "EntityType", "EntityContainer");
                File.Changed();
                type = WrapEntityType(element);
            }
            return type;
        }

        public StoreEntityType GetOrCreateEntityType(ModelEntityType modelEntityType)
        {
            // Uses the model type's unqualified Name, so a store type of that name is reused if
            // present.
            StoreEntityType type = GetOrCreateEntityType(modelEntityType.Name);
            // Descriptions are copied only when the store type has neither, so a found type that
            // already carries one keeps its own.
            if (type.ShortDescription == null && type.LongDescription == null)
            {
                type.ShortDescription = modelEntityType.ShortDescription;
                type.LongDescription = modelEntityType.LongDescription;
            }
            return type;
        }

        public StoreFunction AddFunction(string name)
        {
            // Unlike the GetOrCreate methods this never looks for an existing function, so two
            // calls with one name add two Function elements.
            XmlElement element = File.CreateElement("Function", Element.NamespaceURI);
            element.SetAttribute("Name", name);
            element.SetAttribute("Aggregate", "false");
            element.SetAttribute("BuiltIn", "false");
            element.SetAttribute("NiladicFunction", "false");
            // Written explicitly because IsComposable reads as true when the attribute is missing.
            element.SetAttribute("IsComposable", "false");
            element.SetAttribute("ParameterTypeSemantics", "AllowImplicitConversion");
            element.SetAttribute("Schema", "dbo");
            XmlHelper.InsertAfterLast(Element, element, "Function", "Association", "EntityType", "EntityContainer");
            File.Changed();
            return File.Wrap(element, e => new StoreFunction(File, e));
        }

        /// <summary>
        /// Adds a foreign key: From is the dependent table, To the principal; keys pairs (foreign key column,
        /// primary key column).
        /// </summary>
        public StoreAssociationSet AddAssociation(string name, StoreEntitySet fromEntitySet, StoreEntitySet toEntitySet,
            StoreEntityType fromEntityType, StoreEntityType toEntityType, string fromRole, string toRole,
            MultiplicityTypeEnum fromMultiplicity, MultiplicityTypeEnum toMultiplicity,
            List<Tuple<StoreMemberProperty, StoreMemberProperty>> keys)
        {
            string ns = Element.NamespaceURI;
            // The two ends need different roles, so a self-referencing key, e.g. Employee to
            // Employee, gets roles Employee and Employee1.
            if (toRole == fromRole)
            {
                toRole = toRole + "1";
            }
            // Null keys stay null; otherwise each pair is turned into (foreign key column name,
            // primary key column name) in the given order.
            XmlElement association = SchemaNames.CreateAssociation(File, ns, name, Qualify(fromEntityType.Name), Qualify(toEntityType.Name),
                fromRole, toRole, fromMultiplicity, toMultiplicity,
                keys == null ? null : keys.Select(k => new Tuple<string, string>(k.Item1.Name, k.Item2.Name)).ToList());
            XmlHelper.InsertAfterLast(Element, association, "Association", "EntityType", "EntityContainer");
            // The association set takes the association's name and points at it by its qualified
            // name; its ends name the sets, not the types.
            XmlElement set = SchemaNames.CreateAssociationSet(File, ns, name, Qualify(name), fromRole, fromEntitySet.Name, toRole, toEntitySet.Name);
            XmlHelper.InsertAfterLast(Container, set, "AssociationSet", "EntitySet");
            File.Changed();
            // Returns the set wrapper; the Association element itself has no wrapper here.
            return File.Wrap(set, e => new StoreAssociationSet(File, e));
        }

        /// <summary>
        /// Removes every entity type, association and function and the container's sets.
        /// </summary>
        public void Clear()
        {
            // The children are copied to a list before any is removed, so removal doesn't change
            // the sequence being walked; child kinds other than these three stay.
            foreach (XmlElement child in XmlHelper.Children(Element, null, Element.NamespaceURI).ToList())
            {
                if (child.LocalName == "EntityType" || child.LocalName == "Association" || child.LocalName == "Function")
                {
                    Element.RemoveChild(child);
                }
            }
            // The container element itself stays; only its EntitySet and AssociationSet children
            // go.
            XmlElement container = Container;
            foreach (XmlElement child in XmlHelper.Children(container, null, Element.NamespaceURI).ToList())
            {
                if (child.LocalName == "EntitySet" || child.LocalName == "AssociationSet")
                {
                    container.RemoveChild(child);
                }
            }
            File.Changed();
        }

        internal StoreEntitySet WrapEntitySet(XmlElement element)
        {
            return File.Wrap(element, e => new StoreEntitySet(File, e));
        }

        internal StoreEntityType WrapEntityType(XmlElement element)
        {
            return File.Wrap(element, e => new StoreEntityType(File, e));
        }

        internal StoreMemberProperty WrapMember(XmlElement element)
        {
            return File.Wrap(element, e => new StoreMemberProperty(File, e));
        }
    }

    /// <summary>
    /// An SSDL EntitySet: a table or a view.
    /// </summary>
    public class StoreEntitySet : EDMXElement
    {
        internal StoreEntitySet(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        public override string FullName
        {
            // Set full names are qualified by the container name, not by the schema namespace used
            // for types.
            get { return File.StorageModel.ContainerName + "." + Name; }
        }

        private bool HasDefiningQuery
        {
            get { return XmlHelper.Child(Element, "DefiningQuery", Element.NamespaceURI) != null; }
        }

        /// <summary>
        /// Schema, else store:Schema (views of the wizard); never null.
        /// </summary>
        public string Schema
        {
            get
            {
                // The plain Schema attribute wins over store:Schema when both are present.
                return GetAttribute("Schema") ?? Element.GetAttribute("Schema", EDMXFile.StoreNamespace) ?? String.Empty;
            }
            set { SetStoreAttribute("Schema", "Schema", value); }
        }

        /// <summary>
        /// Table, else store:Name, else the set name.
        /// </summary>
        public string TableName
        {
            get
            {
                // Order of fallbacks: Table, then store:Name, then the set name; a set "Orders"
                // with neither attribute reports "Orders".
                string table = GetAttribute("Table");
                if (String.IsNullOrEmpty(table))
                {
                    table = Element.GetAttribute("Name", EDMXFile.StoreNamespace);
                }
                return String.IsNullOrEmpty(table) ? Name : table;
            }
            set { SetStoreAttribute("Table", "Name", value); }
        }

        /// <summary>
        /// A set with a DefiningQuery (a view of the wizard) keeps its name in store: attributes.
        /// </summary>
        private void SetStoreAttribute(string name, string storeName, string value)
        {
            // Decides per set: with a DefiningQuery, TableName writes store:Name and Schema writes
            // store:Schema; otherwise they write Table and Schema.
            if (HasDefiningQuery)
            {
                XmlAttribute attribute = File.EDMXDocument.CreateAttribute("store", storeName, EDMXFile.StoreNamespace);
                attribute.Value = value;
                Element.SetAttributeNode(attribute);
            }
            else
            {
                Element.SetAttribute(name, value);
            }
        }

        public StoreTypeEnum StoreType
        {
            // Anything other than "Views", including a missing attribute, reads as a table.
            get { return Element.GetAttribute("Type", EDMXFile.StoreNamespace) == "Views" ? StoreTypeEnum.View : StoreTypeEnum.Table; }
            set
            {
                XmlAttribute attribute = File.EDMXDocument.CreateAttribute("store", "Type", EDMXFile.StoreNamespace);
                attribute.Value = value == StoreTypeEnum.View ? "Views" : "Tables";
                Element.SetAttributeNode(attribute);
            }
        }

        public StoreEntityType EntityType
        {
            // The attribute holds the type's qualified name, which the Index resolves; the setter
            // writes Qualify(value.Name), so value must not be null.
            get { return Index.FindStoreEntityType(GetAttribute("EntityType")); }
            set
            {
                Element.SetAttribute("EntityType", File.StorageModel.Qualify(value.Name));
                File.Changed();
            }
        }

        /// <summary>
        /// Every EntitySetMapping with a MappingFragment for this set.
        /// </summary>
        public IEnumerable<EntitySetMapping> EntitySetMappings
        {
            get { return Index.EntitySetMappingsFor(this); }
        }

        public IEnumerable<StoreAssociationSet> AssociationsFrom
        {
            // Both lists are built at once, so callers get a fixed snapshot rather than a query
            // over the live associations.
            get { return File.StorageModel.AssociationSets.Where(a => a.FromEntitySet == this).ToList(); }
        }

        public IEnumerable<StoreAssociationSet> AssociationsTo
        {
            get { return File.StorageModel.AssociationSets.Where(a => a.ToEntitySet == this).ToList(); }
        }

        /// <summary>
        /// A pure link table: every column is a key column and a foreign key column of an outgoing association.
        /// </summary>
        public bool IsJunctionCandidate
        {
            get
            {
                // Without an entity type there are no columns to check, so the set is never a
                // candidate.
                StoreEntityType type = EntityType;
                if (type == null)
                {
                    return false;
                }
                List<StoreMemberProperty> members = type.MemberProperties.ToList();
                List<StoreAssociationSet> associations = AssociationsFrom.ToList();
                List<StoreMemberProperty> fkColumns = associations.SelectMany(a => a.Keys).Select(k => k.Item1).ToList();
                // Needs exactly two outgoing foreign keys and every column both a key and one of
                // their foreign key columns: OrderTags(OrderId, TagId) qualifies, but adding a
                // Note column, a third key or having no columns at all does not.
                return associations.Count == 2 && members.Count > 0 && members.All(m => m.IsKey && fkColumns.Contains(m));
            }
        }

        /// <summary>
        /// Removes the set and the association sets that use it.
        /// </summary>
        public void Remove()
        {
            // The associations are collected before any is removed; the set's EntityType element
            // is left in place.
            foreach (StoreAssociationSet association in File.StorageModel.AssociationSets.Where(a => a.FromEntitySet == this || a.ToEntitySet == this).ToList())
            {
                association.Remove();
            }
            RemoveElement();
        }
    }

    /// <summary>
    /// An SSDL EntityType: the columns of a table or view.
    /// </summary>
    public class StoreEntityType : EDMXElement
    {
        internal StoreEntityType(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        public override string FullName
        {
            get { return File.StorageModel.Qualify(Name); }
        }

        public StoreEntitySet EntitySet
        {
            get { return Index.StoreEntitySetFor(this); }
        }

        /// <summary>
        /// The columns in document (column) order.
        /// </summary>
        public IEnumerable<StoreMemberProperty> MemberProperties
        {
            // Columns come from Index.MembersOf and are wrapped into a list that doesn't follow
            // later changes to the element.
            get { return Index.MembersOf(Element).Select(e => File.StorageModel.WrapMember(e)).ToList(); }
        }

        /// <summary>
        /// Adds an XML comment inside the type, as the EF wizard does for excluded columns.
        /// </summary>
        public void AddComment(string comment)
        {
            // A comment with exactly the same text already present makes the call do nothing, so
            // repeated calls add it once.
            foreach (XmlNode node in Element.ChildNodes)
            {
                if (node is XmlComment && node.Value == comment)
                {
                    return;
                }
            }
            Element.AppendChild(File.EDMXDocument.CreateComment(comment));
        }

        public StoreMemberProperty GetOrCreateMember(string name)
        {
            // Defaults to nvarchar and to appending after the last column.
            return GetOrCreateMember(name, "nvarchar", 0);
        }

        public StoreMemberProperty GetOrCreateMember(string name, string type)
        {
            return GetOrCreateMember(name, type, 0);
        }

        /// <summary>
        /// Finds a column by name, else adds it at the 1-based ordinal among the columns (0 appends).
        /// </summary>
        public StoreMemberProperty GetOrCreateMember(string name, string type, int ordinal)
        {
            // An existing column is returned as it is, even when its type differs from the type
            // argument.
            StoreMemberProperty member = XmlHelper.FindByName(MemberProperties, name);
            if (member != null)
            {
                return member;
            }
            XmlElement element = File.CreateElement("Property", Element.NamespaceURI);
            element.SetAttribute("Name", name);
            // An empty or null type falls back to nvarchar.
            element.SetAttribute("Type", String.IsNullOrEmpty(type) ? "nvarchar" : type);
            List<XmlElement> properties = XmlHelper.Children(Element, "Property", Element.NamespaceURI).ToList();
            // Ordinal 2 with three columns inserts before the current second one, making the new
            // column second; 0, negatives and 4 or more append after the last Property, or after
            // Key when there is none.
            if (ordinal > 0 && ordinal <= properties.Count)
            {
                Element.InsertBefore(element, properties[ordinal - 1]);
            }
            else
            {
                XmlHelper.InsertAfterLast(Element, element, "Property", "Key");
            }
            File.Changed();
            return File.StorageModel.WrapMember(element);
        }

        public void Remove()
        {
            RemoveElement();
        }
    }

    /// <summary>
    /// An SSDL Function: a stored procedure or a function.
    /// </summary>
    public class StoreFunction : EDMXElement
    {
        internal StoreFunction(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        public override string FullName
        {
            get { return File.StorageModel.Qualify(Name); }
        }

        public string FunctionName
        {
            // Falls back to Name; the setter hands SetAttribute null instead of a value equal to
            // Name.
            get { return GetAttribute("StoreFunctionName") ?? Name; }
            set { SetAttribute("StoreFunctionName", value == Name ? null : value); }
        }

        public string Schema
        {
            get { return GetAttribute("Schema") ?? Element.GetAttribute("Schema", EDMXFile.StoreNamespace) ?? String.Empty; }
            set { Element.SetAttribute("Schema", value); }
        }

        public bool IsComposable
        {
            // Missing IsComposable counts as true, the other flags as false.
            get { return GetBool("IsComposable", true); }
            set { SetBool("IsComposable", value); }
        }

        public bool BuiltIn
        {
            get { return GetBool("BuiltIn", false); }
            set { SetBool("BuiltIn", value); }
        }

        public bool NiladicFunction
        {
            get { return GetBool("NiladicFunction", false); }
            set { SetBool("NiladicFunction", value); }
        }

        public bool Aggregate
        {
            get { return GetBool("Aggregate", false); }
        }

        public ParameterTypeSemanticsEnum ParameterTypeSemantics
        {
            get { return EnumMaps.ParseParameterTypeSemantics(GetAttribute("ParameterTypeSemantics")); }
            set { Element.SetAttribute("ParameterTypeSemantics", EnumMaps.ToXml(value)); }
        }

        /// <summary>
        /// The return type of a function; null for a procedure.
        /// </summary>
        public string ReturnType
        {
            get { return GetAttribute("ReturnType"); }
            // An empty return type is handed over as null, the form used for procedures.
            set { SetAttribute("ReturnType", String.IsNullOrEmpty(value) ? null : value); }
        }

        public string CommandText
        {
            get
            {
                XmlElement text = XmlHelper.Child(Element, "CommandText", Element.NamespaceURI);
                // Null when the function has no CommandText element.
                return text == null ? null : text.InnerText;
            }
        }

        public IEnumerable<StoreFunctionParameter> Parameters
        {
            get
            {
                // Both lists are built inside the lock, so the elements are read and wrapped
                // before it is released and the result doesn't depend on later changes.
                lock (File.SyncRoot)
                {
                    return XmlHelper.Children(Element, "Parameter", Element.NamespaceURI).ToList()
                        .Select(e => File.Wrap(e, x => new StoreFunctionParameter(File, x))).ToList();
                }
            }
        }

        public void ClearParameters()
        {
            // Copied to a list first so removing a parameter doesn't disturb the walk.
            foreach (XmlElement parameter in XmlHelper.Children(Element, "Parameter", Element.NamespaceURI).ToList())
            {
                Element.RemoveChild(parameter);
            }
            File.Changed();
        }

        /// <summary>
        /// Adds a parameter at its 1-based ordinal among the parameters (appends when past the end).
        /// </summary>
        public StoreFunctionParameter AddParameter(string name, string type, int ordinal)
        {
            XmlElement element = File.CreateElement("Parameter", Element.NamespaceURI);
            element.SetAttribute("Name", name);
            element.SetAttribute("Type", type);
            // Every added parameter has Mode "In"; callers change the mode elsewhere.
            element.SetAttribute("Mode", "In");
            List<XmlElement> parameters = XmlHelper.Children(Element, "Parameter", Element.NamespaceURI).ToList();
            // Ordinal 1 inserts before the current first parameter; 0 or past the end places it
            // with InsertAfterLast after the Parameter, CommandText or Documentation siblings.
            if (ordinal > 0 && ordinal <= parameters.Count)
            {
                Element.InsertBefore(element, parameters[ordinal - 1]);
            }
            else
            {
                XmlHelper.InsertAfterLast(Element, element, "Parameter", "CommandText", "Documentation");
            }
            File.Changed();
            return File.Wrap(element, e => new StoreFunctionParameter(File, e));
        }

        public void Remove()
        {
            RemoveElement();
        }
    }

    /// <summary>
    /// A Parameter of an SSDL Function.
    /// </summary>
    public class StoreFunctionParameter : EDMXElement
    {
        internal StoreFunctionParameter(EDMXFile file, XmlElement element)
            : base(file, element)
        {
        }

        public override string FullName
        {
            // Built from the parent Function's name, e.g. "App.Store.GetOrders.customerId"; a
            // parameter whose element has no parent makes the call throw a NullReferenceException.
            get { return File.StorageModel.Qualify(((XmlElement)Element.ParentNode).GetAttribute("Name")) + "." + Name; }
        }

        public string DataType
        {
            get { return Element.GetAttribute("Type"); }
            set { Element.SetAttribute("Type", value); }
        }

        public int MaxLength
        {
            get { return GetInt("MaxLength"); }
            set { SetInt("MaxLength", value); }
        }

        /// <summary>
        /// MaxLength alone can't tell a missing attribute from a stored value; this checks
        /// presence.
        /// </summary>
        public bool MaxLengthSpecified
        {
            get { return Element.HasAttribute("MaxLength"); }
        }

        public bool MaxLengthApplies
        {
            get { return StoreTypes.MaxLengthApplies(DataType); }
        }

        public int Precision
        {
            get { return GetInt("Precision"); }
            set { SetInt("Precision", value); }
        }

        public int Scale
        {
            get { return GetInt("Scale"); }
            set { SetInt("Scale", value); }
        }

        /// <summary>
        /// Only Precision is checked, so a parameter with Scale but no Precision counts as not
        /// specified.
        /// </summary>
        public bool PrecisionScaleSpecified
        {
            get { return Element.HasAttribute("Precision"); }
        }

        public bool FixedLength
        {
            get { return GetBool("FixedLength", false); }
        }

        public ParameterModeEnum Mode
        {
            get { return EnumMaps.ParseParameterMode(GetAttribute("Mode")); }
        }

        /// <summary>
        /// The parameter type for CREATE PROCEDURE/FUNCTION: type(n), type(max) or type(p,s).
        /// </summary>
        public string DataTypeDescription
        {
            get { return StoreTypes.Describe(DataType, MaxLength, Precision, Scale); }
        }
    }
}
