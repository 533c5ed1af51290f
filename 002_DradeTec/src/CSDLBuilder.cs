/*
 * Adds conceptual (CSDL) entity sets, entity types, associations and their CSDL-to-SSDL mappings
 * to an EDMX document, deriving each one from the storage model (SSDL) already in that document.
 * Both public entry points find the storage schema, conceptual schema and mapping container by
 * fixed XPath paths under edmx:Runtime. They then look up each target element by its derived name
 * and create it only when it is missing, so running them again leaves existing elements in place.
 * Entity sets and types must be built first, through AddSets or AddCSDLEntitySet, because
 * RebuildAssociations and RebuildCSDLAssociations only connect CSDL types that already exist.
 * Every element created adds one line to a StringBuilder log, which is returned through an out
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Data.Linq;
using Extensibility;
using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;
using BrinoTia;
using VSLangProj;

namespace DradeTec
{
    /// <summary>
    /// Holds one EDMX document and its namespace manager; every method edits that document in
    /// place, so the caller sees the changes through its own XmlDocument reference.
    /// </summary>
    internal class CSDLBuilder
    {
        private XmlDocument _edmxFile;
        /// <summary>
        /// Must map the prefixes edmx, ssdl, edm and map, because every XPath query in this class
        /// uses them.
        /// </summary>
        private XmlNamespaceManager _nsm;
        /// <summary>
        /// Namespace URI given to every new conceptual element, so that the created elements are
        /// found by the edm: queries that search for them.
        /// </summary>
        private string _edmNSURI;
        /// <summary>
        /// Namespace URI given to every new mapping element, so that later map: queries find what
        /// was created.
        /// </summary>
        private string _mapNSURI;

        public CSDLBuilder(XmlDocument edmxFile, XmlNamespaceManager nsm)
        {
            _edmxFile = edmxFile;
            _nsm = nsm;

            // Read once here, so the manager must already hold both prefixes when the builder is
            // constructed.
            _edmNSURI = _nsm.LookupNamespace("edm");
            _mapNSURI = _nsm.LookupNamespace("map");
        }

        /// <summary>
        /// Builds the conceptual side of one storage entity set, given by its SSDL name. Three
        /// independent checks run in order: the CSDL entity set, then the CSDL entity type, then
        /// the EntitySetMapping. Each is created only when no element with the derived name exists,
        /// so a second call for the same set adds nothing and returns an empty log. The storage set
        /// must exist, because its EntityType attribute is read without a null check.
        /// </summary>
        public void AddCSDLEntitySet(string ssdlEntitySetName, out string outputString)
        {
            XmlElement edmxRoot = _edmxFile.DocumentElement;

            // The storage, conceptual and mapping sections, each with its entity container, must
            // be present, since their casts are used without null checks.
            XmlElement ssdlSchema = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema", _nsm);
            XmlElement ssdlEntityContainer = (XmlElement) ssdlSchema.SelectSingleNode("ssdl:EntityContainer", _nsm);

            XmlElement csdlSchema = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema", _nsm);
            XmlElement csdlEntityContainer = (XmlElement) csdlSchema.SelectSingleNode("edm:EntityContainer", _nsm);

            XmlElement entityContainerMapping = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping", _nsm);

            StringBuilder output = new StringBuilder();
            string ssdlNamespace = ssdlSchema.GetAttribute("Namespace");
            string csdlNamespace = csdlSchema.GetAttribute("Namespace");

            XmlElement ssdlEntitySet = (XmlElement)ssdlEntityContainer.SelectSingleNode("ssdl:EntitySet[@Name='" + ssdlEntitySetName + "']", _nsm);

            string ssdlEntityTypeName = ssdlEntitySet.GetAttribute("EntityType");
            // SSDL EntityType values are qualified. For example, with namespace "Store" the value
            // "Store.Orders" drops 6 characters (5 plus the dot) and becomes "Orders", the bare
            // Name used to find the SSDL EntityType below. An unqualified value is kept as it is.
            if (ssdlEntityTypeName.StartsWith(ssdlNamespace))
            {
                ssdlEntityTypeName = ssdlEntityTypeName.Substring(ssdlNamespace.Length + 1);
            }

            // The Key and Property children of this element are the source for both the new CSDL
            // type and the new mapping.
            XmlElement ssdlEntityType = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:EntityType[@Name='" + ssdlEntityTypeName + "']", _nsm);

            //Compute the initial CSDL names - the user can override these later in the designer.
            string userEntitySetName = NameTools.MemberName(ssdlEntitySetName, NameContextEnum.TableSetName);
            // The type name comes from the SSDL type name, not from the set name, so a set and its
            // type are named independently.
            string userEntityTypeName = NameTools.MemberName(ssdlEntityTypeName, NameContextEnum.TableType);
            // Qualified with the CSDL schema namespace, the form written to the EntitySet's
            // EntityType attribute and inside the mapping's IsTypeOf(...).
            string qualifiedUserEntityTypeName = csdlNamespace + "." + userEntityTypeName;

            //Search CSDL for Entity Set name - create it if it doesn't exist
            XmlElement csdlEntitySet = (XmlElement)csdlEntityContainer.SelectSingleNode("edm:EntitySet[@Name='" + userEntitySetName + "']", _nsm);
            // An existing set is left unchanged, even if its EntityType attribute names a
            // different type.
            if (csdlEntitySet == null)
            {
                csdlEntitySet = CreateCSDLEntitySet(userEntitySetName, qualifiedUserEntityTypeName, csdlEntityContainer, output);
            }

            //Search CSDL for Entity Type name - create it if it doesn't exist
            XmlElement csdlEntityType = (XmlElement)csdlSchema.SelectSingleNode("edm:EntityType[@Name='" + userEntityTypeName + "']", _nsm);
            if (csdlEntityType == null)
            {
                // Key references and scalar columns are passed separately because
                // CreateCSDLEntityType writes the Key element before any Property.
                XmlNodeList keyProperties = ssdlEntityType.SelectNodes("ssdl:Key/ssdl:PropertyRef", _nsm);
                XmlNodeList scalarProperties = ssdlEntityType.SelectNodes("ssdl:Property", _nsm);
                csdlEntityType = CreateCSDLEntityType(userEntityTypeName, csdlSchema, keyProperties, scalarProperties, ssdlSchema, ssdlNamespace, ssdlEntityTypeName, output);
            }

            //Search for mapping for the Entity Set - create it if it doesn't exist
            XmlElement entitySetMapping = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping[@Name='" + userEntitySetName + "']", _nsm);
            if (entitySetMapping == null)
            {
                // Queried again because the earlier list exists only inside the type branch, which
                // is skipped when the CSDL type already exists.
                XmlNodeList scalarProperties = ssdlEntityType.SelectNodes("ssdl:Property", _nsm);
                entitySetMapping = CreateEntitySetMapping(userEntitySetName, ssdlEntitySetName, qualifiedUserEntityTypeName, scalarProperties, entityContainerMapping, ssdlSchema, ssdlNamespace, ssdlEntityTypeName, output);
            }

            // The log is empty when all three elements already existed.
            outputString = output.ToString();
        }

        /// <summary>
        /// Writes EntitySetMapping, then EntityTypeMapping, then MappingFragment, followed by one
        /// ScalarProperty for each kept column. The column filter and the naming match
        /// CreateCSDLEntityType, so for a type created by that method each mapped Name matches one
        /// of its properties. Foreign-key-only columns are left out of both, while key columns stay
        /// even when they are also foreign-key columns.
        /// </summary>
        private XmlElement CreateEntitySetMapping(string csdlEntitySetName, string ssdlEntitySetName, string qualifiedCSDLTypeName, XmlNodeList scalarProperties, XmlElement entityContainerMapping, XmlElement ssdlSchema, string ssdlNamespace, string ssdlEntityTypeName, StringBuilder output)
        {
            XmlElement esm = _edmxFile.CreateElement("EntitySetMapping", _mapNSURI);
            esm.SetAttribute("Name", csdlEntitySetName);
            entityContainerMapping.AppendChild(esm);
            // The mapping is attached to the container before its children are built; the log line
            // is written at that point.
            output.AppendLine("Added CSDL to SSDL mapping between " + csdlEntitySetName + " and " + ssdlEntitySetName);

            XmlElement etm = _edmxFile.CreateElement("EntityTypeMapping", _mapNSURI);
            // IsTypeOf(...) covers the named CSDL type and any type derived from it within this
            // one fragment.
            etm.SetAttribute("TypeName", "IsTypeOf(" + qualifiedCSDLTypeName + ")");
            esm.AppendChild(etm);

            XmlElement mf = _edmxFile.CreateElement("MappingFragment", _mapNSURI);
            // StoreEntitySet names the SSDL set, so this fragment reads its columns from that
            // storage table.
            mf.SetAttribute("StoreEntitySet", ssdlEntitySetName);
            etm.AppendChild(mf);

            XmlElement ssdlEntityType = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:EntityType[@Name='" + ssdlEntityTypeName + "']", _nsm);

            foreach (XmlElement pty in scalarProperties)
            {
                string sName = pty.GetAttribute("Name");
                // The short type name is the text after the last dot of the qualified name. For
                // example, "Model.Order" gives "Order", the same name CreateCSDLEntityType passes
                // to UniqueName, so both methods derive identical member names.
                string uName = NameTools.UniqueName(NameTools.MemberName(sName, NameContextEnum.TableColumnName), new string[] { qualifiedCSDLTypeName.Substring(qualifiedCSDLTypeName.LastIndexOf('.') + 1) });
                // A column is kept when it is not a dependent column of any referential constraint
                // from this type, or when it is part of the primary key. For example, a CustomerID
                // foreign key is skipped, while an OrderID that is both key and foreign key is
                // kept.
                if (!IsFKMember(ssdlSchema, ssdlNamespace, ssdlEntityTypeName, sName) || IsPKMember(ssdlEntityType,sName))
                { 
                    XmlElement sp = _edmxFile.CreateElement("ScalarProperty", _mapNSURI);
                    sp.SetAttribute("Name", uName);
                    sp.SetAttribute("ColumnName", sName);
                    mf.AppendChild(sp);
                }
            }
            return esm;
        }

        /// <summary>
        /// Creates the entity type with its Key first, then one Property for each kept column. This
        /// method and CreateEntitySetMapping derive names in the same way. In both, the member name
        /// is made unique against the type name, so a column named like its table gets the same
        /// name in each.
        /// </summary>
        private XmlElement CreateCSDLEntityType(string csdlEntityTypeName, XmlElement csdlSchema, XmlNodeList keyProperties, XmlNodeList scalarProperties, XmlElement ssdlSchema, string ssdlNamespace, string ssdlEntityTypeName, StringBuilder output)
        {
            // The new type is appended at the end of the schema, after any types and associations
            // that already exist.
            XmlElement et = _edmxFile.CreateElement("EntityType", _edmNSURI);
            et.SetAttribute("Name", csdlEntityTypeName);
            csdlSchema.AppendChild(et);
            output.AppendLine("Added CSDL entity type " + csdlEntityTypeName);

            XmlElement pk = _edmxFile.CreateElement("Key", _edmNSURI);
            et.AppendChild(pk); //Have to add key columns up front now, to avoid name collisions on added columns

            foreach (XmlElement pty in keyProperties)
            {
                string uName = NameTools.MemberName(pty.GetAttribute("Name"), NameContextEnum.TableColumnName); //Qualify for column name
                string name = NameTools.UniqueName(uName, new string[] { csdlEntityTypeName }); //Make unique from Type Name

                XmlElement pr = _edmxFile.CreateElement("PropertyRef", _edmNSURI);
                pr.SetAttribute("Name", name);
                pk.AppendChild(pr);
            }

            //Insert Properties after the Key!
            XmlElement ssdlEntityType = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:EntityType[@Name='" + ssdlEntityTypeName + "']", _nsm);

            // Uses the same filter as CreateEntitySetMapping. A key column always passes it, so
            // each PropertyRef written above gets a Property with the same derived name.
            foreach (XmlElement pty in scalarProperties)
            {
                string sName = pty.GetAttribute("Name");
                string uName = NameTools.MemberName(sName, NameContextEnum.TableColumnName); //Qualify for column name
                string name = NameTools.UniqueName(uName, new string[] { csdlEntityTypeName }); //Make unique from Type Name
                if (!IsFKMember(ssdlSchema, ssdlNamespace, ssdlEntityTypeName, sName) || IsPKMember(ssdlEntityType, sName))
                { 
                    XmlElement p = _edmxFile.CreateElement("Property", _edmNSURI);
                    et.AppendChild(p);
                    p.SetAttribute("Name", name);

                    bool? isUnicode = null;
                    bool? isFixedLength = null;
                    // The SSDL type decides the CSDL type and its facets. For example, "nvarchar"
                    // gives Type="String" with Unicode="true" and FixedLength="false", while "int"
                    // gives "Int32" with no facets.
                    string csdlType = this.CSDLTypeFromSSDLType(pty.GetAttribute("Type"), out isUnicode, out isFixedLength);
                    p.SetAttribute("Type", csdlType);
                    // Nullable and MaxLength are copied as they are, and only when present, so a
                    // facet absent in SSDL stays absent in CSDL.
                    string nullable = pty.GetAttribute("Nullable");
                    if (!string.IsNullOrEmpty(nullable))
                        p.SetAttribute("Nullable", nullable);
                    string maxLength = pty.GetAttribute("MaxLength");
                    if (!string.IsNullOrEmpty(maxLength))
                        p.SetAttribute("MaxLength", maxLength);
                    // bool.ToString gives "True" or "False"; lowercasing turns this into the XML
                    // boolean form "true" or "false".
                    if (isUnicode != null)
                        p.SetAttribute("Unicode", isUnicode.Value.ToString().ToLower());
                    if (isFixedLength != null)
                        p.SetAttribute("FixedLength", isFixedLength.Value.ToString().ToLower());

                    output.AppendLine("Added scalar property " + name + " to " + csdlEntityTypeName);
                }
            }

            return et;
        }

        /// <summary>
        /// Returns true when the SSDL type's Key has a PropertyRef with exactly this column name,
        /// compared case-sensitively by XPath equality.
        /// </summary>
        private bool IsPKMember(XmlElement ssdlEntityType, string ssdlPropertyName)
        {
            XmlElement pkProperty = (XmlElement)ssdlEntityType.SelectSingleNode("ssdl:Key/ssdl:PropertyRef[@Name='" + ssdlPropertyName + "']", _nsm); 
            if (pkProperty != null)
                return true;
            return false;
        }

        /// <summary>
        /// Appends a new EntitySet at the end of the container; the caller has already checked that
        /// no set with this name exists.
        /// </summary>
        private XmlElement CreateCSDLEntitySet(string csdlEntitySetName, string qualifiedCSDLTypeName, XmlElement csdlEntityContainer, StringBuilder output)
        {
            XmlElement es = _edmxFile.CreateElement("EntitySet", _edmNSURI);
            es.SetAttribute("Name", csdlEntitySetName);
            es.SetAttribute("EntityType", qualifiedCSDLTypeName); 
            csdlEntityContainer.AppendChild(es);
            output.AppendLine("Added CSDL entity set " + csdlEntitySetName);

            return es;
        }

        /// <summary>
        /// Decides whether a column is a dependent (foreign-key) column in some association whose
        /// dependent end has this SSDL entity type. Only constraints on the type's own dependent
        /// side count, so a column that is referenced only as a principal key returns false.
        /// </summary>
        private bool IsFKMember(XmlElement ssdlSchema, string ssdlNamespace, string ssdlEntityTypeName, string propertyName)
        {
            //Find all associations that are FKs from this EntityType
            string qualifiedName = ssdlNamespace + "." + ssdlEntityTypeName;
            // Keeps an Association when its Dependent role equals the Role of an End whose Type is
            // the qualified name, for example "Store.Orders". In XPath, comparing a node with a
            // node-set is true when any node in the set matches.
            XmlNodeList assocs = ssdlSchema.SelectNodes("ssdl:Association[ssdl:ReferentialConstraint/ssdl:Dependent/@Role=./ssdl:End[@Type='" + qualifiedName + "']/@Role]", _nsm);
            foreach (XmlElement ssdlAssociation in assocs)
            {
                //Find any FK properties for this association directly under this type
				XmlElement fkProperty = (XmlElement)ssdlAssociation.SelectSingleNode("ssdl:ReferentialConstraint/ssdl:Dependent/ssdl:PropertyRef[@Name='" + propertyName + "']", _nsm);
                if (fkProperty != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// For each SSDL AssociationSet with an end on the named storage set, finds the principal
        /// (referenced) and dependent (subject) CSDL types. When both exist, it creates any missing
        /// AssociationSet, Association and AssociationSetMapping and fills in ends only on the
        /// elements just created. It then adds navigation properties to both types. Pairs whose
        /// CSDL types are missing are skipped without a log line.
        /// </summary>
        public void RebuildCSDLAssociations(string entitySetName, out string outputString)
        {
            XmlElement edmxRoot = _edmxFile.DocumentElement;

            XmlElement ssdlSchema = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema", _nsm);
            XmlElement ssdlEntityContainer = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:EntityContainer", _nsm);

            XmlElement csdlSchema = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema", _nsm);
            XmlElement csdlEntityContainer = (XmlElement)csdlSchema.SelectSingleNode("edm:EntityContainer", _nsm);

            XmlElement entityContainerMapping = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping", _nsm);

            // One log shared by every association handled below.
            StringBuilder output = new StringBuilder();
            string ssdlNamespace = ssdlSchema.GetAttribute("Namespace");
            string csdlNamespace = csdlSchema.GetAttribute("Namespace");

            XmlElement ssdlEntitySet = (XmlElement)ssdlEntityContainer.SelectSingleNode("ssdl:EntitySet[@Name='" + entitySetName + "']", _nsm);

            string ssdlEntityTypeName = ssdlEntitySet.GetAttribute("EntityType");

            //Detect all relationship at SSDL level
            XmlNodeList ssdlRelationshipSetNodes = ssdlEntityContainer.SelectNodes("ssdl:AssociationSet[ssdl:End/@EntitySet='" + entitySetName + "']", _nsm);
            foreach (XmlElement ssdlAssociationSet in ssdlRelationshipSetNodes)
            {
                string ssdlAssociationName = ssdlAssociationSet.GetAttribute("Name");
                // The CSDL association, association set and association set mapping all share this
                // name. It starts as the SSDL name and is replaced for junction tables.
                string userAssociationSetName = ssdlAssociationName;

                // The Association is found by the AssociationSet's Name, so the code relies on the
                // two sharing a Name in SSDL.
                XmlElement ssdlAssociation = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:Association[@Name='" + ssdlAssociationName + "']", _nsm);
                XmlElement secondaryType = null;

                // Each SSDL association handled here must have a ReferentialConstraint, because
                // InnerText is read from the selected Role attribute without a null check.
                string ssdlRoleName = ssdlAssociation.SelectSingleNode("ssdl:ReferentialConstraint/ssdl:Principal/@Role", _nsm).InnerText;

                // The role is resolved to a table through the AssociationSet End's EntitySet and
                // that set's EntityType, without its namespace prefix.
                string ssdlReferencedTypeName = this.GetSSDLTypeNameFromRoleName(ssdlEntityContainer, userAssociationSetName, ssdlRoleName, ssdlNamespace);
                string userReferencedTypeName = NameTools.MemberName(ssdlReferencedTypeName, NameContextEnum.TableType);
                
                // Get Primary Table Type
                XmlElement csdlType = (XmlElement)csdlSchema.SelectSingleNode("edm:EntityType[@Name='" + userReferencedTypeName + "']", _nsm);

                string ssdlSubjectRoleName = ssdlAssociation.SelectSingleNode("ssdl:ReferentialConstraint/ssdl:Dependent/@Role", _nsm).InnerText;

                string ssdlSubjectTypeName = this.GetSSDLTypeNameFromRoleName(ssdlEntityContainer, userAssociationSetName, ssdlSubjectRoleName, ssdlNamespace);
                string userSubjectTypeName = NameTools.MemberName(ssdlSubjectTypeName, NameContextEnum.TableType);

                // Get Secondary Table Type
                XmlElement ssdlSubjectType = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:EntityType[@Name='" + ssdlSubjectTypeName + "']", _nsm);
                XmlElement csdlSubjectType = (XmlElement)csdlSchema.SelectSingleNode("edm:EntityType[@Name='" + userSubjectTypeName + "']", _nsm);

                // The store set of the dependent table, found by its qualified type. It later
                // becomes the StoreEntitySet of the AssociationSetMapping, so the association's
                // columns are read from the table that holds the foreign key.
                string ssdlSubjectSetName = ssdlEntityContainer.SelectSingleNode("ssdl:EntitySet[@EntityType='" + ssdlNamespace + "." + ssdlSubjectTypeName + "']/@Name", _nsm).InnerText;
                string qualifiedCSDLReferencedTypeName = csdlNamespace + "." + userReferencedTypeName;
                string qualifiedCSDLSubjectTypeName = csdlNamespace + "." + userSubjectTypeName;
                XmlNode userReferencedSetNode = csdlEntityContainer.SelectSingleNode("edm:EntitySet[@EntityType='" + qualifiedCSDLReferencedTypeName + "']/@Name", _nsm);
                // Stays null when no CSDL entity set uses the referenced type.
                string userReferencedSetName = userReferencedSetNode != null ? userReferencedSetNode.InnerText : null;
                XmlElement csdlSubjectSetNode = (XmlElement)csdlEntityContainer.SelectSingleNode("edm:EntitySet[@EntityType='" + qualifiedCSDLSubjectTypeName + "']", _nsm);
                // Likewise stays null when no CSDL entity set uses the subject type.
                string userSubjectSetName = null;
                if (csdlSubjectSetNode != null)
                    userSubjectSetName = csdlSubjectSetNode.GetAttribute("Name");
                
                // Finds the End whose Role equals the constraint's Principal role and reads its
                // Multiplicity; the next line does the same for the Dependent role.
                string principalMultiplicity = ssdlAssociation.SelectSingleNode("ssdl:End[@Role=../ssdl:ReferentialConstraint/ssdl:Principal/@Role]/@Multiplicity", _nsm).InnerText;
                string dependentMultiplicity = ssdlAssociation.SelectSingleNode("ssdl:End[@Role=../ssdl:ReferentialConstraint/ssdl:Dependent/@Role]/@Multiplicity", _nsm).InnerText;

                // For a junction table, its two foreign-key associations are folded into one
                // many-to-many CSDL association. That association is named after the junction
                // table. The principal type stays the table this association references, and the
                // subject type switches to the table referenced by the junction's other
                // association.
                if (EDMXUtils.IsJunctionTable(_edmxFile, _nsm, ssdlSubjectTypeName))
                {
                    userAssociationSetName = NameTools.MemberName(ssdlSubjectTypeName, NameContextEnum.AssociationSetName);

                    //The other side of the junction becomes the subject type
                    secondaryType = (XmlElement)ssdlAssociation.SelectSingleNode("../ssdl:Association[@Name!='" + ssdlAssociationName + "'][ssdl:ReferentialConstraint/ssdl:Dependent/@Role='" + ssdlSubjectRoleName + "']", _nsm);
                    ssdlSubjectRoleName = secondaryType.SelectSingleNode("ssdl:ReferentialConstraint/ssdl:Principal/@Role", _nsm).InnerText;

                    ssdlSubjectTypeName = this.GetSSDLTypeNameFromRoleName(ssdlEntityContainer, secondaryType.GetAttribute("Name"), ssdlSubjectRoleName, ssdlNamespace);
                    userSubjectTypeName = NameTools.MemberName(ssdlSubjectTypeName, NameContextEnum.TableType);

                    csdlSubjectType = (XmlElement)csdlSchema.SelectSingleNode("edm:EntityType[@Name='" + userSubjectTypeName + "']", _nsm);

                    qualifiedCSDLSubjectTypeName = csdlNamespace + "." + userSubjectTypeName;

                    csdlSubjectSetNode = (XmlElement)csdlEntityContainer.SelectSingleNode("edm:EntitySet[@EntityType='" + qualifiedCSDLSubjectTypeName + "']", _nsm);
                    if (csdlSubjectSetNode != null)
                        userSubjectSetName = csdlSubjectSetNode.GetAttribute("Name");

                    // Both ends become "*", whatever the SSDL multiplicities are, which makes the
                    // association many-to-many.
                    principalMultiplicity = "*";
                    dependentMultiplicity = "*";
                }

                // Nothing is written for this relationship when either CSDL type is missing, for
                // example when only one of the two tables has been added.
                if (csdlType != null && csdlSubjectType != null)
                {
                    // CSDL role names come from SSDL role names. For a junction table, the
                    // dependent role is the principal role of the other association.
                    string userPrincipalRoleName = NameTools.MemberName(ssdlRoleName, NameContextEnum.AssociationEndName);
                    string userDependentRoleName = NameTools.MemberName(ssdlSubjectRoleName, NameContextEnum.AssociationEndName);

                    // Each of the three elements is looked up by name, and a flag records whether
                    // it was created just now. Ends, constraints and mapping endpoints are added
                    // only to newly created elements, so running this again does not duplicate
                    // them.
                    bool newRelationship = false;
                    XmlElement csdlAssocSet = (XmlElement)csdlEntityContainer.SelectSingleNode("edm:AssociationSet[@Name='" + userAssociationSetName + "']", _nsm);
                    if (csdlAssocSet == null)
                    {
                        string qualifiedUserLinkName = csdlNamespace + "." + userAssociationSetName;
                        csdlAssocSet = CreateCSDLAssociationSet(userAssociationSetName, qualifiedUserLinkName, csdlEntityContainer, output);
                        newRelationship = true;
                    }

                    bool newAssoc = false;
                    XmlElement csdlAssoc = (XmlElement)csdlSchema.SelectSingleNode("edm:Association[@Name='" + userAssociationSetName + "']", _nsm);
                    if (csdlAssoc == null)
                    {
                        csdlAssoc = CreateCSDLAssociation(userAssociationSetName, csdlSchema, output);
                        newAssoc = true;
                    }

                    bool newCsdlToSsdlAssocSet = false;
                    XmlElement csdlAssocSetMapping = (XmlElement)entityContainerMapping.SelectSingleNode("map:AssociationSetMapping[@Name='" + userAssociationSetName + "']", _nsm);
                    if (csdlAssocSetMapping == null)
                    {
                        string qualifiedName = csdlNamespace + "." + userAssociationSetName;
                        // For a junction table, ssdlSubjectSetName still holds the junction
                        // table's set, computed before the subject switched, so the mapping reads
                        // its columns from the junction table.
                        csdlAssocSetMapping = CreateCSDLAssociationSetMapping(userAssociationSetName, qualifiedName, ssdlSubjectSetName, entityContainerMapping, output);
                        newCsdlToSsdlAssocSet = true;
                    }

                    if (newRelationship)
                    {
                        // The principal end uses the referenced type's set, and the dependent end
                        // uses the subject type's set.
                        CreateCSDLAssociationSetEndpoint(userPrincipalRoleName, userReferencedSetName, csdlAssocSet);
                        CreateCSDLAssociationSetEndpoint(userDependentRoleName, userSubjectSetName, csdlAssocSet);
                    }

                    if (newAssoc)
                    {
                        CreateCSDLAssocEndpoint(userPrincipalRoleName, qualifiedCSDLReferencedTypeName, principalMultiplicity, csdlAssoc);
                        CreateCSDLAssocEndpoint(userDependentRoleName, qualifiedCSDLSubjectTypeName, dependentMultiplicity, csdlAssoc);

                        // A referential constraint is written only for a non-junction association
                        // whose foreign-key columns partly overlap the dependent type's key (see
                        // IsPartialPKMember). Other associations get only their two Ends.
                        bool isPK = false;
                        if (secondaryType == null)
                            isPK = IsPartialPKMember(ssdlAssociation, ssdlSubjectType);
                        if (isPK && secondaryType == null)
                        {
                            //Partial PK Referential Constraint
                            XmlElement csdlReferentialConstraint = _edmxFile.CreateElement("ReferentialConstraint", _edmNSURI);
                            csdlAssoc.AppendChild(csdlReferentialConstraint);
                            XmlNodeList ssdlPrincipalProperties = ssdlAssociation.SelectNodes("ssdl:ReferentialConstraint/ssdl:Principal/ssdl:PropertyRef", _nsm);
                            // Column names are converted as in CreateCSDLEntityType and made
                            // unique against each side's own type name. List order is kept, so
                            // Principal and Dependent columns stay paired by position.
                            List<string> principalColumns = GetCSDLConstraintColumnListFromSSDL(ssdlPrincipalProperties, userReferencedTypeName);
                            XmlNodeList ssdlDependentProperties = ssdlAssociation.SelectNodes("ssdl:ReferentialConstraint/ssdl:Dependent/ssdl:PropertyRef", _nsm);
                            List<string> dependentColumns = GetCSDLConstraintColumnListFromSSDL(ssdlDependentProperties, userSubjectTypeName);

                            XmlElement csdlPrincipal = _edmxFile.CreateElement("Principal", _edmNSURI);
                            csdlPrincipal.SetAttribute("Role", userPrincipalRoleName);
                            csdlReferentialConstraint.AppendChild(csdlPrincipal);
                            EDMXUtils.AddConstraintColumns(_edmxFile, csdlPrincipal, principalColumns, _edmNSURI);
                            XmlElement csdlDependent = _edmxFile.CreateElement("Dependent", _edmNSURI);
                            csdlDependent.SetAttribute("Role", userDependentRoleName);
                            csdlReferentialConstraint.AppendChild(csdlDependent);
                            EDMXUtils.AddConstraintColumns(_edmxFile, csdlDependent, dependentColumns, _edmNSURI);

                        }
                    }

                    if (newCsdlToSsdlAssocSet)
                    {
                        XmlNodeList principalKeys = null;
                        XmlNodeList dependentKeys = null;
                        principalKeys = ssdlAssociation.SelectNodes("ssdl:ReferentialConstraint/ssdl:Principal/ssdl:PropertyRef", _nsm);
                        dependentKeys = ssdlAssociation.SelectNodes("ssdl:ReferentialConstraint/ssdl:Dependent/ssdl:PropertyRef", _nsm);
                        // Builds the principal-role EndProperty. Its ScalarProperty Names come
                        // from the principal key columns, named as properties of the referenced
                        // type, and its ColumnNames come from the dependent foreign-key columns,
                        // paired by position. For example, principal Id is paired with dependent
                        // CustomerId.
                        CreateAssociationSetMappingEndpoint(userPrincipalRoleName, userReferencedTypeName, principalKeys, dependentKeys, csdlAssocSetMapping, ssdlSubjectType);

                        // For a junction table, the second end takes its columns from the other
                        // association, so that table's keys are paired with the junction's other
                        // foreign-key columns. Otherwise the dependent end maps the dependent
                        // table's own key columns to themselves.
                        if (secondaryType != null)
                        {
                            principalKeys = secondaryType.SelectNodes("ssdl:ReferentialConstraint/ssdl:Principal/ssdl:PropertyRef", _nsm);
                            dependentKeys = secondaryType.SelectNodes("ssdl:ReferentialConstraint/ssdl:Dependent/ssdl:PropertyRef", _nsm);
                        }
                        else
                        { 
                           principalKeys = ssdlSubjectType.SelectNodes("ssdl:Key/ssdl:PropertyRef", _nsm);
                           dependentKeys = principalKeys;
                        }
                        CreateAssociationSetMappingEndpoint(userDependentRoleName, userSubjectTypeName, principalKeys, dependentKeys, csdlAssocSetMapping, ssdlSubjectType);

                    }

                    //Add NavigationProperty to Subject Type
                    string userNavPropertyName = NameTools.UniqueName(userSubjectTypeName, new string[] { userReferencedTypeName });
                    AddNavigationProperty(csdlType, userNavPropertyName, csdlNamespace + "." + userAssociationSetName, userPrincipalRoleName, userDependentRoleName, output);

                    //Add NavigationProperty to Ref Type
                    userNavPropertyName = NameTools.UniqueName(userReferencedTypeName, new string[] { userSubjectTypeName });
                    AddNavigationProperty(csdlSubjectType, userNavPropertyName, csdlNamespace + "." + userAssociationSetName, userDependentRoleName, userPrincipalRoleName, output);
                }
            }
            outputString = output.ToString(); ;
        }

        /// <summary>
        /// Returns true only when the foreign-key columns and the key columns of the given type
        /// overlap without being identical. foundInPK records a shared column, and foundInFK
        /// records a column on either side that the other side lacks. For example, key (OrderId,
        /// LineNo) with foreign key OrderId gives true. A foreign key equal to the whole key, or
        /// one with no key column, gives false.
        /// </summary>
        private bool IsPartialPKMember(XmlElement ssdlAssociation, XmlElement ssdlReferencedType)
        {
            bool foundInPK = false;
            bool foundInFK = false;
            XmlNodeList fkProperties = ssdlAssociation.SelectNodes("ssdl:ReferentialConstraint/ssdl:Dependent/ssdl:PropertyRef", _nsm);
            foreach (XmlElement property in fkProperties)
            {
                if (ssdlReferencedType.SelectSingleNode("ssdl:Key/ssdl:PropertyRef[@Name='" + property.GetAttribute("Name") + "']", _nsm) != null)
                {
                    foundInPK = true;
                }
                else
                {
                    foundInFK = true;
                }
            }

            // This second pass catches key columns that are missing from the foreign key, which
            // the first pass cannot see.
            foreach (XmlElement property in ssdlReferencedType.SelectNodes("ssdl:Key/ssdl:PropertyRef", _nsm))
            {
                if (ssdlAssociation.SelectSingleNode("ssdl:ReferentialConstraint/ssdl:Dependent/ssdl:PropertyRef[@Name='" + property.GetAttribute("Name") + "']", _nsm) != null)
                {
                    foundInPK = true;
                }
                else
                {
                    foundInFK = true;
                }
            }
            if (foundInPK && foundInFK)
                return true;
            return false;
        }

        /// <summary>
        /// Converts SSDL column names to CSDL property names in list order, which keeps the
        /// Principal and Dependent lists aligned by position.
        /// </summary>
        private List<string> GetCSDLConstraintColumnListFromSSDL(XmlNodeList ssdlConstraintColumns, string csdlTypeName)
        {
            List<string> result = new List<string>();
            foreach (XmlElement node in ssdlConstraintColumns)
            {
                result.Add(NameTools.UniqueName(NameTools.MemberName(node.GetAttribute("Name"), NameContextEnum.TableColumnName), new string[] { csdlTypeName }));
            }
            return result;
        }

        /// <summary>
        /// Adds one EndProperty for a role, with ScalarProperties that pair keyProperties, named as
        /// CSDL properties of csdlTypeName, with keyColProperties, which give the SSDL column
        /// names. The pairing is by index, so the second list needs at least as many entries as the
        /// first.
        /// </summary>
        private void CreateAssociationSetMappingEndpoint(string csdlRoleName, string csdlTypeName, XmlNodeList keyProperties, XmlNodeList keyColProperties, XmlElement associationSetMapping, XmlElement ssdlEntityType)
        {
            XmlElement ep = _edmxFile.CreateElement("EndProperty", _mapNSURI);
            ep.SetAttribute("Name", csdlRoleName);

            // Keeps every EndProperty ahead of any Condition elements: once the first endpoint has
            // added a Condition, the second endpoint is inserted before it.
            XmlElement condition = (XmlElement)associationSetMapping.SelectSingleNode("map:Condition", _nsm);
            if (condition != null)
                associationSetMapping.InsertBefore(ep, condition);
            else
                associationSetMapping.AppendChild(ep);

            // i walks keyColProperties in step with the foreach over keyProperties.
            int i = 0;
            foreach (XmlElement pk in keyProperties)
            {
                string csdlName = NameTools.UniqueName(NameTools.MemberName(pk.GetAttribute("Name"), NameContextEnum.TableColumnName), new string[] { csdlTypeName });
                XmlElement keyColProperty = (XmlElement)keyColProperties.Item(i);
                string ssdlColName = keyColProperty.GetAttribute("Name");

                XmlElement sp = _edmxFile.CreateElement("ScalarProperty", _mapNSURI);
                sp.SetAttribute("Name", csdlName);
                sp.SetAttribute("ColumnName", ssdlColName);
                ep.AppendChild(sp);

                // The column must be an ssdl:Property of ssdlEntityType. A missing Nullable
                // attribute reads as "", which is not "false", so a column without that attribute
                // also gets an IsNull="false" Condition, restricting the association to rows where
                // the column is set.
                XmlElement ssdlProperty = (XmlElement) ssdlEntityType.SelectSingleNode("ssdl:Property[@Name='" + ssdlColName + "']", _nsm);
                if (ssdlProperty.GetAttribute("Nullable").ToLower() != "false")
                {
                    condition = _edmxFile.CreateElement("Condition", _mapNSURI);
                    condition.SetAttribute("ColumnName", keyColProperty.GetAttribute("Name"));
                    condition.SetAttribute("IsNull", "false");
                    associationSetMapping.AppendChild(condition);
                }
                i = i + 1;
            }
        }

        /// <summary>
        /// Writes one association End with its role, qualified type and multiplicity, appended
        /// after any Ends already there.
        /// </summary>
        private void CreateCSDLAssocEndpoint(string csdlRoleName, string qualifiedCSDLTypeName, string multiplicity, XmlElement csdlAssociation)
        {
            XmlElement csdlEnd = _edmxFile.CreateElement("End", _edmNSURI);
            csdlEnd.SetAttribute("Role", csdlRoleName);
            csdlEnd.SetAttribute("Type", qualifiedCSDLTypeName);
            csdlEnd.SetAttribute("Multiplicity", multiplicity);
            csdlAssociation.AppendChild(csdlEnd);
        }

        /// <summary>
        /// Writes one association set End, linking the role to a CSDL entity set name.
        /// </summary>
        private void CreateCSDLAssociationSetEndpoint(string csdlRoleName, string csdlSetName, XmlElement csdlAssociationSet)
        {
            XmlElement csdlEnd = _edmxFile.CreateElement("End", _edmNSURI);
            csdlEnd.SetAttribute("Role", csdlRoleName);
            csdlEnd.SetAttribute("EntitySet", csdlSetName);
            csdlAssociationSet.AppendChild(csdlEnd);
        }

        /// <summary>
        /// ssdlReferencedSetName becomes StoreEntitySet; the caller passes the dependent table's
        /// set, or the junction table's set.
        /// </summary>
        private XmlElement CreateCSDLAssociationSetMapping(string associationSetName, string qualifiedAssociationName, string ssdlReferencedSetName, XmlElement entityContainerMapping, StringBuilder output)
        {
            XmlElement assocMap = _edmxFile.CreateElement("AssociationSetMapping", _mapNSURI);
            assocMap.SetAttribute("Name", associationSetName);
            assocMap.SetAttribute("TypeName", qualifiedAssociationName);
            assocMap.SetAttribute("StoreEntitySet", ssdlReferencedSetName);
            entityContainerMapping.AppendChild(assocMap);
            output.AppendLine("Added CSDL to SSDL mapping for association set " + associationSetName);
            return assocMap;
        }

        /// <summary>
        /// The new Association is appended to the schema with no Ends; the caller adds them only
        /// because it just created this element.
        /// </summary>
        private XmlElement CreateCSDLAssociation(string associationSetName, XmlElement csdlSchema, StringBuilder output)
        {
            XmlElement csdlAssoc = _edmxFile.CreateElement("Association", _edmNSURI);
            csdlAssoc.SetAttribute("Name", associationSetName);
            csdlSchema.AppendChild(csdlAssoc);
            output.AppendLine("Added CSDL association " + associationSetName);
            return csdlAssoc;
        }

        /// <summary>
        /// The Association attribute is the qualified name of the association that shares this
        /// set's name.
        /// </summary>
        private XmlElement CreateCSDLAssociationSet(string associationSetName, string qualifiedAssociationName, XmlElement csdlEntityContainer, StringBuilder output)
        {
            XmlElement linkSet = _edmxFile.CreateElement("AssociationSet", _edmNSURI);
            linkSet.SetAttribute("Name", associationSetName);
            linkSet.SetAttribute("Association", qualifiedAssociationName);
            csdlEntityContainer.AppendChild(linkSet);
            output.AppendLine("Added CSDL association set " + associationSetName);
            return linkSet;
        }

        /// <summary>
        /// Resolves a role of an SSDL AssociationSet to its unqualified SSDL entity type name. It
        /// follows the End's EntitySet to that set's EntityType, then strips the namespace prefix
        /// as AddCSDLEntitySet does. Both lookups must succeed, because InnerText is read directly.
        /// </summary>
        private string GetSSDLTypeNameFromRoleName(XmlElement ssdlEntityContainer, string associationSetName, string roleName, string ssdlNamespace)
        {
            string associationRoleSetName = ssdlEntityContainer.SelectSingleNode("ssdl:AssociationSet[@Name='" + associationSetName + "']/ssdl:End[@Role='" + roleName + "']/@EntitySet", _nsm).InnerText;
            string qualifiedTypeName = ssdlEntityContainer.SelectSingleNode("ssdl:EntitySet[@Name='" + associationRoleSetName + "']/@EntityType", _nsm).InnerText;
            string value = qualifiedTypeName;
            if (value.StartsWith(ssdlNamespace))
            {
                value = value.Substring(ssdlNamespace.Length + 1);
            }
            return value;
        }

        /// <summary>
        /// Does nothing if a navigation property for the same relationship and roles already exists.
        /// Otherwise a clash with any property or navigation property name is resolved by a numeric
        /// suffix. For example, "Orders" becomes "Orders1", then "Orders2".
        /// </summary>
        private void AddNavigationProperty(XmlElement type, string propertyName, string relationshipName, string fromRole, string toRole, StringBuilder output)
        {
            // The match needs all three of Relationship, FromRole and ToRole, so the two
            // navigation properties of one association, which have their roles swapped, are told
            // apart.
            if (type.SelectSingleNode("edm:NavigationProperty[@Relationship='" + relationshipName + "'][@FromRole='" + fromRole + "'][@ToRole='" + toRole + "']", _nsm) == null)
            {
                string origPropertyName = propertyName;
                //If navigation or scalar prop exists with same name, make it unique
                int i = 1;
                // Checks both navigation properties and scalar properties of this type. Each
                // candidate is the original name plus the counter, not the last candidate plus a
                // further suffix.
                while (type.SelectSingleNode("edm:NavigationProperty[@Name='" + propertyName + "']", _nsm) != null || type.SelectSingleNode("edm:Property[@Name='" + propertyName + "']", _nsm) != null) 
                {
                    propertyName = origPropertyName + i.ToString();
                    i = i + 1;
                }

                XmlElement csdlNav = _edmxFile.CreateElement("NavigationProperty", _edmNSURI);
                csdlNav.SetAttribute("Name", propertyName);
                csdlNav.SetAttribute("Relationship", relationshipName);
                csdlNav.SetAttribute("FromRole", fromRole);
                csdlNav.SetAttribute("ToRole", toRole);
                type.AppendChild(csdlNav);
                output.AppendLine("Added navigation property " + propertyName + " to " + type.GetAttribute("Name"));
            }
        }

        /// <summary>
        /// Maps an SSDL store type name to a CSDL primitive type name. The facets stay null for
        /// types that do not set them, and the caller then leaves out those attributes. Only the
        /// exact lower-case names listed match, so "NVARCHAR" or "nvarchar(50)" returns null.
        /// </summary>
        private string CSDLTypeFromSSDLType(string ssdlType, out bool? isUnicode, out bool? isFixedLength)
        {
            string ret = null;
            isUnicode = null;
            isFixedLength = null;
            switch (ssdlType)
            {
                case "bigint":
                    ret = "Int64";
                    break;
                case "binary":
                case "binary(max)":
                    ret = "Binary";
                    isFixedLength = true;
                    break;
                case "bit":
                    ret = "Boolean";
                    break;
                case "char":
                case "char(max)":
                    ret = "String";
                    isUnicode = false;
                    isFixedLength = true;
                    break;
                case "datetime":
                case "date":
                case "datetime2":
                    ret = "DateTime";
                    break;
                case "decimal":
                    ret = "Decimal";
                    break;
                case "float":
                    ret = "Double";
                    break;
                case "image":
                    ret = "Binary";
                    isFixedLength = false;
                    break;
                case "int":
                    ret = "Int32";
                    break;
                case "money":
                    ret = "Decimal";
                    break;
                case "nchar":
                case "nchar(max)":
                    ret = "String";
                    isUnicode = true;
                    isFixedLength = true;
                    break;
                case "ntext":
                    ret = "String";
                    isUnicode = true;
                    isFixedLength = false;
                    break;
                case "numeric":
                    ret = "Decimal";
                    break;
                case "nvarchar":
                case "nvarchar(max)":
                    ret = "String";
                    isUnicode = true;
                    isFixedLength = false;
                    break;
                case "uniqueidentifier":
                    ret = "Guid";
                    break;
                case "real":
                    ret = "Single";
                    break;
                case "smalldatetime":
                    ret = "DateTime";
                    break;
                case "time":
                    ret = "Time";
                    break;
                case "datetimeoffset":
                    ret = "DateTimeOffset";
                    break;
                case "smallint":
                    ret = "Int16";
                    break;
                case "smallmoney":
                    ret = "Decimal";
                    break;
                case "text":
                    ret = "String";
                    isUnicode = false;
                    isFixedLength = false;
                    break;
                case "timestamp":
                    ret = "Binary";
                    isFixedLength = true;
                    break;
                case "tinyint":
                    ret = "Byte";
                    break;
                case "varbinary":
                case "varbinary(max)":
                    ret = "Binary";
                    isFixedLength = false;
                    break;
                case "varchar":
                case "varchar(max)":
                    ret = "String";
                    isUnicode = false;
                    isFixedLength = false;
                    break;
                case "xml":
                    ret = "String";
                    isUnicode = true;
                    isFixedLength = false;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Runs AddCSDLEntitySet for each SSDL set name in list order and joins their logs; sets
        /// that already exist add nothing.
        /// </summary>
        internal void AddSets(List<string> setNames, out string outputString)
        {
            StringBuilder allResults = new StringBuilder();
            foreach (string setName in setNames)
            {
                string results;
                AddCSDLEntitySet(setName, out results);
                if (!string.IsNullOrEmpty(results))
                    allResults.Append(results);
            }
            outputString = allResults.ToString();
        }

        /// <summary>
        /// Call after AddSets for the same names, because RebuildCSDLAssociations skips
        /// relationships whose CSDL types do not exist yet. A relationship between two listed sets
        /// is visited once for each set. The second visit finds every element and navigation
        /// property already present, so it adds nothing.
        /// </summary>
        internal void RebuildAssociations(List<string> setNames, out string outputString)
        {
            StringBuilder allResults = new StringBuilder();
            foreach (string setName in setNames)
            {
                string results;
                RebuildCSDLAssociations(setName, out results);
                if (!string.IsNullOrEmpty(results))
                    allResults.Append(results);
            }
            outputString = allResults.ToString();
        }
    }
}
