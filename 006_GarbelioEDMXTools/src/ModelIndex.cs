/*
 * Builds, in one constructor pass, the lookups over the conceptual model, storage model and
 * mapping sections of an EDMX document. These are wrapper lists in document order, name maps,
 * type-to-set maps, and both directions of the ScalarProperty links between model members and
 * columns. Types and sets are indexed before mappings, because mapping entries are resolved
 * through the name maps filled earlier. Names that do not resolve are collected in Errors, not
 * thrown. The member wrappers' StoreMembers and ModelMembers queries are served here. NameMap
 * provides exact-first, then case-insensitive lookup, where the first entry of a name wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GarbelioEDMXTools
{
    /// <summary>
    /// The lookups of one state of the document: the wrappers in document order, names resolved, and the
    /// mapping in both directions. Built under the file's lock after each change and not changed afterwards,
    /// so several threads may read it.
    /// </summary>
    internal class ModelIndex
    {
        /// <summary>
        /// The change count passed in by the caller, identifying the document state this index
        /// describes.
        /// </summary>
        public readonly int ChangeCount;
        /// <summary>
        /// One entry for each unresolved reference found while building; the build itself continues
        /// past them.
        /// </summary>
        public readonly List<Exception> Errors = new List<Exception>();

        public readonly List<ModelEntitySet> ModelEntitySets;
        public readonly List<ModelEntityType> ModelEntityTypes;
        public readonly List<ModelAssociationSet> ModelAssociationSets;
        public readonly List<StoreEntitySet> StoreEntitySets;
        public readonly List<StoreEntityType> StoreEntityTypes;
        public readonly List<StoreAssociationSet> StoreAssociationSets;
        public readonly List<StoreFunction> StoreFunctions;
        public readonly List<EntitySetMapping> EntitySetMappings = new List<EntitySetMapping>();
        public readonly List<AssociationSetMapping> AssociationSetMappings = new List<AssociationSetMapping>();

        /// <summary>
        /// Store sets mapped by an AssociationSetMapping (junction tables and foreign key tables).
        /// </summary>
        public readonly HashSet<StoreEntitySet> AssociationMappedSets = new HashSet<StoreEntitySet>();

        /// <summary>
        /// Columns used by a Condition or by an AssociationSetMapping.
        /// </summary>
        public readonly HashSet<StoreMemberProperty> OtherwiseMappedColumns = new HashSet<StoreMemberProperty>();

        /// <summary>
        /// The model types named by an EntityTypeMapping.
        /// </summary>
        public readonly HashSet<ModelEntityType> MappedTypes = new HashSet<ModelEntityType>();

        private readonly EDMXFile _file;
        private readonly ConceptualModel _csdl;
        private readonly StorageModel _ssdl;
        /// <summary>
        /// Types and associations are keyed by local name; sets by their Name attribute.
        /// </summary>
        private readonly NameMap<ModelEntitySet> _modelSets = new NameMap<ModelEntitySet>();
        private readonly NameMap<ModelEntityType> _modelTypes = new NameMap<ModelEntityType>();
        private readonly NameMap<XmlElement> _complexTypes = new NameMap<XmlElement>();
        private readonly NameMap<XmlElement> _modelAssociations = new NameMap<XmlElement>();
        private readonly NameMap<StoreEntitySet> _storeSets = new NameMap<StoreEntitySet>();
        private readonly NameMap<StoreEntityType> _storeTypes = new NameMap<StoreEntityType>();
        private readonly NameMap<XmlElement> _storeAssociations = new NameMap<XmlElement>();
        /// <summary>
        /// If several sets name the same type, the first set in document order is kept.
        /// </summary>
        private readonly Dictionary<ModelEntityType, ModelEntitySet> _modelSetOfType = new Dictionary<ModelEntityType, ModelEntitySet>();
        private readonly Dictionary<StoreEntityType, StoreEntitySet> _storeSetOfType = new Dictionary<StoreEntityType, StoreEntitySet>();
        /// <summary>
        /// Keyed by the type element. These lists let MembersOf and NavigationPropertiesOf avoid
        /// rescanning the XML.
        /// </summary>
        private readonly Dictionary<XmlElement, List<XmlElement>> _members = new Dictionary<XmlElement, List<XmlElement>>();
        private readonly Dictionary<XmlElement, List<XmlElement>> _navigationProperties = new Dictionary<XmlElement, List<XmlElement>>();
        /// <summary>
        /// Keyed by the mapping's Name, which is the conceptual set name, compared without case;
        /// the first mapping of a name is kept.
        /// </summary>
        private readonly Dictionary<string, EntitySetMapping> _mappingOfModelSet = new Dictionary<string, EntitySetMapping>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// For each store set, the mappings with at least one fragment on it, each listed once.
        /// </summary>
        private readonly Dictionary<StoreEntitySet, List<EntitySetMapping>> _mappingsOfStoreSet = new Dictionary<StoreEntitySet, List<EntitySetMapping>>();
        private readonly Dictionary<EntitySetMapping, List<MappingFragmentInfo>> _fragments = new Dictionary<EntitySetMapping, List<MappingFragmentInfo>>();
        /// <summary>
        /// Per mapping, a (column, member, mapped entity type) triple for each resolved
        /// ScalarProperty.
        /// </summary>
        private readonly Dictionary<EntitySetMapping, List<Tuple<StoreMemberProperty, ModelMemberProperty, ModelEntityType>>> _memberMappings = new Dictionary<EntitySetMapping, List<Tuple<StoreMemberProperty, ModelMemberProperty, ModelEntityType>>>();
        private readonly Dictionary<ModelMemberProperty, List<StoreMemberProperty>> _storeMembers = new Dictionary<ModelMemberProperty, List<StoreMemberProperty>>();
        private readonly Dictionary<StoreMemberProperty, List<ModelMemberProperty>> _modelMembers = new Dictionary<StoreMemberProperty, List<ModelMemberProperty>>();
        /// <summary>
        /// Keyed by both member and column wrappers, so the ScalarProperty elements can be found
        /// from either side.
        /// </summary>
        private readonly Dictionary<EDMXElement, List<XmlElement>> _scalarProperties = new Dictionary<EDMXElement, List<XmlElement>>();

        public ModelIndex(EDMXFile file, int changeCount)
        {
            ChangeCount = changeCount;
            _file = file;
            _csdl = file.ConceptualModel;
            _ssdl = file.StorageModel;
            // Children are searched in these namespace URIs, so elements from other namespaces are
            // not indexed.
            string edm = _csdl.Element.NamespaceURI;
            string ssdl = _ssdl.Element.NamespaceURI;

            // conceptual model
            ModelEntityTypes = XmlHelper.Children(_csdl.Element, "EntityType", edm).Select(e => _csdl.WrapEntityType(e)).ToList();
            // Types are indexed before the entity sets, because each set's EntityType is resolved
            // through _modelTypes.
            foreach (ModelEntityType type in ModelEntityTypes)
            {
                _modelTypes.Add(type.Name, type);
                IndexMembers(type.Element);
            }
            // Complex types are kept by name so that ComplexProperty mappings can be resolved, and
            // their members are cached like entity members.
            foreach (XmlElement complexType in XmlHelper.Children(_csdl.Element, "ComplexType", edm))
            {
                _complexTypes.Add(complexType.GetAttribute("Name"), complexType);
                IndexMembers(complexType);
            }
            foreach (XmlElement association in XmlHelper.Children(_csdl.Element, "Association", edm))
            {
                _modelAssociations.Add(association.GetAttribute("Name"), association);
            }
            XmlElement container = XmlHelper.Child(_csdl.Element, "EntityContainer", edm);
            ModelEntitySets = XmlHelper.Children(container, "EntitySet", edm).Select(e => _csdl.WrapEntitySet(e)).ToList();
            foreach (ModelEntitySet set in ModelEntitySets)
            {
                _modelSets.Add(set.Name, set);
                // The set's EntityType is a qualified name; FindModelEntityType reduces it to a
                // local name before the lookup.
                ModelEntityType type = FindModelEntityType(set.GetAttribute("EntityType"));
                if (type == null)
                {
                    Errors.Add(new InvalidOperationException("The type of the conceptual entity set " + set.Name + " is not found: " + set.GetAttribute("EntityType")));
                }
                else if (!_modelSetOfType.ContainsKey(type))
                {
                    _modelSetOfType.Add(type, set);
                }
            }
            ModelAssociationSets = XmlHelper.Children(container, "AssociationSet", edm).Select(e => _csdl.WrapAssociationSet(e)).ToList();

            // storage model
            StoreEntityTypes = XmlHelper.Children(_ssdl.Element, "EntityType", ssdl).Select(e => _ssdl.WrapEntityType(e)).ToList();
            foreach (StoreEntityType type in StoreEntityTypes)
            {
                _storeTypes.Add(type.Name, type);
                IndexMembers(type.Element);
            }
            foreach (XmlElement association in XmlHelper.Children(_ssdl.Element, "Association", ssdl))
            {
                _storeAssociations.Add(association.GetAttribute("Name"), association);
            }
            StoreFunctions = XmlHelper.Children(_ssdl.Element, "Function", ssdl).Select(e => file.Wrap(e, x => new StoreFunction(file, x))).ToList();
            XmlElement storeContainer = XmlHelper.Child(_ssdl.Element, "EntityContainer", ssdl);
            StoreEntitySets = XmlHelper.Children(storeContainer, "EntitySet", ssdl).Select(e => _ssdl.WrapEntitySet(e)).ToList();
            foreach (StoreEntitySet set in StoreEntitySets)
            {
                _storeSets.Add(set.Name, set);
                StoreEntityType type = FindStoreEntityType(set.GetAttribute("EntityType"));
                if (type == null)
                {
                    Errors.Add(new InvalidOperationException("The type of the storage entity set " + set.Name + " is not found: " + set.GetAttribute("EntityType")));
                }
                else if (!_storeSetOfType.ContainsKey(type))
                {
                    _storeSetOfType.Add(type, set);
                }
            }
            StoreAssociationSets = XmlHelper.Children(storeContainer, "AssociationSet", ssdl).Select(e => file.Wrap(e, x => new StoreAssociationSet(file, x))).ToList();

            // mapping
            XmlElement msl = file.CSMapping.Element;
            // Mappings come last because they resolve model sets, model types, store sets and
            // columns. EntitySetMappings are indexed before AssociationSetMappings.
            foreach (XmlElement mappingElement in XmlHelper.Children(msl, "EntitySetMapping", msl.NamespaceURI))
            {
                IndexEntitySetMapping(file.Wrap(mappingElement, e => new EntitySetMapping(file, e)));
            }
            foreach (XmlElement mappingElement in XmlHelper.Children(msl, "AssociationSetMapping", msl.NamespaceURI))
            {
                IndexAssociationSetMapping(file.Wrap(mappingElement, e => new AssociationSetMapping(file, e)));
            }
        }

        private void IndexMembers(XmlElement type)
        {
            _members[type] = XmlHelper.Children(type, "Property", type.NamespaceURI).ToList();
            _navigationProperties[type] = XmlHelper.Children(type, "NavigationProperty", type.NamespaceURI).ToList();
        }

        private void IndexEntitySetMapping(EntitySetMapping mapping)
        {
            string ns = mapping.Element.NamespaceURI;
            EntitySetMappings.Add(mapping);
            // Every mapping goes into EntitySetMappings, but for the lookup by name only the first
            // of equal names is kept.
            if (!_mappingOfModelSet.ContainsKey(mapping.Name))
            {
                _mappingOfModelSet.Add(mapping.Name, mapping);
            }
            // A mapping with no matching conceptual set is reported and still indexed.
            if (FindModelEntitySet(mapping.Name) == null)
            {
                Errors.Add(new InvalidOperationException("The mapping " + mapping.Name + " names no conceptual entity set."));
            }
            List<MappingFragmentInfo> fragments = new List<MappingFragmentInfo>();
            List<Tuple<StoreMemberProperty, ModelMemberProperty, ModelEntityType>> memberMappings = new List<Tuple<StoreMemberProperty, ModelMemberProperty, ModelEntityType>>();
            foreach (XmlElement typeMapping in XmlHelper.Children(mapping.Element, "EntityTypeMapping", ns))
            {
                List<ModelEntityType> types = new List<ModelEntityType>();
                // One EntityTypeMapping may name several types. Unknown names are reported and
                // left out of the fragment's types.
                foreach (string typeName in TypeNames(typeMapping.GetAttribute("TypeName")))
                {
                    ModelEntityType type = FindModelEntityType(typeName);
                    if (type == null)
                    {
                        Errors.Add(new InvalidOperationException("The mapping " + mapping.Name + " names an unknown type: " + typeName));
                    }
                    else
                    {
                        types.Add(type);
                        MappedTypes.Add(type);
                    }
                }
                foreach (XmlElement fragmentElement in XmlHelper.Children(typeMapping, "MappingFragment", ns))
                {
                    MappingFragmentInfo fragment = new MappingFragmentInfo();
                    // Every fragment of this EntityTypeMapping shares the same types list.
                    fragment.Types = types;
                    fragment.StoreEntitySet = FindStoreEntitySet(fragmentElement.GetAttribute("StoreEntitySet"));
                    if (fragment.StoreEntitySet == null)
                    {
                        Errors.Add(new InvalidOperationException("The mapping " + mapping.Name + " names an unknown store entity set: " + fragmentElement.GetAttribute("StoreEntitySet")));
                    }
                    // The fragment is kept even when its store set does not resolve; only the
                    // store-set lookup skips it.
                    fragments.Add(fragment);
                    if (fragment.StoreEntitySet != null)
                    {
                        List<EntitySetMapping> mappings;
                        if (!_mappingsOfStoreSet.TryGetValue(fragment.StoreEntitySet, out mappings))
                        {
                            mappings = new List<EntitySetMapping>();
                            _mappingsOfStoreSet.Add(fragment.StoreEntitySet, mappings);
                        }
                        if (!mappings.Contains(mapping))
                        {
                            mappings.Add(mapping);
                        }
                    }
                    // A null storeType makes FindStoreMember return null. Conditions are then
                    // skipped, and every ScalarProperty of the fragment is reported as unresolved.
                    StoreEntityType storeType = fragment.StoreEntitySet == null ? null : FindStoreEntityType(fragment.StoreEntitySet.GetAttribute("EntityType"));
                    foreach (XmlElement condition in XmlHelper.Children(fragmentElement, "Condition", ns))
                    {
                        StoreMemberProperty column = FindStoreMember(storeType, condition.GetAttribute("ColumnName"));
                        if (column != null)
                        {
                            OtherwiseMappedColumns.Add(column);
                        }
                    }
                    // Each mapped type is indexed against its own members plus inherited ones. A
                    // ScalarProperty under "IsTypeOf(A);B" therefore adds one triple for A and one
                    // for B.
                    foreach (ModelEntityType type in types)
                    {
                        IndexScalarProperties(mapping, fragmentElement, fragment, storeType, InheritedMembers(type), type, memberMappings);
                    }
                }
            }
            _fragments[mapping] = fragments;
            _memberMappings[mapping] = memberMappings;
        }

        /// <summary>
        /// The ScalarProperties of a fragment, those in ComplexProperty elements included.
        /// </summary>
        private void IndexScalarProperties(EntitySetMapping mapping, XmlElement parent, MappingFragmentInfo fragment, StoreEntityType storeType,
            List<XmlElement> members, ModelEntityType type, List<Tuple<StoreMemberProperty, ModelMemberProperty, ModelEntityType>> memberMappings)
        {
            string ns = parent.NamespaceURI;
            // Each child is dispatched by LocalName; children other than ComplexProperty and
            // ScalarProperty are passed over.
            foreach (XmlElement child in XmlHelper.Children(parent, null, ns))
            {
                if (child.LocalName == "ComplexProperty")
                {
                    // The ComplexProperty TypeName is resolved to a complex type by local name.
                    // Its nested ScalarProperties are then matched against that complex type's
                    // members, while keeping the same store type and entity type. An unknown
                    // complex type is skipped without an error.
                    XmlElement complexType = _complexTypes.Find(_csdl.LocalName(child.GetAttribute("TypeName")));
                    List<XmlElement> complexMembers;
                    if (complexType != null && _members.TryGetValue(complexType, out complexMembers))
                    {
                        IndexScalarProperties(mapping, child, fragment, storeType, complexMembers, type, memberMappings);
                    }
                    continue;
                }
                if (child.LocalName != "ScalarProperty")
                {
                    continue;
                }
                fragment.ScalarProperties.Add(child);
                StoreMemberProperty column = FindStoreMember(storeType, child.GetAttribute("ColumnName"));
                // Member names match case-sensitively. The first match wins, and InheritedMembers
                // lists a type's own properties before its base's.
                XmlElement memberElement = members.FirstOrDefault(m => m.GetAttribute("Name") == child.GetAttribute("Name"));
                if (column == null || memberElement == null)
                {
                    Errors.Add(new InvalidOperationException("The mapping " + mapping.Name + " of " + child.GetAttribute("Name") + " to column " + child.GetAttribute("ColumnName") + " does not resolve."));
                    continue;
                }
                ModelMemberProperty member = _csdl.WrapMember(memberElement);
                memberMappings.Add(new Tuple<StoreMemberProperty, ModelMemberProperty, ModelEntityType>(column, member, type));
                AddTo(_storeMembers, member, column);
                AddTo(_modelMembers, column, member);
                // The same ScalarProperty element is recorded under the member and under the
                // column, so removing either finds it.
                AddTo(_scalarProperties, member, child);
                AddTo(_scalarProperties, column, child);
            }
        }

        private void IndexAssociationSetMapping(AssociationSetMapping mapping)
        {
            string ns = mapping.Element.NamespaceURI;
            AssociationSetMappings.Add(mapping);
            StoreEntitySet set = FindStoreEntitySet(mapping.GetAttribute("StoreEntitySet"));
            if (set == null)
            {
                Errors.Add(new InvalidOperationException("The association mapping " + mapping.Name + " names an unknown store entity set."));
                // Without a resolved store set no columns can be found, so none are marked.
                return;
            }
            AssociationMappedSets.Add(set);
            StoreEntityType storeType = FindStoreEntityType(set.GetAttribute("EntityType"));
            // GetElementsByTagName("*") walks every descendant at any depth and in any namespace;
            // the LocalName filter picks out the two relevant kinds.
            foreach (XmlElement child in mapping.Element.GetElementsByTagName("*").OfType<XmlElement>())
            {
                if (child.LocalName == "ScalarProperty" || child.LocalName == "Condition")
                {
                    StoreMemberProperty column = FindStoreMember(storeType, child.GetAttribute("ColumnName"));
                    if (column != null)
                    {
                        OtherwiseMappedColumns.Add(column);
                        // Only ScalarProperty elements are recorded for removal. Association
                        // columns are not added to the member/column maps, which hold entity
                        // mappings only.
                        if (child.LocalName == "ScalarProperty")
                        {
                            AddTo(_scalarProperties, column, child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the list on first use and skips values already present, so a repeated pairing is
        /// listed once.
        /// </summary>
        private static void AddTo<TKey, TValue>(Dictionary<TKey, List<TValue>> map, TKey key, TValue value)
        {
            List<TValue> list;
            if (!map.TryGetValue(key, out list))
            {
                list = new List<TValue>();
                map.Add(key, list);
            }
            if (!list.Contains(value))
            {
                list.Add(value);
            }
        }

        /// <summary>
        /// The Property elements of the type and its base types.
        /// </summary>
        private List<XmlElement> InheritedMembers(ModelEntityType type)
        {
            List<XmlElement> result = new List<XmlElement>();
            HashSet<XmlElement> seen = new HashSet<XmlElement>();
            // The seen set stops a BaseType cycle. With A based on B and B based on A, starting at
            // A gives A's then B's members and stops. An unresolved base name ends the walk.
            while (type != null && seen.Add(type.Element))
            {
                result.AddRange(MembersOf(type.Element));
                string baseType = type.GetAttribute("BaseType");
                type = String.IsNullOrEmpty(baseType) ? null : FindModelEntityType(baseType);
            }
            return result;
        }

        private StoreMemberProperty FindStoreMember(StoreEntityType type, string name)
        {
            if (type == null)
            {
                return null;
            }
            // Column names match case-sensitively against the cached Property elements of the
            // store type.
            XmlElement element = MembersOf(type.Element).FirstOrDefault(m => m.GetAttribute("Name") == name);
            return element == null ? null : _ssdl.WrapMember(element);
        }

        /// <summary>
        /// The type names of an EntityTypeMapping TypeName: "IsTypeOf(ns.A);ns.B" gives ns.A and ns.B.
        /// </summary>
        public static IEnumerable<string> TypeNames(string typeName)
        {
            // A null input is treated as empty and yields no names. Trace: "IsTypeOf(ns.A);ns.B"
            // splits into "IsTypeOf(ns.A)" and "ns.B". The first has length 14, so Substring(9, 4)
            // gives "ns.A". Empty parts are dropped.
            foreach (string part in (typeName ?? String.Empty).Split(';'))
            {
                string name = part.Trim();
                if (name.StartsWith("IsTypeOf(", StringComparison.Ordinal) && name.EndsWith(")", StringComparison.Ordinal))
                {
                    name = name.Substring(9, name.Length - 10).Trim();
                }
                if (name.Length > 0)
                {
                    yield return name;
                }
            }
        }

        public List<XmlElement> MembersOf(XmlElement type)
        {
            List<XmlElement> members;
            // Elements not indexed at build time get a fresh scan of the document on each call.
            return _members.TryGetValue(type, out members) ? members : XmlHelper.Children(type, "Property", type.NamespaceURI).ToList();
        }

        public List<XmlElement> NavigationPropertiesOf(XmlElement type)
        {
            List<XmlElement> navigationProperties;
            // Unlike MembersOf, an unindexed element gives an empty list rather than a scan.
            return _navigationProperties.TryGetValue(type, out navigationProperties) ? navigationProperties : new List<XmlElement>();
        }

        public ModelEntityType FindModelEntityType(string qualifiedName)
        {
            return _modelTypes.Find(_csdl.LocalName(qualifiedName));
        }

        public ModelEntitySet FindModelEntitySet(string name)
        {
            return _modelSets.Find(name);
        }

        public XmlElement FindModelAssociation(string qualifiedName)
        {
            return _modelAssociations.Find(_csdl.LocalName(qualifiedName));
        }

        public StoreEntityType FindStoreEntityType(string qualifiedName)
        {
            return _storeTypes.Find(_ssdl.LocalName(qualifiedName));
        }

        public StoreEntitySet FindStoreEntitySet(string name)
        {
            return _storeSets.Find(name);
        }

        public XmlElement FindStoreAssociation(string qualifiedName)
        {
            return _storeAssociations.Find(_ssdl.LocalName(qualifiedName));
        }

        public ModelEntitySet ModelEntitySetFor(ModelEntityType type)
        {
            ModelEntitySet set;
            // A null type yields null.
            return type != null && _modelSetOfType.TryGetValue(type, out set) ? set : null;
        }

        public StoreEntitySet StoreEntitySetFor(StoreEntityType type)
        {
            StoreEntitySet set;
            return _storeSetOfType.TryGetValue(type, out set) ? set : null;
        }

        public EntitySetMapping EntitySetMappingFor(ModelEntitySet set)
        {
            EntitySetMapping mapping;
            // The case-insensitive name lookup is confirmed only if the mapping element is still
            // attached. A mapping removed from the document after this index was built yields
            // null.
            return _mappingOfModelSet.TryGetValue(set.Name, out mapping) && mapping.Element.ParentNode != null ? mapping : null;
        }

        public IEnumerable<EntitySetMapping> EntitySetMappingsFor(StoreEntitySet set)
        {
            List<EntitySetMapping> mappings;
            return _mappingsOfStoreSet.TryGetValue(set, out mappings) ? mappings : new List<EntitySetMapping>();
        }

        public List<MappingFragmentInfo> FragmentsOf(EntitySetMapping mapping)
        {
            List<MappingFragmentInfo> fragments;
            return _fragments.TryGetValue(mapping, out fragments) ? fragments : new List<MappingFragmentInfo>();
        }

        public IEnumerable<Tuple<StoreMemberProperty, ModelMemberProperty, ModelEntityType>> MemberMappingsOf(EntitySetMapping mapping)
        {
            List<Tuple<StoreMemberProperty, ModelMemberProperty, ModelEntityType>> result;
            return _memberMappings.TryGetValue(mapping, out result) ? result : new List<Tuple<StoreMemberProperty, ModelMemberProperty, ModelEntityType>>();
        }

        public IEnumerable<StoreMemberProperty> StoreMembersOf(ModelMemberProperty member)
        {
            List<StoreMemberProperty> result;
            return _storeMembers.TryGetValue(member, out result) ? result : new List<StoreMemberProperty>();
        }

        public IEnumerable<ModelMemberProperty> ModelMembersOf(StoreMemberProperty column)
        {
            List<ModelMemberProperty> result;
            return _modelMembers.TryGetValue(column, out result) ? result : new List<ModelMemberProperty>();
        }

        /// <summary>
        /// The ScalarProperty elements that name a model member or a column.
        /// </summary>
        public List<XmlElement> ScalarPropertiesOf(EDMXElement member)
        {
            List<XmlElement> result;
            // Returns a copy, so callers may remove the listed elements from the document while
            // iterating without altering the index.
            return _scalarProperties.TryGetValue(member, out result) ? result.ToList() : new List<XmlElement>();
        }
    }

    /// <summary>
    /// A MappingFragment: the types of its EntityTypeMapping, its store set and its ScalarProperty elements.
    /// </summary>
    internal class MappingFragmentInfo
    {
        /// <summary>
        /// Shared with the other fragments of the same EntityTypeMapping.
        /// </summary>
        public List<ModelEntityType> Types;
        public StoreEntitySet StoreEntitySet;
        /// <summary>
        /// Includes ScalarProperties nested in ComplexProperty elements.
        /// </summary>
        public readonly List<XmlElement> ScalarProperties = new List<XmlElement>();
    }

    /// <summary>
    /// Lookup by name: the exact name first, then ignoring case; the first of equal names wins.
    /// </summary>
    internal class NameMap<T> where T : class
    {
        /// <summary>
        /// Case-sensitive lookup; the first item added under a name is kept.
        /// </summary>
        private readonly Dictionary<string, T> _exact = new Dictionary<string, T>(StringComparer.Ordinal);
        /// <summary>
        /// Case-insensitive fallback. Names differing only in case share one entry here, so the
        /// first added wins.
        /// </summary>
        private readonly Dictionary<string, T> _ignoreCase = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        public void Add(string name, T item)
        {
            if (!_exact.ContainsKey(name))
            {
                _exact.Add(name, item);
            }
            if (!_ignoreCase.ContainsKey(name))
            {
                _ignoreCase.Add(name, item);
            }
        }

        public T Find(string name)
        {
            T item;
            // A null name returns null; otherwise the dictionary lookup would throw.
            if (name == null)
            {
                return null;
            }
            // Example: with "Customer" added, "customer" misses the exact map and is found in the
            // case-insensitive one.
            if (_exact.TryGetValue(name, out item) || _ignoreCase.TryGetValue(name, out item))
            {
                return item;
            }
            return null;
        }
    }
}
