namespace DradeTec
{
	partial class PasswordDialog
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
			// PasswordDialog
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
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

		private System.Windows.Forms.Label lblNoValidPassword;
		private System.Windows.Forms.Label lblPleaseEnterPassword;
		private System.Windows.Forms.RadioButton rdoPassword;
		private System.Windows.Forms.RadioButton rdoConnectionString;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.CheckBox chkSavePassword;
		private System.Windows.Forms.TextBox txtConnectString;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.CheckBox chkSaveConnectString;
	}
}
