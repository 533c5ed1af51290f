/*
 * Fills in documentation for a data model from descriptions read from a database, either as
 * Documentation/Summary elements in an Entity Data Model (.edmx) file or as summary comments and
 * attributes in the code generated for a Linq-to-SQL (.dbml) model. Each public two-argument entry
 * point checks the active document, saves it and shows a settings dialog. It then resolves and
 * validates a connection string and compares the model's entity-set or table count with the
 * license level before calling the overload that does the work. The EDMX path edits the XML, saves
 * it, reopens the file and reruns its custom tool. The DBML path walks the project code model to
 * collect CodeInsert records, then rewrites each affected source file from the bottom up. Both
 * paths cache one DocumentationBase per table name in a dictionary that lives for a single run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Microsoft.VisualStudio.CommandBars;
using EnvDTE;
using EnvDTE80;
namespace DradeTec
{
    /// <summary>
    /// Static helper class; its only state is the two pane counters, and every other value is
    /// passed from method to method.
    /// </summary>
    class SchemaDocumentation
    {
        /// <summary>
        /// Counter for EDMX runs, appended to the output pane title; being static, it keeps rising
        /// for as long as the class stays loaded, so every run gets a pane with a new title.
        /// </summary>
        private static int _edmxDocumentationCount = 1;
        /// <summary>
        /// Same role as the EDMX counter, but counts DBML runs and titles their output panes.
        /// </summary>
        private static int _documentationCount = 1;

        /// <summary>
        /// Interactive EDMX entry point: validates the document, gathers the connection and
        /// license, and on success rewrites the .edmx on disk and regenerates its code. Every
        /// outcome, including cancellation and errors, is reported only in the new output pane.
        /// </summary>
        public static void UpdateEDMXDocumentation(DTE2 applicationObject, Document document)
        {
            // A new pane is added on each call instead of reusing one, so the output of earlier
            // runs stays readable under its own number.
            OutputWindowPane op = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio EDMX Tools Documentation #" + _edmxDocumentationCount.ToString());
            applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
            op.Activate();
            _edmxDocumentationCount++;

            StatusBar sb = applicationObject.StatusBar;
            try
            {
                // Case-insensitive suffix test; returning here still runs the finally block, which
                // clears the status bar and refocuses the pane.
                if (!document.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                {
                    op.OutputString("The active document is not a ADO.NET Entity Data Model document.\r\n");
                    return;
                }

                if (document.ReadOnly)
                {
                    op.OutputString("The active document is readonly.\r\n");
                    return;
                }

                // The project item and folder are captured before the document is closed further
                // down, because the item is needed later to save preferences and reopen the file.
                EnvDTE.ProjectItem projItm = document.ProjectItem;
                string projectFolder = VSProject.GetProjectPath(projItm);

                sb.Text = "Saving the Entity Data Model designer diagram...";
                string fileName = document.FullName;
                // Unsaved designer changes are written first, because the XML below is loaded from
                // disk and would otherwise miss them.
                if (!document.Saved)
                    document.Save(fileName);

                sb.Text = "Parsing EDMX file...";
                XmlDocument edmxFile = new XmlDocument();
                edmxFile.Load(fileName);
                EDMXVersionEnum version = EDMXVersionEnum.Unknown;
                // The XPath queries below rely on this manager having the edmx, edm, ssdl, map and
                // store prefixes registered for the file's schema version.
                XmlNamespaceManager nsm = EDMXUtils.GetNamespaceManager(edmxFile, out version);
                nsm.AddNamespace("garbelio", "http://garbelio.com/schemas/edmxtools");

                sb.Text = "Connecting to the database...";
                // Preferences are looked up by the model's file name, so each model keeps its own
                // connection string and output options.
                DocumentationPreferences docPrefs = DocumentationPreferences.GetPreferences(fileName);

                DocumentationSettings dialog = new DocumentationSettings();
                dialog.IsEDMX = true;
                dialog.DocumentationPreferences = docPrefs;
                // The wait cursor is switched off while the modal settings dialog is open and
                // switched back on once it closes.
                System.Windows.Forms.Application.UseWaitCursor = false;
                System.Windows.Forms.DialogResult dr = dialog.ShowDialog();
                System.Windows.Forms.Application.UseWaitCursor = true;
                if (dr == System.Windows.Forms.DialogResult.OK)
                {

                    // get CS name in order to find proper settings
                    string cs = ((XmlElement)edmxFile.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer", nsm)).GetAttribute("Name");

                    bool fUpdateConnection = false;
                    string connectString = docPrefs.ConnectString;
                    DBServerVersion serverVer = DBServerVersion.Unknown; 
                    // Fallback order: saved preferences first, then the project config entry named
                    // after the container, then a placeholder template, so the validator always
                    // receives a non-empty string.
                    if (connectString == null || connectString.Length == 0)
                    {
                        ProjectConfigFile pcf = new ProjectConfigFile(applicationObject, projItm.ContainingProject);
                        connectString = pcf.GetConnectionString(cs);
                    }
                    if (connectString == null || connectString.Length == 0)
                        connectString = "Data Source=(local);Initial Catalog=[db];User ID=[user];Password=[password];";

                    // connectString is passed by ref, so the value stored in the preferences next
                    // is whatever the validator left in it; a false result ends the run before the
                    // document is closed.
                    if (!DBTools.ValidateConnectString(ref connectString, out fUpdateConnection, out serverVer, projectFolder))
                    {
                        op.OutputString("Unable to connect to the database; can not update the Entity Data Model documentation from the database.\r\n");
                        return;
                    }

                    docPrefs.ConnectString = connectString;
                    docPrefs.DBServerVersion = (int)serverVer;

                    // Only when the validator reports through fUpdateConnection is the string
                    // marked to be persisted with the preferences.
                    if (fUpdateConnection)
                    {
                        docPrefs.PersistConnectString = true;
                    }

                    // The designer is closed (saving) before the XML is rewritten on disk; the
                    // file is reopened after processing.
                    document.Close(vsSaveChanges.vsSaveChangesYes);

                    // Get license info
                    License license = License.GetLicense();
                    int licenseLevel = license.LicenseLevel;
                    // Either an invalid license or a failed strong-name check shows the license
                    // window; afterwards only the license validity is read again.
                    if (!license.IsValid() || !StrongName.VerifyStrongName())
                    {
                        LicenseWindow lw = new LicenseWindow();
                        lw.ShowDialog();
                        license = License.GetLicense();
                        if (!license.IsValid())
                        {
                            op.OutputString("Your license for the Garbelio DBML/EDMX Tools has expired, or has not been activated. Please visit http://www.garbelio.com/dbmltools/ to update your license.\r\n\r\n");
                            // A level of 0 means any model with at least one entity set fails the
                            // limit test below.
                            licenseLevel = 0;
                        }
                        else
                            licenseLevel = license.LicenseLevel;
                    }

                    bool processFile = true;
                    // The license limit is compared with the number of conceptual entity sets; for
                    // example, with a level of 10 and 12 entity sets, two messages are written,
                    // processFile becomes false, and neither the model nor the preferences are
                    // saved.
                    int numEntities = edmxFile.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:EntitySet", nsm).Count;
                    if (numEntities > licenseLevel)
                    {
                        op.OutputString("Your current license allows a maximum of " + licenseLevel.ToString() + " entity sets per EDMX file to be processed by this add-in. The current model contains  " + numEntities.ToString() + " entity sets.\r\n");
                        op.OutputString("Please visit http://www.garbelio.com/dbmltools/ for details on the licensing options.\r\n");
                        processFile = false;
                    }

                    if (processFile)
                    {
                        sb.Text = "Updating documentation...";
                        // The overload edits the XmlDocument in memory; only the Save on the next
                        // line writes the changes back over the .edmx file.
                        UpdateEDMXDocumentation(applicationObject, edmxFile, nsm, op, sb, projItm, docPrefs);
                        edmxFile.Save(fileName);
                    }


                    if (processFile && docPrefs.SavePreferences)
                        docPrefs.Save(projItm);

                    Window edmxWindow;
                    // The file is reopened even when processing was skipped, because the designer
                    // was closed above.
                    edmxWindow = VSProject.OpenFile(applicationObject, projItm, fileName);
                    try
                    {
                        VSLangProj.VSProjectItem edmxProjItm = (VSLangProj.VSProjectItem)edmxWindow.ProjectItem.Object;
                        // Running the item's custom tool regenerates the code from the updated
                        // model.
                        edmxProjItm.RunCustomTool();
                    }
                    catch (Exception exc)
                    {
                        try
                        {
                            // If the custom tool call throws, saving the reopened document is
                            // tried instead; the original exception message is reported only if
                            // that save also fails.
                            edmxWindow.Document.Save(fileName);
                        }
                        catch
                        {
                            op.OutputString("Code [re]-generation failed. " + exc.Message);
                        }
                    }
                }
                else
                {
                    op.OutputString("Updating of the documentation was cancelled by the user.\r\n");
                }
            }
            catch (Exception ex)
            {
                // Any exception reaching here is written in full, stack trace included, and the
                // finally block still restores the status bar and focus.
                op.OutputString("Updating documentation failed due to exception: " + ex.ToString() + "\r\n");
            }
            finally
            {
                sb.Text = "";
                // focus will get set back to the activated Editor Window, so if we want to view the output window, 
                // we need to set the focus again
                applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();

                if (op != null)
                    op.Activate();
            }
        }

        /// <summary>
        /// Works on an already loaded EDMX document. For each conceptual entity set it follows the
        /// mapping fragments to their store tables, writes column descriptions onto the mapped
        /// properties, and writes the joined table descriptions onto both the entity set and its
        /// entity type.
        /// </summary>
        public static void UpdateEDMXDocumentation(DTE2 applicationObject, XmlDocument edmxFile, XmlNamespaceManager nsm,
            OutputWindowPane output, StatusBar status, ProjectItem projItm, DocumentationPreferences docPrefs)
        {
            try
            {
                output.OutputString("Updating documentation...\r\n");

                // Cache of DocumentationBase by "schema.table", so a table shared by several
                // entity sets or fragments gets only one instance per run.
                Dictionary<string, DocumentationBase> docInfo = new Dictionary<string, DocumentationBase>();
                // URI of the store annotation namespace, used to read Schema and Name attributes
                // that carry that namespace instead of being unqualified.
                string sStoreNS = nsm.LookupNamespace("store");

                foreach (XmlElement entitySet in edmxFile.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:EntitySet", nsm))
                {
                    string setName = entitySet.GetAttribute("Name");
                    string entityDescription = "";
                    string entityName = entitySet.GetAttribute("EntityType");
                    // Drops the namespace qualifier: "Model.Customer" becomes "Customer"; with no
                    // dot, LastIndexOf gives -1 and the whole string is kept.
                    entityName = entityName.Substring(entityName.LastIndexOf(".")+1);
                    
                    XmlElement entityType = (XmlElement)edmxFile.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityType[@Name='" + entityName + "']", nsm);

                    // Entity can be a result of composition of multiple tables.

                    foreach (XmlElement entityMap in edmxFile.DocumentElement.SelectNodes("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping[@Name='" + setName + "']/map:EntityTypeMapping/map:MappingFragment", nsm))
                    {
                        string storeSet = entityMap.GetAttribute("StoreEntitySet");
                        XmlElement storeSetElement = (XmlElement)edmxFile.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityContainer/ssdl:EntitySet[@Name='" + storeSet + "']", nsm);

                        // Unqualified Schema/Table attributes take precedence; the
                        // store-namespaced Schema and Name attributes are the fallback.
                        string schemaName = storeSetElement.GetAttribute("Schema");
                        if (string.IsNullOrEmpty(schemaName))
                            schemaName = storeSetElement.GetAttribute("Schema", sStoreNS);
                        string tableName = storeSetElement.GetAttribute("Table");
                        if (string.IsNullOrEmpty(tableName))
                            tableName = storeSetElement.GetAttribute("Name", sStoreNS);

                        string ent = storeSetElement.GetAttribute("EntityType");
                        // Namespace of the ssdl:Schema two levels up, used to cut the table name
                        // out of the qualified EntityType.
                        string defaultSchemaNS = ((XmlElement)storeSetElement.ParentNode.ParentNode).GetAttribute("Namespace");
                        // For example, Namespace "Model.Store" and EntityType "Model.Store.Orders"
                        // give Substring(12), which is "Orders".
                        if (string.IsNullOrEmpty(tableName))
                            tableName = ent.Substring(defaultSchemaNS.Length + 1);

                        // For example "dbo.Orders"; with no schema found the key starts with a
                        // dot, as in ".Orders".
                        string qualifiedTableName = schemaName + "." + tableName;

                        DocumentationBase tableDescription = null;
                        if (docInfo.Keys.Contains(qualifiedTableName))
                            tableDescription = docInfo[qualifiedTableName];
                        else
                        {
                            tableDescription = new DocumentationBase(qualifiedTableName, docPrefs);
                            docInfo.Add(tableDescription.TableName, tableDescription);
                        }


                        foreach (XmlElement mapElement in entityMap.SelectNodes("map:ScalarProperty", nsm))
                        {
                            // The property is found by the conceptual name given in the mapping;
                            // mappings with no matching Property element are skipped.
                            XmlElement propertyElement = (XmlElement)entityType.SelectSingleNode("edm:Property[@Name='" + mapElement.GetAttribute("Name") + "']", nsm);
                            if (propertyElement != null)
                            {
                                // The description is fetched by the store column name; a null or
                                // empty result makes SetEDMDocumentation remove any existing
                                // documentation from the property.
                                string colDesc = tableDescription.GetColumnDescription(mapElement.GetAttribute("ColumnName"));
                                SetEDMDocumentation(propertyElement, colDesc, nsm);
                            }
                        }

                        string tableDesc = tableDescription.GetTableDescription();
                        // Descriptions from several fragments are appended with no separator, so
                        // tables described "A" and "B" produce "AB".
                        if (tableDesc != null && tableDesc.Length > 0)
                            entityDescription += tableDesc;
                    }
                    // The same text goes on the entity set and the entity type; an empty text
                    // removes the documentation from both.
                    SetEDMDocumentation(entitySet, entityDescription, nsm);
                    SetEDMDocumentation(entityType, entityDescription, nsm);
                }

                // Resets the status bar progress indicator once all entity sets are done.
                StatusBarExt.SetProgress(status, false, "", 0, 0);
                output.OutputString("Completed updating documentation...\r\n");
            }
            catch (Exception exc)
            {
                // The exception is reported but not rethrown, so the calling method still saves
                // the document as it stands.
                output.OutputString("Updating documentation failed. " + exc.ToString());
            }
        }


        /// <summary>
        /// Makes parentElement carry exactly the given text in edm:Documentation/edm:Summary. Null
        /// or empty text removes an existing Documentation element entirely, and does nothing if
        /// there is none.
        /// </summary>
        private static void SetEDMDocumentation(XmlElement parentElement, string documentationText, XmlNamespaceManager nsm)
        {
            string edmNamespace = nsm.LookupNamespace("edm");
            XmlElement docElement = (XmlElement)parentElement.SelectSingleNode("edm:Documentation", nsm);

            // Removing the whole Documentation element also drops any other children it held, not
            // only the Summary.
            if (docElement != null)
            {
                if (documentationText == null || documentationText.Length == 0)
                {
                    parentElement.RemoveChild(docElement);
                    return;
                }
            }
            if (documentationText != null && documentationText.Length > 0)
            {
                if (docElement == null)
                {
                    docElement = parentElement.OwnerDocument.CreateElement("Documentation", edmNamespace);
                    // The new element is placed ahead of existing children, since CSDL expects
                    // Documentation to come first within its parent.
                    if (parentElement.ChildNodes.Count == 0)
                        parentElement.AppendChild(docElement);
                    else
                        parentElement.InsertBefore(docElement, parentElement.ChildNodes[0]);
                }

                XmlElement summaryElement = (XmlElement)docElement.SelectSingleNode("edm:Summary", nsm);
                if (summaryElement == null)
                {
                    summaryElement = parentElement.OwnerDocument.CreateElement("Summary", edmNamespace);
                    docElement.AppendChild(summaryElement);
                }
                // RemoveAll clears the old text and any attributes on Summary, so repeated runs
                // replace the description instead of adding to it.
                if (summaryElement.HasChildNodes)
                    summaryElement.RemoveAll();

                // A CDATA section lets description text containing characters such as < or & be
                // stored without escaping.
                summaryElement.AppendChild(parentElement.OwnerDocument.CreateCDataSection(documentationText));
            }
        }



        /// <summary>
        /// Interactive DBML entry point, the counterpart of the EDMX one, except that the designer
        /// stays open and the documentation is written into project source code instead of into the
        /// model file.
        /// </summary>
        public static void UpdateDBMLDocumentation(DTE2 applicationObject, Document document)
        {
            // The wait cursor stays on for the whole run; it is turned off around each modal
            // window and reset in the finally block.
            System.Windows.Forms.Application.UseWaitCursor = true;
            OutputWindowPane op = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio DBML Tools Documentation #" + _documentationCount.ToString());
            applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
            op.Activate();
            _documentationCount++;

            StatusBar sb = applicationObject.StatusBar;
            try
            {
                if (!document.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                {
                    op.OutputString("The active document is not a Linq-to-SQL class designer.\r\n");
                    return;
                }

                if (document.ReadOnly)
                {
                    op.OutputString("The active document is readonly.\r\n");
                    return;
                }

                EnvDTE.ProjectItem projItm = document.ProjectItem;
                string projectFolder = VSProject.GetProjectPath(projItm);

                sb.Text = "Saving Linq-to-SQL designer diagram...";
                string fileName = document.FullName;
                if (!document.Saved)
                    document.Save(fileName);

                sb.Text = "Parsing DBML file...";
                DocumentationPreferences docPrefs = DocumentationPreferences.GetPreferences(fileName);

                DocumentationSettings dialog = new DocumentationSettings();
                dialog.IsEDMX = false;
                dialog.DocumentationPreferences = docPrefs;
                System.Windows.Forms.Application.UseWaitCursor = false;
                System.Windows.Forms.DialogResult dr = dialog.ShowDialog();
                System.Windows.Forms.Application.UseWaitCursor = true;
                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    XmlNamespaceManager nsm = null;
                    // The DBML is loaded only after the dialog is confirmed, together with a
                    // namespace manager that supplies the dbml prefix used below.
                    XmlDocument dbmlFile = DBMLFile.LoadDBMLFile(fileName, out nsm);
                   
                    string className = dbmlFile.DocumentElement.SelectSingleNode("@Class").InnerText;

                    sb.Text = "Connecting to the database...";
                    bool fUpdateConnection = false;
                    string connectString = null;
                    DBServerVersion serverVer = DBServerVersion.Unknown;
                    // Connection precedence: saved preferences; otherwise the DBML Connection
                    // element, where a missing element gives the literal "unknown" and AppSettings
                    // mode reads the project config.
                    if (docPrefs.ConnectString != null && docPrefs.ConnectString.Length > 0)
                    {
                        connectString = docPrefs.ConnectString;
                    }
                    else
                    {
                        XmlElement dbmlConnection = (XmlElement)dbmlFile.DocumentElement.SelectSingleNode("dbml:Connection", nsm);
                        if (dbmlConnection == null)
                            connectString = "unknown";
                        else if (dbmlConnection.GetAttribute("Mode") == "AppSettings")
                        {
                            // The config key is "SettingsObjectName.SettingsPropertyName", for
                            // example "Settings.MainConnectionString".
                            string config = dbmlConnection.GetAttribute("SettingsObjectName") + "." + dbmlConnection.GetAttribute("SettingsPropertyName");
                            ProjectConfigFile pcf = new ProjectConfigFile(applicationObject, projItm.ContainingProject);
                            connectString = pcf.GetConnectionString(config);
                        }
                        else
                        {
                            connectString = dbmlConnection.GetAttribute("ConnectionString");
                        }
                    }

                    if (!DBTools.ValidateConnectString(ref connectString, out fUpdateConnection, out serverVer, projectFolder))
                    {
                        op.OutputString("Unable to connect to the database; can not update the Linq-to-SQL classes from the database.\r\n");
                        return;
                    }

                    docPrefs.ConnectString = connectString;
                    docPrefs.DBServerVersion = (int)serverVer;

                    // When the validator reports an update, the new string is written into the
                    // Connection element of the in-memory DBML document and marked to be persisted
                    // with the preferences.
                    if (fUpdateConnection)
                    {
                        XmlElement dbmlConnection = (XmlElement)dbmlFile.DocumentElement.SelectSingleNode("dbml:Connection", nsm);
                        if (dbmlConnection != null)
                        {
                            dbmlConnection.SetAttribute("ConnectionString", connectString);
                        }
                        docPrefs.PersistConnectString = fUpdateConnection;
                    }

                    // Get license info
                    License license = License.GetLicense();
                    int licenseLevel = license.LicenseLevel;
                    // Same license flow as the EDMX path; here the wait cursor is also switched
                    // off while the license window is shown.
                    if (!license.IsValid() || !StrongName.VerifyStrongName())
                    {
                        LicenseWindow lw = new LicenseWindow();
                        System.Windows.Forms.Application.UseWaitCursor = false;
                        lw.ShowDialog();
                        System.Windows.Forms.Application.UseWaitCursor = true;
                        license = License.GetLicense();
                        if (!license.IsValid())
                        {
                            op.OutputString("Your license for the Garbelio DBML Tools has expired, or has not been activated. Please visit http://www.garbelio.com/dbmltools/ to update your license.\r\n\r\n");
                            licenseLevel = 0;
                        }
                        else
                            licenseLevel = license.LicenseLevel;
                    }

                    bool processFile = true;
                    // The limit is compared with the number of top-level dbml:Table elements;
                    // above the limit, processFile is false and neither documentation nor
                    // preferences are written.
                    int numTable = dbmlFile.DocumentElement.SelectNodes("dbml:Table", nsm).Count;
                    if (numTable > licenseLevel)
                    {
                        processFile = false;
                    }
                    
                    if (processFile)
                    {
                        sb.Text = "Updating documentation...";
                        // This overload changes source files through the code model, not the DBML
                        // document.
                        UpdateDBMLDocumentation(applicationObject, dbmlFile, nsm, op, sb, projItm, docPrefs);
                    }

                    if (processFile && docPrefs.SavePreferences)
                        docPrefs.Save(projItm);
                }
                else
                {
                    op.OutputString("Updating of the documentation was cancelled by the user.\r\n");
                }
            }
            catch (Exception ex)
            {
                op.OutputString("Updating documentation failed due to exception: " + ex.ToString() + "\r\n");
            }
            finally
            {
                sb.Text = "";
                // focus will get set back to the activated Editor Window, so if we want to view the output window, 
                // we need to set the focus again
                applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();

                if (op != null)
                    op.Activate();

                // Resets the wait cursor that was turned on at the start of the method.
                System.Windows.Forms.Application.UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Collects every pending documentation insert across the whole project's code model, then
        /// groups the inserts by source file and rewrites one file at a time.
        /// </summary>
        public static void UpdateDBMLDocumentation(DTE2 applicationObject, XmlDocument dbmlFile, XmlNamespaceManager nsm, OutputWindowPane output, StatusBar status, ProjectItem projItm, DocumentationPreferences docPrefs)
        {
            try
            {
                CodeModel codeModel = projItm.ContainingProject.CodeModel;
                string lang = codeModel.Language;

                Dictionary<string, DocumentationBase> docInfo = new Dictionary<string, DocumentationBase>();
                // Keys are negated start lines, so ascending key order visits the bottom of a file
                // first, and earlier edits do not shift the positions of the ones still to come.
                SortedDictionary<int, CodeInsert> codeInserts = new SortedDictionary<int, CodeInsert>();

                status.Text = "Retrieving documentation...";
                output.OutputString("Retrieving documentation...\r\n");

                // Collection must finish before any file is edited, because the edits change line
                // positions in the code model.
                ParseCodeAndGetDocumentation(codeModel.CodeElements, docInfo, codeInserts, dbmlFile, nsm, docPrefs, output, status);
                docInfo = null;

                status.Text = "Updating documentation...";
                output.OutputString("Updating documentation...\r\n");
                // An insert holds either a class or a property; its project item's first file name
                // is the grouping key.
                foreach (var fileGroup in codeInserts.GroupBy(kv => (kv.Value.CodeClass != null ? kv.Value.CodeClass.ProjectItem : kv.Value.CodeProperty.ProjectItem).get_FileNames(1)))
                {
                    // ToDictionary does not keep the grouped order, so each group is sorted again
                    // by key before insertion.
                    SortedDictionary<int, CodeInsert> fileInserts = new SortedDictionary<int, CodeInsert>(fileGroup.ToDictionary(kv => kv.Key, kv => kv.Value));
                    InsertDocumentation(fileInserts, docPrefs, status, lang);
                }

                StatusBarExt.SetProgress(status, false, "", 0, 0);
                output.OutputString("Completed updating documentation...\r\n");
            }
            catch (Exception exc)
            {
                output.OutputString("Updating documentation failed. " + exc.ToString());
            }
        }

        /// <summary>
        /// Returns the name of the first namespace among the code model's top-level elements, or
        /// null if there is none.
        /// </summary>
        public static string GetDefaultNamespace(CodeModel codeModel)
        {
            CodeElements codeElements = codeModel.CodeElements;
            foreach (CodeElement codeElement in codeElements)
            {
                if (codeElement.Kind == vsCMElement.vsCMElementNamespace)
                {
                    CodeNamespace codeNamespace = (CodeNamespace)codeElement;
                    return codeNamespace.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Recursive walk: classes are handed to ProcessClass (every part, for partial classes) and
        /// namespaces are descended into. Progress is reported against twice the element count,
        /// because InsertDocumentation later fills the second half.
        /// </summary>
        private static void ParseCodeAndGetDocumentation(CodeElements codeElements, Dictionary<string, DocumentationBase> documentationInfo, SortedDictionary<int, CodeInsert> codeInserts, XmlDocument dbmlFile, XmlNamespaceManager nsm, DocumentationPreferences docPrefs, OutputWindowPane output, StatusBar status)
        {
            int totalCount = 0;
            int loopCount = 0;
            foreach (CodeElement codeElement in codeElements)
            {
                if (codeElement.Kind == vsCMElement.vsCMElementClass)
                {
                    // totalCount is the size of the current collection and is set at the first
                    // class; each recursion level has its own counters, so with 5 elements the bar
                    // runs 1/10, 2/10, and so on within that level.
                    if (totalCount == 0)
                        totalCount = codeElements.Count;
                    loopCount++;
                    StatusBarExt.SetProgress(status, true, status.Text, loopCount, totalCount * 2);
                    CodeClass2 cc2 = (CodeClass2)codeElement;

                    if (cc2.ClassKind == vsCMClassKind.vsCMClassKindPartialClass)
                    {
                        foreach (CodeClass2 cc in cc2.PartialClasses)
                        {
                            ProcessClass(cc, documentationInfo, codeInserts, dbmlFile, nsm, docPrefs, output, status);
                        }
                    }
                    else
                    {
                        ProcessClass(cc2, documentationInfo, codeInserts, dbmlFile, nsm, docPrefs, output, status);
                    }
                    // A class object is released only if no collected insert refers to it, because
                    // InsertDocumentation later needs the StartPoint of referenced objects.
                    if (!codeInserts.Values.Any(c => object.ReferenceEquals(c.CodeClass, cc2)))
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(codeElement);
                }
                else if (codeElement.Kind == vsCMElement.vsCMElementNamespace)
                {
                    CodeNamespace codeNamespace = (CodeNamespace)codeElement;
                    ParseCodeAndGetDocumentation(codeNamespace.Members, documentationInfo,codeInserts, dbmlFile, nsm, docPrefs, output, status);
                    // The namespace element is released once its members have been walked.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(codeElement);
                }
            }
        }

        /// <summary>
        /// Classifies a class by its attributes: a TableAttribute queues the table description for
        /// the class and may queue column descriptions for its properties, and a DatabaseAttribute
        /// queues descriptions for the data context's table accessor properties.
        /// </summary>
        private static void ProcessClass(CodeClass2 codeClass, Dictionary<string, DocumentationBase> documentationInfo, SortedDictionary<int, CodeInsert> codeInserts, XmlDocument dbmlFile, XmlNamespaceManager nsm, DocumentationPreferences docPrefs,  OutputWindowPane output, StatusBar status)
        {
            string tableName = null;
            bool isTable = false;
            bool isDataContext = false;

            // Get Table name
            foreach (CodeAttribute2 ca in codeClass.Attributes)
            {
                if (ca.FullName == "System.Data.Linq.Mapping.TableAttribute")
                {
                    isTable = true;
                    foreach (CodeAttributeArgument cag in ca.Arguments)
                    {
                        if (cag.Name == "Name")
                        {
                            // The argument Value is the source text, so a literal such as
                            // "\"dbo.Orders\"" is trimmed to dbo.Orders; an unquoted value, such
                            // as a constant reference, is kept as written.
                            tableName = cag.Value;
                            if (tableName.StartsWith("\"") && tableName.EndsWith("\""))
                            {
                                tableName = tableName.Substring(1, tableName.Length - 2);
                                break;
                            }
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(cag);
                    }
                    // Without a Name argument the class name serves as the table name; the loop
                    // stops at the first TableAttribute either way.
                    if (tableName != null)
                        break;
                    else
                        tableName = codeClass.Name;
                    break;
                }
                else if(ca.FullName == "System.Data.Linq.Mapping.DatabaseAttribute")
                {
                    isDataContext = true;
                }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ca);
            }

            // Get table and column documentation from db
            if (isDataContext)
                ProcessDataContext(codeClass, dbmlFile, nsm, documentationInfo, codeInserts, docPrefs, output);


            if (isTable)
            {
                DocumentationBase et = null;
                if (documentationInfo.Keys.Contains(tableName))
                    et = documentationInfo[tableName];
                else
                {
                    // DocumentationBase is created once per table name and shared with the data
                    // context and column passes through the cache.
                    et = new DocumentationBase(tableName, docPrefs);
                    documentationInfo.Add(et.TableName, et);
                }
                string tableDescription = et.GetTableDescription();
                if (tableDescription != null)
                {
                    output.OutputString("Set description for class " + codeClass.Name + " (" + tableName + ").\r\n");                   
                    CodeInsert ci = new CodeInsert();
                    ci.LineNumber = codeClass.StartPoint.Line;
                    ci.Description = tableDescription;
                    ci.CodeClass = codeClass;
                    // A second insert with the same line is skipped, so a class reached more than
                    // once, for example through its partial parts, is recorded only once.
                    if (!codeInserts.ContainsKey(-ci.LineNumber))
                        codeInserts.Add(-ci.LineNumber, ci);
                }


                // Column descriptions are looked up only when the table has extended properties or
                // indexes.
                if (et.ExtendedProperties != null && et.ExtendedProperties.Count > 0 || (et.Indexes != null && et.Indexes.Count > 0))
                {
                    ProcessProperties(codeClass.Members, et, codeInserts, docPrefs, output);
                }

            }
        }

        /// <summary>
        /// For each property of type System.Data.Linq.Table&lt;T&gt; on the data context, finds the
        /// DBML table whose Type has T's simple name and queues that table's description above the
        /// property.
        /// </summary>
        private static void ProcessDataContext(CodeClass2 codeClass, XmlDocument dbmlFile, XmlNamespaceManager nsm, Dictionary<string, DocumentationBase> documentationInfo, SortedDictionary<int, CodeInsert> codeInserts, DocumentationPreferences docPrefs, OutputWindowPane output)
        {
            foreach (CodeElement2 ce2 in codeClass.Members)
            {
                if (ce2.Kind == vsCMElement.vsCMElementProperty)
                {
                    CodeProperty cp = (CodeProperty)ce2;
                    // Linq to sql specific attribute, and only DataContext derived classes
                    // can have a System.Data.Linq.Table<> derived class. (could use .BaseClass != null && .BaseClass.Name == "System.Data.Linq.DataContext" aswell.)
                    string propertyType = cp.Type.AsFullName;

                    // get the table mapping
                    string datatableClass = null;
                    bool hasDatatable = false;
                    if (propertyType.StartsWith("System.Data.Linq.Table") && propertyType.Contains("<") && propertyType.Contains(">"))
                    {
                        // "System.Data.Linq.Table<Sample.Order>" becomes "Sample.Order" after the
                        // first cut, then "Order" once the namespace is dropped.
                        datatableClass = cp.Type.AsFullName.Substring(propertyType.IndexOf("<") + 1);
                        datatableClass = datatableClass.Substring(0, datatableClass.IndexOf(">"));
                        if (datatableClass.Contains("."))
                            datatableClass = datatableClass.Substring(datatableClass.LastIndexOf(".") + 1);
                        hasDatatable = true;
                    }

                    if (hasDatatable)
                    {
                        XmlElement tableElement = (XmlElement)dbmlFile.DocumentElement.SelectSingleNode("dbml:Table[dbml:Type/@Name='" + datatableClass + "']", nsm);
                        if (tableElement != null)
                        {
                            // The Name attribute of the DBML Table element, such as "dbo.Orders",
                            // is the cache key shared with ProcessClass.
                            string tableName = tableElement.GetAttribute("Name");
                            DocumentationBase docBase = null;
                            if (documentationInfo.Keys.Contains(tableName))
                                docBase = documentationInfo[tableName];
                            else
                            {
                                docBase = new DocumentationBase(tableName, docPrefs);
                                documentationInfo.Add(docBase.TableName, docBase);
                            }
                            string tableDesc = docBase.GetTableDescription();
                            if (tableDesc != null)
                            {
                                output.OutputString("Set description for datacontext accessor property " + cp.Name + " (" + tableName + ").\r\n");
                                CodeInsert ci = new CodeInsert();
                                ci.LineNumber = cp.StartPoint.Line;
                                ci.Description = tableDesc;
                                ci.CodeProperty = cp;
                                if (!codeInserts.ContainsKey(-ci.LineNumber))
                                    codeInserts.Add(-ci.LineNumber, ci);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues a column description for each property of the table class that carries a
        /// ColumnAttribute, using its Name argument or else the property name as the column name.
        /// </summary>
        private static void ProcessProperties(CodeElements codeElements, DocumentationBase docBase, SortedDictionary<int, CodeInsert> codeInserts, DocumentationPreferences docPrefs, OutputWindowPane output)
        {
            foreach (CodeElement2 ce2 in codeElements)
            {
                if (ce2.Kind == vsCMElement.vsCMElementProperty)
                {
                    CodeProperty cp = (CodeProperty)ce2;
                    string columnName = null;
                    bool isColumn = false;
                    foreach (CodeAttribute2 ca in cp.Attributes)
                    {
                        if (ca.FullName == "System.Data.Linq.Mapping.ColumnAttribute")
                        {
                            isColumn = true;
                            foreach (CodeAttributeArgument cag in ca.Arguments)
                            {
                                if (cag.Name == "Name")
                                {
                                    columnName = cag.Value;
                                    // Same quote trimming as for the table name: only a quoted
                                    // literal has its quotes removed.
                                    if (columnName.StartsWith("\"") && columnName.EndsWith("\""))
                                    {
                                        columnName = columnName.Substring(1, columnName.Length - 2);
                                        break;
                                    }
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(cag);
                            }
                            if (columnName != null)
                                break;
                            else
                                columnName = cp.Name;
                            break;
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(ca);
                    }

                    if (isColumn)
                    {
                        // Only a null description skips the property.
                        string description = docBase.GetColumnDescription(columnName);
                        if (description != null)
                        {
                            output.OutputString("Set description for property " + cp.Parent.Name + "." + cp.Name + " (" + docBase.TableName + "." + columnName + ").\r\n");                   
                            CodeInsert ci = new CodeInsert();
                            ci.LineNumber = cp.StartPoint.Line;
                            ci.Description = description;
                            ci.CodeProperty = cp;
                            if (!codeInserts.ContainsKey(-ci.LineNumber))
                                codeInserts.Add(-ci.LineNumber, ci);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Rebuilds one file's text from the bottom up. For each insert it takes the lines from the
        /// element down to the part already copied, extends them upward over preceding comment and
        /// attribute lines, and prepends the new attribute and/or comment. It then adds the
        /// untouched top of the file and replaces the whole document text in one edit.
        /// </summary>
        private static void InsertDocumentation(SortedDictionary<int, CodeInsert> codeInserts, DocumentationPreferences docPrefs, StatusBar status, string codeLanguage)
        {
            int progress = 0;
            int total = codeInserts.Count;
            StringBuilder code = new StringBuilder();
            // topLine marks the highest line already copied; at the first insert it is the
            // document's last line, and topChar is the character offset of the document's end.
            int topLine = 0;
            int topChar = 0;
            EnvDTE.EditPoint mc = null;

            foreach (CodeInsert ci in codeInserts.Values)
            {
                if (topLine == 0)
                {
                    EnvDTE.EditPoint ep = (ci.CodeClass != null)? ci.CodeClass.StartPoint.CreateEditPoint() : ci.CodeProperty.StartPoint.CreateEditPoint();
                    ep.EndOfDocument();
                    topLine = ep.Line;
                    topChar = ep.AbsoluteCharOffset;
                }

                mc = (ci.CodeClass != null) ? ci.CodeClass.StartPoint.CreateEditPoint() : ci.CodeProperty.StartPoint.CreateEditPoint();
                string codeLines = string.Empty;
                try
                {
                    // GetLines excludes the end line; a failure leaves codeLines empty instead of
                    // stopping the run.
                    codeLines = mc.GetLines(mc.Line, topLine);
                }
                catch
                {
                }

                // Moving topLine to the element start marks everything below it as copied.
                topLine = mc.Line;
                int attrLine = mc.Line - 1;
                string attrLines = string.Empty;
                try
                {
                     attrLines = mc.GetLines(attrLine, attrLine + 1);
                }
                catch
                {
                }

                while (attrLines.Contains("///") || attrLines.Contains("'''") || attrLines.Contains("[") || attrLines.Contains("<"))
                {
                    codeLines = codeLines.Insert(0, attrLines + "\r\n");
                    topLine = attrLine;
                    attrLine--;
                    try
                    {
                        attrLines = mc.GetLines(attrLine, attrLine + 1);
                    }
                    catch
                    {
                        break;
                    }
                }
                // Blocks are prepended because inserts are processed from the bottom of the file
                // upward.
                code.Insert(0, codeLines);

                // The prepended block begins with a line break that ends the chunk above it;
                // without the attribute option only that break is added.
                if (docPrefs.StoreAsAttribute && ci.Description != null)
                    code.Insert(0, "\r\n" + GetCodeAttribute(docPrefs.AttributeName, ci.Description, codeLanguage));
                else
                    code.Insert(0, "\r\n");

                // Prepended last, so the comment ends up above the attribute: break, comment,
                // break, attribute line, then the code.
                if (docPrefs.StoreAsSummaryComment && ci.Description != null)
                {
                    code.Insert(0, "\r\n" + GetCodeComment(ci.Description, codeLanguage));
                }

                progress++;
                // Progress is reported every 100 inserts, as the second half of the range begun
                // during collection.
                if (progress % 100 == 0)
                {
                    StatusBarExt.SetProgress(status, true, status.Text, total + progress, total * 2);
                }

            }

            string rest = string.Empty;
            try
            {
                // The lines above the highest copied line are added unchanged to complete the file
                // text.
                rest = mc.GetLines(1, topLine);
            }
            catch
            {
            }
            code.Insert(0, rest);

            if (mc != null)
            {
                mc.StartOfDocument();
                // Replaces everything from the start of the document to the end offset captured at
                // the first insert, with line endings normalized.
                mc.ReplaceText(topChar, code.ToString(), (int)EnvDTE.vsEPReplaceTextOptions.vsEPReplaceTextNormalizeNewlines);
            }
        }

        /// <summary>
        /// Builds an attribute line with the description as its string argument. For C#,
        /// backslashes and quotes are escaped and CRLF becomes \r\n, so Say "hi" gives [Name("Say
        /// \"hi\"")]; for VB, quotes are doubled, line breaks are joined with vbCrLf, and the line
        /// ends with the " _" continuation.
        /// </summary>
        private static string GetCodeAttribute(string attributeName, string text, string codeLanguage)
        {
            string attribute = null;
            if (codeLanguage == CodeLanguage.codeLanguageVB)
                attribute = "<" + attributeName + "(\"" + text.Replace("\"", "\"\"").Replace("\r\n", "\" + vbCrLf + \"") + "\")> _\r\n";
            else
                attribute = "[" + attributeName + "(\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r\n", "\\r\\n") + "\")]\r\n";
            return attribute;
        }

        /// <summary>
        /// Wraps the description in &lt;doc&gt;&lt;summary&gt; and repeats the comment marker after
        /// every CRLF, so "A\r\nB" gives
        /// ///&lt;doc&gt;&lt;summary&gt;A\r\n///B&lt;/summary&gt;&lt;/doc&gt;; any language other
        /// than VB gets the /// form.
        /// </summary>
        private static string GetCodeComment(string text, string codeLanguage)
        {
            string summary = null;
            if(codeLanguage == CodeLanguage.codeLanguageVB)
                summary = "'''<doc><summary>" + text.Replace("\r\n", "\r\n'''") + "</summary></doc>";
            else
                summary = "///<doc><summary>" + text.Replace("\r\n", "\r\n///") + "</summary></doc>";
            return summary;
        }

        /// <summary>
        /// One pending insert: where it goes (start line), what text it carries, and the class or
        /// property it belongs to. Exactly one of CodeClass or CodeProperty is set, and the code
        /// tests CodeClass for null to pick which one.
        /// </summary>
        private class CodeInsert
        {
            public int LineNumber{set; get;}
            public string Description{set; get;}
            public CodeClass2 CodeClass{set; get;}
            public CodeProperty CodeProperty { set; get; }
        }
    }
}
