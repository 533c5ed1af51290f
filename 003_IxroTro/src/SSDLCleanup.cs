/*
 * Removes entity sets and the items that depend on them from the storage-model schema of an EDMX
 * XmlDocument, editing the document passed to the constructor in place. RemoveSSDL runs the
 * per-set removal for each name and joins the log lines each produces. For a set that is found, it
 * removes the associations whose ends use the set's entity type, then that entity type, then the
 * container's association sets that have an end on the set, and finally the set itself. The
 * namespace manager must map the edmx and ssdl prefixes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace IxroTro
{
    class SSDLCleanup
    {
        private XmlDocument _edmxFile;
        private XmlNamespaceManager _nsm;

        public SSDLCleanup(XmlDocument edmxFile, XmlNamespaceManager nsm)
        {
            _edmxFile = edmxFile;
            _nsm = nsm;
        }

        /// <summary>
        /// Names with no matching set add nothing, so the output is empty when nothing was removed.
        /// </summary>
        internal void RemoveSSDL(List<string> setNames, out string outputString)
        {
            StringBuilder o = new StringBuilder();

            foreach (string setName in setNames)
            {
                string output;
                RemoveSSDLEntitySet(setName, out output);
                if (!String.IsNullOrEmpty(output))
                {
                    o.Append(output);
                }
            }

            outputString = o.ToString();
        }

        private void RemoveSSDLEntitySet(string setName, out string outputString)
        {
            XmlElement root = _edmxFile.DocumentElement;
            // Requires the StorageModels schema and its EntityContainer to exist; without them the
            // lookups below dereference null.
            XmlElement ssdls = (XmlElement)root.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema", _nsm);
            XmlElement ssdlEntityContainer = (XmlElement)ssdls.SelectSingleNode("ssdl:EntityContainer", _nsm);

            StringBuilder output = new StringBuilder();

            string ssdlNamespace = ssdls.GetAttribute("Namespace");

            // The lookup is by exact Name. An absent set leaves the document unchanged and yields
            // an empty string.
            XmlElement ssdlEntitySet = (XmlElement)ssdlEntityContainer.SelectSingleNode("ssdl:EntitySet[@Name='" + setName + "']", _nsm);
            if (ssdlEntitySet != null)
            {
                string ssdlEntityType = ssdlEntitySet.GetAttribute("EntityType"); //"Self.Customer"
                string entityTypeIdentifier = ssdlEntityType;
                
                // Example: Namespace "Model.Store" and EntityType "Model.Store.Customer" give
                // Substring(12), which is "Customer". A value without the prefix is used as it
                // stands.
                if (entityTypeIdentifier.StartsWith(ssdlNamespace))  //Starts with namespace name
                {
                    entityTypeIdentifier = entityTypeIdentifier.Substring(ssdlNamespace.Length + 1);
                }

                //Remove the SSDL EntityType associated with the set
                XmlElement ssdlset = (XmlElement)ssdls.SelectSingleNode("ssdl:EntityType[@Name='" + entityTypeIdentifier + "']", _nsm);
                if (ssdlset != null)
                {
                    //Remove ssdl association(s) associated with the SSDLEntityType
                    foreach (XmlElement association in ssdlset.ParentNode.SelectNodes("ssdl:Association[ssdl:End/@Type='" + ssdlEntityType + "']", _nsm))
                    {
                        // Associations are matched on End/@Type against the full qualified
                        // ssdlEntityType, not the stripped name, and only among siblings of the
                        // entity type.
                        association.ParentNode.RemoveChild(association);
                        output.AppendLine("Removed SSDL association " + association.GetAttribute("Name"));
                    }

                    // The entity type goes after its associations, because the association query
                    // above runs on the type's parent.
                    ssdlset.ParentNode.RemoveChild(ssdlset);
                    output.AppendLine("Removed SSDL entity type " + entityTypeIdentifier);
                }

                //Remove associated SSDL associationsets
                foreach (XmlElement associationSet in ssdlEntityContainer.SelectNodes("ssdl:AssociationSet[ssdl:End/@EntitySet='" + setName + "']", _nsm))
                {
                    // Association sets are matched by End/@EntitySet against the bare set name,
                    // only inside the entity container.
                    associationSet.ParentNode.RemoveChild(associationSet);
                    output.AppendLine("Removed SSDL association set " + associationSet.GetAttribute("Name"));
                }

                //Remove SSDL EntitySet
                ssdlEntitySet.ParentNode.RemoveChild(ssdlEntitySet);
                output.AppendLine("Removed SSDL entity set " + setName);
            }

            // Each entry ends with a line break from AppendLine, so RemoveSSDL's concatenation
            // keeps one entry per line.
            outputString = output.ToString();
        }
    }
}
