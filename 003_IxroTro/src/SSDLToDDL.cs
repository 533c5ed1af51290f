/*
 * Builds a DDL script for a new database from the storage model (SSDL) of the active EDMX document
 * in Visual Studio. GenerateDDL checks the document, saves it, and loads it from disk. When
 * newDatabase is set, it hands the storage model to CreateNewDDL and opens the file that comes
 * back. CreateNewDDL feeds a ModelToDDL builder in a fixed order: schemas and tables first, then
 * foreign keys with their supporting indexes. Progress and errors go to a fresh output pane on
 * each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EnvDTE;
using EnvDTE80;

namespace IxroTro
{
    static class SSDLToDDL
    {
        /// <summary>
        /// Numbers the output panes so each run in a session gets its own pane; it grows by one per
        /// call.
        /// </summary>
        static int _ddlGenCount = 1;

        internal static void GenerateDDL(DTE2 applicationObject, Document document, bool newDatabase)
        {
            OutputWindowPane garbelioPane = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio EDMX Tools DDL Gen #" + _ddlGenCount.ToString());
            applicationObject.Windows.Item("{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}").Activate();
            garbelioPane.Activate();
            _ddlGenCount++;
            // Any exception from here on, including one from a missing node in the model, is
            // written to the pane instead of reaching the caller.
            try
            {
                if (!document.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                {
                    garbelioPane.OutputString("The active document is not a ADO.NET Entity Data Model document.\r\n");
                    return;
                }
                if (document.ReadOnly)
                {
                    garbelioPane.OutputString("The active document is readonly.\r\n");
                    return;
                }

                string modelFileName = document.FullName;

                // Unsaved editor changes are saved first because the model is loaded from disk
                // below, not from the editor buffer.
                if (!document.Saved)
                    document.Save(modelFileName);

                XmlDocument edmxFile = new XmlDocument();
                edmxFile.Load(modelFileName);

                EDMXVersionEnum version = EDMXVersionEnum.Unknown;
                // The namespace manager supplies the edmx, edm, ssdl and store prefixes used by
                // every XPath query in this file.
                XmlNamespaceManager nsm = EDMXUtils.GetNamespaceManager(edmxFile, out version);

                XmlElement docRoot = edmxFile.DocumentElement;

                // The storage schema's Namespace is needed to turn qualified type names into the
                // short names that EntityType elements use.
                string ssdlNamespace = docRoot.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema/@Namespace", nsm).InnerText;

                garbelioPane.OutputString("Processing ADO.NET Entity Data Model...\r\n");
                garbelioPane.Activate();

                 XmlNodeList sets = edmxFile.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:EntitySet", nsm);
                int setCount = sets.Count;

                // With newDatabase false, nothing is generated and only the completion message is
                // written.
                if (newDatabase)
                {
                    string ddlScript = CreateNewDDL(docRoot, nsm, ssdlNamespace, modelFileName);
                    // OpenFile takes a file name, so the string returned by CreateNewDDL is
                    // treated as the path of the saved script.
                    Window newWindow = applicationObject.OpenFile(EnvDTE.Constants.vsViewKindPrimary, ddlScript);
                    newWindow.Activate();
                    newWindow.Visible = true;
                }

                garbelioPane.OutputString(string.Format("Completed DDL generation.\r\n"));
                return;
            }
            catch(Exception ex)
            {
                garbelioPane.OutputString("Generating DDL script failed due to exception: " + ex.ToString() + "\r\n");
            }
            finally
            {
                // This also runs after the early returns, so the pane is brought back into view
                // whatever the outcome.
                if(garbelioPane != null)
                {
                    applicationObject.Windows.Item("{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}").Activate();
                    garbelioPane.Activate();
                }
            }
        }




        /// <summary>
        /// Only storage entity sets typed as Tables are passed to the builder. Associations are
        /// read only after every table has been registered.
        /// </summary>
        private static string CreateNewDDL(XmlElement docRoot, XmlNamespaceManager nsm, string ssdlNamespace, string modelFileName)
        {
            ModelToDDL ddl = new ModelToDDL();

            List<string> schemas = new List<string>();

            foreach (XmlElement set in docRoot.SelectNodes("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityContainer/ssdl:EntitySet[@store:Type='Tables']", nsm))
            {
                string entityType = set.GetAttribute("EntityType");
                string entityTypeShort = entityType;
                // Strips the namespace and its dot: Model.Store.Customer with namespace
                // Model.Store gives Customer.
                if (entityTypeShort.StartsWith(ssdlNamespace))
                    entityTypeShort = entityTypeShort.Substring(ssdlNamespace.Length + 1);


                XmlElement entityTypeNode = (XmlElement)docRoot.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityType[@Name='" + entityTypeShort + "']", nsm);

                string schemaName = set.GetAttribute("Schema");
                string tableName = set.GetAttribute("Name");

                // Each schema other than dbo, matched case-insensitively, is registered once,
                // before the first table that uses it.
                if (!schemas.Contains(schemaName) && !schemaName.Equals("dbo", StringComparison.InvariantCultureIgnoreCase))
                {
                    schemas.Add(schemaName);
                    ddl.AddSchema(schemaName, "Create schema " + schemaName);
                }

                ddl.AddSSDLTable(schemaName, tableName, entityTypeNode, nsm, "Table " + schemaName + "." + tableName);

            }

            // Each association is read through its ReferentialConstraint: the Dependent role gives
            // the child table and the Principal role the parent. An association without one leaves
            // dependent null, and the run ends in GenerateDDL's catch.
            foreach (XmlElement assoc in docRoot.SelectNodes("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:Association", nsm))
            {
                string refName = assoc.GetAttribute("Name");
                XmlElement dependent = (XmlElement)assoc.SelectSingleNode("ssdl:ReferentialConstraint/ssdl:Dependent", nsm);
                string dependentRole = dependent.GetAttribute("Role");
                string childType = ((XmlElement)assoc.SelectSingleNode("ssdl:End[@Role='" + dependentRole + "']", nsm)).GetAttribute("Type");
                // The EntitySet lookup needs the qualified type name, so it runs before the prefix
                // is stripped for the EntityType lookup below.
                XmlElement childSet = (XmlElement)docRoot.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityContainer/ssdl:EntitySet[@EntityType='" + childType + "']", nsm);
                string childSchemaName = childSet.GetAttribute("Schema");
                string childTableName = childSet.GetAttribute("Name");
                if (childType.StartsWith(ssdlNamespace))
                    childType = childType.Substring(ssdlNamespace.Length + 1);
                XmlElement childTypeXmlElement = (XmlElement)docRoot.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityType[@Name='" + childType + "']", nsm);


                XmlElement principal = (XmlElement)assoc.SelectSingleNode("ssdl:ReferentialConstraint/ssdl:Principal", nsm);
                string principalRole = principal.GetAttribute("Role");
                string parentType = ((XmlElement)assoc.SelectSingleNode("ssdl:End[@Role='" + principalRole + "']", nsm)).GetAttribute("Type");
                XmlElement parentSet = (XmlElement)docRoot.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityContainer/ssdl:EntitySet[@EntityType='" + parentType + "']", nsm);
                string parentSchemaName = parentSet.GetAttribute("Schema");
                string parentTableName = parentSet.GetAttribute("Name");
                if (parentType.StartsWith(ssdlNamespace))
                    parentType = parentType.Substring(ssdlNamespace.Length + 1);
                XmlElement parentTypeElement = (XmlElement)docRoot.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityType[@Name='" + parentType + "']", nsm);

                // parentKeys collects the dependent's property names and childKeys the
                // principal's. cIsPK stays true only if every dependent column is in the child's
                // key, and pIsPK works the same way for the parent.
                List<string> parentKeys = new List<string>();
                bool cIsPK = true;
                foreach (XmlElement key in dependent.SelectNodes("ssdl:PropertyRef", nsm))
                {
                    string keyName = key.GetAttribute("Name");
                    parentKeys.Add(keyName);
                    if (childTypeXmlElement.SelectSingleNode("ssdl:Key/ssdl:PropertyRef[@Name='" + keyName + "']", nsm) == null)
                        cIsPK = false;
                }

                List<string> childKeys = new List<string>();
                bool pIsPK = true;
                foreach (XmlElement key in principal.SelectNodes("ssdl:PropertyRef", nsm))
                {
                    string keyName = key.GetAttribute("Name");
                    childKeys.Add(keyName);
                    if (parentTypeElement.SelectSingleNode("ssdl:Key/ssdl:PropertyRef[@Name='" + keyName + "']", nsm) == null)
                        pIsPK = false;
                }

                string desc = "Foreign key " + refName + " from " + childSchemaName + "." + childTableName + " to " + parentSchemaName + "." + parentTableName;

                ddl.AddFK(childSchemaName, childTableName, refName, parentSchemaName, parentTableName, parentKeys, childKeys, desc);
                
                // An index is added on each side whose columns are not all key columns. For
                // Order.CustomerID referencing Customer.ID, with Order keyed on OrderID, cIsPK is
                // false, so Order gets an index on CustomerID and Customer needs none. Only
                // membership is checked, so columns inside a larger composite key count as key.
                if (!pIsPK)
                    ddl.AddIndex(parentSchemaName, parentTableName, childKeys, "Supporting index for " + refName);
                if(!cIsPK)
                    ddl.AddIndex(childSchemaName, childTableName, parentKeys, "Supporting index for " + refName);
            }

            return ddl.SaveDDL(modelFileName);
        }
    }
}
