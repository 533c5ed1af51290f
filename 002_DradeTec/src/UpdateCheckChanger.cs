/*
 * Sets the Linq-to-SQL UpdateCheck attribute on DBML columns, choosing them by database type and
 * primary-key status as picked in a dialog. ChangeUpdateCheck checks the active document, shows
 * the options, closes the document, edits the DBML XML on disk and saves it. It then reopens and
 * saves the document so the generated code is refreshed. The Output pane and status bar are kept
 * in static fields that the finally block also uses, and a static counter numbers the pane for
 * each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using VSLangProj;

namespace DradeTec
{
    internal static class UpdateCheckChanger
    {

        internal static void ChangeUpdateCheck(DTE2 applicationObject, Document document)        
        {
            // The wait cursor is turned off while the dialog is open, turned on again after OK,
            // and reset in finally.
            Application.UseWaitCursor = true;
                      
            _output = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio DBML/EDMX Tools Concurrency Mode Update #" + _concurrencyModeChangerCount.ToString());
            applicationObject.Windows.Item(Constants.vsWindowKindOutput).Activate();
            _output.Activate();
            _concurrencyModeChangerCount++;
            _status = applicationObject.StatusBar;

            try
            {

                


                ProjectItem projectItem = document.ProjectItem;
                Project applicationProject = projectItem.ContainingProject;

                string fileName = document.FullName;
                if (!fileName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                {
                    _output.OutputString("The active document is not a Linq-to-SQL DBML document.\r\n");
                    return;
                }

                if (document.ReadOnly)
                {
                    _output.OutputString("The active document is readonly.\r\n");
                    return;
                }


                UpdateCheckOptions dlg = new UpdateCheckOptions();
                Application.UseWaitCursor = false;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    Application.UseWaitCursor = true;
                    // save and close the current document
                    string mode = (dlg.UpdateCheckMode).ToString();
                    bool pk = dlg.ApplyToPK;
                    bool notPk = dlg.ApplyToScalar;
                    List<string> types = dlg.ApplyToTypes;

                    document.Close(document.Saved ? vsSaveChanges.vsSaveChangesNo : vsSaveChanges.vsSaveChangesYes);

                    XmlNamespaceManager xmlNSMgr;
                    XmlDocument doc = DBMLFile.LoadDBMLFile(fileName, out xmlNSMgr);

                    // Every Type element in the file is visited, wherever it is nested.
                    foreach (XmlElement table in doc.DocumentElement.SelectNodes("//dbml:Type", xmlNSMgr))
                    {
                        string typeName = table.GetAttribute("Name");

                        foreach (XmlElement col in table.SelectNodes("dbml:Column", xmlNSMgr))
                        {

                            string member = col.GetAttribute("Member");
                            if (string.IsNullOrEmpty(member))
                                member = col.GetAttribute("Name");

                            bool primarykey = col.GetAttribute("IsPrimaryKey").Equals("true", StringComparison.InvariantCultureIgnoreCase);
                            // DbType is lowercased and cut at the first space or parenthesis, so
                            // NVarChar(50) NOT NULL becomes nvarchar before it is looked up in
                            // types.
                            string dbtype = col.GetAttribute("DbType").ToLower();

                            if (dbtype.Contains(" ") || dbtype.Contains("("))
                            {
                                dbtype = dbtype.Substring(0, dbtype.IndexOfAny(new char[] { ' ', '(' }));

                            }


                            if (types.Contains(dbtype))
                            {
                                // Primary-key columns change only when ApplyToPK is set, and other
                                // columns only when ApplyToScalar is set.
                                if (primarykey)
                                {
                                    if (pk)
                                    {
                                        col.SetAttribute("UpdateCheck", mode);
                                        _output.OutputString("Set UpdateCheck to " + mode + " for " + typeName + "." + member + "\r\n");
                                    }
                                }
                                if (!primarykey)
                                {
                                    if (notPk)
                                    {
                                        col.SetAttribute("UpdateCheck", mode);
                                        _output.OutputString("Set UpdateCheck to " + mode + " for " + typeName + "." + member + "\r\n");
                                    }
                                }
                            }
                        }
                    }
                    
                    doc.Save(fileName);

                    //reopen for saving the C#/VB/etc. file. 
                    {
                        // Reopening and saving the document lets the designer write the generated
                        // code file again.
                        EnvDTE.Window win = VSProject.OpenFile(applicationObject, projectItem, fileName);
                        win.Document.Save(fileName);
                    }

                }
            }
            catch (Exception x)
            {
                _output.OutputString("Updating concurrency mode failed due to exception: " + x.ToString() + "\r\n");
            }
            finally
            {
                // Runs on every exit, including the early returns, clearing the status bar and
                // progress display.
                _status.Text = "";
                _status.SetProgress(false, "", 0, 0);

                applicationObject.Windows.Item(Constants.vsWindowKindOutput).Activate();
                if (_output != null)
                {
                    _output.Activate();
                }
                Application.UseWaitCursor = false;
            }

        }

        /// <summary>
        /// Static so the finally block can reach the pane; it is replaced on each run.
        /// </summary>
        static OutputWindowPane _output = null;
        static StatusBar _status = null;

        static int _classCount = 0;
        static int _classNumber = 0;

        #region DBML File Conformation 

 

        /// <summary>
        /// Starts at 1 and grows by one with each run, numbering the Output panes.
        /// </summary>
        static int _concurrencyModeChangerCount = 1;

        #endregion

    }
}
