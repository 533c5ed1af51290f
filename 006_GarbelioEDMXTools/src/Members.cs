/*
 * Wraps the Property elements of an EDMX document's conceptual model (CSDL) and storage model
 * (SSDL), and turns their XML attributes into typed properties and into type descriptions for
 * display or for table definitions. Each wrapper keeps the parent element it finds at
 * construction. That parent gives the qualified FullName, the declaring type and the
 * Key/PropertyRef lookup that MemberKeys shares between both models. Mapping relations are
 * answered from the file's Index, not by walking the document. Remove clears the key entry and the
 * ScalarProperty mappings before it drops the element, so nothing is left naming the removed
 * member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GarbelioEDMXTools
{
    /// <summary>
    /// A CSDL Property of an entity type or a complex type.
    /// </summary>
    public class ModelMemberProperty : EDMXElement
    {
        /// <summary>
        /// The EntityType or ComplexType element that holds this Property, read once at
        /// construction. If the element has no element parent, this is null: FullName then
        /// qualifies ".Name", and IsKey reads false.
        /// </summary>
        private readonly XmlElement _parent;

        internal ModelMemberProperty(EDMXFile file, XmlElement element)
            : base(file, element)
        {
            _parent = element.ParentNode as XmlElement;
        }

        public override string FullName
        {
            // Example: a Property "Id" under an element named "Customer" gives
            // Qualify("Customer.Id").
            get { return File.ConceptualModel.Qualify((_parent == null ? String.Empty : _parent.GetAttribute("Name")) + "." + Name); }
        }

        /// <summary>
        /// The declaring entity type; null for a complex type member.
        /// </summary>
        public ModelEntityType EntityType
        {
            // Only an EntityType parent yields a wrapper here. A ComplexType parent yields null
            // and is returned by ModelComplexType instead.
            get { return _parent != null && _parent.LocalName == "EntityType" ? File.ConceptualModel.WrapEntityType(_parent) : null; }
        }

        public ModelComplexType ModelComplexType
        {
            // Uses File.Wrap with a ModelComplexType factory, and only when the parent's local
            // name is ComplexType.
            get { return _parent != null && _parent.LocalName == "ComplexType" ? File.Wrap(_parent, e => new ModelComplexType(File, e)) : null; }
        }

        public string TypeName
        {
            get { return Element.GetAttribute("Type"); }
            set { Element.SetAttribute("Type", value); }
        }

        /// <summary>
        /// For display, e.g. "String(50) nullable, key, identity".
        /// </summary>
        public string TypeDescription
        {
            get
            {
                // Length wins over precision. MaxLength is shown only for String and Binary, and
                // only when it is not 0. Traces: String with MaxLength 50, nullable, key gives
                // "String(50) nullable, key". String with MaxLength -1 gives "String(Max) ...".
                // Decimal with Precision 18, Scale 2, not nullable gives "Decimal(18,2) not null".
                string text = TypeName;
                if (MaxLengthApplies && MaxLength != 0)
                {
                    text += MaxLength < 0 ? "(Max)" : "(" + MaxLength + ")";
                }
                else if (Precision > 0)
                {
                    text += "(" + Precision + "," + Scale + ")";
                }
                text += Nullable ? " nullable" : " not null";
                if (IsKey)
                {
                    text += ", key";
                }
                if (StoreGeneratedPattern == StoreGeneratedPatternEnum.Identity)
                {
                    text += ", identity";
                }
                else if (StoreGeneratedPattern == StoreGeneratedPatternEnum.Computed)
                {
                    text += ", computed";
                }
                return text;
            }
        }

        public bool Nullable
        {
            // An absent Nullable attribute reads as true, because true is passed as the default.
            get { return GetBool("Nullable", true); }
            set { SetBool("Nullable", value); }
        }

        public bool IsKey
        {
            // Key membership is not stored on this element. It lives in the parent's
            // Key/PropertyRef children and is matched by this property's Name.
            get { return MemberKeys.IsKey(File, _parent, Name); }
            set { MemberKeys.SetKey(File, _parent, Name, value); }
        }

        public int MaxLength
        {
            get { return GetInt("MaxLength"); }
            set { SetInt("MaxLength", value); }
        }

        public bool MaxLengthApplies
        {
            // The check is an exact, case-sensitive match on the CSDL type name.
            get { return TypeName == "String" || TypeName == "Binary"; }
        }

        /// <summary>
        /// Written for String and Binary members only.
        /// </summary>
        public bool FixedLength
        {
            get { return GetBool("FixedLength", false); }
            // For a type other than String or Binary, any assignment removes the attribute, so the
            // getter then returns its default of false.
            set { SetFacet("FixedLength", MaxLengthApplies, value); }
        }

        /// <summary>
        /// Written for String members only.
        /// </summary>
        public bool IsUnicode
        {
            get { return GetBool("Unicode", true); }
            // For a non-String type, any assignment removes Unicode, after which the getter
            // returns its default of true.
            set { SetFacet("Unicode", TypeName == "String", value); }
        }

        /// <summary>
        /// Writes the facet only when it applies to the current type, and otherwise deletes it.
        /// This keeps a changed type from carrying a stale facet.
        /// </summary>
        private void SetFacet(string name, bool applies, bool value)
        {
            if (applies)
            {
                SetBool(name, value);
            }
            else
            {
                Element.RemoveAttribute(name);
            }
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

        public string Collation
        {
            get { return GetAttribute("Collation"); }
            // Empty text is turned into null before SetAttribute, so empty and null are treated
            // alike.
            set { SetAttribute("Collation", String.IsNullOrEmpty(value) ? null : value); }
        }

        public string DefaultValue
        {
            get { return GetAttribute("DefaultValue"); }
            set { SetAttribute("DefaultValue", String.IsNullOrEmpty(value) ? null : value); }
        }

        /// <summary>
        /// annotation:StoreGeneratedPattern; None removes it.
        /// </summary>
        public StoreGeneratedPatternEnum StoreGeneratedPattern
        {
            // The attribute lives in the EDMX annotation namespace, not in the Property's own
            // namespace, so it is read by namespace.
            get { return EnumMaps.ParseStoreGeneratedPattern(Element.GetAttribute("StoreGeneratedPattern", EDMXFile.AnnotationNamespace)); }
            set
            {
                // A null from EnumMaps.ToXml means the value has no XML form; the attribute is
                // then removed rather than written empty.
                string text = EnumMaps.ToXml(value);
                if (text == null)
                {
                    Element.RemoveAttribute("StoreGeneratedPattern", EDMXFile.AnnotationNamespace);
                }
                else
                {
                    // The attribute is created with the "annotation" prefix and the namespace,
                    // then attached with SetAttributeNode. That call replaces any existing
                    // attribute with the same local name and namespace.
                    XmlAttribute attribute = File.EDMXDocument.CreateAttribute("annotation", "StoreGeneratedPattern", EDMXFile.AnnotationNamespace);
                    attribute.Value = text;
                    Element.SetAttributeNode(attribute);
                }
            }
        }

        /// <summary>
        /// The SQL Server base type for this member, without a length.
        /// </summary>
        public string SSDLType
        {
            // Derived from TypeName together with the Unicode and FixedLength facets, so changing
            // any of the three can change the result.
            get { return StoreTypes.SSDLTypeFromCSDLType(TypeName, IsUnicode, FixedLength); }
        }

        /// <summary>
        /// The columns this member is mapped to.
        /// </summary>
        public IEnumerable<StoreMemberProperty> StoreMembers
        {
            // Answered from the index of the current document state, which pairs members and
            // columns through resolved ScalarProperty elements.
            get { return Index.StoreMembersOf(this); }
        }

        /// <summary>
        /// Removes the property, its key entry and its ScalarProperty mappings.
        /// </summary>
        public void Remove()
        {
            // The key entry and the mappings are cleared first, while the element and its Name are
            // still in place. This leaves no PropertyRef or ScalarProperty naming the removed
            // property.
            IsKey = false;
            File.CSMapping.RemoveScalarProperties(this);
            RemoveElement();
        }
    }

    /// <summary>
    /// An SSDL Property: a column.
    /// </summary>
    public class StoreMemberProperty : EDMXElement
    {
        /// <summary>
        /// The SSDL EntityType element holding this column, read once at construction.
        /// </summary>
        private readonly XmlElement _parent;
        /// <summary>
        /// Held only in this object and never written to the XML.
        /// </summary>
        private bool _isAlternateKey;

        internal StoreMemberProperty(EDMXFile file, XmlElement element)
            : base(file, element)
        {
            _parent = element.ParentNode as XmlElement;
        }

        public override string FullName
        {
            get { return File.StorageModel.Qualify((_parent == null ? String.Empty : _parent.GetAttribute("Name")) + "." + Name); }
        }

        public StoreEntityType EntityType
        {
            // Any element parent is wrapped as a store entity type; its LocalName is not checked.
            get { return _parent == null ? null : File.StorageModel.WrapEntityType(_parent); }
        }

        private string RawType
        {
            get { return Element.GetAttribute("Type"); }
        }

        private bool IsMaxType
        {
            // The match ignores case, so "NVARCHAR(MAX)" also counts as a max type.
            get { return RawType.EndsWith("(max)", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// The base SQL type name, without "(max)".
        /// </summary>
        public string DataType
        {
            // "(max)" is 5 characters long, so "varchar(max)" yields "varchar".
            get { return IsMaxType ? RawType.Substring(0, RawType.Length - 5) : RawType; }
            set
            {
                // The current max state is kept unless the new value brings its own "(max)". The
                // suffix is written back only if StoreTypes.MaxLengthApplies accepts the new base
                // type. Example: an "nvarchar(max)" column set to "varchar" stays "varchar(max)"
                // if varchar is accepted.
                bool max = IsMaxType;
                if (value.EndsWith("(max)", StringComparison.OrdinalIgnoreCase))
                {
                    value = value.Substring(0, value.Length - 5);
                    max = true;
                }
                Element.SetAttribute("Type", max && StoreTypes.MaxLengthApplies(value) ? value + "(max)" : value);
                // facets the new type does not take are dropped
                if (!StoreTypes.MaxLengthApplies(value))
                {
                    Element.RemoveAttribute("MaxLength");
                    Element.RemoveAttribute("FixedLength");
                }
                // PrecisionScaleApplies reads DataType after Type has been rewritten, so it tests
                // the new type. Only decimal and numeric keep Precision and Scale.
                if (!PrecisionScaleApplies)
                {
                    Element.RemoveAttribute("Precision");
                    Element.RemoveAttribute("Scale");
                }
            }
        }

        /// <summary>
        /// The MaxLength attribute; -1 for a "(max)" type and for xml; 8 for timestamp; else 0.
        /// </summary>
        public int MaxLength
        {
            get
            {
                // An explicit MaxLength attribute wins over everything the type name implies.
                if (Element.HasAttribute("MaxLength"))
                {
                    return GetInt("MaxLength");
                }
                if (IsMaxType)
                {
                    return -1;
                }
                // Without an attribute or a "(max)" suffix, the length comes from the type: xml
                // gives -1, timestamp and rowversion give 8, anything else gives 0.
                switch (DataType.ToLowerInvariant())
                {
                    case "xml":
                        return -1;
                    case "timestamp":
                    case "rowversion":
                        return 8;
                    default:
                        return 0;
                }
            }
            set
            {
                string dataType = DataType;
                // For a type that takes no length, the assignment is ignored without notice.
                if (!StoreTypes.MaxLengthApplies(dataType))
                {
                    return;
                }
                // A negative value becomes a "(max)" type with no MaxLength attribute. So does 0
                // on a type starting with "var" or on nvarchar. Example: 0 on nvarchar gives
                // "nvarchar(max)". 50 on nvarchar rewrites Type to plain "nvarchar" and writes
                // MaxLength 50. 0 on nchar writes MaxLength 0.
                if (value < 0 || (value == 0 && dataType.StartsWith("var", StringComparison.OrdinalIgnoreCase)) || (value == 0 && dataType.Equals("nvarchar", StringComparison.OrdinalIgnoreCase)))
                {
                    Element.SetAttribute("Type", dataType + "(max)");
                    Element.RemoveAttribute("MaxLength");
                }
                else
                {
                    Element.SetAttribute("Type", dataType);
                    SetInt("MaxLength", value);
                }
            }
        }

        public bool MaxLengthApplies
        {
            get { return StoreTypes.MaxLengthApplies(DataType); }
        }

        public bool FixedLength
        {
            get { return GetBool("FixedLength", false); }
            set
            {
                // False removes the attribute rather than writing "false"; the getter defaults to
                // false either way.
                if (value)
                {
                    SetBool("FixedLength", true);
                }
                else
                {
                    Element.RemoveAttribute("FixedLength");
                }
            }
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

        public bool PrecisionScaleApplies
        {
            get
            {
                // DataType has already had "(max)" stripped. The comparison is made on lower case,
                // so "DECIMAL" also matches.
                string type = DataType.ToLowerInvariant();
                return type == "decimal" || type == "numeric";
            }
        }

        public bool Nullable
        {
            get { return GetBool("Nullable", true); }
            set { SetBool("Nullable", value); }
        }

        public bool IsKey
        {
            // Uses the same Key/PropertyRef lookup as model members, on the SSDL entity type.
            get { return MemberKeys.IsKey(File, _parent, Name); }
            set { MemberKeys.SetKey(File, _parent, Name, value); }
        }

        /// <summary>
        /// Set from the database (a unique index); not an SSDL concept, kept on this wrapper only.
        /// </summary>
        public bool IsAlternateKey
        {
            get { return _isAlternateKey; }
            set { _isAlternateKey = value; }
        }

        public StoreGeneratedPatternEnum StoreGeneratedPattern
        {
            // Unlike the model member, this is a plain StoreGeneratedPattern attribute with no
            // annotation namespace.
            get { return EnumMaps.ParseStoreGeneratedPattern(GetAttribute("StoreGeneratedPattern")); }
            set { SetAttribute("StoreGeneratedPattern", EnumMaps.ToXml(value)); }
        }

        public string DefaultValue
        {
            get { return GetAttribute("DefaultValue"); }
            set { SetAttribute("DefaultValue", String.IsNullOrEmpty(value) ? null : value); }
        }

        public string Collation
        {
            get { return GetAttribute("Collation"); }
            set { SetAttribute("Collation", String.IsNullOrEmpty(value) ? null : value); }
        }

        public bool IsBlob
        {
            get
            {
                // The listed types count as blobs whatever their length. Any other type counts
                // only when MaxLength is -1, which covers "(max)" types and an explicit MaxLength
                // of -1.
                switch (DataType.ToLowerInvariant())
                {
                    case "text":
                    case "ntext":
                    case "image":
                    case "xml":
                    case "geography":
                    case "geometry":
                        return true;
                    default:
                        return MaxLength == -1;
                }
            }
        }

        public CSDLType CSDLType
        {
            get { return StoreTypes.CSDLTypeFromSSDLType(DataType); }
        }

        /// <summary>
        /// The column type as written in CREATE/ALTER TABLE, e.g. "nvarchar(50) NOT NULL" or "int NOT NULL IDENTITY".
        /// </summary>
        public string DataTypeDescription
        {
            get
            {
                // StoreTypes.Describe formats the base type with its length or precision.
                // Nullability and identity are then appended in CREATE TABLE order.
                string text = StoreTypes.Describe(DataType, MaxLength, Precision, Scale);
                if (!Nullable)
                {
                    text += " NOT NULL";
                }
                // IDENTITY is written only when StoreTypes.IdentityApplies accepts the data type,
                // so an identity pattern on another type is not shown here.
                if (StoreGeneratedPattern == StoreGeneratedPatternEnum.Identity && StoreTypes.IdentityApplies(DataType))
                {
                    text += " IDENTITY";
                }
                return text;
            }
        }

        public string DataTypeLongDescription
        {
            get
            {
                // Here ", identity" is appended without the IdentityApplies check. An identity int
                // key therefore reads "int NOT NULL IDENTITY, PK, identity".
                return DataTypeDescription
                    + (IsKey ? ", PK" : String.Empty)
                    + (StoreGeneratedPattern == StoreGeneratedPatternEnum.Identity ? ", identity" : String.Empty)
                    + (StoreGeneratedPattern == StoreGeneratedPatternEnum.Computed ? ", computed" : String.Empty)
                    + (!String.IsNullOrEmpty(DefaultValue) ? ", default:" + DefaultValue : String.Empty)
                    + (!String.IsNullOrEmpty(Collation) ? ", collate " + Collation : String.Empty);
            }
        }

        /// <summary>
        /// The model members mapped to this column.
        /// </summary>
        public IEnumerable<ModelMemberProperty> ModelMembers
        {
            // The reverse of ModelMemberProperty.StoreMembers, answered from the same index.
            get { return Index.ModelMembersOf(this); }
        }

        /// <summary>
        /// Copies the type facets and nullability of another column, not its name, key or generated pattern.
        /// </summary>
        public void CopyAttributes(StoreMemberProperty source)
        {
            // RawType is copied, so a "(max)" suffix goes along with the type.
            // StoreGeneratedPattern and DefaultValue are not copied.
            Element.SetAttribute("Type", source.RawType);
            SetAttribute("MaxLength", source.GetAttribute("MaxLength"));
            SetAttribute("FixedLength", source.GetAttribute("FixedLength"));
            SetAttribute("Precision", source.GetAttribute("Precision"));
            SetAttribute("Scale", source.GetAttribute("Scale"));
            SetAttribute("Nullable", source.GetAttribute("Nullable"));
            SetAttribute("Collation", source.GetAttribute("Collation"));
        }

        /// <summary>
        /// Removes the column, its key entry and the ScalarProperty mappings to it.
        /// </summary>
        public void Remove()
        {
            // Same order as for model members: key and mappings first, then the element.
            IsKey = false;
            File.CSMapping.RemoveScalarProperties(this);
            RemoveElement();
        }
    }

    /// <summary>
    /// The CSDL type of a store type.
    /// </summary>
    public class CSDLType
    {
        /// <summary>
        /// Immutable pair produced by StoreTypes.CSDLTypeFromSSDLType.
        /// </summary>
        private readonly string _clrTypeName;
        private readonly bool _isUnicode;

        internal CSDLType(string clrTypeName, bool isUnicode)
        {
            _clrTypeName = clrTypeName;
            _isUnicode = isUnicode;
        }

        /// <summary>
        /// The EDM primitive type name, e.g. "Int32" or "String".
        /// </summary>
        public string CLRTypeName
        {
            get { return _clrTypeName; }
        }

        public bool IsUnicode
        {
            get { return _isUnicode; }
        }
    }

    /// <summary>
    /// Key/PropertyRef membership, shared by CSDL and SSDL entity types.
    /// </summary>
    internal static class MemberKeys
    {
        /// <summary>
        /// With no parent element the answer is false. PropertyRef names are compared ordinally and
        /// case-sensitively.
        /// </summary>
        public static bool IsKey(EDMXFile file, XmlElement entityType, string name)
        {
            if (entityType == null)
            {
                return false;
            }
            XmlElement key = XmlHelper.Child(entityType, "Key", entityType.NamespaceURI);
            return XmlHelper.Children(key, "PropertyRef", entityType.NamespaceURI).Any(p => p.GetAttribute("Name") == name);
        }

        public static void SetKey(EDMXFile file, XmlElement entityType, string name, bool value)
        {
            // Returns early when there is no parent, or the parent is not an EntityType (complex
            // type members take no key), or the state already matches. So adding never duplicates
            // a PropertyRef, and clearing a non-key changes nothing.
            if (entityType == null || entityType.LocalName != "EntityType" || IsKey(file, entityType, name) == value)
            {
                return;
            }
            string ns = entityType.NamespaceURI;
            XmlElement key = XmlHelper.Child(entityType, "Key", ns);
            if (value)
            {
                if (key == null)
                {
                    // A missing Key element is created in the entity type's namespace. It is
                    // placed through XmlHelper.InsertAfterLast relative to the Documentation
                    // children.
                    key = file.CreateElement("Key", ns);
                    XmlHelper.InsertAfterLast(entityType, key, "Documentation");
                }
                XmlElement propertyRef = file.CreateElement("PropertyRef", ns);
                propertyRef.SetAttribute("Name", name);
                // New PropertyRefs go at the end, so the key's column order follows the order in
                // which keys were set.
                key.AppendChild(propertyRef);
            }
            else
            {
                // Matches are copied with ToList before any is removed, so the removal does not
                // disturb the enumeration. Every PropertyRef with this name is removed. The Key
                // element stays, even if it is now empty.
                foreach (XmlElement propertyRef in XmlHelper.Children(key, "PropertyRef", ns).Where(p => p.GetAttribute("Name") == name).ToList())
                {
                    key.RemoveChild(propertyRef);
                }
            }
        }
    }
}
