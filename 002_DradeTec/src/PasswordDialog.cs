/*
 * Edits the password part of a database connection string. The caller sets ConnectString before
 * showing the form, and reads ConnectString and PersistPassword after OK. One radio button chooses
 * the mode: edit the whole connection string directly, or enter only a password that is merged
 * into the existing string.
 */
using System;
using System.Windows.Forms;

namespace DradeTec
{
	internal partial class PasswordDialog : Form
	{
		string _connectString;
		bool _persistPassword;

		public string ConnectString
		{
			get { return _connectString; }
			set { _connectString = value; }
		}

		public bool PersistPassword
		{
			get { return _persistPassword; }
			set { _persistPassword = value; }
		}

		public PasswordDialog()
		{
			InitializeComponent();
		}

		private void PasswordDialog_Load(object sender, EventArgs e)
		{
			txtConnectString.Text = _connectString;
			EnableDisableControls();
			UIFont.SetUIFont(this);
		}

		private void rdoPassword_CheckedChanged(object sender, EventArgs e)
		{
			EnableDisableControls();
		}

		private void rdoConnectionString_CheckedChanged(object sender, EventArgs e)
		{
			EnableDisableControls();
		}

		/// <summary>
		/// Enables the controls of the chosen mode and disables the other mode's. It runs on load
		/// and whenever either radio button changes.
		/// </summary>
		private void EnableDisableControls()
		{
			bool t = rdoPassword.Checked;

			txtPassword.Enabled = t;
			chkSavePassword.Enabled = t;

			txtConnectString.Enabled = !t;
			chkSaveConnectString.Enabled = !t;

		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (rdoConnectionString.Checked)
			{
				_connectString = txtConnectString.Text;
				_persistPassword = chkSaveConnectString.Checked;
				return;
			}

			// Password mode splits the caller's ConnectString, so that string must already be set.
			// Every segment starting with "password" in any case is dropped. For example,
			// "server=x;Password=old" becomes "server=x;password=new;". Empty segments are kept,
			// each as a bare ";".
			string connectString = "";

			foreach (string p in _connectString.Split(";".ToCharArray()))
				if (!p.ToLower().StartsWith("password"))
					connectString += p + ";";
			_connectString = connectString + "password=" + txtPassword.Text + ";" + (chkSavePassword.Checked ? "Persist Security Info=True;" : "");
			_persistPassword = chkSavePassword.Checked;
		}
	}
}
