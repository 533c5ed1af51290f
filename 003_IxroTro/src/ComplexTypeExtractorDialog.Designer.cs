namespace IxroTro
{
    partial class ComplexTypeExtractorDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblEntityTypes;
        private System.Windows.Forms.CheckedListBox clbEntityTypes;
        private System.Windows.Forms.Label lblProperties;
        private System.Windows.Forms.CheckedListBox clbProperties;
        private System.Windows.Forms.Label lblComplexTypeName;
        private System.Windows.Forms.TextBox txtComplexTypeName;
        private System.Windows.Forms.Label lblPropertyName;
        private System.Windows.Forms.TextBox txtPropertyName;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.lblEntityTypes = new System.Windows.Forms.Label();
            this.clbEntityTypes = new System.Windows.Forms.CheckedListBox();
            this.lblProperties = new System.Windows.Forms.Label();
            this.clbProperties = new System.Windows.Forms.CheckedListBox();
            this.lblComplexTypeName = new System.Windows.Forms.Label();
            this.txtComplexTypeName = new System.Windows.Forms.TextBox();
            this.lblPropertyName = new System.Windows.Forms.Label();
            this.txtPropertyName = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblEntityTypes
            // 
            this.lblEntityTypes.AutoSize = true;
            this.lblEntityTypes.Location = new System.Drawing.Point(12, 12);
            this.lblEntityTypes.Name = "lblEntityTypes";
            this.lblEntityTypes.TabIndex = 0;
            this.lblEntityTypes.Text = "Entity types:";
            // 
            // clbEntityTypes
            // 
            this.clbEntityTypes.CheckOnClick = true;
            this.clbEntityTypes.DisplayMember = "Name";
            this.clbEntityTypes.IntegralHeight = false;
            this.clbEntityTypes.Location = new System.Drawing.Point(12, 30);
            this.clbEntityTypes.Name = "clbEntityTypes";
            this.clbEntityTypes.Size = new System.Drawing.Size(220, 220);
            this.clbEntityTypes.TabIndex = 1;
            this.clbEntityTypes.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbEntityTypes_ItemCheck);
            // 
            // lblProperties
            // 
            this.lblProperties.AutoSize = true;
            this.lblProperties.Location = new System.Drawing.Point(244, 12);
            this.lblProperties.Name = "lblProperties";
            this.lblProperties.TabIndex = 2;
            this.lblProperties.Text = "Shared properties to extract:";
            // 
            // clbProperties
            // 
            this.clbProperties.CheckOnClick = true;
            this.clbProperties.IntegralHeight = false;
            this.clbProperties.Location = new System.Drawing.Point(244, 30);
            this.clbProperties.Name = "clbProperties";
            this.clbProperties.Size = new System.Drawing.Size(220, 220);
            this.clbProperties.TabIndex = 3;
            // 
            // lblComplexTypeName
            // 
            this.lblComplexTypeName.AutoSize = true;
            this.lblComplexTypeName.Location = new System.Drawing.Point(12, 265);
            this.lblComplexTypeName.Name = "lblComplexTypeName";
            this.lblComplexTypeName.TabIndex = 4;
            this.lblComplexTypeName.Text = "Complex type name:";
            // 
            // txtComplexTypeName
            // 
            this.txtComplexTypeName.Location = new System.Drawing.Point(140, 262);
            this.txtComplexTypeName.Name = "txtComplexTypeName";
            this.txtComplexTypeName.Size = new System.Drawing.Size(324, 20);
            this.txtComplexTypeName.TabIndex = 5;
            // 
            // lblPropertyName
            // 
            this.lblPropertyName.AutoSize = true;
            this.lblPropertyName.Location = new System.Drawing.Point(12, 291);
            this.lblPropertyName.Name = "lblPropertyName";
            this.lblPropertyName.TabIndex = 6;
            this.lblPropertyName.Text = "Property name:";
            // 
            // txtPropertyName
            // 
            this.txtPropertyName.Location = new System.Drawing.Point(140, 288);
            this.txtPropertyName.Name = "txtPropertyName";
            this.txtPropertyName.Size = new System.Drawing.Size(324, 20);
            this.txtPropertyName.TabIndex = 7;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(308, 322);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "Extract";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(389, 322);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // ComplexTypeExtractorDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(476, 357);
            this.Controls.Add(this.lblEntityTypes);
            this.Controls.Add(this.clbEntityTypes);
            this.Controls.Add(this.lblProperties);
            this.Controls.Add(this.clbProperties);
            this.Controls.Add(this.lblComplexTypeName);
            this.Controls.Add(this.txtComplexTypeName);
            this.Controls.Add(this.lblPropertyName);
            this.Controls.Add(this.txtPropertyName);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ComplexTypeExtractorDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Complex Type Extractor";
            this.Load += new System.EventHandler(this.ComplexTypeExtractorDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
