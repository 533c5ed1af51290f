/*
 * Refreshes documentation for Linq-to-SQL (DBML) and Entity Data Model (EDMX) designer files from
 * descriptions gathered per database table through DocumentationBase. Each public entry point
 * checks the active document, saves it if needed and shows the settings dialog. It then resolves
 * and validates a connection string through DBTools.ValidateConnectString and only continues if
 * the database can be reached. For DBML, the project's code model is walked to collect CodeInsert
 * records for table classes, their column properties and data context Table<T> accessors, and each
 * source file is then rewritten in one replace with summary comments and/or attributes added. For
 * EDMX, Documentation/Summary elements are written into the conceptual model XML, the file is
 * saved, reopened and its custom tool is run. Progress is shown on the status bar and messages go
 * to a new Output window pane for each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using EnvDTE80;
using EnvDTE;
using StatusBar = EnvDTE.StatusBar;
using System.Windows.Forms;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace IxroTro
{
    /// <summary>
    /// Refresh source code documentation from an DBML file. Incomplete.
    /// </summary>
    class SchemaDocumentation
    {
        /// <summary>
        /// Counts DBML runs so that each run adds an Output pane with a new number, starting at #1.
        /// </summary>
        static int _documentationCount = 1;

        /// <summary>
        /// Counts EDMX runs separately, for the same numbering of their Output panes.
        /// </summary>
        static int _edmxDocumentationCount = 1;

        /// <summary>
        /// One pending documentation insert. ProcessClass sets only CodeClass, while
        /// ProcessDataContext and ProcessProperties set only CodeProperty, so exactly one of the
        /// two is non-null; grouping by file and InsertDocumentation rely on that.
        /// </summary>
        private class CodeInsert
        {
            /// <summary>
            /// The element's start line from the code model, stored as a negated key in the insert
            /// dictionaries.
            /// </summary>
            public int LineNumber { get; set; }
            public string Description { get; set; }
            /// <summary>
            /// Set when the insert documents a table class; its StartPoint and ProjectItem locate
            /// the text.
            /// </summary>
            public CodeClass2 CodeClass { get; set; }
            public CodeProperty CodeProperty { get; set; }
        }

        /// <summary>
        /// DBML entry point, run against the active document. Checks, saving and the dialog come
        /// first; the code model pass only runs after the user confirms and the database connection
        /// validates.
        /// </summary>
        public static void UpdateDBMLDocumentation(DTE2 applicationObject, Document document)
        {
            Application.UseWaitCursor = true;
            // A new pane is added on every run instead of reusing one, so earlier output stays
            // visible.
            OutputWindowPane outputPane = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio DBML Tools Documentation #" + _documentationCount.ToString());
            applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
            outputPane.Activate();
            _documentationCount++;
            StatusBar status = applicationObject.StatusBar;
            try
            {
                // Only the file extension is checked, case-insensitively, so "Model.DBML" is
                // accepted.
                if (!document.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                {
                    outputPane.OutputString("The active document is not a Linq-to-SQL class designer.\r\n");
                    return;
                }
                if (document.ReadOnly)
                {
                    outputPane.OutputString("The active document is readonly.\r\n");
                    return;
                }
                ProjectItem projItm = document.ProjectItem;
                string projectDirectory = VSProject.GetProjectPath(projItm);
                status.Text = "Saving Linq-to-SQL designer diagram...";
                string dbmlFile = document.FullName;
                // Unsaved designer changes are written first, because the DBML is read from disk
                // below and code is read from the project's code model.
                if (!document.Saved)
                {
                    document.Save(dbmlFile);
                }
                status.Text = "Parsing DBML file...";
                // Preferences are loaded for this DBML path and handed to the dialog, which can
                // change them before they are used.
                DocumentationPreferences prefs = DocumentationPreferences.GetPreferences(dbmlFile);
                DocumentationSettings settings = new DocumentationSettings();
                settings.IsEDMX = false;
                settings.DocumentationPreferences = prefs;
                // The wait cursor is turned off while the modal dialog is open and turned back on
                // afterwards.
                Application.UseWaitCursor = false;
                DialogResult userAction = settings.ShowDialog();
                Application.UseWaitCursor = true;
                if (userAction == DialogResult.OK)
                {
                    XmlNamespaceManager nsm;
                    // The namespace manager returned here defines the "dbml" prefix used by all
                    // XPath queries on this document.
                    XmlDocument doc = DBMLFile.LoadDBMLFile(dbmlFile, out nsm);
                    string dataContextName = doc.DocumentElement.SelectSingleNode("@Class").InnerText;
                    status.Text = "Connecting to the database...";
                    bool connStrUpdated = false;
                    string connString = null;
                    DBServerVersion dbVersion = DBServerVersion.Unknown;
                    // A non-empty connection string kept in the preferences takes priority over
                    // the one in the DBML file.
                    if (prefs.ConnectString != null && prefs.ConnectString.Length > 0)
                    {
                        connString = prefs.ConnectString;
                    }
                    else
                    {
                        // Without stored preferences the DBML Connection element decides: none
                        // gives a placeholder string, Mode="AppSettings" reads the project config,
                        // and any other mode uses its ConnectionString attribute.
                        XmlElement ConnectionNode = (XmlElement)doc.DocumentElement.SelectSingleNode("dbml:Connection", nsm);
                        if (ConnectionNode == null)
                        {
                            // A placeholder with a bracketed database name, which
                            // ValidateConnectString receives like any other string.
                            connString = "Data Source=(local);Initial Catalog=[database];Integrated Security=true;";
                        }
                        else if (ConnectionNode.GetAttribute("Mode") == "AppSettings")
                        {
                            // The config key is built as SettingsObjectName + "." +
                            // SettingsPropertyName, for example
                            // "Settings.NorthwindConnectionString".
                            string settingsString = ConnectionNode.GetAttribute("SettingsObjectName") + "." + ConnectionNode.GetAttribute("SettingsPropertyName");                       
                            connString = new ProjectConfigFile(applicationObject, projItm.ContainingProject).GetConnectionString(settingsString);
                        }
                        else
                        {
                            connString = ConnectionNode.GetAttribute("ConnectionString");
                        }
                    }
                    string newConnString = null;
                    // Returns false when no connection can be made, which ends the run with a
                    // message. connString may be changed in place, newConnString is the string to
                    // store in the DBML, and dbVersion reports the server version.
                    if (!DBTools.ValidateConnectString(ref connString, out newConnString, out connStrUpdated, out dbVersion, projectDirectory, applicationObject))
                    {
                        outputPane.OutputString("Unable to connect to the database; can not update the Linq-to-SQL classes from the database.\r\n");
                        return;
                    }
                    // The validated string and server version go back into the preferences so they
                    // can be saved with them.
                    prefs.ConnectString = connString;
                    prefs.DBServerVersion = (int)dbVersion;
                    // When the connection was changed, the DBML Connection element in memory gets
                    // the new string and the preferences are marked to persist it.
                    if (connStrUpdated)
                    {
                        XmlElement ConnectionNode = (XmlElement)doc.DocumentElement.SelectSingleNode("dbml:Connection", nsm);
                        if (ConnectionNode != null)
                        {
                            ConnectionNode.SetAttribute("ConnectionString", newConnString);
                        }
                        prefs.PersistConnectString = connStrUpdated;
                    }
                    bool success = true;
                    if (success)
                    {
                        status.Text = "Updating documentation...";
                        UpdateDBMLDocumentation(applicationObject, doc, nsm, outputPane, status, projItm, prefs);
                    }
                    // Preferences are written to the project only when the user chose to save them
                    // in the dialog.
                    if (success && prefs.SavePreferences)
                    {
                        prefs.Save(projItm);
                    }
                }
                else
                {
                    outputPane.OutputString("Updating of the documentation was cancelled by the user.\r\n");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the run with its full text in the Output pane; the finally
                // block still resets the UI.
                outputPane.OutputString("Updating documentation failed due to exception: " + ex.ToString() + "\r\n");
            }
            finally
            {
                // Runs on every exit path, including early returns, clearing the status bar and
                // bringing the Output pane back to the front.
                status.Text = "";
                applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
                if (outputPane != null) outputPane.Activate();
                Application.UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Two-phase update: first collect every insert across the whole project code model, then
        /// rewrite each source file once. Exceptions are caught and reported here, so the calling
        /// method still runs its preference save.
        /// </summary>
        public static void UpdateDBMLDocumentation(DTE2 applicationObject, XmlDocument dbmlFile, XmlNamespaceManager nsm, EnvDTE.OutputWindowPane output, StatusBar status, ProjectItem projItm, DocumentationPreferences docPrefs)
        {
            try
            {
                // The project's code model and its language (C# or VB) determine which comment and
                // attribute syntax InsertDocumentation writes.
                CodeModel codeModel = projItm.ContainingProject.CodeModel;
                string codeLanguage = codeModel.Language;
                // Cache of DocumentationBase objects by table name, shared by classes and data
                // context properties so each table is looked up once per run.
                Dictionary<string, DocumentationBase> doc = new Dictionary<string,DocumentationBase>();
                SortedDictionary<int, CodeInsert> codeInserts = new SortedDictionary<int , CodeInsert>() ;
                status.Text = "Retrieving documentation...";
                output.OutputString("Retrieving documentation...\r\n");
                ParseCodeAndGetDocumentation(codeModel.CodeElements, doc, codeInserts, dbmlFile, nsm, docPrefs, output, status);
                // The documentation cache is no longer needed once all descriptions have been
                // copied into the inserts.
                doc = null;
                status.Text = "Updating documentation...";
                output.OutputString("Updating documentation...\r\n");
                // Each source file is rewritten on its own, from its own inserts.
                foreach (var fileInserts in codeInserts.GroupBy(kv => (kv.Value.CodeClass != null ? kv.Value.CodeClass.ProjectItem : kv.Value.CodeProperty.ProjectItem).get_FileNames(1)))
                {
                    // The per-file dictionary keeps the negated keys, so each file's inserts are
                    // still handed over bottom-up.
                    InsertDocumentation(new SortedDictionary<int, CodeInsert>(fileInserts.ToDictionary(kv => kv.Key, kv => kv.Value)), docPrefs, status, codeLanguage);
                }
                // Clears the progress bar that the collection and insert phases filled.
                status.SetProgress(false, "", 0, 0);
                output.OutputString("Completed updating documentation...\r\n");
            }
            catch (Exception ex)
            {
                output.OutputString("Updating documentation failed. " + ex.ToString());
            }
        }

        /// <summary>
        /// Gets the default namespace
        /// </summary>
        /// <param name="codeModel">The code model</param>
        public static string GetDefaultNamespace(CodeModel codeModel)
        {
            // Only top-level code elements are checked; the first namespace found wins, and null
            // is returned if there is none.
            foreach (CodeElement element in codeModel.CodeElements)
            {
                if (element.Kind == vsCMElement.vsCMElementNamespace)
                {
                    return ((CodeNamespace)element).Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Loops through the code model's code elements recursively and collects the inline documentation for the entities, associations, and properties.
        /// </summary>
        private static void ParseCodeAndGetDocumentation(CodeElements codeElements, Dictionary<string, DocumentationBase> documentationInfo, SortedDictionary<int, CodeInsert> codeInserts, XmlDocument dbmlFile, XmlNamespaceManager nsm, DocumentationPreferences docPrefs, OutputWindowPane output, StatusBar status)
        {
            // Progress counters are local to each call, so a nested namespace restarts the count
            // over its own member count.
            int progressSteps = 0;
            int progress = 0;
            foreach (CodeElement element in codeElements)
            {
                if (element.Kind == vsCMElement.vsCMElementClass)
                {
                    // The bar is scaled to twice the element count, because the collection phase
                    // fills the first half and InsertDocumentation the second half.
                    if (progressSteps == 0) progressSteps = codeElements.Count;
                    progress++;
                    status.SetProgress(true, status.Text, progress, progressSteps * 2);
                    CodeClass2 codeClass = (CodeClass2)element;
                    // For a partial class every part is processed, since the Table attribute and
                    // the properties can be spread over several files.
                    if (codeClass.ClassKind == vsCMClassKind.vsCMClassKindPartialClass)
                    {
                        foreach (CodeClass2 cc in codeClass.PartialClasses)
                        {
                            ProcessClass(cc, documentationInfo, codeInserts, dbmlFile, nsm,  docPrefs, output, status);
                        }
                    }
                    else
                    {
                        ProcessClass(codeClass, documentationInfo, codeInserts, dbmlFile, nsm, docPrefs, output, status);
                    }
                    // The COM wrappers for enumerated code elements are released as soon as they
                    // are used, unless an insert still holds them, so references are not held
                    // through a long walk of the code model.
                    if (!codeInserts.Values.Any(ci => ci.CodeClass == codeClass))
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(element);
                    }
                }
                else if (element.Kind == vsCMElement.vsCMElementNamespace)
                {
                    CodeNamespace ns = (CodeNamespace)element;
                    // Namespaces are walked recursively so classes at any nesting depth are found.
                    ParseCodeAndGetDocumentation(ns.Members, documentationInfo, codeInserts, dbmlFile, nsm, docPrefs, output, status);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ns);
                }
            }  
        }

        /// <summary>
        /// Extracts the documentation from the class element in the code model 
        /// </summary>
        /// <param name="codeClass">The code model class instance</param>
        private static void ProcessClass(CodeClass2 codeClass, Dictionary<string, DocumentationBase> documentationInfo, SortedDictionary<int, CodeInsert> codeInserts, XmlDocument dbmlFile, XmlNamespaceManager nsm, DocumentationPreferences docPrefs, OutputWindowPane output, StatusBar status)
        {
            string tableName = null;
            bool linqToSqlClass = false;
            bool dataContextClass = false;
            // Scans the class attributes for the Linq-to-SQL Table and Database mapping
            // attributes; each attribute's COM wrapper is released after it is checked.
            foreach (CodeAttribute2 codeAttr in codeClass.Attributes)
            {
                // Once the Table attribute is found the loop stops, so attributes after it are not
                // examined.
                if (codeAttr.FullName == "System.Data.Linq.Mapping.TableAttribute")
                {
                    linqToSqlClass = true;
                    foreach (CodeAttributeArgument arg in codeAttr.Arguments)
                    {
                        if (arg.Name == "Name")
                        {
                            tableName = arg.Value;
                            // The code model gives the argument as source text with quotes, so
                            // [Table(Name="dbo.Customers")] yields "dbo.Customers" after the outer
                            // quotes are removed.
                            if (tableName.StartsWith("\"") && tableName.EndsWith("\""))
                            {
                                tableName = tableName.Substring(1, tableName.Length - 2);
                                break;
                            }
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(arg);
                    }
                    // An unquoted Name value is kept as written; without a Name argument the class
                    // name is used as the table name.
                    if (tableName != null) break;
                    tableName = codeClass.Name;
                    break;
                }
                // A class carrying DatabaseAttribute is the data context, whose Table<T>
                // properties are documented as well.
                if (codeAttr.FullName == "System.Data.Linq.Mapping.DatabaseAttribute")
                {
                    dataContextClass = true;
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(codeAttr);
            }
            if (dataContextClass)
            {
                ProcessDataContext(codeClass, dbmlFile, nsm, documentationInfo, codeInserts, docPrefs, output);
            }
            if (linqToSqlClass)
            {
                DocumentationBase doc = null;
                // Reuses the DocumentationBase for this table if a data context property or
                // another class part created it earlier.
                if (documentationInfo.Keys.Contains(tableName))
                {
                    doc = documentationInfo[tableName];
                }
                else
                {
                    doc = new DocumentationBase(tableName, docPrefs);
                    documentationInfo.Add(doc.TableName, doc);
                    
                }
                string tableDescription = doc.GetTableDescription();
                if (tableDescription != null)
                {
                    output.OutputString("Set description for class " + codeClass.Name + " (" + tableName + ").\r\n");
                    CodeInsert ci = new CodeInsert()
                    {
                        LineNumber = codeClass.StartPoint.Line,
                        Description = tableDescription,
                        CodeClass = codeClass
                    };
                    // Only the first insert recorded for a given line number is kept; later ones
                    // with the same line are skipped.
                    if (!codeInserts.ContainsKey(-ci.LineNumber))
                    {
                        codeInserts.Add(-ci.LineNumber, ci);
                    }
                }
                // Column properties are only scanned when the table's DocumentationBase has
                // extended properties or indexes to offer.
                if ((doc.ExtendedProperties != null && doc.ExtendedProperties.Count > 0) || (doc.Indexes != null && doc.Indexes.Count > 0))
                {
                    ProcessProperties(codeClass.Members, doc, codeInserts, docPrefs, output);
                }
            }
        }

        private static void ProcessDataContext(CodeClass2 codeClass, XmlDocument dbmlFile, XmlNamespaceManager nsm, Dictionary<string, DocumentationBase> documentationInfo, SortedDictionary<int, CodeInsert> codeInserts, DocumentationPreferences docPrefs, OutputWindowPane output)
        {
            // Looks only at properties of the data context, which expose tables as
            // System.Data.Linq.Table<T>.
            foreach (CodeElement2 elem in codeClass.Members)
            {
                if (elem.Kind == vsCMElement.vsCMElementProperty)
                {
                    CodeProperty p = (CodeProperty)elem;
                    string type = p.Type.AsFullName;
                    string structName = null;
                    bool isTableType = false;
                    // The entity class name is cut out of the generic type:
                    // "System.Data.Linq.Table<Northwind.Customer>" gives "Customer" once the
                    // namespace before the last dot is removed.
                    if (type.StartsWith("System.Data.Linq.Table") && type.Contains("<") && type.Contains(">"))
                    {
                        structName = p.Type.AsFullName.Substring(type.IndexOf("<") + 1);
                        structName = structName.Substring(0, structName.IndexOf(">"));
                        if (structName.Contains("."))
                        {
                            structName = structName.Substring(structName.LastIndexOf(".")+1);
                        }
                        isTableType = true;
                    }
                    if (isTableType)
                    {
                        // Maps the class name back to its DBML Table through the nested Type
                        // element, then uses that Table's Name attribute as the database table
                        // name.
                        XmlElement Table = (XmlElement)dbmlFile.DocumentElement.SelectSingleNode("dbml:Table[dbml:Type/@Name='" + structName + "']", nsm);
                        if (Table != null)
                        {
                            string tableName = Table.GetAttribute("Name");

                            DocumentationBase doc = null;
                            // Shares the cache with ProcessClass so the table's description is
                            // looked up once, however many places refer to it.
                            if (documentationInfo.Keys.Contains(tableName))
                            {
                                doc = documentationInfo[tableName];
                            }
                            else
                            {
                                doc = new DocumentationBase(tableName, docPrefs);
                                documentationInfo.Add(doc.TableName, doc);
                            }
                            string tableDescription = doc.GetTableDescription();
                            if (tableDescription != null)
                            {
                                output.OutputString("Set description for datacontext accessor property " + p.Name + " (" + tableName + ").\r\n");
                                CodeInsert ci = new CodeInsert()
                                {
                                    LineNumber = p.StartPoint.Line,
                                    Description = tableDescription,
                                    CodeProperty = p
                                };
                                // As for classes, a line number that already has an insert is not
                                // overwritten.
                                if (!codeInserts.ContainsKey(-ci.LineNumber))
                                {
                                    codeInserts.Add(-ci.LineNumber, ci);
                                }

                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Extracts the documentation from properties/fields defined in the class element in the code model 
        /// </summary>
        /// <param name="codeElements">The code model class properties and fields</param>
        private static void ProcessProperties(CodeElements codeElements, DocumentationBase docBase, SortedDictionary<int, CodeInsert> codeInserts, DocumentationPreferences docPrefs, OutputWindowPane output)
        {
            foreach (CodeElement2 elem in codeElements)
            {
                if (elem.Kind == vsCMElement.vsCMElementProperty)
                {
                    CodeProperty p = (CodeProperty)elem;

                    string columnName = null;
                    bool linqToSqlProperty = false;
                    // Looks for the ColumnAttribute the same way ProcessClass looks for the Table
                    // attribute, releasing each attribute's COM wrapper as it goes.
                    foreach (CodeAttribute2 codeAttr in p.Attributes)
                    {
                        if (codeAttr.FullName == "System.Data.Linq.Mapping.ColumnAttribute")
                        {
                            linqToSqlProperty = true;
                            foreach (CodeAttributeArgument arg in codeAttr.Arguments)
                            {
                                if (arg.Name == "Name")
                                {
                                    columnName = arg.Value;
                                    if (columnName.StartsWith("\"") && columnName.EndsWith("\""))
                                    {
                                        columnName = columnName.Substring(1, columnName.Length - 2);
                                        break;
                                    }
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(arg);
                            }
                            // An unquoted Name is kept as written; without a Name argument the
                            // property name is taken as the column name.
                            if (columnName != null) break;
                            columnName = p.Name;
                            break;
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(codeAttr);
                    }
                    if (linqToSqlProperty)
                    {
                        // A null description means there is nothing to write for this column, and
                        // no insert is recorded.
                        string propertyDescription = docBase.GetColumnDescription(columnName);
                        if (propertyDescription != null)
                        {
                            output.OutputString("Set description for property " + p.Parent.Name + "." + p.Name + " (" + docBase.TableName + "." + columnName + ").\r\n");
                            CodeInsert ci = new CodeInsert()
                            {
                                LineNumber = p.StartPoint.Line,
                                Description = propertyDescription,
                                CodeProperty = p
                            };
                            // Inserts from classes and properties share one dictionary, so a class
                            // and a property that start on the same line yield only one insert.
                            if (!codeInserts.ContainsKey(-ci.LineNumber))
                            {
                                codeInserts.Add(-ci.LineNumber, ci);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the documentation to the code model
        /// </summary>
        /// <param name="codeInserts">The documentation to insert</param>
        /// <param name="status">The status bar</param>
        private static void InsertDocumentation(SortedDictionary<int, CodeInsert> codeInserts, DocumentationPreferences docPrefs, StatusBar status, string codeLanguage)
        {
            // Rebuilds the file text in a buffer and replaces it once. Inserts arrive bottom-up,
            // each chunk from an element down to the previously handled line is prepended, and the
            // part above the topmost element is added last, so the buffer ends up in file order.
            int progress = 0;
            int progressSteps = codeInserts.Count;
            StringBuilder sBuilder = new StringBuilder();
            int LastLine = 0;
            int CharOffset = 0;
            EditPoint runningPoint = null;
            foreach (CodeInsert ci in codeInserts.Values)
            {
                // On the first insert only, the end of the document is found; its line bounds the
                // first chunk, and its character offset is where the final replace stops.
                if (LastLine == 0)
                {
                    EditPoint lastLine;
                    if (ci.CodeClass != null)
                    {
                        lastLine = ci.CodeClass.StartPoint.CreateEditPoint();
                    }
                    else
                    {
                        lastLine = ci.CodeProperty.StartPoint.CreateEditPoint();
                    }
                    lastLine.EndOfDocument();
                    LastLine = lastLine.Line;
                    CharOffset = lastLine.AbsoluteCharOffset;
                }
                // Line numbers stay valid through the loop because the editor text is not changed
                // until the single replace at the end.
                if (ci.CodeClass != null)
                {
                    runningPoint = ci.CodeClass.StartPoint.CreateEditPoint();
                }
                else
                {
                    runningPoint = ci.CodeProperty.StartPoint.CreateEditPoint();
                }
                string codeRange = string.Empty;
                try
                {
                    // GetLines stops before its end line, so the chunk runs from this element up
                    // to the start of the chunk already taken below it; errors leave the chunk
                    // empty.
                    codeRange = runningPoint.GetLines(runningPoint.Line, LastLine);
                }
                catch { }
                /* include any existing comment/attribute lines above the element */
                LastLine = runningPoint.Line;
                // Starts with the line just above the element to pull existing doc comment and
                // attribute lines into the chunk.
                int CodePos = runningPoint.Line - 1;
                string line = string.Empty;
                try
                {
                    line = runningPoint.GetLines(CodePos, CodePos + 1);
                }
                catch { }
                // Lines holding "///", "'''", "<" or "[" are taken as comment or attribute lines
                // belonging to the element and moved into its chunk, one line at a time upward.
                while (line.Contains("///") || line.Contains("'''") || line.Contains("<") || line.Contains("["))
                {                             
                    codeRange = codeRange.Insert(0, line + "\r\n");
                    LastLine = CodePos;
                    CodePos--;
                    try
                    {
                        line = runningPoint.GetLines(CodePos, CodePos + 1);
                    }
                    catch
                    {
                        break;
                    }
                }
                // Prepending keeps the buffer in file order, because this chunk lies above
                // everything already in it.
                sBuilder.Insert(0, codeRange);
                // The attribute, or else a plain line break, is prepended first, and the summary
                // comment after it, so the comment ends up above the attribute in the output.
                if (docPrefs.StoreAsAttribute && ci.Description != null)
                {
                    sBuilder.Insert(0, "\r\n" + GetCodeAttribute(docPrefs.AttributeName, ci.Description, codeLanguage));
                }
                else
                {
                    sBuilder.Insert(0, "\r\n");
                }
                if (docPrefs.StoreAsSummaryComment && ci.Description != null)
                {
                    sBuilder.Insert(0, "\r\n" + GetCodeComment(ci.Description, codeLanguage));
                }
                progress++;
                // The status bar is updated every 100 inserts, on the second half of the scale set
                // while parsing.
                if (progress % 100 == 0)
                {
                    status.SetProgress(true, status.Text, progressSteps + progress, progressSteps*2);
                }
            }
            string restOfCode = string.Empty; 
            try
            {
                // Everything above the topmost handled element is copied unchanged; runningPoint
                // is null here only if there were no inserts.
                restOfCode = runningPoint.GetLines(1, LastLine);
            }
            catch { }
            sBuilder.Insert(0, restOfCode);
            if (runningPoint != null)
            {
                // Replaces from the start of the document to the end offset captured earlier, with
                // autoformat, so the whole file changes in one edit.
                runningPoint.StartOfDocument();
                runningPoint.ReplaceText(CharOffset, sBuilder.ToString(), (int)vsEPReplaceTextOptions.vsEPReplaceTextAutoformat);
            }
        }

        /// <summary>
        /// Builds one attribute line holding the description as a string literal in the project's
        /// language.
        /// </summary>
        private static string GetCodeAttribute(string attributeName, string text, string codeLanguage)
        {
            string att = null;
            if (codeLanguage == CodeLanguage.codeLanguageVB)
            {
                // VB doubles quotes and joins lines with vbCrLf, and the trailing " _" continues
                // the line onto the element: 'a "b"' becomes <Attr("a ""b""")> _.
                att = "<" + attributeName + "(\"" + text.Replace("\"", "\"\"").Replace("\r\n", "\" + vbCrLf + \"") + "\")> _\r\n";
            }
            else
            {
                // In C#, backslashes and quotes are escaped and CRLF is written as the escape \r\n
                // inside the literal.
                att = "[" + attributeName + "(\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r\n", "\\r\\n") + "\")]\r\n";
            }
            return att;
        }

        /// <summary>
        /// Builds a summary doc comment; multi-line text gets the comment prefix on each continued
        /// line.
        /// </summary>
        private static string GetCodeComment(string text, string codeLanguage)
        {
            string com = null;
            if (codeLanguage == CodeLanguage.codeLanguageVB)
            {
                // Each line of the description gets the comment prefix. For example "a\r\nb"
                // becomes '''<doc><summary>a, then '''b</summary></doc>.
                com = "'''<doc><summary>" + text.Replace("\r\n", "\r\n'''") + "</summary></doc>";
            }
            else
            {
                com = "///<doc><summary>" + text.Replace("\r\n", "\r\n///") + "</summary></doc>";
            }
            return com;
        }

        public static void UpdateEDMXDocumentation(DTE2 applicationObject, Document document)
        {
            
            // EDMX entry point; it follows the DBML flow but edits the EDMX XML directly and
            // regenerates code afterwards.
            OutputWindowPane outputPane = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio EDMX Tools Documentation #" + _edmxDocumentationCount.ToString());
            applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
            outputPane.Activate();
            _edmxDocumentationCount++;
            StatusBar status = applicationObject.StatusBar;
            try
            {
                // As with DBML, only the extension is checked, case-insensitively.
                if (!document.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                {
                    outputPane.OutputString("The active document is not a ADO.NET Entity Data Model document.\r\n");
                    return;
                }
                if (document.ReadOnly)
                {
                    outputPane.OutputString("The active document is readonly.\r\n");
                    return;
                }
                ProjectItem projItm = document.ProjectItem;
                string projectDirectory = VSProject.GetProjectPath(projItm);
                status.Text = "Saving the Entity Data Model designer diagram...";
                string edmxFile = document.FullName;
                // Saving first matters here because the EDMX is loaded from disk and later
                // overwritten.
                if (!document.Saved)
                {
                    document.Save(edmxFile);
                }
                status.Text = "Parsing EDMX file...";
                XmlDocument doc = new XmlDocument();
                doc.Load(edmxFile);
                EDMXVersionEnum schemaVersion = EDMXVersionEnum.Unknown;
                // Sets up the edmx, edm, ssdl and map prefixes for the detected schema version; an
                // extra prefix is added for the tool's own namespace.
                XmlNamespaceManager nsm = EDMXUtils.GetNamespaceManager(doc, out schemaVersion);
                nsm.AddNamespace("garbelio", "http://schemas.example/edmxtools");
                status.Text = "Connecting to the database...";

                DocumentationPreferences prefs = DocumentationPreferences.GetPreferences(edmxFile);
                DocumentationSettings settings = new DocumentationSettings();
                settings.IsEDMX = true;
                settings.DocumentationPreferences = prefs;
                Application.UseWaitCursor = false;
                DialogResult userAction = settings.ShowDialog();
                Application.UseWaitCursor = true;
                if (userAction == System.Windows.Forms.DialogResult.OK)
                {
                    // The conceptual EntityContainer name is used as the connection string name in
                    // the project config file.
                    string dataContextName = ((XmlElement)doc.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer", nsm)).GetAttribute("Name");
                    bool connStrUpdated = false;
                    string dbmlConnString = prefs.ConnectString;
                    DBServerVersion dbVersion = DBServerVersion.Unknown;
                    // Falls back to the config file when the preferences hold no connection
                    // string.
                    if (dbmlConnString == null || dbmlConnString.Length == 0)
                    {
                        dbmlConnString = new ProjectConfigFile(applicationObject, projItm.ContainingProject).GetConnectionString(dataContextName);
                    }
                    // If the config has no entry either, a placeholder with bracketed fields is
                    // used and goes through validation like any other string.
                    if (dbmlConnString == null || dbmlConnString.Length == 0)
                    {
                        dbmlConnString = "Data Source=(local);Initial Catalog=[db];User ID=[user];Password=[password];";
                    }
                    string newConnString = null;
                    // A failed validation ends the run before the designer is closed or the file
                    // is changed.
                    if (!DBTools.ValidateConnectString(ref dbmlConnString, out newConnString, out connStrUpdated, out dbVersion, projectDirectory, applicationObject))
                    {
                        outputPane.OutputString("Unable to connect to the database; can not update the Entity Data Model documentation from the database.\r\n");
                        return;
                    }
                    // Unlike the DBML path, the out parameter newConnString is what gets stored in
                    // the preferences.
                    prefs.ConnectString = newConnString;
                    prefs.DBServerVersion = (int)dbVersion;
                    
                    if (connStrUpdated)
                    {
                        prefs.PersistConnectString = true;
                    }

                    // The document was saved above if it had changes, so closing without saving
                    // loses nothing; this lets the XML be written back to the same path.
                    document.Close(vsSaveChanges.vsSaveChangesNo);
                    bool success = true;
                    if (success)
                    {
                        status.Text = "Updating documentation...";
                        UpdateEDMXDocumentation(applicationObject, doc, nsm, outputPane, status, projItm, prefs);
                        // The modified XML is written over the EDMX file before the designer is
                        // reopened.
                        doc.Save(edmxFile);
                    }
                    if (success && prefs.SavePreferences)
                    {
                        prefs.Save(projItm);
                    }
                    // Reopening the designer gives a window whose project item can run its custom
                    // tool to regenerate code from the updated model.
                    Window designerWindow = VSProject.OpenFile(applicationObject, projItm, edmxFile);
                    try
                    {
                        // RunCustomTool needs the VSLangProj project item behind the window's
                        // ProjectItem.
                        VSLangProj.VSProjectItem vsProjItem = (VSLangProj.VSProjectItem)designerWindow.ProjectItem.Object;
                        vsProjItem.RunCustomTool();
                    }
                    catch (Exception ex)
                    {
                        // If regeneration fails, saving the designer document is tried, and the
                        // error is reported only when that save fails too.
                        try
                        {
                            designerWindow.Document.Save(edmxFile);
                        }
                        catch
                        {
                            outputPane.OutputString("Code [re]-generation failed. " + ex.Message);
                        }
                    }
                }
                else
                {
                    outputPane.OutputString("Updating of the documentation was cancelled by the user.\r\n");
                    return;
                }
            }
            catch (Exception ex)
            {
                outputPane.OutputString("Updating documentation failed due to exception: " + ex.ToString() + "\r\n");
            }
            finally
            {
                status.Text = "";
                applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
                if (outputPane != null) outputPane.Activate();
                Application.UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Fills documentation in the conceptual model from the store tables behind each entity
        /// set. For every EntitySet it walks the mapping fragments, writes column descriptions onto
        /// the mapped conceptual properties and joins the table descriptions into the entity
        /// description.
        /// </summary>
        public static void UpdateEDMXDocumentation(DTE2 applicationObject, XmlDocument edmxFile, XmlNamespaceManager nsm, OutputWindowPane output, StatusBar status, ProjectItem projItm, DocumentationPreferences docPrefs)
        {
            try
            {
                output.OutputString("Updating documentation...\r\n");
                Dictionary<string, DocumentationBase> doc = new Dictionary<string, DocumentationBase>();

                // The namespace bound to "store" is used for store-namespaced attributes on SSDL
                // entity sets, used when the plain attributes are empty.
                string tableSchemaNamespace = nsm.LookupNamespace("store");

                foreach (XmlElement es in edmxFile.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:EntitySet", nsm))
                {
                    string esName = es.GetAttribute("Name");
                    string entityDescription = "";
                    string eType = es.GetAttribute("EntityType");
                    // Removes the namespace from the entity type name: "Model.Customer" becomes
                    // "Customer".
                    eType = eType.Substring(eType.LastIndexOf(".")+1);
                    XmlElement entity = (XmlElement)edmxFile.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityType[@Name='" + eType + "']", nsm);

                    // One entity set can map to several store tables, one MappingFragment each, so
                    // descriptions are gathered per fragment.
                    foreach (XmlElement ems in edmxFile.DocumentElement.SelectNodes("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping[@Name='" + esName + "']/map:EntityTypeMapping/map:MappingFragment", nsm))
                    {
                        string ses = ems.GetAttribute("StoreEntitySet");
                        // Resolves the fragment's StoreEntitySet name to its SSDL EntitySet
                        // element.
                        XmlElement ses2 = (XmlElement)edmxFile.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityContainer/ssdl:EntitySet[@Name='" + ses + "']", nsm);
                        string tSchema = ses2.GetAttribute("Schema");
                        // The schema comes from the Schema attribute, or from the store-namespaced
                        // Schema attribute when that is empty.
                        if (string.IsNullOrEmpty(tSchema))
                            tSchema = ses2.GetAttribute("Schema", tableSchemaNamespace);
                        // The table name is taken the same way, from Table or else from the
                        // store-namespaced Name attribute.
                        string tName = ses2.GetAttribute("Table");
                        if (string.IsNullOrEmpty(tName))
                            tName = ses2.GetAttribute("Name", tableSchemaNamespace);
                        string eName = ses2.GetAttribute("EntityType"); 
                        // The SSDL Schema element's Namespace is needed to strip the prefix from
                        // EntityType in the fallback below.
                        string nspace = ((XmlElement)ses2.ParentNode.ParentNode).GetAttribute("Namespace");
                        // With Schema "dbo" and no table name, Namespace "Model.Store" and
                        // EntityType "Model.Store.Customers" give "dbo.Customers".
                        string tableName = tSchema + "." + (!string.IsNullOrEmpty(tName) ? tName : eName.Substring(nspace.Length + 1));
                        DocumentationBase parentDoc = null;
                        // Caches DocumentationBase by schema-qualified table name, so a table used
                        // by several fragments is looked up once.
                        if (doc.Keys.Contains(tableName))
                        {
                            parentDoc = doc[tableName];
                        }
                        else
                        {
                            parentDoc = new DocumentationBase(tableName, docPrefs);
                            doc.Add(parentDoc.TableName, parentDoc);
                        }

                        // Each ScalarProperty links a conceptual property Name to a store
                        // ColumnName; the column's description goes on the property of that name.
                        foreach (XmlElement sp in ems.SelectNodes("map:ScalarProperty", nsm))
                        {
                            XmlElement property2 = (XmlElement)entity.SelectSingleNode("edm:Property[@Name='" + sp.GetAttribute("Name") + "']", nsm);
                            /* if the column is directly part of the entity being updated */
                            if (property2 != null)
                            {
                                string columnDescription = parentDoc.GetColumnDescription(sp.GetAttribute("ColumnName"));
                                SetEDMDocumentation(property2, columnDescription, nsm);
                            }
                        }
                        // Descriptions of several mapped tables are appended with no separator
                        // between them.
                        string tableDescription = parentDoc.GetTableDescription();
                        if (tableDescription != null && tableDescription.Length > 0)
                        {
                            entityDescription += tableDescription;
                        }
                    }
                    /* no a normal case, but possible (there is no db mapping) */
                    SetEDMDocumentation(es, entityDescription, nsm);
                    // The same text goes on the EntityType; an empty text removes any existing
                    // Documentation from both elements.
                    SetEDMDocumentation(entity, entityDescription, nsm);
                }
                status.SetProgress(false, "", 0, 0);
                output.OutputString("Completed updating documentation...\r\n");
            }
            catch (Exception ex)
            {
                output.OutputString("Updating documentation failed. " + ex.ToString());
            }
        }

        private static void SetEDMDocumentation(XmlElement parentElement, string documentationText, XmlNamespaceManager nsm)
        {
            // New Documentation and Summary elements are created in the edm namespace of the
            // loaded file so they match its schema version.
            string edmNS = nsm.LookupNamespace("edm");
            XmlElement docNode = (XmlElement)parentElement.SelectSingleNode("edm:Documentation", nsm);
            // A null or empty text removes an existing Documentation element entirely, so stale
            // descriptions do not remain.
            if (docNode != null)
            {
                if (documentationText == null || documentationText.Length == 0)
                {
                    parentElement.RemoveChild(docNode);
                    return;
                }
            }
            // Nothing is added when there is no text and no Documentation element.
            if (documentationText != null && documentationText.Length > 0)
            {
                if (docNode == null)
                {
                    // A new Documentation element is placed before any existing children of the
                    // element.
                    docNode = parentElement.OwnerDocument.CreateElement("Documentation", edmNS);
                    if (parentElement.ChildNodes.Count == 0)
                    {
                        parentElement.AppendChild(docNode);
                    }
                    else
                    {
                        parentElement.InsertBefore(docNode, parentElement.ChildNodes[0]);
                    }
                }
                // An existing Summary is reused, so other children of Documentation stay in place.
                XmlElement summaryNode = (XmlElement)docNode.SelectSingleNode("edm:Summary", nsm);
                if (summaryNode == null)
                {
                    summaryNode = parentElement.OwnerDocument.CreateElement("Summary", edmNS);
                    docNode.AppendChild(summaryNode);
                }
                // Old Summary content is cleared first, so repeated runs replace the text instead
                // of adding to it.
                if (summaryNode.HasChildNodes)
                {
                    summaryNode.RemoveAll();
                }
                // The text is stored as a CDATA section, so characters such as "<" or "&" in
                // descriptions need no escaping.
                summaryNode.AppendChild(parentElement.OwnerDocument.CreateCDataSection(documentationText));
            }
        }
    }
}
