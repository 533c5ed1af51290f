namespace DradeTec
{
    partial class DocumentationSettings
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentationSettings));
            this.chkPrefixWithTableName = new System.Windows.Forms.CheckBox();
            this.chkPrefixWithColName = new System.Windows.Forms.CheckBox();
            this.chkUseExtendedProperty = new System.Windows.Forms.CheckBox();
            this.txtExtendedPropertyName = new System.Windows.Forms.TextBox();
            this.chkIncludeIndexes = new System.Windows.Forms.CheckBox();
            this.chkStoreAsXMLDocComments = new System.Windows.Forms.CheckBox();
            this.chkStoreAsAttrib = new System.Windows.Forms.CheckBox();
            this.txtAttribName = new System.Windows.Forms.TextBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // chkPrefixWithTableName
            // 
            resources.ApplyResources(this.chkPrefixWithTableName, "chkPrefixWithTableName");
            this.chkPrefixWithTableName.Name = "chkPrefixWithTableName";
            this.chkPrefixWithTableName.UseVisualStyleBackColor = true;
            // 
            // chkPrefixWithColName
            // 
            resources.ApplyResources(this.chkPrefixWithColName, "chkPrefixWithColName");
            this.chkPrefixWithColName.Name = "chkPrefixWithColName";
            this.chkPrefixWithColName.UseVisualStyleBackColor = true;
            // 
            // chkUseExtendedProperty
            // 
            resources.ApplyResources(this.chkUseExtendedProperty, "chkUseExtendedProperty");
            this.chkUseExtendedProperty.Name = "chkUseExtendedProperty";
            this.chkUseExtendedProperty.UseVisualStyleBackColor = true;
            // 
            // txtExtendedPropertyName
            // 
            resources.ApplyResources(this.txtExtendedPropertyName, "txtExtendedPropertyName");
            this.txtExtendedPropertyName.Name = "txtExtendedPropertyName";
            // 
            // chkIncludeIndexes
            // 
            resources.ApplyResources(this.chkIncludeIndexes, "chkIncludeIndexes");
            this.chkIncludeIndexes.Name = "chkIncludeIndexes";
            this.chkIncludeIndexes.UseVisualStyleBackColor = true;
            // 
            // chkStoreAsXMLDocComments
            // 
            resources.ApplyResources(this.chkStoreAsXMLDocComments, "chkStoreAsXMLDocComments");
            this.chkStoreAsXMLDocComments.Name = "chkStoreAsXMLDocComments";
            this.chkStoreAsXMLDocComments.UseVisualStyleBackColor = true;
            // 
            // chkStoreAsAttrib
            // 
            resources.ApplyResources(this.chkStoreAsAttrib, "chkStoreAsAttrib");
            this.chkStoreAsAttrib.Name = "chkStoreAsAttrib";
            this.chkStoreAsAttrib.UseVisualStyleBackColor = true;
            // 
            // txtAttribName
            // 
            resources.ApplyResources(this.txtAttribName, "txtAttribName");
            this.txtAttribName.Name = "txtAttribName";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // DocumentationSettings
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtAttribName);
            this.Controls.Add(this.chkStoreAsAttrib);
            this.Controls.Add(this.chkStoreAsXMLDocComments);
            this.Controls.Add(this.chkIncludeIndexes);
            this.Controls.Add(this.txtExtendedPropertyName);
            this.Controls.Add(this.chkUseExtendedProperty);
            this.Controls.Add(this.chkPrefixWithColName);
            this.Controls.Add(this.chkPrefixWithTableName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DocumentationSettings";
            this.Load += new System.EventHandler(this.DocumentationSettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox chkPrefixWithTableName;
        private System.Windows.Forms.CheckBox chkPrefixWithColName;
        private System.Windows.Forms.CheckBox chkUseExtendedProperty;
        private System.Windows.Forms.TextBox txtExtendedPropertyName;
        private System.Windows.Forms.CheckBox chkIncludeIndexes;
        private System.Windows.Forms.CheckBox chkStoreAsXMLDocComments;
        private System.Windows.Forms.CheckBox chkStoreAsAttrib;
        private System.Windows.Forms.TextBox txtAttribName;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
    }
}
