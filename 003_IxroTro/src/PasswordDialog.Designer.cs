using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace IxroTro
{
    internal partial class PasswordDialog : Form
    {
        private IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordDialog));
            this.lblNoValidPassword = new System.Windows.Forms.Label();
            this.lblPleaseEnterPassword = new System.Windows.Forms.Label();
            this.rdoPassword = new System.Windows.Forms.RadioButton();
            this.rdoConnectionString = new System.Windows.Forms.RadioButton();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.chkSavePassword = new System.Windows.Forms.CheckBox();
            this.txtConnectString = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkSaveConnectString = new System.Windows.Forms.CheckBox();
            this.btnConnectString = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblNoValidPassword
            // 
            resources.ApplyResources(this.lblNoValidPassword, "lblNoValidPassword");
            this.lblNoValidPassword.Name = "lblNoValidPassword";
            // 
            // lblPleaseEnterPassword
            // 
            resources.ApplyResources(this.lblPleaseEnterPassword, "lblPleaseEnterPassword");
            this.lblPleaseEnterPassword.Name = "lblPleaseEnterPassword";
            // 
            // rdoPassword
            // 
            resources.ApplyResources(this.rdoPassword, "rdoPassword");
            this.rdoPassword.Name = "rdoPassword";
            this.rdoPassword.UseVisualStyleBackColor = true;
            this.rdoPassword.CheckedChanged += new System.EventHandler(this.rdoPassword_CheckedChanged);
            // 
            // rdoConnectionString
            // 
            resources.ApplyResources(this.rdoConnectionString, "rdoConnectionString");
            this.rdoConnectionString.Checked = true;
            this.rdoConnectionString.Name = "rdoConnectionString";
            this.rdoConnectionString.TabStop = true;
            this.rdoConnectionString.UseVisualStyleBackColor = true;
            this.rdoConnectionString.CheckedChanged += new System.EventHandler(this.rdoConnectionString_CheckedChanged);
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // chkSavePassword
            // 
            resources.ApplyResources(this.chkSavePassword, "chkSavePassword");
            this.chkSavePassword.Name = "chkSavePassword";
            this.chkSavePassword.UseVisualStyleBackColor = true;
            // 
            // txtConnectString
            // 
            resources.ApplyResources(this.txtConnectString, "txtConnectString");
            this.txtConnectString.Name = "txtConnectString";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // chkSaveConnectString
            // 
            resources.ApplyResources(this.chkSaveConnectString, "chkSaveConnectString");
            this.chkSaveConnectString.Name = "chkSaveConnectString";
            this.chkSaveConnectString.UseVisualStyleBackColor = true;
            // 
            // btnConnectString
            // 
            resources.ApplyResources(this.btnConnectString, "btnConnectString");
            this.btnConnectString.Name = "btnConnectString";
            this.btnConnectString.UseVisualStyleBackColor = true;
            this.btnConnectString.Click += new System.EventHandler(this.btnConnectString_Click);
            // 
            // PasswordDialog
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnConnectString);
            this.Controls.Add(this.chkSaveConnectString);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtConnectString);
            this.Controls.Add(this.chkSavePassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.rdoConnectionString);
            this.Controls.Add(this.rdoPassword);
            this.Controls.Add(this.lblPleaseEnterPassword);
            this.Controls.Add(this.lblNoValidPassword);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordDialog";
            this.Load += new System.EventHandler(this.PasswordDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label lblNoValidPassword;
        private Label lblPleaseEnterPassword;
        private RadioButton rdoPassword;
        private RadioButton rdoConnectionString;
        private TextBox txtPassword;
        private CheckBox chkSavePassword;
        private TextBox txtConnectString;
        private Button btnOK;
        private Button btnCancel;
        private CheckBox chkSaveConnectString;
        private Button btnConnectString;
    }
}
