/*
 * Runs the loading and comparison phase of the model comparer form. The Load handler captures the
 * UI synchronization context and thread, loads preferences and builds the three tree views. It
 * then queues two thread-pool jobs: one reads the database schema and one walks the conceptual and
 * storage models. Each job sets its own loaded flag and, if it sees the other flag already set,
 * runs the database-to-model comparison. Worker threads reach the UI only through SetStatus,
 * WriteLog and posted delegates. Recompare repeats the comparisons on the data already loaded, and
 * btnOK_Click saves the preferences, the file and the window geometry.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Drawing;
using GarbelioEDMXTools;

namespace IxroTro
{
    internal partial class EDMXModelComparerDialog : Form
    {
        /// <summary>
        /// A WinForms timer raises Tick on the UI thread, so the tick handler can change tree nodes
        /// directly; at 250 ms each of the two spinner frames shows for a quarter second.
        /// </summary>
        private void StartLoadAnimation()
        {
            _loadAnimationTimer = new System.Windows.Forms.Timer();
            _loadAnimationTimer.Interval = 250;
            _loadAnimationTimer.Tick += new EventHandler(LoadAnimationTimer_Tick);
            _loadAnimationTimer.Start();
        }

        /// <summary>
        /// Any image key other than Loading2, including the initial one, becomes Loading2 on the
        /// first tick, and the two frames alternate after that.
        /// </summary>
        private void LoadAnimationTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                TreeNode node = _dbNodes["{root}"];
                if (node.ImageKey == TreeIcons.Loading2)
                {
                    node.ImageKey = TreeIcons.Loading;
                }
                else
                {
                    node.ImageKey = TreeIcons.Loading2;
                }
                // The selected image is copied so the icon looks the same whether or not the root
                // node is selected.
                node.SelectedImageKey = node.ImageKey;
            }
            catch (Exception ex)
            {
                this.ReportError(ex);
            }
        }

        /// <summary>
        /// Does nothing when no timer exists, and nulling the field makes a second call a no-op.
        /// </summary>
        private void StopLoadAnimation()
        {
            if (_loadAnimationTimer != null)
            {
                _loadAnimationTimer.Stop();
                _loadAnimationTimer.Dispose();
                _loadAnimationTimer = null;
            }
        }

        /// <summary>
        /// Shows only the marquee progress bar on the form, not a separate window.
        /// </summary>
        private void ShowProgressDialog()
        {
            this.pbMarquee.Visible = true;
        }

        private void HideProgressDialog()
        {
            this.pbMarquee.Visible = false;
        }

        #region Logging and Status Bar Updates

        /// <summary>
        /// Raised by SetStatus, always on the UI thread, with the status text.
        /// </summary>
        public event EventHandler<StatusEventArgs> StatusUpdate;
        /// <summary>
        /// Raised by WriteLog, always on the UI thread, with one log entry.
        /// </summary>
        public event EventHandler<LogEventArgs> LogUpdate;

        /// <summary>
        /// Depends on _uiThread and _uiContext, which the Load handler sets. On a worker thread it
        /// posts itself to the UI context and returns at once, and the re-entered call then passes
        /// the thread check. If no handler is attached, the status is dropped.
        /// </summary>
        void SetStatus(string status)
        {
            // make sure this is called on the UI thread
            if (Thread.CurrentThread != this._uiThread)
            {
                this._uiContext.Post(delegate(object state)
                {
                    try
                    {
                        SetStatus(status);
                    }
                    catch (Exception ex)
                    {
                        // A posted delegate has no caller to catch its exceptions, so they are
                        // reported here.
                        ReportError(ex);
                    }
                }, null);
                return;
            }

            if (this.StatusUpdate != null)
            {
                this.StatusUpdate(this, new StatusEventArgs
                {
                    StatusText = status
                });
            }
        }

        /// <summary>
        /// Marshals to the UI thread in the same way as SetStatus, so worker jobs can log at any
        /// point.
        /// </summary>
        void WriteLog(string logLine)
        {
            // make sure this is called on the UI thread
            if (Thread.CurrentThread != this._uiThread)
            {
                this._uiContext.Post(delegate(object state)
                {
                    try
                    {
                        WriteLog(logLine);
                    }
                    catch (Exception ex)
                    {
                        ReportError(ex);
                    }
                }, null);
                return;
            }

            if (this.LogUpdate != null)
            {
                this.LogUpdate(this, new LogEventArgs
                {
                    LogLine = logLine
                });
            }
        }

        #endregion

        /// <summary>
        /// The wait cursor and marquee are turned on here and are not turned off anywhere in this
        /// method.
        /// </summary>
        private void EDMXModelComparerDialog_Load(object sender, EventArgs e)
        {
            Application.UseWaitCursor = true;
            ShowProgressDialog();

            try
            {
                // The context and thread are captured before the first WriteLog, so that call runs
                // directly, and before the jobs are queued, because the workers post to
                // _uiContext.
                _uiContext = SynchronizationContext.Current;
                _uiThread = Thread.CurrentThread;

                WriteLog("Comparing the database, storage model, and conceptual model.");

                // This must run before the jobs are queued, because LoadDBSchemaAsync passes
                // _compareOptions to the schema comparer.
                LoadPreferences();

                // The trees must exist before the animation starts, because each tick reads the
                // "{root}" node of _dbNodes.
                InitializeTrees();

                StartLoadAnimation();

                this._modelDiffReport = new EDMXModelDiffReport();

                this._refreshID = Guid.NewGuid();
                // Both jobs run at the same time on pool threads, and whichever finishes second
                // starts the database-to-model comparison.
                ThreadPool.QueueUserWorkItem(new WaitCallback(LoadDBSchemaAsync));
                ThreadPool.QueueUserWorkItem(new WaitCallback(LoadEDMXModelAsync));

                // The report viewer and templates are set up on the UI thread while the workers
                // load.
                InitializeReportViewer();
                LoadReportTemplates();

                // _settings must be assigned before LoadWindowState, which reads it.
                this._settings = AddinSettings.Settings.ModelComparer;
                LoadWindowState();

                // The strategy list is only shown for the minimal (mixed) model-first strategy.
                this.ddlInheritanceStrategy.Visible = _compareOptions.ModelFirstOptions.InheritanceStrategy == EDMXInheritanceStrategyEnum.ModelFirstMinimal;

                // With no selection, the first entry is chosen. An empty list would make this
                // assignment throw, and the catch below would report it.
                if (this.ddlInheritanceStrategy.SelectedIndex < 0)
                {
                    this.ddlInheritanceStrategy.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                this.ReportError(ex);
            }
        }

        /// <summary>
        /// Must run on the UI thread because it shows a MessageBox, which is why the workers post
        /// it. The full details go only to the log, while the user sees the short message and a
        /// Yes/No question; Yes opens the support dialog.
        /// </summary>
        private void ReportError(Exception ex)
        {
            string userMessage = "An unexpected error \"" + ex.Message + "\" occured.";

            StringBuilder sb = new StringBuilder();

            if (ex != null && ex.Data != null && ex.Data.Count > 0)
            {
                try
                {
                    sb.AppendLine();

                    foreach (DictionaryEntry de in ex.Data)
                    {
                        // Each Data entry gets its own try, so one key or value that fails to
                        // format does not lose the others.
                        try
                        {
                            sb.Append(de.Key).Append(": ").Append(de.Value).AppendLine();
                        }
                        catch { }
                    }

                    sb.AppendLine();
                }
                catch { }
            }

            // Example: with Data {"Table": "Orders"}, the text after ex.ToString() is a line
            // break, then "Table: Orders" and its line break, then a blank line.
            string fullDetails = "\r\n  Exception details: " + ex.ToString() + (sb.Length > 0 ? sb.ToString() : string.Empty);
            this.WriteLog(userMessage + fullDetails);

            var result = MessageBox.Show(userMessage + "\r\nDo you want to submit a support request for this error?", AddinSettings.Settings.AppName, MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                ShowReportErrorDialog(ex);
            }
        }

        /// <summary>
        /// Opens a modal dialog with the exception, the file name, the loaded file object and the
        /// current license.
        /// </summary>
        private void ShowReportErrorDialog(Exception ex)
        {
            ReportErrorDialog dialog = new ReportErrorDialog();
            dialog.ExceptionInfo = ex;
            dialog.FileName = this.EDMXFileName;
            dialog.EDMXFile = this.EDMXFile;
            dialog.License = License.GetLicense();
            dialog.ShowDialog();
        }

        /// <summary>
        /// Returns early until btnOK_Click has once set UseState. In Normal state, the size and
        /// position are restored only when the saved top-left point lies inside some screen's
        /// bounds, edges included. For example, Left 2000 and Top 100 match a second screen
        /// spanning 1920–3840, but not a single 1920-wide screen. Maximized restores only the
        /// state, and other states are ignored.
        /// </summary>
        private void LoadWindowState()
        {
            if (!_settings.UseState)
            {
                return;
            }

            if (_settings.WindowState == FormWindowState.Normal)
            {
                foreach (Screen scr in Screen.AllScreens)
                {
                    Rectangle screenRect = scr.Bounds;
                    if (_settings.Left >= screenRect.Left && _settings.Left <= screenRect.Right &&
                        _settings.Top >= screenRect.Top && _settings.Top <= screenRect.Bottom)
                    {
                        this.Left = _settings.Left;
                        this.Top = _settings.Top;
                        this.Width = _settings.Width;
                        this.Height = _settings.Height;
                    }
                }
            }
            else if (_settings.WindowState == FormWindowState.Maximized)
            {
                this.WindowState = _settings.WindowState;
            }
        }

        /// <summary>
        /// The inner try means a failed file save is reported while the window geometry is still
        /// recorded.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                this.SavePreferences();

                try
                {
                    var file = EDMXFileName;
                    // The earlier attributes are put back after saving, so a read-only file stays
                    // read-only afterwards.
                    var prevAttributes = file.MakeFileWriteable();
                    EDMXFile.Save(EDMXFileName);
                    file.SetAttributes(prevAttributes);
                }
                catch (Exception ex2)
                {
                    ReportError(ex2);
                }

                _settings.UseState = true;
                _settings.WindowState = this.WindowState;
                _settings.Top = this.Top;
                _settings.Left = this.Left;
                _settings.Width = this.Width;
                _settings.Height = this.Height;
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
        }

        /// <summary>
        /// Options and name preferences are looked up by EDMX file name. The dialog's connect
        /// string replaces the stored one only when PersistConnectstring is set and the string is
        /// non-empty.
        /// </summary>
        private void LoadPreferences()
        {
            _compareOptions = EDMXCompareOptions.LoadOptions(EDMXFileName);
            if (this.PersistConnectstring && !string.IsNullOrEmpty(this.ConnectString))
            {
                _compareOptions.ConnectString = this.ConnectString;
            }

            _namePreferences = NamePreferences.GetPreferences(EDMXFileName);
            if (_namePreferences.UseExternalNameTool)
            {
                // This sets a static on NameTools, so it affects every later call that uses
                // NameTools, not only this dialog.
                NameTools.ExternalNameToolName = _namePreferences.ExternalNameTool;
            }
        }

        /// <summary>
        /// Errors are reported and swallowed so btnOK_Click still goes on to save the file.
        /// </summary>
        private void SavePreferences()
        {
            try
            {
                _compareOptions.Save(ProjectItem);
                _namePreferences.Save(ProjectItem);
            }
            catch (Exception ex)
            {
                this.ReportError(ex);
            }
        }

        /// <summary>
        /// Unlike the Load handler, this reloads neither the schema nor the model: it queues the
        /// two comparisons directly against the loaded data. A fresh report and rebuilt trees
        /// replace the previous results.
        /// </summary>
        private void Recompare()
        {
            Application.UseWaitCursor = true;
            this.ShowProgressDialog();

            this._refreshID = Guid.NewGuid();
            this._modelDiffReport = new EDMXModelDiffReport();

            WriteLog("Re-comparing the database, storage model, and conceptual model.");

            InitializeTrees();

            StartLoadAnimation();

            ThreadPool.QueueUserWorkItem(new WaitCallback(CompareDBSchemaToModel));
            ThreadPool.QueueUserWorkItem(new WaitCallback(CompareCSDLToSSDL));
        }

        /// <summary>
        /// Nodes are later looked up by lower-case braced keys, such as "{database differences}"
        /// for the "Database Differences" node. The SSDL tree gets two groups, each with its own
        /// categories, and AddNodes receives the same _ssdlNodes dictionary.
        /// </summary>
        private void InitializeTrees()
        {
            _dbNodes = tvwDatabase.InitializeTree("Loading...", new string[] { "Tables", "Views", "Foreign Key Constraints", "Procedures" });

            _ssdlNodes = tvwSSDL.InitializeTree("Loading...", new string[] { "Database Differences", "Conceptual Model Differences" });

            _ssdlNodes["{database differences}"].AddNodes(_ssdlNodes, new string[] { "Tables", "Views", "Foreign Key Constraints", "Procedures" });
            _ssdlNodes["{database differences}"].Expand();

            _ssdlNodes["{conceptual model differences}"].AddNodes(_ssdlNodes, new string[] { "Entities", "Associations" });
            _ssdlNodes["{conceptual model differences}"].Expand();

            _csdlNodes = tvwCSDL.InitializeTree("Loading...", new string[] { "Entities", "Associations" });
        }

        #region Database Schema

        /// <summary>
        /// Runs on a pool thread. Because controls must not be touched here, tree text changes are
        /// posted, while SetStatus marshals itself.
        /// </summary>
        private void LoadDBSchemaAsync(object state)
        {
            try
            {
                _dbName = DBTools.GetDBName(this.ConnectString, out _dbServerName);
                _dbCollation = DBTools.GetDBCollation(this.ConnectString);

                _schemaComparer = new EDMXModelSchemaComparer(EDMXFile, _compareOptions, this.ConnectString, this.DBServerVersion);

                _uiContext.Post(delegate(object nstate)
                {
                    try
                    {
                        tvwDatabase.Nodes[0].Text = "Loading database schema...";
                        SetStatus("Loading schema information...");
                    }
                    catch (Exception ex)
                    {
                        ReportError(ex);
                    }
                }, null);

                // The order is fixed: SplitMembersAndFKs parses what LoadMembers and
                // LoadForeignKeys produced, so it runs after both.
                _schemaComparer.LoadSchemas();                

                SetStatus("Loading tables and views...");
                _schemaComparer.LoadTables();

                SetStatus("Loading table and view members...");
                _schemaComparer.LoadMembers();

                SetStatus("Loading foreign key constraints...");
                _schemaComparer.LoadForeignKeys();

                SetStatus("Parsing member and foreign key constraint data...");
                _schemaComparer.SplitMembersAndFKs();

                SetStatus("Loading stored procedures and functions...");
                _schemaComparer.LoadStoredProcsFunctions();

                // The flag is set only after every load step has succeeded, so a failure leaves it
                // false and the model job will not start the comparison.
                _dbSchemaLoaded = true;

                _uiContext.Post(delegate(object nstate)
                {
                    try
                    {
                        tvwDatabase.Nodes[0].Text = "Comparing database schema to entity model...";
                        SetStatus("Comparing database schema to entity model...");
                    }
                    catch (Exception ex)
                    {
                        ReportError(ex);
                    }
                }, null);

                // This mirrors the check in LoadEDMXModelAsync, so whichever job finishes last
                // runs the comparison on its own thread.
                if (_modelLoaded)
                {
                    CompareDBSchemaToModel(null);
                }
            }
            catch (Exception ex)
            {
                // Load failures are posted so ReportError's MessageBox appears on the UI thread.
                _uiContext.Post(delegate(object nstate)
                {
                    ReportError(ex);
                }, null);
            }
        }
        #endregion

        #region Model


        /// <summary>
        /// Reads the Name of every entity set, entity type, member property and association set in
        /// the conceptual and storage models. Each read has its own empty catch, so one failing
        /// element does not stop the walk.
        /// </summary>
        private void LoadEDMXModelAsync(object state)
        {
            try
            {
                Stopwatch loadTimer = new Stopwatch();
                loadTimer.Start();

                foreach (var es in EDMXFile.ConceptualModel.EntitySets)
                {
                    try
                    {
                        var val = es.Name;
                    }
                    catch { }
                }

                foreach (var et in EDMXFile.ConceptualModel.EntityTypes)
                {
                    try
                    {
                        var val = et.Name;
                    }
                    catch { }

                    foreach (var mp in et.MemberProperties)
                    {
                        try
                        {
                            var val = mp.Name;
                        }
                        catch { }
                    }
                }

                foreach (var assocSet in EDMXFile.ConceptualModel.AssociationSets)
                {
                    try
                    {
                        var val = assocSet.Name;
                    }
                    catch { }
                }

                foreach (var es in EDMXFile.StorageModel.EntitySets)
                {
                    try
                    {
                        var val = es.Name;
                    }
                    catch { }
                }

                foreach (var et in EDMXFile.StorageModel.EntityTypes)
                {
                    try
                    {
                        var val = et.Name;
                    }
                    catch { }

                    foreach (var mp in et.MemberProperties)
                    {
                        try
                        {
                            var val = et.Name;
                        }
                        catch { }
                    }
                }

                foreach (var assocSet in EDMXFile.StorageModel.AssociationSets)
                {
                    try
                    {
                        var val = assocSet.Name;
                    }
                    catch { }
                }

                loadTimer.Stop();               

                _modelLoaded = true;

                // Queued rather than run inline, so the conceptual-to-storage comparison runs
                // alongside any database comparison started below on this thread.
                ThreadPool.QueueUserWorkItem(new WaitCallback(CompareCSDLToSSDL));

                if (_dbSchemaLoaded)
                {
                    CompareDBSchemaToModel(null);
                }

                if (EDMXFile.ModelErrors.Any())
                {
                    // Example: with two errors A and B, the log gets "...parsing:", then "  A,"
                    // and "  B" on their own lines, and a final line break.
                    this.WriteLog("The following model errors were encountered during parsing:\r\n  " + string.Join(",\r\n  ", EDMXFile.ModelErrors.Select(ex => ex.ToString()).ToArray()) + "\r\n");
                    
                    // The count is taken when the posted delegate runs on the UI thread.
                    _uiContext.Post(delegate(object nstate)
                    {
                        MessageBox.Show(EDMXFile.ModelErrors.Count().ToString() + " errors were encountered while parsing the model. See the output window for details.", AddinSettings.Settings.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }, null);
                }
            }
            catch (Exception ex)
            {
                _uiContext.Post(delegate(object nstate)
                {
                    ReportError(ex);
                }, null);
            }
        }

        #endregion        
    }
}
