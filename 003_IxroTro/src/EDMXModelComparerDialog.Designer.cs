using System;
using EnvDTE;

namespace IxroTro
{
    /// <summary>
    /// The designer part of the model comparer: the values handed in by EDMXModelComparer, the
    /// constructor, and the creation and layout of the controls declared in
    /// EDMXModelComparerDialog.cs, with the handlers of the other parts attached.
    /// </summary>
    internal partial class EDMXModelComparerDialog
    {
        /// <summary>
        /// Path of the .edmx file; the options and name preferences are read beside it, and OK
        /// saves the model to it.
        /// </summary>
        internal string EDMXFileName { get; set; }

        internal DBServerVersion DBServerVersion { get; set; }

        internal string ConnectString { get; set; }

        /// <summary>
        /// When set, ConnectString replaces the connect string saved in the compare options.
        /// </summary>
        internal bool PersistConnectstring { get; set; }

        /// <summary>
        /// The project item of the model; the options are saved with it.
        /// </summary>
        internal ProjectItem ProjectItem { get; set; }

        /// <summary>
        /// Raised with the SQL-DDL generated for the selected differences.
        /// </summary>
        internal event EventHandler<DDLEventArgs> DDLGenerated;

        /// <summary>
        /// The delegate behind DDLUpdated: it is the one list of DDLGenerated, so the DDL of every
        /// update reaches the handlers attached through either name.
        /// </summary>
        private EventHandler<DDLEventArgs> DDLUpdatedHandlers
        {
            get { return DDLGenerated; }
            set { DDLGenerated = value; }
        }

        /// <summary>
        /// Marks one load or recompare run; a report is rebuilt when it differs from the run the
        /// shown report was made from.
        /// </summary>
        private Guid _refreshID;

        /// <summary>
        /// Template and run of the report shown last; the template name also serves as the lock
        /// object, so it starts as an empty string.
        /// </summary>
        private string _currentReportTemplate = string.Empty;
        private Guid _currentReportDataID;

