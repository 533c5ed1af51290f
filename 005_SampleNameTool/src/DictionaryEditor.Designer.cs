namespace SampleNameTool
{
    partial class DictionaryEditor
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DictionaryEditor));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabDictionaries = new System.Windows.Forms.TabControl();
            this.tabEntitySets = new System.Windows.Forms.TabPage();
            this.grdEntitySets = new System.Windows.Forms.DataGridView();
            this.tabEntityTypes = new System.Windows.Forms.TabPage();
            this.tabProperties = new System.Windows.Forms.TabPage();
            this.tabNavigationProperties = new System.Windows.Forms.TabPage();
            this.tabRoles = new System.Windows.Forms.TabPage();
            this.tabMethods = new System.Windows.Forms.TabPage();
            this.tabPluralizations = new System.Windows.Forms.TabPage();
            this.tabSingularizations = new System.Windows.Forms.TabPage();
            this.grdEntityTypes = new System.Windows.Forms.DataGridView();
            this.grdProperties = new System.Windows.Forms.DataGridView();
            this.grdNavigationProperties = new System.Windows.Forms.DataGridView();
            this.grdRoles = new System.Windows.Forms.DataGridView();
            this.grdMethods = new System.Windows.Forms.DataGridView();
            this.grdPluralizations = new System.Windows.Forms.DataGridView();
            this.grdSingularizations = new System.Windows.Forms.DataGridView();
            this.tabDictionaries.SuspendLayout();
            this.tabEntitySets.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdEntitySets)).BeginInit();
            this.tabEntityTypes.SuspendLayout();
            this.tabProperties.SuspendLayout();
            this.tabNavigationProperties.SuspendLayout();
            this.tabRoles.SuspendLayout();
            this.tabMethods.SuspendLayout();
            this.tabPluralizations.SuspendLayout();
            this.tabSingularizations.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdEntityTypes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdNavigationProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdRoles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdMethods)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdPluralizations)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdSingularizations)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(456, 407);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(537, 407);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // tabDictionaries
            // 
            this.tabDictionaries.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabDictionaries.Controls.Add(this.tabEntitySets);
            this.tabDictionaries.Controls.Add(this.tabEntityTypes);
            this.tabDictionaries.Controls.Add(this.tabProperties);
            this.tabDictionaries.Controls.Add(this.tabNavigationProperties);
            this.tabDictionaries.Controls.Add(this.tabRoles);
            this.tabDictionaries.Controls.Add(this.tabMethods);
            this.tabDictionaries.Controls.Add(this.tabPluralizations);
            this.tabDictionaries.Controls.Add(this.tabSingularizations);
            this.tabDictionaries.Location = new System.Drawing.Point(0, 0);
            this.tabDictionaries.Name = "tabDictionaries";
            this.tabDictionaries.SelectedIndex = 0;
            this.tabDictionaries.Size = new System.Drawing.Size(625, 401);
            this.tabDictionaries.TabIndex = 2;
            // 
            // tabEntitySets
            // 
            this.tabEntitySets.Controls.Add(this.grdEntitySets);
            this.tabEntitySets.Location = new System.Drawing.Point(4, 24);
            this.tabEntitySets.Name = "tabEntitySets";
            this.tabEntitySets.Padding = new System.Windows.Forms.Padding(3);
            this.tabEntitySets.Size = new System.Drawing.Size(617, 373);
            this.tabEntitySets.TabIndex = 0;
            this.tabEntitySets.Text = "Entity Sets";
            this.tabEntitySets.UseVisualStyleBackColor = true;
            // 
            // grdEntitySets
            // 
            this.grdEntitySets.AllowUserToAddRows = false;
            this.grdEntitySets.AllowUserToDeleteRows = false;
            this.grdEntitySets.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdEntitySets.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdEntitySets.Location = new System.Drawing.Point(3, 3);
            this.grdEntitySets.Name = "grdEntitySets";
            this.grdEntitySets.Size = new System.Drawing.Size(611, 367);
            this.grdEntitySets.TabIndex = 0;
            // 
            // tabEntityTypes
            // 
            this.tabEntityTypes.Controls.Add(this.grdEntityTypes);
            this.tabEntityTypes.Location = new System.Drawing.Point(4, 24);
            this.tabEntityTypes.Name = "tabEntityTypes";
            this.tabEntityTypes.Padding = new System.Windows.Forms.Padding(3);
            this.tabEntityTypes.Size = new System.Drawing.Size(617, 373);
            this.tabEntityTypes.TabIndex = 1;
            this.tabEntityTypes.Text = "Entity Types";
            this.tabEntityTypes.UseVisualStyleBackColor = true;
            // 
            // tabProperties
            // 
            this.tabProperties.Controls.Add(this.grdProperties);
            this.tabProperties.Location = new System.Drawing.Point(4, 24);
            this.tabProperties.Name = "tabProperties";
            this.tabProperties.Size = new System.Drawing.Size(617, 373);
            this.tabProperties.TabIndex = 2;
            this.tabProperties.Text = "Properties";
            this.tabProperties.UseVisualStyleBackColor = true;
            // 
            // tabNavigationProperties
            // 
            this.tabNavigationProperties.Controls.Add(this.grdNavigationProperties);
            this.tabNavigationProperties.Location = new System.Drawing.Point(4, 24);
            this.tabNavigationProperties.Name = "tabNavigationProperties";
            this.tabNavigationProperties.Size = new System.Drawing.Size(617, 373);
            this.tabNavigationProperties.TabIndex = 3;
            this.tabNavigationProperties.Text = "Navigation Properties / Associations";
            this.tabNavigationProperties.UseVisualStyleBackColor = true;
            // 
            // tabRoles
            // 
            this.tabRoles.Controls.Add(this.grdRoles);
            this.tabRoles.Location = new System.Drawing.Point(4, 24);
            this.tabRoles.Name = "tabRoles";
            this.tabRoles.Size = new System.Drawing.Size(617, 373);
            this.tabRoles.TabIndex = 4;
            this.tabRoles.Text = "Roles";
            this.tabRoles.UseVisualStyleBackColor = true;
            // 
            // tabMethods
            // 
            this.tabMethods.Controls.Add(this.grdMethods);
            this.tabMethods.Location = new System.Drawing.Point(4, 24);
            this.tabMethods.Name = "tabMethods";
            this.tabMethods.Size = new System.Drawing.Size(617, 373);
            this.tabMethods.TabIndex = 5;
            this.tabMethods.Text = "Methods (Stored Procedures / Functions)";
            this.tabMethods.UseVisualStyleBackColor = true;
            // 
            // tabPluralizations
            // 
            this.tabPluralizations.Controls.Add(this.grdPluralizations);
            this.tabPluralizations.Location = new System.Drawing.Point(4, 24);
            this.tabPluralizations.Name = "tabPluralizations";
            this.tabPluralizations.Size = new System.Drawing.Size(617, 373);
            this.tabPluralizations.TabIndex = 6;
            this.tabPluralizations.Text = "Pluralizations";
            this.tabPluralizations.UseVisualStyleBackColor = true;
            // 
            // tabSingularizations
            // 
            this.tabSingularizations.Controls.Add(this.grdSingularizations);
            this.tabSingularizations.Location = new System.Drawing.Point(4, 24);
            this.tabSingularizations.Name = "tabSingularizations";
            this.tabSingularizations.Size = new System.Drawing.Size(617, 373);
            this.tabSingularizations.TabIndex = 7;
            this.tabSingularizations.Text = "Singularizations";
            this.tabSingularizations.UseVisualStyleBackColor = true;
            // 
            // grdEntityTypes
            // 
            this.grdEntityTypes.AllowUserToAddRows = false;
            this.grdEntityTypes.AllowUserToDeleteRows = false;
            this.grdEntityTypes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdEntityTypes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdEntityTypes.Location = new System.Drawing.Point(3, 3);
            this.grdEntityTypes.Name = "grdEntityTypes";
            this.grdEntityTypes.Size = new System.Drawing.Size(611, 367);
            this.grdEntityTypes.TabIndex = 1;
            // 
            // grdProperties
            // 
            this.grdProperties.AllowUserToAddRows = false;
            this.grdProperties.AllowUserToDeleteRows = false;
            this.grdProperties.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdProperties.Location = new System.Drawing.Point(0, 0);
            this.grdProperties.Name = "grdProperties";
            this.grdProperties.Size = new System.Drawing.Size(617, 373);
            this.grdProperties.TabIndex = 1;
            // 
            // grdNavigationProperties
            // 
            this.grdNavigationProperties.AllowUserToAddRows = false;
            this.grdNavigationProperties.AllowUserToDeleteRows = false;
            this.grdNavigationProperties.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdNavigationProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdNavigationProperties.Location = new System.Drawing.Point(0, 0);
            this.grdNavigationProperties.Name = "grdNavigationProperties";
            this.grdNavigationProperties.Size = new System.Drawing.Size(617, 373);
            this.grdNavigationProperties.TabIndex = 1;
            // 
            // grdRoles
            // 
            this.grdRoles.AllowUserToAddRows = false;
            this.grdRoles.AllowUserToDeleteRows = false;
            this.grdRoles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdRoles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdRoles.Location = new System.Drawing.Point(0, 0);
            this.grdRoles.Name = "grdRoles";
            this.grdRoles.Size = new System.Drawing.Size(617, 373);
            this.grdRoles.TabIndex = 1;
            // 
            // grdMethods
            // 
            this.grdMethods.AllowUserToAddRows = false;
            this.grdMethods.AllowUserToDeleteRows = false;
            this.grdMethods.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdMethods.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdMethods.Location = new System.Drawing.Point(0, 0);
            this.grdMethods.Name = "grdMethods";
            this.grdMethods.Size = new System.Drawing.Size(617, 373);
            this.grdMethods.TabIndex = 1;
            // 
            // grdPluralizations
            // 
            this.grdPluralizations.AllowUserToAddRows = false;
            this.grdPluralizations.AllowUserToDeleteRows = false;
            this.grdPluralizations.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdPluralizations.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdPluralizations.Location = new System.Drawing.Point(0, 0);
            this.grdPluralizations.Name = "grdPluralizations";
            this.grdPluralizations.Size = new System.Drawing.Size(617, 373);
            this.grdPluralizations.TabIndex = 1;
            // 
            // grdSingularizations
            // 
            this.grdSingularizations.AllowUserToAddRows = false;
            this.grdSingularizations.AllowUserToDeleteRows = false;
            this.grdSingularizations.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdSingularizations.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdSingularizations.Location = new System.Drawing.Point(0, 0);
            this.grdSingularizations.Name = "grdSingularizations";
            this.grdSingularizations.Size = new System.Drawing.Size(617, 373);
            this.grdSingularizations.TabIndex = 1;
            // 
            // DictionaryEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(624, 442);
            this.Controls.Add(this.tabDictionaries);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DictionaryEditor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Custom Dictionary Editor";
            this.Load += new System.EventHandler(this.DictionaryEditor_Load);
            this.tabDictionaries.ResumeLayout(false);
            this.tabEntitySets.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdEntitySets)).EndInit();
            this.tabEntityTypes.ResumeLayout(false);
            this.tabProperties.ResumeLayout(false);
            this.tabNavigationProperties.ResumeLayout(false);
            this.tabRoles.ResumeLayout(false);
            this.tabMethods.ResumeLayout(false);
            this.tabPluralizations.ResumeLayout(false);
            this.tabSingularizations.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdEntityTypes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdNavigationProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdRoles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdMethods)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdPluralizations)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdSingularizations)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TabControl tabDictionaries;
        private System.Windows.Forms.TabPage tabEntitySets;
        private System.Windows.Forms.TabPage tabEntityTypes;
        private System.Windows.Forms.TabPage tabProperties;
        private System.Windows.Forms.TabPage tabNavigationProperties;
        private System.Windows.Forms.TabPage tabRoles;
        private System.Windows.Forms.TabPage tabMethods;
        private System.Windows.Forms.TabPage tabPluralizations;
        private System.Windows.Forms.TabPage tabSingularizations;
        private System.Windows.Forms.DataGridView grdEntitySets;
        private System.Windows.Forms.DataGridView grdEntityTypes;
        private System.Windows.Forms.DataGridView grdProperties;
        private System.Windows.Forms.DataGridView grdNavigationProperties;
        private System.Windows.Forms.DataGridView grdRoles;
        private System.Windows.Forms.DataGridView grdMethods;
        private System.Windows.Forms.DataGridView grdPluralizations;
        private System.Windows.Forms.DataGridView grdSingularizations;
    }
}
