namespace IxroTro
{
    partial class EDMXCompareOptionsDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EDMXCompareOptionsDialog));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.gbDatabase = new System.Windows.Forms.GroupBox();
            this.chkDBFuncReturnType = new System.Windows.Forms.CheckBox();
            this.chkDBProcParamPrecScale = new System.Windows.Forms.CheckBox();
            this.chkDBProcParamMax = new System.Windows.Forms.CheckBox();
            this.chkDBProcParamDataType = new System.Windows.Forms.CheckBox();
            this.chkDBProcParamCount = new System.Windows.Forms.CheckBox();
            this.chkDBProcChanged = new System.Windows.Forms.CheckBox();
            this.chkDBProcNotInSSDL = new System.Windows.Forms.CheckBox();
            this.chkDBFKNotInSSDL = new System.Windows.Forms.CheckBox();
            this.chkDBColDefaultValue = new System.Windows.Forms.CheckBox();
            this.lblDBDifferent = new System.Windows.Forms.Label();
            this.lblDBNotInSSDL = new System.Windows.Forms.Label();
            this.chkDBColComputed = new System.Windows.Forms.CheckBox();
            this.chkDBColIdentity = new System.Windows.Forms.CheckBox();
            this.chkDBColPKMember = new System.Windows.Forms.CheckBox();
            this.chkDBColPrecScale = new System.Windows.Forms.CheckBox();
            this.chkDBColMaxLength = new System.Windows.Forms.CheckBox();
            this.chkDBColNullability = new System.Windows.Forms.CheckBox();
            this.chkDBColDataType = new System.Windows.Forms.CheckBox();
            this.chkDBColumnsChanged = new System.Windows.Forms.CheckBox();
            this.chkDBColumsNotInSSDL = new System.Windows.Forms.CheckBox();
            this.chkDBViewsNotInSSDL = new System.Windows.Forms.CheckBox();
            this.chkDBTablesNotInSSDL = new System.Windows.Forms.CheckBox();
            this.gbSSDL = new System.Windows.Forms.GroupBox();
            this.chkSSDLMissingCSDLFunctions = new System.Windows.Forms.CheckBox();
            this.chkSSDLMissingCSDLAssociations = new System.Windows.Forms.CheckBox();
            this.chkSSDLMissingCSDLMembers = new System.Windows.Forms.CheckBox();
            this.chkSSDLMissingCSDLEntities = new System.Windows.Forms.CheckBox();
            this.chkSSDLMissingProcedures = new System.Windows.Forms.CheckBox();
            this.chkSSDLMissingFKs = new System.Windows.Forms.CheckBox();
            this.chkSSDLMissingColumns = new System.Windows.Forms.CheckBox();
            this.chkSSDLMissingViews = new System.Windows.Forms.CheckBox();
            this.chkSSDLMissingTables = new System.Windows.Forms.CheckBox();
            this.lblSSDLNotInCSDL = new System.Windows.Forms.Label();
            this.lblSSDLNotInDB = new System.Windows.Forms.Label();
            this.gbCSDL = new System.Windows.Forms.GroupBox();
            this.chkCSDLMissingSSDLFunctions = new System.Windows.Forms.CheckBox();
            this.chkCSDLMissingSSDLAssociations = new System.Windows.Forms.CheckBox();
            this.chkCSDLMissingSSDLMembers = new System.Windows.Forms.CheckBox();
            this.chkCSDLMissingSSDLEntities = new System.Windows.Forms.CheckBox();
            this.lblCSDLNotInSSDL = new System.Windows.Forms.Label();
            this.gbSSDLtoCSDL = new System.Windows.Forms.GroupBox();
            this.chkSSDLCSDLCompareCollation = new System.Windows.Forms.CheckBox();
            this.chkSSDLCSDLCompareDefaultValue = new System.Windows.Forms.CheckBox();
            this.chkSSDLCSDLCompareStoreGen = new System.Windows.Forms.CheckBox();
            this.chkSSDLCSDLCompareKeys = new System.Windows.Forms.CheckBox();
            this.chkSSDLCSDLCompareMemberType = new System.Windows.Forms.CheckBox();
            this.dbConstraints = new System.Windows.Forms.GroupBox();
            this.txtTreatAsComputed = new System.Windows.Forms.TextBox();
            this.lblTreatAsComputed = new System.Windows.Forms.Label();
            this.txtTreatAsIdentity = new System.Windows.Forms.TextBox();
            this.lblTreatAsIdentity = new System.Windows.Forms.Label();
            this.txtGuidIdentityDefault = new System.Windows.Forms.TextBox();
            this.lblGuidIdentityDefault = new System.Windows.Forms.Label();
            this.gbInheritance = new System.Windows.Forms.GroupBox();
            this.ddlInheritanceStrategy = new System.Windows.Forms.ComboBox();
            this.tabCompareOptions = new System.Windows.Forms.TabControl();
            this.tpCompareOptions = new System.Windows.Forms.TabPage();
            this.tpModelFirst = new System.Windows.Forms.TabPage();
            this.gbModelFirstNaming = new System.Windows.Forms.GroupBox();
            this.txtDefaultSchema = new System.Windows.Forms.TextBox();
            this.lblDefaultSchema = new System.Windows.Forms.Label();
            this.chkMFAllLowercase = new System.Windows.Forms.CheckBox();
            this.chkMFSplitNames = new System.Windows.Forms.CheckBox();
            this.rdoMFNamingUseET = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.rdoMFNamingUseES = new System.Windows.Forms.RadioButton();
            this.dbDefaults = new System.Windows.Forms.GroupBox();
            this.tpInferFKs = new System.Windows.Forms.TabPage();
            this.chkInferPKToPK = new System.Windows.Forms.CheckBox();
            this.lblRegexIsMatch = new System.Windows.Forms.Label();
            this.chkInferFKUseUnderscore = new System.Windows.Forms.CheckBox();
            this.lblFKRegexTest = new System.Windows.Forms.Label();
            this.chkInferPKsUseTableNamePrefix = new System.Windows.Forms.CheckBox();
            this.lblPKRegexTest = new System.Windows.Forms.Label();
            this.txtFKRegexTest = new System.Windows.Forms.TextBox();
            this.txtPKRegexTest = new System.Windows.Forms.TextBox();
            this.txtFKRegexReplace = new System.Windows.Forms.TextBox();
            this.txtPKRegexReplace = new System.Windows.Forms.TextBox();
            this.lblTest = new System.Windows.Forms.Label();
            this.txtFKRegexMatch = new System.Windows.Forms.TextBox();
            this.lblFK = new System.Windows.Forms.Label();
            this.lblMatch = new System.Windows.Forms.Label();
            this.txtPKRegexMatch = new System.Windows.Forms.TextBox();
            this.lblReplace = new System.Windows.Forms.Label();
            this.lblPK = new System.Windows.Forms.Label();
            this.rdoInferFKUsingRegex = new System.Windows.Forms.RadioButton();
            this.rdoInferFKMatchNameAndType = new System.Windows.Forms.RadioButton();
            this.lblInferFKSample = new System.Windows.Forms.Label();
            this.picInferFKPreview = new System.Windows.Forms.PictureBox();
            this.chkInferForeignKeysVW = new System.Windows.Forms.CheckBox();
            this.chkInferForeignKeysTB = new System.Windows.Forms.CheckBox();
            this.gbDatabase.SuspendLayout();
            this.gbSSDL.SuspendLayout();
            this.gbCSDL.SuspendLayout();
            this.gbSSDLtoCSDL.SuspendLayout();
            this.dbConstraints.SuspendLayout();
            this.gbInheritance.SuspendLayout();
            this.tabCompareOptions.SuspendLayout();
            this.tpCompareOptions.SuspendLayout();
            this.tpModelFirst.SuspendLayout();
            this.gbModelFirstNaming.SuspendLayout();
            this.dbDefaults.SuspendLayout();
            this.tpInferFKs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picInferFKPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(547, 467);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 56;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(466, 467);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 55;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // gbDatabase
            // 
            this.gbDatabase.Controls.Add(this.chkDBFuncReturnType);
            this.gbDatabase.Controls.Add(this.chkDBProcParamPrecScale);
            this.gbDatabase.Controls.Add(this.chkDBProcParamMax);
            this.gbDatabase.Controls.Add(this.chkDBProcParamDataType);
            this.gbDatabase.Controls.Add(this.chkDBProcParamCount);
            this.gbDatabase.Controls.Add(this.chkDBProcChanged);
            this.gbDatabase.Controls.Add(this.chkDBProcNotInSSDL);
            this.gbDatabase.Controls.Add(this.chkDBFKNotInSSDL);
            this.gbDatabase.Controls.Add(this.chkDBColDefaultValue);
            this.gbDatabase.Controls.Add(this.lblDBDifferent);
            this.gbDatabase.Controls.Add(this.lblDBNotInSSDL);
            this.gbDatabase.Controls.Add(this.chkDBColComputed);
            this.gbDatabase.Controls.Add(this.chkDBColIdentity);
            this.gbDatabase.Controls.Add(this.chkDBColPKMember);
            this.gbDatabase.Controls.Add(this.chkDBColPrecScale);
            this.gbDatabase.Controls.Add(this.chkDBColMaxLength);
            this.gbDatabase.Controls.Add(this.chkDBColNullability);
            this.gbDatabase.Controls.Add(this.chkDBColDataType);
            this.gbDatabase.Controls.Add(this.chkDBColumnsChanged);
            this.gbDatabase.Controls.Add(this.chkDBColumsNotInSSDL);
            this.gbDatabase.Controls.Add(this.chkDBViewsNotInSSDL);
            this.gbDatabase.Controls.Add(this.chkDBTablesNotInSSDL);
            this.gbDatabase.Location = new System.Drawing.Point(3, 0);
            this.gbDatabase.Name = "gbDatabase";
            this.gbDatabase.Size = new System.Drawing.Size(200, 430);
            this.gbDatabase.TabIndex = 0;
            this.gbDatabase.TabStop = false;
            this.gbDatabase.Text = "Database";
            // 
            // chkDBFuncReturnType
            // 
            this.chkDBFuncReturnType.AutoSize = true;
            this.chkDBFuncReturnType.Location = new System.Drawing.Point(31, 402);
            this.chkDBFuncReturnType.Name = "chkDBFuncReturnType";
            this.chkDBFuncReturnType.Size = new System.Drawing.Size(115, 17);
            this.chkDBFuncReturnType.TabIndex = 22;
            this.chkDBFuncReturnType.Text = "Return Type (func)";
            this.chkDBFuncReturnType.UseVisualStyleBackColor = true;
            // 
            // chkDBProcParamPrecScale
            // 
            this.chkDBProcParamPrecScale.AutoSize = true;
            this.chkDBProcParamPrecScale.Location = new System.Drawing.Point(31, 382);
            this.chkDBProcParamPrecScale.Name = "chkDBProcParamPrecScale";
            this.chkDBProcParamPrecScale.Size = new System.Drawing.Size(137, 17);
            this.chkDBProcParamPrecScale.TabIndex = 21;
            this.chkDBProcParamPrecScale.Text = "Param. Precision/Scale";
            this.chkDBProcParamPrecScale.UseVisualStyleBackColor = true;
            // 
            // chkDBProcParamMax
            // 
            this.chkDBProcParamMax.AutoSize = true;
            this.chkDBProcParamMax.Location = new System.Drawing.Point(31, 362);
            this.chkDBProcParamMax.Name = "chkDBProcParamMax";
            this.chkDBProcParamMax.Size = new System.Drawing.Size(126, 17);
            this.chkDBProcParamMax.TabIndex = 20;
            this.chkDBProcParamMax.Text = "Parameter Maxlength";
            this.chkDBProcParamMax.UseVisualStyleBackColor = true;
            // 
            // chkDBProcParamDataType
            // 
            this.chkDBProcParamDataType.AutoSize = true;
            this.chkDBProcParamDataType.Location = new System.Drawing.Point(31, 342);
            this.chkDBProcParamDataType.Name = "chkDBProcParamDataType";
            this.chkDBProcParamDataType.Size = new System.Drawing.Size(127, 17);
            this.chkDBProcParamDataType.TabIndex = 19;
            this.chkDBProcParamDataType.Text = "Parameter Data Type";
            this.chkDBProcParamDataType.UseVisualStyleBackColor = true;
            // 
            // chkDBProcParamCount
            // 
            this.chkDBProcParamCount.AutoSize = true;
            this.chkDBProcParamCount.Location = new System.Drawing.Point(31, 322);
            this.chkDBProcParamCount.Name = "chkDBProcParamCount";
            this.chkDBProcParamCount.Size = new System.Drawing.Size(105, 17);
            this.chkDBProcParamCount.TabIndex = 18;
            this.chkDBProcParamCount.Text = "Parameter Count";
            this.chkDBProcParamCount.UseVisualStyleBackColor = true;
            // 
            // chkDBProcChanged
            // 
            this.chkDBProcChanged.AutoSize = true;
            this.chkDBProcChanged.Location = new System.Drawing.Point(17, 302);
            this.chkDBProcChanged.Name = "chkDBProcChanged";
            this.chkDBProcChanged.Size = new System.Drawing.Size(80, 17);
            this.chkDBProcChanged.TabIndex = 17;
            this.chkDBProcChanged.Text = "Procedures";
            this.chkDBProcChanged.UseVisualStyleBackColor = true;
            // 
            // chkDBProcNotInSSDL
            // 
            this.chkDBProcNotInSSDL.AutoSize = true;
            this.chkDBProcNotInSSDL.Location = new System.Drawing.Point(17, 97);
            this.chkDBProcNotInSSDL.Name = "chkDBProcNotInSSDL";
            this.chkDBProcNotInSSDL.Size = new System.Drawing.Size(131, 17);
            this.chkDBProcNotInSSDL.TabIndex = 6;
            this.chkDBProcNotInSSDL.Text = "Procedures/Functions";
            this.chkDBProcNotInSSDL.UseVisualStyleBackColor = true;
            // 
            // chkDBFKNotInSSDL
            // 
            this.chkDBFKNotInSSDL.AutoSize = true;
            this.chkDBFKNotInSSDL.Location = new System.Drawing.Point(17, 77);
            this.chkDBFKNotInSSDL.Name = "chkDBFKNotInSSDL";
            this.chkDBFKNotInSSDL.Size = new System.Drawing.Size(137, 17);
            this.chkDBFKNotInSSDL.TabIndex = 5;
            this.chkDBFKNotInSSDL.Text = "Foreign Key Constraints";
            this.chkDBFKNotInSSDL.UseVisualStyleBackColor = true;
            // 
            // chkDBColDefaultValue
            // 
            this.chkDBColDefaultValue.AutoSize = true;
            this.chkDBColDefaultValue.Location = new System.Drawing.Point(31, 277);
            this.chkDBColDefaultValue.Name = "chkDBColDefaultValue";
            this.chkDBColDefaultValue.Size = new System.Drawing.Size(90, 17);
            this.chkDBColDefaultValue.TabIndex = 16;
            this.chkDBColDefaultValue.Text = "Default Value";
            this.chkDBColDefaultValue.UseVisualStyleBackColor = true;
            // 
            // lblDBDifferent
            // 
            this.lblDBDifferent.AutoSize = true;
            this.lblDBDifferent.Location = new System.Drawing.Point(6, 119);
            this.lblDBDifferent.Name = "lblDBDifferent";
            this.lblDBDifferent.Size = new System.Drawing.Size(171, 15);
            this.lblDBDifferent.TabIndex = 7;
            this.lblDBDifferent.Text = "Different between DB and SSDL";
            // 
            // lblDBNotInSSDL
            // 
            this.lblDBNotInSSDL.AutoSize = true;
            this.lblDBNotInSSDL.Location = new System.Drawing.Point(6, 19);
            this.lblDBNotInSSDL.Name = "lblDBNotInSSDL";
            this.lblDBNotInSSDL.Size = new System.Drawing.Size(69, 15);
            this.lblDBNotInSSDL.TabIndex = 1;
            this.lblDBNotInSSDL.Text = "Not in SSDL";
            // 
            // chkDBColComputed
            // 
            this.chkDBColComputed.AutoSize = true;
            this.chkDBColComputed.Location = new System.Drawing.Point(31, 257);
            this.chkDBColComputed.Name = "chkDBColComputed";
            this.chkDBColComputed.Size = new System.Drawing.Size(74, 17);
            this.chkDBColComputed.TabIndex = 15;
            this.chkDBColComputed.Text = "Computed";
            this.chkDBColComputed.UseVisualStyleBackColor = true;
            // 
            // chkDBColIdentity
            // 
            this.chkDBColIdentity.AutoSize = true;
            this.chkDBColIdentity.Location = new System.Drawing.Point(31, 237);
            this.chkDBColIdentity.Name = "chkDBColIdentity";
            this.chkDBColIdentity.Size = new System.Drawing.Size(60, 17);
            this.chkDBColIdentity.TabIndex = 14;
            this.chkDBColIdentity.Text = "Identity";
            this.chkDBColIdentity.UseVisualStyleBackColor = true;
            // 
            // chkDBColPKMember
            // 
            this.chkDBColPKMember.AutoSize = true;
            this.chkDBColPKMember.Location = new System.Drawing.Point(31, 217);
            this.chkDBColPKMember.Name = "chkDBColPKMember";
            this.chkDBColPKMember.Size = new System.Drawing.Size(100, 17);
            this.chkDBColPKMember.TabIndex = 13;
            this.chkDBColPKMember.Text = "PK Membership";
            this.chkDBColPKMember.UseVisualStyleBackColor = true;
            // 
            // chkDBColPrecScale
            // 
            this.chkDBColPrecScale.AutoSize = true;
            this.chkDBColPrecScale.Location = new System.Drawing.Point(31, 197);
            this.chkDBColPrecScale.Name = "chkDBColPrecScale";
            this.chkDBColPrecScale.Size = new System.Drawing.Size(101, 17);
            this.chkDBColPrecScale.TabIndex = 12;
            this.chkDBColPrecScale.Text = "Precision/Scale";
            this.chkDBColPrecScale.UseVisualStyleBackColor = true;
            // 
            // chkDBColMaxLength
            // 
            this.chkDBColMaxLength.AutoSize = true;
            this.chkDBColMaxLength.Location = new System.Drawing.Point(31, 177);
            this.chkDBColMaxLength.Name = "chkDBColMaxLength";
            this.chkDBColMaxLength.Size = new System.Drawing.Size(75, 17);
            this.chkDBColMaxLength.TabIndex = 11;
            this.chkDBColMaxLength.Text = "Maxlength";
            this.chkDBColMaxLength.UseVisualStyleBackColor = true;
            // 
            // chkDBColNullability
            // 
            this.chkDBColNullability.AutoSize = true;
            this.chkDBColNullability.Location = new System.Drawing.Point(114, 157);
            this.chkDBColNullability.Name = "chkDBColNullability";
            this.chkDBColNullability.Size = new System.Drawing.Size(70, 17);
            this.chkDBColNullability.TabIndex = 10;
            this.chkDBColNullability.Text = "Nullability";
            this.chkDBColNullability.UseVisualStyleBackColor = true;
            // 
            // chkDBColDataType
            // 
            this.chkDBColDataType.AutoSize = true;
            this.chkDBColDataType.Location = new System.Drawing.Point(31, 157);
            this.chkDBColDataType.Name = "chkDBColDataType";
            this.chkDBColDataType.Size = new System.Drawing.Size(76, 17);
            this.chkDBColDataType.TabIndex = 9;
            this.chkDBColDataType.Text = "Data Type";
            this.chkDBColDataType.UseVisualStyleBackColor = true;
            // 
            // chkDBColumnsChanged
            // 
            this.chkDBColumnsChanged.AutoSize = true;
            this.chkDBColumnsChanged.Location = new System.Drawing.Point(17, 137);
            this.chkDBColumnsChanged.Name = "chkDBColumnsChanged";
            this.chkDBColumnsChanged.Size = new System.Drawing.Size(66, 17);
            this.chkDBColumnsChanged.TabIndex = 8;
            this.chkDBColumnsChanged.Text = "Columns";
            this.chkDBColumnsChanged.UseVisualStyleBackColor = true;
            // 
            // chkDBColumsNotInSSDL
            // 
            this.chkDBColumsNotInSSDL.AutoSize = true;
            this.chkDBColumsNotInSSDL.Location = new System.Drawing.Point(105, 47);
            this.chkDBColumsNotInSSDL.Name = "chkDBColumsNotInSSDL";
            this.chkDBColumsNotInSSDL.Size = new System.Drawing.Size(66, 17);
            this.chkDBColumsNotInSSDL.TabIndex = 4;
            this.chkDBColumsNotInSSDL.Text = "Columns";
            this.chkDBColumsNotInSSDL.UseVisualStyleBackColor = true;
            // 
            // chkDBViewsNotInSSDL
            // 
            this.chkDBViewsNotInSSDL.AutoSize = true;
            this.chkDBViewsNotInSSDL.Location = new System.Drawing.Point(17, 57);
            this.chkDBViewsNotInSSDL.Name = "chkDBViewsNotInSSDL";
            this.chkDBViewsNotInSSDL.Size = new System.Drawing.Size(54, 17);
            this.chkDBViewsNotInSSDL.TabIndex = 3;
            this.chkDBViewsNotInSSDL.Text = "Views";
            this.chkDBViewsNotInSSDL.UseVisualStyleBackColor = true;
            // 
            // chkDBTablesNotInSSDL
            // 
            this.chkDBTablesNotInSSDL.AutoSize = true;
            this.chkDBTablesNotInSSDL.Location = new System.Drawing.Point(17, 37);
            this.chkDBTablesNotInSSDL.Name = "chkDBTablesNotInSSDL";
            this.chkDBTablesNotInSSDL.Size = new System.Drawing.Size(58, 17);
            this.chkDBTablesNotInSSDL.TabIndex = 2;
            this.chkDBTablesNotInSSDL.Text = "Tables";
            this.chkDBTablesNotInSSDL.UseVisualStyleBackColor = true;
            // 
            // gbSSDL
            // 
            this.gbSSDL.Controls.Add(this.chkSSDLMissingCSDLFunctions);
            this.gbSSDL.Controls.Add(this.chkSSDLMissingCSDLAssociations);
            this.gbSSDL.Controls.Add(this.chkSSDLMissingCSDLMembers);
            this.gbSSDL.Controls.Add(this.chkSSDLMissingCSDLEntities);
            this.gbSSDL.Controls.Add(this.chkSSDLMissingProcedures);
            this.gbSSDL.Controls.Add(this.chkSSDLMissingFKs);
            this.gbSSDL.Controls.Add(this.chkSSDLMissingColumns);
            this.gbSSDL.Controls.Add(this.chkSSDLMissingViews);
            this.gbSSDL.Controls.Add(this.chkSSDLMissingTables);
            this.gbSSDL.Controls.Add(this.lblSSDLNotInCSDL);
            this.gbSSDL.Controls.Add(this.lblSSDLNotInDB);
            this.gbSSDL.Location = new System.Drawing.Point(209, 0);
            this.gbSSDL.Name = "gbSSDL";
            this.gbSSDL.Size = new System.Drawing.Size(198, 226);
            this.gbSSDL.TabIndex = 23;
            this.gbSSDL.TabStop = false;
            this.gbSSDL.Text = "SSDL";
            // 
            // chkSSDLMissingCSDLFunctions
            // 
            this.chkSSDLMissingCSDLFunctions.AutoSize = true;
            this.chkSSDLMissingCSDLFunctions.Enabled = false;
            this.chkSSDLMissingCSDLFunctions.Location = new System.Drawing.Point(17, 197);
            this.chkSSDLMissingCSDLFunctions.Name = "chkSSDLMissingCSDLFunctions";
            this.chkSSDLMissingCSDLFunctions.Size = new System.Drawing.Size(72, 17);
            this.chkSSDLMissingCSDLFunctions.TabIndex = 34;
            this.chkSSDLMissingCSDLFunctions.Text = "Functions";
            this.chkSSDLMissingCSDLFunctions.UseVisualStyleBackColor = true;
            // 
            // chkSSDLMissingCSDLAssociations
            // 
            this.chkSSDLMissingCSDLAssociations.AutoSize = true;
            this.chkSSDLMissingCSDLAssociations.Location = new System.Drawing.Point(17, 177);
            this.chkSSDLMissingCSDLAssociations.Name = "chkSSDLMissingCSDLAssociations";
            this.chkSSDLMissingCSDLAssociations.Size = new System.Drawing.Size(85, 17);
            this.chkSSDLMissingCSDLAssociations.TabIndex = 33;
            this.chkSSDLMissingCSDLAssociations.Text = "Associations";
            this.chkSSDLMissingCSDLAssociations.UseVisualStyleBackColor = true;
            // 
            // chkSSDLMissingCSDLMembers
            // 
            this.chkSSDLMissingCSDLMembers.AutoSize = true;
            this.chkSSDLMissingCSDLMembers.Location = new System.Drawing.Point(17, 157);
            this.chkSSDLMissingCSDLMembers.Name = "chkSSDLMissingCSDLMembers";
            this.chkSSDLMissingCSDLMembers.Size = new System.Drawing.Size(69, 17);
            this.chkSSDLMissingCSDLMembers.TabIndex = 32;
            this.chkSSDLMissingCSDLMembers.Text = "Members";
            this.chkSSDLMissingCSDLMembers.UseVisualStyleBackColor = true;
            // 
            // chkSSDLMissingCSDLEntities
            // 
            this.chkSSDLMissingCSDLEntities.AutoSize = true;
            this.chkSSDLMissingCSDLEntities.Location = new System.Drawing.Point(17, 137);
            this.chkSSDLMissingCSDLEntities.Name = "chkSSDLMissingCSDLEntities";
            this.chkSSDLMissingCSDLEntities.Size = new System.Drawing.Size(60, 17);
            this.chkSSDLMissingCSDLEntities.TabIndex = 31;
            this.chkSSDLMissingCSDLEntities.Text = "Entities";
            this.chkSSDLMissingCSDLEntities.UseVisualStyleBackColor = true;
            // 
            // chkSSDLMissingProcedures
            // 
            this.chkSSDLMissingProcedures.AutoSize = true;
            this.chkSSDLMissingProcedures.Location = new System.Drawing.Point(17, 97);
            this.chkSSDLMissingProcedures.Name = "chkSSDLMissingProcedures";
            this.chkSSDLMissingProcedures.Size = new System.Drawing.Size(131, 17);
            this.chkSSDLMissingProcedures.TabIndex = 29;
            this.chkSSDLMissingProcedures.Text = "Procedures/Functions";
            this.chkSSDLMissingProcedures.UseVisualStyleBackColor = true;
            // 
            // chkSSDLMissingFKs
            // 
            this.chkSSDLMissingFKs.AutoSize = true;
            this.chkSSDLMissingFKs.Location = new System.Drawing.Point(17, 77);
            this.chkSSDLMissingFKs.Name = "chkSSDLMissingFKs";
            this.chkSSDLMissingFKs.Size = new System.Drawing.Size(137, 17);
            this.chkSSDLMissingFKs.TabIndex = 28;
            this.chkSSDLMissingFKs.Text = "Foreign Key Constraints";
            this.chkSSDLMissingFKs.UseVisualStyleBackColor = true;
            // 
            // chkSSDLMissingColumns
            // 
            this.chkSSDLMissingColumns.AutoSize = true;
            this.chkSSDLMissingColumns.Location = new System.Drawing.Point(17, 57);
            this.chkSSDLMissingColumns.Name = "chkSSDLMissingColumns";
            this.chkSSDLMissingColumns.Size = new System.Drawing.Size(66, 17);
            this.chkSSDLMissingColumns.TabIndex = 27;
            this.chkSSDLMissingColumns.Text = "Columns";
            this.chkSSDLMissingColumns.UseVisualStyleBackColor = true;
            // 
            // chkSSDLMissingViews
            // 
            this.chkSSDLMissingViews.AutoSize = true;
            this.chkSSDLMissingViews.Location = new System.Drawing.Point(83, 37);
            this.chkSSDLMissingViews.Name = "chkSSDLMissingViews";
            this.chkSSDLMissingViews.Size = new System.Drawing.Size(54, 17);
            this.chkSSDLMissingViews.TabIndex = 26;
            this.chkSSDLMissingViews.Text = "Views";
            this.chkSSDLMissingViews.UseVisualStyleBackColor = true;
            // 
            // chkSSDLMissingTables
            // 
            this.chkSSDLMissingTables.AutoSize = true;
            this.chkSSDLMissingTables.Location = new System.Drawing.Point(17, 37);
            this.chkSSDLMissingTables.Name = "chkSSDLMissingTables";
            this.chkSSDLMissingTables.Size = new System.Drawing.Size(58, 17);
            this.chkSSDLMissingTables.TabIndex = 25;
            this.chkSSDLMissingTables.Text = "Tables";
            this.chkSSDLMissingTables.UseVisualStyleBackColor = true;
            // 
            // lblSSDLNotInCSDL
            // 
            this.lblSSDLNotInCSDL.AutoSize = true;
            this.lblSSDLNotInCSDL.Location = new System.Drawing.Point(6, 119);
            this.lblSSDLNotInCSDL.Name = "lblSSDLNotInCSDL";
            this.lblSSDLNotInCSDL.Size = new System.Drawing.Size(71, 15);
            this.lblSSDLNotInCSDL.TabIndex = 30;
            this.lblSSDLNotInCSDL.Text = "Not in CSDL";
            // 
            // lblSSDLNotInDB
            // 
            this.lblSSDLNotInDB.AutoSize = true;
            this.lblSSDLNotInDB.Location = new System.Drawing.Point(6, 19);
            this.lblSSDLNotInDB.Name = "lblSSDLNotInDB";
            this.lblSSDLNotInDB.Size = new System.Drawing.Size(58, 15);
            this.lblSSDLNotInDB.TabIndex = 24;
            this.lblSSDLNotInDB.Text = "Not in DB";
            // 
            // gbCSDL
            // 
            this.gbCSDL.Controls.Add(this.chkCSDLMissingSSDLFunctions);
            this.gbCSDL.Controls.Add(this.chkCSDLMissingSSDLAssociations);
            this.gbCSDL.Controls.Add(this.chkCSDLMissingSSDLMembers);
            this.gbCSDL.Controls.Add(this.chkCSDLMissingSSDLEntities);
            this.gbCSDL.Controls.Add(this.lblCSDLNotInSSDL);
            this.gbCSDL.Location = new System.Drawing.Point(413, 0);
            this.gbCSDL.Name = "gbCSDL";
            this.gbCSDL.Size = new System.Drawing.Size(190, 126);
            this.gbCSDL.TabIndex = 35;
            this.gbCSDL.TabStop = false;
            this.gbCSDL.Text = "CSDL";
            // 
            // chkCSDLMissingSSDLFunctions
            // 
            this.chkCSDLMissingSSDLFunctions.AutoSize = true;
            this.chkCSDLMissingSSDLFunctions.Enabled = false;
            this.chkCSDLMissingSSDLFunctions.Location = new System.Drawing.Point(17, 97);
            this.chkCSDLMissingSSDLFunctions.Name = "chkCSDLMissingSSDLFunctions";
            this.chkCSDLMissingSSDLFunctions.Size = new System.Drawing.Size(72, 17);
            this.chkCSDLMissingSSDLFunctions.TabIndex = 40;
            this.chkCSDLMissingSSDLFunctions.Text = "Functions";
            this.chkCSDLMissingSSDLFunctions.UseVisualStyleBackColor = true;
            // 
            // chkCSDLMissingSSDLAssociations
            // 
            this.chkCSDLMissingSSDLAssociations.AutoSize = true;
            this.chkCSDLMissingSSDLAssociations.Location = new System.Drawing.Point(17, 77);
            this.chkCSDLMissingSSDLAssociations.Name = "chkCSDLMissingSSDLAssociations";
            this.chkCSDLMissingSSDLAssociations.Size = new System.Drawing.Size(85, 17);
            this.chkCSDLMissingSSDLAssociations.TabIndex = 39;
            this.chkCSDLMissingSSDLAssociations.Text = "Associations";
            this.chkCSDLMissingSSDLAssociations.UseVisualStyleBackColor = true;
            // 
            // chkCSDLMissingSSDLMembers
            // 
            this.chkCSDLMissingSSDLMembers.AutoSize = true;
            this.chkCSDLMissingSSDLMembers.Location = new System.Drawing.Point(17, 57);
            this.chkCSDLMissingSSDLMembers.Name = "chkCSDLMissingSSDLMembers";
            this.chkCSDLMissingSSDLMembers.Size = new System.Drawing.Size(69, 17);
            this.chkCSDLMissingSSDLMembers.TabIndex = 38;
            this.chkCSDLMissingSSDLMembers.Text = "Members";
            this.chkCSDLMissingSSDLMembers.UseVisualStyleBackColor = true;
            // 
            // chkCSDLMissingSSDLEntities
            // 
            this.chkCSDLMissingSSDLEntities.AutoSize = true;
            this.chkCSDLMissingSSDLEntities.Location = new System.Drawing.Point(17, 37);
            this.chkCSDLMissingSSDLEntities.Name = "chkCSDLMissingSSDLEntities";
            this.chkCSDLMissingSSDLEntities.Size = new System.Drawing.Size(60, 17);
            this.chkCSDLMissingSSDLEntities.TabIndex = 37;
            this.chkCSDLMissingSSDLEntities.Text = "Entities";
            this.chkCSDLMissingSSDLEntities.UseVisualStyleBackColor = true;
            // 
            // lblCSDLNotInSSDL
            // 
            this.lblCSDLNotInSSDL.AutoSize = true;
            this.lblCSDLNotInSSDL.Location = new System.Drawing.Point(6, 19);
            this.lblCSDLNotInSSDL.Name = "lblCSDLNotInSSDL";
            this.lblCSDLNotInSSDL.Size = new System.Drawing.Size(69, 15);
            this.lblCSDLNotInSSDL.TabIndex = 36;
            this.lblCSDLNotInSSDL.Text = "Not in SSDL";
            // 
            // gbSSDLtoCSDL
            // 
            this.gbSSDLtoCSDL.Controls.Add(this.chkSSDLCSDLCompareCollation);
            this.gbSSDLtoCSDL.Controls.Add(this.chkSSDLCSDLCompareDefaultValue);
            this.gbSSDLtoCSDL.Controls.Add(this.chkSSDLCSDLCompareStoreGen);
            this.gbSSDLtoCSDL.Controls.Add(this.chkSSDLCSDLCompareKeys);
            this.gbSSDLtoCSDL.Controls.Add(this.chkSSDLCSDLCompareMemberType);
            this.gbSSDLtoCSDL.Location = new System.Drawing.Point(209, 232);
            this.gbSSDLtoCSDL.Name = "gbSSDLtoCSDL";
            this.gbSSDLtoCSDL.Size = new System.Drawing.Size(394, 75);
            this.gbSSDLtoCSDL.TabIndex = 41;
            this.gbSSDLtoCSDL.TabStop = false;
            this.gbSSDLtoCSDL.Text = "SSDL <-> CSDL";
            // 
            // chkSSDLCSDLCompareCollation
            // 
            this.chkSSDLCSDLCompareCollation.AutoSize = true;
            this.chkSSDLCSDLCompareCollation.Location = new System.Drawing.Point(127, 45);
            this.chkSSDLCSDLCompareCollation.Name = "chkSSDLCSDLCompareCollation";
            this.chkSSDLCSDLCompareCollation.Size = new System.Drawing.Size(66, 17);
            this.chkSSDLCSDLCompareCollation.TabIndex = 46;
            this.chkSSDLCSDLCompareCollation.Text = "Collation";
            this.chkSSDLCSDLCompareCollation.UseVisualStyleBackColor = true;
            // 
            // chkSSDLCSDLCompareDefaultValue
            // 
            this.chkSSDLCSDLCompareDefaultValue.AutoSize = true;
            this.chkSSDLCSDLCompareDefaultValue.Location = new System.Drawing.Point(9, 45);
            this.chkSSDLCSDLCompareDefaultValue.Name = "chkSSDLCSDLCompareDefaultValue";
            this.chkSSDLCSDLCompareDefaultValue.Size = new System.Drawing.Size(90, 17);
            this.chkSSDLCSDLCompareDefaultValue.TabIndex = 45;
            this.chkSSDLCSDLCompareDefaultValue.Text = "Default Value";
            this.chkSSDLCSDLCompareDefaultValue.UseVisualStyleBackColor = true;
            // 
            // chkSSDLCSDLCompareStoreGen
            // 
            this.chkSSDLCSDLCompareStoreGen.AutoSize = true;
            this.chkSSDLCSDLCompareStoreGen.Location = new System.Drawing.Point(204, 22);
            this.chkSSDLCSDLCompareStoreGen.Name = "chkSSDLCSDLCompareStoreGen";
            this.chkSSDLCSDLCompareStoreGen.Size = new System.Drawing.Size(141, 17);
            this.chkSSDLCSDLCompareStoreGen.TabIndex = 44;
            this.chkSSDLCSDLCompareStoreGen.Text = "Store Generated Pattern";
            this.chkSSDLCSDLCompareStoreGen.UseVisualStyleBackColor = true;
            // 
            // chkSSDLCSDLCompareKeys
            // 
            this.chkSSDLCSDLCompareKeys.AutoSize = true;
            this.chkSSDLCSDLCompareKeys.Location = new System.Drawing.Point(127, 22);
            this.chkSSDLCSDLCompareKeys.Name = "chkSSDLCSDLCompareKeys";
            this.chkSSDLCSDLCompareKeys.Size = new System.Drawing.Size(44, 17);
            this.chkSSDLCSDLCompareKeys.TabIndex = 43;
            this.chkSSDLCSDLCompareKeys.Text = "Key";
            this.chkSSDLCSDLCompareKeys.UseVisualStyleBackColor = true;
            // 
            // chkSSDLCSDLCompareMemberType
            // 
            this.chkSSDLCSDLCompareMemberType.AutoSize = true;
            this.chkSSDLCSDLCompareMemberType.Location = new System.Drawing.Point(9, 22);
            this.chkSSDLCSDLCompareMemberType.Name = "chkSSDLCSDLCompareMemberType";
            this.chkSSDLCSDLCompareMemberType.Size = new System.Drawing.Size(91, 17);
            this.chkSSDLCSDLCompareMemberType.TabIndex = 42;
            this.chkSSDLCSDLCompareMemberType.Text = "Member Type";
            this.chkSSDLCSDLCompareMemberType.UseVisualStyleBackColor = true;
            // 
            // dbConstraints
            // 
            this.dbConstraints.Controls.Add(this.txtTreatAsComputed);
            this.dbConstraints.Controls.Add(this.lblTreatAsComputed);
            this.dbConstraints.Controls.Add(this.txtTreatAsIdentity);
            this.dbConstraints.Controls.Add(this.lblTreatAsIdentity);
            this.dbConstraints.Location = new System.Drawing.Point(210, 313);
            this.dbConstraints.Name = "dbConstraints";
            this.dbConstraints.Size = new System.Drawing.Size(393, 117);
            this.dbConstraints.TabIndex = 47;
            this.dbConstraints.TabStop = false;
            this.dbConstraints.Text = "Default Constraints";
            // 
            // txtTreatAsComputed
            // 
            this.txtTreatAsComputed.Location = new System.Drawing.Point(203, 37);
            this.txtTreatAsComputed.Multiline = true;
            this.txtTreatAsComputed.Name = "txtTreatAsComputed";
            this.txtTreatAsComputed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTreatAsComputed.Size = new System.Drawing.Size(184, 71);
            this.txtTreatAsComputed.TabIndex = 51;
            // 
            // lblTreatAsComputed
            // 
            this.lblTreatAsComputed.AutoSize = true;
            this.lblTreatAsComputed.Location = new System.Drawing.Point(200, 19);
            this.lblTreatAsComputed.Name = "lblTreatAsComputed";
            this.lblTreatAsComputed.Size = new System.Drawing.Size(185, 15);
            this.lblTreatAsComputed.TabIndex = 50;
            this.lblTreatAsComputed.Text = "Treat as Computed if non-PK has:";
            // 
            // txtTreatAsIdentity
            // 
            this.txtTreatAsIdentity.Location = new System.Drawing.Point(6, 37);
            this.txtTreatAsIdentity.Multiline = true;
            this.txtTreatAsIdentity.Name = "txtTreatAsIdentity";
            this.txtTreatAsIdentity.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTreatAsIdentity.Size = new System.Drawing.Size(191, 71);
            this.txtTreatAsIdentity.TabIndex = 49;
            // 
            // lblTreatAsIdentity
            // 
            this.lblTreatAsIdentity.AutoSize = true;
            this.lblTreatAsIdentity.Location = new System.Drawing.Point(5, 19);
            this.lblTreatAsIdentity.Name = "lblTreatAsIdentity";
            this.lblTreatAsIdentity.Size = new System.Drawing.Size(142, 15);
            this.lblTreatAsIdentity.TabIndex = 48;
            this.lblTreatAsIdentity.Text = "Treat as Identity if PK has:";
            // 
            // txtGuidIdentityDefault
            // 
            this.txtGuidIdentityDefault.Location = new System.Drawing.Point(134, 22);
            this.txtGuidIdentityDefault.Name = "txtGuidIdentityDefault";
            this.txtGuidIdentityDefault.Size = new System.Drawing.Size(177, 23);
            this.txtGuidIdentityDefault.TabIndex = 4;
            // 
            // lblGuidIdentityDefault
            // 
            this.lblGuidIdentityDefault.AutoSize = true;
            this.lblGuidIdentityDefault.Location = new System.Drawing.Point(8, 25);
            this.lblGuidIdentityDefault.Name = "lblGuidIdentityDefault";
            this.lblGuidIdentityDefault.Size = new System.Drawing.Size(119, 15);
            this.lblGuidIdentityDefault.TabIndex = 3;
            this.lblGuidIdentityDefault.Text = "Guid Identity Default:";
            // 
            // gbInheritance
            // 
            this.gbInheritance.Controls.Add(this.ddlInheritanceStrategy);
            this.gbInheritance.Location = new System.Drawing.Point(6, 10);
            this.gbInheritance.Name = "gbInheritance";
            this.gbInheritance.Size = new System.Drawing.Size(285, 56);
            this.gbInheritance.TabIndex = 0;
            this.gbInheritance.TabStop = false;
            this.gbInheritance.Text = "Inheritance Strategy";
            // 
            // ddlInheritanceStrategy
            // 
            this.ddlInheritanceStrategy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlInheritanceStrategy.FormattingEnabled = true;
            this.ddlInheritanceStrategy.Location = new System.Drawing.Point(6, 22);
            this.ddlInheritanceStrategy.Name = "ddlInheritanceStrategy";
            this.ddlInheritanceStrategy.Size = new System.Drawing.Size(266, 23);
            this.ddlInheritanceStrategy.TabIndex = 1;
            // 
            // tabCompareOptions
            // 
            this.tabCompareOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabCompareOptions.Controls.Add(this.tpCompareOptions);
            this.tabCompareOptions.Controls.Add(this.tpModelFirst);
            this.tabCompareOptions.Controls.Add(this.tpInferFKs);
            this.tabCompareOptions.Location = new System.Drawing.Point(0, 0);
            this.tabCompareOptions.Name = "tabCompareOptions";
            this.tabCompareOptions.SelectedIndex = 0;
            this.tabCompareOptions.Size = new System.Drawing.Size(635, 461);
            this.tabCompareOptions.TabIndex = 0;
            this.tabCompareOptions.SelectedIndexChanged += new System.EventHandler(this.tabCompareOptions_SelectedIndexChanged);
            // 
            // tpCompareOptions
            // 
            this.tpCompareOptions.Controls.Add(this.dbConstraints);
            this.tpCompareOptions.Controls.Add(this.gbDatabase);
            this.tpCompareOptions.Controls.Add(this.gbCSDL);
            this.tpCompareOptions.Controls.Add(this.gbSSDL);
            this.tpCompareOptions.Controls.Add(this.gbSSDLtoCSDL);
            this.tpCompareOptions.Location = new System.Drawing.Point(4, 24);
            this.tpCompareOptions.Name = "tpCompareOptions";
            this.tpCompareOptions.Padding = new System.Windows.Forms.Padding(3);
            this.tpCompareOptions.Size = new System.Drawing.Size(627, 433);
            this.tpCompareOptions.TabIndex = 0;
            this.tpCompareOptions.Text = "Sync/Compare Options";
            this.tpCompareOptions.UseVisualStyleBackColor = true;
            // 
            // tpModelFirst
            // 
            this.tpModelFirst.Controls.Add(this.gbModelFirstNaming);
            this.tpModelFirst.Controls.Add(this.dbDefaults);
            this.tpModelFirst.Controls.Add(this.gbInheritance);
            this.tpModelFirst.Location = new System.Drawing.Point(4, 24);
            this.tpModelFirst.Name = "tpModelFirst";
            this.tpModelFirst.Padding = new System.Windows.Forms.Padding(3);
            this.tpModelFirst.Size = new System.Drawing.Size(627, 433);
            this.tpModelFirst.TabIndex = 1;
            this.tpModelFirst.Text = "Model First";
            this.tpModelFirst.UseVisualStyleBackColor = true;
            // 
            // gbModelFirstNaming
            // 
            this.gbModelFirstNaming.Controls.Add(this.txtDefaultSchema);
            this.gbModelFirstNaming.Controls.Add(this.lblDefaultSchema);
            this.gbModelFirstNaming.Controls.Add(this.chkMFAllLowercase);
            this.gbModelFirstNaming.Controls.Add(this.chkMFSplitNames);
            this.gbModelFirstNaming.Controls.Add(this.rdoMFNamingUseET);
            this.gbModelFirstNaming.Controls.Add(this.label1);
            this.gbModelFirstNaming.Controls.Add(this.rdoMFNamingUseES);
            this.gbModelFirstNaming.Location = new System.Drawing.Point(6, 70);
            this.gbModelFirstNaming.Name = "gbModelFirstNaming";
            this.gbModelFirstNaming.Size = new System.Drawing.Size(612, 191);
            this.gbModelFirstNaming.TabIndex = 5;
            this.gbModelFirstNaming.TabStop = false;
            this.gbModelFirstNaming.Text = "Naming";
            // 
            // txtDefaultSchema
            // 
            this.txtDefaultSchema.Location = new System.Drawing.Point(107, 100);
            this.txtDefaultSchema.Name = "txtDefaultSchema";
            this.txtDefaultSchema.Size = new System.Drawing.Size(190, 23);
            this.txtDefaultSchema.TabIndex = 12;
            // 
            // lblDefaultSchema
            // 
            this.lblDefaultSchema.AutoSize = true;
            this.lblDefaultSchema.Location = new System.Drawing.Point(8, 103);
            this.lblDefaultSchema.Name = "lblDefaultSchema";
            this.lblDefaultSchema.Size = new System.Drawing.Size(93, 15);
            this.lblDefaultSchema.TabIndex = 11;
            this.lblDefaultSchema.Text = "Default Schema:";
            // 
            // chkMFAllLowercase
            // 
            this.chkMFAllLowercase.AutoSize = true;
            this.chkMFAllLowercase.Location = new System.Drawing.Point(11, 75);
            this.chkMFAllLowercase.Name = "chkMFAllLowercase";
            this.chkMFAllLowercase.Size = new System.Drawing.Size(114, 17);
            this.chkMFAllLowercase.TabIndex = 10;
            this.chkMFAllLowercase.Text = "Lowercase Names";
            this.chkMFAllLowercase.UseVisualStyleBackColor = true;
            // 
            // chkMFSplitNames
            // 
            this.chkMFSplitNames.AutoSize = true;
            this.chkMFSplitNames.Location = new System.Drawing.Point(11, 50);
            this.chkMFSplitNames.Name = "chkMFSplitNames";
            this.chkMFSplitNames.Size = new System.Drawing.Size(158, 17);
            this.chkMFSplitNames.TabIndex = 9;
            this.chkMFSplitNames.Text = "Split names with underscore";
            this.chkMFSplitNames.UseVisualStyleBackColor = true;
            // 
            // rdoMFNamingUseET
            // 
            this.rdoMFNamingUseET.AutoSize = true;
            this.rdoMFNamingUseET.Location = new System.Drawing.Point(253, 20);
            this.rdoMFNamingUseET.Name = "rdoMFNamingUseET";
            this.rdoMFNamingUseET.Size = new System.Drawing.Size(126, 17);
            this.rdoMFNamingUseET.TabIndex = 8;
            this.rdoMFNamingUseET.Text = "Use EntityType name";
            this.rdoMFNamingUseET.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 15);
            this.label1.TabIndex = 6;
            this.label1.Text = "Table Names:";
            // 
            // rdoMFNamingUseES
            // 
            this.rdoMFNamingUseES.AutoSize = true;
            this.rdoMFNamingUseES.Checked = true;
            this.rdoMFNamingUseES.Location = new System.Drawing.Point(102, 20);
            this.rdoMFNamingUseES.Name = "rdoMFNamingUseES";
            this.rdoMFNamingUseES.Size = new System.Drawing.Size(118, 17);
            this.rdoMFNamingUseES.TabIndex = 7;
            this.rdoMFNamingUseES.TabStop = true;
            this.rdoMFNamingUseES.Text = "Use EntitySet name";
            this.rdoMFNamingUseES.UseVisualStyleBackColor = true;
            // 
            // dbDefaults
            // 
            this.dbDefaults.Controls.Add(this.txtGuidIdentityDefault);
            this.dbDefaults.Controls.Add(this.lblGuidIdentityDefault);
            this.dbDefaults.Location = new System.Drawing.Point(297, 12);
            this.dbDefaults.Name = "dbDefaults";
            this.dbDefaults.Size = new System.Drawing.Size(321, 54);
            this.dbDefaults.TabIndex = 2;
            this.dbDefaults.TabStop = false;
            this.dbDefaults.Text = "Defaults";
            // 
            // tpInferFKs
            // 
            this.tpInferFKs.Controls.Add(this.chkInferPKToPK);
            this.tpInferFKs.Controls.Add(this.lblRegexIsMatch);
            this.tpInferFKs.Controls.Add(this.chkInferFKUseUnderscore);
            this.tpInferFKs.Controls.Add(this.lblFKRegexTest);
            this.tpInferFKs.Controls.Add(this.chkInferPKsUseTableNamePrefix);
            this.tpInferFKs.Controls.Add(this.lblPKRegexTest);
            this.tpInferFKs.Controls.Add(this.txtFKRegexTest);
            this.tpInferFKs.Controls.Add(this.txtPKRegexTest);
            this.tpInferFKs.Controls.Add(this.txtFKRegexReplace);
            this.tpInferFKs.Controls.Add(this.txtPKRegexReplace);
            this.tpInferFKs.Controls.Add(this.lblTest);
            this.tpInferFKs.Controls.Add(this.txtFKRegexMatch);
            this.tpInferFKs.Controls.Add(this.lblFK);
            this.tpInferFKs.Controls.Add(this.lblMatch);
            this.tpInferFKs.Controls.Add(this.txtPKRegexMatch);
            this.tpInferFKs.Controls.Add(this.lblReplace);
            this.tpInferFKs.Controls.Add(this.lblPK);
            this.tpInferFKs.Controls.Add(this.rdoInferFKUsingRegex);
            this.tpInferFKs.Controls.Add(this.rdoInferFKMatchNameAndType);
            this.tpInferFKs.Controls.Add(this.lblInferFKSample);
            this.tpInferFKs.Controls.Add(this.picInferFKPreview);
            this.tpInferFKs.Controls.Add(this.chkInferForeignKeysVW);
            this.tpInferFKs.Controls.Add(this.chkInferForeignKeysTB);
            this.tpInferFKs.Location = new System.Drawing.Point(4, 24);
            this.tpInferFKs.Name = "tpInferFKs";
            this.tpInferFKs.Padding = new System.Windows.Forms.Padding(3);
            this.tpInferFKs.Size = new System.Drawing.Size(627, 433);
            this.tpInferFKs.TabIndex = 2;
            this.tpInferFKs.Text = "Infer Foreign Keys";
            this.tpInferFKs.UseVisualStyleBackColor = true;
            // 
            // chkInferPKToPK
            // 
            this.chkInferPKToPK.AutoSize = true;
            this.chkInferPKToPK.Location = new System.Drawing.Point(254, 6);
            this.chkInferPKToPK.Name = "chkInferPKToPK";
            this.chkInferPKToPK.Size = new System.Drawing.Size(172, 19);
            this.chkInferPKToPK.TabIndex = 2;
            this.chkInferPKToPK.Text = "Infer PK-to-PK relationships";
            this.chkInferPKToPK.UseVisualStyleBackColor = true;
            // 
            // lblRegexIsMatch
            // 
            this.lblRegexIsMatch.AutoSize = true;
            this.lblRegexIsMatch.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblRegexIsMatch.Location = new System.Drawing.Point(521, 385);
            this.lblRegexIsMatch.Name = "lblRegexIsMatch";
            this.lblRegexIsMatch.Size = new System.Drawing.Size(17, 15);
            this.lblRegexIsMatch.TabIndex = 20;
            this.lblRegexIsMatch.Text = "⋕";
            this.lblRegexIsMatch.Visible = false;
            // 
            // chkInferFKUseUnderscore
            // 
            this.chkInferFKUseUnderscore.AutoSize = true;
            this.chkInferFKUseUnderscore.Location = new System.Drawing.Point(37, 119);
            this.chkInferFKUseUnderscore.Name = "chkInferFKUseUnderscore";
            this.chkInferFKUseUnderscore.Size = new System.Drawing.Size(176, 19);
            this.chkInferFKUseUnderscore.TabIndex = 5;
            this.chkInferFKUseUnderscore.Text = "Use underscore  as separator";
            this.chkInferFKUseUnderscore.UseVisualStyleBackColor = true;
            this.chkInferFKUseUnderscore.CheckedChanged += new System.EventHandler(this.chkInferFKUseUnderscore_CheckedChanged);
            // 
            // lblFKRegexTest
            // 
            this.lblFKRegexTest.AutoSize = true;
            this.lblFKRegexTest.Location = new System.Drawing.Point(521, 403);
            this.lblFKRegexTest.Name = "lblFKRegexTest";
            this.lblFKRegexTest.Size = new System.Drawing.Size(16, 15);
            this.lblFKRegexTest.TabIndex = 19;
            this.lblFKRegexTest.Text = "...";
            // 
            // chkInferPKsUseTableNamePrefix
            // 
            this.chkInferPKsUseTableNamePrefix.AutoSize = true;
            this.chkInferPKsUseTableNamePrefix.Location = new System.Drawing.Point(37, 94);
            this.chkInferPKsUseTableNamePrefix.Name = "chkInferPKsUseTableNamePrefix";
            this.chkInferPKsUseTableNamePrefix.Size = new System.Drawing.Size(203, 19);
            this.chkInferPKsUseTableNamePrefix.TabIndex = 4;
            this.chkInferPKsUseTableNamePrefix.Text = "Use table name as PK name prefix";
            this.chkInferPKsUseTableNamePrefix.UseVisualStyleBackColor = true;
            this.chkInferPKsUseTableNamePrefix.CheckedChanged += new System.EventHandler(this.chkInferPKsUseTableNamePrefix_CheckedChanged);
            // 
            // lblPKRegexTest
            // 
            this.lblPKRegexTest.AutoSize = true;
            this.lblPKRegexTest.Location = new System.Drawing.Point(521, 364);
            this.lblPKRegexTest.Name = "lblPKRegexTest";
            this.lblPKRegexTest.Size = new System.Drawing.Size(16, 15);
            this.lblPKRegexTest.TabIndex = 14;
            this.lblPKRegexTest.Text = "...";
            // 
            // txtFKRegexTest
            // 
            this.txtFKRegexTest.Location = new System.Drawing.Point(400, 400);
            this.txtFKRegexTest.Name = "txtFKRegexTest";
            this.txtFKRegexTest.Size = new System.Drawing.Size(115, 23);
            this.txtFKRegexTest.TabIndex = 18;
            this.txtFKRegexTest.Text = "table1_id";
            this.txtFKRegexTest.TextChanged += new System.EventHandler(this.txtFKRegexTest_TextChanged);
            // 
            // txtPKRegexTest
            // 
            this.txtPKRegexTest.Location = new System.Drawing.Point(400, 361);
            this.txtPKRegexTest.Name = "txtPKRegexTest";
            this.txtPKRegexTest.Size = new System.Drawing.Size(115, 23);
            this.txtPKRegexTest.TabIndex = 13;
            this.txtPKRegexTest.Text = "id";
            this.txtPKRegexTest.TextChanged += new System.EventHandler(this.txtPKRegexTest_TextChanged);
            // 
            // txtFKRegexReplace
            // 
            this.txtFKRegexReplace.Location = new System.Drawing.Point(233, 400);
            this.txtFKRegexReplace.Name = "txtFKRegexReplace";
            this.txtFKRegexReplace.Size = new System.Drawing.Size(161, 23);
            this.txtFKRegexReplace.TabIndex = 17;
            this.txtFKRegexReplace.TextChanged += new System.EventHandler(this.txtFKRegexReplace_TextChanged);
            // 
            // txtPKRegexReplace
            // 
            this.txtPKRegexReplace.Location = new System.Drawing.Point(233, 361);
            this.txtPKRegexReplace.Name = "txtPKRegexReplace";
            this.txtPKRegexReplace.Size = new System.Drawing.Size(161, 23);
            this.txtPKRegexReplace.TabIndex = 12;
            this.txtPKRegexReplace.TextChanged += new System.EventHandler(this.txtPKRegexReplace_TextChanged);
            // 
            // lblTest
            // 
            this.lblTest.AutoSize = true;
            this.lblTest.Location = new System.Drawing.Point(397, 343);
            this.lblTest.Name = "lblTest";
            this.lblTest.Size = new System.Drawing.Size(29, 15);
            this.lblTest.TabIndex = 9;
            this.lblTest.Text = "Test";
            // 
            // txtFKRegexMatch
            // 
            this.txtFKRegexMatch.Location = new System.Drawing.Point(64, 400);
            this.txtFKRegexMatch.Name = "txtFKRegexMatch";
            this.txtFKRegexMatch.Size = new System.Drawing.Size(163, 23);
            this.txtFKRegexMatch.TabIndex = 16;
            this.txtFKRegexMatch.TextChanged += new System.EventHandler(this.txtFKRegexMatch_TextChanged);
            // 
            // lblFK
            // 
            this.lblFK.AutoSize = true;
            this.lblFK.Location = new System.Drawing.Point(34, 403);
            this.lblFK.Name = "lblFK";
            this.lblFK.Size = new System.Drawing.Size(23, 15);
            this.lblFK.TabIndex = 15;
            this.lblFK.Text = "FK:";
            // 
            // lblMatch
            // 
            this.lblMatch.AutoSize = true;
            this.lblMatch.Location = new System.Drawing.Point(61, 343);
            this.lblMatch.Name = "lblMatch";
            this.lblMatch.Size = new System.Drawing.Size(41, 15);
            this.lblMatch.TabIndex = 7;
            this.lblMatch.Text = "Match";
            // 
            // txtPKRegexMatch
            // 
            this.txtPKRegexMatch.Location = new System.Drawing.Point(64, 361);
            this.txtPKRegexMatch.Name = "txtPKRegexMatch";
            this.txtPKRegexMatch.Size = new System.Drawing.Size(163, 23);
            this.txtPKRegexMatch.TabIndex = 11;
            this.txtPKRegexMatch.TextChanged += new System.EventHandler(this.txtPKRegexMatch_TextChanged);
            // 
            // lblReplace
            // 
            this.lblReplace.AutoSize = true;
            this.lblReplace.Location = new System.Drawing.Point(230, 343);
            this.lblReplace.Name = "lblReplace";
            this.lblReplace.Size = new System.Drawing.Size(48, 15);
            this.lblReplace.TabIndex = 8;
            this.lblReplace.Text = "Replace";
            // 
            // lblPK
            // 
            this.lblPK.AutoSize = true;
            this.lblPK.Location = new System.Drawing.Point(34, 364);
            this.lblPK.Name = "lblPK";
            this.lblPK.Size = new System.Drawing.Size(24, 15);
            this.lblPK.TabIndex = 10;
            this.lblPK.Text = "PK:";
            // 
            // rdoInferFKUsingRegex
            // 
            this.rdoInferFKUsingRegex.AutoSize = true;
            this.rdoInferFKUsingRegex.Location = new System.Drawing.Point(8, 321);
            this.rdoInferFKUsingRegex.Name = "rdoInferFKUsingRegex";
            this.rdoInferFKUsingRegex.Size = new System.Drawing.Size(139, 19);
            this.rdoInferFKUsingRegex.TabIndex = 7;
            this.rdoInferFKUsingRegex.Text = "Use RegExp matching";
            this.rdoInferFKUsingRegex.UseVisualStyleBackColor = true;
            this.rdoInferFKUsingRegex.CheckedChanged += new System.EventHandler(this.rdoInferFKUsingRegex_CheckedChanged);
            // 
            // rdoInferFKMatchNameAndType
            // 
            this.rdoInferFKMatchNameAndType.AutoSize = true;
            this.rdoInferFKMatchNameAndType.Checked = true;
            this.rdoInferFKMatchNameAndType.Location = new System.Drawing.Point(8, 69);
            this.rdoInferFKMatchNameAndType.Name = "rdoInferFKMatchNameAndType";
            this.rdoInferFKMatchNameAndType.Size = new System.Drawing.Size(134, 19);
            this.rdoInferFKMatchNameAndType.TabIndex = 3;
            this.rdoInferFKMatchNameAndType.TabStop = true;
            this.rdoInferFKMatchNameAndType.Text = "Match Name + Type";
            this.rdoInferFKMatchNameAndType.UseVisualStyleBackColor = true;
            this.rdoInferFKMatchNameAndType.CheckedChanged += new System.EventHandler(this.rdoInferFKMatchNameAndType_CheckedChanged);
            // 
            // lblInferFKSample
            // 
            this.lblInferFKSample.AutoSize = true;
            this.lblInferFKSample.Location = new System.Drawing.Point(37, 141);
            this.lblInferFKSample.Name = "lblInferFKSample";
            this.lblInferFKSample.Size = new System.Drawing.Size(54, 15);
            this.lblInferFKSample.TabIndex = 6;
            this.lblInferFKSample.Text = "Example:";
            // 
            // picInferFKPreview
            // 
            this.picInferFKPreview.Location = new System.Drawing.Point(37, 159);
            this.picInferFKPreview.Name = "picInferFKPreview";
            this.picInferFKPreview.Size = new System.Drawing.Size(471, 132);
            this.picInferFKPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picInferFKPreview.TabIndex = 3;
            this.picInferFKPreview.TabStop = false;
            // 
            // chkInferForeignKeysVW
            // 
            this.chkInferForeignKeysVW.AutoSize = true;
            this.chkInferForeignKeysVW.Location = new System.Drawing.Point(8, 31);
            this.chkInferForeignKeysVW.Name = "chkInferForeignKeysVW";
            this.chkInferForeignKeysVW.Size = new System.Drawing.Size(229, 19);
            this.chkInferForeignKeysVW.TabIndex = 1;
            this.chkInferForeignKeysVW.Text = "Infer Foreign Key Constraints for Views";
            this.chkInferForeignKeysVW.UseVisualStyleBackColor = true;
            // 
            // chkInferForeignKeysTB
            // 
            this.chkInferForeignKeysTB.AutoSize = true;
            this.chkInferForeignKeysTB.Location = new System.Drawing.Point(8, 6);
            this.chkInferForeignKeysTB.Name = "chkInferForeignKeysTB";
            this.chkInferForeignKeysTB.Size = new System.Drawing.Size(233, 19);
            this.chkInferForeignKeysTB.TabIndex = 0;
            this.chkInferForeignKeysTB.Text = "Infer Foreign Key Constraints for Tables";
            this.chkInferForeignKeysTB.UseVisualStyleBackColor = true;
            // 
            // EDMXCompareOptionsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(634, 502);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tabCompareOptions);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EDMXCompareOptionsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Model Comparer Options";
            this.Load += new System.EventHandler(this.EDMXCompareOptionsDialog_Load);
            this.gbDatabase.ResumeLayout(false);
            this.gbDatabase.PerformLayout();
            this.gbSSDL.ResumeLayout(false);
            this.gbSSDL.PerformLayout();
            this.gbCSDL.ResumeLayout(false);
            this.gbCSDL.PerformLayout();
            this.gbSSDLtoCSDL.ResumeLayout(false);
            this.gbSSDLtoCSDL.PerformLayout();
            this.dbConstraints.ResumeLayout(false);
            this.dbConstraints.PerformLayout();
            this.gbInheritance.ResumeLayout(false);
            this.tabCompareOptions.ResumeLayout(false);
            this.tpCompareOptions.ResumeLayout(false);
            this.tpModelFirst.ResumeLayout(false);
            this.gbModelFirstNaming.ResumeLayout(false);
            this.gbModelFirstNaming.PerformLayout();
            this.dbDefaults.ResumeLayout(false);
            this.dbDefaults.PerformLayout();
            this.tpInferFKs.ResumeLayout(false);
            this.tpInferFKs.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picInferFKPreview)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.GroupBox gbDatabase;
        private System.Windows.Forms.GroupBox gbSSDL;
        private System.Windows.Forms.GroupBox gbCSDL;
        private System.Windows.Forms.GroupBox gbSSDLtoCSDL;
        private System.Windows.Forms.CheckBox chkDBViewsNotInSSDL;
        private System.Windows.Forms.CheckBox chkDBTablesNotInSSDL;
        private System.Windows.Forms.CheckBox chkDBColumnsChanged;
        private System.Windows.Forms.CheckBox chkDBColumsNotInSSDL;
        private System.Windows.Forms.CheckBox chkDBColNullability;
        private System.Windows.Forms.CheckBox chkDBColDataType;
        private System.Windows.Forms.CheckBox chkDBColPrecScale;
        private System.Windows.Forms.CheckBox chkDBColMaxLength;
        private System.Windows.Forms.CheckBox chkDBColComputed;
        private System.Windows.Forms.CheckBox chkDBColIdentity;
        private System.Windows.Forms.CheckBox chkDBColPKMember;
        private System.Windows.Forms.Label lblDBNotInSSDL;
        private System.Windows.Forms.Label lblDBDifferent;
        private System.Windows.Forms.CheckBox chkDBColDefaultValue;
        private System.Windows.Forms.CheckBox chkDBProcNotInSSDL;
        private System.Windows.Forms.CheckBox chkDBFKNotInSSDL;
        private System.Windows.Forms.CheckBox chkDBProcChanged;
        private System.Windows.Forms.CheckBox chkDBProcParamDataType;
        private System.Windows.Forms.CheckBox chkDBProcParamCount;
        private System.Windows.Forms.CheckBox chkDBProcParamPrecScale;
        private System.Windows.Forms.CheckBox chkDBProcParamMax;
        private System.Windows.Forms.CheckBox chkDBFuncReturnType;
        private System.Windows.Forms.CheckBox chkSSDLMissingTables;
        private System.Windows.Forms.Label lblSSDLNotInCSDL;
        private System.Windows.Forms.Label lblSSDLNotInDB;
        private System.Windows.Forms.Label lblCSDLNotInSSDL;
        private System.Windows.Forms.CheckBox chkSSDLMissingViews;
        private System.Windows.Forms.CheckBox chkSSDLMissingCSDLMembers;
        private System.Windows.Forms.CheckBox chkSSDLMissingCSDLEntities;
        private System.Windows.Forms.CheckBox chkSSDLMissingProcedures;
        private System.Windows.Forms.CheckBox chkSSDLMissingFKs;
        private System.Windows.Forms.CheckBox chkSSDLMissingColumns;
        private System.Windows.Forms.CheckBox chkSSDLMissingCSDLAssociations;
        private System.Windows.Forms.CheckBox chkSSDLMissingCSDLFunctions;
        private System.Windows.Forms.CheckBox chkCSDLMissingSSDLFunctions;
        private System.Windows.Forms.CheckBox chkCSDLMissingSSDLAssociations;
        private System.Windows.Forms.CheckBox chkCSDLMissingSSDLMembers;
        private System.Windows.Forms.CheckBox chkCSDLMissingSSDLEntities;
        private System.Windows.Forms.CheckBox chkSSDLCSDLCompareMemberType;
        private System.Windows.Forms.CheckBox chkSSDLCSDLCompareKeys;
        private System.Windows.Forms.CheckBox chkSSDLCSDLCompareDefaultValue;
        private System.Windows.Forms.CheckBox chkSSDLCSDLCompareStoreGen;
        private System.Windows.Forms.CheckBox chkSSDLCSDLCompareCollation;
        private System.Windows.Forms.GroupBox dbConstraints;
        private System.Windows.Forms.TextBox txtTreatAsComputed;
        private System.Windows.Forms.Label lblTreatAsComputed;
        private System.Windows.Forms.TextBox txtTreatAsIdentity;
        private System.Windows.Forms.Label lblTreatAsIdentity;
        private System.Windows.Forms.TextBox txtGuidIdentityDefault;
        private System.Windows.Forms.Label lblGuidIdentityDefault;
        private System.Windows.Forms.GroupBox gbInheritance;
        private System.Windows.Forms.ComboBox ddlInheritanceStrategy;
        private System.Windows.Forms.TabControl tabCompareOptions;
        private System.Windows.Forms.TabPage tpCompareOptions;
        private System.Windows.Forms.TabPage tpModelFirst;
        private System.Windows.Forms.GroupBox gbModelFirstNaming;
        private System.Windows.Forms.RadioButton rdoMFNamingUseET;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rdoMFNamingUseES;
        private System.Windows.Forms.GroupBox dbDefaults;
        private System.Windows.Forms.CheckBox chkMFAllLowercase;
        private System.Windows.Forms.CheckBox chkMFSplitNames;
        private System.Windows.Forms.TextBox txtDefaultSchema;
        private System.Windows.Forms.Label lblDefaultSchema;
        private System.Windows.Forms.TabPage tpInferFKs;
        private System.Windows.Forms.CheckBox chkInferFKUseUnderscore;
        private System.Windows.Forms.CheckBox chkInferPKsUseTableNamePrefix;
        private System.Windows.Forms.CheckBox chkInferForeignKeysTB;
        private System.Windows.Forms.CheckBox chkInferForeignKeysVW;
        private System.Windows.Forms.PictureBox picInferFKPreview;
        private System.Windows.Forms.Label lblInferFKSample;
        private System.Windows.Forms.RadioButton rdoInferFKUsingRegex;
        private System.Windows.Forms.RadioButton rdoInferFKMatchNameAndType;
        private System.Windows.Forms.Label lblFKRegexTest;
        private System.Windows.Forms.Label lblPKRegexTest;
        private System.Windows.Forms.TextBox txtFKRegexTest;
        private System.Windows.Forms.TextBox txtPKRegexTest;
        private System.Windows.Forms.TextBox txtFKRegexReplace;
        private System.Windows.Forms.TextBox txtPKRegexReplace;
        private System.Windows.Forms.Label lblTest;
        private System.Windows.Forms.TextBox txtFKRegexMatch;
        private System.Windows.Forms.Label lblFK;
        private System.Windows.Forms.Label lblMatch;
        private System.Windows.Forms.TextBox txtPKRegexMatch;
        private System.Windows.Forms.Label lblReplace;
        private System.Windows.Forms.Label lblPK;
        private System.Windows.Forms.Label lblRegexIsMatch;
        private System.Windows.Forms.CheckBox chkInferPKToPK;
    }
}
