/*
 * Loads an .edmx document, works out its schema version from the root element's namespace, and
 * exposes the conceptual, storage and mapping sections as wrapper objects that read and write the
 * live XmlDocument directly. Wrap caches one wrapper per XmlElement, so the same element always
 * yields the same object. Changed bumps a counter, and the Index property rebuilds the ModelIndex
 * lazily when the counter it recorded no longer matches. EDMXElement holds the shared attribute
 * and Documentation helpers. XmlHelper supplies the namespace-filtered child lookups and ordered
 * insertion that keep new elements in a sensible schema position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace GarbelioEDMXTools
{
    /// <summary>
    /// EDMX schema version, from the namespace of the document element.
    /// V1 = 2007/06 (EF3.5, not supported), V2 = 2008/10 (EF4), V3 = 2009/11 (EF5+).
    /// </summary>
    public enum EDMXVersionEnum
    {
        /// <summary>
        /// Unknown is only the field's initial value: the constructor either sets V2 or V3 or
        /// throws, so a constructed file never reports Unknown or V1.
        /// </summary>
        Unknown = 0,
        V1 = 1,
        V2 = 2,
        V3 = 3
    }

    /// <summary>
    /// An .edmx file: the conceptual model (CSDL), the storage model (SSDL), the mapping (MSL) and the designer
    /// section. There is one wrapper object per XML element for the life of the file, so wrappers can be
    /// compared with == and used as dictionary keys. Lookups are built under a lock and may be read from
    /// several threads; edits are made from one thread.
    /// </summary>
    public class EDMXFile
    {
        /// <summary>
        /// These two namespaces do not vary with the version; the constructor registers them under
        /// the "store" and "annotation" prefixes of the namespace manager.
        /// </summary>
        internal const string StoreNamespace = "http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator";
        internal const string AnnotationNamespace = "http://schemas.microsoft.com/ado/2009/02/edm/annotation";
        internal const string VendorNamespace = "http://schemas.example/edmxtools";

        private XmlDocument _document;
        private XmlNamespaceManager _nsm;
        private EDMXVersionEnum _version = EDMXVersionEnum.Unknown;
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Maps each wrapped element to its single wrapper; nothing in this class removes entries,
        /// so a removed element keeps its cached wrapper.
        /// </summary>
        private readonly Dictionary<XmlElement, EDMXElement> _wrappers = new Dictionary<XmlElement, EDMXElement>();
        /// <summary>
        /// Incremented by Changed and compared against the count the current ModelIndex was built
        /// with.
        /// </summary>
        private int _changeCount;
        private ModelIndex _index;
        private ConceptualModel _conceptualModel;
        private StorageModel _storageModel;
        private CSMapping _csMapping;

        /// <summary>
        /// Set once in the constructor according to the detected version, and used to find and
        /// create elements in the right section.
        /// </summary>
        internal string EdmxNamespace;
        internal string CSDLNamespace;
        internal string SSDLNamespace;
        internal string MSLNamespace;

        public EDMXFile(string fileName)
        {
            _document = new XmlDocument();
            // Load throws for a missing file or malformed XML before any version check happens.
            _document.Load(fileName);
            XmlElement root = _document.DocumentElement;
            // A document with no root element gives a null namespace, which falls to the default
            // case and throws.
            string ns = root == null ? null : root.NamespaceURI;
            switch (ns)
            {
                case "http://schemas.microsoft.com/ado/2007/06/edmx":
                    throw new NotSupportedException("EDMX files of Entity Framework v1 (Visual Studio 2008) are not supported.");
                case "http://schemas.microsoft.com/ado/2008/10/edmx":
                    _version = EDMXVersionEnum.V2;
                    EdmxNamespace = ns;
                    CSDLNamespace = "http://schemas.microsoft.com/ado/2008/09/edm";
                    SSDLNamespace = "http://schemas.microsoft.com/ado/2009/02/edm/ssdl";
                    MSLNamespace = "http://schemas.microsoft.com/ado/2008/09/mapping/cs";
                    break;
                case "http://schemas.microsoft.com/ado/2009/11/edmx":
                    _version = EDMXVersionEnum.V3;
                    EdmxNamespace = ns;
                    CSDLNamespace = "http://schemas.microsoft.com/ado/2009/11/edm";
                    SSDLNamespace = "http://schemas.microsoft.com/ado/2009/11/edm/ssdl";
                    MSLNamespace = "http://schemas.microsoft.com/ado/2009/11/mapping/cs";
                    break;
                default:
                    throw new NotSupportedException("Unknown EDMX file format.");
            }

            // These prefixes belong to the manager, not the file, so XPath queries work whatever
            // prefixes the document itself uses.
            _nsm = new XmlNamespaceManager(_document.NameTable);
            _nsm.AddNamespace("edmx", EdmxNamespace);
            _nsm.AddNamespace("edm", CSDLNamespace);
            _nsm.AddNamespace("ssdl", SSDLNamespace);
            _nsm.AddNamespace("map", MSLNamespace);
            _nsm.AddNamespace("store", StoreNamespace);
            _nsm.AddNamespace("annotation", AnnotationNamespace);

            // GetOrCreateChild appends any missing Runtime, model or mapping element, so loading
            // can alter the document, and Save will write those empty sections. In exchange the
            // three model objects always have an element to wrap.
            XmlElement runtime = XmlHelper.GetOrCreateChild(root, "Runtime", EdmxNamespace);
            XmlElement csdl = XmlHelper.GetOrCreateChild(XmlHelper.GetOrCreateChild(runtime, "ConceptualModels", EdmxNamespace), "Schema", CSDLNamespace);
            XmlElement ssdl = XmlHelper.GetOrCreateChild(XmlHelper.GetOrCreateChild(runtime, "StorageModels", EdmxNamespace), "Schema", SSDLNamespace);
            // The mapping wrapper is built over EntityContainerMapping, two levels below Mappings,
            // not over Mapping itself.
            XmlElement msl = XmlHelper.GetOrCreateChild(XmlHelper.GetOrCreateChild(XmlHelper.GetOrCreateChild(runtime, "Mappings", EdmxNamespace), "Mapping", MSLNamespace), "EntityContainerMapping", MSLNamespace);
            // The models are built last, after the namespace fields and the manager are set, and
            // each receives this file.
            _conceptualModel = new ConceptualModel(this, csdl);
            _storageModel = new StorageModel(this, ssdl);
            _csMapping = new CSMapping(this, msl);
        }

        public XmlDocument EDMXDocument
        {
            get { return _document; }
        }

        public XmlNamespaceManager NSM
        {
            get { return _nsm; }
        }

        public EDMXVersionEnum EDMXVersion
        {
            get { return _version; }
        }

        public ConceptualModel ConceptualModel
        {
            get { return _conceptualModel; }
        }

        public StorageModel StorageModel
        {
            get { return _storageModel; }
        }

        public CSMapping CSMapping
        {
            get { return _csMapping; }
        }

        /// <summary>
        /// Non-fatal problems found in the model: references that do not resolve.
        /// </summary>
        public IEnumerable<Exception> ModelErrors
        {
            // Reading this goes through Index, so it rebuilds the lookups first if an edit has
            // made them stale.
            get { return Index.Errors; }
        }

        public void Save(string fileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // UTF8Encoding(false) writes UTF-8 with no byte order mark.
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                _document.Save(writer);
            }
        }

        internal object SyncRoot
        {
            get { return _syncRoot; }
        }

        /// <summary>
        /// The lookups of the current state of the document; rebuilt after every change.
        /// </summary>
        internal ModelIndex Index
        {
            get
            {
                lock (_syncRoot)
                {
                    // For example, an index built at count 0 followed by two edits (count 2) is
                    // rebuilt once on the next read. Later reads return the cached index until
                    // Changed runs again.
                    if (_index == null || _index.ChangeCount != _changeCount)
                    {
                        _index = new ModelIndex(this, _changeCount);
                    }
                    return _index;
                }
            }
        }

        /// <summary>
        /// Called by every edit, and by a caller that changes EDMXDocument itself: the lookups are
        /// rebuilt on their next use.
        /// </summary>
        public void Changed()
        {
            lock (_syncRoot)
            {
                // Only the counter moves here; the costly rebuild waits for the next read of
                // Index.
                _changeCount++;
            }
        }

        /// <summary>
        /// The create delegate runs at most once per element, inside the lock. The cast throws
        /// InvalidCastException if the element was first wrapped as an unrelated type.
        /// </summary>
        internal T Wrap<T>(XmlElement element, Func<XmlElement, T> create) where T : EDMXElement
        {
            if (element == null)
            {
                // A null element gives null, so callers can pass the result of a Child lookup
                // straight in.
                return null;
            }
            lock (_syncRoot)
            {
                EDMXElement wrapper;
                if (!_wrappers.TryGetValue(element, out wrapper))
                {
                    wrapper = create(element);
                    _wrappers.Add(element, wrapper);
                }
                return (T)wrapper;
            }
        }

        internal XmlElement CreateElement(string localName, string namespaceURI)
        {
            return _document.CreateElement(localName, namespaceURI);
        }

        /// <summary>
        /// Removes an element from the document. The wrapper stays readable: it keeps the detached element.
        /// </summary>
        internal void RemoveElement(XmlElement element)
        {
            // A null or already detached element is ignored, and in that case Changed is not
            // called.
            if (element != null && element.ParentNode != null)
            {
                element.ParentNode.RemoveChild(element);
                Changed();
            }
        }

        /// <summary>
        /// The designer diagram, created when missing.
        /// </summary>
        internal XmlElement GetDiagram(bool create)
        {
            XmlElement root = _document.DocumentElement;
            // With create false nothing is added: the lookup returns null at the first missing
            // level, and the document stays untouched.
            XmlElement designer = create ? XmlHelper.GetOrCreateChild(root, "Designer", EdmxNamespace) : XmlHelper.Child(root, "Designer", EdmxNamespace);
            if (designer == null)
            {
                return null;
            }
            XmlElement diagrams = create ? XmlHelper.GetOrCreateChild(designer, "Diagrams", EdmxNamespace) : XmlHelper.Child(designer, "Diagrams", EdmxNamespace);
            if (diagrams == null)
            {
                return null;
            }
            // Only the first Diagram element is used, even when there are several.
            XmlElement diagram = XmlHelper.Child(diagrams, "Diagram", EdmxNamespace);
            if (diagram == null && create)
            {
                diagram = _document.CreateElement("Diagram", EdmxNamespace);
                // A new diagram takes the conceptual model's Namespace as its name.
                diagram.SetAttribute("Name", _conceptualModel.Namespace);
                diagrams.AppendChild(diagram);
            }
            return diagram;
        }

        /// <summary>
        /// Removes the designer shapes and connectors that name the given qualified type or association.
        /// </summary>
        internal void RemoveDesignerItems(string attribute, string qualifiedName)
        {
            XmlElement diagram = GetDiagram(false);
            if (diagram == null)
            {
                return;
            }
            // The list is a snapshot because removing a node during a live NextSibling walk would
            // cut the walk short.
            foreach (XmlElement shape in XmlHelper.Children(diagram, null, EdmxNamespace).ToList())
            {
                string value = shape.GetAttribute(attribute);
                // Shapes without the attribute give an empty string and are skipped. The name
                // comparison is left to ConceptualModel.SameName.
                if (value.Length > 0 && _conceptualModel.SameName(value, qualifiedName))
                {
                    diagram.RemoveChild(shape);
                }
            }
        }
    }

    /// <summary>
    /// Base of every wrapper: the XML element, the file, the name and the Documentation texts.
    /// </summary>
    public abstract class EDMXElement
    {
        private readonly EDMXFile _file;
        private readonly XmlElement _element;

        internal EDMXElement(EDMXFile file, XmlElement element)
        {
            _file = file;
            _element = element;
        }

        internal EDMXFile File
        {
            get { return _file; }
        }

        internal XmlElement Element
        {
            get { return _element; }
        }

        internal ModelIndex Index
        {
            // Every wrapper asks its file, so all wrappers of one file share a single index.
            get { return _file.Index; }
        }

        public string Name
        {
            // XmlElement.GetAttribute returns an empty string, not null, when Name is missing.
            get { return _element.GetAttribute("Name"); }
        }

        public abstract string FullName { get; }

        /// <summary>
        /// Documentation/Summary; null when absent. An empty value removes it.
        /// </summary>
        public string ShortDescription
        {
            get { return GetDocumentation("Summary"); }
            set { SetDocumentation("Summary", value); }
        }

        /// <summary>
        /// Documentation/LongDescription; null when absent. An empty value removes it.
        /// </summary>
        public string LongDescription
        {
            get { return GetDocumentation("LongDescription"); }
            set { SetDocumentation("LongDescription", value); }
        }

        public override string ToString()
        {
            return Name;
        }

        private string GetDocumentation(string part)
        {
            // Documentation is looked up in the element's own namespace, so the same code works
            // for CSDL, SSDL and MSL elements.
            XmlElement doc = XmlHelper.Child(_element, "Documentation", _element.NamespaceURI);
            XmlElement text = doc == null ? null : XmlHelper.Child(doc, part, _element.NamespaceURI);
            // InnerText joins all text and CDATA content of the part.
            return text == null ? null : text.InnerText;
        }

        private void SetDocumentation(string part, string value)
        {
            string ns = _element.NamespaceURI;
            XmlElement doc = XmlHelper.Child(_element, "Documentation", ns);
            // For null or empty input, the part is removed, and Documentation goes too once it has
            // no element children left in that namespace.
            if (String.IsNullOrEmpty(value))
            {
                if (doc != null)
                {
                    XmlElement text = XmlHelper.Child(doc, part, ns);
                    if (text != null)
                    {
                        doc.RemoveChild(text);
                    }
                    // A null local name matches any element, so this checks whether any child
                    // element remains.
                    if (XmlHelper.Child(doc, null, ns) == null)
                    {
                        _element.RemoveChild(doc);
                    }
                }
                return;
            }
            if (doc == null)
            {
                doc = _file.CreateElement("Documentation", ns);
                // Documentation is placed as the first child of the element.
                _element.PrependChild(doc);
            }
            XmlElement partElement = XmlHelper.Child(doc, part, ns);
            if (partElement == null)
            {
                partElement = _file.CreateElement(part, ns);
                // Summary comes before LongDescription
                if (part == "Summary")
                {
                    doc.PrependChild(partElement);
                }
                else
                {
                    doc.AppendChild(partElement);
                }
            }
            // RemoveAll clears both the children and the attributes of the part, and the text is
            // then stored as one CDATA section.
            partElement.RemoveAll();
            partElement.AppendChild(_element.OwnerDocument.CreateCDataSection(value));
        }

        internal string GetAttribute(string name)
        {
            // GetAttributeNode separates a missing attribute (null) from an empty one (empty
            // string), which XmlElement.GetAttribute cannot.
            XmlAttribute attribute = _element.GetAttributeNode(name);
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>
        /// Sets an attribute; null removes it.
        /// </summary>
        internal void SetAttribute(string name, string value)
        {
            if (value == null)
            {
                _element.RemoveAttribute(name);
            }
            else
            {
                _element.SetAttribute(name, value);
            }
        }

        internal bool GetBool(string name, bool defaultValue)
        {
            string value = GetAttribute(name);
            if (String.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            // Only "true" in any case, or "1", reads as true, so "True" gives true while "yes" or
            // "0" gives false. A missing or empty value gives defaultValue.
            return value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1";
        }

        internal void SetBool(string name, bool value)
        {
            // Both values are written explicitly; false does not remove the attribute.
            _element.SetAttribute(name, value ? "true" : "false");
        }

        /// <summary>
        /// An int attribute: absent is 0, "Max" is -1.
        /// </summary>
        internal int GetInt(string name)
        {
            string value = GetAttribute(name);
            int result;
            if (String.IsNullOrEmpty(value))
            {
                return 0;
            }
            if (value.Equals("Max", StringComparison.OrdinalIgnoreCase))
            {
                return -1;
            }
            // Text that does not parse reads as 0, the same as absent: "abc" gives 0, while "max"
            // in any case gives -1.
            return Int32.TryParse(value, out result) ? result : 0;
        }

        /// <summary>
        /// Writes an int attribute: 0 removes it, -1 writes "Max".
        /// </summary>
        internal void SetInt(string name, int value)
        {
            if (value == 0)
            {
                _element.RemoveAttribute(name);
            }
            else
            {
                // Any negative number is written as "Max", so SetInt(name, -5) reads back as -1.
                _element.SetAttribute(name, value < 0 ? "Max" : value.ToString());
            }
        }

        /// <summary>
        /// Removes the element and the elements that depend on it.
        /// </summary>
        internal void RemoveElement()
        {
            // Hands this element to the file, which detaches just this element with its subtree
            // and calls Changed.
            _file.RemoveElement(_element);
        }
    }

    /// <summary>
    /// Small helpers over XmlElement children, in the style of EDMXUtils.
    /// </summary>
    internal static class XmlHelper
    {
        /// <summary>
        /// Child elements with the given local name (any name when null) in the given namespace.
        /// </summary>
        public static IEnumerable<XmlElement> Children(XmlElement parent, string localName, string namespaceURI)
        {
            if (parent == null)
            {
                yield break;
            }
            for (XmlNode node = parent.FirstChild; node != null; node = node.NextSibling)
            {
                XmlElement element = node as XmlElement;
                // The namespace must match exactly. An element in no namespace has an empty
                // NamespaceURI, so passing null matches nothing.
                if (element != null && element.NamespaceURI == namespaceURI && (localName == null || element.LocalName == localName))
                {
                    yield return element;
                }
            }
        }

        public static XmlElement Child(XmlElement parent, string localName, string namespaceURI)
        {
            // The lazy enumeration stops at the first match.
            return Children(parent, localName, namespaceURI).FirstOrDefault();
        }

        public static XmlElement GetOrCreateChild(XmlElement parent, string localName, string namespaceURI)
        {
            XmlElement child = Child(parent, localName, namespaceURI);
            if (child == null)
            {
                // A created child goes at the end of the parent, whatever schema order its
                // siblings follow.
                child = parent.OwnerDocument.CreateElement(localName, namespaceURI);
                parent.AppendChild(child);
            }
            return child;
        }

        /// <summary>
        /// Inserts a new child after the last child named in afterNames (in order of preference),
        /// else as the first element after Documentation.
        /// </summary>
        public static void InsertAfterLast(XmlElement parent, XmlElement child, params string[] afterNames)
        {
            foreach (string name in afterNames)
            {
                // Preference order wins over document order. With afterNames ("Key", "Property"),
                // the child goes after the last Key even when Property elements follow it. Only
                // children in the parent's namespace are considered.
                XmlElement last = Children(parent, name, parent.NamespaceURI).LastOrDefault();
                if (last != null)
                {
                    parent.InsertAfter(child, last);
                    return;
                }
            }
            // With no named sibling, the child goes right after Documentation, else first, so
            // Documentation stays the first child.
            XmlElement doc = Child(parent, "Documentation", parent.NamespaceURI);
            if (doc != null)
            {
                parent.InsertAfter(child, doc);
            }
            else
            {
                parent.PrependChild(child);
            }
        }

        /// <summary>
        /// Inserts a new child before the first child named in beforeNames, else appends it.
        /// </summary>
        public static void InsertBefore(XmlElement parent, XmlElement child, params string[] beforeNames)
        {
            // Unlike InsertAfterLast, this takes the first matching child in document order,
            // whichever listed name it has.
            XmlElement first = Children(parent, null, parent.NamespaceURI).FirstOrDefault(e => beforeNames.Contains(e.LocalName));
            if (first != null)
            {
                parent.InsertBefore(child, first);
            }
            else
            {
                parent.AppendChild(child);
            }
        }

        public static bool NameEquals(string a, string b)
        {
            return String.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Exact match first, then ignoring case.
        /// </summary>
        public static T FindByName<T>(IEnumerable<T> items, string name) where T : EDMXElement
        {
            List<T> list = items.ToList();
            // Two passes: with both "Order" and "order" present, a search for "order" returns the
            // exact match even if "Order" comes first.
            return list.FirstOrDefault(i => i.Name == name) ?? list.FirstOrDefault(i => NameEquals(i.Name, name));
        }

        public static bool IsIgnored(IEnumerable<string> ignoreList, string fullName)
        {
            // A null list means nothing is ignored; names match without regard to case.
            return ignoreList != null && ignoreList.Any(i => NameEquals(i, fullName));
        }
    }
}
