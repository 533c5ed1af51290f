/*
 * Deletes named entity sets, and everything tied to them, from the conceptual model part of an
 * EDMX XmlDocument. It edits the document in place and returns a text log of what it removed. The
 * constructor fixes the document and a namespace manager, which must map the edmx and edm prefixes
 * used by every XPath query here. RemoveCSDL drives the work: it calls RemoveCSDLEntitySet once
 * per set name and joins the per-set logs in input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace IxroTro
{
    /// <summary>
    /// Removes CSDL when dropping tables from the database.
    /// </summary>
    class CSDLCleanup
    {
        XmlDocument _edmxFile = null;
        XmlNamespaceManager _nsm = null;

        public CSDLCleanup(XmlDocument edmxFile, XmlNamespaceManager nsm)
        {
            _edmxFile = edmxFile;
            _nsm = nsm;
        }

        /// <summary>
        /// Names that match no entity set add nothing to the log, so an empty list or a list of
        /// unknown names yields an empty outputString.
        /// </summary>
        public void RemoveCSDL(List<string> setNames, out string outputString)
        {
            var output = new StringBuilder();
            foreach (var setName in setNames)
            {
                string outputX;
                RemoveCSDLEntitySet(setName, out outputX);
                if(!String.IsNullOrEmpty(outputX))
                    output.Append(outputX);
            }
            outputString = output.ToString();
        }

        void RemoveCSDLEntitySet(string setName, out string outputString)
        {
            XmlElement docRoot = _edmxFile.DocumentElement;
            // Schema and container are looked up again on every call, so the query already sees
            // what earlier calls removed from the same document.
            XmlElement conceptualModels = (XmlElement)docRoot.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema", _nsm);
            XmlElement container = (XmlElement)conceptualModels.SelectSingleNode("edm:EntityContainer", _nsm);
            StringBuilder outputText = new StringBuilder();
            string csdlNamespace = conceptualModels.GetAttribute("Namespace");
            XmlElement entitySet = (XmlElement)container.SelectSingleNode("edm:EntitySet[@Name='" + setName + "']", _nsm);
            if (entitySet != null)
            {
                string entityType = entitySet.GetAttribute("EntityType");
                string entityTypeShortName = entityType;
                // The EntitySet holds its type fully qualified, while EntityType elements carry
                // the short name. With namespace Model, Model.Customer becomes Customer by
                // dropping the namespace and the dot after it.
                if (entityTypeShortName.StartsWith(csdlNamespace))
                    entityTypeShortName = entityTypeShortName.Substring(csdlNamespace.Length + 1);
                XmlElement entityTypeNode = (XmlElement)conceptualModels.SelectSingleNode("edm:EntityType[@Name='" + entityTypeShortName + "']", _nsm);
                if (entityTypeNode != null)
                {
                    // Remove associations
                    XmlNodeList associations = entityTypeNode.ParentNode.SelectNodes("edm:Association[edm:End/@Type='" + entityType + "']", _nsm);
                    // Associations are matched by End Type against the qualified name still held
                    // in entityType, and they are removed before the entity type itself.
                    foreach (XmlElement association in associations)
                    {
                        association.ParentNode.RemoveChild(association);
                        outputText.AppendLine("Removed CSDL association " + association.GetAttribute("Name"));
                    }

                    // Remove entityType
                    entityTypeNode.ParentNode.RemoveChild(entityTypeNode);
                    outputText.AppendLine("Removed CSDL entity type " + entityTypeShortName);
                }
                // Remove associationSet
                XmlNodeList assocSets = container.SelectNodes("edm:AssociationSet[edm:End/@EntitySet='" + setName + "']", _nsm);
                // Association sets are removed whenever the entity set exists, even when its
                // entity type was not found.
                foreach (XmlElement assocSet in assocSets)
                {
                    assocSet.ParentNode.RemoveChild(assocSet);
                    outputText.AppendLine("Removed CSDL association set " + assocSet.GetAttribute("Name"));
                }
                // Remove entitySet
                entitySet.ParentNode.RemoveChild(entitySet);
                outputText.AppendLine("Removed CSDL entity set " + setName);
            }
            outputString = outputText.ToString();
        }
    }
}
