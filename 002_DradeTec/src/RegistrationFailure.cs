/*
 * Dialog that shows a caller-supplied request key in a read-only text box when it loads, and opens
 * a web page when its link is clicked. The caller sets RequestKey before showing the form.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace DradeTec
{
    internal partial class RegistrationFailure : Form
    {
        private string _requestKey;

        public RegistrationFailure()
        {
            InitializeComponent();
        }


        public string RequestKey
        {
            get
            {
                return _requestKey;
            }
            set
            {
                _requestKey = value;
            }
        }

        private void RegistrationFailure_Load(object sender, EventArgs e)
        {
            // Load runs once, when the form is first shown, so a RequestKey set after that never
            // reaches the text box.
            txtRequestKey.Text  = RequestKey;
            UIFont.SetUIFont(this);
        }

        private void llbLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://apps.licensing.example/licensing/download.aspx");
        }
    }
}
