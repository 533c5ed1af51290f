/*
 * Generates a database creation script from the storage model of the active .edmx document in
 * Visual Studio. It reports progress to a new Output window pane. GenerateDDL checks the document
 * and saves it, loads its XML, and checks the license against the number of conceptual entity
 * sets. Only then does it call CreateNewDDL. CreateNewDDL walks the storage-model tables and
 * associations and feeds schemas, tables, foreign keys and supporting indexes to a ModelToDDL
 * builder. It returns the path that SaveDDL writes, and that file is then opened in the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using EnvDTE80;
using EnvDTE;


namespace DradeTec
{
    internal static class SSDLToDDL
    {
        /// <summary>
        /// Numbers the Output panes so each run writes to its own pane, e.g. "#1" and then "#2". It
        /// lives for the whole process and is not thread-synchronised.
        /// </summary>
        private static int _ddlGenCount = 1;

        internal static void GenerateDDL(DTE2 applicationObject, Document document, bool newDatabase)
        {
            // The pane is created before the try block, so the catch and finally blocks can always
            // write to it.
            OutputWindowPane debugPane = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio EDMX Tools DDL Gen #" + _ddlGenCount.ToString());
            applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
            debugPane.Activate();
            _ddlGenCount++;

            try
            {
                if (!document.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                {
                    debugPane.OutputString("The active document is not a ADO.NET Entity Data Model document.\r\n");
                    return;
                }

                if (document.ReadOnly)
                {
                    debugPane.OutputString("The active document is readonly.\r\n");
                    return;
                }

                // Unsaved edits are saved first, because the XML is read from disk and not from
                // the editor buffer.
                string docFileName = document.FullName;
                if (!document.Saved)
                    document.Save(docFileName);

                XmlDocument doc = new XmlDocument();
                doc.Load(docFileName);
                EDMXVersionEnum edmxVersion = EDMXVersionEnum.Unknown;
                // The namespace manager maps the edmx, ssdl, edm and store prefixes used by every
                // XPath below. The version found here is not used later.
                XmlNamespaceManager nsm = EDMXUtils.GetNamespaceManager(doc, out edmxVersion);
                XmlElement docRoot = doc.DocumentElement;

                string ssdlNamespace =
                    docRoot.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema/@Namespace", nsm).InnerText;

                debugPane.OutputString("Processing ADO.NET Entity Data Model...\r\n");
                debugPane.Activate();

                // The license limit is compared with entity sets in the conceptual model, not with
                // storage tables.
                int numEntitySets =
                    doc.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:EntitySet", nsm).Count;

                License l = License.GetLicense();
                int licenseLevel = l.LicenseLevel;

                // If the license is invalid or the strong-name check fails, the license window is
                // shown. This run then only reports the outcome and generates no DDL, even after a
                // successful activation.
                if (!l.IsValid() || !StrongName.VerifyStrongName())
                {
                    LicenseWindow lw = new LicenseWindow();
                    lw.ShowDialog();
                    l = License.GetLicense();

                    if (!l.IsValid())
                    {
                        debugPane.OutputString("Your license for the Garbelio EDMX Tools has expired, or has not been activated. Please visit http://www.garbelio.example/edmxtools/ to update your license.\r\n\r\n");
                        licenseLevel = 0;
                    }
                    else
                    {
                        licenseLevel = l.LicenseLevel;
                    }
                }
                else if (numEntitySets > licenseLevel)
                {
                    debugPane.OutputString("Your current license allows a maximum of " + licenseLevel.ToString() + " entity sets per EDMX file to be processed by this add-in. Your model has " + numEntitySets.ToString() + " entities.\r\n");
                    debugPane.OutputString("Please visit http://www.garbelio.example/dbmltools/ for details on the licensing options.\r\n");
                }
                else
                {
                    // When newDatabase is false, nothing is generated, yet completion is still
                    // reported.
                    if (newDatabase)
                    {
                        string ddlFile = CreateNewDDL(docRoot, nsm, ssdlNamespace, docFileName);
                        var vsWindow = applicationObject.OpenFile(EnvDTE.Constants.vsViewKindPrimary, ddlFile);
                        vsWindow.Activate();
                        vsWindow.Visible = true;
                    }
                    debugPane.OutputString("Completed DDL generation.\r\n");
                }
            }
            catch (Exception e)
            {
                debugPane.OutputString("Generating DDL script failed due to exception: " + e.ToString() + "\r\n");
            }
            finally
            {
                // The Output window is brought forward again, so messages from any branch,
                // including exceptions, stay visible.
                if (debugPane != null)
                {
                    applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
                    debugPane.Activate();
                }
            }
        }


        /// <summary>
        /// Builds the script in two passes. The first pass adds the non-dbo schemas and every
        /// storage entity set of type Tables. The second adds a foreign key for each association,
        /// plus indexes where the columns are not the whole primary key. It returns the file path
        /// from SaveDDL.
        /// </summary>
        private static string CreateNewDDL(XmlElement docRoot, XmlNamespaceManager nsm, string ssdlNamespace, string modelFileName)
        {
            ModelToDDL modelToDDLDatabase = new ModelToDDL();

            // Tracks schemas already emitted, so each CREATE SCHEMA appears once. dbo is never
            // emitted because it already exists.
            List<string> processedSchemas = new List<string>();

            foreach (XmlElement ssdlEntitySet in docRoot.SelectNodes("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityContainer/ssdl:EntitySet[@store:Type='Tables']", nsm))
            {
                string etRef = ssdlEntitySet.GetAttribute("EntityType");
                string etName = etRef; 
                // The EntityType attribute is namespace-qualified. With namespace "Model.Store",
                // the value "Model.Store.Orders" becomes "Orders", because Length + 1 also skips
                // the dot.
                if (etName.StartsWith(ssdlNamespace))
                    etName = etName.Substring(ssdlNamespace.Length + 1);
                XmlElement ssdlEntityType = (XmlElement)docRoot.SelectSingleNode(
                        "edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityType[@Name='" + etName + "']", nsm);

                string tableSchema = ssdlEntitySet.GetAttribute("Schema");
                string tableName = ssdlEntitySet.GetAttribute("Name");

                if (!processedSchemas.Contains(tableSchema) && !tableSchema.Equals("dbo", StringComparison.InvariantCultureIgnoreCase))
                {
                    processedSchemas.Add(tableSchema);
                    modelToDDLDatabase.AddSchema(tableSchema, "Create schema " + tableSchema);
                }
                modelToDDLDatabase.AddSSDLTable(tableSchema, tableName, ssdlEntityType, nsm, "Table " + tableSchema + "." + tableName);
            }

            foreach (XmlElement ssdlAssociation in
                    docRoot.SelectNodes("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:Association", nsm))
            {
                string name = ssdlAssociation.GetAttribute("Name");
                // The Dependent end holds the foreign-key columns, so its table is the host of the
                // constraint. The Principal end is the referenced target.
                XmlElement ssdlDependent = (XmlElement)ssdlAssociation.SelectSingleNode("ssdl:ReferentialConstraint/ssdl:Dependent", nsm);
                string roleDependent = ssdlDependent.GetAttribute("Role");
                string hostTableRef = ((XmlElement)ssdlAssociation.SelectSingleNode("ssdl:End[@Role='" + roleDependent + "']", nsm)).GetAttribute("Type");
                // The EntitySet lookup needs the fully qualified type reference. That is why the
                // namespace prefix is stripped only afterwards, for the EntityType Name lookup.
                XmlElement hostSsdlEntitySet = (XmlElement)docRoot.SelectSingleNode(
                        "edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityContainer/ssdl:EntitySet[@EntityType='" + hostTableRef + "']", nsm);
                string hostSchema = hostSsdlEntitySet.GetAttribute("Schema");
                string hostTableName = hostSsdlEntitySet.GetAttribute("Name");
                if (hostTableRef.StartsWith(ssdlNamespace))
                    hostTableRef = hostTableRef.Substring(ssdlNamespace.Length + 1);
                XmlElement hostSsdlEntityType = (XmlElement)docRoot.SelectSingleNode(
                        "edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityType[@Name='" + hostTableRef + "']", nsm);

                XmlElement ssdlPrincipal = (XmlElement)ssdlAssociation.SelectSingleNode("ssdl:ReferentialConstraint/ssdl:Principal", nsm);
                string rolePrincipal = ssdlPrincipal.GetAttribute("Role");
                string targetTableRef = ((XmlElement)ssdlAssociation.SelectSingleNode("ssdl:End[@Role='" + rolePrincipal + "']", nsm)).GetAttribute("Type");
                XmlElement targetSsdlEntitySet = (XmlElement)docRoot.SelectSingleNode(
                        "edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityContainer/ssdl:EntitySet[@EntityType='" + targetTableRef + "']", nsm);
                string targetSchema = targetSsdlEntitySet.GetAttribute("Schema");
                string targetTableName = targetSsdlEntitySet.GetAttribute("Name");
                if (targetTableRef.StartsWith(ssdlNamespace))
                    targetTableRef = targetTableRef.Substring(ssdlNamespace.Length + 1);
                XmlElement targetSsdlEntityType = (XmlElement)docRoot.SelectSingleNode(
                        "edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityType[@Name='" + targetTableRef + "']", nsm);

                List<string> fkColumns = new List<string>();
                // Stays true only if every dependent column is part of the host table's key. An
                // empty PropertyRef list also leaves it true.
                bool fkIsPK = true;
                foreach (XmlElement propertyRef in ssdlDependent.SelectNodes("ssdl:PropertyRef", nsm))
                {
                    string propName = propertyRef.GetAttribute("Name");
                    fkColumns.Add(propName);
                    if (hostSsdlEntityType.SelectSingleNode("ssdl:Key/ssdl:PropertyRef[@Name='" + propName + "']", nsm) == null)
                        fkIsPK = false;
                }

                List<string> refColumns = new List<string>();
                bool refIsPK = true;
                foreach (XmlElement propertyRef in ssdlPrincipal.SelectNodes("ssdl:PropertyRef", nsm))
                {
                    string propName = propertyRef.GetAttribute("Name");
                    refColumns.Add(propName);
                    if (targetSsdlEntityType.SelectSingleNode("ssdl:Key/ssdl:PropertyRef[@Name='" + propName + "']", nsm) == null)
                        refIsPK = false;
                }

                string commentFK = "Foreign key " + name + " from " + hostSchema + "." + hostTableName + " to " + targetSchema + "." + targetTableName;
                modelToDDLDatabase.AddFK(hostSchema, hostTableName, name, targetSchema, targetTableName, fkColumns, refColumns, commentFK);

                // A supporting index is added only when the column list is not entirely inside the
                // table's key. A list that is wholly key columns is assumed to be covered by the
                // primary key.
                if (!refIsPK)
                    modelToDDLDatabase.AddIndex(targetSchema, targetTableName, refColumns, "Supporting index for " + name);
                if (!fkIsPK)
                    modelToDDLDatabase.AddIndex(hostSchema, hostTableName, fkColumns, "Supporting index for " + name);
            }

            return modelToDDLDatabase.SaveDDL(modelFileName);
        }


    }
}
