/*
 * A dialog that edits a DocumentationPreferences object in place. On load it copies each
 * preference into its control and then, for EDMX models, forces XML doc comments on and attribute
 * storage off. Only the OK button writes the controls back; Cancel leaves the object as it was.
 */
using System;
using System.Windows.Forms;

namespace DradeTec
{
    partial class DocumentationSettings : Form
    {
        /// <summary>
        /// PopulateForm dereferences this without a null check, so it has to be set before the form
        /// loads.
        /// </summary>
        private DocumentationPreferences _documentationPreferences = null;
        public DocumentationSettings()
        {
            this.InitializeComponent();
        }

        public DocumentationPreferences DocumentationPreferences
        {
            set { _documentationPreferences = value; }
            get { return _documentationPreferences; }
        }

        private void DocumentationSettings_Load(object sender, EventArgs e)
        {
            // The order matters: AdaptForm overrides values that were just populated.
            PopulateForm();
            AdaptForm();
        }

        /// <summary>
        /// Read only during Load, so set it before showing the form.
        /// </summary>
        public bool IsEDMX
        {
            get;
            set;
        }

        private void AdaptForm()
        {
            if (IsEDMX)
            {
                chkStoreAsXMLDocComments.Checked = true;
                chkStoreAsXMLDocComments.Enabled = false;
                chkStoreAsAttrib.Checked = false;
                chkStoreAsAttrib.Enabled = false;
                // For EDMX, pressing OK then stores an empty attribute name.
                txtAttribName.Text = string.Empty;
            }
        }
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Runs before the dialog closes with OK through the button's DialogResult.
            UpdateFromForm();
        }

        private void PopulateForm()
        {
            chkPrefixWithTableName.Checked = _documentationPreferences.PrefixEntityDocWithTableName;
            chkPrefixWithColName.Checked = _documentationPreferences.PrefixMemberDocWithColumnName;
            chkUseExtendedProperty.Checked = _documentationPreferences.UseExtendedProperties;
            txtExtendedPropertyName.Text = _documentationPreferences.ExtendedPropertyName;
            chkIncludeIndexes.Checked = _documentationPreferences.UseIndexDefinitions;
            chkStoreAsXMLDocComments.Checked = _documentationPreferences.StoreAsSummaryComment;
            chkStoreAsAttrib.Checked = _documentationPreferences.StoreAsAttribute;
            txtAttribName.Text = _documentationPreferences.AttributeName;
        }

        private void UpdateFromForm()
        {
            _documentationPreferences.PrefixEntityDocWithTableName = chkPrefixWithTableName.Checked;
            _documentationPreferences.PrefixMemberDocWithColumnName = chkPrefixWithColName.Checked;
            _documentationPreferences.UseExtendedProperties = chkUseExtendedProperty.Checked;
            _documentationPreferences.ExtendedPropertyName = txtExtendedPropertyName.Text;
            _documentationPreferences.UseIndexDefinitions = chkIncludeIndexes.Checked;
            _documentationPreferences.StoreAsSummaryComment = chkStoreAsXMLDocComments.Checked;
            _documentationPreferences.StoreAsAttribute = chkStoreAsAttrib.Checked;
            _documentationPreferences.AttributeName = txtAttribName.Text;
        }
    }
}
