using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DradeTec
{
    partial class StoredProcedureList
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the form.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager formResources = new ComponentResourceManager(typeof(StoredProcedureList));
            this.txtFind = new TextBox();
            this.lblFind = new Label();
            this.chkAll = new CheckBox();
            this.chkAddToIgnoreList = new CheckBox();
            this.lblIndicateProcedures = new Label();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.clbProcedureList = new CheckedListBox();
            this.lblNewProcedures = new Label();
            this.SuspendLayout();
            // 
            // txtFind
            // 
            this.txtFind.Location = new System.Drawing.Point(432, 52);
            this.txtFind.Name = "txtFind";
            this.txtFind.Size = new System.Drawing.Size(180, 21);
            this.txtFind.TabIndex = 4;
            this.txtFind.TextChanged += new EventHandler(this.txtFind_TextChanged);
            // 
            // lblFind
            // 
            this.lblFind.AutoSize = true;
            this.lblFind.ImeMode = ImeMode.NoControl;
            this.lblFind.Location = new System.Drawing.Point(383, 55);
            this.lblFind.Name = "lblFind";
            this.lblFind.Size = new System.Drawing.Size(31, 13);
            this.lblFind.TabIndex = 3;
            this.lblFind.Text = "&Find:";
            // 
            // chkAll
            // 
            this.chkAll.AutoSize = true;
            this.chkAll.Checked = true;
            this.chkAll.CheckState = CheckState.Checked;
            this.chkAll.ImeMode = ImeMode.NoControl;
            this.chkAll.Location = new System.Drawing.Point(15, 54);
            this.chkAll.Name = "chkAll";
            this.chkAll.Size = new System.Drawing.Size(45, 17);
            this.chkAll.TabIndex = 2;
            this.chkAll.Text = "[&All]";
            this.chkAll.UseVisualStyleBackColor = true;
            this.chkAll.CheckedChanged += new EventHandler(this.chkAll_CheckedChanged);
            // 
            // chkAddToIgnoreList
            // 
            this.chkAddToIgnoreList.Anchor = AnchorStyles.Bottom;
            this.chkAddToIgnoreList.AutoSize = true;
            this.chkAddToIgnoreList.ImeMode = ImeMode.NoControl;
            this.chkAddToIgnoreList.Location = new System.Drawing.Point(15, 411);
            this.chkAddToIgnoreList.Name = "chkAddToIgnoreList";
            this.chkAddToIgnoreList.Size = new System.Drawing.Size(324, 17);
            this.chkAddToIgnoreList.TabIndex = 6;
            this.chkAddToIgnoreList.Text = "Add &excluded procedures/functions to the persisted ignore list";
            this.chkAddToIgnoreList.UseVisualStyleBackColor = true;
            // 
            // lblIndicateProcedures
            // 
            this.lblIndicateProcedures.AutoSize = true;
            this.lblIndicateProcedures.ImeMode = ImeMode.NoControl;
            this.lblIndicateProcedures.Location = new System.Drawing.Point(12, 33);
            this.lblIndicateProcedures.Name = "lblIndicateProcedures";
            this.lblIndicateProcedures.Size = new System.Drawing.Size(492, 13);
            this.lblIndicateProcedures.TabIndex = 1;
            this.lblIndicateProcedures.Text = "Please select the procedures/functions that you want to add to the Linq2SQL class diagram designer.";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.ImeMode = ImeMode.NoControl;
            this.btnCancel.Location = new System.Drawing.Point(537, 411);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.ImeMode = ImeMode.NoControl;
            this.btnOK.Location = new System.Drawing.Point(456, 411);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // clbProcedureList
            // 
            this.clbProcedureList.FormattingEnabled = true;
            this.clbProcedureList.Location = new System.Drawing.Point(15, 77);
            this.clbProcedureList.Name = "clbProcedureList";
            this.clbProcedureList.Size = new System.Drawing.Size(597, 324);
            this.clbProcedureList.TabIndex = 5;
            // 
            // lblNewProcedures
            // 
            this.lblNewProcedures.AutoSize = true;
            this.lblNewProcedures.ImeMode = ImeMode.NoControl;
            this.lblNewProcedures.Location = new System.Drawing.Point(12, 11);
            this.lblNewProcedures.Name = "lblNewProcedures";
            this.lblNewProcedures.Size = new System.Drawing.Size(518, 13);
            this.lblNewProcedures.TabIndex = 0;
            this.lblNewProcedures.Text = "The following new stored procedures and user defined database functions were dete" +
    "cted in the database.";
            // 
            // StoredProcedureList
            //
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(624, 444);
            this.Controls.Add(this.txtFind);
            this.Controls.Add(this.lblFind);
            this.Controls.Add(this.chkAll);
            this.Controls.Add(this.chkAddToIgnoreList);
            this.Controls.Add(this.lblIndicateProcedures);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.clbProcedureList);
            this.Controls.Add(this.lblNewProcedures);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(formResources.GetObject("$this.Icon")));
            this.Name = "StoredProcedureList";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "New Stored Procedures / Storage Functions";
            this.Load += new EventHandler(this.StoredProcedureList_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private TextBox txtFind;
        private Label lblFind;
        private CheckBox chkAll;
        private CheckBox chkAddToIgnoreList;
        private Label lblIndicateProcedures;
        private Button btnCancel;
        private Button btnOK;
        private CheckedListBox clbProcedureList;
        private Label lblNewProcedures;
    }
}
