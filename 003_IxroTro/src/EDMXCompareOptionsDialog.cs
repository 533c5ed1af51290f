/*
 * Lets the user view and edit an EDMXCompareOptions object in place. On Load the dialog fills the
 * inheritance drop-down and copies every option from CompareOptions into its controls. Clicking OK
 * runs UpdateSettings, which copies them back into the same object. Cancel has no handler, so
 * cancelling leaves the object as it was. Handlers on the Infer Foreign Keys tab keep a preview
 * image and two regex test results current, and switch which inference controls are enabled.
 * CompareOptions must be set before the form loads, because Load reads it.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace IxroTro
{
    public partial class EDMXCompareOptionsDialog : Form
    {
        public EDMXCompareOptionsDialog()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Read by LoadSettings and written by UpdateSettings, member by member, without being
        /// replaced. The caller sees the edits through its own reference. Both methods dereference
        /// it, so it must be non-null when Load or OK fires.
        /// </summary>
        public EDMXCompareOptions CompareOptions { get; set; }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // btnOK has DialogResult.OK, so the form closes after this handler returns; the
            // settings are written before that.
            UpdateSettings();
        }

        /// <summary>
        /// Mirrors LoadSettings control by control. An option added to one method needs a matching
        /// line in the other, or it will not round-trip.
        /// </summary>
        private void UpdateSettings()
        {
            var opt = CompareOptions;

            opt.DB.NewTables = chkDBTablesNotInSSDL.Checked;
            opt.DB.NewViews = chkDBViewsNotInSSDL.Checked;
            opt.DB.NewMembers = chkDBColumsNotInSSDL.Checked;
            opt.DB.NewFKs = chkDBFKNotInSSDL.Checked;
            opt.DB.NewProcs = chkDBProcNotInSSDL.Checked;
            opt.DB.ChangedMembers = chkDBColumnsChanged.Checked;
            opt.DB.MemberDataType = chkDBColDataType.Checked;
            opt.DB.MemberNullability = chkDBColNullability.Checked;
            opt.DB.MemberMaxLength = chkDBColMaxLength.Checked;
            opt.DB.MemberPrecisionScale = chkDBColPrecScale.Checked;
            opt.DB.MemberIsPrimaryKey = chkDBColPKMember.Checked;
            opt.DB.MemberIsIdentity = chkDBColIdentity.Checked;
            opt.DB.MemberIsComputed = chkDBColComputed.Checked;
            opt.DB.MemberDefaultConstraints = chkDBColDefaultValue.Checked;

            opt.DB.ChangedProcs = chkDBProcChanged.Checked;
            opt.DB.ParamCount = chkDBProcParamCount.Checked;
            opt.DB.ParamDataType = chkDBProcParamDataType.Checked;
            opt.DB.ParamMaxLength = chkDBProcParamMax.Checked;
            opt.DB.ParamPrecisionScale = chkDBProcParamPrecScale.Checked;
            opt.DB.ProcReturnType = chkDBFuncReturnType.Checked;

            // Splits on CRLF, the line break a multiline TextBox produces. RemoveEmptyEntries
            // drops blank lines, so "a\r\n\r\nb" gives ["a","b"] and an empty box gives an empty
            // list. Lines holding only spaces are kept.
            opt.DB.IdentityConstraints = txtTreatAsIdentity.Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            opt.DB.ComputedConstraints = txtTreatAsComputed.Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            opt.DB.GuidIdentityDefaultConstraint = txtGuidIdentityDefault.Text;

            opt.SSDL.TablesNotInDB = chkSSDLMissingTables.Checked;
            opt.SSDL.ViewsNotInDB = chkSSDLMissingViews.Checked;
            opt.SSDL.MembersNotInDB = chkSSDLMissingColumns.Checked;
            opt.SSDL.FKsNotInDB = chkSSDLMissingFKs.Checked;
            opt.SSDL.ProceduresNotInDB = chkSSDLMissingProcedures.Checked;
            opt.SSDL.EntitiesNotInCSDL = chkSSDLMissingCSDLEntities.Checked;
            opt.SSDL.MembersNotInCSDL = chkSSDLMissingCSDLMembers.Checked;
            opt.SSDL.AssociationsNotInCSDL = chkSSDLMissingCSDLAssociations.Checked;
            opt.SSDL.FunctionsNotInCSDL = chkSSDLMissingCSDLFunctions.Checked;

            opt.CSDL.EntitiesNotInSSDL = chkCSDLMissingSSDLEntities.Checked;
            opt.CSDL.MembersNotInSSDL = chkCSDLMissingSSDLMembers.Checked;
            opt.CSDL.AssociationsNotInSSDL = chkCSDLMissingSSDLAssociations.Checked;
            opt.CSDL.FunctionsNotInSSDL = chkCSDLMissingSSDLFunctions.Checked;

            opt.CSDLvsSSDL.MemberType = chkSSDLCSDLCompareMemberType.Checked;
            opt.CSDLvsSSDL.KeyMembership = chkSSDLCSDLCompareKeys.Checked;
            opt.CSDLvsSSDL.StoreGeneratedPattern = chkSSDLCSDLCompareStoreGen.Checked;
            opt.CSDLvsSSDL.DefaultValue = chkSSDLCSDLCompareDefaultValue.Checked;
            opt.CSDLvsSSDL.Collation = chkSSDLCSDLCompareCollation.Checked;

            // The combo index is zero-based while the enum is offset by one, so index 0 (TPT)
            // becomes 1. This relies on PopulateInheritanceList adding items in the enum's order.
            // With no selection, SelectedIndex is -1 and the cast gives 0.
            opt.InheritanceStrategy = (GarbelioEDMXTools.EDMXInheritanceStrategyEnum)(ddlInheritanceStrategy.SelectedIndex + 1);
            // The same value is stored twice. LoadSettings reads it back only from
            // ModelFirstOptions.
            opt.ModelFirstOptions.InheritanceStrategy = opt.InheritanceStrategy;
            opt.ModelFirstOptions.LowercaseNames = chkMFAllLowercase.Checked;
            opt.ModelFirstOptions.SplitNames = chkMFSplitNames.Checked;
            // Only two choices exist: anything other than the EntitySet radio being checked is
            // stored as EntityTypeName.
            opt.ModelFirstOptions.TableName = rdoMFNamingUseES.Checked ? TableNameOptionEnum.EntitySetName : TableNameOptionEnum.EntityTypeName;
            opt.ModelFirstOptions.DefaultSchemaName = txtDefaultSchema.Text;

            opt.DB.InferForeignKeyConstraintsForTables = chkInferForeignKeysTB.Checked;
            opt.DB.InferForeignKeyConstraintsForViews = chkInferForeignKeysVW.Checked;
            opt.DB.InferFKsWithPKTablePrefix = chkInferPKsUseTableNamePrefix.Checked;
            opt.DB.InferredFKsUseUnderscoreSeparator = chkInferFKUseUnderscore.Checked;
            opt.DB.InferOneToOneFKs = chkInferPKToPK.Checked;

            opt.DB.InferUsingRegexMatching = rdoInferFKUsingRegex.Checked;
            opt.DB.InferPKSideRegexMatch = txtPKRegexMatch.Text;
            opt.DB.InferPKSideRegexReplacement = txtPKRegexReplace.Text;
            opt.DB.InferFKSideRegexMatch = txtFKRegexMatch.Text;
            opt.DB.InferFKSideRegexReplacement = txtFKRegexReplace.Text;
        }

        /// <summary>
        /// The regex result labels are blanked before LoadSettings. Text assigned there raises
        /// TextChanged and may refill them.
        /// </summary>
        private void EDMXCompareOptionsDialog_Load(object sender, EventArgs e)
        {
            // Clear the inference regex test result label.
            this.lblPKRegexTest.Text = "";
            this.lblFKRegexTest.Text = "";

            // Must precede LoadSettings, which sets SelectedIndex. Setting an index on an empty
            // ComboBox throws.
            PopulateInheritanceList();

            LoadSettings();
        }

        private void PopulateInheritanceList()
        {
            // Clearing first keeps a second call from adding the four entries twice.
            ddlInheritanceStrategy.Items.Clear();
            ddlInheritanceStrategy.Items.Add("TPT - Table Per Type");
            ddlInheritanceStrategy.Items.Add("TPH - Table Per Hierarchy");
            ddlInheritanceStrategy.Items.Add("TPC - Table Per Concrete Class");
            ddlInheritanceStrategy.Items.Add("Mixed - Show options in comparer dialog");
        }

        private void LoadSettings()
        {
            var opt = CompareOptions;

            chkDBTablesNotInSSDL.Checked = opt.DB.NewTables;
            chkDBViewsNotInSSDL.Checked = opt.DB.NewViews;
            chkDBColumsNotInSSDL.Checked = opt.DB.NewMembers;
            chkDBFKNotInSSDL.Checked = opt.DB.NewFKs;
            chkDBProcNotInSSDL.Checked = opt.DB.NewProcs;
            chkDBColumnsChanged.Checked = opt.DB.ChangedMembers;
            chkDBColDataType.Checked = opt.DB.MemberDataType;
            chkDBColNullability.Checked = opt.DB.MemberNullability;
            chkDBColMaxLength.Checked = opt.DB.MemberMaxLength;
            chkDBColPrecScale.Checked = opt.DB.MemberPrecisionScale;
            chkDBColPKMember.Checked = opt.DB.MemberIsPrimaryKey;
            chkDBColIdentity.Checked = opt.DB.MemberIsIdentity;
            chkDBColComputed.Checked = opt.DB.MemberIsComputed;
            chkDBColDefaultValue.Checked = opt.DB.MemberDefaultConstraints;
            chkDBProcChanged.Checked = opt.DB.ChangedProcs;
            chkDBProcParamCount.Checked = opt.DB.ParamCount;
            chkDBProcParamDataType.Checked = opt.DB.ParamDataType;
            chkDBProcParamMax.Checked = opt.DB.ParamMaxLength;
            chkDBProcParamPrecScale.Checked = opt.DB.ParamPrecisionScale;
            chkDBFuncReturnType.Checked = opt.DB.ProcReturnType;

            txtTreatAsIdentity.Text = string.Join("\r\n", CompareOptions.DB.IdentityConstraints.ToArray());
            txtTreatAsComputed.Text = string.Join("\r\n", CompareOptions.DB.ComputedConstraints.ToArray());
            txtGuidIdentityDefault.Text = CompareOptions.DB.GuidIdentityDefaultConstraint;

            chkSSDLMissingTables.Checked = opt.SSDL.TablesNotInDB;
            chkSSDLMissingViews.Checked = opt.SSDL.ViewsNotInDB;
            chkSSDLMissingColumns.Checked = opt.SSDL.MembersNotInDB;
            chkSSDLMissingFKs.Checked = opt.SSDL.FKsNotInDB;
            chkSSDLMissingProcedures.Checked = opt.SSDL.ProceduresNotInDB;
            chkSSDLMissingCSDLEntities.Checked = opt.SSDL.EntitiesNotInCSDL;
            chkSSDLMissingCSDLMembers.Checked = opt.SSDL.MembersNotInCSDL;
            chkSSDLMissingCSDLAssociations.Checked = opt.SSDL.AssociationsNotInCSDL;
            chkSSDLMissingCSDLFunctions.Checked = opt.SSDL.FunctionsNotInCSDL;

            chkCSDLMissingSSDLEntities.Checked = opt.CSDL.EntitiesNotInSSDL;
            chkCSDLMissingSSDLMembers.Checked = opt.CSDL.MembersNotInSSDL;
            chkCSDLMissingSSDLAssociations.Checked = opt.CSDL.AssociationsNotInSSDL;
            chkCSDLMissingSSDLFunctions.Checked = opt.CSDL.FunctionsNotInSSDL;

            chkSSDLCSDLCompareMemberType.Checked = opt.CSDLvsSSDL.MemberType;
            chkSSDLCSDLCompareKeys.Checked = opt.CSDLvsSSDL.KeyMembership;
            chkSSDLCSDLCompareStoreGen.Checked = opt.CSDLvsSSDL.StoreGeneratedPattern;
            chkSSDLCSDLCompareDefaultValue.Checked = opt.CSDLvsSSDL.DefaultValue;
            chkSSDLCSDLCompareCollation.Checked = opt.CSDLvsSSDL.Collation;

            // Inverse of the mapping in UpdateSettings: enum value 1 selects index 0. A value of 0
            // gives -1 and clears the selection. Values above 4 exceed the item count and make
            // ComboBox throw.
            ddlInheritanceStrategy.SelectedIndex = (int)opt.ModelFirstOptions.InheritanceStrategy - 1;
            chkMFAllLowercase.Checked = opt.ModelFirstOptions.LowercaseNames;
            chkMFSplitNames.Checked = opt.ModelFirstOptions.SplitNames;
            if (opt.ModelFirstOptions.TableName == TableNameOptionEnum.EntitySetName)
            {
                rdoMFNamingUseET.Checked = false;
                rdoMFNamingUseES.Checked = true;
            }
            else
            {
                rdoMFNamingUseES.Checked = false;
                rdoMFNamingUseET.Checked = true;
            }
            txtDefaultSchema.Text = opt.ModelFirstOptions.DefaultSchemaName;

            chkInferForeignKeysTB.Checked = opt.DB.InferForeignKeyConstraintsForTables;
            chkInferForeignKeysVW.Checked = opt.DB.InferForeignKeyConstraintsForViews;
            // When a loaded value differs from the current state, CheckedChanged runs
            // UpdateInferPreviewImage, so the preview follows the loaded flags.
            chkInferPKsUseTableNamePrefix.Checked = opt.DB.InferFKsWithPKTablePrefix;
            chkInferFKUseUnderscore.Checked = opt.DB.InferredFKsUseUnderscoreSeparator;
            chkInferPKToPK.Checked = opt.DB.InferOneToOneFKs;

            // A change to either radio's Checked raises CheckedChanged, which re-applies the
            // enabled state of the inference controls.
            rdoInferFKUsingRegex.Checked = opt.DB.InferUsingRegexMatching;
            rdoInferFKMatchNameAndType.Checked = !opt.DB.InferUsingRegexMatching;
            // Each assignment that changes the text raises TextChanged, recomputing the PK or FK
            // test label from the loaded patterns.
            txtPKRegexMatch.Text = opt.DB.InferPKSideRegexMatch;
            txtPKRegexReplace.Text = opt.DB.InferPKSideRegexReplacement;
            txtFKRegexMatch.Text = opt.DB.InferFKSideRegexMatch;
            txtFKRegexReplace.Text = opt.DB.InferFKSideRegexReplacement;
        }

        private void chkInferPKsUseTableNamePrefix_CheckedChanged(object sender, EventArgs e)
        {
            UpdateInferPreviewImage();
        }

        private void chkInferFKUseUnderscore_CheckedChanged(object sender, EventArgs e)
        {
            UpdateInferPreviewImage();
        }

        private void tabCompareOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Refreshes the preview on every tab switch. The image therefore appears when the
            // Infer tab is shown, even if neither checkbox has changed.
            UpdateInferPreviewImage();
        }

        private void UpdateInferPreviewImage()
        {
            try
            {
                var prefix = chkInferPKsUseTableNamePrefix.Checked;
                var underscore = chkInferFKUseUnderscore.Checked;

                // The two flags pick one of four resource names. For example, prefix checked and
                // underscore unchecked gives ".Resources.inferFK_prefix_nounderscore.png". The
                // assembly's simple name is prepended below.
                var imgName = ".Resources.inferFK_" + (prefix ? "prefix" : "noprefix") + "_" + (underscore ? "underscore" : "nounderscore") + ".png";

                var thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                // If no resource has that name, the stream is null and FromStream throws. The
                // catch below then leaves the previous image unchanged.
                picInferFKPreview.Image = System.Drawing.Image.FromStream(thisExe.GetManifestResourceStream(thisExe.GetName().Name + imgName));
            }
            catch { /* Fail silently. */ }
        }

        private void txtPKRegexMatch_TextChanged(object sender, EventArgs e)
        {
            UpdatePKRegexTest();
        }

        private void txtPKRegexReplace_TextChanged(object sender, EventArgs e)
        {
            UpdatePKRegexTest();
        }

        private void txtPKRegexTest_TextChanged(object sender, EventArgs e)
        {
            UpdatePKRegexTest();
        }

        /// <summary>
        /// All three PK text boxes route here, so the result label tracks every edit to pattern,
        /// replacement or sample.
        /// </summary>
        private void UpdatePKRegexTest()
        {
            UpdateRegexTest(txtPKRegexMatch.Text, txtPKRegexReplace.Text, txtPKRegexTest.Text, this.lblPKRegexTest);
        }

        private void txtFKRegexMatch_TextChanged(object sender, EventArgs e)
        {
            UpdateFKRegexTest();
        }

        private void txtFKRegexReplace_TextChanged(object sender, EventArgs e)
        {
            UpdateFKRegexTest();
        }

        private void txtFKRegexTest_TextChanged(object sender, EventArgs e)
        {
            UpdateFKRegexTest();
        }

        private void UpdateFKRegexTest()
        {
            UpdateRegexTest(txtFKRegexMatch.Text, txtFKRegexReplace.Text, txtFKRegexTest.Text, this.lblFKRegexTest);
        }

        /// <summary>
        /// Replaces every case-insensitive match of the pattern in the sample and shows the result.
        /// Worked example with the default samples: PK match "^id$" with replace "%pktable%_id"
        /// turns "id" into "table1_id". FK match "^(.*)$" with replace "$1" leaves "table1_id" as
        /// it is. The two labels are then equal and the match indicator shows.
        /// </summary>
        private void UpdateRegexTest(string match, string replace, string test, Label lblRegexTestResult)
        {
            try
            {
                // Only for this preview, %pktable% becomes "table1" and %fktable% becomes "table2"
                // before the text reaches Regex.Replace. These sample names line up with the FK
                // test box's default "table1_id".
                replace = replace.Replace("%pktable%", "table1").Replace("%fktable%", "table2"); // Substitutions Regex engine won't deal with...

                // An invalid pattern throws ArgumentException, which lands in the catch. An empty
                // pattern matches at every position, so "" with replacement "x" turns "id" into
                // "xixdx".
                var re = new Regex(match, RegexOptions.IgnoreCase);

                lblRegexTestResult.Text = re.Replace(test, replace);
            }
            catch
            {
                // The error text replaces any earlier result, so a stale value never stays on
                // screen after a bad edit.
                lblRegexTestResult.Text = "#ERROR";
            }
            finally
            {
                // See if everything matches.
                this.lblRegexIsMatch.Visible = (lblPKRegexTest.Text == lblFKRegexTest.Text && !string.IsNullOrEmpty(lblPKRegexTest.Text));
            }
        }

        private void rdoInferFKMatchNameAndType_CheckedChanged(object sender, EventArgs e)
        {
            // Switching options raises CheckedChanged on both radios, one unchecking and one
            // checking. Both handlers pass the regex radio's current state, so each call applies
            // the same result.
            EnableDisableInferenceControls(rdoInferFKUsingRegex.Checked);
        }

        private void rdoInferFKUsingRegex_CheckedChanged(object sender, EventArgs e)
        {
            EnableDisableInferenceControls(rdoInferFKUsingRegex.Checked);
        }

        /// <summary>
        /// Enables exactly one group. With regex on, the match/replace/test controls are enabled;
        /// otherwise the prefix and underscore options with their sample image are enabled.
        /// </summary>
        private void EnableDisableInferenceControls(bool regexEnabled)
        {
            chkInferPKsUseTableNamePrefix.Enabled = !regexEnabled;
            chkInferFKUseUnderscore.Enabled = !regexEnabled;
            lblInferFKSample.Enabled = !regexEnabled;
            picInferFKPreview.Enabled = !regexEnabled;

            lblMatch.Enabled = regexEnabled;
            lblReplace.Enabled = regexEnabled;
            lblTest.Enabled = regexEnabled;
            lblPK.Enabled = regexEnabled;
            lblFK.Enabled = regexEnabled;
            txtPKRegexMatch.Enabled = regexEnabled;
            txtPKRegexReplace.Enabled = regexEnabled;
            txtPKRegexTest.Enabled = regexEnabled;
            lblPKRegexTest.Enabled = regexEnabled;
            txtFKRegexMatch.Enabled = regexEnabled;
            txtFKRegexReplace.Enabled = regexEnabled;
            txtFKRegexTest.Enabled = regexEnabled;
            lblFKRegexTest.Enabled = regexEnabled;
        }
    }
}
