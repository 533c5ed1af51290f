using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GarbelioEDMXTools;

namespace IxroTro
{
    /// <summary>
    /// Shows the details of an unexpected error of the model comparer (the exception, the model
    /// file and the add-in's version and licence level), ready to be copied into a support request.
    /// </summary>
    internal partial class ReportErrorDialog : Form
    {
        public ReportErrorDialog()
        {
            InitializeComponent();
        }

        internal Exception ExceptionInfo { get; set; }

        internal string FileName { get; set; }

        internal EDMXFile EDMXFile { get; set; }

        internal License License { get; set; }

        private void ReportErrorDialog_Load(object sender, EventArgs e)
        {
            txtDetails.Text = GetDetails();
            txtDetails.Select(0, 0);
        }

        /// <summary>
        /// The text shown: one line per fact, then the exception with its data entries.
        /// </summary>
        internal string GetDetails()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(AddinSettings.Settings.AppName + " " + VersionChecker.GetVersionNumber());
            sb.AppendLine("Licence level: " + (License == null ? 0 : License.LicenseLevel));
            sb.AppendLine("Model file: " + FileName);
            if (EDMXFile != null)
            {
                sb.AppendLine("EDMX version: " + EDMXFile.EDMXVersion);
                foreach (Exception modelError in EDMXFile.ModelErrors)
                {
                    sb.AppendLine("Model error: " + modelError.Message);
                }
            }
            if (ExceptionInfo != null)
            {
                sb.AppendLine();
                sb.AppendLine(ExceptionInfo.ToString());
                foreach (DictionaryEntry de in ExceptionInfo.Data)
                {
                    sb.AppendLine(de.Key + ": " + de.Value);
                }
            }
            return sb.ToString();
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(txtDetails.Text);
        }
    }
}
