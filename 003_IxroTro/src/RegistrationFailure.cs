/*
 * Form that reports a failed registration. It shows RequestKey in a read-only box and offers a
 * link that opens a licensing web page through Process.Start. RequestKey must be set before the
 * form loads, because Load copies it into the text box once.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace IxroTro
{
    internal partial class RegistrationFailure : Form
    {
        public RegistrationFailure()
        {
            InitializeComponent();
        }

        private string _requestKey;

        public string RequestKey
        {
            get { return _requestKey; }
            set { _requestKey = value; }
        }

        private void RegistrationFailure_Load(object sender, EventArgs e)
        {
            this.txtRequestKey.Text = this.RequestKey;
            UIFont.SetUIFont(this);
        }

        private void llbLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://apps.vendor.example/licensing/download.aspx");
        }
    }
}
