/*
 * A modal dialog that collects a licensee name, email and license key and passes them to
 * License.RegisterLicense. InitializeComponent builds the controls from resources and wires the
 * link, Register button and load handlers. registrationAttempts persists across clicks, so a
 * repeated failure switches from a message to the RegistrationFailure dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DradeTec
{
	internal class LicenseWindow : Form
	{
		#region private variables

		private IContainer components;

		public LicenseWindow()
		{
			this.InitializeComponent();
		}

		#endregion

		private Label lblRegisterLicense;

		private Label label1;

		private LinkLabel llbLink;

		private GroupBox grbLicenseDetails;

		private Label lblLicenseKey;

		private Label lblEmailAddress;

		private Label lblName;

		private TextBox txtLicenseKey;

		private TextBox txtEmailAddress;

		private TextBox txtLicenseeName;

		private Button btnRegister;

		private Button btnCancel;

		/// <summary>
		/// Counts Register clicks that got through RegisterLicense without throwing; only zero
		/// versus one or more matters.
		/// </summary>
		private int registrationAttempts;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Cancel is both CancelButton and DialogResult.Cancel, so pressing Escape or clicking it
		/// closes the dialog as cancelled.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(LicenseWindow));
			lblRegisterLicense = new Label();
			label1 = new Label();
			llbLink = new LinkLabel();
			grbLicenseDetails = new GroupBox();
			txtLicenseKey = new TextBox();
			txtEmailAddress = new TextBox();
			txtLicenseeName = new TextBox();
			lblLicenseKey = new Label();
			lblEmailAddress = new Label();
			lblName = new Label();
			btnRegister = new Button();
			btnCancel = new Button();
			grbLicenseDetails.SuspendLayout();
			SuspendLayout();
			resources.ApplyResources(lblRegisterLicense, "lblRegisterLicense");
			lblRegisterLicense.Name = "lblRegisterLicense";
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			resources.ApplyResources(llbLink, "llbLink");
			llbLink.Name = "llbLink";
			llbLink.TabStop = true;
			llbLink.LinkClicked += new LinkLabelLinkClickedEventHandler(llbLink_LinkClicked);
			grbLicenseDetails.Controls.Add(txtLicenseKey);
			grbLicenseDetails.Controls.Add(txtEmailAddress);
			grbLicenseDetails.Controls.Add(txtLicenseeName);
			grbLicenseDetails.Controls.Add(lblLicenseKey);
			grbLicenseDetails.Controls.Add(lblEmailAddress);
			grbLicenseDetails.Controls.Add(lblName);
			grbLicenseDetails.ForeColor = SystemColors.ControlText;
			resources.ApplyResources(grbLicenseDetails, "grbLicenseDetails");
			grbLicenseDetails.Name = "grbLicenseDetails";
			grbLicenseDetails.TabStop = false;
			resources.ApplyResources(txtLicenseKey, "txtLicenseKey");
			txtLicenseKey.Name = "txtLicenseKey";
			resources.ApplyResources(txtEmailAddress, "txtEmailAddress");
			txtEmailAddress.Name = "txtEmailAddress";
			resources.ApplyResources(txtLicenseeName, "txtLicenseeName");
			txtLicenseeName.Name = "txtLicenseeName";
			resources.ApplyResources(lblLicenseKey, "lblLicenseKey");
			lblLicenseKey.Name = "lblLicenseKey";
			resources.ApplyResources(lblEmailAddress, "lblEmailAddress");
			lblEmailAddress.Name = "lblEmailAddress";
			resources.ApplyResources(lblName, "lblName");
			lblName.Name = "lblName";
			resources.ApplyResources(btnRegister, "btnRegister");
			btnRegister.Name = "btnRegister";
			btnRegister.UseVisualStyleBackColor = true;
			btnRegister.Click += new EventHandler(btnRegister_Click);
			resources.ApplyResources(btnCancel, "btnCancel");
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Name = "btnCancel";
			btnCancel.UseVisualStyleBackColor = true;
			AcceptButton = btnRegister;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			Controls.Add(btnCancel);
			Controls.Add(btnRegister);
			Controls.Add(grbLicenseDetails);
			Controls.Add(llbLink);
			Controls.Add(label1);
			Controls.Add(lblRegisterLicense);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "LicenseWindow";
			Load += new EventHandler(LicenseWindow_Load);
			grbLicenseDetails.ResumeLayout(false);
			grbLicenseDetails.PerformLayout();
			ResumeLayout(false);
			PerformLayout();

		}

		#region form event handlers

		private void llbLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Opens the product page through the shell's default handler.
			System.Diagnostics.Process.Start("http://www.toolvendor.example/dbmltools/");
		}

		private void btnRegister_Click(object sender, EventArgs e)
		{
			try
			{
				string Name = this.txtLicenseeName.Text.Trim();
				string Email = this.txtEmailAddress.Text.Trim();
				string LicenseKey = this.txtLicenseKey.Text.Trim();
				string RequestKey = null;

				// Receives the trimmed inputs and fills RequestKey, which is used only when
				// handing off to RegistrationFailure.
				if (License.RegisterLicense(Name, Email, LicenseKey, out RequestKey))
				{
					MessageBox.Show("Your license (" + LicenseKey + ") has been activated.\r\n", AddinSettings.Settings.AppName);
					// Setting DialogResult closes the modal form and returns OK to the ShowDialog
					// caller.
					this.DialogResult = DialogResult.OK;
				}
				else
				{
					// On the first failure only a message is shown and the dialog stays open for a
					// retry; later failures show RegistrationFailure and close the dialog as
					// cancelled.
					if (this.registrationAttempts < 1)
						MessageBox.Show("License activation failed. Please verify that the license details entered are correct.", AddinSettings.Settings.AppName);
					else
					{
						RegistrationFailure regFail = new RegistrationFailure();
						regFail.RequestKey = RequestKey;
						regFail.ShowDialog();
						this.DialogResult = DialogResult.Cancel;
					}
				}
				++this.registrationAttempts;
			}
			catch (Exception ex)
			{
				// An exception skips the increment, so it does not count as an attempt.
				MessageBox.Show("Registration failed due to an unexpected error.\r\n\r\n" + ex.ToString(), AddinSettings.Settings.AppName);
			}
		}

		private void LicenseWindow_Load(object sender, EventArgs e)
		{
			// The font is applied when the form loads, after InitializeComponent has created every
			// control.
			UIFont.SetUIFont(this);
		}

		#endregion

	}
}
