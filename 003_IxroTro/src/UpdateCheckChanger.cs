/*
 * Sets the UpdateCheck attribute on chosen DBML columns in an open Visual Studio document.
 * ChangeUpdateCheck opens a fresh numbered output pane for logging and rejects non-.dbml or
 * read-only documents. It asks UpdateCheckOptions for the mode, column types and PK/non-PK scope.
 * It then closes the document, saving it first if it has unsaved edits, and rewrites the file on
 * disk. Finally it reopens the file through VSProject.OpenFile and saves it again. Errors are
 * written to the pane rather than thrown, and the finally block always restores the status bar,
 * output window and cursor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Linq;
using System.Xml;

namespace IxroTro
{
    internal static class UpdateCheckChanger
    {
        /// <summary>
        /// Starts at 1 and grows by one per call, so each run logs to its own pane, numbered 1, 2,
        /// 3 and so on.
        /// </summary>
        private static int _concurrencyModeChangerCount = 1;

        private static EnvDTE.OutputWindowPane _output = null;
        private static EnvDTE.StatusBar _status = null;
        private static int _classCount = 0;
        private static int _classNumber = 0;

       
        internal static void ChangeUpdateCheck(EnvDTE80.DTE2 applicationObject, EnvDTE.Document document)
        {
            Application.UseWaitCursor = true;

            _output =
                applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio DBML/EDMX Tools Concurrency Mode Update #" + _concurrencyModeChangerCount.ToString());
            applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
            _output.Activate();
            _concurrencyModeChangerCount++;
            _status = applicationObject.StatusBar;
            
            

            try
            {
                EnvDTE.ProjectItem dbmlPrjItm = document.ProjectItem;
                EnvDTE.Project project = dbmlPrjItm.ContainingProject;
                String dbmlFileName = document.FullName;
                // Case-insensitive, so "Model.DBML" is accepted too.
                if (dbmlFileName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!document.ReadOnly)
                    {
                        
                        UpdateCheckOptions ucOptions = new UpdateCheckOptions();
                        // Cleared while the modal dialog is open and set again only if the user
                        // confirms; on Cancel nothing is changed and the document stays open.
                        Application.UseWaitCursor = false;
                        DialogResult result = ucOptions.ShowDialog();
                        if (result == DialogResult.OK)
                        {
                            Application.UseWaitCursor = true;
                            // The enum member's name becomes the attribute text written to each
                            // column.
                            String updateCheckModeSetting = ucOptions.UpdateCheckMode.ToString();
                            bool applyToPK = ucOptions.ApplyToPK;
                            bool applyToScalar = ucOptions.ApplyToScalar;
                            List<String> applyToTypes = ucOptions.ApplyToTypes;

                            // The editor copy is closed before editing the file, so unsaved edits
                            // are flushed to disk first and the later Save on disk is not
                            // overwritten by a stale editor buffer.
                            document.Close(document.Saved ?  EnvDTE.vsSaveChanges.vsSaveChangesNo : 
                                EnvDTE.vsSaveChanges.vsSaveChangesYes );


                            System.Xml.XmlNamespaceManager ns;
                            XmlDocument dbmlDoc = DBMLFile.LoadDBMLFile(dbmlFileName, out ns);

                            // The "//" axis visits every dbml:Type at any depth, nested ones
                            // included; columns are taken only as direct children of each type.
                            foreach (XmlElement entityEl in dbmlDoc.DocumentElement.SelectNodes("//dbml:Type",ns))
                            {
                                String entityName = entityEl.GetAttribute("Name");
                                foreach (XmlElement propEl in entityEl.SelectNodes("dbml:Column",ns))
                                {
                                    String memberName = propEl.GetAttribute("Member");
                                    if (String.IsNullOrEmpty(memberName))
                                    {
                                        memberName = propEl.GetAttribute("Name");
                                    }
                                    bool isPK = propEl.GetAttribute("IsPrimaryKey").Equals("true", StringComparison.InvariantCultureIgnoreCase);
                                    // Reduced to the bare lowercase type name, for example
                                    // "NVarChar(50) NOT NULL" becomes "nvarchar" and "Int NOT
                                    // NULL" becomes "int". The list lookup below is
                                    // case-sensitive, so only lowercase entries in ApplyToTypes
                                    // can match.
                                    String propType = propEl.GetAttribute("DbType").ToLower();
                                    if (propType.Contains(" ") || propType.Contains("("))
                                        propType = propType.Substring(0, propType.IndexOfAny(new Char[]{' ','('}));

                                    if (applyToTypes.Contains(propType))
                                    {
                                        // A primary-key column changes only when ApplyToPK is set,
                                        // and any other column only when ApplyToScalar is set;
                                        // both still need a listed type.
                                        if (isPK)
                                        {
                                            if (applyToPK)
                                            {
                                                propEl.SetAttribute("UpdateCheck", updateCheckModeSetting);
                                                _output.OutputString("Set UpdateCheck to " + updateCheckModeSetting + " for " + entityName + "." + memberName + "\r\n");
                                            }
                                        }
                                        else
                                        {
                                            if (applyToScalar)
                                            {
                                                propEl.SetAttribute("UpdateCheck", updateCheckModeSetting);
                                                _output.OutputString("Set UpdateCheck to " + updateCheckModeSetting + " for " + entityName + "." + memberName + "\r\n");
                                            }
                                        }
                                    }
                                }
                            }
                            dbmlDoc.Save(dbmlFileName);


                            // OpenFile returns null when both of its open attempts fail; the
                            // exception from the next line then goes to the catch and is logged.
                            EnvDTE.Window window = VSProject.OpenFile(applicationObject, dbmlPrjItm, dbmlFileName);

                            window.Document.Save(dbmlFileName);
                        }
                    }
                    else
                    {
                        _output.OutputString("The active document is readonly.\r\n");
                    }
                }
                else
                {
                    _output.OutputString("The active document is not a Linq-to-SQL DBML document.\r\n");
                }
            }
            catch (Exception ex)
            {
                _output.OutputString("Updating concurrency mode failed due to exception: " + ex.ToString() + "\r\n");
            }
            finally
            {
                // Runs on success, cancel, rejection and failure alike, so the wait cursor and
                // status bar never stay in their busy state.
                _status.Text = "";
                _status.SetProgress(false, "", 0, 0);
                applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
                if (_output != null)
                    _output.Activate();
                Application.UseWaitCursor = false;
            }

        }
     
    }
}
