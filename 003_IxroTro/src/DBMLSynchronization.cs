/*
 * Brings a LINQ to SQL .dbml model in a Visual Studio project into line with a live database
 * schema, either by editing the model or by only reporting the differences and optionally
 * collecting DDL. SyncDBMLToDatabase is the entry point: it resolves and validates a connection
 * string, may show an options dialog, closes the designer, and then runs four stages in a fixed
 * order: new tables, table and column changes, foreign keys, and stored procedures. Every stage
 * edits one shared XmlDocument through one XmlNamespaceManager that maps the prefix "dbml", and
 * returns false when the user cancels, which skips the later stages and the save. After the stages
 * the model and diagram layout are saved, the designer is reopened, code is regenerated, and
 * extended-property classes and documentation can be refreshed. When DDL output is requested, a
 * ModelToDDL receives a request for each difference met in compare mode, and the resulting DDL
 * file is opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using VSLangProj;
using System.Xml;
using System.IO;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using BrinoTia;
using StatusBar = EnvDTE.StatusBar;

namespace IxroTro {
    /// <summary>
    /// Stateless apart from _syncCount and the static NameTools.ExternalNameToolName set during a
    /// run; everything else a stage needs is passed to it as parameters, so the private helpers can
    /// be called in any order as long as the XmlDocument and namespace manager belong together.
    /// </summary>
    internal static class DBMLSynchronization
    {
        /// <summary>
        /// Suffix for the output pane title. It starts at 1 and grows after each pane is created,
        /// so the first run in a session writes to pane "#1", the next to "#2", and the output of
        /// earlier runs stays visible.
        /// </summary>
        private static int _syncCount = 1;
        /// <summary>
        /// With compareOnly true, differences are reported and the model file and layout are not
        /// saved. With generateDDL true, a DDL builder is always created, the options dialog is
        /// skipped, and the file is reloaded from disk between stages. Any exception is caught and
        /// written to the output pane, and the finally block always restores the status bar, the
        /// cursor and the shared name-tool setting.
        /// </summary>
        public static void SyncDBMLToDatabase(DTE2 applicationObject, Document document, bool compareOnly, bool generateDDL) {
            // The wait cursor is switched off around every modal dialog in this flow and back on
            // afterwards. The finally block makes sure it ends up off, even after an early return.
            Application.UseWaitCursor = true;
            // Each run adds a new pane, so runs never mix their messages in one pane.
            OutputWindowPane output = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio DBML Tools Sync/Compare #" + _syncCount.ToString());
            applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
            output.Activate();
            _syncCount++;
            StatusBar status = applicationObject.StatusBar;
            string connectreason = "";
            try {
                // The extension check ignores case, so "Model.DBML" is accepted. The early return
                // still passes through the finally block.
                if (!document.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase)) {
                    output.OutputString("The active document is not a Linq-to-SQL class designer.\r\n");
                    return;
                }
                bool doUpdate = false;
                // The read-only prompt only appears when the model will be written. A compare-only
                // run goes ahead on a read-only file because it never saves the model. The
                // dialog's default button is No.
                if (document.ReadOnly && !compareOnly) {
                    Application.UseWaitCursor = false;
                    DialogResult res = MessageBox.Show("The active document is read-only. Do you want to update it anyway?", AddinSettings.Settings.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                    if (res == DialogResult.Yes) {
                        // The file is made writable before any edits. If the user answers No,
                        // doUpdate stays false and the method returns at the check below.
                        IOExtensions.MakeFileWriteable(document.FullName);
                        doUpdate = true;
                    } else {
                        output.OutputString("The active document is readonly.\r\n");
                    }
                    Application.UseWaitCursor = true;
                } else {
                    doUpdate = true;
                }

                // From here on, the document is known to be a .dbml file that may be written
                // unless compareOnly is set.
                if (!doUpdate) return;


                ProjectItem _projectItem = document.ProjectItem;
                // The project path is needed later by ValidateConnectString, both times it is
                // called.
                string projectpath = VSProject.GetProjectPath(_projectItem);

                status.Text = "Saving Linq-to-SQL designer diagram...";

                string dbmlFileName = document.FullName;
                // Unsaved designer edits are written first, so that the XML loaded next contains
                // them and nothing in the designer is lost when it is closed later.
                if (!document.Saved) {
                    document.Save(dbmlFileName);
                }

                status.Text = "Parsing DBML file...";
                XmlNamespaceManager nsm = null;
                // The namespace manager returned here must go with this XmlDocument to every
                // "dbml:" XPath query in this class. It is replaced whenever the file is reloaded.
                XmlDocument dbmlFile = DBMLFile.LoadDBMLFile(dbmlFileName, out nsm);
                // GetAttribute returns an empty string when the attribute is absent. In that case
                // the project's default namespace is used instead.
                string dctxNamespace = dbmlFile.DocumentElement.GetAttribute("ContextNamespace");
                if (dctxNamespace == null || dctxNamespace.Length == 0) {
                    dctxNamespace = SchemaDocumentation.GetDefaultNamespace(_projectItem.ContainingProject.CodeModel);
                }
                // entityNamespace is used only as the namespace of the generated
                // extended-properties classes near the end of the run.
                string entityNamespace = dbmlFile.DocumentElement.GetAttribute("EntityNamespace");
                if (entityNamespace == null || entityNamespace.Length == 0) {
                    entityNamespace = SchemaDocumentation.GetDefaultNamespace(_projectItem.ContainingProject.CodeModel);
                }
                // The DataContext class name is needed to look up the diagram layout. If it is
                // missing, the thrown exception is caught by the outer handler, which also writes
                // it to the output pane.
                string className = dbmlFile.DocumentElement.GetAttribute("Class");
                if (className == null || className.Length == 0) {
                    output.OutputString("Invalid DataContext name in the DBML file. Can not continue.\r\n");
                    throw new InvalidOperationException();
                }


                // Layout, naming, sync and documentation preferences are all loaded per .dbml
                // file. The sync and naming preferences can be replaced by the options dialog
                // below.
                DBMLLayout diagramLayout = DBMLLayout.GetLayout(dbmlFileName, className);
                NamePreferences namePreferences = NamePreferences.GetPreferences(dbmlFileName);
                SyncPreferences preferences = SyncPreferences.GetPreferences(dbmlFileName);
                DocumentationPreferences docPreferences = DocumentationPreferences.GetPreferences(dbmlFileName);


                status.Text = "Connecting to the database...";

                bool writePassToFile = false;
                string connectString = null;
                DBServerVersion dbServerVersion = DBServerVersion.Unknown;
                // Connection string precedence: a string stored in the sync preferences wins.
                // Otherwise the dbml Connection element decides: with no element a template
                // default is used, in AppSettings mode the string is read from the project
                // configuration, and in any other mode the inline ConnectionString attribute is
                // taken.
                if (preferences.ConnectString != null && preferences.ConnectString.Length > 0) {
                    connectString = preferences.ConnectString;
                } else {
                    XmlElement connectionElement = (XmlElement)dbmlFile.DocumentElement.SelectSingleNode("dbml:Connection", nsm);
                    if (connectionElement == null) {
                        connectString = "Data Source=(local);Initial Catalog=[database];Integrated Security=true;";
                    } else if (connectionElement.GetAttribute("Mode") == "AppSettings") {
                        // The settings key joins two attributes with a dot; for example
                        // SettingsObjectName "Settings" and SettingsPropertyName "MainConnection"
                        // give "Settings.MainConnection", which ProjectConfigFile looks up.
                        string configSetting = connectionElement.GetAttribute("SettingsObjectName") + "." + connectionElement.GetAttribute("SettingsPropertyName");
                        ProjectConfigFile pcHandler = new ProjectConfigFile(applicationObject, _projectItem.ContainingProject);
                        connectString = pcHandler.GetConnectionString(configSetting);
                    } else {
                        connectString = connectionElement.GetAttribute("ConnectionString");
                    }
                }

                string persistableString = null;
                // ValidateConnectString can rewrite connectString through ref. It also returns a
                // form of the string to persist, whether the password should be written to the
                // file, and the server version. If it fails, the run stops before anything has
                // been changed.
                if (!DBTools.ValidateConnectString(ref connectString, out persistableString, out writePassToFile, out dbServerVersion, projectpath, applicationObject)) {
                    output.OutputString("Unable to connect to the database; can not update the Linq-to-SQL classes from the database.\r\n");
                    return;
                }
                // The documentation preferences take the validated string and the server version
                // stored as an int, for the documentation update at the end.
                docPreferences.ConnectString = connectString;
                docPreferences.DBServerVersion = (int)dbServerVersion;

                // This only writes something when writePassToFile came back true; see
                // PersistConnectString.
                PersistConnectString(nsm, dbmlFile, preferences, docPreferences, writePassToFile, connectString, persistableString);
                if (!compareOnly) {
                    connectreason = "Updating Linq-to-SQL classes from database schema...";
                } else {
                    connectreason = "Comparing Linq-to-SQL classes to the database schema...";
                }
                output.OutputString(connectreason + "\r\n");
                status.Text = connectreason;
                output.Activate();
                bool cancelled = false;

                // The options dialog is skipped when the preferences suppress it or when DDL
                // generation was requested by the caller. The dialog gets the current preference
                // objects, the XML and the connection details, and may hand back changed ones.
                if (!preferences.SuppressDialog && !generateDDL) {
                    SyncOptions syncOptions = new SyncOptions();
                    syncOptions.Preferences = preferences;
                    syncOptions.NamePreferences = namePreferences;
                    syncOptions.DocumentationPreferences = docPreferences;
                    syncOptions.DBMLFile = dbmlFile;
                    syncOptions.NameSpaceManager = nsm;
                    syncOptions.DTE = applicationObject;

                    syncOptions.PersistConnectString = writePassToFile;
                    syncOptions.ConnectString = connectString;
                    syncOptions.DBServerVersion = dbServerVersion;

                    Application.UseWaitCursor = false;
                    if (syncOptions.ShowDialog() == DialogResult.Cancel) {
                        cancelled = true;
                        output.OutputString("The operation was cancelled by the user.\r\n");
                    } else {
                        // After OK, the connection string, persist flag and both preference
                        // objects are taken from the dialog. The documentation preferences keep
                        // the object passed in.
                        connectString = syncOptions.ConnectString;
                        writePassToFile = syncOptions.PersistConnectString;
                        preferences = syncOptions.Preferences;
                        namePreferences = syncOptions.NamePreferences;
                        bool databaseChanged = false;
                        // The third out argument goes into databaseChanged, so the user's persist
                        // choice in writePassToFile is kept. Revalidation happens only when
                        // persisting, and it refreshes persistableString before it is written.
                        if (writePassToFile && DBTools.ValidateConnectString(ref connectString, out persistableString, out databaseChanged, out dbServerVersion, projectpath, applicationObject)) {
                            PersistConnectString(nsm, dbmlFile, preferences, docPreferences, writePassToFile, connectString, persistableString);
                        }
                    }
                    Application.UseWaitCursor = true;
                }

                // NameTools.ExternalNameToolName is static and shared by every naming call in this
                // run. The finally block sets it back to null so it does not carry over into the
                // next run.
                if (namePreferences.UseExternalNameTool) {
                    NameTools.ExternalNameToolName = namePreferences.ExternalNameTool;
                }

                // A single handler is shared by all stages. It records and looks up schema names
                // for tables and functions whose names in the model carry no schema, and in
                // schema-less mode it is saved as a separate file at the end.
                DBMLSchemaLessHandler schemaLessHandler = new DBMLSchemaLessHandler(preferences, namePreferences, dbmlFileName, dbmlFile, nsm);

                status.Text = "Closing the dbml designer...";
                // The designer is closed before the XML is edited and saved directly, and it is
                // reopened from disk after the stages. Unsaved designer changes would be saved
                // here.
                document.Close(document.Saved ? vsSaveChanges.vsSaveChangesNo : vsSaveChanges.vsSaveChangesYes);

                ModelToDDL dbmlToDDL = null;

                // DDL generation needs every table to have a Name and every column a Name and
                // DbType. ValidateDBAttributes fills in missing ones, and the file is saved only
                // if something changed and validation succeeded, so a later reload sees the
                // filled-in values.
                if (preferences.GenerateDDL || generateDDL) {
                    dbmlToDDL = new ModelToDDL();
                    bool hasChanged = false;

                    // If validation fails, cancelled becomes true and every sync stage below is
                    // skipped.
                    cancelled = !ValidateDBAttributes(dbmlFile, nsm, output, status, out hasChanged);

                    if (hasChanged) {
                        if (!cancelled) {
                            dbmlFile.Save(dbmlFileName);
                        }
                    }
                }

                if (!cancelled) {
                    // NewViews is a nullable flag, and .Value needs it to be set at this point.
                    if (preferences.NewTables || preferences.NewViews.Value) {
                        status.Text = "Detecting new tables...";
                        // cancelled is false here, so the result is just the negation of the
                        // stage's return value, which is false only when the user cancels its
                        // table dialog.
                        cancelled = cancelled || !SyncNewTables(dbmlFile, schemaLessHandler, connectString, dbServerVersion, nsm, output, status, preferences, compareOnly, namePreferences, diagramLayout, dbmlToDDL);
                    }
                }

                // In DDL mode the file is reloaded, so the next stage works on the model as saved
                // on disk and not on the in-memory additions made by the new-tables stage.
                if (generateDDL) {
                    dbmlFile = DBMLFile.LoadDBMLFile(dbmlFileName, out nsm);
                }
                if (!cancelled) {
                    // The table and column stage runs if any of its six preference switches is on,
                    // including removing model tables whose database table is gone.
                    if (preferences.DroppedTables || preferences.DroppedViews.Value || preferences.NewColumns || preferences.DroppedColumns || preferences.ModifiedColumns || preferences.PrimaryKeyChanges) {
                        status.Text = "Detecting table and column changes.";
                        cancelled = cancelled || !SyncTableColumns(dbmlFile, schemaLessHandler, connectString, dbServerVersion, nsm, output, status, preferences, compareOnly, namePreferences, diagramLayout, dbmlToDDL);
                    }
                }

                // The file is reloaded again for the same reason, dropping the column edits made
                // in memory before the foreign-key stage runs.
                if (generateDDL) {
                    dbmlFile = DBMLFile.LoadDBMLFile(dbmlFileName, out nsm);
                }

                if (!cancelled) {
                    if (preferences.NewForeignKeys || preferences.DroppedForeignKeys) {
                        status.Text = "Detecting foreign key changes.";
                        cancelled = cancelled || !SyncForeignKeys(
                            dbmlFile, schemaLessHandler, connectString, dbServerVersion, nsm, output, status, preferences, compareOnly, namePreferences, diagramLayout, dbmlToDDL);
                    }
                }
                // Every DropPK request issued by the earlier stages is paired here with an AddPK
                // built from the model's current primary-key columns. Since this runs after the
                // column and foreign-key stages, it sees their results.
                if (!cancelled && dbmlToDDL != null)
                    AddDDLPKs(dbmlFile, nsm, dbmlToDDL.GetTablesWithDroppedPK(), dbmlToDDL);
                if (!cancelled) {
                    // The stored-procedure stage runs without a reload, and its DDL builder
                    // argument is passed on but not used for any DDL request.
                    if (preferences.NewStoredProcedures || preferences.DroppedStoredProcedures || preferences.ChangedStoredProcedures) {
                        status.Text = "Detecting stored procedure and function changes.";
                        cancelled = cancelled || !SyncStoredProcs(
                            dbmlFile, schemaLessHandler, connectString, dbServerVersion, nsm, output, status, preferences, compareOnly, namePreferences, dbmlToDDL);
                    }
                }
                // Nothing is saved after a cancel. In compare mode the changes made in memory are
                // discarded, while the sync and naming preferences can still be saved when their
                // SavePreferences flags are set.
                if (!cancelled) {
                    status.Text = "Saving changes...";
                    if (!compareOnly) {
                        dbmlFile.Save(dbmlFileName);
                        diagramLayout.Save();
                    }
                    if (preferences.SavePreferences) {
                        preferences.Save(_projectItem);
                    }
                    if (namePreferences.SavePreferences) {
                        namePreferences.Save(_projectItem);
                    }
                    // In schema-less mode the handler writes its file and it is nested under the
                    // .dbml item. In other modes, nested items ending in ".schemaInfo" are
                    // removed, and any failure to remove one is ignored.
                    if (preferences.SchemaLessMode && schemaLessHandler != null) {
                        string newfile = schemaLessHandler.Save();
                        if (_projectItem != null && _projectItem.ProjectItems != null) {
                            VSProject.AddRelatedFile(_projectItem, newfile);
                        }
                    } else {
                        if (_projectItem != null && _projectItem.ProjectItems != null) {
                            foreach (ProjectItem projItem in _projectItem.ProjectItems) {
                                if (projItem.Name.EndsWith(".schemaInfo", StringComparison.InvariantCultureIgnoreCase)) {
                                    try {
                                        projItem.Remove();
                                    } catch {
                                    };
                                }
                            }
                        }
                    }
                }

                status.Text = "Opening designer...";
                // The designer is reopened even after a cancel or in compare mode, so the user
                // gets back the document that was closed above.
                Window dbmlWin = VSProject.OpenFile(applicationObject, _projectItem, dbmlFileName);
                if (!cancelled && !compareOnly) {
                    status.Text = "Re-generating classes...";
                    // Regeneration runs the item's custom tool. If that throws, saving the
                    // reopened document is tried instead, and the failure message, which carries
                    // the first exception's text, is shown only if that save also fails.
                    try {
                        VSProjectItem vspi = (VSProjectItem)dbmlWin.ProjectItem.Object;
                        vspi.RunCustomTool();
                    } catch (Exception ex) {
                        try {
                            dbmlWin.Document.Save(dbmlFileName);
                        } catch {
                            output.OutputString("Code [re]-generation failed. " + ex.Message);
                        };
                    }
                    // The nested file name adds to the full .dbml path; for example, if the
                    // language extension is ".cs", "C:\p\Model.dbml" becomes
                    // "C:\p\Model.dbml.extendedProperties.cs", and that ending also picks C#
                    // generation in UpdateExtendedProperties.
                    if (preferences.CreateNestedEPClasses) {
                        string nestedFile = dbmlFileName + ".extendedProperties" + CodeLanguage.GetLanguageExtension(_projectItem.ContainingProject.CodeModel.Language);
                        UpdateExtendedProperties(ref dbmlFile, nestedFile, entityNamespace, connectString, dbServerVersion, nsm, output, status, preferences, namePreferences);
                        VSProject.AddRelatedFile(_projectItem.ContainingProject, nestedFile);
                    }
                    // Documentation is refreshed from the XmlDocument held in memory, which after
                    // the save above matches the file on disk.
                    if (preferences.UpdateDocumentation) {
                        status.Text = "Updating documentation...";
                        SchemaDocumentation.UpdateDBMLDocumentation(applicationObject, dbmlFile, nsm, output, status, _projectItem, docPreferences);
                        if (docPreferences.SavePreferences) {
                            docPreferences.Save(_projectItem);
                        }
                    }
                }
                if (!compareOnly) {
                    output.OutputString("Completed updating the Linq-to-SQL classes from the database.\r\n\r\n" +
                        "  ** Tip: Right click on the designer surface and choose 'Layout Diagram' to auto-layout the diagram.\r\n");
                } else {
                    // In compare mode with a DDL builder, SaveDDL writes the collected DDL next to
                    // the model and returns its path, which is then opened and brought to the
                    // front in the primary view.
                    if (!cancelled && dbmlToDDL != null) {
                        string totalDDL = dbmlToDDL.SaveDDL(dbmlFileName);
                        Window win = applicationObject.OpenFile(EnvDTE.Constants.vsViewKindPrimary, totalDDL);
                        win.Activate();
                        win.Visible = true;
                    }
                    output.OutputString("Completed comparing the Linq-to-SQL classes to the database.\r\n");
                }
            } catch (Exception masterEx) {
                // Exceptions from every stage end up here. The stage methods wrap them with
                // context messages, so ToString shows the outer description followed by the
                // original inner exception.
                output.OutputString("Refreshing entity members failed due to exception: " + masterEx.ToString() + "\r\n");
            } finally {
                // This cleanup runs after normal completion, early returns and exceptions: it
                // clears the status text and progress bar, focuses the output pane, clears the
                // shared name tool and turns off the wait cursor.
                status.Text = "";
                StatusBarExt.SetProgress(status, false, "", 0, 0);
                applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
                if (output != null) output.Activate();
                NameTools.ExternalNameToolName = null;
                Application.UseWaitCursor = false;
            }

        }

        /// <summary>
        /// Does nothing unless persistConnectString is true. Then the dbml Connection element, if
        /// there is one, gets the persistable form of the string, while the sync preferences keep
        /// the validated string, and both preference objects are marked to persist it.
        /// </summary>
        private static void PersistConnectString(XmlNamespaceManager nsm, XmlDocument dbmlFile, SyncPreferences preferences, DocumentationPreferences docPrefs, bool persistConnectString, string connectString, string persistableConnectString) {
            if (persistConnectString) {
                XmlElement connectionElement = (XmlElement)dbmlFile.DocumentElement.SelectSingleNode("dbml:Connection", nsm);
                if (connectionElement != null) {
                    connectionElement.SetAttribute("ConnectionString", persistableConnectString);
                }
                preferences.ConnectString = connectString;
                preferences.PersistConnectString = true;
                docPrefs.PersistConnectString = true;
            }
        }

        /// <summary>
        /// Fills in what DDL generation needs and reports each change to the output pane. A Table
        /// without a Name gets "dbo." plus the escaped type name, so type "Customer" gives "dbo." +
        /// EscapeName("Customer"). A Column without a Name gets its escaped Member, and one without
        /// a DbType gets a type derived from its CLR Type and CanBeNull. Any exception, such as a
        /// Table with no Type child, is reported and returns false, which the caller treats as a
        /// cancel.
        /// </summary>
        private static bool ValidateDBAttributes(XmlDocument dbmlFile, XmlNamespaceManager nsm, OutputWindowPane output, StatusBar status, out bool hasChanged) {
            hasChanged = false;
            try {
                foreach (XmlElement table in dbmlFile.DocumentElement.SelectNodes("dbml:Table", nsm)) {
                    string tableName = table.GetAttribute("Name");
                    string typeName = ((XmlElement)table.SelectSingleNode("dbml:Type", nsm)).GetAttribute("Name");
                    if (string.IsNullOrEmpty(tableName)) {
                        tableName = "dbo." + NameTools.EscapeName(typeName);
                        output.OutputString("Table name for class " + typeName + " set to " + tableName + "\r\n");
                        table.SetAttribute("Name", tableName.ToString());
                        hasChanged = true;
                    }
                    // The descendant axis also picks up columns of inherited subtypes nested under
                    // the Type element.
                    foreach (XmlElement column in table.SelectNodes(".//dbml:Column", nsm)) {
                        string columnName = column.GetAttribute("Name");
                        string colMemberName = column.GetAttribute("Member");
                        string colDbType = column.GetAttribute("DbType");

                        if (string.IsNullOrEmpty(columnName)) {
                            columnName = NameTools.EscapeName(colMemberName);
                            output.OutputString("Column name for " + typeName + "." + colMemberName + " set to " + columnName + "\r\n");
                            column.SetAttribute("Name", columnName);
                            hasChanged = true;
                        }
                        if (string.IsNullOrEmpty(colDbType)) {
                            // CanBeNull is compared to "true" ignoring case. A missing attribute
                            // compares as false, so the column is treated as not nullable when its
                            // database type is derived.
                            colDbType = DBTools.DBTypeFromCLRType(column.GetAttribute("Type"), column.GetAttribute("CanBeNull").Equals("true", StringComparison.InvariantCultureIgnoreCase));
                            output.OutputString("Column data type for " + typeName + "." + colMemberName + ", set to " + colDbType + "\r\n");
                            column.SetAttribute("DbType", colDbType);
                            hasChanged = true;
                        }
                    }
                }
                return true;
            } catch (Exception x) {
                output.OutputString("DBML validation failed. " + x.ToString() + "\r\n");
                return false;
            }
        }

        /// <summary>
        /// Reads the database procedures once and passes the same list to three steps in order:
        /// remove model functions whose procedure is gone, add new ones, then update changed
        /// signatures. The procedures added in step 2 are handed to step 3 so they are not checked
        /// again. It returns false only if the user cancels the new-procedure dialog, and wraps any
        /// other exception with a stage message.
        /// </summary>
        private static bool SyncStoredProcs(XmlDocument dbmlFile, DBMLSchemaLessHandler schemaLessHandler, string connectString, DBServerVersion dbServerVersion, XmlNamespaceManager nsm, OutputWindowPane output, StatusBar status, SyncPreferences preferences, bool compareOnly, NamePreferences namePreferences, ModelToDDL dbmlToDDL) {
            try {
                List<DBProcedure> dbProcs = DBProcedure.GetProcedures(connectString, dbServerVersion);

                //Step 1 - Detect dropped procedures
                if (preferences.DroppedStoredProcedures) {
                    RemoveDroppedStoredProcs(dbProcs, dbmlFile, schemaLessHandler, connectString, dbServerVersion, nsm, output, status, preferences, compareOnly, namePreferences, dbmlToDDL);
                }

                //Step 2 - Handle new procedures
                List<DBProcedure> addedProcedures = null;
                if (preferences.NewStoredProcedures) {
                    bool cancelled = false;
                    addedProcedures = AddNewStoredProcs(dbProcs, dbmlFile, schemaLessHandler, connectString, dbServerVersion, nsm, output, status, preferences, compareOnly, namePreferences, dbmlToDDL, out cancelled);
                    if (cancelled) {
                        return false;
                    }
                }

                //Step 3 - Detect changed sprocs
                if (preferences.ChangedStoredProcedures) {
                    UpdateChangedStoredProcs(dbProcs, addedProcedures, dbmlFile, schemaLessHandler, connectString, dbServerVersion, nsm, output, status, preferences, compareOnly, namePreferences, dbmlToDDL);
                }
                StatusBarExt.SetProgress(status, false, "", 0, 0);
                return true;
            } catch (Exception x) {
                throw new Exception("Updating stored procedures failed.", x);
            }
        }

        /// <summary>
        /// Checks each database procedure that was not just added for a changed signature against
        /// its dbml Function. In update mode the Function is rewritten through UpdateDBML and the
        /// change is reported. In compare mode the change is only reported. An error text returned
        /// by HasChanged is printed on its own.
        /// </summary>
        private static void UpdateChangedStoredProcs(List<DBProcedure> dbProcs, List<DBProcedure> newProcedures, XmlDocument dbmlFile, DBMLSchemaLessHandler schemaLessHandler, string connectString, DBServerVersion dbServerVersion,
            XmlNamespaceManager nsm, OutputWindowPane output, StatusBar status, SyncPreferences preferences, bool compareOnly, NamePreferences namePreferences, ModelToDDL dbmlToDDL) {
            try {
                int current = 0; int total = dbProcs.Count;
                status.Text = "Detecting new procedures/functions...";
                List<DBProcedure> changedProcedures = new List<DBProcedure>();
                // When step 2 did not run or added nothing, newProcedures is null and the
                // exclusion list is empty, so every database procedure is checked.
                string[] newProcedureNames = newProcedures != null ? newProcedures.Select(p => p.QualifiedName).ToArray() : new string[0];
                Func<DBProcedure, bool> cannotBeNew = p => !newProcedureNames.Contains(p.QualifiedName);

                foreach (DBProcedure proc in dbProcs.Where(cannotBeNew)) {
                    string fullName = proc.QualifiedName;
                    // The procedure ignore list is keyed by qualified name, while
                    // RemoveDroppedStoredProcs checks a separate function ignore list keyed by
                    // method name.
                    if (preferences.IgnoreStoredProcs.Contains(fullName)) {
                        if (preferences.VerboseOutput) {
                            output.OutputString("Ignoring stored procedure/function " + fullName + ". The procedure/function is on the ignore list.\r\n");
                        }
                    } else {
                        XmlElement dataContextMethod = null;
                        // In normal mode the Function element is found by the qualified procedure
                        // name. In schema-less mode it is found by the escaped bare procedure
                        // name, because Function names carry no schema there.
                        if (!preferences.SchemaLessMode) {
                            dataContextMethod = (XmlElement)dbmlFile.DocumentElement.SelectSingleNode("dbml:Function[@Name=" + NameTools.XSLTLiteral(fullName) + "]", nsm);
                        } else {
                            dataContextMethod = (XmlElement)dbmlFile.DocumentElement.SelectSingleNode("dbml:Function[@Name=" + NameTools.XSLTLiteral(NameTools.EscapeName(proc.ProcedureName)) + "]", nsm);
                        }
                        string oldSig = null;
                        string newSig = null;
                        string err = null;
                        // HasChanged also receives the Function element found above, which may be
                        // null, and returns the old and new signature texts for the message.
                        if (proc.HasChanged(dbmlFile, nsm, dataContextMethod, connectString, out oldSig, out newSig, out err)) {
                            if (!compareOnly) {
                                output.OutputString("The stored procedure/function " + fullName + " has changed signature from \r\n  " + oldSig + "\r\n  ...to...\r\n  " + newSig + "\r\n");
                                proc.UpdateDBML(dbmlFile, nsm, preferences.SchemaLessMode, namePreferences, dataContextMethod, connectString, output);
                                changedProcedures.Add(proc);
                            } else {
                                string reason = "The stored procedure/function " + fullName + " has changed signature from \r\n  " + oldSig + "\r\n  ...to...\r\n  " + newSig + "\r\n";
                                output.OutputString(reason + "\r\n");
                            }
                        } else if (err != null) {
                            output.OutputString("An error occured when checking the procedure/function " + fullName + " for changes.\r\n  " + err);
                        }
                    }
                    current++;
                    StatusBarExt.SetProgress(status, true, status.Text, current, total);
                }
            } catch (Exception x) {
                throw new Exception("Updating changed stored procedures failed.", x);
            }
        }
        /// <summary>
        /// Collects the database procedures that have no Function element in the model and are not
        /// ignored. In update mode the user picks which to add in a dialog, and the chosen ones are
        /// added to the model. In compare mode they are only reported, the list stays empty, and
        /// null is returned. A cancel sets cancelledByUser and returns null.
        /// </summary>
        private static List<DBProcedure> AddNewStoredProcs(List<DBProcedure> dbProcs, XmlDocument dbmlFile, DBMLSchemaLessHandler schemaLessHandler, string connectString, DBServerVersion dbServerVersion,
            XmlNamespaceManager nsm, OutputWindowPane output, StatusBar status, SyncPreferences preferences, bool compareOnly, NamePreferences namePreferences, ModelToDDL dbmlToDDL, out bool cancelledByUser) {
            cancelledByUser = false;
            try {
                int current = 0; int total = dbProcs.Count;
                status.Text = "Detecting new procedures/functions...";
                List<DBProcedure> newProcedures = new List<DBProcedure>();
                List<DBProcedure> addedProcedures = null;
                foreach (DBProcedure proc in dbProcs) {
                    string fullName = proc.QualifiedName;
                    if (preferences.IgnoreStoredProcs.Contains(fullName)) {
                        if (preferences.VerboseOutput) {
                            output.OutputString("Ignoring stored procedure/function " + fullName + ". The procedure/function is on the ignore list.\r\n");
                        }
                    } else {
                        XmlElement dataContextMethod = null;
                        if (!preferences.SchemaLessMode) {
                            dataContextMethod = (XmlElement)dbmlFile.DocumentElement.SelectSingleNode("dbml:Function[@Name=" + NameTools.XSLTLiteral(fullName) + "]", nsm);
                        } else {
                            dataContextMethod = (XmlElement)dbmlFile.DocumentElement.SelectSingleNode("dbml:Function[@Name=" + NameTools.XSLTLiteral(NameTools.EscapeName(proc.ProcedureName)) + "]", nsm);
                        }
                        // A procedure counts as new only when no Function element matches, using
                        // the same lookup rules as the changed-procedure check.
                        if (dataContextMethod == null) {
                            if (!compareOnly) {
                                output.OutputString("The stored procedure/function " + fullName + " is not defined in the model.\r\n");
                                newProcedures.Add(proc);
                            } else {
                                string reason = "The stored procedure/function " + fullName + " is not defined in the model.";
                                output.OutputString(reason + "\r\n");

                            }
                        }
                    }

                    current++;
                    StatusBarExt.SetProgress(status, true, status.Text, current, total);
                }
                if (newProcedures.Count > 0) {
                    StoredProcedureList spl = new StoredProcedureList();
                    spl.Preferences = preferences;
                    spl.Procedures = newProcedures;
                    Application.UseWaitCursor = false;
                    // The dialog starts with the new procedures and hands back the ones the user
                    // chose through spl.Procedures. Only those are added.
                    DialogResult result = spl.ShowDialog();
                    Application.UseWaitCursor = true;
                    if (result == DialogResult.Cancel) {
                        output.OutputString("The operation was cancelled by the user.\r\n");
                        cancelledByUser = true;
                        return null;
                    } else {
                        addedProcedures = spl.Procedures;
                        foreach (DBProcedure proc in addedProcedures) {
                            string cmClassFunctionName = null;
                            // AddToDBML returns the DataContext method name it chose, which is
                            // used for the schema record and the message.
                            proc.AddToDBML(dbmlFile, nsm, namePreferences, preferences.SchemaLessMode, connectString, out cmClassFunctionName, output);
                            if (preferences.SchemaLessMode) {
                                // In schema-less mode the Function name has no schema, so the
                                // schema is recorded in the handler, where
                                // RemoveDroppedStoredProcs can find it again through
                                // GetFunctionSchemaName.
                                schemaLessHandler.SetFunctionSchemaName(proc.ProcedureName, cmClassFunctionName, proc.SchemaName);
                            }
                            output.OutputString("Added " + proc.DisplayName + " to the model as " + cmClassFunctionName + (proc.IsComposable ? " (composable)" : string.Empty) + ".\r\n");
                        }
                    }
                }
                return addedProcedures;
            } catch (Exception x) {
                throw new Exception("Adding new stored procedures failed.", x);
            }
        }

        /// <summary>
        /// Removes every dbml Function whose procedure is no longer in the database. The Function
        /// element is removed from the in-memory model in both modes, and in compare mode the
        /// removal only matters for the report because the file is not saved.
        /// </summary>
        private static void RemoveDroppedStoredProcs(List<DBProcedure> dbProcs, XmlDocument dbmlFile, DBMLSchemaLessHandler schemaLessHandler, string connectString,
            DBServerVersion dbServerVersion, XmlNamespaceManager nsm, OutputWindowPane output, StatusBar status, SyncPreferences preferences, bool compareOnly, NamePreferences namePreferences, ModelToDDL dbmlToDDL) {
            try {
                XmlNodeList functions = dbmlFile.DocumentElement.SelectNodes("dbml:Function", nsm);
                int current = 0; int total = functions.Count;
                status.Text = "Detecting dropped procedures/functions...";
                foreach (XmlElement function in functions) {
                    // Method holds the DataContext method name. When it is empty, the bare
                    // procedure name without its schema is used instead.
                    string methodName = function.GetAttribute("Method");

                    //Actual procedure name in the underlying database
                    string procedureName = function.GetAttribute("Name");

                    string schemaName = null;

                    string onlyTableName = null;
                    NameTools.UnQualifyTableName(procedureName, out schemaName, out onlyTableName);
                    if (string.IsNullOrEmpty(methodName)) {
                        methodName = onlyTableName;
                    }

                    // In schema-less mode a Name without a schema is qualified with the schema
                    // recorded by the handler, so it can be compared with the qualified database
                    // names.
                    if (schemaLessHandler != null && string.IsNullOrEmpty(schemaName) && preferences.SchemaLessMode) {
                        //Schemaless mode
                        schemaName = schemaLessHandler.GetFunctionSchemaName(onlyTableName, methodName);

                        //This is the procedure name as defined in the underlying database
                        procedureName = NameTools.QualifyTableName(schemaName, onlyTableName);
                    }

                    // The function ignore list is checked by method name, so an ignored function
                    // is kept even when its procedure is gone.
                    if (preferences.IgnoreFunctions.Contains(methodName)) {
                        if (preferences.VerboseOutput) {
                            output.OutputString("Ignoring function " + methodName + ". The method is on the ignore list.\r\n");
                        }
                    } else if (!dbProcs.Any(p => p.QualifiedName == procedureName)) {
                        //Remove the DBML method
                        function.ParentNode.RemoveChild(function);
                        if (!compareOnly) {
                            output.OutputString("The underlying procedure/function for " + methodName + ", " + procedureName + " is no longer in the database. Dropping datacontext method.\r\n");
                        } else {
                            string reason = "The underlying procedure/function for " + methodName + ", " + procedureName + " is not defined in the database.";
                            output.OutputString(reason + "\r\n");
                        }
                    }

                    current++;
                    StatusBarExt.SetProgress(status, true, status.Text, current, total);
                }
            } catch (Exception x) {
                throw new Exception("Removing dropped stored procedures failed.", x);
            }
        }

        /// <summary>
        /// Turns a list of database column names into the comma-joined member names of the matching
        /// dbml Columns, in the same order. Each column is looked up by exact Name or bracketed
        /// Name first, then again ignoring case. The Member attribute is used, or Name if Member is
        /// empty; for example ["CustomerID", "OrderDate"] with Members "CustomerId" and none gives
        /// "CustomerId,OrderDate". An empty list throws, and every exception is wrapped with the
        /// type and column names.
        /// </summary>
        private static string GetMemberNamesByColumn(XmlElement typeElement, List<string> columnNames, XmlNamespaceManager nsm) {
            try {
                string memberNames = "";
                foreach (string columnName in columnNames) {
                    // The bracketed form lets column "Order" match a dbml Name of "[Order]".
                    XmlElement column = (XmlElement)typeElement.SelectSingleNode("dbml:Column[@Name='" + columnName + "' or @Name='[" + columnName + "]']", nsm);
                    if (column == null) {
                        // XPath translate lowercases only the ASCII letters A to Z in the Name,
                        // and the column name is lowercased with ToLower, so names that differ
                        // only in ASCII case still match.
                        column = (XmlElement)typeElement.SelectSingleNode("dbml:Column[translate(@Name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = '" + columnName.ToLower() + "' or translate(@Name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = '[" + columnName.ToLower() + "]']", nsm);
                    }

                    if (column != null) {
                        string memberName = column.GetAttribute("Member");
                        if (string.IsNullOrEmpty(memberName)) {
                            memberName = column.GetAttribute("Name");
                        }                        memberNames += memberName + ",";
                    } else {
                        memberNames += columnName; //Shouldn't happen but this will generate an exception in the upper lvl
                    }
                }
                // The trailing comma is removed, so "A,B," becomes "A,B". An empty result, which
                // comes only from an empty column list, throws below.
                if (memberNames.Length > 0) {
                    return memberNames.Substring(0, memberNames.Length - 1);
                } else {
                    throw new Exception("Columns corresponding to the column list not found.");
                }
            } catch (Exception x) {
                throw new Exception("GetMemberNamesByColumn failed for " + typeElement.GetAttribute("Name") + ", columns " + string.Join(", ", columnNames.ToArray()), x);
            }
        }

        /// <summary>
        /// Finds database tables and views that the model has no Table for, lets the user choose
        /// which to add (or adds all of them in compare mode), inserts them into the model and
        /// diagram layout, and records their schema with the handler. It returns false only when
        /// the table dialog is cancelled.
        /// </summary>
        private static bool SyncNewTables(XmlDocument dbmlFile, DBMLSchemaLessHandler schemaLessHandler, string connectString, DBServerVersion dbServerVersion, XmlNamespaceManager nsm, OutputWindowPane output, StatusBar status, SyncPreferences preferences, bool compareOnly, NamePreferences namePreferences, DBMLLayout diagramLayout, ModelToDDL dbmlToDDL) {
            // The database is asked only for the object kinds that are switched on: tables, views,
            // or both.
            List<DBTable> dbTables = DBTable.GetDBTables(connectString, dbServerVersion, preferences.NewTables, preferences.NewViews.Value);

            //Step 1 - Tag the tables that are already synched, all other without class names must be new
            //When SchemaLessNaming is on, dbml:Table and dbml:Type names contain the schemaname as well - it can be ignored as it is just a
            //repeated table name but the member name won't match
            foreach (DBTable tbl in dbTables) {
                //Is this table defined in the model? ignore it
                if (dbmlFile.DocumentElement.SelectSingleNode("dbml:Table[@Name=" + NameTools.XSLTLiteral(tbl.QualifiedTableName) + "]", nsm) == null
                    && dbmlFile.DocumentElement.SelectSingleNode("dbml:Table[@Name=" + NameTools.XSLTLiteral(tbl.QualifiedTableName).Replace("[", "").Replace("]", "") + "]", nsm) == null
                    && dbmlFile.DocumentElement.SelectSingleNode("dbml:Table[@Name=" + NameTools.XSLTLiteral(NameTools.EscapeName(tbl.TableName)) + "]", nsm) == null
                    && dbmlFile.DocumentElement.SelectSingleNode("dbml:Table[@Name="
                    + NameTools.XSLTLiteral(NameTools.EscapeName(tbl.TableName)).Replace("[", "").Replace("]", "") + "]", nsm) == null) {
                    tbl.IsNew = true;
                }
            }

            //Step 2
            List<DBTable> newTables = dbTables.Where(tbl => tbl.IsNew && !preferences.IgnoreTables.Contains(tbl.QualifiedTableName)).ToList();

            if (newTables.Count() > 0) {
                if (!compareOnly) {
                    // The dialog works on the same DBTable objects and sets their Create flag for
                    // each table the user keeps.
                    TableList tl = new TableList();
                    tl.Tables = newTables;
                    tl.Preferences = preferences;
                    Application.UseWaitCursor = false;
                    DialogResult result = tl.ShowDialog();
                    Application.UseWaitCursor = true;
                    if (result == DialogResult.Cancel) {
                        output.OutputString("The operation was cancelled by the user.\r\n");
                        return false;
                    }
                } else {
                    // In compare mode every new table that is not ignored is marked for creation
                    // without asking the user.
                    foreach (DBTable tbl in newTables) {
                        tbl.Create = true; //All new Tables are added when comparing
                    }
                }

                // Progress counts only tables that are both new and marked for creation. A count
                // of zero leaves the progress bar untouched.
                int grandTotal = dbTables.Where(t => t.IsNew && t.Create).Count();
                if (grandTotal > 0) {
                    StatusBarExt.SetProgress(status, true, status.Text, 0, grandTotal);
                }
                int current = 0;
                foreach (DBTable tbl in dbTables.Where(t => t.IsNew && t.Create)) {
                    //Also inserts the new dbml:Table tbl into the dbml. If name preferences indicate eliminating prefixes and suffixes, then this is done in AddToDBML, so the dataContextMemberName will be different from tbl.EntityClassName.
                    string dataContextMemberName = null;
                    string entityClassName = null;
                    // AddToDBML inserts the Table element. The DataContext member and entity class
                    // names it returns can differ from the database name because of the naming
                    // preferences.
                    tbl.AddToDBML(dbmlFile, nsm, preferences.SchemaLessMode, namePreferences, out dataContextMemberName, out entityClassName);
                    if (schemaLessHandler != null) {
                        // The schema is recorded under the table name and DataContext member so
                        // that SyncTableColumns and SyncForeignKeys can qualify it again when the
                        // model Name has no schema.
                        schemaLessHandler.SetTableSchemaName(tbl.TableName, dataContextMemberName, tbl.SchemaName);
                    }

                    // A diagram shape is added for the new class, sized by its column count, so
                    // the layout saved at the end includes it.
                    diagramLayout.AddClassShape(entityClassName, tbl.ColumnCount);
                    if (!compareOnly) {
                        output.OutputString("Added new datacontext member " + dataContextMemberName + ", class " + entityClassName + " corresponding to table " + tbl.QualifiedTableName + ".\r\n");
                    } else {
                        string reason = "Detected database table " + tbl.QualifiedTableName + ", not defined in the model - corresponding to datacontext member " + dataContextMemberName + ", class " + entityClassName + ".";
                        output.OutputString(reason + "\r\n");
                        if (dbmlToDDL != null) {
                            // In compare mode a table in the database but not in the model is
                            // passed to the DDL builder's DropTable with the reason text.
                            dbmlToDDL.DropTable(tbl.SchemaName, tbl.TableName, reason);
                        }
                    }

                    current++;
                    StatusBarExt.SetProgress(status, true, status.Text, current, grandTotal);
                }
            }

            StatusBarExt.SetProgress(status, false, "", 0, 0);
            return true;
        }
        /// <summary>
        /// Compares each model Table with the database columns. A Table with no database columns is
        /// treated as dropped. Otherwise columns missing from the database are removed from the
        /// model, database columns missing from the model are added, and changed attributes of
        /// matching columns are updated. The column order can then be enforced. It always returns
        /// true.
        /// </summary>
        private static bool SyncTableColumns(XmlDocument dbmlFile, DBMLSchemaLessHandler schemaLessHandler, string connectString, DBServerVersion dbServerVersion, XmlNamespaceManager nsm, OutputWindowPane output, StatusBar status, SyncPreferences preferences, bool compareOnly, NamePreferences namePreferences, DBMLLayout diagramLayout, ModelToDDL dbmlToDDL) {
            XmlNodeList tables = dbmlFile.DocumentElement.SelectNodes("dbml:Table", nsm);
            int total = tables.Count;
            if (total > 0) {
                StatusBarExt.SetProgress(status, true, status.Text, 0, total);
            }
            int current = 0;
            // All columns of all tables are read once, with a null table filter. Each model table
            // then takes its own columns from this list by comparing schema and table name without
            // regard to case.
            List<DBColumn> allColumns = DBColumn.GetTableColumns(connectString, null, dbServerVersion);
            foreach (XmlElement table in tables) {
                string tableName = table.GetAttribute("Name");
                string tableMember = table.GetAttribute("Member");
                // A Table without a Name cannot be matched to the database. It is reported,
                // counted for progress and skipped.
                if (string.IsNullOrEmpty(tableName)) {
                    output.OutputString("Entity " + tableMember + " has no table name and can not be compared to the underlying database.\r\n");
                    current++;
                    StatusBarExt.SetProgress(status, true, status.Text, current, total);
                    continue;
                }
                string schemaName = null;
                string onlyTableName = null;
                NameTools.UnQualifyTableName(tableName, out schemaName, out onlyTableName);
                // An empty Member falls back to the bare table name, which is also the key the
                // schema handler stores for that table.
                if (string.IsNullOrEmpty(tableMember)) {
                    tableMember = onlyTableName;
                }
                // A Name without a schema is qualified with the schema recorded by the handler, so
                // the column filter below has a schema to compare.
                if (string.IsNullOrEmpty(schemaName) && schemaLessHandler != null) {
                    schemaName = schemaLessHandler.GetTableSchemaName(onlyTableName, tableMember);
                    tableName = NameTools.QualifyTableName(schemaName, onlyTableName);
                }

                // className and typeName are both read from the Type element's Name. className is
                // used for messages and the type ignore list, typeName for the member ignore keys.
                string className = table.SelectSingleNode("dbml:Type/@Name", nsm).InnerText;
                XmlElement typeElement = (XmlElement)table.SelectSingleNode("dbml:Type", nsm);
                string typeName = typeElement.GetAttribute("Name");

                if (preferences.IgnoreTypes.Contains(className)) {
                    if (preferences.VerboseOutput) {
                        output.OutputString("Ignoring type " + className + " corresponding to table " + tableName + ". Type is on the ignore list.\r\n");
                    }
                    current++;
                    StatusBarExt.SetProgress(status, true, status.Text, current, total);
                    continue;
                }
                List<DBColumn> columns = allColumns.Where(t => t.SchemaName.Equals(schemaName, StringComparison.InvariantCultureIgnoreCase) && t.TableName.Equals(onlyTableName, StringComparison.InvariantCultureIgnoreCase)).ToList();
                // No columns for this schema and table means the table counts as dropped. If
                // DroppedTables is off, the table is skipped entirely, including its column
                // checks.
                if (columns.Count == 0) {
                    if (preferences.DroppedTables) {
                        //Remove dbml table
                        if (!compareOnly) {
                            table.ParentNode.RemoveChild(table);
                            //Need to remove associations as well
                            foreach (XmlElement assoc in dbmlFile.DocumentElement.SelectNodes("//dbml:Association[@Type='" + className + "']", nsm)) {
                                assoc.ParentNode.RemoveChild(assoc);
                            }
                        }

                        //Remove datacontext member and entity class
                        if (!compareOnly) {
                            output.OutputString("Removed class " + className + " corresponding to dropped table " + tableName + "\r\n");
                        } else {
                            string reason = "The table " + tableName + " referenced by class " + className + " is not defined in the database.";
                            output.OutputString(reason + "\r\n");
                            if (dbmlToDDL != null) {
                                // In compare mode the model still has the table, so the DDL
                                // builder's AddDBMLTable gets the Type element to build the table
                                // from, along with the reason.
                                dbmlToDDL.AddDBMLTable(schemaName, onlyTableName, typeElement, nsm, reason);
                            }

                        }
                    }
                    current++;
                    StatusBarExt.SetProgress(status, true, status.Text, current, total);
                    continue;
                }

                //First check row removal
                foreach (XmlElement columnElement in table.SelectNodes("dbml:Type/dbml:Column", nsm)) {
                    string fieldName = columnElement.GetAttribute("Name");
                    string fieldMemberName = columnElement.GetAttribute("Member");
                    if (fieldMemberName == null || fieldMemberName.Length == 0) {
                        fieldMemberName = fieldName;
                    }
                    if (columns.Count(c => (c.EscapedColName == fieldName || c.ColName == fieldName)) == 0) {
                        if (preferences.DroppedColumns) {
                            //Dropped column - remove mapping
                            if (!(preferences.IgnoreMembers.Contains(typeName + "." + fieldMemberName) || preferences.IgnoreMembers.Contains(fieldMemberName))) {
                                // The Column is removed from memory in compare mode too, and is
                                // only reported there because compare mode does not save the
                                // model.
                                columnElement.ParentNode.RemoveChild(columnElement);
                                if (!compareOnly) {
                                    output.OutputString("Removed member " + fieldMemberName + " from class " + className + " corresponding to removed field " + table.GetAttribute("Name") + "." + columnElement.GetAttribute("Name") + "\r\n");
                                } else {
                                    string reason = "The field " + table.GetAttribute("Name") + "." + columnElement.GetAttribute("Name") + " corresponding to " + className + "." + fieldMemberName + " was not found in the database.";
                                    output.OutputString(reason + "\r\n");
                                    if (dbmlToDDL != null) {
                                        dbmlToDDL.AddColumn(schemaName, onlyTableName, columnElement, reason);
                                        if (columnElement.GetAttribute("IsPrimaryKey").Equals("true", StringComparison.InvariantCultureIgnoreCase)) {
                                            // When a primary-key column is gone, the table's key
                                            // has to be rebuilt. The DropPK request here is paired
                                            // with the AddPK that AddDDLPKs issues from the
                                            // model's key columns.
                                            dbmlToDDL.DropPK(schemaName, onlyTableName, "Primary key member(s) for " + schemaName + "." + onlyTableName + " has changed.");
                                        }
                                    }
                                }
                            } else if (preferences.VerboseOutput) {
                                output.OutputString("Ignoring member " + fieldMemberName + " from type " + typeName + ". Member is on the ignore list.\r\n");
                            }
                        }
                    }
                }

                // The same check for columns of inherited subtypes nested one level down. The
                // ignore key uses the subtype's name from the Column's parent.
                foreach (XmlElement columnElement in table.SelectNodes("dbml:Type/dbml:Type/dbml:Column", nsm)) {
                    string fieldName = columnElement.GetAttribute("Name");
                    string fieldMemberName = columnElement.GetAttribute("Member");
                    string parentClassName = ((XmlElement)columnElement.ParentNode).GetAttribute("Name");
                    if (fieldMemberName == null || fieldMemberName.Length == 0) {
                        fieldMemberName = fieldName;
                    }
                    if (columns.Count(c => (c.EscapedColName == fieldName || c.ColName == fieldName)) == 0) {
                        if (preferences.DroppedColumns) {
                            //Dropped column - remove mapping
                            if (!(preferences.IgnoreMembers.Contains(parentClassName + "." + fieldMemberName) || preferences.IgnoreMembers.Contains(fieldMemberName))) {
                                columnElement.ParentNode.RemoveChild(columnElement);
                                if (!compareOnly) {
                                    output.OutputString("Removed member " + fieldMemberName + " from class " + className + " corresponding to removed field " + table.GetAttribute("Name") + "." + columnElement.GetAttribute("Name") + "\r\n");
                                } else {
                                    string reason = "The field " + table.GetAttribute("Name") + "." + columnElement.GetAttribute("Name") + " corresponding to " + className + "." + fieldMemberName + " is not defined in the database.";
                                    output.OutputString(reason + "\r\n");
                                    if (dbmlToDDL != null) {
                                        dbmlToDDL.AddColumn(schemaName, onlyTableName, columnElement, reason);
                                        if (columnElement.GetAttribute("IsPrimaryKey").Equals("true", StringComparison.InvariantCultureIgnoreCase)) {
                                            dbmlToDDL.DropPK(schemaName, onlyTableName, "Primary key member(s) for " + schemaName + "." + onlyTableName + " has changed.");
                                        }
                                    }
                                }
                            } else if (preferences.VerboseOutput) {
                                output.OutputString("Ignoring member " + fieldMemberName + " from type " + parentClassName + ". Member is on the ignore list.\r\n");
                            }
                        }
                    }
                }

                //Now check column addition
                foreach (DBColumn col in columns) {
                    if (preferences.IgnoreColumns.Contains(tableName + "." + col.EscapedColName) || preferences.IgnoreColumns.Contains(col.EscapedColName)) {
                        if (preferences.VerboseOutput) {
                            output.OutputString("Ignoring column " + tableName + "." + col.EscapedColName + " corresponding to " + typeName + "." + NameTools.MemberName(col.EscapedColName, namePreferences.PropertyPrefs, null, NameContextEnum.Column) + ". Column is on the ignore list.\r\n");
                        }
                    } else if (table.SelectSingleNode("dbml:Type/dbml:Column[@Name=" + NameTools.XSLTLiteral(col.ColName) + " or @Name=" + NameTools.XSLTLiteral(col.EscapedColName) + "]", nsm) == null &&
                        table.SelectSingleNode("dbml:Type/dbml:Type/dbml:Column[@Name=" + NameTools.XSLTLiteral(col.ColName) + " or @Name=" + NameTools.XSLTLiteral(col.EscapedColName) + "]", nsm) == null) {

                        if (preferences.NewColumns) {
                            // The new element is created in the dbml namespace so that the "dbml:"
                            // queries in later steps can find it.
                            XmlElement colNode = dbmlFile.CreateElement("Column", nsm.LookupNamespace("dbml"));
                            string colMember = NameTools.MemberName(col.EscapedColName, namePreferences.PropertyPrefs, className, NameContextEnum.Column);
                            // Linq-to-SQL needs the column name as the member name of a
                            // generated key that is not an integer identity.
                            if (col.IsDBGenerated(preferences) && col.IsPrimaryKey && !namePreferences.Disable381883 && !preferences.Disable381883) {
                                if (!col.DBType.ToLower().Contains("identity")
                                    || !(col.CLRType == "System.Int32" || col.CLRType == "System.Int16" || col.CLRType == "System.Int64" || col.CLRType == "System.Byte")) {
                                    if (colMember != col.EscapedColName) {
                                        output.OutputString("Due to a bug in Linq-to-SQL (MSFT Connect #381883) "
                                            + className + "." + colMember + " must use the database column name "
                                            + col.EscapedColName + " as the class member property name instead of: " + colMember + "."
                                            + "\r\n    See http://connect.microsoft.com/VisualStudio/feedback/ViewFeedback.aspx?FeedbackID=381883\r\n");
                                        colMember = col.EscapedColName;
                                    }
                                }
                            }
                            // The member must differ from the class name and from every existing
                            // Column Member. The counter is added on each pass, so "Order" in
                            // class "Order" becomes "Order1", and if "Order1" is also taken it
                            // becomes "Order12".
                            int counter = 1;
                            while (colMember == typeElement.GetAttribute("Name") || typeElement.SelectSingleNode("dbml:Column[@Member='" + colMember + "']",nsm) != null) {
                                colMember = colMember + counter.ToString();
                                counter++;
                            }

                            colNode.SetAttribute("Name", col.EscapedColName);
                            colNode.SetAttribute("Member", colMember);
                            colNode.SetAttribute("Type", col.CLRType);
                            colNode.SetAttribute("DbType", col.DBType);
                            // A rowversion column is marked IsVersion, not IsDbGenerated.
                            if (col.DBType.ToLower().Contains("rowversion")) {
                                colNode.SetAttribute("IsVersion", "true");
                            } else {
                                colNode.SetAttribute("IsDbGenerated", col.IsDBGenerated(preferences).ToString().ToLower());
                            }
                            colNode.SetAttribute("CanBeNull", col.IsNullable.ToString().ToLower());
                            colNode.SetAttribute("IsPrimaryKey", col.IsPrimaryKey.ToString().ToLower());
                            // UpdateCheck is written only when it is not Always, because an absent
                            // attribute is read as Always, as in the change check below.
                            if (col.UpdateCheck != UpdateCheck.Always) {
                                colNode.SetAttribute("UpdateCheck", col.UpdateCheck.ToString());
                            }
                            // New columns always go on the base Type, even when the table has
                            // inherited subtypes.
                            typeElement.AppendChild(colNode);

                            if (!compareOnly) {
                                output.OutputString("Added member " + colMember + " to " + typeElement.GetAttribute("Name") + " (" + tableName + "." + col.EscapedColName + ")\r\n");
                            } else {
                                string reason = "A column " + tableName + "." + col.EscapedColName + " was detected in the database, missing in the model, corresponding to member " + colMember + " in class " + typeElement.GetAttribute("Name");
                                output.OutputString(reason + "\r\n");
                                // In compare mode the column is in the database but not in the
                                // model, so DropColumn is requested. If DropColumn returns true
                                // and the column is a primary-key member, the key is also marked
                                // for rebuilding.
                                if (dbmlToDDL != null && dbmlToDDL.DropColumn(schemaName, onlyTableName, colNode, reason)
                                    && colNode.GetAttribute("IsPrimaryKey").Equals("true", StringComparison.InvariantCultureIgnoreCase)) {
                                    dbmlToDDL.DropPK(schemaName, onlyTableName, "Primary key member(s) for " + schemaName + "." + onlyTableName + " has changed.");
                                }
                            }
                        }
                        // A column that was new is never checked for changes, even when NewColumns
                        // is off and nothing was added.
                        continue;
                    }

                    //Now check column change
                    if (preferences.ModifiedColumns || preferences.PrimaryKeyChanges) {
                        // The search goes through the base Type first, then subtypes. Because the
                        // previous branch handled columns missing from the model, fieldNode is
                        // found here.
                        XmlElement fieldNode = (XmlElement)table.SelectSingleNode("dbml:Type/dbml:Column[@Name=" + NameTools.XSLTLiteral(col.ColName) + " or @Name=" + NameTools.XSLTLiteral(col.EscapedColName) + "]", nsm);
                        if (fieldNode == null) {
                            fieldNode = (XmlElement)table.SelectSingleNode("dbml:Type/dbml:Type/dbml:Column[@Name=" + NameTools.XSLTLiteral(col.ColName) + " or @Name=" + NameTools.XSLTLiteral(col.EscapedColName) + "]", nsm);
                        }

                        string currentMemberName = fieldNode.GetAttribute("Member");
                        if (currentMemberName == null || currentMemberName.Length == 0) {
                            currentMemberName = fieldNode.GetAttribute("Name");
                        }

                        // CanBeNull counts as nullable only when it is exactly lowercase "true".
                        // The other flags below are compared ignoring case.
                        bool currentNullable = (fieldNode.GetAttribute("CanBeNull") == "true" ? true : false);
                        string currentDBType = fieldNode.GetAttribute("DbType");
                        string currentType = fieldNode.GetAttribute("Type");
                        string currentUpdateCheck = fieldNode.GetAttribute("UpdateCheck");
                        bool currentIsDBGenerated = fieldNode.GetAttribute("IsDbGenerated").Equals("true", StringComparison.InvariantCultureIgnoreCase);
                        bool currentIsPK = fieldNode.GetAttribute("IsPrimaryKey").Equals("true", StringComparison.InvariantCultureIgnoreCase);
                        bool currentIsVersion = fieldNode.GetAttribute("IsVersion").Equals("true", StringComparison.InvariantCultureIgnoreCase);
                        // A deep copy of the Column as it was before any change. In compare mode
                        // it goes to ChangeColumn as the model's definition, since fieldNode is
                        // changed in place below.
                        XmlElement colNodeCopy = (XmlElement)dbmlFile.ImportNode(fieldNode, true);

                        //New Column data
                        bool changed = false;
                        // Each detected change adds a "..., " part, and the final ", " is cut off
                        // before output. For example, "Column dbo.T.C, class T, member C changed
                        // nullability from not nullable to nullable".
                        string changeDesc = "Column " + tableName + "." + col.EscapedColName + ", class " + className
                            + ", member " + currentMemberName + " changed ";

                        bool changed_nullable = false;
                        if (currentNullable != col.IsNullable && preferences.ModifiedColumns && preferences.ModifiedNullability) {
                            fieldNode.SetAttribute("CanBeNull", col.IsNullable.ToString().ToLower());
                            changeDesc += "nullability from" + (currentNullable ? " nullable" : " not nullable") + " to " + (col.IsNullable ? "nullable" : "not nullable") + ", ";
                            changed = true;
                            changed_nullable = true;
                        }
                        bool changed_dbGen = false;
                        // Changes to the database-generated flag are not applied to IsVersion
                        // columns, because those carry IsVersion and not IsDbGenerated.
                        if (currentIsDBGenerated != col.IsDBGenerated(preferences) && preferences.ModifiedColumns && preferences.ModifiedAutoGen && !currentIsVersion) {
                            fieldNode.SetAttribute("IsDbGenerated", col.IsDBGenerated(preferences).ToString().ToLower());
                            changeDesc += "from " + (currentIsDBGenerated ? "database generated" : "not database generated") + " to " + (col.IsDBGenerated(preferences) ? "database generated" : "not database generated") + ", ";
                            changed = true;
                            changed_dbGen = true;
                        }

                        // Linq-to-SQL needs the column name as the member name of a
                        // generated key that is not an integer identity.
                        if (col.IsDBGenerated(preferences) && col.IsPrimaryKey && !namePreferences.Disable381883 && !preferences.Disable381883) {
                            if (
                       !col.DBType.ToLower().Contains("identity")
                       || !(col.CLRType == "System.Int32" || col.CLRType == "System.Int16" || col.CLRType == "System.Int64" || col.CLRType == "System.Byte")) {
                                if (currentMemberName != col.EscapedColName) {
                                    output.OutputString("Due to a bug in Linq-to-SQL (MSFT Connect #381883) "
                                        + className + "." + currentMemberName + " must use the database column name "
                                        + col.EscapedColName + " as the class member property name instead of: " + currentMemberName + "."
                                        + "\r\n    See http://connect.microsoft.com/VisualStudio/feedback/ViewFeedback.aspx?FeedbackID=381883\r\n");
                                    // Removing Member makes the member name fall back to the
                                    // column Name. This is not counted as a change, so it produces
                                    // no change message or DDL request beyond the notice above.
                                    fieldNode.RemoveAttribute("Member");
                                }
                            }
                        }

                        bool changed_pk = false;
                        // Primary-key membership depends only on PrimaryKeyChanges, not on
                        // ModifiedColumns.
                        if (currentIsPK != col.IsPrimaryKey && preferences.PrimaryKeyChanges) {
                            fieldNode.SetAttribute("IsPrimaryKey", col.IsPrimaryKey.ToString().ToLower());
                            changeDesc += "from " + (currentIsPK ? "PK member" : "non-PK member") + " to " + (col.IsPrimaryKey ? "PK member" : "non-PK member") + ", ";
                            changed = true;
                            changed_pk = true;
                        }


                        string newType = col.CLRType;
                        if (newType != currentType && preferences.ModifiedColumns && preferences.ModifiedDataType) {
                            // The CLR type is replaced only if IgnoreCustomTypes is false (unset
                            // counts as true) or the current type is one of the built-in types in
                            // IsCLRType. For example, a member typed "MyApp.Status" keeps its type
                            // by default. A CLR type change alone does not set changed_type.
                            if (!preferences.IgnoreCustomTypes.GetValueOrDefault(true) || IsCLRType(currentType)) {
                                fieldNode.SetAttribute("Type", newType);
                                changeDesc += "member type from " + currentType + " to " + newType + ", ";
                                changed = true;
                            }
                        }
                        bool changed_type = false;

                        string newDBType = col.DBType;
                        // DbType is compared ignoring case, so "int not null" and "Int NOT NULL"
                        // are treated as equal.
                        if (currentDBType.ToLower() != newDBType.ToLower() && preferences.ModifiedColumns && preferences.ModifiedDataType) {
                            fieldNode.SetAttribute("DbType", newDBType);
                            changeDesc += "database column type from " + currentDBType + " to " + newDBType + ", ";
                            changed = true;
                            changed_type = true;
                        }

                        // An empty UpdateCheck is read as Always, which is the value that new
                        // columns leave out.
                        if (string.IsNullOrEmpty(currentUpdateCheck)) {
                            currentUpdateCheck = UpdateCheck.Always.ToString();
                        }
                        if (currentUpdateCheck != col.UpdateCheck.ToString() && preferences.ModifiedColumns) {
                            // A differing UpdateCheck is applied only when the preferences ask for
                            // the default, or when the DbType changed in this pass.
                            if (preferences.SetToDefaultUpdateCheck || changed_type) {
                                fieldNode.SetAttribute("UpdateCheck", col.UpdateCheck.ToString());
                                changeDesc += "updatecheck from " + currentUpdateCheck + " to " + col.UpdateCheck.ToString() + ", ";
                                changed = true;
                            }
                        }

                        if (changed) {
                            string reason = changeDesc.Substring(0, changeDesc.Length - 2);
                            output.OutputString(reason + "\r\n");
                            if (compareOnly && dbmlToDDL != null) {
                                // Only changes to database generation, DbType or nullability lead
                                // to a ChangeColumn request, with the original Column copy and
                                // whether generation changed. A key membership change instead
                                // marks the key for rebuilding.
                                if (changed_dbGen || changed_type || changed_nullable) {
                                    dbmlToDDL.ChangeColumn(schemaName, onlyTableName, colNodeCopy, reason, changed_dbGen);
                                }
                                if (changed_pk) {
                                    dbmlToDDL.DropPK(schemaName, onlyTableName, "Primary key member(s) for " + schemaName + "." + onlyTableName + " has changed.");
                                }
                            }
                        }
                    }
                }

                // Column order is changed only when exactly one of the two ordering preferences is
                // on. With both on, or neither, the order is left alone.
                if (preferences.PreserveColumnOrder && !preferences.AlphabeticalColumnOrder) {
                    PreserveColumnOrder(columns, table, output, nsm);
                } else if (preferences.AlphabeticalColumnOrder && !preferences.PreserveColumnOrder) {
                    AlphabeticalColumnOrder(table, output, nsm);
                }

                current++;
                StatusBarExt.SetProgress(status, true, status.Text, current, total);
            }
            StatusBarExt.SetProgress(status, false, "", 0, 0);
            return true;
        }

        /// <summary>
        /// Sorts the non-key Columns of a Table's Type by member name and places them right after
        /// the last key Column, leaving key Columns where they are. Tables with inherited subtypes
        /// are reported and left unchanged.
        /// </summary>
        private static void AlphabeticalColumnOrder(XmlElement table, OutputWindowPane output, XmlNamespaceManager nsm) {
            string tableName = table.GetAttribute("Name");
            string typeName = ((XmlElement)table.SelectSingleNode("dbml:Type", nsm)).GetAttribute("Name");
            if (((XmlElement)table.SelectSingleNode("dbml:Type/dbml:Type", nsm)) != null) {
                output.OutputString("Column order enforcement not applicable to " + typeName + " (" + tableName + ") due to entity inheritance." + "\r\n");
                return;
            }
            XmlElement typeElement = ((XmlElement)table.SelectSingleNode("dbml:Type", nsm));
            if (typeElement != null) {
                SortedDictionary<string, XmlElement> sortedDic = new SortedDictionary<string, XmlElement>();
                // Only Columns whose IsPrimaryKey is not exactly "true" are moved. They are
                // collected by Member, or by Name when Member is empty, and taken out of the Type.
                // Two Columns with the same key make SortedDictionary.Add throw.
                foreach (XmlElement column in typeElement.SelectNodes("dbml:Column[not(@IsPrimaryKey) or @IsPrimaryKey!='true']", nsm)) {
                    string colMember = column.GetAttribute("Member");
                    if (string.IsNullOrEmpty(colMember)) { colMember = column.GetAttribute("Name"); }
                    sortedDic.Add(colMember, column);
                    column.ParentNode.RemoveChild(column);
                }

                // After the removal only key Columns remain, and the sorted ones follow the last
                // of them; for example key Id with Zeta and Alpha becomes Id, Alpha, Zeta. With no
                // key Columns, InsertAfter with a null reference puts the first one at the start
                // of the Type.
                XmlNodeList pkNodes = typeElement.SelectNodes("dbml:Column", nsm);
                XmlElement prevNode = null;
                if (pkNodes.Count > 0) {
                    prevNode = (XmlElement)pkNodes.Item(pkNodes.Count - 1);
                }
                foreach (XmlElement colElement in sortedDic.Values) {
                    typeElement.InsertAfter(colElement, prevNode);
                    prevNode = colElement;
                }
            }
        }
        /// <summary>
        /// Reorders a Table's Type Columns to follow the database column order. Columns not in the
        /// database stay where they are, after the reordered block. Tables with inherited subtypes
        /// are reported and left unchanged.
        /// </summary>
        private static void PreserveColumnOrder(List<DBColumn> dbColumns, XmlElement table, OutputWindowPane output, XmlNamespaceManager nsm) {
            string tableName = table.GetAttribute("Name");
            string typeName = ((XmlElement)table.SelectSingleNode("dbml:Type", nsm)).GetAttribute("Name");
            if (((XmlElement)table.SelectSingleNode("dbml:Type/dbml:Type", nsm)) != null) {
                output.OutputString("Column order enforcement not applicable to " + typeName + " (" + tableName + ") due to entity inheritance." + "\r\n");
                return;
            }
            XmlElement typeElement = ((XmlElement)table.SelectSingleNode("dbml:Type", nsm));
            if (typeElement != null) {
                List<XmlElement> sortColElements = new List<XmlElement>();
                foreach (DBColumn dbCol in dbColumns) {
                    // A Column matches a database column by plain or escaped name. Each match is
                    // taken out and queued in database order.
                    XmlElement fieldNode = (XmlElement)typeElement.SelectSingleNode("dbml:Column[@Name=" + NameTools.XSLTLiteral(dbCol.ColName) + " or @Name=" + NameTools.XSLTLiteral(dbCol.EscapedColName) + "]", nsm);
                    if (fieldNode != null) {
                        sortColElements.Add(fieldNode);
                        fieldNode.ParentNode.RemoveChild(fieldNode);
                    }
                }

                // With prevNode null, the first Column goes to the start of the Type and each next
                // one follows it. For example, database order B, A and model order A, B, X give B,
                // A, X.
                XmlElement prevNode = null;
                foreach (XmlElement colElement in sortColElements) {
                    typeElement.InsertAfter(colElement, prevNode);
                    prevNode = colElement;
                }
            }
        }

        /// <summary>
        /// True only for an exact match with one of the listed type names. Anything else, including
        /// enums, custom classes and array names, counts as a custom type, whose member type the
        /// column sync leaves alone when custom types are ignored.
        /// </summary>
        private static bool IsCLRType(string currentType) {
            bool isClrType = false;
            switch (currentType) {
                case "System.Data.Linq.Binary":
                case "System.String":
                case "System.Guid":
                case "System.Byte":
                case "System.Int16":
                case "System.Int32":
                case "System.DateTime":
                case "System.Single":
                case "System.Decimal":
                case "System.TimeSpan":
                case "System.Double":
                case "System.Object":
                case "System.Boolean":
                case "System.Int64":
                case "System.Char":
                case "System.Xml.Linq.XElement":
                case "System.DateTimeOffset":
                    isClrType = true;
                    break;
                default:
                    isClrType = false;
                    break;
            }
            return isClrType;
        }

        /// <summary>
        /// Builds one generated class per model Table that has database extended properties, with a
        /// member for each property typed by the value's runtime type, and writes it as C# or VB.
        /// Properties are read using the Table Name attribute as written in the model. It reports
        /// progress per table and returns true.
        /// </summary>
        private static bool UpdateExtendedProperties(ref XmlDocument dbmlFile, string filename, string namespaceName, string connectString, DBServerVersion dbServerVersion, XmlNamespaceManager nsm, OutputWindowPane output, StatusBar status, SyncPreferences preferences, NamePreferences namePreferences) {
            XmlNodeList tables = dbmlFile.DocumentElement.SelectNodes("dbml:Table", nsm);
            status.Text = "Updating extended properties...";
            int total = tables.Count;
            if (total > 0) {
                StatusBarExt.SetProgress(status, true, status.Text, 0, total);
            }
            int current = 0;

            ExtendedPropertyClassGen generator = new ExtendedPropertyClassGen(namespaceName);
            foreach (XmlElement table in tables) {
                string tableName = table.SelectSingleNode("@Name").InnerText;
                string className = table.SelectSingleNode("dbml:Type/@Name", nsm).InnerText;

                List<DBExtendedProperty> props = DBExtendedProperty.GetTableExtendedProps(connectString, tableName, null, true, dbServerVersion);
                if (props.Count > 0) {
                    EPClass cls = generator.AddClass(className);
                    foreach (DBExtendedProperty prop in props) {
                        // Property names go through the column naming preferences, so they follow
                        // the same member naming as columns.
                        string memberName = NameTools.MemberName(prop.PropertyName, namePreferences.PropertyPrefs, null, NameContextEnum.Column);
                        // A null value becomes an object-typed member. Types are matched exactly
                        // by GetType, and any other type becomes a comment that contains the
                        // value's text.
                        if (prop.Value == null) {
                            cls.AddObject(memberName, null);
                        } else if ((prop.Value.GetType() == typeof(bool))) {
                            cls.AddBoolean(memberName, (bool)prop.Value);
                        } else if ((prop.Value.GetType() == typeof(Decimal))) {
                            cls.AddDecimal(memberName, (Decimal)prop.Value);
                        } else if ((prop.Value.GetType() == typeof(int))) {
                            cls.AddInt(memberName, (int)prop.Value);
                        } else if ((prop.Value.GetType() == typeof(short))) {
                            cls.AddInt16(memberName, (short)prop.Value);
                        } else if ((prop.Value.GetType() == typeof(long))) {
                            cls.AddInt64(memberName, (long)prop.Value);
                        } else if ((prop.Value.GetType() == typeof(byte))) {
                            cls.AddByte(memberName, (byte)prop.Value);
                        } else if ((prop.Value.GetType() == typeof(string))) {
                            cls.AddString(memberName, (string)prop.Value);
                        } else {
                            cls.AddComment(memberName + " is of unsupported type." + prop.Value.ToString());
                        }
                    }
                }
                current++;
                StatusBarExt.SetProgress(status, true, status.Text, current, total);
            }
            // The ending check is case-sensitive, so only a lowercase ".cs" name produces C#; any
            // other name produces VB.
            if (filename.EndsWith(".cs")) {
                generator.GenerateCSCode(filename);
            } else {
                generator.GenerateVBCode(filename);
            }
            StatusBarExt.SetProgress(status, false, "", 0, 0);
            return true;
        }

        /// <summary>
        /// Compares database foreign keys with the association elements of each model Table. All
        /// foreign keys are read once and then filtered per table to those where the table is the
        /// parent (referencing) or the referenced side. Part A adds the association that is missing
        /// on that table's side; Part B removes associations with no matching key. It always
        /// returns true.
        /// </summary>
        private static bool SyncForeignKeys(XmlDocument dbmlFile, DBMLSchemaLessHandler schemaLessHandler, string connectString, DBServerVersion dbServerVersion, XmlNamespaceManager nsm, OutputWindowPane output, StatusBar status, SyncPreferences preferences, bool compareOnly, NamePreferences namePreferences, DBMLLayout diagramLayout, ModelToDDL dbmlToDDL) {
            //Part A - New foreign keys
            //Add new associations for the FKs in the database that have no corresponding association

            //Part B - Dropped foreign keys
            //Remove obsolete foreign keys

            XmlNodeList tables = dbmlFile.DocumentElement.SelectNodes("dbml:Table", nsm);
            int total = tables.Count;
            if (total > 0) {
                StatusBarExt.SetProgress(status, true, status.Text, 0, total);
            }
            int current = 0;

            List<DBForeignKey> allForeignKeys = DBForeignKey.GetTableForeignKeys(connectString, null, dbServerVersion);

            foreach (XmlElement table in tables) {
                string tableName = table.SelectSingleNode("@Name").InnerText;
                string typeName = table.SelectSingleNode("dbml:Type/@Name", nsm).InnerText;
                string schemaName = "";
                string onlyTableName = "";
                NameTools.UnQualifyTableName(tableName, out schemaName, out onlyTableName);

                //Membername
                string onlyMemberName = table.GetAttribute("Member");
                if (string.IsNullOrEmpty(onlyMemberName)) {
                    onlyMemberName = onlyTableName;
                }
                //In case we are on a SchemaLess Mode, the internal schemaName can be overwritten by the associated file otherwise
                if (string.IsNullOrEmpty(schemaName) && schemaLessHandler != null && preferences.SchemaLessMode) {
                    schemaName = schemaLessHandler.GetTableSchemaName(onlyTableName, onlyMemberName);
                    tableName = NameTools.QualifyTableName(schemaName, onlyTableName);
                }
                List<DBForeignKey> foreignKeys = allForeignKeys.Where(t => (t.ParentTableName.Equals(onlyTableName, StringComparison.InvariantCultureIgnoreCase) && t.ParentTableSchema.Equals(schemaName, StringComparison.InvariantCultureIgnoreCase))
                    || (t.ReferencedTableName.Equals(onlyTableName, StringComparison.InvariantCultureIgnoreCase) && t.ReferencedTableSchema.Equals(schemaName, StringComparison.InvariantCultureIgnoreCase))).ToList();    

                if (preferences.NewForeignKeys) {
                    //Part A
                    foreach (DBForeignKey fk in foreignKeys) {
                        string parentTableName = null;
                        string referencedTableName = null;
                        // In schema-less mode Table Names have no schema, so the related tables
                        // are looked up by bare name.
                        if (!preferences.SchemaLessMode) {
                            parentTableName = fk.ParentTableQualifiedName;
                            referencedTableName = fk.ReferencedTableQualifiedName;
                        } else {
                            parentTableName = fk.ParentTableName;
                            referencedTableName = fk.ReferencedTableName;
                        }

                        // A foreign key is skipped when its constraint name, or "table.constraint"
                        // using this table's resolved name, is on the ignore list.
                        if (preferences.IgnoreFKs.Contains(fk.ConstraintName)
                            || preferences.IgnoreFKs.Contains(tableName + "." + fk.ConstraintName)) {
                            if (preferences.VerboseOutput) {
                                output.OutputString("Ignoring foreign key " + fk.ConstraintName + ". FK constraint is on the ignore list." + "\r\n");
                            }
                            continue;
                        }

                        XmlElement parentTable = (XmlElement)dbmlFile.SelectSingleNode("//dbml:Table[@Name=" + NameTools.XSLTLiteral(parentTableName) + "]/dbml:Type", nsm);
                        if (parentTable != null) {
                            string parentTypeName = parentTable.SelectSingleNode("@Name").InnerText;
                            bool isPK_FK_FK_Association = false; ;
                            // When the foreign key columns are exactly the parent table's whole
                            // primary key, the relation is one-to-one. This changes the naming
                            // preferences used on the referenced side and adds Cardinality One
                            // there.
                            if (IsColumnsPK(parentTable, fk.ParentColumns, nsm)) {
                                isPK_FK_FK_Association = true;
                            }

                            XmlElement referencedTable = (XmlElement)dbmlFile.SelectSingleNode("//dbml:Table[@Name=" + NameTools.XSLTLiteral(referencedTableName) + "]/dbml:Type", nsm);
                            if (referencedTable != null) {
                                //Step 1 - check that left and right objects exist
                                string refTypeName = referencedTable.SelectSingleNode("@Name").InnerText;

                                // ThisKey and OtherKey hold member names. The reversed forms let a
                                // two-column key written as "A,B" match an existing association
                                // written as "B,A".
                                string thisKeyCols = GetMemberNamesByColumn(parentTable, fk.ParentColumns, nsm);
                                string thisKeyColsRev = ReverseColOrder(thisKeyCols);
                                string otherKeyCols = GetMemberNamesByColumn(referencedTable, fk.ReferencedColumns, nsm);
                                string otherKeyColsRev = ReverseColOrder(otherKeyCols);

                                // The current table is the child when it is the foreign key's
                                // parent (referencing) table. It then gets the foreign-key side
                                // association; otherwise it gets the collection side.
                                bool isChildTable = fk.ParentTableQualifiedName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase);
                                //Case 1: This is the child table
                                if (isChildTable) {
                                    if (preferences.ExcludeParentNavProp) {
                                        //Parent assoc generation disabled
                                        continue;
                                    }

                                    // An association already exists when this Type has one with
                                    // IsForeignKey "true", the referenced type, and keys that
                                    // match in either order or are absent. An absent key attribute
                                    // matches any key.
                                    bool associationMissing = table.SelectNodes("dbml:Type/dbml:Association[@IsForeignKey='true'][@ThisKey='" + thisKeyCols + "' or @ThisKey='" + thisKeyColsRev + "' or not(@ThisKey)][@Type='" + referencedTable.SelectSingleNode("@Name").InnerText + "'][@OtherKey='" + otherKeyCols + "' or @OtherKey='" + otherKeyColsRev + "' or not(@OtherKey)]", nsm).Count == 0;
                                    if (associationMissing) {
                                        // For example, Order referencing Customer gives the name
                                        // "Customer_Order" and a member based on "Customer". A
                                        // self-reference prefixes "Parent" to the member.
                                        string assocName = refTypeName + "_" + parentTypeName;
                                        string memberName = NameTools.MemberName((fk.ParentTableQualifiedName == fk.ReferencedTableQualifiedName ? "Parent" : "") + refTypeName, namePreferences.PropertyPrefs, null, NameContextEnum.Association);

                                        int counter = 1;
                                        // Without smart naming, a taken member name gets a counter
                                        // added on each pass. With smart naming, an existing
                                        // association of that name is renamed to end in "By" plus
                                        // its ThisKey without commas, and the new one ends in "By"
                                        // plus its own key. For example, a clash on "Customer"
                                        // with keys BillToId and ShipToId gives
                                        // "CustomerByBillToId" and "CustomerByShipToId".
                                        if (!preferences.SmartNavigationNaming) {
                                            while (table.SelectSingleNode("dbml:Type/dbml:Column[@Member='" + memberName + "']", nsm) != null
                                                || table.SelectSingleNode("dbml:Type/dbml:Association[@Member='" + memberName + "']", nsm) != null) {
                                                memberName = memberName + counter.ToString();
                                                counter++;
                                            }
                                        } else {
                                            //When multiple column names map to the same name, then the current name is altered by
                                            //affixing the foreign key column of the other table
                                            //Check if there is already an association with conflicted name
                                            //If yes get it back and affix the FK column of that table
                                            if (table.SelectSingleNode("dbml:Type/dbml:Column[@Member='" + memberName + "']", nsm) != null
                                                || table.SelectSingleNode("dbml:Type/dbml:Association[@Member='" + memberName + "']", nsm) != null) {
                                                XmlElement assocNode = (XmlElement)table.SelectSingleNode("dbml:Type/dbml:Association[@Member='" + memberName + "']", nsm);
                                                if (assocNode != null) {
                                                    assocNode.SetAttribute("Member", assocNode.GetAttribute("Member") + "By" + assocNode.GetAttribute("ThisKey").Replace(",", ""));
                                                }
                                                memberName = memberName + "By" + thisKeyCols.Replace(",", "");
                                            }
                                        }
                                        // The association name is made unique only when the two
                                        // types differ, so a self-reference keeps the plain name.
                                        if (refTypeName != parentTypeName) {
                                            counter = 1;
                                            while (table.SelectSingleNode("dbml:Type/dbml:Association[@Name='" + assocName + "']", nsm) != null) {
                                                assocName = assocName + counter.ToString();
                                                counter++;
                                            }
                                        }
                                        XmlElement assocElement = dbmlFile.CreateElement("Association", nsm.LookupNamespace("dbml"));
                                        assocElement.SetAttribute("Name", assocName);
                                        assocElement.SetAttribute("Member", memberName);
                                        assocElement.SetAttribute("ThisKey", thisKeyCols);
                                        assocElement.SetAttribute("OtherKey", otherKeyCols);
                                        assocElement.SetAttribute("Type", referencedTable.SelectSingleNode("@Name").InnerText);
                                        assocElement.SetAttribute("IsForeignKey", isChildTable.ToString().ToLower());

                                        // A non-zero delete action is written as DeleteRule, with
                                        // underscores in its description replaced by spaces, so
                                        // "SET_NULL" becomes "SET NULL". DeleteOnNull is added
                                        // only for action value 1 when the foreign key columns are
                                        // not all nullable.
                                        if (fk.DeleteReferentialAction != 0) {
                                            assocElement.SetAttribute("DeleteRule", fk.DeleteReferentialActionDesc.Replace("_", " "));
                                            if (fk.DeleteReferentialAction == 1 && !AreColumnsNullable(parentTable, fk.ParentColumns, nsm)) {
                                                assocElement.SetAttribute("DeleteOnNull", "true");
                                            }
                                        }

                                        table.SelectSingleNode("dbml:Type", nsm).AppendChild(assocElement);

                                        //Output messages
                                        if (!compareOnly) {
                                            output.OutputString("Added association " + memberName + " to " + parentTypeName + " corresponding to foreign key constraint " + fk.ConstraintName + "." + "\r\n");
                                        } else {
                                            string reason = "A foreign key constraint " + fk.ConstraintName + " with no corresponding class association on class " + parentTypeName + " was detected in the database. Parent table: " + fk.ParentTableQualifiedName + ", referenced table: " + fk.ReferencedTableQualifiedName;
                                            output.OutputString(reason + "\r\n");
                                            if (dbmlToDDL != null) {
                                                // In compare mode a database foreign key without a
                                                // model association is passed to DropFK with the
                                                // reason.
                                                dbmlToDDL.DropFK(schemaName, onlyTableName, fk.ConstraintName, reason);
                                            }
                                        }
                                    }
                                }
                                //Case 2: This is the parent table
                                else {
                                    if (preferences.ExcludeChildNavProp) {
                                        //Child assoc generation disabled
                                        continue;
                                    }

                                    // On the referenced side, the search is for a non-foreign-key
                                    // association to the parent type whose keys are swapped:
                                    // ThisKey holds the referenced columns and OtherKey the
                                    // foreign key columns.
                                    bool associationMissing = table.SelectNodes("dbml:Type/dbml:Association[not(@IsForeignKey) or @IsForeignKey='false'][@ThisKey='"
                                        + otherKeyCols + "' or @ThisKey='" + otherKeyColsRev + "' or not(@ThisKey)][@Type='" + parentTypeName + "'][@OtherKey='" + thisKeyCols + "' or @OtherKey='" + thisKeyColsRev + "' or not(@OtherKey)]", nsm).Count == 0;
                                    if (associationMissing) {
                                        string assocName = refTypeName + "_" + parentTypeName;
                                        // The collection-side member uses the entity-set naming
                                        // preferences, or the property preferences for a
                                        // one-to-one relation. A self-reference prefixes "Child".
                                        string memberName = NameTools.MemberName((fk.ParentTableQualifiedName == fk.ReferencedTableQualifiedName ? "Child" : "") + parentTypeName, (!isPK_FK_FK_Association) ? namePreferences.EntitySetPrefs
                                            : namePreferences.PropertyPrefs, null, NameContextEnum.Association);

                                        int counter = 1;
                                        if (!preferences.SmartNavigationNaming) {
                                            while (table.SelectSingleNode("dbml:Type/dbml:Column[@Member='" + memberName + "']", nsm) != null
                                                || table.SelectSingleNode("dbml:Type/dbml:Association[@Member='" + memberName + "']", nsm) != null) {
                                                memberName = memberName + counter.ToString();
                                                counter++;
                                            }
                                        } else {
                                            //When multiple column names map to the same name, then the current name is altered by
                                            //affixing the foreign key column of the other table
                                            //Check if there is already an association with conflicted name
                                            //If yes get it back and affix the FK column of that table
                                            if (table.SelectSingleNode("dbml:Type/dbml:Column[@Member='" + memberName + "']", nsm) != null
                                                || table.SelectSingleNode("dbml:Type/dbml:Association[@Member='" + memberName + "']", nsm) != null) {
                                                XmlElement assocNode = (XmlElement)table.SelectSingleNode("dbml:Type/dbml:Association[@Member='" + memberName + "']", nsm);
                                                if (assocNode != null) {
                                                    assocNode.SetAttribute("Member", assocNode.GetAttribute("Member") + "By" + assocNode.GetAttribute("OtherKey").Replace(",", ""));
                                                }
                                                // Here the existing association is renamed using its
                                                // OtherKey, and the new member gets the foreign
                                                // key's own member list as suffix.
                                                memberName = memberName + "By" + thisKeyCols.Replace(",", "");
                                            }
                                        }

                                        if (refTypeName != parentTypeName) {
                                            counter = 1;
                                            while (table.SelectSingleNode("dbml:Type/dbml:Association[@Name='" + assocName + "']", nsm) != null) {
                                                assocName = assocName + counter.ToString();
                                                counter++;
                                            }
                                        }

                                        XmlElement assocElement = dbmlFile.CreateElement("Association", nsm.LookupNamespace("dbml"));
                                        assocElement.SetAttribute("Name", assocName);
                                        assocElement.SetAttribute("Member", memberName);
                                        // Keys are swapped compared with the foreign-key side, and
                                        // IsForeignKey is written as "false" because this table is
                                        // not the child.
                                        assocElement.SetAttribute("ThisKey", otherKeyCols);
                                        assocElement.SetAttribute("OtherKey", thisKeyCols);
                                        assocElement.SetAttribute("Type", parentTypeName);
                                        assocElement.SetAttribute("IsForeignKey", isChildTable.ToString().ToLower());
                                        if (isPK_FK_FK_Association) {
                                            //Parent table label stored in the dbml should be "One"
                                            assocElement.SetAttribute("Cardinality", "One");
                                        }
                                        table.SelectSingleNode("dbml:Type", nsm).AppendChild(assocElement);

                                        //Output messages
                                        if (!compareOnly) {
                                            output.OutputString("Added association " + memberName + " to " + refTypeName + " corresponding to foreign key constraint " + fk.ConstraintName + "." + "\r\n");
                                        } else {
                                            // On the referenced side, compare mode only reports
                                            // the missing association and requests no DDL, because
                                            // the child side's pass handles the foreign key.
                                            output.OutputString("A new foreign key constraint " + fk.ConstraintName + " with no corresponding class association on class " + refTypeName + " was detected in the database. Parent table: " + fk.ParentTableQualifiedName + ", referenced table: " + fk.ReferencedTableQualifiedName + "\r\n");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Every association on this Type is checked, including those just added in Part A,
                // which will find their key. An association whose target type has no Table in the
                // model gets a count of zero and is removed.
                if (preferences.DroppedForeignKeys) {
                    foreach (XmlElement assoc in table.SelectNodes("dbml:Type/dbml:Association", nsm)) {
                        string assocName = assoc.GetAttribute("Name");
                        string memberName = assoc.GetAttribute("Member");
                        string thisKeyCols = assoc.GetAttribute("ThisKey");
                        string thisKeyColsRev = ReverseColOrder(thisKeyCols);
                        string otherKeyCols = assoc.GetAttribute("OtherKey");
                        string otherKeyColsRev = ReverseColOrder(otherKeyCols);
                        string otherTableType = assoc.GetAttribute("Type");
                        bool isForeignKey = assoc.GetAttribute("IsForeignKey").Equals("true", StringComparison.InvariantCultureIgnoreCase);

                        if (preferences.IgnoreAssociations.Contains(assocName)) {
                            if (preferences.VerboseOutput) {
                                output.OutputString("Ignoring association " + assocName + ". The association is on the ignore list." + "\r\n");
                            }
                            continue;
                        }

                        // The other side is found by the Name of its Type, and its schema is
                        // filled in as above only in schema-less mode.
                        XmlElement otherTable = (XmlElement)dbmlFile.SelectSingleNode("//dbml:Table[dbml:Type/@Name='" + otherTableType + "']", nsm);
                        string otherSchemaName = null;
                        string otherTableName = null;
                        int fkCount = 0;
                        if (otherTable != null) {
                            string otherTableQName = otherTable.GetAttribute("Name");
                            string otherTableMember = otherTable.GetAttribute("Member");
                            NameTools.UnQualifyTableName(otherTableQName, out otherSchemaName, out otherTableName);
                            if (string.IsNullOrEmpty(otherTableMember)) {
                                otherTableMember = otherTableName;
                            }
                            if (string.IsNullOrEmpty(otherSchemaName) && schemaLessHandler != null && preferences.SchemaLessMode) {
                                otherSchemaName = schemaLessHandler.GetTableSchemaName(otherTableName, otherTableMember);
                                otherTableQName = NameTools.QualifyTableName(otherSchemaName, otherTableName);
                            }
                            // A foreign-key association matches a foreign key that goes from this
                            // table to the other table, with column member lists equal to ThisKey
                            // and OtherKey in either order and ignoring case. An empty ThisKey or
                            // OtherKey matches any columns.
                            System.Func<DBForeignKey, bool> forwardMatch = delegate(DBForeignKey fk) {
                                if (fk.ParentTableName.Equals(onlyTableName, StringComparison.InvariantCultureIgnoreCase)
                                    && fk.ParentTableSchema.Equals(schemaName, StringComparison.InvariantCultureIgnoreCase)
                                    && fk.ReferencedTableName.Equals(otherTableName, StringComparison.InvariantCultureIgnoreCase)
                                    && fk.ReferencedTableSchema.Equals(otherSchemaName, StringComparison.InvariantCultureIgnoreCase)) {
                                    if (GetMemberNamesByColumn((XmlElement)table.SelectSingleNode("dbml:Type", nsm), fk.ParentColumns, nsm).Equals(thisKeyCols, StringComparison.InvariantCultureIgnoreCase)
                                        || GetMemberNamesByColumn((XmlElement)table.SelectSingleNode("dbml:Type", nsm), fk.ParentColumns, nsm).Equals(thisKeyColsRev, StringComparison.InvariantCultureIgnoreCase)
                                        || thisKeyCols == "") {
                                        return GetMemberNamesByColumn((XmlElement)otherTable.SelectSingleNode("dbml:Type", nsm), fk.ReferencedColumns, nsm).Equals(otherKeyCols, StringComparison.InvariantCultureIgnoreCase)
                                            || GetMemberNamesByColumn((XmlElement)otherTable.SelectSingleNode("dbml:Type", nsm), fk.ReferencedColumns, nsm).Equals(otherKeyColsRev, StringComparison.InvariantCultureIgnoreCase)
                                            || otherKeyCols == "";
                                    }
                                }
                                return false;
                            };

                            // A collection-side association matches a foreign key from the other
                            // table to this one, comparing this table's referenced columns with
                            // ThisKey and the other table's foreign key columns with OtherKey.
                            System.Func<DBForeignKey, bool> reverseMatch = delegate(DBForeignKey fk) {
                                if (fk.ReferencedTableName.Equals(onlyTableName, StringComparison.InvariantCultureIgnoreCase)
                                    && fk.ReferencedTableSchema.Equals(schemaName, StringComparison.InvariantCultureIgnoreCase)
                                    && fk.ParentTableName.Equals(otherTableName, StringComparison.InvariantCultureIgnoreCase)
                                    && fk.ParentTableSchema.Equals(otherSchemaName, StringComparison.InvariantCultureIgnoreCase)) {
                                    if (GetMemberNamesByColumn((XmlElement)table.SelectSingleNode("dbml:Type", nsm), fk.ReferencedColumns, nsm).Equals(thisKeyCols, StringComparison.InvariantCultureIgnoreCase)
                                        || GetMemberNamesByColumn((XmlElement)table.SelectSingleNode("dbml:Type", nsm), fk.ReferencedColumns, nsm).Equals(thisKeyColsRev, StringComparison.InvariantCultureIgnoreCase)
                                        || thisKeyCols == "") {
                                        return GetMemberNamesByColumn((XmlElement)otherTable.SelectSingleNode("dbml:Type", nsm), fk.ParentColumns, nsm).Equals(otherKeyCols, StringComparison.InvariantCultureIgnoreCase)
                                            || GetMemberNamesByColumn((XmlElement)otherTable.SelectSingleNode("dbml:Type", nsm), fk.ParentColumns, nsm).Equals(otherKeyColsRev, StringComparison.InvariantCultureIgnoreCase)
                                            || otherKeyCols == "";
                                    }
                                }
                                return false;
                            };

                            if (isForeignKey) {
                                fkCount = foreignKeys.Where(forwardMatch).Count();
                            } else {
                                fkCount = foreignKeys.Where(reverseMatch).Count();
                            }
                        }
                        //Check for missing FK but 2 way comparison - can't check for isFK - needs 2 href - case handled elswhere in the other FK as a missing association.
                        if (fkCount == 0) {
                            // The association is removed in both modes; in compare mode the model
                            // is not saved, so this only affects later checks in the same run.
                            assoc.ParentNode.RemoveChild(assoc);
                            if (!compareOnly) {
                                output.OutputString("The underlying foreign key for association "
                                    + assoc.SelectSingleNode("@Name").InnerText
                                    + " on table " + onlyTableName + " is no longer in the database. Dropping association." + "\r\n");
                            } else {
                                string reason = "The underlying foreign key for association "
                                    + assoc.SelectSingleNode("@Name").InnerText
                                    + " on table " + onlyTableName + " is not defined in the database.";
                                output.OutputString(reason + "\r\n");
                                // The DDL AddFK request is made only for foreign-key side
                                // associations whose other Table was found. The constraint name
                                // joins table, other table and unbracketed column names; for
                                // example Order to Customer on [CustomerID] gives
                                // "FK_Order_Customer_CustomerID".
                                if (dbmlToDDL != null && isForeignKey && otherTableName != null) {
                                    //otherSchemaName might be null but in this case we can still infer the schemaname from the dbml
                                    dbmlToDDL.AddFK(schemaName
                                        , onlyTableName
                                        , "FK_" + onlyTableName + "_" + otherTableName + "_" + string.Join("_", GetColumnNamesByMember(table, nsm, thisKeyCols).Select(n => n.Trim('[', ']')).ToArray()),
                                        otherSchemaName,
                                        otherTableName, GetColumnNamesByMember(table, nsm, thisKeyCols), GetColumnNamesByMember(otherTable, nsm, otherKeyCols), reason);
                                }
                            }
                        }                    }
                }

                current++;
                StatusBarExt.SetProgress(status, true, status.Text, current, total);
            }
            StatusBarExt.SetProgress(status, false, "", 0, 0);
            return true;
        }

        /// <summary>
        /// True only when the list has as many entries as the Type has Columns with IsPrimaryKey
        /// "true", and every listed column is found by exact Name and is a key column. For example,
        /// with key (A, B), the list [A, B] gives true and [A] gives false because of the count.
        /// </summary>
        private static bool IsColumnsPK(XmlElement tableType, List<string> columnList, XmlNamespaceManager nsm) {
            bool IsPK;
            IsPK = true;
            if (columnList.Count == tableType.SelectNodes("dbml:Column[@IsPrimaryKey='true']", nsm).Count) {
                foreach (string col in columnList) {
                    XmlElement fieldNode = (XmlElement)tableType.SelectSingleNode("dbml:Column[@Name='" + col + "']", nsm);
                    if (fieldNode != null) {
                        if (!string.Equals(fieldNode.GetAttribute("IsPrimaryKey"), "true", StringComparison.InvariantCultureIgnoreCase)) {
                            IsPK = false;
                            break;
                        }
                    } else {
                        IsPK = false;
                        break;
                    }
                }
            } else {
                IsPK = false;
            }
            return IsPK;
        }

        /// <summary>
        /// Maps a comma-joined member list such as "CustomerId,OrderDate" back to the Columns' Name
        /// attributes, searching by Member first and by Name second. Splitting on both commas and
        /// spaces, with empty entries removed, allows lists like "A, B". There is no further
        /// fallback, so a key matching neither ends in an exception that reaches the outer handler.
        /// </summary>
        private static List<string> GetColumnNamesByMember(XmlElement table, XmlNamespaceManager nsm, string keyCols) {
            List<string> returnValue = new List<string>();
            foreach (string keyCol in keyCols.Split(", ".ToCharArray(),  StringSplitOptions.RemoveEmptyEntries)) {
                XmlElement fkCol = (XmlElement)table.SelectSingleNode("dbml:Type/dbml:Column[@Member='" + keyCol + "']", nsm);
                if (fkCol == null) {
                    fkCol =  (XmlElement)table.SelectSingleNode("dbml:Type/dbml:Column[@Name='" + keyCol + "']", nsm);
                }
                returnValue.Add(fkCol.GetAttribute("Name"));
            }
            return returnValue;
        }

        /// <summary>
        /// Reverses a comma-joined list, so "A,B,C" becomes "C,B,A" and "A" stays "A". An empty
        /// string splits into one empty entry, builds ",", and the trim returns an empty string
        /// again.
        /// </summary>
        private static string ReverseColOrder(string columnList) {
            string[] colArr = columnList.Split(",".ToCharArray());
            string returnValue = string.Empty;
            for (int i = colArr.Length - 1; i >= 0; i--) {
                returnValue += colArr[i] + ",";
            }
            return returnValue.Substring(0, returnValue.Length - 1);
        }

        /// <summary>
        /// True only when every listed column has a CanBeNull other than empty or "false", so an
        /// empty list gives true. A column that cannot be found throws inside the loop, and the
        /// catch then returns true, which leaves out DeleteOnNull.
        /// </summary>
        private static bool AreColumnsNullable(XmlElement typeElement, List<string> columnNames, XmlNamespaceManager nsm) {
            try {
                bool colNullable = true;
                foreach (string columnName in columnNames) {
                    XmlElement column = (XmlElement)typeElement.SelectSingleNode("dbml:Column[@Name='" + columnName + "' or @Name='[" + columnName + "]']", nsm);
                    string colNullableFlag = column.GetAttribute("CanBeNull");
                    if (colNullableFlag == "" || colNullableFlag == "false")
                        colNullable = false;
                }
                return colNullable;
            } catch {
                return true;
            }
        }

        /// <summary>
        /// For every table whose primary key was marked as dropped, asks the DDL builder to add the
        /// key back using the base Type's current key Columns. Tables are matched by exact string
        /// equality with the Table Name attribute, and a table with no key Columns gets no request.
        /// </summary>
        private static void AddDDLPKs(XmlDocument dbmlFile, XmlNamespaceManager nsm, List<string> tablesWithDroppedPK, ModelToDDL dbmlToDDL) {
            XmlNodeList tables = dbmlFile.DocumentElement.SelectNodes("dbml:Table", nsm);
            foreach (XmlElement table in tables) {
                string tableName = table.SelectSingleNode("@Name").InnerText; 
                if (tablesWithDroppedPK.Contains(tableName)) {
                    string schemaName = null, onlyTableName = null;
                    NameTools.UnQualifyTableName(tableName, out schemaName, out onlyTableName);
                    XmlNodeList pkNodes = table.SelectNodes("dbml:Type/dbml:Column[@IsPrimaryKey='true']", nsm);
                    if (pkNodes.Count > 0) {
                        dbmlToDDL.AddPK(schemaName, onlyTableName, pkNodes, "Re-adding dropped PK to table " + NameTools.QualifyTableName(schemaName, onlyTableName));
                    }
                }
            }
        }
    }
}
