/*
 * Reads an EDMX document through XPath to follow conceptual entity sets, entity types, scalar
 * properties and navigation properties through the mapping section to storage tables and columns.
 * It also tests storage entity types for junction-table shape, appends PropertyRef elements and
 * builds an Entity Framework connection string. GetNamespaceManager has to run first, because it
 * binds the edmx, ssdl, edm, map and store prefixes that every query here relies on. Lookups chain
 * upward: GetNavPropertysUnderlyingTableName finds the target entity type and passes it to
 * GetUnderlyingTableName, which finds the entity set and calls GetEntitySetUnderlyingTableName.
 * The three internal name resolvers fall back to the element's own Name attribute when a lookup
 * yields nothing.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace DradeTec
{
    /// <summary>
    /// Utilities for parsing EDMX Files.
    /// </summary>
    internal static class EDMXUtils
    {
        /// <summary>
        /// A storage entity type counts as a junction table only when every property is a key
        /// column and every property name also appears as a dependent PropertyRef in some
        /// referential constraint of the storage schema's associations. Example: key (A, B) with
        /// properties A and B, both dependent columns, gives true; adding a non-key column C gives
        /// false at the first test.
        /// </summary>
        public static bool IsJunctionTable(XmlDocument edmxFile, XmlNamespaceManager nsm, string entityTypeName)
        {
            XmlElement documentElement = edmxFile.DocumentElement;
            XmlElement ssdlSchema = (XmlElement)documentElement.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema", nsm);
            XmlElement entityType = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:EntityType[@Name='" + entityTypeName + "']", nsm);
            // Any property whose Name is not among the key's PropertyRef names means the entity
            // carries data beyond its key.
            if (entityType.SelectNodes("ssdl:Property[not(@Name=../ssdl:Key/ssdl:PropertyRef/@Name)]", nsm).Count > 0)
                return false;
            // Climbing ../.. reaches the storage Schema, so names are matched against dependent
            // columns of any association in it, not only those touching this entity; zero
            // unmatched properties means all columns are foreign-key columns.
            if (entityType.SelectNodes("ssdl:Property[not(@Name=../../ssdl:Association/ssdl:ReferentialConstraint/ssdl:Dependent/ssdl:PropertyRef/@Name)]", nsm).Count == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Appends one PropertyRef per column name, in list order, to the given constraint role; an
        /// empty list appends nothing. The namespace URI places the new elements in the caller's
        /// schema namespace.
        /// </summary>
        public static void AddConstraintColumns(XmlDocument edmxFile, XmlElement constraintRole, List<string> columns, string namespaceURI)
        {
            foreach (var columnName in columns)
            {
                XmlElement constraintColumn = edmxFile.CreateElement("PropertyRef", namespaceURI);
                constraintColumn.SetAttribute("Name", columnName);
                constraintRole.AppendChild(constraintColumn);
            }
        }

        /// <summary>
        /// The Entity Framework connection string of a model: the metadata of the model's embedded
        /// .csdl/.ssdl/.msl resources, and the store connection string as provider connection string.
        /// </summary>
        internal static string MakeConnectionString(string providerConnectString, string edmxFileName)
        {
            // The model name is the file name without directory or extension, so "Sales.edmx"
            // yields resource names Sales.csdl, Sales.ssdl and Sales.msl; the provider is fixed to
            // SqlClient and the store string is wrapped in double quotes.
            string modelName = System.IO.Path.GetFileNameWithoutExtension(edmxFileName);
            return "metadata=res://*/" + modelName + ".csdl|res://*/" + modelName + ".ssdl|res://*/" + modelName + ".msl;provider=System.Data.SqlClient;provider connection string=\"" + providerConnectString + "\"";
        }

        /// <summary>
        /// Builds a namespace manager on the document's name table, with prefixes matching the
        /// format that the root element's namespace identifies, and reports that format through
        /// edmxVersion. Two root namespaces are recognized, and only the EDMX2010 branch binds the
        /// annotation prefix. Any other root namespace sets edmxVersion to Unknown and throws
        /// NotSupportedException, so no manager is returned.
        /// </summary>
        internal static XmlNamespaceManager GetNamespaceManager(XmlDocument edmxFile, out EDMXVersionEnum edmxVersion)
        {
            // Configure the namespace manager for the documents
            XmlNamespaceManager nsm = new XmlNamespaceManager(edmxFile.NameTable);
            switch (edmxFile.DocumentElement.NamespaceURI)
            {
                case "http://schemas.microsoft.com/ado/2008/10/edmx":
                    nsm.AddNamespace("edmx", "http://schemas.microsoft.com/ado/2008/10/edmx");
                    nsm.AddNamespace("store", "http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator");
                    nsm.AddNamespace("ssdl", "http://schemas.microsoft.com/ado/2009/02/edm/ssdl");
                    nsm.AddNamespace("edm", "http://schemas.microsoft.com/ado/2008/09/edm");
                    nsm.AddNamespace("annotation", "http://schemas.microsoft.com/ado/2009/02/edm/annotation");
                    nsm.AddNamespace("map", "http://schemas.microsoft.com/ado/2008/09/mapping/cs");
                    edmxVersion = EDMXVersionEnum.EDMX2010;
                    break;
                case "http://schemas.microsoft.com/ado/2007/06/edmx":
                    nsm.AddNamespace("edmx", "http://schemas.microsoft.com/ado/2007/06/edmx");
                    nsm.AddNamespace("store", "http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator");
                    nsm.AddNamespace("ssdl", "http://schemas.microsoft.com/ado/2006/04/edm/ssdl");
                    nsm.AddNamespace("edm", "http://schemas.microsoft.com/ado/2006/04/edm");
                    nsm.AddNamespace("map", "urn:schemas-microsoft-com:windows:storage:mapping:CS");
                    edmxVersion = EDMXVersionEnum.EDMX2008;
                    break;
                default:
                    edmxVersion = EDMXVersionEnum.Unknown;
                    throw new NotSupportedException("Unknown EDMX file format.");
            }
            return nsm;
        }

        /// <summary>
        /// Resolves the store table for a conceptual EntitySet or EntityType element. An EntityType
        /// is first matched to the EntitySet in its schema's EntityContainer whose EntityType
        /// equals Namespace.Name; for example, type Order in namespace Shop matches
        /// EntityType="Shop.Order". Another element kind, an unmatched type or an empty result
        /// falls back to the element's own Name.
        /// </summary>
        internal static string GetUnderlyingTableName(XmlElement entitySetOrType, bool fullyQualifiedName, XmlNamespaceManager nsm)
        {
            string underlyingName = null;
            XmlDocument edmxFile = entitySetOrType.OwnerDocument;
            if (entitySetOrType.LocalName == "EntitySet")
            {
                string esName = entitySetOrType.GetAttribute("Name");
                underlyingName = GetEntitySetUnderlyingTableName(edmxFile, esName, fullyQualifiedName, nsm);
            }
            else if (entitySetOrType.LocalName == "EntityType")
            {
                string etName = entitySetOrType.GetAttribute("Name");
                string ns = ((XmlElement)entitySetOrType.ParentNode).GetAttribute("Namespace");
                var entitySet = (XmlElement)((XmlElement)entitySetOrType.ParentNode).SelectSingleNode("edm:EntityContainer/edm:EntitySet[@EntityType='" + ns + "." + etName + "']", nsm);
                if (entitySet != null)
                {
                    string esName = entitySet.GetAttribute("Name");
                    underlyingName = GetEntitySetUnderlyingTableName(edmxFile, esName, fullyQualifiedName, nsm);
                }
            }
            if (string.IsNullOrEmpty(underlyingName))
            {
                underlyingName = entitySetOrType.GetAttribute("Name");
            }
            return underlyingName;
        }

        /// <summary>
        /// Follows the EntitySetMapping with this name to its first MappingFragment's
        /// StoreEntitySet, then reads schema and table from that storage EntitySet. Returns null
        /// when the mapping, fragment or StoreEntitySet is missing, which lets callers fall back.
        /// </summary>
        private static string GetEntitySetUnderlyingTableName(XmlDocument doc, string esName, bool fullyQualifiedName, XmlNamespaceManager nsm)
        {
            var mapEntitySet = (XmlElement)doc.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping[@Name='" + esName + "']", nsm);
            if (mapEntitySet != null)
            {
                var mapFragment = (XmlElement)mapEntitySet.SelectSingleNode("map:EntityTypeMapping/map:MappingFragment", nsm);
                if (mapFragment != null)
                {
                    string ssdlEntitySetName = mapFragment.GetAttribute("StoreEntitySet");
                    if (!string.IsNullOrEmpty(ssdlEntitySetName))
                    {
                        // Schema and Table are read unqualified first; if empty, Schema and Name
                        // are read in the namespace bound to the store prefix.
                        string storeNSPrefix = nsm.LookupNamespace("store");
                        var ssdlEntitySet = (XmlElement)doc.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityContainer/ssdl:EntitySet[@Name='" + ssdlEntitySetName + "']", nsm);
                        string schemaName = ssdlEntitySet.GetAttribute("Schema");
                        if (string.IsNullOrEmpty(schemaName))
                        {
                            schemaName = ssdlEntitySet.GetAttribute("Schema", storeNSPrefix);
                        }
                        string tableName = ssdlEntitySet.GetAttribute("Table");
                        if (string.IsNullOrEmpty(tableName))
                        {
                            tableName = ssdlEntitySet.GetAttribute("Name", storeNSPrefix);
                        }
                        // With no table attribute, the name comes from the storage EntityType with
                        // the storage schema's namespace and dot stripped:
                        // "ShopModel.Store.Orders" under "ShopModel.Store" yields Orders.
                        string ssdlEntityType = ssdlEntitySet.GetAttribute("EntityType");
                        string ns = ((XmlElement)ssdlEntitySet.ParentNode.ParentNode).GetAttribute("Namespace");

                        // With fullyQualifiedName the schema is prefixed, giving for example
                        // dbo.Orders; an empty schema still leaves the leading dot.
                        return (fullyQualifiedName ? schemaName + "." : string.Empty) + (!string.IsNullOrEmpty(tableName) ? tableName : ssdlEntityType.Substring(ns.Length + 1));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Goes from the property's parent EntityType to the EntitySet of that type, then to the
        /// first ScalarProperty with the same Name under that set's
        /// EntityTypeMapping/MappingFragment in document order, and reads its ColumnName. Any
        /// missing link or an empty ColumnName returns the property's own Name.
        /// </summary>
        internal static string GetUnderlyingColumnName(XmlElement csdlScalarProperty, XmlNamespaceManager nsm)
        {
            string underlyingName = null;
            string csdlPropertyName = csdlScalarProperty.GetAttribute("Name");
            XmlDocument edmxFile = csdlScalarProperty.OwnerDocument;

            var csdlEntityType = (XmlElement)csdlScalarProperty.ParentNode;
            if (csdlEntityType != null)
            {
                string csdlTypeName = csdlEntityType.GetAttribute("Name");
                string ns = ((XmlElement)csdlEntityType.ParentNode).GetAttribute("Namespace");
                var entitySet = (XmlElement)((XmlElement)csdlEntityType.ParentNode).SelectSingleNode("edm:EntityContainer/edm:EntitySet[@EntityType='" + ns + "." + csdlTypeName + "']", nsm);
                if (entitySet != null)
                {
                    string esName = entitySet.GetAttribute("Name");
                    var csdlEntitySetMapping = (XmlElement)edmxFile.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping[@Name='" + esName + "']", nsm);
                    if (csdlEntitySetMapping != null)
                    {
                        var csdlScalarPropertyMapping = (XmlElement)csdlEntitySetMapping.SelectSingleNode("map:EntityTypeMapping/map:MappingFragment/map:ScalarProperty[@Name='" + csdlPropertyName + "']", nsm);
                        if (csdlScalarPropertyMapping != null)
                        {
                            underlyingName = csdlScalarPropertyMapping.GetAttribute("ColumnName");
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(underlyingName))
            {
                underlyingName = csdlPropertyName;
            }
            return underlyingName;
        }

        /// <summary>
        /// Resolves the table behind the entity at the far end of a navigation property.
        /// Relationship, stripped of the schema namespace, names the Association; its End whose
        /// Role equals ToRole gives the target Type, which is stripped the same way to select the
        /// EntityType passed to GetUnderlyingTableName. Example: "Shop.FK_Order_Customer" in
        /// namespace Shop gives FK_Order_Customer. If no End or type is found, the navigation
        /// property's Name is returned.
        /// </summary>
        internal static string GetNavPropertysUnderlyingTableName(XmlElement navigationProperty, bool fullyQualifiedName, XmlNamespaceManager nsm)
        {
            string tableName = null;

            var csdlSchema = (XmlElement)navigationProperty.ParentNode.ParentNode;
            string ns = csdlSchema.GetAttribute("Namespace");
            string csdlPropertyName = navigationProperty.GetAttribute("Name");
            string csdlRelationship = navigationProperty.GetAttribute("Relationship");
            string csdlToRole = navigationProperty.GetAttribute("ToRole");
            // Both Substring calls assume the value begins with the schema namespace and a dot; a
            // shorter value throws.
            string csdlAssociation = csdlRelationship.Substring(ns.Length + 1);
            var csdlEnd = (XmlElement)csdlSchema.SelectSingleNode("edm:Association[@Name='" + csdlAssociation + "']/edm:End[@Role='" + csdlToRole + "']", nsm);
            if (csdlEnd != null)
            {
                string csdlType = csdlEnd.GetAttribute("Type");
                string csdlTypeName = csdlType.Substring(ns.Length + 1);
                var csdlEntityType = (XmlElement)csdlSchema.SelectSingleNode("edm:EntityType[@Name='" + csdlTypeName + "']", nsm);
                if (csdlEntityType != null)
                {
                    tableName = GetUnderlyingTableName(csdlEntityType, fullyQualifiedName, nsm);
                }
            }

            if (string.IsNullOrEmpty(tableName))
            {
                tableName = csdlPropertyName;
            }
            return tableName;
        }
    }
}
