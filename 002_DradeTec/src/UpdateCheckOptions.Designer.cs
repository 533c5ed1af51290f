namespace DradeTec
{
    partial class UpdateCheckOptions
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateCheckOptions));
            this.rdoUpdateCheckAlways = new System.Windows.Forms.RadioButton();
            this.rdoUpdateCheckNever = new System.Windows.Forms.RadioButton();
            this.rdoUpdateCheckWhenChanged = new System.Windows.Forms.RadioButton();
            this.gbSetUpdateCheck = new System.Windows.Forms.GroupBox();
            this.gbApplyTo = new System.Windows.Forms.GroupBox();
            this.chkApplyToPK = new System.Windows.Forms.CheckBox();
            this.chkNonPKMembers = new System.Windows.Forms.CheckBox();
            this.gbColumnTypes = new System.Windows.Forms.GroupBox();
            this.clbColumnTypes = new System.Windows.Forms.CheckedListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gbSetUpdateCheck.SuspendLayout();
            this.gbApplyTo.SuspendLayout();
            this.gbColumnTypes.SuspendLayout();
            this.SuspendLayout();
            // 
            // rdoUpdateCheckAlways
            // 
            this.rdoUpdateCheckAlways.AutoSize = true;
            this.rdoUpdateCheckAlways.Checked = true;
            this.rdoUpdateCheckAlways.Location = new System.Drawing.Point(14, 22);
            this.rdoUpdateCheckAlways.Name = "rdoUpdateCheckAlways";
            this.rdoUpdateCheckAlways.Size = new System.Drawing.Size(62, 19);
            this.rdoUpdateCheckAlways.TabIndex = 1;
            this.rdoUpdateCheckAlways.TabStop = true;
            this.rdoUpdateCheckAlways.Text = "Always";
            this.rdoUpdateCheckAlways.UseVisualStyleBackColor = true;
            // 
            // rdoUpdateCheckNever
            // 
            this.rdoUpdateCheckNever.AutoSize = true;
            this.rdoUpdateCheckNever.Location = new System.Drawing.Point(14, 47);
            this.rdoUpdateCheckNever.Name = "rdoUpdateCheckNever";
            this.rdoUpdateCheckNever.Size = new System.Drawing.Size(56, 19);
            this.rdoUpdateCheckNever.TabIndex = 2;
            this.rdoUpdateCheckNever.Text = "Never";
            this.rdoUpdateCheckNever.UseVisualStyleBackColor = true;
            // 
            // rdoUpdateCheckWhenChanged
            // 
            this.rdoUpdateCheckWhenChanged.AutoSize = true;
            this.rdoUpdateCheckWhenChanged.Location = new System.Drawing.Point(14, 72);
            this.rdoUpdateCheckWhenChanged.Name = "rdoUpdateCheckWhenChanged";
            this.rdoUpdateCheckWhenChanged.Size = new System.Drawing.Size(104, 19);
            this.rdoUpdateCheckWhenChanged.TabIndex = 3;
            this.rdoUpdateCheckWhenChanged.Text = "WhenChanged";
            this.rdoUpdateCheckWhenChanged.UseVisualStyleBackColor = true;
            // 
            // gbSetUpdateCheck
            // 
            this.gbSetUpdateCheck.Controls.Add(this.rdoUpdateCheckAlways);
            this.gbSetUpdateCheck.Controls.Add(this.rdoUpdateCheckNever);
            this.gbSetUpdateCheck.Controls.Add(this.rdoUpdateCheckWhenChanged);
            this.gbSetUpdateCheck.Location = new System.Drawing.Point(12, 12);
            this.gbSetUpdateCheck.Name = "gbSetUpdateCheck";
            this.gbSetUpdateCheck.Size = new System.Drawing.Size(155, 100);
            this.gbSetUpdateCheck.TabIndex = 0;
            this.gbSetUpdateCheck.TabStop = false;
            this.gbSetUpdateCheck.Text = "Set UpdateCheck to";
            // 
            // gbApplyTo
            // 
            this.gbApplyTo.Controls.Add(this.chkApplyToPK);
            this.gbApplyTo.Controls.Add(this.chkNonPKMembers);
            this.gbApplyTo.Location = new System.Drawing.Point(12, 118);
            this.gbApplyTo.Name = "gbApplyTo";
            this.gbApplyTo.Size = new System.Drawing.Size(155, 82);
            this.gbApplyTo.TabIndex = 5;
            this.gbApplyTo.TabStop = false;
            this.gbApplyTo.Text = "Apply to";
            // 
            // chkApplyToPK
            // 
            this.chkApplyToPK.AutoSize = true;
            this.chkApplyToPK.Location = new System.Drawing.Point(6, 47);
            this.chkApplyToPK.Name = "chkApplyToPK";
            this.chkApplyToPK.Size = new System.Drawing.Size(141, 19);
            this.chkApplyToPK.TabIndex = 7;
            this.chkApplyToPK.Text = "Primary key members";
            this.chkApplyToPK.UseVisualStyleBackColor = true;
            // 
            // chkNonPKMembers
            // 
            this.chkNonPKMembers.AutoSize = true;
            this.chkNonPKMembers.Checked = true;
            this.chkNonPKMembers.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkNonPKMembers.Location = new System.Drawing.Point(6, 22);
            this.chkNonPKMembers.Name = "chkNonPKMembers";
            this.chkNonPKMembers.Size = new System.Drawing.Size(121, 19);
            this.chkNonPKMembers.TabIndex = 6;
            this.chkNonPKMembers.Text = "Non-PK members";
            this.chkNonPKMembers.UseVisualStyleBackColor = true;
            // 
            // gbColumnTypes
            // 
            this.gbColumnTypes.Controls.Add(this.clbColumnTypes);
            this.gbColumnTypes.Location = new System.Drawing.Point(173, 12);
            this.gbColumnTypes.Name = "gbColumnTypes";
            this.gbColumnTypes.Size = new System.Drawing.Size(260, 188);
            this.gbColumnTypes.TabIndex = 10;
            this.gbColumnTypes.TabStop = false;
            this.gbColumnTypes.Text = "Column types";
            // 
            // clbColumnTypes
            // 
            this.clbColumnTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.clbColumnTypes.FormattingEnabled = true;
            this.clbColumnTypes.Location = new System.Drawing.Point(6, 15);
            this.clbColumnTypes.Name = "clbColumnTypes";
            this.clbColumnTypes.Size = new System.Drawing.Size(248, 166);
            this.clbColumnTypes.TabIndex = 11;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(277, 208);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 20;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(358, 208);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 21;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // UpdateCheckOptions
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(444, 243);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.gbColumnTypes);
            this.Controls.Add(this.gbApplyTo);
            this.Controls.Add(this.gbSetUpdateCheck);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateCheckOptions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Concurrency Mode Options";
            this.Load += new System.EventHandler(this.UpdateCheckOptions_Load);
            this.gbSetUpdateCheck.ResumeLayout(false);
            this.gbSetUpdateCheck.PerformLayout();
            this.gbApplyTo.ResumeLayout(false);
            this.gbApplyTo.PerformLayout();
            this.gbColumnTypes.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.RadioButton rdoUpdateCheckAlways;
        private System.Windows.Forms.RadioButton rdoUpdateCheckNever;
        private System.Windows.Forms.RadioButton rdoUpdateCheckWhenChanged;
        private System.Windows.Forms.GroupBox gbSetUpdateCheck;
        private System.Windows.Forms.GroupBox gbApplyTo;
        private System.Windows.Forms.CheckBox chkApplyToPK;
        private System.Windows.Forms.CheckBox chkNonPKMembers;
        private System.Windows.Forms.GroupBox gbColumnTypes;
        private System.Windows.Forms.CheckedListBox clbColumnTypes;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
