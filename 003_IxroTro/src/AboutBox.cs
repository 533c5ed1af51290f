using System;
using System.Windows.Forms;

namespace IxroTro
{
    /// <summary>
    /// The About box of the Tools menu: the product name and the add-in's version.
    /// </summary>
    internal partial class AboutBox : Form
    {
        public AboutBox()
        {
            InitializeComponent();
        }

        private void AboutBox_Load(object sender, EventArgs e)
        {
            string productName = AddinSettings.Settings.AppName;
            this.Text = "About " + productName;
            lblProductName.Text = productName;
            lblVersion.Text = "Version " + VersionChecker.GetVersionNumber();
        }
    }
}