        public EDMXModelComparerDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopLoadAnimation();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls: the database tree on the left, the storage and
        /// conceptual model trees to its right (each with its buttons), the report tab, and the
        /// dialog buttons with the progress bar below.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EDMXModelComparerDialog));
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tpDifferences = new System.Windows.Forms.TabPage();
            this.splMain = new System.Windows.Forms.SplitContainer();
            this.lblDatabase = new System.Windows.Forms.Label();
            this.tvwDatabase = new System.Windows.Forms.TreeView();
            this.imlTreeIcons = new System.Windows.Forms.ImageList(this.components);
            this.btnDBUpdateModel = new System.Windows.Forms.Button();
            this.btnDBUpdateDB = new System.Windows.Forms.Button();
            this.btnDBIgnore = new System.Windows.Forms.Button();
            this.splModel = new System.Windows.Forms.SplitContainer();
            this.lblStorageModel = new System.Windows.Forms.Label();
            this.tvwSSDL = new System.Windows.Forms.TreeView();
            this.btnSSDLUpdateDB = new System.Windows.Forms.Button();
            this.btnSSDLUpdateSSDL = new System.Windows.Forms.Button();
            this.btnSSDLUpdateCSDL = new System.Windows.Forms.Button();
            this.btnSSDLIgnore = new System.Windows.Forms.Button();
            this.lblCSDL = new System.Windows.Forms.Label();
            this.tvwCSDL = new System.Windows.Forms.TreeView();
            this.ddlInheritanceStrategy = new System.Windows.Forms.ComboBox();
            this.btnCSDLUpdateSSDL = new System.Windows.Forms.Button();
            this.btnCSDLUpdateCSDL = new System.Windows.Forms.Button();
            this.btnCSDLIgnore = new System.Windows.Forms.Button();
            this.tpReports = new System.Windows.Forms.TabPage();
            this.lblSelectReport = new System.Windows.Forms.Label();
            this.ddlReportTemplate = new System.Windows.Forms.ComboBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnPrintReport = new System.Windows.Forms.Button();
            this.lblReportDescription = new System.Windows.Forms.Label();
            this.brwReportViewer = new System.Windows.Forms.WebBrowser();
            this.btnSettings = new System.Windows.Forms.Button();
            this.btnNamingRules = new System.Windows.Forms.Button();
            this.pbMarquee = new System.Windows.Forms.ProgressBar();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabMain.SuspendLayout();
            this.tpDifferences.SuspendLayout();
            this.splMain.Panel1.SuspendLayout();
            this.splMain.Panel2.SuspendLayout();
            this.splMain.SuspendLayout();
            this.splModel.Panel1.SuspendLayout();
            this.splModel.Panel2.SuspendLayout();
            this.splModel.SuspendLayout();
            this.tpReports.SuspendLayout();
            this.SuspendLayout();
            // 
            // imlTreeIcons
            // 
            this.imlTreeIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlTreeIcons.ImageStream")));
            this.imlTreeIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imlTreeIcons.Images.SetKeyName(0, TreeIcons.Blank);
            this.imlTreeIcons.Images.SetKeyName(1, TreeIcons.DB);
            this.imlTreeIcons.Images.SetKeyName(2, TreeIcons.Loading);
            this.imlTreeIcons.Images.SetKeyName(3, TreeIcons.Loading2);
            this.imlTreeIcons.Images.SetKeyName(4, TreeIcons.Missing);
            this.imlTreeIcons.Images.SetKeyName(5, TreeIcons.Changed);
            this.imlTreeIcons.Images.SetKeyName(6, TreeIcons.Table);
            this.imlTreeIcons.Images.SetKeyName(7, TreeIcons.MissingTable);
            this.imlTreeIcons.Images.SetKeyName(8, TreeIcons.PKColumn);
            this.imlTreeIcons.Images.SetKeyName(9, TreeIcons.Column);
            this.imlTreeIcons.Images.SetKeyName(10, TreeIcons.MissingColumn);
            this.imlTreeIcons.Images.SetKeyName(11, TreeIcons.MissingPKColumn);
            this.imlTreeIcons.Images.SetKeyName(12, TreeIcons.ChangedColumn);
            this.imlTreeIcons.Images.SetKeyName(13, TreeIcons.ChangedPKColumn);
            this.imlTreeIcons.Images.SetKeyName(14, TreeIcons.FKFrom);
            this.imlTreeIcons.Images.SetKeyName(15, TreeIcons.FKTo);
            this.imlTreeIcons.Images.SetKeyName(16, TreeIcons.Proc);
            this.imlTreeIcons.Images.SetKeyName(17, TreeIcons.Func);
            this.imlTreeIcons.Images.SetKeyName(18, TreeIcons.MissingProc);
            this.imlTreeIcons.Images.SetKeyName(19, TreeIcons.MissingFunc);
            this.imlTreeIcons.Images.SetKeyName(20, TreeIcons.ChangedProc);
            this.imlTreeIcons.Images.SetKeyName(21, TreeIcons.ChangedFunc);
            this.imlTreeIcons.Images.SetKeyName(22, TreeIcons.Model);
            this.imlTreeIcons.Images.SetKeyName(23, TreeIcons.EntitySet);
            this.imlTreeIcons.Images.SetKeyName(24, TreeIcons.EntityType);
            this.imlTreeIcons.Images.SetKeyName(25, TreeIcons.Property);
            this.imlTreeIcons.Images.SetKeyName(26, TreeIcons.NavProperty);
            this.imlTreeIcons.Images.SetKeyName(27, TreeIcons.Association);
            this.imlTreeIcons.Images.SetKeyName(28, TreeIcons.Junction);
            this.imlTreeIcons.Images.SetKeyName(29, TreeIcons.MissingJunction);
            this.imlTreeIcons.Images.SetKeyName(30, TreeIcons.InheritedColumn);
            this.imlTreeIcons.Images.SetKeyName(31, TreeIcons.InferredFK);
            // 
            // tabMain
            // 
            this.tabMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabMain.Controls.Add(this.tpDifferences);
            this.tabMain.Controls.Add(this.tpReports);
            this.tabMain.Location = new System.Drawing.Point(12, 12);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(976, 580);
            this.tabMain.TabIndex = 0;
            this.tabMain.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabMain_Selecting);
            // 
            // tpDifferences
            // 
            this.tpDifferences.Controls.Add(this.splMain);
            this.tpDifferences.Location = new System.Drawing.Point(4, 22);
            this.tpDifferences.Name = "tpDifferences";
            this.tpDifferences.Padding = new System.Windows.Forms.Padding(3);
            this.tpDifferences.Size = new System.Drawing.Size(968, 554);
            this.tpDifferences.TabIndex = 0;
            this.tpDifferences.Text = "Differences";
            this.tpDifferences.UseVisualStyleBackColor = true;
            // 
            // splMain
            // 
            this.splMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splMain.Location = new System.Drawing.Point(3, 3);
            this.splMain.Name = "splMain";
            this.splMain.Panel1.Controls.Add(this.lblDatabase);
            this.splMain.Panel1.Controls.Add(this.tvwDatabase);
            this.splMain.Panel1.Controls.Add(this.btnDBUpdateModel);
            this.splMain.Panel1.Controls.Add(this.btnDBUpdateDB);
            this.splMain.Panel1.Controls.Add(this.btnDBIgnore);
            this.splMain.Panel2.Controls.Add(this.splModel);
            this.splMain.Size = new System.Drawing.Size(962, 548);
            this.splMain.SplitterDistance = 320;
            this.splMain.TabIndex = 0;
            // 
            // lblDatabase
            // 
            this.lblDatabase.AutoSize = true;
            this.lblDatabase.Location = new System.Drawing.Point(3, 4);
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.TabIndex = 0;
            this.lblDatabase.Text = "Database";
            // 
            // tvwDatabase
            // 
            this.tvwDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tvwDatabase.CheckBoxes = true;
            this.tvwDatabase.HideSelection = false;
            this.tvwDatabase.ImageIndex = 0;
            this.tvwDatabase.ImageList = this.imlTreeIcons;
            this.tvwDatabase.Location = new System.Drawing.Point(3, 22);
            this.tvwDatabase.Name = "tvwDatabase";
            this.tvwDatabase.SelectedImageIndex = 0;
            this.tvwDatabase.ShowNodeToolTips = true;
            this.tvwDatabase.Size = new System.Drawing.Size(314, 491);
            this.tvwDatabase.TabIndex = 1;
            this.tvwDatabase.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvwDatabase_AfterCheck);
            this.tvwDatabase.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvwDatabase_BeforeExpand);
            // 
            // btnDBUpdateModel
            // 
            this.btnDBUpdateModel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDBUpdateModel.Enabled = false;
            this.btnDBUpdateModel.Location = new System.Drawing.Point(3, 519);
            this.btnDBUpdateModel.Name = "btnDBUpdateModel";
            this.btnDBUpdateModel.Size = new System.Drawing.Size(90, 23);
            this.btnDBUpdateModel.TabIndex = 2;
            this.btnDBUpdateModel.Text = "Update Model";
            this.btnDBUpdateModel.UseVisualStyleBackColor = true;
            this.btnDBUpdateModel.Click += new System.EventHandler(this.btnDBUpdateModel_Click);
            // 
            // btnDBUpdateDB
            // 
            this.btnDBUpdateDB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDBUpdateDB.Enabled = false;
            this.btnDBUpdateDB.Location = new System.Drawing.Point(99, 519);
            this.btnDBUpdateDB.Name = "btnDBUpdateDB";
            this.btnDBUpdateDB.Size = new System.Drawing.Size(80, 23);
            this.btnDBUpdateDB.TabIndex = 3;
            this.btnDBUpdateDB.Text = "Update DB";
            this.btnDBUpdateDB.UseVisualStyleBackColor = true;
            this.btnDBUpdateDB.Click += new System.EventHandler(this.btnDBUpdateDB_Click);
            // 
            // btnDBIgnore
            // 
            this.btnDBIgnore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDBIgnore.Enabled = false;
            this.btnDBIgnore.Location = new System.Drawing.Point(185, 519);
            this.btnDBIgnore.Name = "btnDBIgnore";
            this.btnDBIgnore.Size = new System.Drawing.Size(60, 23);
            this.btnDBIgnore.TabIndex = 4;
            this.btnDBIgnore.Text = "Ignore";
            this.btnDBIgnore.UseVisualStyleBackColor = true;
            this.btnDBIgnore.Click += new System.EventHandler(this.btnDBIgnore_Click);
            // 
            // splModel
            // 
            this.splModel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splModel.Location = new System.Drawing.Point(0, 0);
            this.splModel.Name = "splModel";
            this.splModel.Panel1.Controls.Add(this.lblStorageModel);
            this.splModel.Panel1.Controls.Add(this.tvwSSDL);
            this.splModel.Panel1.Controls.Add(this.btnSSDLUpdateDB);
            this.splModel.Panel1.Controls.Add(this.btnSSDLUpdateSSDL);
            this.splModel.Panel1.Controls.Add(this.btnSSDLUpdateCSDL);
            this.splModel.Panel1.Controls.Add(this.btnSSDLIgnore);
            this.splModel.Panel2.Controls.Add(this.lblCSDL);
            this.splModel.Panel2.Controls.Add(this.tvwCSDL);
            this.splModel.Panel2.Controls.Add(this.ddlInheritanceStrategy);
            this.splModel.Panel2.Controls.Add(this.btnCSDLUpdateSSDL);
            this.splModel.Panel2.Controls.Add(this.btnCSDLUpdateCSDL);
            this.splModel.Panel2.Controls.Add(this.btnCSDLIgnore);
            this.splModel.Size = new System.Drawing.Size(638, 548);
            this.splModel.SplitterDistance = 320;
            this.splModel.TabIndex = 0;
            // 
            // lblStorageModel
            // 
            this.lblStorageModel.AutoSize = true;
            this.lblStorageModel.Location = new System.Drawing.Point(3, 4);
            this.lblStorageModel.Name = "lblStorageModel";
            this.lblStorageModel.TabIndex = 0;
            this.lblStorageModel.Text = "Storage Model (SSDL)";
            // 
            // tvwSSDL
            // 
            this.tvwSSDL.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tvwSSDL.CheckBoxes = true;
            this.tvwSSDL.HideSelection = false;
            this.tvwSSDL.ImageIndex = 0;
            this.tvwSSDL.ImageList = this.imlTreeIcons;
            this.tvwSSDL.Location = new System.Drawing.Point(3, 22);
            this.tvwSSDL.Name = "tvwSSDL";
            this.tvwSSDL.SelectedImageIndex = 0;
            this.tvwSSDL.ShowNodeToolTips = true;
            this.tvwSSDL.Size = new System.Drawing.Size(314, 491);
            this.tvwSSDL.TabIndex = 1;
            this.tvwSSDL.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvwSSDL_AfterCheck);
            this.tvwSSDL.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvwSSDL_BeforeExpand);
            // 
            // btnSSDLUpdateDB
            // 
            this.btnSSDLUpdateDB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSSDLUpdateDB.Enabled = false;
            this.btnSSDLUpdateDB.Location = new System.Drawing.Point(3, 519);
            this.btnSSDLUpdateDB.Name = "btnSSDLUpdateDB";
            this.btnSSDLUpdateDB.Size = new System.Drawing.Size(76, 23);
            this.btnSSDLUpdateDB.TabIndex = 2;
            this.btnSSDLUpdateDB.Text = "Update DB";
            this.btnSSDLUpdateDB.UseVisualStyleBackColor = true;
            this.btnSSDLUpdateDB.Click += new System.EventHandler(this.btnSSDLUpdateDB_Click);
            // 
            // btnSSDLUpdateSSDL
            // 
            this.btnSSDLUpdateSSDL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSSDLUpdateSSDL.Enabled = false;
            this.btnSSDLUpdateSSDL.Location = new System.Drawing.Point(82, 519);
            this.btnSSDLUpdateSSDL.Name = "btnSSDLUpdateSSDL";
            this.btnSSDLUpdateSSDL.Size = new System.Drawing.Size(82, 23);
            this.btnSSDLUpdateSSDL.TabIndex = 3;
            this.btnSSDLUpdateSSDL.Text = "Update SSDL";
            this.btnSSDLUpdateSSDL.UseVisualStyleBackColor = true;
            this.btnSSDLUpdateSSDL.Click += new System.EventHandler(this.btnSSDLUpdateSSDL_Click);
            // 
            // btnSSDLUpdateCSDL
            // 
            this.btnSSDLUpdateCSDL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSSDLUpdateCSDL.Enabled = false;
            this.btnSSDLUpdateCSDL.Location = new System.Drawing.Point(167, 519);
            this.btnSSDLUpdateCSDL.Name = "btnSSDLUpdateCSDL";
            this.btnSSDLUpdateCSDL.Size = new System.Drawing.Size(82, 23);
            this.btnSSDLUpdateCSDL.TabIndex = 4;
            this.btnSSDLUpdateCSDL.Text = "Update CSDL";
            this.btnSSDLUpdateCSDL.UseVisualStyleBackColor = true;
            this.btnSSDLUpdateCSDL.Click += new System.EventHandler(this.btnSSDLUpdateCSDL_Click);
            // 
            // btnSSDLIgnore
            // 
            this.btnSSDLIgnore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSSDLIgnore.Enabled = false;
            this.btnSSDLIgnore.Location = new System.Drawing.Point(252, 519);
            this.btnSSDLIgnore.Name = "btnSSDLIgnore";
            this.btnSSDLIgnore.Size = new System.Drawing.Size(60, 23);
            this.btnSSDLIgnore.TabIndex = 5;
            this.btnSSDLIgnore.Text = "Ignore";
            this.btnSSDLIgnore.UseVisualStyleBackColor = true;
            this.btnSSDLIgnore.Click += new System.EventHandler(this.btnSSDLIgnore_Click);
            // 
            // lblCSDL
            // 
            this.lblCSDL.AutoSize = true;
            this.lblCSDL.Location = new System.Drawing.Point(3, 4);
            this.lblCSDL.Name = "lblCSDL";
            this.lblCSDL.TabIndex = 0;
            this.lblCSDL.Text = "Conceptual Model (CSDL)";
            // 
            // tvwCSDL
            // 
            this.tvwCSDL.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tvwCSDL.CheckBoxes = true;
            this.tvwCSDL.HideSelection = false;
            this.tvwCSDL.ImageIndex = 0;
            this.tvwCSDL.ImageList = this.imlTreeIcons;
            this.tvwCSDL.Location = new System.Drawing.Point(3, 22);
            this.tvwCSDL.Name = "tvwCSDL";
            this.tvwCSDL.SelectedImageIndex = 0;
            this.tvwCSDL.ShowNodeToolTips = true;
            this.tvwCSDL.Size = new System.Drawing.Size(308, 464);
            this.tvwCSDL.TabIndex = 1;
            this.tvwCSDL.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvwCSDL_AfterCheck);
            this.tvwCSDL.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvwCSDL_BeforeExpand);
            // 
            // ddlInheritanceStrategy
            // 
            // The items follow the inheritance strategies after Unknown: UpdateSSDLFromCSDL reads
            // the selected index plus one as the strategy.
            this.ddlInheritanceStrategy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ddlInheritanceStrategy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlInheritanceStrategy.FormattingEnabled = true;
            this.ddlInheritanceStrategy.Items.AddRange(new object[] {
            "Inheritance: table per type",
            "Inheritance: table per hierarchy",
            "Inheritance: table per concrete class"});
            this.ddlInheritanceStrategy.Location = new System.Drawing.Point(3, 492);
            this.ddlInheritanceStrategy.Name = "ddlInheritanceStrategy";
            this.ddlInheritanceStrategy.Size = new System.Drawing.Size(308, 21);
            this.ddlInheritanceStrategy.TabIndex = 2;
            // 
            // btnCSDLUpdateSSDL
            // 
            this.btnCSDLUpdateSSDL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCSDLUpdateSSDL.Enabled = false;
            this.btnCSDLUpdateSSDL.Location = new System.Drawing.Point(3, 519);
            this.btnCSDLUpdateSSDL.Name = "btnCSDLUpdateSSDL";
            this.btnCSDLUpdateSSDL.Size = new System.Drawing.Size(82, 23);
            this.btnCSDLUpdateSSDL.TabIndex = 3;
            this.btnCSDLUpdateSSDL.Text = "Update SSDL";
            this.btnCSDLUpdateSSDL.UseVisualStyleBackColor = true;
            this.btnCSDLUpdateSSDL.Click += new System.EventHandler(this.btnCSDLUpdateSSDL_Click);
            // 
            // btnCSDLUpdateCSDL
            // 
            this.btnCSDLUpdateCSDL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCSDLUpdateCSDL.Enabled = false;
            this.btnCSDLUpdateCSDL.Location = new System.Drawing.Point(88, 519);
            this.btnCSDLUpdateCSDL.Name = "btnCSDLUpdateCSDL";
            this.btnCSDLUpdateCSDL.Size = new System.Drawing.Size(82, 23);
            this.btnCSDLUpdateCSDL.TabIndex = 4;
            this.btnCSDLUpdateCSDL.Text = "Update CSDL";
            this.btnCSDLUpdateCSDL.UseVisualStyleBackColor = true;
            this.btnCSDLUpdateCSDL.Click += new System.EventHandler(this.btnCSDLUpdateCSDL_Click);
            // 
            // btnCSDLIgnore
            // 
            this.btnCSDLIgnore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCSDLIgnore.Enabled = false;
            this.btnCSDLIgnore.Location = new System.Drawing.Point(173, 519);
            this.btnCSDLIgnore.Name = "btnCSDLIgnore";
            this.btnCSDLIgnore.Size = new System.Drawing.Size(60, 23);
            this.btnCSDLIgnore.TabIndex = 5;
            this.btnCSDLIgnore.Text = "Ignore";
            this.btnCSDLIgnore.UseVisualStyleBackColor = true;
            this.btnCSDLIgnore.Click += new System.EventHandler(this.btnCSDLIgnore_Click);
            // 
            // tpReports
            // 
            this.tpReports.Controls.Add(this.lblSelectReport);
            this.tpReports.Controls.Add(this.ddlReportTemplate);
            this.tpReports.Controls.Add(this.btnSave);
            this.tpReports.Controls.Add(this.btnPrintReport);
            this.tpReports.Controls.Add(this.lblReportDescription);
            this.tpReports.Controls.Add(this.brwReportViewer);
            this.tpReports.Location = new System.Drawing.Point(4, 22);
            this.tpReports.Name = "tpReports";
            this.tpReports.Padding = new System.Windows.Forms.Padding(3);
            this.tpReports.Size = new System.Drawing.Size(968, 554);
            this.tpReports.TabIndex = 1;
            this.tpReports.Text = "Reports";
            this.tpReports.UseVisualStyleBackColor = true;
            // 
            // lblSelectReport
            // 
            this.lblSelectReport.AutoSize = true;
            this.lblSelectReport.Location = new System.Drawing.Point(6, 10);
            this.lblSelectReport.Name = "lblSelectReport";
            this.lblSelectReport.TabIndex = 0;
            this.lblSelectReport.Text = "Report:";
            // 
            // ddlReportTemplate
            // 
            this.ddlReportTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlReportTemplate.FormattingEnabled = true;
            this.ddlReportTemplate.Location = new System.Drawing.Point(60, 7);
            this.ddlReportTemplate.Name = "ddlReportTemplate";
            this.ddlReportTemplate.Size = new System.Drawing.Size(250, 21);
            this.ddlReportTemplate.TabIndex = 1;
            this.ddlReportTemplate.SelectionChangeCommitted += new System.EventHandler(this.ddlReportTemplate_SelectionChangeCommitted);
            // 
            // btnSave
            // 
            this.btnSave.Enabled = false;
            this.btnSave.Location = new System.Drawing.Point(316, 6);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Save...";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnPrintReport
            // 
            this.btnPrintReport.Enabled = false;
            this.btnPrintReport.Location = new System.Drawing.Point(397, 6);
            this.btnPrintReport.Name = "btnPrintReport";
            this.btnPrintReport.Size = new System.Drawing.Size(75, 23);
            this.btnPrintReport.TabIndex = 3;
            this.btnPrintReport.Text = "Print...";
            this.btnPrintReport.UseVisualStyleBackColor = true;
            this.btnPrintReport.Click += new System.EventHandler(this.btnPrintReport_Click);
            // 
            // lblReportDescription
            // 
            this.lblReportDescription.AutoSize = true;
            this.lblReportDescription.Location = new System.Drawing.Point(6, 36);
            this.lblReportDescription.Name = "lblReportDescription";
            this.lblReportDescription.TabIndex = 4;
            // 
            // brwReportViewer
            // 
            this.brwReportViewer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.brwReportViewer.Location = new System.Drawing.Point(6, 56);
            this.brwReportViewer.MinimumSize = new System.Drawing.Size(20, 20);
            this.brwReportViewer.Name = "brwReportViewer";
            this.brwReportViewer.Size = new System.Drawing.Size(956, 492);
            this.brwReportViewer.TabIndex = 5;
            // 
            // btnSettings
            // 
            this.btnSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSettings.Location = new System.Drawing.Point(12, 605);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(90, 23);
            this.btnSettings.TabIndex = 1;
            this.btnSettings.Text = "Settings...";
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // btnNamingRules
            // 
            this.btnNamingRules.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnNamingRules.Location = new System.Drawing.Point(108, 605);
            this.btnNamingRules.Name = "btnNamingRules";
            this.btnNamingRules.Size = new System.Drawing.Size(100, 23);
            this.btnNamingRules.TabIndex = 2;
            this.btnNamingRules.Text = "Naming Rules...";
            this.btnNamingRules.UseVisualStyleBackColor = true;
            this.btnNamingRules.Click += new System.EventHandler(this.btnNamingRules_Click);
            // 
            // pbMarquee
            // 
            this.pbMarquee.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pbMarquee.Location = new System.Drawing.Point(220, 607);
            this.pbMarquee.MarqueeAnimationSpeed = 50;
            this.pbMarquee.Name = "pbMarquee";
            this.pbMarquee.Size = new System.Drawing.Size(200, 18);
            this.pbMarquee.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbMarquee.TabIndex = 3;
            this.pbMarquee.Visible = false;
            // 
            // btnOK
            // 
            // The pane buttons and OK are enabled as the database, storage and conceptual trees
            // finish loading.
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(832, 605);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(913, 605);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // EDMXModelComparerDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(1000, 640);
            this.Controls.Add(this.tabMain);
            this.Controls.Add(this.btnSettings);
            this.Controls.Add(this.btnNamingRules);
            this.Controls.Add(this.pbMarquee);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(700, 450);
            this.Name = "EDMXModelComparerDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "EDMX Model Comparer";
            this.Load += new System.EventHandler(this.EDMXModelComparerDialog_Load);
            this.tabMain.ResumeLayout(false);
            this.tpDifferences.ResumeLayout(false);
            this.splMain.Panel1.ResumeLayout(false);
            this.splMain.Panel1.PerformLayout();
            this.splMain.Panel2.ResumeLayout(false);
            this.splMain.ResumeLayout(false);
            this.splModel.Panel1.ResumeLayout(false);
            this.splModel.Panel1.PerformLayout();
            this.splModel.Panel2.ResumeLayout(false);
            this.splModel.Panel2.PerformLayout();
            this.splModel.ResumeLayout(false);
            this.tpReports.ResumeLayout(false);
            this.tpReports.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
