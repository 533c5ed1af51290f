/*
 * Collects the differences found between a database schema, its storage model (SSDL) and its
 * conceptual model (CSDL), and renders them as an HTML report. Callers hand in each difference
 * list through an internal Add method, which only stores the reference. The matching public
 * property turns that list into XML wrapper objects each time it is read. GetReportHTML serializes
 * the whole object once with XmlSerializer, caches the resulting XPathDocument, and transforms it
 * with an embedded XSLT stylesheet. All Add calls must therefore come before the first
 * GetReportHTML call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using GarbelioEDMXTools;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;

namespace IxroTro
{
    /// <summary>
    /// The root element name, together with the namespace passed to XmlSerializer in GetReportHTML,
    /// is what the stylesheets must match when selecting nodes.
    /// </summary>
    [XmlRoot("ModelComparison")]
    public class EDMXModelDiffReport
    {
        /// <summary>
        /// Compiled stylesheets keyed by template name, shared by every instance, so each template
        /// is loaded and compiled at most once per process after a successful load.
        /// </summary>
        static Dictionary<string, XslCompiledTransform> _transforms = new Dictionary<string, XslCompiledTransform>();
        /// <summary>
        /// Serialized form of this report, built lazily on the first successful render and reused
        /// for every template afterwards; lists added after that point never reach the output.
        /// </summary>
        System.Xml.XPath.XPathDocument _reportData;
        
        #region Report formatting methods & objects
        /// <summary>
        /// Returns the rendered HTML, or a short failure message string instead of throwing.
        /// Template loading and report rendering are caught separately so the caller can tell the
        /// two failures apart by text.
        /// </summary>
        internal string GetReportHTML(string templateName)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            XslCompiledTransform stylesheet = null;
            // A cached stylesheet skips the resource lookup and XSLT compilation entirely.
            if (_transforms.ContainsKey(templateName))
                stylesheet = _transforms[templateName];
            else
            {
                XmlReader reader = null;
                try
                {
                    sw.Restart();
                    Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

                    // The resource name is the assembly name, then ".xslt.", then the template
                    // name; for an assembly named Foo and template Diff.xslt this is
                    // Foo.xslt.Diff.xslt. Any exception while opening or compiling it lands in the
                    // catch below.
                    reader = new XmlTextReader(assembly.GetManifestResourceStream(assembly.GetName().Name + ".xslt." + templateName));
                    stylesheet = new XslCompiledTransform();
                    stylesheet.Load(reader);
                    // The stylesheet is cached only after Load succeeds, so a failed template is
                    // not remembered and the next call tries to load it again.
                    _transforms.Add(templateName, stylesheet);
                }
                catch
                {
                    if (sw != null)
                    {
                        sw.Stop();
                        sw = null;
                    }
                    // The message is returned in place of HTML; nothing is cached and _reportData
                    // is untouched.
                    return "Failed to load diff report template.";
                }
                finally
                {
                    // Runs on both the success and the failure path, so the resource stream is
                    // closed even when Load throws.
                    if (reader != null)
                        reader.Close();
                }
            }

            try
            {
                // Serialization happens once per instance; later calls, even with a different
                // template, transform the same cached document.
                if (_reportData == null)
                {
                    sw.Restart();
                    // This namespace becomes the default namespace of every serialized element, so
                    // XPath in the stylesheet has to bind a prefix to it.
                    System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(EDMXModelDiffReport), "http://www.garbelio.com/edmxtools/ModelComparer/");
                    MemoryStream xmlStream = new MemoryStream();
                    // Serializing reads every public property below, which builds the wrapper
                    // lists at this moment. A null property writes no element, while an empty list
                    // writes an empty one. An exception from a getter, such as a missing key in
                    // _columnDictionary, is caught below.
                    xs.Serialize(xmlStream, this);

                    // The stream is rewound because Serialize leaves the position at the end and
                    // XPathDocument reads from the current position.
                    xmlStream.Position = 0;
                    _reportData = new System.Xml.XPath.XPathDocument(xmlStream);
                }

                // hook up the xslt extensions object
                XsltArgumentList xslArg = new XsltArgumentList();
                // Stylesheets call helper methods through a prefix bound to the urn:ext namespace;
                // a new helper object is supplied on every render.
                xslArg.AddExtensionObject("urn:ext", new XsltExtensions());
                
                sw.Restart();
                MemoryStream ms = new MemoryStream();
                // Output goes to memory and is then decoded as UTF-8, so the stylesheet's output
                // encoding has to be UTF-8 for the text to come back intact.
                stylesheet.Transform(_reportData, xslArg, ms);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
            catch
            {
                // Covers failures in serialization and in the transform, and is distinguishable
                // from the template-loading message above.
                return "Failed to load diff report.";
            }
            finally
            {
                // sw is null here only if the template catch already stopped it, but that path
                // returns before reaching this try.
                if (sw != null)
                {
                    sw.Stop();
                    sw = null;
                }
            }
        }
        #endregion

        #region Conceptual Model Only related objects

        /// <summary>
        /// Maps each database table to its full column list; MissingTables looks up every missing
        /// table here, so each table in _tablesMissingInModel must be a key or serialization fails.
        /// </summary>
        Dictionary<DBTable, List<DBColumn>> _columnDictionary;

        /// <summary>
        /// Each list below stays null until its Add method is called, and null means the matching
        /// XML element is left out.
        /// </summary>
        List<DBTable> _tablesMissingInModel;
        List<Tuple<DBTable, StoreEntitySet, List<DBColumn>>> _columnsMissingInModel;
        List<Tuple<DBTable, StoreEntitySet, List<Tuple<DBColumn, StoreMemberProperty>>>> _columnsDifferentInModel;
        List<DBForeignKey> _fksMissingInModel;
        List<DBProcedure> _procsMissingInModel;
        List<Tuple<DBProcedure, StoreFunction>> _procsDifferentInModel;

        /// <summary>
        /// Must be supplied before rendering whenever AddMissingDBTables is used, because
        /// MissingTables indexes this dictionary directly.
        /// </summary>
        internal void AddColumnDictionary(Dictionary<DBTable, List<DBColumn>> columnDictionary)
        {
            _columnDictionary = columnDictionary;
        }

        internal void AddMissingDBTables(List<DBTable> tablesMissingInModel)
        {
            _tablesMissingInModel = tablesMissingInModel;
        }
        /// <summary>
        /// Each missing table is written with all of its columns from _columnDictionary, not just a
        /// subset.
        /// </summary>
        [XmlArray("MissingTables")]
        [XmlArrayItem("Table")]
        public List<XmlDBTable> MissingTables
        {
            get
            {
                if (_tablesMissingInModel != null)
                    return _tablesMissingInModel.Select(t => new XmlDBTable(t, _columnDictionary[t].OrderBy(o => o.Ordinal))).ToList();
                return null;
            }
            // The empty setter ignores any assigned value, so deserializing a report does not
            // restore this list.
            set { }
        }

        internal void AddMissingDBColumns(List<Tuple<DBTable, StoreEntitySet, List<DBColumn>>> columnsMissingInModel)
        {
            _columnsMissingInModel = columnsMissingInModel;
        }

        [XmlArray("MissingColumns")]
        [XmlArrayItem("Table")]
        public List<XmlDBTable> MissingTableColumns
        {
            get
            {
                if (_columnsMissingInModel != null)
                    return _columnsMissingInModel.Select(mc => new XmlDBTable(mc.Item1, mc.Item3.OrderBy(o => o.Ordinal))).ToList();
                return null;
            }
            set { }
        }

        internal void AddChangedDBColumns(List<Tuple<DBTable, StoreEntitySet, List<Tuple<DBColumn, StoreMemberProperty>>>> columnsDifferentInModel)
        {
            _columnsDifferentInModel = columnsDifferentInModel;
        }

        [XmlArray("ChangedColumns")]
        [XmlArrayItem("Entity")]
        public List<XmlDBTableChangeSet> ChangedColumns
        {
            get
            {
                if (_columnsDifferentInModel == null)
                    return null;
                // The whole tuple, including each column paired with its storage property, is
                // passed to the change-set wrapper.
                return _columnsDifferentInModel.Select(ct => new XmlDBTableChangeSet(ct)).ToList();
            }
            set { }
        }

        internal void AddMissingDBFKs(List<DBForeignKey> fksMissingInModel)
        {
            _fksMissingInModel = fksMissingInModel;
        }

        [XmlArray("MissingFKConstraints")]
        [XmlArrayItem("FK")]
        public List<XmlDBForeignKey> MissingFKs
        {
            get
            {
                if (_fksMissingInModel == null)
                    return null;
                // Each foreign key is projected on its own, in the order it was added.
                return _fksMissingInModel.Select(fk => new XmlDBForeignKey(fk)).ToList();
            }
            set { }
        }
        internal void AddMissingDBProcs(List<DBProcedure> procsMissingInModel)
        {
            _procsMissingInModel = procsMissingInModel;
        }

        [XmlArray("MissingDBProcs")]
        [XmlArrayItem("Proc")]
        public List<XmlDBProc> MissingProcs
        {
            get
            {
                if (_procsMissingInModel == null)
                    return null;
                return _procsMissingInModel.Select(proc => new XmlDBProc(proc)).ToList();
            }
            set { }
        }

        internal void AddChangedDBProcs(List<Tuple<DBProcedure, StoreFunction>> procsDifferentInModel)
        {
            _procsDifferentInModel = procsDifferentInModel;
        }

        [XmlArray("ChangedDBProcs")]
        [XmlArrayItem("Proc")]
        public List<XmlProcChangeSet> ChangedDBProcs
        {
            get
            {
                if (_procsDifferentInModel == null)
                    return null;
                // Each pair carries the database procedure and the storage function it was
                // compared against.
                return _procsDifferentInModel.Select(item => new XmlProcChangeSet(item)).ToList();
            }
            set { }
        }
        #endregion

        #region Storage Model Only related objects

        List<StoreEntityType> _ssdlEntitiesNotInDB;
        List<Tuple<StoreEntityType, DBTable, List<StoreMemberProperty>>> _ssdlMembersNotInDB;
        List<StoreAssociationSet> _associationsMissingInDB;
        List<StoreFunction> _ssdlProcsNotInDB;

        internal void AddSSDLEntitiesNotInDB(List<StoreEntityType> ssdlEntitiesNotInDB)
        {
            _ssdlEntitiesNotInDB = ssdlEntitiesNotInDB;
        }

        [XmlArray("DBMissingEntities")]
        [XmlArrayItem("Entity")]
        public List<XmlStoreEntity> DBMissingEntities
        {
            get
            {
                if (_ssdlEntitiesNotInDB == null)
                    return null;
                // The wrapper is built from the entity set of each storage entity type, not from
                // the type itself.
                return _ssdlEntitiesNotInDB.Select(item => new XmlStoreEntity(item.EntitySet)).ToList();
            }
            set { }
        }

        internal void AddSSDLMembersNotInDB(List<Tuple<StoreEntityType, DBTable, List<StoreMemberProperty>>> ssdlMembersNotInDB)
        {
            _ssdlMembersNotInDB = ssdlMembersNotInDB;
        }

        [XmlArray("DBMissingMembers")]
        [XmlArrayItem("Entity")]
        public List<XmlStoreEntity> DBMissingMembers
        {
            get
            {
                if (_ssdlMembersNotInDB == null)
                    return null;
                // Only the entity set from Item1 and the member list in Item3 are written; the
                // database table in Item2 is not used.
                return _ssdlMembersNotInDB.Select(item => new XmlStoreEntity(item.Item1.EntitySet, item.Item3)).ToList();
            }
            set
            {

            }
        }

        internal void AddSSDLAssociationsNotInDB(List<StoreAssociationSet> associationsMissingInDB)
        {
            _associationsMissingInDB = associationsMissingInDB;
        }

        [XmlArray("DBMissingAssociations")]
        [XmlArrayItem("Association")]
        public List<XmlStoreAssociation> DBMissingAssociations
        {
            get
            {
                if (_associationsMissingInDB == null)
                    return null;
                return _associationsMissingInDB.Select(item => new XmlStoreAssociation(item)).ToList();
            }
            set { }
        }

        internal void AddSSDLProcsNotInDB(List<StoreFunction> ssdlProcsNotInDB)
        {
            _ssdlProcsNotInDB = ssdlProcsNotInDB;
        }

        [XmlArray("DBMissingProcs")]
        [XmlArrayItem("Proc")]
        public List<XmlStoreFunction> DBMissingProcs
        {
            get
            {
                if (_ssdlProcsNotInDB == null)
                    return null;
                // Storage functions are written in the order they were added, one element per
                // function.
                return _ssdlProcsNotInDB.Select(item => new XmlStoreFunction(item)).ToList();
            }
            set
            {

            }
        }

        #endregion

        #region Common objects
        #region Model -> Storage objects
        List<ModelEntitySet> _unmappedCSDLEntitySets;
        List<ModelMemberProperty> _unmappedCSDLMembers;
        List<Tuple<ModelMemberProperty, IEnumerable<StoreMemberProperty>>> _changedCSDLMembers;
        List<ModelAssociationSet> _missingCSDLAssociations;

        internal void AddUnmappedCSDLEntitySets(List<ModelEntitySet> unmappedCSDLEntitySets)
        {
            _unmappedCSDLEntitySets = unmappedCSDLEntitySets;
        }

        [XmlArray("SSDLMissingEntities")]
        [XmlArrayItem("Entity")]
        public List<XmlConceptualEntity> SSDLMissingEntities
        {
            get
            {
                if (_unmappedCSDLEntitySets == null)
                    return null;
                // One conceptual entity element is written per unmapped entity set.
                return _unmappedCSDLEntitySets.Select(item => new XmlConceptualEntity(item)).ToList();
            }
            set { }
        }

        /// <summary>
        /// Conceptual entity types that have no storage mapping are written under
        /// SSDLMissingSubTypes.
        /// </summary>
        List<ModelEntityType> _unmappedEntitySubTypes;

        [XmlArray("SSDLMissingSubTypes")]
        [XmlArrayItem("SubType")]
        public List<XmlConceptualEntity> SSDLMissingSubTypes
        {
            get
            {
                if (_unmappedEntitySubTypes == null)
                    return null;
                return _unmappedEntitySubTypes.Select(item => new XmlConceptualEntity(item)).ToList();
            }
            set { }
        }

        internal void AddUnmappedCSDLEntitySubTypes(List<ModelEntityType> unmappedEntitySubTypes)
        {
            _unmappedEntitySubTypes = unmappedEntitySubTypes;
        }

        internal void AddUnmappedCSDLMembers(List<ModelMemberProperty> unmappedCSDLMembers)
        {
            _unmappedCSDLMembers = unmappedCSDLMembers;
        }

        [XmlArray("SSDLMissingMembers")]
        [XmlArrayItem("Entity")]
        public List<XmlConceptualEntity> SSDLMissingMembers
        {
            get
            {
                if (_unmappedCSDLMembers == null)
                    return null;

                // Members are grouped by their entity type, in the order each type first appears.
                // For example, members A.x, B.z and A.y give two groups, A then B, each paired
                // with its type's entity set.
                var items = _unmappedCSDLMembers.GroupBy(mem => mem.EntityType).Select(mg => new Tuple<ModelEntityType, ModelEntitySet>(mg.Key, mg.Key.EntitySet));
                // For each group the full member list is filtered again by entity type, so group A
                // gets x and y in their original order; the grouped items themselves are not
                // reused.
                return items.Select(item => new XmlConceptualEntity(item.Item2, _unmappedCSDLMembers.Where(mem => mem.EntityType == item.Item1))).ToList();
            }
            set { }
        }

        internal void AddChangedCSDLMembers(List<Tuple<ModelMemberProperty, IEnumerable<StoreMemberProperty>>> changedCSDLMembers)
        {
            _changedCSDLMembers = changedCSDLMembers;
        }

        [XmlArray("CSChangeSet")]
        [XmlArrayItem("Entity")]
        public List<XmlCSChangeSet> CSChangeSet
        {
            get
            {
                if (_changedCSDLMembers == null)
                    return null;

                // Distinct conceptual entity types among the changed members, in first-appearance
                // order.
                var items = _changedCSDLMembers.GroupBy(mem => mem.Item1.EntityType).Select(mg => mg.Key);
                // Each entity is written once with every changed member of that type, and each
                // member keeps its paired storage properties.
                return items.Select(item => new XmlCSChangeSet(item.EntitySet, _changedCSDLMembers.Where(mem => mem.Item1.EntityType == item))).ToList();
            }
            set { }
        }

        internal void AddMissingCSDLAssociations(List<ModelAssociationSet> missingCSDLAssociations)
        {
            _missingCSDLAssociations = missingCSDLAssociations;
        }

        [XmlArray("SSDLMissingAssociations")]
        [XmlArrayItem("Association")]
        public List<XmlConceptualAssociation> SSDLMissingAssociations
        {
            get
            {
                if (_missingCSDLAssociations == null)
                    return null;
                return _missingCSDLAssociations.Select(item => new XmlConceptualAssociation(item)).ToList();
            }
            set { }
        }
        #endregion
        #region Storage -> Conceptual objects

        List<StoreEntitySet> _unmappedSSDLEntitySets;
        List<StoreMemberProperty> _unmappedSSDLMembers;
        List<Tuple<StoreMemberProperty, IEnumerable<ModelMemberProperty>>> _changedSSDLMembers;
        List<StoreAssociationSet> _missingSSDLAssociations;
        List<StoreAssociationSet> _changedSSDLAssociations;
        List<ModelAssociationSet> _changedCSDLAssociations;

        internal void AddUnmappedSSDLEntitySets(List<StoreEntitySet> unmappedSSDLEntitySets)
        {
            _unmappedSSDLEntitySets = unmappedSSDLEntitySets;
        }

        [XmlArray("CSDLMissingEntities")]
        [XmlArrayItem("Entity")]
        public List<XmlStoreEntity> CSDLMissingEntities
        {
            get
            {
                if (_unmappedSSDLEntitySets == null)
                    return null;
                return _unmappedSSDLEntitySets.Select(item => new XmlStoreEntity(item)).ToList();
            }
            set { }
        }

        internal void AddUnmappedSSDLMembers(List<StoreMemberProperty> unmappedSSDLMembers)
        {
            _unmappedSSDLMembers = unmappedSSDLMembers;
        }

        [XmlArray("CSDLMissingMembers")]
        [XmlArrayItem("Entity")]
        public List<XmlStoreEntity> CSDLMissingMembers
        {
            get
            {
                if (_unmappedSSDLMembers == null)
                    return null;

                // Same grouping as SSDLMissingMembers, applied to storage members: one entry per
                // storage entity type together with its entity set.
                var items = _unmappedSSDLMembers.GroupBy(mem => mem.EntityType).Select(mg => new Tuple<StoreEntityType, StoreEntitySet>(mg.Key, mg.Key.EntitySet));
                // Members are filtered again per type, so each storage entity set is written once
                // with all of its unmapped members.
                return items.Select(item => new XmlStoreEntity(item.Item2, _unmappedSSDLMembers.Where(mem => mem.EntityType == item.Item1))).ToList();
            }
            set { }
        }

        internal void AddChangedSSDLMembers(List<Tuple<StoreMemberProperty, IEnumerable<ModelMemberProperty>>> changedSSDLMembers)
        {
            _changedSSDLMembers = changedSSDLMembers;
        }

        [XmlArray("SCChangeSet")]
        [XmlArrayItem("Entity")]
        public List<XmlSCChangeSet> SCChangeSet
        {
            get
            {
                if (_changedSSDLMembers == null)
                    return null;

                var items = _changedSSDLMembers.GroupBy(mem => mem.Item1.EntityType).Select(mg => mg.Key);
                // Each storage entity is written once, grouping every changed storage member of
                // that type with the conceptual properties it was compared to.
                return items.Select(item => new XmlSCChangeSet(item.EntitySet, _changedSSDLMembers.Where(mem => mem.Item1.EntityType == item))).ToList();
            }
            set { }
        }

        internal void AddMissingSSDLAssociations(List<StoreAssociationSet> missingSSDLAssociations)
        {
            _missingSSDLAssociations = missingSSDLAssociations;
        }

        [XmlArray("CSDLMissingAssociations")]
        [XmlArrayItem("Association")]
        public List<XmlStoreAssociation> CSDLMissingAssociations
        {
            get
            {
                if (_missingSSDLAssociations == null)
                    return null;
                return _missingSSDLAssociations.Select(item => new XmlStoreAssociation(item)).ToList();
            }
            set { }
        }

        internal void AddChangedSSDLAssociations(List<StoreAssociationSet> changedSSDLAssociations)
        {
            _changedSSDLAssociations = changedSSDLAssociations;
        }

        /// <summary>
        /// Changed storage associations are written under an element named for the conceptual side,
        /// mirroring how missing storage associations appear under CSDLMissingAssociations.
        /// </summary>
        [XmlArray("CSDLChangedAssociations")]
        [XmlArrayItem("Association")]
        public List<XmlStoreAssociation> CSDLChangedAssociations
        {
            get
            {
                if (_changedSSDLAssociations == null)
                    return null;
                return _changedSSDLAssociations.Select(item => new XmlStoreAssociation(item)).ToList();
            }
            set { }
        }

        internal void AddChangedCSDLAssociations(List<ModelAssociationSet> changedCSDLAssociations)
        {
            _changedCSDLAssociations = changedCSDLAssociations;
        }

        /// <summary>
        /// Changed conceptual associations are written under the SSDL-named element, the
        /// counterpart of CSDLChangedAssociations above.
        /// </summary>
        [XmlArray("SSDLChangedAssociations")]
        [XmlArrayItem("Association")]
        public List<XmlConceptualAssociation> SSDLChangedAssociations
        {
            get
            {
                if (_changedCSDLAssociations == null)
                    return null;
                // Each conceptual association set becomes one Association element, in the order
                // the list was added.
                return _changedCSDLAssociations.Select(item => new XmlConceptualAssociation(item)).ToList();
            }
            set { }
        }

        #endregion
        #endregion

    }

}
