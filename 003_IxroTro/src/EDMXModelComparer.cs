/*
 * Compares an open .edmx entity model with its database inside the IDE, and writes progress to a
 * new numbered output pane. ShowModelComparer checks and saves the document, resolves and
 * validates a connection string, may write it to the project config, and then shows a modal
 * comparison dialog. The dialog's status, log and DDL events go to three static handlers. Those
 * handlers depend on static fields that ShowModelComparer sets before the dialog opens, so they
 * only work while it is showing. If the user clicks OK, the model is reopened from disk and its
 * custom tool is rerun.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using StatusBar = EnvDTE.StatusBar;
using EnvDTE80;
using System.Collections;
using System.Windows.Forms;

namespace IxroTro
{
    internal static class EDMXModelComparer
    {
        /// <summary>
        /// Starts at 1 and goes up once per call, so successive runs get the pane suffixes "#1",
        /// "#2" and so on.
        /// </summary>
        private static int _modelCompareCount = 1;
        /// <summary>
        /// This field and the ones below hold state that the event handlers share with
        /// ShowModelComparer, because the handlers get no other context.
        /// </summary>
        private static DTE2 _applicationObject = null;
        private static Window _ddlWindow = null;
        private static string _currentModelFile = null;
        private static string _currentDDLFile = null;

        private static OutputWindowPane _outputWindow = null;
        private static StatusBar _statusBar = null;

        internal static void ShowModelComparer(DTE2 applicationObject, Document document)
        {
            _applicationObject = applicationObject;

            // The pane is created before the try so that the early returns, the catch block and
            // the finally block can all write to it.
            OutputWindowPane outputWindow = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio EDMX Tools Model Comparison #" + _modelCompareCount.ToString());
            applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();

            outputWindow.Activate();

            // The counter goes up before any check, so a rejected document still uses up a number.
            _modelCompareCount++;

            try
            {

                if (false == document.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                {
                    outputWindow.OutputString("The active document is not a ADO.NET Entity Data Model document.\r\n");
                    return;
                }

                if (document.ReadOnly)
                {
                    outputWindow.OutputString("The active document is readonly.\r\n");
                    return;
                }

                Application.UseWaitCursor = true;

                string fileName = document.FullName;
                _currentModelFile = fileName;

                if (false == document.Saved)
                {
                    // Unsaved edits are written first because EDMXFile is built from the file path
                    // and not from the editor buffer.
                    document.Save(fileName);
                }

                ProjectItem item = document.ProjectItem;
                string projectPath = VSProject.GetProjectPath(item);

                GarbelioEDMXTools.EDMXFile edmx = null;
                try
                {
                    edmx = new GarbelioEDMXTools.EDMXFile(fileName);
                }
                catch (NotSupportedException)
                {
                    string msg = "The EDMX file is in an unexpected/unsupported format, possibly migrated from Visual Studio 2008.\r\n" +
                        "The Model Comparer supports Entity Framework v4 / VS2010-generated models only.";
                    outputWindow.OutputString(msg + "\r\n");
                    MessageBox.Show(msg, AddinSettings.Settings.AppName);
                    return;
                }

                // The container name is the key used both to read and to write the connection
                // string in the project config.
                string containerName = edmx.ConceptualModel.ContainerName;
                string connectStringOrg = null;
                DBServerVersion dbServerVersion = DBServerVersion.Unknown;
                
                //Check if project connstring for this EDMX file is available:
                if (String.IsNullOrEmpty(connectStringOrg))
                {
                    ProjectConfigFile projectConfig = new ProjectConfigFile(_applicationObject,
                    item.ContainingProject);
                    connectStringOrg = projectConfig.GetConnectionString(containerName);
                }

                if (String.IsNullOrEmpty(connectStringOrg))
                {
                    // This is the second source: compare options loaded for this model file, used
                    // only when the project config has no entry.
                    EDMXCompareOptions edmxCfg = EDMXCompareOptions.LoadOptions(fileName);
                    connectStringOrg = edmxCfg.ConnectString;
                    edmxCfg = null;
                }

                if (String.IsNullOrEmpty(connectStringOrg))
                {
                    // This is the last fallback, a template with a placeholder catalog that
                    // validation may then change.
                    connectStringOrg = "Data Source=(local);Initial Catalog=[database];Integrated Security=true;MultipleActiveResultSets=True;";
                }

                bool persistConnectString;
                string persistableConnectString;
                string connectString = connectStringOrg;
                // connectString is passed by ref and may be replaced. The dialog gets that result,
                // while the config write below uses the separate persistable form.
                if (false == DBTools.ValidateConnectString(ref connectString, out persistableConnectString,
                     out persistConnectString, out dbServerVersion, projectPath, _applicationObject))
                {
                    outputWindow.OutputString("Unable to connect to the database; can not compare the Entity Data Model with the database.\r\n");
                    return;
                }

                // The string is written to the project config only when it may be persisted. It is
                // built from the persistable string (|DataDirectory| unresolved) and the model file.
                if (persistConnectString)
                {

                    ProjectConfigFile projectConfig = new ProjectConfigFile(_applicationObject,
                    item.ContainingProject);
                    string edmxConnectString = EDMXUtils.MakeConnectionString(persistableConnectString, fileName);

                    projectConfig.SetConnectionString(containerName, edmxConnectString, "System.Data.EntityClient");
                }

                // These are assigned only after validation succeeds and before ShowDialog, because
                // the log and status handlers use them while the dialog runs.
                _outputWindow = outputWindow;
                _statusBar = _applicationObject.StatusBar;

                EDMXModelComparerDialog dialog = new EDMXModelComparerDialog();
                dialog.EDMXFileName = fileName;
                dialog.EDMXFile = edmx;
                dialog.DBServerVersion = dbServerVersion;
                dialog.ConnectString = connectString;
                dialog.PersistConnectstring = persistConnectString;
                dialog.ProjectItem = item;
                dialog.StatusUpdate += new EventHandler<StatusEventArgs>(CompareDialog_StatusUpdate);
                dialog.LogUpdate += new EventHandler<LogEventArgs>(CompareDialog_LogUpdate);
                dialog.DDLUpdated += new EventHandler<DDLEventArgs>(compareDialog_DDLUpdated);

                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // The editor copy is closed without saving so that reopening it picks up what
                    // the dialog wrote to disk.
                    document.Close(vsSaveChanges.vsSaveChangesNo);
                    Window w = VSProject.OpenFile(applicationObject, item, fileName);
                    
                    try
                    {
                        // A project item of a different type makes this cast throw, and the catch
                        // then tries saving the reopened document instead. The first exception's
                        // message is reported only if that save also fails.
                        VSLangProj.VSProjectItem vspi = (VSLangProj.VSProjectItem)w.ProjectItem.Object;
                        if (null != vspi)
                        {
                            vspi.RunCustomTool();
                        }
                    }
                    catch (Exception exx)
                    {
                        try
                        {
                            w.Document.Save(fileName);
                        }
                        catch
                        {
                            outputWindow.OutputString("Code [re]-generation failed. " + exx.Message);
                        }
                    }

                    outputWindow.OutputString("Completed model <-> DB comparison.\r\n");
                }
                else
                {
                    outputWindow.OutputString("Model <-> DB comparison was cancelled by the user.\r\n");
                }

            }

            catch (Exception ex)
            {
                // ToString includes the exception type and stack trace, not just the message.
                outputWindow.OutputString("Model <-> DB comparison failed due to exception: " + ex.ToString() + "\r\n");
            }

            finally
            {
                // The finally block also runs after each early return, so the wait cursor is
                // cleared and the pane is brought forward on every path.
                Application.UseWaitCursor = false;

                if (null != outputWindow)
                {
                    applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
                    outputWindow.Activate();
                }

                // Clearing the DDL file and window makes the next run's first DDL event create a
                // new timestamped file.
                _ddlWindow = null;
                _currentDDLFile = null;
                _currentModelFile = null;
                _applicationObject = null;
            }

        }

        /// <summary>
        /// On the first event of a run, the file name is the model path plus a yyyyMMdd HHmmss
        /// stamp and ".sql", so ".edmx" stays inside the name. Later events in the same run reuse
        /// that file. Its open window is closed without saving, the file is overwritten, and then
        /// it is reopened so the editor shows the new DDL.
        /// </summary>
        private static void compareDialog_DDLUpdated(object sender, DDLEventArgs e)
        {
            if (null == _currentDDLFile)
            {
                _currentDDLFile = _currentModelFile + DateTime.Now.ToString("yyyyMMdd HHmmss") + ".sql";
            }

            if (null != _ddlWindow)
            {
                _ddlWindow.Close(vsSaveChanges.vsSaveChangesNo);
                _ddlWindow = null;
            }

            // StreamWriter created with a path replaces any existing content instead of appending
            // to it.
            StreamWriter sw = new StreamWriter(_currentDDLFile);
            sw.Write(e.SQLDDL);

            sw.Flush();
            sw.Close();

            _ddlWindow = _applicationObject.ItemOperations.OpenFile(_currentDDLFile, EnvDTE.Constants.vsViewKindPrimary);
            _ddlWindow.Activate();
            _ddlWindow.Visible = true;
        }
        /// <summary>
        /// Each log line is written with its own CRLF, because OutputString adds no line break.
        /// </summary>
        private static void CompareDialog_LogUpdate(object sender, LogEventArgs e)
        {
            _outputWindow.OutputString(e.LogLine + "\r\n");
        }

        /// <summary>
        /// The status bar object is captured once per run, so every update goes to the same IDE
        /// status bar.
        /// </summary>
        private static void CompareDialog_StatusUpdate(object sender, StatusEventArgs e)
        {
            _statusBar.Text = e.StatusText;
        }
    }
}
