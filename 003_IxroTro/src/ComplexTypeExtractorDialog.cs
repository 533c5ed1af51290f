/*
 * Loading reads EDMXFileName into one in-memory model and lists its conceptual entity types. Each
 * change to the checked entity types rebuilds the list of properties that all of them share. OK
 * checks the input in a fixed order and reports the first problem found. If there is none, it
 * edits the model's XML, saves it back to the same file and writes one line to the output pane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using GarbelioEDMXTools;

namespace IxroTro
{
    /// <summary>
    /// Extracts properties that several entity types share (same name, type and facets, not part
    /// of a key) into one complex type: the conceptual model gets the ComplexType, each chosen
    /// entity type gets one property of that type in place of the shared ones, and the mapping
    /// wraps their ScalarProperty entries into a ComplexProperty. The model is saved to
    /// EDMXFileName on OK.
    /// </summary>
    internal partial class ComplexTypeExtractorDialog : Form
    {
        /// <summary>
        /// The model read in Load; the lists are filled from it, and OK edits and saves this same
        /// document, so EDMXFileName must be set before the dialog is shown.
        /// </summary>
        private EDMXFile _edmx;

        public ComplexTypeExtractorDialog()
        {
            InitializeComponent();
        }

        internal string EDMXFileName { get; set; }

        /// <summary>
        /// Both may stay null; SetStatus and WriteOutput then do nothing.
        /// </summary>
        internal EnvDTE.OutputWindowPane OutputWindow { get; set; }

        internal EnvDTE.StatusBar StatusBar { get; set; }

        private void ComplexTypeExtractorDialog_Load(object sender, EventArgs e)
        {
            _edmx = new EDMXFile(EDMXFileName);
            clbEntityTypes.Items.Clear();
            // The items stay ModelEntityType objects and display their Name; ItemCheck and
            // btnOK_Click cast them back.
            foreach (ModelEntityType type in _edmx.ConceptualModel.EntityTypes.OrderBy(t => t.Name))
            {
                clbEntityTypes.Items.Add(type);
            }
            SetStatus("Choose the entity types and the properties that they share.");
        }

        private void clbEntityTypes_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck runs before the check state changes, so the new state is taken from the
            // event arguments.
            List<ModelEntityType> types = new List<ModelEntityType>();
            for (int i = 0; i < clbEntityTypes.Items.Count; i++)
            {
                if (i == e.Index ? e.NewValue == CheckState.Checked : clbEntityTypes.GetItemChecked(i))
                {
                    types.Add((ModelEntityType)clbEntityTypes.Items[i]);
                }
            }
            ListSharedProperties(types);
        }

        /// <summary>
        /// Lists the properties declared by every one of the types with the same type description,
        /// keys left out; checked entries stay checked when they are still shared.
        /// </summary>
        private void ListSharedProperties(List<ModelEntityType> types)
        {
            // Remembered before clearing, so a property that is still shared keeps its check when
            // the type selection changes.
            HashSet<string> wasChecked = new HashSet<string>(clbProperties.CheckedItems.Cast<string>());
            clbProperties.Items.Clear();
            if (types.Count == 0)
            {
                // With no entity type checked, the property list stays empty.
                return;
            }
            IEnumerable<string> shared = null;
            foreach (ModelEntityType type in types)
            {
                // Each member is keyed by name plus type description, so a same-named property
                // whose type or facets differ in one type drops out.
                var members = OwnMembers(type).Where(m => !m.IsKey).Select(m => m.Name + "\t" + m.TypeDescription).ToList();
                // The first type seeds the set, and each further type narrows it. Example: A {Id
                // key, Name, Street} and B {Id key, Street, Zip}, with alike Streets, leave only
                // Street.
                shared = shared == null ? members : shared.Intersect(members).ToList();
            }
            foreach (string member in shared)
            {
                // Only the name before the tab is shown.
                string name = member.Split('\t')[0];
                clbProperties.Items.Add(name, wasChecked.Contains(name));
            }
        }

        /// <summary>
        /// Keeps the members whose EntityType has this type's name, so members attributed to any
        /// other type are not offered.
        /// </summary>
        private static IEnumerable<ModelMemberProperty> OwnMembers(ModelEntityType type)
        {
            return type.MemberProperties.Where(m => m.EntityType != null && m.EntityType.Name == type.Name);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            List<string> typeNames = clbEntityTypes.CheckedItems.Cast<ModelEntityType>().Select(t => t.Name).ToList();
            List<string> propertyNames = clbProperties.CheckedItems.Cast<string>().ToList();
            string complexTypeName = txtComplexTypeName.Text.Trim();
            string propertyName = txtPropertyName.Text.Trim();
            // An empty property name falls back to the complex type name.
            if (propertyName.Length == 0)
            {
                propertyName = complexTypeName;
            }

            string problem = null;
            if (typeNames.Count == 0 || propertyNames.Count == 0)
            {
                problem = "Check at least one entity type and one of its shared properties.";
            }
            else if (complexTypeName.Length == 0)
            {
                problem = "Enter a name for the complex type.";
            }
            else if (_edmx.ConceptualModel.EntityTypes.Any(t => t.Name == complexTypeName) || FindCSDL("edm:ComplexType", complexTypeName) != null)
            {
                problem = "The model already holds a type named " + complexTypeName + ".";
            }
            else if (_edmx.ConceptualModel.EntityTypes.Where(t => typeNames.Contains(t.Name)).Any(t => t.MemberProperties.Any(m => m.Name == propertyName && !propertyNames.Contains(m.Name))))
            {
                // A name that is being extracted is allowed, since those properties leave each
                // type. Extracting Street and City under the name Street passes, while the name
                // Zip fails when a chosen type has Zip.
                problem = "An entity type already has a property named " + propertyName + ".";
            }
            if (problem != null)
            {
                MessageBox.Show(problem, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Keeps the dialog open so the input can be corrected.
                this.DialogResult = DialogResult.None;
                return;
            }

            // The document is edited in memory first and written to EDMXFileName only afterwards.
            ExtractComplexType(typeNames, propertyNames, complexTypeName, propertyName);
            _edmx.Save(EDMXFileName);
            WriteOutput("Extracted complex type " + complexTypeName + " (" + string.Join(", ", propertyNames.ToArray()) + ") from " + string.Join(", ", typeNames.ToArray()) + ".\r\n");
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Edits the model document: the complex type is built from the first type's properties,
        /// which equal those of the others.
        /// </summary>
        private void ExtractComplexType(List<string> typeNames, List<string> propertyNames, string complexTypeName, string propertyName)
        {
            XmlNamespaceManager nsm = _edmx.NSM;
            XmlElement schema = (XmlElement)_edmx.EDMXDocument.SelectSingleNode("//edmx:ConceptualModels/edm:Schema", nsm);
            // Example: Namespace Shop.Model and name Address give Shop.Model.Address. This becomes
            // the Type of the new entity properties and the TypeName of the mapping entries.
            string qualifiedName = schema.GetAttribute("Namespace") + "." + complexTypeName;

            XmlElement complexType = _edmx.EDMXDocument.CreateElement("ComplexType", schema.NamespaceURI);
            complexType.SetAttribute("Name", complexTypeName);
            foreach (string name in propertyNames)
            {
                // Copies come from the first checked type; the list held only properties that are
                // equal in all chosen types.
                XmlElement property = (XmlElement)FindCSDL("edm:EntityType", typeNames[0]).SelectSingleNode("edm:Property[@Name='" + name + "']", nsm).CloneNode(true);
                // Only entity type members can be generated by the store.
                property.RemoveAttribute("StoreGeneratedPattern", "http://schemas.microsoft.com/ado/2009/02/edm/annotation");
                complexType.AppendChild(property);
            }
            // The complex type goes after the last entity or complex type. With neither present,
            // lastType is null and InsertAfter puts it first in the schema.
            XmlNode lastType = schema.SelectNodes("edm:EntityType|edm:ComplexType", nsm).Cast<XmlNode>().LastOrDefault();
            schema.InsertAfter(complexType, lastType);

            foreach (string typeName in typeNames)
            {
                XmlElement entityType = FindCSDL("edm:EntityType", typeName);
                XmlElement complexProperty = _edmx.EDMXDocument.CreateElement("Property", schema.NamespaceURI);
                complexProperty.SetAttribute("Name", propertyName);
                complexProperty.SetAttribute("Type", qualifiedName);
                complexProperty.SetAttribute("Nullable", "false");
                // The shared properties leave the entity type, and the new property takes the
                // place of the first of them.
                ReplaceChildren(entityType, "edm:Property", propertyNames, complexProperty);

                string fullName = schema.GetAttribute("Namespace") + "." + typeName;
                // A mapping belongs to the type when its TypeName is the full name, plain or
                // wrapped as IsTypeOf(...).
                foreach (XmlElement typeMapping in _edmx.EDMXDocument.SelectNodes("//map:EntityTypeMapping|//map:EntitySetMapping[@TypeName]", nsm))
                {
                    string mappedType = typeMapping.GetAttribute("TypeName");
                    if (mappedType != fullName && mappedType != "IsTypeOf(" + fullName + ")")
                    {
                        continue;
                    }
                    // ScalarProperty entries may sit in MappingFragment children or directly in
                    // the mapping element. Both places are searched, each with its own
                    // ComplexProperty, which is added only where matching entries exist.
                    foreach (XmlElement fragment in typeMapping.SelectNodes("map:MappingFragment", nsm).Cast<XmlElement>().Concat(new[] { typeMapping }))
                    {
                        XmlElement mapping = _edmx.EDMXDocument.CreateElement("ComplexProperty", fragment.NamespaceURI);
                        mapping.SetAttribute("Name", propertyName);
                        mapping.SetAttribute("TypeName", qualifiedName);
                        ReplaceChildren(fragment, "map:ScalarProperty", propertyNames, mapping);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the named children into the replacement, which takes the place of the first of
        /// them; nothing changes when the parent holds none.
        /// </summary>
        private void ReplaceChildren(XmlElement parent, string childPath, List<string> names, XmlElement replacement)
        {
            List<XmlElement> children = parent.SelectNodes(childPath, _edmx.NSM).Cast<XmlElement>().Where(c => names.Contains(c.GetAttribute("Name"))).ToList();
            if (children.Count == 0)
            {
                return;
            }
            // Example: children Street, City and Zip with names Street and Zip end as replacement,
            // City; the replacement sits where Street was.
            parent.InsertBefore(replacement, children[0]);
            foreach (XmlElement child in children)
            {
                parent.RemoveChild(child);
                // A mapping ComplexProperty keeps the moved ScalarProperty entries. A conceptual
                // Property replacement keeps nothing, so the entity's own copies are discarded.
                if (replacement.LocalName == "ComplexProperty")
                {
                    replacement.AppendChild(child);
                }
            }
        }

        private XmlElement FindCSDL(string elementPath, string name)
        {
            // Searches the conceptual schema only. It returns null when no element of that kind
            // has the name, which the duplicate-name check in btnOK_Click relies on.
            return (XmlElement)_edmx.EDMXDocument.SelectSingleNode("//edmx:ConceptualModels/edm:Schema/" + elementPath + "[@Name='" + name + "']", _edmx.NSM);
        }

        private void SetStatus(string text)
        {
            if (StatusBar != null)
            {
                StatusBar.Text = text;
            }
        }

        private void WriteOutput(string text)
        {
            if (OutputWindow != null)
            {
                OutputWindow.OutputString(text);
            }
        }
    }
}
