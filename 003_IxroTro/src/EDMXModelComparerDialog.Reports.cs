/*
 * Builds and shows the difference reports of the EDMX comparer dialog, and turns checked tree
 * nodes into a list of selected model objects. LoadReport runs on the UI thread and records the
 * requested template and refresh ID under _reportStateLock. It then queues GetReportHTML on the
 * thread pool, which builds the HTML and keeps it only if that pair is still current, then posts
 * UpdateReportBrowser back through _uiContext. The save handler writes the stored title and HTML
 * into the embedded blank page. The template dropdown must be filled by LoadReportTemplates before
 * LoadReport casts its selected item, and InitializeReportViewer loads the page whose body the
 * report replaces.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;


using GarbelioEDMXTools;

namespace IxroTro {
    internal partial class EDMXModelComparerDialog : Form {
        #region treeview stuff

        /// <summary>
        /// Fixed string keys grouped by kind of database or model object; each value is only the
        /// key text, and none of them is read in this file.
        /// </summary>
        private static class TreeIcons {
            internal readonly static string Blank = "BLANK";

            internal readonly static string DB = "DB";
            internal readonly static string Loading = "LOADING";
            internal readonly static string Loading2 = "LOADING2";

            internal readonly static string Missing = "MISSING";
            internal readonly static string Changed = "CHANGED";

            internal readonly static string Table = "TBL";
            internal readonly static string MissingTable = "MISSING_TBL";
            internal readonly static string PKColumn = "PKCOL";
            internal readonly static string Column = "COL";
            internal readonly static string MissingColumn = "MISSING_COL";
            internal readonly static string MissingPKColumn = "MISSING_PKCOL";
            internal readonly static string ChangedColumn = "CHANGED_COL";
            internal readonly static string ChangedPKColumn = "CHANGED_PKCOL";
            internal readonly static string FKFrom = "FK_FROM";
            internal readonly static string FKTo = "FK_TO";

            internal readonly static string Proc = "PROC";
            internal readonly static string Func = "FUNC";
            internal readonly static string MissingProc = "MISSING_PROC";
            internal readonly static string MissingFunc = "MISSING_FUNC";
            internal readonly static string ChangedProc = "CHANGED_PROC";
            internal readonly static string ChangedFunc = "CHANGED_FUNC";

            internal readonly static string Model = "MODEL";

            internal readonly static string EntitySet = "ESET";
            internal readonly static string EntityType = "ETYPE";
            internal readonly static string Property = "PROP";
            internal readonly static string NavProperty = "NAVPROP";
            internal readonly static string Association = "ASSOC";
            internal readonly static string Junction = "JUNCTION";

            internal readonly static string MissingJunction = "MISSINGJUNCTION";

            internal readonly static string InheritedColumn = "INHERITEDCOL";

            internal readonly static string InferredFK = "INFERREDFK";
        }

        /// <summary>
        /// Missing is given the same value as New, so the two compare equal and cannot be told
        /// apart once stored; GetSelectedCSDLObjects records nodes under "{missing}" as New.
        /// </summary>
        private enum ObjectStatusEnum {
            None = 0,
            New = 1,
            Changed = 2,
            Missing = New,
        }
        
        #endregion


        /// <summary>
        /// Walks the tree recursively and returns one tuple per checked, tagged node: its status,
        /// the object it selects, and the objects selected beneath it. Unchecked nodes contribute
        /// only what is found below them. Status is "{missing}" for New; any other value, including
        /// null, yields Changed.
        /// </summary>
        private List<Tuple<ObjectStatusEnum, object, List<object>>> GetSelectedCSDLObjects(TreeNodeCollection treeNodeCollection, int level, string status) {
            List<Tuple<ObjectStatusEnum, object, List<object>>> selectedObjects = new List<Tuple<ObjectStatusEnum, object, List<object>>>();

            foreach(TreeNode node in treeNodeCollection) {
                string nodeName = node.Name;

                // A brace-wrapped name sets the status for this node's subtree, and for later
                // siblings in the same loop as well, since the variable is not reset. With
                // siblings "{missing}" then "Orders", Orders is also treated as missing.
                if(nodeName.StartsWith("{") && nodeName.EndsWith("}")) {
                    status = nodeName;
                }

                // A checked node whose tag matches none of the types below adds nothing, and its
                // children are not searched, because the else branch is skipped.
                if(node.Checked && node.Tag != null) {
                    Tuple<ObjectStatusEnum, object, List<object>> t = null;
                    ObjectStatusEnum s = ObjectStatusEnum.None;

                    // An entity set produces one tuple per child node, pairing the set with that
                    // child's entity type; a child whose tag is some other type makes the cast
                    // throw.
                    if(node.Tag is ModelEntitySet) {
                        ModelEntitySet set = (ModelEntitySet)node.Tag;
                        s = (status == "{missing}") ? ObjectStatusEnum.New : ObjectStatusEnum.Changed;
                        foreach(TreeNode child in node.Nodes) {
                            t = new Tuple<ObjectStatusEnum, object, List<object>>(s, new Tuple<ModelEntitySet, ModelEntityType>(set, (ModelEntityType)child.Tag), new List<object>());
                            // Only the objects found beneath the child are kept, not their
                            // statuses, and the list may be empty.
                            t.Item3.AddRange(from mp in GetSelectedCSDLObjects(child.Nodes, level + 1, status) select mp.Item2);

                            selectedObjects.Add(t);
                        }
                        // Cleared because the per-child tuples were already added, so the add
                        // after the type checks must not add the last one again.
                        t = null;
                    }
                    else if(node.Tag is ModelEntityType) {
                        ModelEntityType type = (ModelEntityType)node.Tag;
                        s = (status == "{missing}") ? ObjectStatusEnum.New : ObjectStatusEnum.Changed;

                        // The tuple holds the type's entity set, not the type itself, and the
                        // objects checked beneath the type's node.
                        t = new Tuple<ObjectStatusEnum, object, List<object>>(s, type.EntitySet, new List<object>());
                        t.Item3.AddRange(from mp in GetSelectedCSDLObjects(node.Nodes, level + 1, status) select mp.Item2);
                    }
                    else if(node.Tag is ModelAssociationSet) {
                        ModelAssociationSet assocSet = (ModelAssociationSet)node.Tag;
                        s = (status == "{missing}") ? ObjectStatusEnum.New : ObjectStatusEnum.Changed;

                        t = new Tuple<ObjectStatusEnum, object, List<object>>(s, assocSet, new List<object>());
                    }
                    else if(node.Tag is ModelMemberProperty) {
                        ModelMemberProperty mp = (ModelMemberProperty)node.Tag;
                        s = (status == "{missing}") ? ObjectStatusEnum.New : ObjectStatusEnum.Changed;

                        t = new Tuple<ObjectStatusEnum, object, List<object>>(s, mp, new List<object>());
                    }
                    else if(node.Tag is Tuple<ModelMemberProperty, StoreMemberProperty>) {
                        var memberPair = (Tuple<ModelMemberProperty, StoreMemberProperty>)node.Tag;
                        s = (status == "{missing}") ? ObjectStatusEnum.New : ObjectStatusEnum.Changed;

                        t = new Tuple<ObjectStatusEnum, object, List<object>>(s, memberPair, new List<object>());
                    }

                    if(t != null) selectedObjects.Add(t);
                }
                else {
                    // Also reached by checked nodes with no tag, so their checked descendants are
                    // still collected.
                    selectedObjects.AddRange(GetSelectedCSDLObjects(node.Nodes, level + 1, status));
                }
            }
            return selectedObjects;
        }

        private void btnSettings_Click(object sender, EventArgs e) {
            try {
                EDMXCompareOptionsDialog dlg = new EDMXCompareOptionsDialog();
                dlg.CompareOptions = _compareOptions;
                DialogResult dr = dlg.ShowDialog();
                if(dr == DialogResult.OK) {
                    // The inheritance dropdown is shown only for the ModelFirstMinimal strategy,
                    // and it gets index 0 when nothing is selected. After OK the comparison is
                    // always rerun.
                    ddlInheritanceStrategy.Visible = _compareOptions.ModelFirstOptions.InheritanceStrategy == EDMXInheritanceStrategyEnum.ModelFirstMinimal;
                    if(ddlInheritanceStrategy.SelectedIndex < 0) ddlInheritanceStrategy.SelectedIndex = 0;
                    Recompare();
                }
            } catch(Exception exc) {
                ReportError(exc);
            }
        }

        private void btnNamingRules_Click(object sender, EventArgs e) {
            try {
                NamingPreferences dlg = new NamingPreferences();
                dlg.NamePreferences = _namePreferences;
                dlg.EDMXFile = EDMXFile.EDMXDocument;
                dlg.NameSpaceManager = EDMXFile.NSM;
                if(dlg.ShowDialog() == DialogResult.OK) {
                    // The external tool name is copied to the static NameTools setting only when
                    // it is enabled; on cancel nothing changes.
                    if(_namePreferences.UseExternalNameTool) {
                        NameTools.ExternalNameToolName = _namePreferences.ExternalNameTool;
                    }
                }
            } catch(Exception exc) {
                ReportError(exc);
            }
        }

        private void tabMain_Selecting(object sender, TabControlCancelEventArgs e) {
            try {
                // Selecting fires before the tab is shown, so the report starts loading as the tab
                // opens.
                if(e.TabPage == tpReports) {
                    LoadReport();
                }
            }
            catch(Exception exc) {
                ReportError(exc);
            }
        }

        private void ddlReportTemplate_SelectionChangeCommitted(object sender, EventArgs e) {
            LoadReport();
        }

        private void LoadReport() {
            try {
                string templateName = (string)ddlReportTemplate.SelectedValue;
                string reportTitle = ((Tuple<string, string, string>)ddlReportTemplate.SelectedItem).Item2;

                // While a comparison is running, only a notice is shown. Otherwise a new report is
                // requested only if the template or the refresh ID changed since the last request,
                // so picking the same report again does nothing.
                if(_comparingSchemaToModel == false && _comparingSchemaToSchema == false) {
                    if(_currentReportTemplate != templateName || _currentReportDataID != _refreshID) {
                        Application.UseWaitCursor = true;
                        ShowProgressDialog();

                        btnPrintReport.Enabled = false;
                        btnSave.Enabled = false;

                        lblReportDescription.Text = ((Tuple<string, string, string>)ddlReportTemplate.SelectedItem).Item3;
                        lblReportDescription.Refresh();

                        brwReportViewer.Document.Body.InnerHtml = "Loading...";

                        // Both values are set together under the lock, so the worker's staleness
                        // check never sees a new template paired with an old ID.
                        lock(_reportStateLock) {
                            _currentReportTemplate = templateName;
                            _currentReportDataID = _refreshID;
                        }
                        // The state carries the template, the refresh ID as it was at request
                        // time, and the title that is stored later only if the request is still
                        // current.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(GetReportHTML), new Tuple<string, Guid, string>(templateName, _refreshID, reportTitle));
                    }
                }
                else if(_comparingSchemaToModel || _comparingSchemaToSchema) {
                    brwReportViewer.Document.Body.InnerHtml = "Comparison in progress...";
                }
            }
            finally {
                // Runs even when an exception escapes. The progress dialog and wait cursor end
                // here, as soon as the work is queued, not when the HTML arrives.
                HideProgressDialog();
                Application.UseWaitCursor = false;
            }
        }

        private readonly object _reportStateLock = new object();

        /// <summary>
        /// Runs on a thread-pool thread and builds the HTML outside the lock, so a slow report does
        /// not hold up new requests.
        /// </summary>
        private void GetReportHTML(object state) {
            var t = (Tuple<string, Guid, string>)state;

            // Title and HTML are written only after the staleness check, so a superseded request
            // cannot overwrite the fields later read by save.
            string html = _modelDiffReport.GetReportHTML(t.Item1);

            lock(_reportStateLock) {
                // A result is discarded if LoadReport has since recorded another template or
                // refresh ID. Example: report A is queued, then B; when A finishes, the current
                // template is B and A is dropped.
                if(_currentReportTemplate == t.Item1 && _currentReportDataID == t.Item2) {
                    _reportTitle = t.Item3;
                    _reportHTML = html;
                    // Post returns at once and runs the update on the UI thread. Errors there are
                    // passed to ReportError, since this worker thread cannot show them.
                    _uiContext.Post(delegate(object v) {
                        try {
                            UpdateReportBrowser();
                        }
                        catch(Exception exc) {
                            ReportError(exc);
                        }
                    }, null);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread through the posted delegate. Print and save are enabled here
        /// because LoadReport disabled them when the request started.
        /// </summary>
        private void UpdateReportBrowser() {
            Application.UseWaitCursor = true;
            ShowProgressDialog();

            brwReportViewer.Document.Title = _reportTitle;
            brwReportViewer.Document.Body.InnerHtml = _reportHTML;

            btnPrintReport.Enabled = true;
            btnSave.Enabled = true;

            HideProgressDialog();
            Application.UseWaitCursor = false;
        }

        private void btnSave_Click(object sender, EventArgs e) {
            try {
                using(SaveFileDialog dlg = new SaveFileDialog()) {
                    dlg.Filter = "HTML file (*.htm)|*.htm";
                    dlg.AddExtension = true;
                    dlg.DefaultExt = ".htm";
                    DialogResult res = dlg.ShowDialog();
                    if(res == DialogResult.OK) {
                        try {
                            Assembly asm = Assembly.GetExecutingAssembly();
                            // Reads the same embedded blank page that InitializeReportViewer loads
                            // into the browser; the resource name is the assembly name plus
                            // ".html.blankReport.htm".
                            StreamReader rstr = new StreamReader(asm.GetManifestResourceStream(asm.GetName().Name + ".html.blankReport.htm"), Encoding.UTF8);

                            string report = rstr.ReadToEnd();

                            // Replace only acts when the template contains these exact placeholder
                            // strings; otherwise the page is saved unchanged. The title and HTML
                            // are inserted as they are, and a null value concatenates as empty.
                            report = report.Replace("<title></title>", "<title>" + _reportTitle + "</title>");
                            report = report.Replace("<body>&#160;</body>", "<body>" + _reportHTML + "</body>");

                            byte[] r = System.Text.Encoding.UTF8.GetBytes(report);

                            // FileMode.Create overwrites an existing file of the same name.
                            using(FileStream fs = new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write)) {
                                fs.Write(r, 0, r.Length);
                                fs.Flush();
                                fs.Close();
                            }
                        }
                        catch(Exception exc) {
                            ReportError(exc);
                        }
                    }
                }
            }
            catch(Exception exc) {
                ReportError(exc);
            }
        }

        private void btnPrintReport_Click(object sender, EventArgs e) {
            try {
                brwReportViewer.ShowPrintPreviewDialog();
            }
            catch(Exception exc) {
                ReportError(exc);
            }
        }

        private void LoadReportTemplates() {
            // Each tuple holds the stylesheet file name, the display title and a description;
            // LoadReport reads the title and description back by casting the selected item.
            List<Tuple<string, string, string>> templates = new List<Tuple<string, string, string>>() {
                new Tuple<string, string, string>("all.xslt", "All Differences", "Shows all differences between the database, SSDL, and CSDL"),
                new Tuple<string, string, string>("dbssdl.xslt", "Database <=> SSDL", "Shows differences between the database and SSDL"),
                new Tuple<string, string, string>("ssdlcsdl.xslt", "SSDL <=> CSDL", "Shows differences between the SSDL and CSDL"),
            };

            // With ValueMember set to Item1, SelectedValue yields the stylesheet file name passed
            // to GetReportHTML.
            ddlReportTemplate.ValueMember = "Item1";
            ddlReportTemplate.DisplayMember = "Item2";
            ddlReportTemplate.DataSource = templates;
        }

        private void InitializeReportViewer() {
            Assembly asm = Assembly.GetExecutingAssembly();
            // Loads the blank page so the browser has a document whose body LoadReport and
            // UpdateReportBrowser can replace.
            brwReportViewer.DocumentStream = asm.GetManifestResourceStream(asm.GetName().Name + ".html.blankReport.htm");
        }
    }
}
