/*
 * Removes named entity sets and their conceptual-model elements from an EDMX document, editing it
 * in place, and returns a text log of each removal. The public method calls the private one once
 * per set name and joins their logs. The private method finds the conceptual schema and entity
 * container through the shared namespace manager, which must map the edmx and edm prefixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace DradeTec
{
    internal class CSDLCleanup
    {
        /// <summary>
        /// The caller's document object itself is changed by every removal.
        /// </summary>
        XmlDocument _edmxFile;
        XmlNamespaceManager _nsm;

        public CSDLCleanup(XmlDocument edmxFile, XmlNamespaceManager nsm)
        {
            _edmxFile = edmxFile;
            _nsm = nsm;
        }

        public void RemoveCSDL(List<string> setNames, out string outputString)
        {
            StringBuilder sb = new StringBuilder();

            string partial;
            foreach (var setName in setNames)
            {
                this.RemoveCSDLEntitySet(setName, out partial);
                // A set name with no matching entity set yields an empty log, so nothing is
                // appended for it.
                if (!string.IsNullOrEmpty(partial))
                {
                    sb.Append(partial);
                }
            }

            outputString = sb.ToString();
        }

        private void RemoveCSDLEntitySet(string setName, out string outputString)
        {
            XmlElement root = _edmxFile.DocumentElement;
            XmlElement schema = (XmlElement)root.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema", _nsm);
            XmlElement entityContainer = (XmlElement)schema.SelectSingleNode("edm:EntityContainer", _nsm);

            StringBuilder sb = new StringBuilder();

            // Used to turn the entity set's EntityType value into the short name that EntityType
            // elements carry.
            string namespaceName = schema.GetAttribute("Namespace");


            // ******** CSDL **********
            XmlElement csdlEntitySet = (XmlElement)entityContainer.SelectSingleNode("edm:EntitySet[@Name='" + setName + "']", _nsm);
            if (csdlEntitySet != null)
            {
                string entityType = csdlEntitySet.GetAttribute("EntityType");

                //entityType can be in the form  MyModel.EntityName or only EntityName
                string entityTypeInContainer = entityType;
                if (entityTypeInContainer.StartsWith(namespaceName))
                {
                    // Example: with namespace "MyModel", "MyModel.Customer" becomes "Customer";
                    // the extra 1 skips the dot.
                    entityTypeInContainer = entityTypeInContainer.Substring(namespaceName.Length + 1);
                }


                XmlElement csdlEntityType = (XmlElement)schema.SelectSingleNode("edm:EntityType[@Name='" + entityTypeInContainer + "']", _nsm);
                // Associations are matched on the EntityType value exactly as written on the set,
                // not on the shortened name.
                if (csdlEntityType != null)
                {
                    //First delete the CSDL associations for this entity type.
                    foreach (XmlElement csdlEntityAssociation in csdlEntityType.ParentNode.SelectNodes("edm:Association[edm:End/@Type='" + entityType + "']", _nsm))
                    {
                        csdlEntityAssociation.ParentNode.RemoveChild(csdlEntityAssociation);
                        sb.AppendLine("Removed CSDL association " + csdlEntityAssociation.GetAttribute("Name"));
                    }

                    //NOW delete the CSDL entity type
                    csdlEntityType.ParentNode.RemoveChild(csdlEntityType);
                    sb.AppendLine("Removed CSDL entity type " + entityTypeInContainer);
                }


                //now the associtions in this entity container
                foreach (XmlElement csdlEntityAssociation in entityContainer.SelectNodes("edm:AssociationSet[edm:End/@EntitySet='" + setName + "']", _nsm))
                {
                    // Matches association sets where either end names this set.
                    csdlEntityAssociation.ParentNode.RemoveChild(csdlEntityAssociation);
                    sb.AppendLine("Removed CSDL association set " + csdlEntityAssociation.GetAttribute("Name"));
                }


                //NOW delete the CSDL entity set
                csdlEntitySet.ParentNode.RemoveChild(csdlEntitySet);
                // The entity set is removed last, after every element that refers to it.
                sb.AppendLine("Removed CSDL entity set " + setName);

            }

            outputString = sb.ToString();
        }


    }
}
