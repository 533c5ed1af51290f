/*
 * Dialog that collects a connection string and, optionally, a password, and hands them back
 * through ConnectString and PersistPassword once OK is pressed. Load shows the preset
 * ConnectString and enables the inputs that belong to the selected radio button. It enables the
 * builder button only when a DTE has been supplied. OK either keeps the typed connection string or
 * rebuilds it with the typed password. The builder button opens a Visual Studio data connection
 * dialog obtained through the DTE.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using Microsoft.Win32;
using EnvDTE80;
using Microsoft.VisualStudio.Data.Interop;
using Microsoft.VisualStudio.OLE.Interop;

namespace IxroTro
{
    internal partial class PasswordDialog : Form
    {
        /// <summary>
        /// Serves as both input and output: it is read into the text box on Load and overwritten by
        /// btnOK_Click.
        /// </summary>
        private string _connectString;

        public string ConnectString
        {
            get { return _connectString; }
            set { _connectString = value; }
        }
        
        /// <summary>
        /// Assigned only in btnOK_Click, so it keeps its prior value if the dialog is cancelled.
        /// </summary>
        private bool _persistPassword;

        public bool PersistPassword
        {
            get { return _persistPassword; }
            set { _persistPassword = value; }
        }

        /// <summary>
        /// Must be set before the form loads, because Load reads it once to decide whether the
        /// builder button is usable.
        /// </summary>
        private DTE2 _dte;

        public DTE2 DTE
        {
            get { return _dte; }
            set { _dte = value; }
        }

        public PasswordDialog()
        {
            InitializeComponent();
        }

        private void PasswordDialog_Load(object sender, EventArgs e)
        {
            this.txtConnectString.Text = _connectString;
            EnableDisableControls();
            // btnConnectString_Click passes _dte to VSService.GetService, so the button stays
            // disabled when no DTE is set.
            this.btnConnectString.Enabled = !(_dte == null);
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
        /// Password mode enables the password box and its save check. Otherwise the
        /// connection-string box and its save check are enabled. Both radio handlers call this
        /// method.
        /// </summary>
        private void EnableDisableControls()
        {
            bool passwordOnly = this.rdoPassword.Checked;
            this.txtPassword.Enabled = passwordOnly;
            this.chkSavePassword.Enabled = passwordOnly;
            this.txtConnectString.Enabled = !passwordOnly;
            this.chkSaveConnectString.Enabled = !passwordOnly;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if(this.rdoConnectionString.Checked)
            {
                // In connection-string mode the text is taken as typed, unless the password box
                // was enabled (btnConnectString_Click does this) and holds text. In that case
                // control falls through to merge in the password.
                if (!this.txtPassword.Enabled || String.IsNullOrEmpty(txtPassword.Text))
                {
                    _connectString = this.txtConnectString.Text;
                    _persistPassword = this.chkSaveConnectString.Checked;
                    return;
                }
            }
            
            // Example: "Data Source=x;User ID=u;Password=old" with password "p" and a save box
            // checked. Splitting on ';' drops "Password=old", giving "Data Source=x;User
            // ID=u;password=p;Persist Security Info=True;".
            string connectStrBase = "";
            bool hasPersistSecurityInfo = false;
            foreach(string prop in this.txtConnectString.Text.Split(";".ToCharArray()))
            {
                if (!prop.ToLower().StartsWith("password"))
                {
                    connectStrBase += prop + ";";
                }
                // This check ignores case. When the string already has a Persist Security entry,
                // that entry is kept and no second one is appended.
                if (prop.StartsWith("persist security", StringComparison.InvariantCultureIgnoreCase))
                {
                    hasPersistSecurityInfo = true;
                }
            }
            _connectString = connectStrBase + "password=" + this.txtPassword.Text + ";" + ((this.chkSavePassword.Checked || chkSaveConnectString.Checked) && !hasPersistSecurityInfo ? "Persist Security Info=True;" : "");

            // Both save boxes are read here, whichever mode is selected.
            _persistPassword = this.chkSavePassword.Checked || chkSaveConnectString.Checked;
        }

        private void btnConnectString_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception while getting the service or using the dialog is caught below and
                // shown in a message box.
                IVsDataConnectionDialogFactory factory = (IVsDataConnectionDialogFactory)VSService.GetService(_dte, typeof(IVsDataConnectionDialogFactory));
                IVsDataConnectionDialog dialog = factory.CreateConnectionDialog();
                dialog.AddAllSources();
                dialog.SelectedSource = new Guid("067ea0d9-ba62-43f7-9106-34930c60c528");
                dialog.SelectedProvider = new Guid("91510608-8809-4020-8897-fba057e22d54");
                dialog.DisplayConnectionString = this.txtConnectString.Text;
                // The text box changes only if the user confirms. A cancelled dialog leaves the
                // earlier text in place.
                if (dialog.ShowDialog())
                {
                    this.txtConnectString.Text = dialog.DisplayConnectionString;
                }
                dialog.Dispose();

                // A case-insensitive "user" anywhere in the string enables the password box, so OK
                // in connection-string mode then merges the typed password.
                if (this.txtConnectString.Text.ToLowerInvariant().Contains("user"))
                {
                    this.txtPassword.Enabled = true;
                    this.txtPassword.Focus();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Failed to show the data connection dialog.\r\n\r\n" + ex.Message);
            }
        }
    }
}
