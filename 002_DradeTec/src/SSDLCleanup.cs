/*
 * Strips storage-model (SSDL) definitions from an EDMX XmlDocument for a list of entity set names,
 * editing the shared document in place. RemoveSSDL loops over the names and calls
 * RemoveSSDLEntitySet for each, gathering a text log of every element removed. For each set found,
 * its entity type, the associations whose ends reference that type, the association sets whose
 * ends reference the set, and the set itself are deleted. The namespace manager given to the
 * constructor must map the edmx and ssdl prefixes used in the XPath queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace DradeTec {
    internal class SSDLCleanup {

        XmlDocument _edmxFile;
        XmlNamespaceManager _nsm;

        public SSDLCleanup(XmlDocument edmxFile, XmlNamespaceManager nsm) {
            _edmxFile = edmxFile;
            _nsm = nsm;
        }

        /// <summary>
        /// Names with no matching entity set add nothing to the log, and an empty list yields an
        /// empty string.
        /// </summary>
        internal void RemoveSSDL(List<string> setNames, out string outputString) {
            var log = new StringBuilder();
            string setlog;
            foreach (var setName in setNames) {
                RemoveSSDLEntitySet(setName, out setlog);
                if(!String.IsNullOrEmpty(setlog)) log.Append(setlog);
            }
            outputString = log.ToString();
        }

        private void RemoveSSDLEntitySet(string setName, out string outputString) {
            var log = new StringBuilder();
            var root = _edmxFile.DocumentElement;
            // Both the storage schema and its entity container are required; if either is missing,
            // the next member call on the null result throws.
            var ssdl = (XmlElement)root.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema", _nsm);
            var ssdlEC = (XmlElement)ssdl.SelectSingleNode("ssdl:EntityContainer", _nsm);
            var ssdlNamespacePrefix = ssdl.GetAttribute("Namespace");
            // Find the ssdl:EntitySet and associated ssdl:EntityType and remove them
            // Also remove ssdl:AssociationSets and the ssdl:Association
            var entitySet = (XmlElement)ssdlEC.SelectSingleNode("ssdl:EntitySet[@Name='" + setName + "']", _nsm);
            if (entitySet != null) {
                var typeFQName = entitySet.GetAttribute("EntityType");
                var typeName = typeFQName;
                // EntitySet/@EntityType holds the qualified type name: with Namespace "Store" and
                // value "Store.Orders", Substring(5 + 1) cuts the prefix and its dot, leaving
                // "Orders" to match EntityType/@Name.
                if (typeName.StartsWith(ssdlNamespacePrefix)) typeName = typeName.Substring(ssdlNamespacePrefix.Length + 1);
                var entityType = (XmlElement)ssdl.SelectSingleNode("ssdl:EntityType[@Name='" + typeName + "']", _nsm);
                // Find and remove ssdl:Associations for ssdl:EntityType
                if (entityType != null) {
                    // need a second query for the parent
                    var associations = entityType.ParentNode.SelectNodes("ssdl:Association[ssdl:End/@Type='" + typeFQName + "']", _nsm);
                    // Associations are matched on the fully qualified name in End/@Type, so
                    // typeFQName rather than the short name is used here.
                    foreach (XmlElement association in associations) {
                        association.ParentNode.RemoveChild(association);
                        log.AppendLine("Removed SSDL association " + association.GetAttribute("Name"));
                    }
                    // The type is detached only after its associations, since their query went
                    // through its ParentNode.
                    entityType.ParentNode.RemoveChild(entityType);
                    log.AppendLine("Removed SSDL entity type " + typeName);
                }
                // Find and remove ssdl:Association sets for ssdl:EntitySet    
                var associationSets = ssdlEC.SelectNodes("ssdl:AssociationSet[ssdl:End/@EntitySet='" + setName + "']", _nsm);
                // Association sets live in the entity container and refer to the set by its short
                // name in End/@EntitySet.
                foreach (XmlElement associationSet in associationSets) {
                    associationSet.ParentNode.RemoveChild(associationSet);
                    log.AppendLine("Removed SSDL association set " + associationSet.GetAttribute("Name"));
                }
                entitySet.ParentNode.RemoveChild(entitySet);
                log.AppendLine("Removed SSDL entity set " + setName);
            }

            outputString = log.ToString();
        }
    }
}
