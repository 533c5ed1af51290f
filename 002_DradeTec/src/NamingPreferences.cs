/*
 * Edits four sets of naming rules, held in the EntitySetPrefs, EntityTypePrefs, PropertyPrefs and
 * ProcedurePrefs of a NamePreferences object, and previews each rule set on sample names read from
 * an EDMX or DBML XmlDocument. The caller must set NamePreferences, one of the two documents and
 * the namespace manager before the form loads, since Load reads them. Load copies the preferences
 * into the controls and fills the sample lists while the _inLoad flag mutes previews, then runs
 * all four previews once. After that, each rule control's change event rebuilds a NamePreference
 * from the controls and passes it with the selected sample to NameTools.MemberName, and OK stores
 * the rebuilt preferences back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using System.Xml;
using System.Drawing;
using System.Collections;

namespace DradeTec
{
    /// <summary>
    /// Contains the code for the Naming preferences dialog.
    /// </summary>
    internal class NamingPreferences : Form
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public NamingPreferences()
        {
            // Builds every control and wires the Load handler; the data properties are only read
            // when Load runs, so they may be assigned after construction.
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The Naming Preferences.
        /// </summary>
        internal NamePreferences NamePreferences { get; set; }

        /// <summary>
        /// The EDMX file.
        /// </summary>
        internal XmlDocument EDMXFile { get; set; }
        
        /// <summary>
        /// The DBML file.
        /// </summary>
        internal XmlDocument DBMLFile { get; set; }

        /// <summary>
        /// An XML namespace manager for querying the EDMX file.
        /// </summary>
        internal XmlNamespaceManager NameSpaceManager { get; set; }
        #endregion
        #region Event handlers
        /// <summary>
        /// Set while controls are filled by code. Each UpdatePreview method returns at once while
        /// it is true, because assigning Checked, Text, SelectedIndex or DataSource raises the same
        /// change events a user edit does.
        /// </summary>
        private bool _inLoad = false;
        /// <summary>
        /// Pushes the stored preferences into the controls and loads the sample names.
        /// NamePreferences and its four rule objects must be non-null here, as their members are
        /// read without checks.
        /// </summary>
        private void NamingPreferences_Load(object sender, EventArgs e)
        {
            // Raised before any control is touched, so the change handlers fired by the
            // assignments below skip their previews; the radio buttons and regex lists still do
            // their other work, such as reloading samples or enabling controls.
            _inLoad = true;
            try
            {
                lblVersionNumber.Text = VersionChecker.GetVersionNumber();

                // With an EDMX document the stored procedure tab is taken out of the dialog; its
                // controls are still filled below and still feed ProcedurePrefs on OK.
                if (EDMXFile != null)
                {
                    tabNameRules.TabPages.Remove(tabStoredProc);
                }

                // Any NameBase other than CurrentName selects the database-name radio button.
                // Checking a radio button fires its handler, which adjusts the fully-qualified
                // boxes and reloads the sample lists.
                if (NamePreferences.NameBase == NameBaseEnum.CurrentName)
                    rdoCurrentName.Checked = true;
                else
                    rdoDBName.Checked = true;

                // Each rule object is read straight from NamePreferences. The ES, ET and SP blocks
                // set the same kinds of control, while the property block has no pluralization or
                // fully-qualified control and adds two property-only boxes instead.
                NamePreference espf = NamePreferences.EntitySetPrefs;

                chkESProperCase.Checked = espf.ProperCase;
                chkESRemoveUnderscore.Checked = espf.RemoveUnderscore;
                chkESFullyQualifiedName.Checked = espf.FullyQualifiedName;
                // Lists are shown as one comma-joined string, the form the Get methods split back
                // apart; for example RemovePrefixes of tbl and vw shows as tbl,vw. An empty list
                // shows an empty box, which splits back to a list holding one empty string.
                txtESRemovePrefixes.Text = string.Join(",", espf.RemovePrefixes.ToArray());
                txtESRemoveSuffixes.Text = string.Join(",", espf.RemoveSuffixes.ToArray());
                txtESAddPrefix.Text = espf.AddPrefix;
                txtESAddSuffix.Text = espf.AddSuffix;
                // SetPluralization and SetRegExpUsage rebuild the items before selecting, and the
                // selection change on a regex list also decides which rule controls are enabled.
                SetPluralization(ddlESPluralization, espf.Pluralization);
                SetRegExpUsage(ddlESRegExp, espf.RegExUsage);
                txtESRegExp.Text = espf.RegEx;
                txtESRegExpReplacement.Text = espf.RegExReplacement;


                NamePreference etpf = NamePreferences.EntityTypePrefs;

                chkETProperCase.Checked = etpf.ProperCase;
                chkETRemoveUnderscore.Checked = etpf.RemoveUnderscore;
                chkETFullyQualifiedName.Checked = etpf.FullyQualifiedName;
                txtETRemovePrefixes.Text = string.Join(",", etpf.RemovePrefixes.ToArray());
                txtETRemoveSuffixes.Text = string.Join(",", etpf.RemoveSuffixes.ToArray());
                txtETAddPrefix.Text = etpf.AddPrefix;
                txtETAddSuffix.Text = etpf.AddSuffix;
                SetPluralization(ddlETPluralization, etpf.Pluralization);
                SetRegExpUsage(ddlETRegExp, etpf.RegExUsage);
                txtETRegExp.Text = etpf.RegEx;
                txtETRegExpReplacement.Text = etpf.RegExReplacement;


                NamePreference prpf = NamePreferences.PropertyPrefs;


                chkPRProperCase.Checked = prpf.ProperCase;
                chkPRRemoveUnderscore.Checked = prpf.RemoveUnderscore; 
                txtPRRemovePrefixes.Text = string.Join(",", prpf.RemovePrefixes.ToArray());
                txtPRRemoveSuffixes.Text = string.Join(",", prpf.RemoveSuffixes.ToArray());
                txtPRAddPrefix.Text = prpf.AddPrefix;
                txtPRAddSuffix.Text = prpf.AddSuffix;
                // A DualLetterEndingToUpper with no value is shown checked, so an unset value
                // becomes true once OK writes the property rules back.
                chkCapitalizeEnding.Checked = prpf.DualLetterEndingToUpper.HasValue ? prpf.DualLetterEndingToUpper.Value : true;
                // The check box states the opposite of PreserveLeadingParentName, so the value is
                // negated here and negated again in GetPRNamePreference.
                chkRemoveLeadingEntityName.Checked = !prpf.PreserveLeadingParentName;
                SetRegExpUsage(ddlPRRegExp, prpf.RegExUsage);
                txtPRRegExp.Text = prpf.RegEx;
                txtPRRegExpReplacement.Text = prpf.RegExReplacement;


                NamePreference sppf = NamePreferences.ProcedurePrefs;

                chkSPProperCase.Checked = sppf.ProperCase;
                chkSPRemoveUnderscore.Checked = sppf.RemoveUnderscore;
                chkSPFullyQualifiedName.Checked = sppf.FullyQualifiedName;
                txtSPRemovePrefixes.Text = string.Join(",", sppf.RemovePrefixes.ToArray());
                txtSPRemoveSuffixes.Text = string.Join(",", sppf.RemoveSuffixes.ToArray());
                txtSPAddPrefix.Text = sppf.AddPrefix;
                txtSPAddSuffix.Text = sppf.AddSuffix;
                SetPluralization(ddlSPPluralization, sppf.Pluralization);
                SetRegExpUsage(ddlSPRegExp, sppf.RegExUsage);
                txtSPRegExp.Text = sppf.RegEx;
                txtSPRegExpReplacement.Text = sppf.RegExReplacement;

                // Setting this to true fires chkUseCustomNameTool_CheckedChanged, which opens the
                // tool selector when no tool name is stored and sets the static tool name in
                // NameTools.
                chkUseCustomNameTool.Checked = NamePreferences.UseExternalNameTool;
                EnableDisableCustomNameToolControls();


                // Sample lists are filled only after every rule control holds its stored value,
                // since the loaders read the fully-qualified boxes and the name-base radio button.
                LoadSampleData();
                UIFont.SetUIFont(this);
            }
            finally
            {
                // Cleared in finally so a failure while filling controls cannot leave previews
                // muted for the rest of the dialog's life.
                _inLoad = false;
            }

            // Runs once, after the flag drops, to fill the four preview boxes. The property
            // preview reads the entity type preview text, so UpdatePreviewET must run before
            // UpdatePreviewPR.
            UpdatePreviewES();
            UpdatePreviewET();
            UpdatePreviewPR();
            UpdatePreviewSP();
        }

        /// <summary>
        /// Reloads all four sample lists, muting previews during the reload and then restoring the
        /// caller's flag rather than clearing it, so a call from inside Load keeps Load's muting in
        /// force.
        /// </summary>
        private void LoadSampleData()
        {
            bool orgInLoad = _inLoad;
            try
            {
                _inLoad = true;
                // Entity types load before properties because LoadProperties filters by the entity
                // type currently shown in ddlEntityTypeNames.
                LoadEntitySets();
                LoadEntityTypes();
                LoadProperties();
                LoadStoredProcs();
            }
            finally
            {
                _inLoad = orgInLoad;
            }

            // Previews run here only when the caller had them unmuted, as with the radio button
            // handlers; during Load they are left to the end of Load.
            if (!_inLoad)
            {
                UpdatePreviewES();
                UpdatePreviewET();
                UpdatePreviewPR();
                UpdatePreviewSP();
            }
        }

        /// <summary>
        /// The item order None, Instead of rules, Before rules, After rules must match
        /// GetRegExUsage and the regex list handlers, which all read the position rather than the
        /// text. Any usage not listed, such as NoRegex, selects None.
        /// </summary>
        private void SetRegExpUsage(ComboBox dropDownList, RegExUsage regExUsage)
        {
            dropDownList.Items.Clear();
            dropDownList.Items.Add("None");
            dropDownList.Items.Add("Instead of rules");
            dropDownList.Items.Add("Before rules");
            dropDownList.Items.Add("After rules");

            switch (regExUsage)
            {
                case RegExUsage.InsteadOfRules:
                    dropDownList.SelectedIndex = 1;
                    break;
                case RegExUsage.BeforeRules:
                    dropDownList.SelectedIndex = 2;
                    break;
                case RegExUsage.AfterRules:
                    dropDownList.SelectedIndex = 3;
                    break;
                default:
                    dropDownList.SelectedIndex = 0;
                    break;
            }
        }

        /// <summary>
        /// Index 0 is None, 1 Pluralize, 2 Singularize, matching GetPluralization; Unknown and None
        /// both land on index 0, so Unknown is read back as None.
        /// </summary>
        private void SetPluralization(ComboBox dropDownList, PluralizationType pluralization)
        {
            dropDownList.Items.Clear();
            dropDownList.Items.Add("None");
            dropDownList.Items.Add("Pluralize");
            dropDownList.Items.Add("Singularize");

            if (pluralization == PluralizationType.Pluralize)
                dropDownList.SelectedIndex = 1;
            else if(pluralization == PluralizationType.Singularize)
                dropDownList.SelectedIndex = 2;
            else
                dropDownList.SelectedIndex = 0;
        }

        /// <summary>
        /// Reads the position back into a PluralizationType; index 0 and no selection (-1) both
        /// give None, so the Unknown start value is never returned.
        /// </summary>
        private PluralizationType GetPluralization(ComboBox dropDownList)
        {
            PluralizationType value = PluralizationType.Unknown;

            switch (dropDownList.SelectedIndex)
            {
                case 1:
                    value = PluralizationType.Pluralize;
                    break;
                case 2:
                    value = PluralizationType.Singularize;
                    break;
                default:
                    value = PluralizationType.None;
                    break;
            }

            return value;
        }

        /// <summary>
        /// After the selector closes, the enable state is refreshed so the settings button's
        /// visibility follows the newly chosen tool.
        /// </summary>
        private void btnChooseCustomNameTool_Click(object sender, EventArgs e)
        {
            SelectCustomNameTool();
            EnableDisableCustomNameToolControls();
        }

        private void btnCustomNameToolSettings_Click(object sender, EventArgs e)
        {
            ShowCustomNameToolSettings();
        }

        /// <summary>
        /// Runs when OK is clicked; the button's DialogResult then closes the dialog with OK. Each
        /// rule object is rebuilt from the controls and stored, and the save and external-tool
        /// flags are copied as they stand.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Only the current-name radio button is tested; in every other state the base is
            // DBObject.
            NamePreferences.NameBase = rdoCurrentName.Checked ? NameBaseEnum.CurrentName : NameBaseEnum.DBObject;

            NamePreferences.EntitySetPrefs = GetESNamePreference();

            NamePreferences.EntityTypePrefs = GetETNamePreference();

            NamePreferences.PropertyPrefs = GetPRNamePreference();

            NamePreferences.ProcedurePrefs = GetSPNamePreference();

            NamePreferences.SavePreferences = chkSavePreferences.Checked;

            NamePreferences.UseExternalNameTool = chkUseCustomNameTool.Checked;
        }

        /// <summary>
        /// Each rule control on the ES tab refreshes only the ES preview; the ET, PR and SP
        /// handlers below follow the same pattern for their own tabs.
        /// </summary>
        private void chkESProperCase_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePreviewES();
        }

        private void chkESRemoveUnderscore_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePreviewES();
        }

        private void txtESRemovePrefixes_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewES();
        }

        private void txtESRemoveSuffixes_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewES();
        }

        private void txtESAddPrefix_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewES();
        }

        private void txtESAddSuffix_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewES();
        }

        private void ddlEntitySetNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdatePreviewES();
        }

        private void chkETProperCase_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePreviewET();
        }

        private void chkETRemoveUnderscore_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePreviewET();
        }

        private void txtETRemovePrefixes_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewET();
        }

        private void txtETRemoveSuffixes_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewET();
        }

        private void txtETAddPrefix_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewET();
        }

        private void txtETAddSuffix_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewET();
        }

        /// <summary>
        /// The property samples belong to the selected entity type, so they are reloaded before the
        /// type preview is refreshed; reloading resets the property selection to the first item.
        /// </summary>
        private void ddlEntityTypeNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadProperties();
            UpdatePreviewET();
        }

        private void chkPRProperCase_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePreviewPR();
        }

        private void chkPRRemoveUnderscore_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePreviewPR();
        }

        private void txtPRRemovePrefixes_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewPR();
        }

        private void txtPRRemoveSuffixes_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewPR();
        }

        private void txtPRAddPrefix_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewPR();
        }

        private void txtPRAddSuffix_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewPR();
        }

        private void ddlEntityMemberNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdatePreviewPR();
        }

        /// <summary>
        /// Shows the rule result for the selected sample. SelectedValue is the Key of the bound
        /// pair, the name the rules work on, while the list displays its Value. With nothing
        /// selected the preview is cleared.
        /// </summary>
        private void UpdatePreviewES()
        {
            if (_inLoad)
                return;

            txtESName.Text = ddlEntitySetNames.SelectedIndex >= 0 ? NameTools.MemberName((string)ddlEntitySetNames.SelectedValue, GetESNamePreference(), BrinoTia.NameContextEnum.ESName) : string.Empty;
        }

        private void UpdatePreviewET()
        {
            if (_inLoad)
                return;

            txtETName.Text = ddlEntityTypeNames.SelectedIndex >= 0 ? NameTools.MemberName((string)ddlEntityTypeNames.SelectedValue, GetETNamePreference(), BrinoTia.NameContextEnum.ETName) : string.Empty;
        }

        private void UpdatePreviewPR()
        {
            if (_inLoad)
                return;

            // Unlike the other previews, this passes the current entity type preview text as an
            // extra argument, so a property preview depends on what txtETName shows at that
            // moment.
            txtPRName.Text = ddlEntityMemberNames.SelectedIndex >= 0 ? NameTools.MemberName((string)ddlEntityMemberNames.SelectedValue, GetPRNamePreference(), txtETName.Text, BrinoTia.NameContextEnum.PRName) : string.Empty;
        }

        private void UpdatePreviewSP()
        {
            if (_inLoad)
                return;

            txtSPName.Text = ddlStoredProcedureNames.SelectedIndex >= 0 ? NameTools.MemberName((string)ddlStoredProcedureNames.SelectedValue, GetSPNamePreference(), BrinoTia.NameContextEnum.SPName) : string.Empty;
        }

        /// <summary>
        /// Copies the stored-procedure controls into a NamePreference. When NamePreferences already
        /// holds a ProcedurePrefs object, that same object is filled and returned, so every preview
        /// writes the current control values into the held preferences; a new object is made only
        /// when none exists. DualLetterEndingToUpper is always false for this kind of name.
        /// </summary>
        private NamePreference GetSPNamePreference()
        {
            NamePreference pref = null;

            if (this.NamePreferences != null && this.NamePreferences.ProcedurePrefs != null)
                pref = this.NamePreferences.ProcedurePrefs;
            else
                pref = new NamePreference();

            pref.AddPrefix = txtSPAddPrefix.Text;
            pref.AddSuffix = txtSPAddSuffix.Text;
            // Comma split with no trimming: tbl, vw gives the entries tbl and a space-led vw, and
            // an empty box gives one empty entry.
            pref.RemovePrefixes = txtSPRemovePrefixes.Text.Split(",".ToCharArray()).ToList();
            pref.RemoveSuffixes = txtSPRemoveSuffixes.Text.Split(",".ToCharArray()).ToList();
            pref.ProperCase = chkSPProperCase.Checked;
            pref.RemoveUnderscore = chkSPRemoveUnderscore.Checked;
            pref.FullyQualifiedName = chkSPFullyQualifiedName.Checked;
            pref.Pluralization = GetPluralization(ddlSPPluralization);
            pref.DualLetterEndingToUpper = false;
            pref.RegExUsage = GetRegExUsage(ddlSPRegExp);
            pref.RegEx = txtSPRegExp.Text;
            pref.RegExReplacement = txtSPRegExpReplacement.Text;
            return pref;
        }

        /// <summary>
        /// Same scheme as GetSPNamePreference, filling the held EntitySetPrefs object when there is
        /// one.
        /// </summary>
        private NamePreference GetESNamePreference()
        {
            NamePreference pref = null;

            if (this.NamePreferences != null && this.NamePreferences.EntitySetPrefs != null)
                pref = this.NamePreferences.EntitySetPrefs;
            else
                pref = new NamePreference();

            pref.AddPrefix = txtESAddPrefix.Text;
            pref.AddSuffix = txtESAddSuffix.Text;
            pref.RemovePrefixes = txtESRemovePrefixes.Text.Split(",".ToCharArray()).ToList();
            pref.RemoveSuffixes = txtESRemoveSuffixes.Text.Split(",".ToCharArray()).ToList();
            pref.ProperCase = chkESProperCase.Checked;
            pref.RemoveUnderscore = chkESRemoveUnderscore.Checked;
            pref.FullyQualifiedName = chkESFullyQualifiedName.Checked;
            pref.Pluralization = GetPluralization(ddlESPluralization);
            pref.DualLetterEndingToUpper = false;
            pref.RegExUsage = GetRegExUsage(ddlESRegExp);
            pref.RegEx = txtESRegExp.Text;
            pref.RegExReplacement = txtESRegExpReplacement.Text;
            return pref;
        }

        /// <summary>
        /// Same scheme again, for the held EntityTypePrefs object.
        /// </summary>
        private NamePreference GetETNamePreference()
        {
            NamePreference pref = null;

            if (this.NamePreferences != null && this.NamePreferences.EntityTypePrefs != null)
                pref = this.NamePreferences.EntityTypePrefs;
            else
                pref = new NamePreference();

            pref.AddPrefix = txtETAddPrefix.Text;
            pref.AddSuffix = txtETAddSuffix.Text;
            pref.RemovePrefixes = txtETRemovePrefixes.Text.Split(",".ToCharArray()).ToList();
            pref.RemoveSuffixes = txtETRemoveSuffixes.Text.Split(",".ToCharArray()).ToList();
            pref.ProperCase = chkETProperCase.Checked;
            pref.RemoveUnderscore = chkETRemoveUnderscore.Checked;
            pref.FullyQualifiedName = chkETFullyQualifiedName.Checked;
            pref.Pluralization = GetPluralization(ddlETPluralization);
            pref.DualLetterEndingToUpper = false;
            pref.RegExUsage = GetRegExUsage(ddlETRegExp);
            pref.RegEx = txtETRegExp.Text;
            pref.RegExReplacement = txtETRegExpReplacement.Text;
            return pref;
        }

        /// <summary>
        /// Fills PropertyPrefs the same way. Pluralization is always None for properties, and
        /// FullyQualifiedName is not touched, so it keeps whatever value the held object had.
        /// </summary>
        private NamePreference GetPRNamePreference()
        {
            NamePreference pref = null;

            if (this.NamePreferences != null && this.NamePreferences.PropertyPrefs != null)
                pref = this.NamePreferences.PropertyPrefs;
            else
                pref = new NamePreference();

            pref.AddPrefix = txtPRAddPrefix.Text;
            pref.AddSuffix = txtPRAddSuffix.Text;
            pref.RemovePrefixes = txtPRRemovePrefixes.Text.Split(",".ToCharArray()).ToList();
            pref.RemoveSuffixes = txtPRRemoveSuffixes.Text.Split(",".ToCharArray()).ToList();
            pref.ProperCase = chkPRProperCase.Checked;
            pref.RemoveUnderscore = chkPRRemoveUnderscore.Checked;
            pref.Pluralization = PluralizationType.None;
            pref.DualLetterEndingToUpper = chkCapitalizeEnding.Checked;
            pref.PreserveLeadingParentName = !chkRemoveLeadingEntityName.Checked;
            pref.RegExUsage = GetRegExUsage(ddlPRRegExp);
            pref.RegEx = txtPRRegExp.Text;
            pref.RegExReplacement = txtPRRegExpReplacement.Text;
            return pref;
        }

        /// <summary>
        /// Inverse of SetRegExpUsage; index 0, -1 or anything above 3 means NoRegex.
        /// </summary>
        private RegExUsage GetRegExUsage(ComboBox ddlRegExpDropdown)
        {
            switch (ddlRegExpDropdown.SelectedIndex)
            {
                case 1:
                    return RegExUsage.InsteadOfRules;
                    
                case 2:
                    return RegExUsage.BeforeRules;
                    
                case 3:
                    return RegExUsage.AfterRules;
                    
                default:
                    return RegExUsage.NoRegex;
            }
        }

        /// <summary>
        /// Fills the entity-set sample list with pairs whose Key is the name fed to the rules and
        /// whose Value is the name shown. In database-name mode the key is the underlying table
        /// name run through NameTools.PrettifyTableName, fully qualified if that box is checked;
        /// otherwise it is the conceptual name. The SortedList orders entries by key with the
        /// default string comparer.
        /// </summary>
        private void LoadEntitySets()
        {
            bool fullyQualified = chkESFullyQualifiedName.Checked;
            bool pretty = !rdoCurrentName.Checked;
            SortedList<string, KeyValuePair<string, string>> dataSource = new SortedList<string, KeyValuePair<string, string>>();
            if (EDMXFile != null)
            {
                // EDMX path: EntitySet elements of the conceptual model's container.
                // NameSpaceManager must map the edmx and edm prefixes, or the XPath query throws.
                foreach (XmlElement element in EDMXFile.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:EntitySet", NameSpaceManager))
                {
                    string name = element.GetAttribute("Name");
                    // In current-name mode neither the fully-qualified flag nor the table name is
                    // used.
                    string key = pretty ? NameTools.PrettifyTableName(EDMXUtils.GetUnderlyingTableName(element, fullyQualified, NameSpaceManager), fullyQualified) : name;
                    string value = name;
                    
                    // A key that is already present keeps its first entry; SortedList.Add would
                    // throw on the duplicate.
                    if(!dataSource.ContainsKey(key))
                        dataSource.Add(key, new KeyValuePair<string, string>(key, value));
                }
            }
            else if(DBMLFile != null)
            {
                // DBML path: each Table's Member attribute is the shown value, and the table Name
                // supplies the key in database-name mode.
                foreach (XmlElement element in DBMLFile.DocumentElement.SelectNodes("dbml:Table", NameSpaceManager))
                {
                    string member = element.GetAttribute("Member");
                    string name = element.GetAttribute("Name");

                    string key = !pretty? (member ?? name) : NameTools.PrettifyTableName(name, fullyQualified);
                    string value = member;
                    if (!dataSource.ContainsKey(key))
                        dataSource.Add(key, new KeyValuePair<string, string>(key, value));                    
                }
            }

            // Binding a new list replaces the items; the first sample is then selected whenever
            // there is one.
            ddlEntitySetNames.DisplayMember = "Value";
            ddlEntitySetNames.ValueMember = "Key";
            ddlEntitySetNames.DataSource = dataSource.Values.ToList();

            if (ddlEntitySetNames.Items.Count > 0)
                ddlEntitySetNames.SelectedIndex = 0;
        }

        /// <summary>
        /// Same scheme as LoadEntitySets for entity types. For DBML the shown value is the Name of
        /// the table's dbml:Type child, which is also the text LoadProperties later filters on.
        /// </summary>
        private void LoadEntityTypes()
        {
            bool fullyQualified = chkETFullyQualifiedName.Checked;
            bool pretty = !rdoCurrentName.Checked;
            SortedList<string, KeyValuePair<string, string>> dataSource = new SortedList<string, KeyValuePair<string, string>>();
            if (EDMXFile != null)
            {
                foreach (XmlElement element in EDMXFile.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityType", NameSpaceManager))
                {
                    string name = element.GetAttribute("Name");
                    string key = pretty ? NameTools.PrettifyTableName(EDMXUtils.GetUnderlyingTableName(element, fullyQualified, NameSpaceManager), fullyQualified) : name;
                    string value = name;

                    if (!dataSource.ContainsKey(key))
                        dataSource.Add(key, new KeyValuePair<string, string>(key, value));
                }
            }
            else if (DBMLFile != null)
            {
                foreach (XmlElement element in DBMLFile.DocumentElement.SelectNodes("dbml:Table", NameSpaceManager))
                {
                    string name = element.GetAttribute("Name");
                    string type = ((XmlElement)element.SelectSingleNode("dbml:Type", NameSpaceManager)).GetAttribute("Name");

                    string key = !pretty? (type ?? name) : NameTools.PrettifyTableName(name, fullyQualified);
                    string value = type;
                    if (!dataSource.ContainsKey(key))
                        dataSource.Add(key, new KeyValuePair<string, string>(key, value));
                }
            }

            ddlEntityTypeNames.ValueMember = "Key";
            ddlEntityTypeNames.DisplayMember = "Value";
            ddlEntityTypeNames.DataSource = dataSource.Values.ToList();

            if (ddlEntityTypeNames.Items.Count > 0)
                ddlEntityTypeNames.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills the property sample list for the entity type currently shown in
        /// ddlEntityTypeNames, in document order. A plain list is used, so duplicate keys are kept,
        /// unlike the sorted lists of the other loaders.
        /// </summary>
        private void LoadProperties()
        {
            bool pretty = !rdoCurrentName.Checked;
            List<KeyValuePair<string, string>> dataSource = new List<KeyValuePair<string, string>>();
            
            if (EDMXFile != null)
            {
                // The type's shown text goes into the XPath through XPathLiteral, so quotes in a
                // name cannot end the string literal early.
                foreach (XmlElement element in EDMXFile.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityType[@Name=" + XPathLiteral(ddlEntityTypeNames.Text) + "]/edm:Property", NameSpaceManager))
                {
                    string name = element.GetAttribute("Name");
                    // In database-name mode the key is the mapped column name from EDMXUtils;
                    // otherwise it is the conceptual property name, which is always the shown
                    // value.
                    string key = pretty ? EDMXUtils.GetUnderlyingColumnName(element, NameSpaceManager) : name;
                    dataSource.Add(new KeyValuePair<string, string>(key, name));
                }
            }
            else if (DBMLFile != null)
            {
                // DBML columns are matched through their parent Type's Name. The pair built below
                // has the rule input as Key and the member name as Value.
                foreach (XmlNode node in DBMLFile.DocumentElement.SelectNodes("dbml:Table/dbml:Type[@Name=" + XPathLiteral(ddlEntityTypeNames.Text) + "]/dbml:Column", NameSpaceManager))
                {
                    XmlElement e = (XmlElement)node;
                    string name = null;
                    // The shown value is Member, or Name when Member is empty. Worked case: Member
                    // FirstName with Name first_name shows FirstName, and the rule input is the
                    // prettified first_name in database-name mode, otherwise FirstName.
                    string key = e.GetAttribute("Member");
                    if (string.IsNullOrEmpty(key))
                        key = e.GetAttribute("Name");
                    if (pretty)
                    {
                        name = NameTools.PrettifyTableName(e.GetAttribute("Name"), false);
                    }
                    else
                    {
                        name = key;
                        if (string.IsNullOrEmpty(name))
                        {
                            name = NameTools.PrettifyTableName(e.GetAttribute("Name"), false);
                        }
                    }
                    dataSource.Add(new KeyValuePair<string,string>(name, key));
                }
            }

            ddlEntityMemberNames.DisplayMember = "Value";
            ddlEntityMemberNames.ValueMember = "Key";
            ddlEntityMemberNames.DataSource = dataSource;

            if(ddlEntityMemberNames.Items.Count > 0)
                ddlEntityMemberNames.SelectedIndex = 0;
        }

        /// <summary>
        /// Turns any string into an XPath 1.0 string expression, which has no escape character.
        /// Text without apostrophes goes in single quotes, text without double quotes goes in
        /// double quotes, and text holding both is split at each apostrophe into a concat call: for
        /// a'b"c the result is concat('a',"'",'b"c'). Null is treated as empty and gives ''.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null)
                value = string.Empty;
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Fills the procedure sample list. For EDMX each FunctionImport Name is both key and shown
        /// value. For DBML the sorted list is indexed by the function's Name attribute, but the
        /// bound pair holds the rule input (the prettified Name in database-name mode, otherwise
        /// Method) as Key and Method as the shown value.
        /// </summary>
        private void LoadStoredProcs()
        {
            SortedList<string, KeyValuePair<string, string>> dataSource = new SortedList<string, KeyValuePair<string, string>>();
            if (EDMXFile != null)
            {
                foreach (XmlAttribute nameAttr in EDMXFile.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:FunctionImport/@Name", NameSpaceManager))
                {
                    if(!dataSource.ContainsKey(nameAttr.Value))
                        dataSource.Add(nameAttr.Value, new KeyValuePair<string, string>(nameAttr.Value, nameAttr.Value));
                }
                
            }
            else if (DBMLFile != null)
            {
                // The fully-qualified box and the name base are read only on the DBML path.
                bool fullyQualified = chkSPFullyQualifiedName.Checked;
                bool pretty = !rdoCurrentName.Checked;
                foreach (XmlElement element in DBMLFile.DocumentElement.SelectNodes("dbml:Function", NameSpaceManager))
                {
                    string method = element.GetAttribute("Method");
                    string name = element.GetAttribute("Name");

                    string key = pretty ? NameTools.PrettifyTableName(name, fullyQualified) : method;
                    string value = method;
                    // Duplicates are judged by Name, not by the bound Key, so two functions with
                    // different Names but the same prettified Key both appear.
                    if (!dataSource.ContainsKey(name))
                        dataSource.Add(name, new KeyValuePair<string, string>(key, value));
                }
                
            }

            ddlStoredProcedureNames.ValueMember = "Key";
            ddlStoredProcedureNames.DisplayMember = "Value";
            ddlStoredProcedureNames.DataSource = dataSource.Values.ToList();

            if(ddlStoredProcedureNames.Items.Count > 0)
                ddlStoredProcedureNames.SelectedIndex = 0;
        }

        private void ddlStoredProcedureNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdatePreviewSP();
        }

        /// <summary>
        /// The sample boxes keep the default editable style, so their text can change; the preview
        /// still works from SelectedValue, not from typed text.
        /// </summary>
        private void ddlStoredProcedureNames_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewSP();
        }

        private void ddlEntityTypeNames_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewET();
        }

        private void ddlEntityMemberNames_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewPR();
        }

        private void ddlEntitySetNames_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewES();
        }

        private void ddlESPluralization_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdatePreviewES();
        }

        private void ddlETPluralization_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdatePreviewET();
        }

        private void chkCapitalizeEnding_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePreviewPR();
        }

        /// <summary>
        /// Index 1 disables the ordinary rule controls and enables the pattern and replacement
        /// boxes; 2 and 3 enable both groups; anything else enables only the rules. The
        /// fully-qualified box is left alone. The ET and PR handlers below do the same for their
        /// own tabs.
        /// </summary>
        private void ddlESRegExp_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool enabled = true;
            bool regexEnabled = false;

            switch (ddlESRegExp.SelectedIndex)
            {
                case 1: // regex only
                    enabled = false;
                    regexEnabled = true;
                    break;

                case 2: // regex before rules
                case 3: // regex after rules
                    enabled = true;
                    regexEnabled = true;
                    break;

                default: // none
                    enabled = true;
                    regexEnabled = false;
                    break;
            }

            chkESProperCase.Enabled = enabled;
            chkESRemoveUnderscore.Enabled = enabled;
            lblESRemovePrefix.Enabled = enabled;
            txtESRemovePrefixes.Enabled = enabled;
            lblESRemoveSuffix.Enabled = enabled;
            txtESRemoveSuffixes.Enabled = enabled;
            lblESAddPrefix.Enabled = enabled;
            txtESAddPrefix.Enabled = enabled;
            lblESAddSuffix.Enabled = enabled;
            txtESAddSuffix.Enabled = enabled;
            ddlESPluralization.Enabled = enabled;

            lblESMatch.Enabled = regexEnabled;
            txtESRegExp.Enabled = regexEnabled;
            lblESRegExpReplacement.Enabled = regexEnabled;
            txtESRegExpReplacement.Enabled = regexEnabled;

            UpdatePreviewES();
        }

        private void ddlETRegExp_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool enabled = true;
            bool regexEnabled = false;

            switch (ddlETRegExp.SelectedIndex)
            {
                case 1: // regex only
                    enabled = false;
                    regexEnabled = true;
                    break;

                case 2: // regex before rules
                case 3: // regex after rules
                    enabled = true;
                    regexEnabled = true;
                    break;

                default: // none
                    enabled = true;
                    regexEnabled = false;
                    break;
            }

            chkETProperCase.Enabled = enabled;
            chkETRemoveUnderscore.Enabled = enabled;
            lblETRemovePrefix.Enabled = enabled;
            txtETRemovePrefixes.Enabled = enabled;
            lblETRemoveSuffix.Enabled = enabled;
            txtETRemoveSuffixes.Enabled = enabled;
            lblETAddPrefix.Enabled = enabled;
            txtETAddPrefix.Enabled = enabled;
            lblETAddSuffix.Enabled = enabled;
            txtETAddSuffix.Enabled = enabled;
            ddlETPluralization.Enabled = enabled;

            lblETMatch.Enabled = regexEnabled;
            txtETRegExp.Enabled = regexEnabled;
            lblETRegExpReplacement.Enabled = regexEnabled;
            txtETRegExpReplacement.Enabled = regexEnabled;

            UpdatePreviewET();
        }

        private void ddlPRRegExp_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool enabled = true;
            bool regexEnabled = false;

            switch (ddlPRRegExp.SelectedIndex)
            {
                case 1: // regex only
                    enabled = false;
                    regexEnabled = true;
                    break;

                case 2: // regex before rules
                case 3: // regex after rules
                    enabled = true;
                    regexEnabled = true;
                    break;

                default: // none
                    enabled = true;
                    regexEnabled = false;
                    break;
            }

            chkPRProperCase.Enabled = enabled;
            chkPRRemoveUnderscore.Enabled = enabled;
            lblPRRemovePrefix.Enabled = enabled;
            txtPRRemovePrefixes.Enabled = enabled;
            lblPRRemoveSuffix.Enabled = enabled;
            txtPRRemoveSuffixes.Enabled = enabled;
            lblPRAddPrefix.Enabled = enabled;
            txtPRAddPrefix.Enabled = enabled;
            lblPRAddSuffix.Enabled = enabled;
            txtPRAddSuffix.Enabled = enabled;
            // On the property tab the capitalize-ending box belongs to the ordinary rules and is
            // switched with them; the remove-leading-entity-name box stays enabled.
            chkCapitalizeEnding.Enabled = enabled;

            lblPRMatch.Enabled = regexEnabled;
            txtPRRegExp.Enabled = regexEnabled;
            lblPRRegExpReplacement.Enabled = regexEnabled;
            txtPRRegExpReplacement.Enabled = regexEnabled;

            UpdatePreviewPR();
        }

        private void txtESRegExp_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewES();
        }

        private void txtESRegExpReplacement_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewES();
        }

        private void txtETRegExp_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewET();
        }

        private void txtETRegExpReplacement_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewET();
        }

        private void txtPRRegExp_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewPR();
        }

        private void txtPRRegExpReplacement_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewPR();
        }

        private void chkRemoveLeadingEntityName_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePreviewPR();
        }

        private void chkSPProperCase_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePreviewSP();
        }

        private void chkSPRemoveUnderscore_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePreviewSP();
        }

        private void txtSPRemovePrefixes_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewSP();
        }

        private void txtSPRemoveSuffixes_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewSP();
        }

        private void txtSPAddPrefix_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewSP();
        }

        private void txtSPAddSuffix_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewSP();
        }

        private void ddlSPPluralization_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdatePreviewSP();
        }

        /// <summary>
        /// The SP regex list only refreshes the preview; it does not switch the SP rule controls on
        /// or off as the other three regex lists do.
        /// </summary>
        private void ddlSPRegExp_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdatePreviewSP();
        }

        private void txtSPRegExp_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewSP();
        }

        private void txtSPRegExpReplacement_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewSP();
        }

        /// <summary>
        /// Fully qualified names are used only in database-name mode, so the three boxes are
        /// cleared and locked. Clearing a box fires its handler, which reloads that one list;
        /// LoadSampleData then reloads all four and refreshes the previews. CheckedChanged fires on
        /// both checking and unchecking, so this also runs when the other radio button takes over.
        /// </summary>
        private void rdoCurrentName_CheckedChanged(object sender, EventArgs e)
        {
            chkESFullyQualifiedName.Checked = false;
            chkETFullyQualifiedName.Checked = false;
            chkSPFullyQualifiedName.Checked = false;
            chkESFullyQualifiedName.Enabled = false;
            chkETFullyQualifiedName.Enabled = false;
            chkSPFullyQualifiedName.Enabled = false;

            LoadSampleData(); 
        }

        /// <summary>
        /// Re-enables the three boxes without checking them, so fully qualified names stay off
        /// until they are chosen again.
        /// </summary>
        private void rdoDBName_CheckedChanged(object sender, EventArgs e)
        {
            chkESFullyQualifiedName.Enabled = true;
            chkETFullyQualifiedName.Enabled = true;
            chkSPFullyQualifiedName.Enabled = true;

            LoadSampleData(); 
        }

        /// <summary>
        /// Only the matching sample list depends on this box, so only that list is reloaded.
        /// </summary>
        private void chkESFullyQualifiedName_CheckedChanged(object sender, EventArgs e)
        {
            LoadEntitySets();
        }

        private void chkETFullyQualifiedName_CheckedChanged(object sender, EventArgs e)
        {
            LoadEntityTypes();
        }

        private void chkSPFullyQualifiedName_CheckedChanged(object sender, EventArgs e)
        {
            LoadStoredProcs();
        }

        /// <summary>
        /// When turned on with no stored tool name, the selector opens first. The chosen name, or
        /// the stored one, is then put in the static NameTools.ExternalNameToolName, and turning
        /// the box off clears that static name. NamePreferences.UseExternalNameTool itself changes
        /// only on OK.
        /// </summary>
        private void chkUseCustomNameTool_CheckedChanged(object sender, EventArgs e)
        {
            EnableDisableCustomNameToolControls();

            if (chkUseCustomNameTool.Checked)
            {
                if (string.IsNullOrEmpty(NamePreferences.ExternalNameTool))
                {
                    SelectCustomNameTool();
                }
                NameTools.ExternalNameToolName = NamePreferences.ExternalNameTool;
            }
            else
            {
                NameTools.ExternalNameToolName = null;
            }
        }

        /// <summary>
        /// The choose button is enabled only while the box is checked; the settings button is shown
        /// only when, in addition, the chosen tool can be created and reports a settings dialog.
        /// </summary>
        private void EnableDisableCustomNameToolControls()
        {
            bool customNameToolSelected = chkUseCustomNameTool.Checked;

            btnChooseCustomNameTool.Enabled = customNameToolSelected;
            btnCustomNameToolSettings.Visible = customNameToolSelected && CustomNameToolHasSettingsDialog();
        }

        /// <summary>
        /// Loads the tool type by its stored name with Type.GetType, throwing on a missing type and
        /// ignoring case, and creates an instance. Any failure, including a type that is not an
        /// EntityNameTool, is swallowed and read as no settings dialog. An empty name returns false
        /// without loading anything.
        /// </summary>
        private bool CustomNameToolHasSettingsDialog()
        {
            if (!string.IsNullOrEmpty(NamePreferences.ExternalNameTool))
            {
                BrinoTia.EntityNameTool nameTool = null;

                try
                {
                    nameTool = (BrinoTia.EntityNameTool)Activator.CreateInstance(Type.GetType(NamePreferences.ExternalNameTool, true, true));
                }
                catch { }

                return nameTool != null && nameTool.HasSettingsDialog();
            }

            return false;
        }

        /// <summary>
        /// Opens the selector seeded with the current tool name. Only OK writes the choice, both
        /// into NamePreferences.ExternalNameTool and into the static
        /// NameTools.ExternalNameToolName, so a cancelled selection leaves both unchanged.
        /// </summary>
        private void SelectCustomNameTool()
        {
            CustomNameToolSelector dlg = new CustomNameToolSelector();
            dlg.ExternalNameTool = NamePreferences.ExternalNameTool;
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                NamePreferences.ExternalNameTool = dlg.ExternalNameTool;
                NameTools.ExternalNameToolName = dlg.ExternalNameTool;
            }
        }

        /// <summary>
        /// Creates the tool the same way as CustomNameToolHasSettingsDialog, but reports failures
        /// in message boxes titled with AddinSettings.Settings.AppName. The two steps have separate
        /// try blocks. When creation fails, its message is shown and the second block does nothing
        /// because the tool is null. Errors from the tool's own dialog get a second message naming
        /// the exception type.
        /// </summary>
        private void ShowCustomNameToolSettings()
        {
            BrinoTia.EntityNameTool nameTool = null;

            try
            {
                nameTool = (BrinoTia.EntityNameTool)Activator.CreateInstance(Type.GetType(NamePreferences.ExternalNameTool, true, true));
            }
            catch (Exception exc)
            {
                MessageBox.Show(
                    "Couldn't create an instance of the external name tool " + NamePreferences.ExternalNameTool + "\r\n" + exc.Message,
                    AddinSettings.Settings.AppName);
            }

            try
            {
                if (nameTool != null && nameTool.HasSettingsDialog())
                {
                    nameTool.ShowSettingsDialog();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(
                    "Couldn't display the external name tool " + NamePreferences.ExternalNameTool + "'s settings dialog.\r\n" + exc.GetType().FullName + ": " + exc.Message,
                    AddinSettings.Settings.AppName);
            }
        }

        #endregion

        #region Form layout

        private IContainer components = null;

        /// <summary>
        /// Control fields are grouped by the preferences they edit: ES fields edit EntitySetPrefs,
        /// ET fields EntityTypePrefs, PR fields PropertyPrefs and SP fields ProcedurePrefs, as Load
        /// and the Get methods pair them.
        /// </summary>
        private TextBox txtESRemovePrefixes;
        private Label lblESRemovePrefix;
        private CheckBox chkESRemoveUnderscore;
        private CheckBox chkESProperCase;
        private TextBox txtESAddSuffix;
        private Label lblESAddSuffix;
        private TextBox txtESAddPrefix;
        private Label lblESAddPrefix;
        private TextBox txtESRemoveSuffixes;
        private Label lblESRemoveSuffix;
        private TextBox txtETAddSuffix;
        private Label lblETAddSuffix;
        private TextBox txtETAddPrefix;
        private Label lblETAddPrefix;
        private TextBox txtETRemoveSuffixes;
        private Label lblETRemoveSuffix;
        private TextBox txtETRemovePrefixes;
        private Label lblETRemovePrefix;
        private CheckBox chkETRemoveUnderscore;
        private CheckBox chkETProperCase;
        private TextBox txtPRAddSuffix;
        private Label lblPRAddSuffix;
        private TextBox txtPRAddPrefix;
        private Label lblPRAddPrefix;
        private TextBox txtPRRemoveSuffixes;
        private Label lblPRRemoveSuffix;
        private TextBox txtPRRemovePrefixes;
        private Label lblPRRemovePrefix;
        private CheckBox chkPRRemoveUnderscore;
        private CheckBox chkPRProperCase;
        private TextBox txtSPAddSuffix;
        private Label lblSPAddSuffix;
        private TextBox txtSPAddPrefix;
        private Label lblSPAddPrefix;
        private TextBox txtSPRemoveSuffixes;
        private Label lblSPRemoveSuffix;
        private TextBox txtSPRemovePrefixes;
        private Label lblSPRemovePrefix;
        private CheckBox chkSPRemoveUnderscore;
        private CheckBox chkSPProperCase;
        private CheckBox chkSavePreferences;
        private Button btnCancel;
        private Button btnOK;
        private ComboBox ddlESPluralization;
        private Label lblESPluralization;
        private ComboBox ddlETPluralization;
        private Label lblETPluralization;
        private ComboBox ddlSPPluralization;
        private Label lblSPPluralization;
        private Label lblVersionNumber;
        private CheckBox chkCapitalizeEnding;
        private Label lblESRegExpReplacement;
        private Label lblESMatch;
        private TextBox txtESRegExpReplacement;
        private TextBox txtESRegExp;
        private Label lblESRegExp;
        private ComboBox ddlESRegExp;
        private Label lblETRegExpReplacement;
        private Label lblETMatch;
        private TextBox txtETRegExpReplacement;
        private TextBox txtETRegExp;
        private Label lblETRegExp;
        private ComboBox ddlETRegExp;
        private Label lblPRRegExpReplacement;
        private Label lblPRMatch;
        private TextBox txtPRRegExpReplacement;
        private TextBox txtPRRegExp;
        private Label lblPRRegExp;
        private ComboBox ddlPRRegExp;
        private Label lblSPRegExpReplacement;
        private Label lblSPMatch;
        private TextBox txtSPRegExpReplacement;
        private TextBox txtSPRegExp;
        private Label lblSPRegExp;
        private ComboBox ddlSPRegExp;
        private CheckBox chkRemoveLeadingEntityName;
        private TabControl tabNameRules;
        private TabPage tabEntitySet;
        private TabPage tabEntityType;
        private TabPage tabScalarProperty;
        private TabPage tabStoredProc;
        private GroupBox gbPreview;
        private Label lblBecomes;
        private Label lblExample;
        private TextBox txtSPName;
        private TextBox txtPRName;
        private TextBox txtESName;
        private TextBox txtETName;
        private ComboBox ddlStoredProcedureNames;
        private ComboBox ddlEntityMemberNames;
        private ComboBox ddlEntityTypeNames;
        private ComboBox ddlEntitySetNames;
        private Label lblProcedures;
        private Label lblProperties;
        private Label lblEntityTypes;
        private Label lblEntitySets;
        private CheckBox chkESFullyQualifiedName;
        private CheckBox chkETFullyQualifiedName;
        private Label lblBaseName;
        private RadioButton rdoCurrentName;
        private RadioButton rdoDBName;
        private CheckBox chkSPFullyQualifiedName;
        private CheckBox chkUseCustomNameTool;
        private Button btnChooseCustomNameTool;
        private Button btnCustomNameToolSettings;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the component container only on an explicit Dispose, when disposing is
            // true, not on the finalizer path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each control helper applies the resource entries stored under the control's name before
        /// setting the name itself, so a renamed control must keep matching resource keys.
        /// </summary>
        private static Label CreateLabel(ComponentResourceManager resources, string name)
        {
            Label label = new Label();
            resources.ApplyResources(label, name);
            label.Name = name;
            return label;
        }

        /// <summary>
        /// The TextChanged handler is attached after resources are applied. If it were attached
        /// earlier, text loaded from resources would run a handler while other controls may still
        /// be null.
        /// </summary>
        private static TextBox CreateTextBox(ComponentResourceManager resources, string name, EventHandler textChanged)
        {
            TextBox textBox = new TextBox();
            resources.ApplyResources(textBox, name);
            textBox.Name = name;
            textBox.TextChanged += textChanged;
            return textBox;
        }

        /// <summary>
        /// Preview boxes are read-only and skipped by Tab, since only the code writes to them.
        /// </summary>
        private static TextBox CreatePreviewTextBox(ComponentResourceManager resources, string name)
        {
            TextBox textBox = new TextBox();
            resources.ApplyResources(textBox, name);
            textBox.Name = name;
            textBox.ReadOnly = true;
            textBox.TabStop = false;
            return textBox;
        }

        /// <summary>
        /// Checked and CheckState are set before the handler is attached, so the initial state
        /// raises no event. A null handler leaves the box unwired, as for chkSavePreferences.
        /// </summary>
        private static CheckBox CreateCheckBox(ComponentResourceManager resources, string name, bool isChecked, EventHandler checkedChanged)
        {
            CheckBox checkBox = new CheckBox();
            resources.ApplyResources(checkBox, name);
            if (isChecked)
            {
                checkBox.Checked = true;
                checkBox.CheckState = CheckState.Checked;
            }
            checkBox.Name = name;
            checkBox.UseVisualStyleBackColor = true;
            if (checkedChanged != null)
                checkBox.CheckedChanged += checkedChanged;
            return checkBox;
        }

        /// <summary>
        /// DropDownList style lets the user only pick an item, so SelectedIndex is all the rule
        /// code needs to read.
        /// </summary>
        private static ComboBox CreateDropDownList(ComponentResourceManager resources, string name, EventHandler selectedIndexChanged)
        {
            ComboBox comboBox = new ComboBox();
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.FormattingEnabled = true;
            resources.ApplyResources(comboBox, name);
            comboBox.Name = name;
            comboBox.SelectedIndexChanged += selectedIndexChanged;
            return comboBox;
        }

        /// <summary>
        /// Leaves the default editable style and wires both the selection and the text events to
        /// the preview.
        /// </summary>
        private static ComboBox CreateSampleComboBox(ComponentResourceManager resources, string name, EventHandler selectedIndexChanged, EventHandler textChanged)
        {
            ComboBox comboBox = new ComboBox();
            comboBox.FormattingEnabled = true;
            resources.ApplyResources(comboBox, name);
            comboBox.Name = name;
            comboBox.SelectedIndexChanged += selectedIndexChanged;
            comboBox.TextChanged += textChanged;
            return comboBox;
        }

        private static RadioButton CreateRadioButton(ComponentResourceManager resources, string name, EventHandler checkedChanged)
        {
            RadioButton radioButton = new RadioButton();
            resources.ApplyResources(radioButton, name);
            radioButton.Name = name;
            radioButton.TabStop = true;
            radioButton.UseVisualStyleBackColor = true;
            radioButton.CheckedChanged += checkedChanged;
            return radioButton;
        }

        /// <summary>
        /// A DialogResult other than None makes clicking the button close the modal dialog with
        /// that result; DialogResult.None and a null handler leave those parts unset.
        /// </summary>
        private static Button CreateButton(ComponentResourceManager resources, string name, DialogResult dialogResult, EventHandler click)
        {
            Button button = new Button();
            resources.ApplyResources(button, name);
            if (dialogResult != DialogResult.None)
                button.DialogResult = dialogResult;
            button.Name = name;
            button.UseVisualStyleBackColor = true;
            if (click != null)
                button.Click += click;
            return button;
        }

        /// <summary>
        /// Adds the controls first, then applies the page's own resources and name.
        /// </summary>
        private static void SetUpTabPage(ComponentResourceManager resources, TabPage page, string name, Control[] controls)
        {
            page.Controls.AddRange(controls);
            resources.ApplyResources(page, name);
            page.Name = name;
            page.UseVisualStyleBackColor = true;
        }

        /// <summary>
        /// Creates and lays out the controls of the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NamingPreferences));

            tabNameRules = new TabControl();
            tabEntitySet = new TabPage();
            tabEntityType = new TabPage();
            tabScalarProperty = new TabPage();
            tabStoredProc = new TabPage();
            gbPreview = new GroupBox();

            tabNameRules.SuspendLayout();
            tabEntitySet.SuspendLayout();
            tabEntityType.SuspendLayout();
            tabScalarProperty.SuspendLayout();
            tabStoredProc.SuspendLayout();
            gbPreview.SuspendLayout();
            SuspendLayout();

            // Entity set rules
            lblESRegExpReplacement = CreateLabel(resources, "lblESRegExpReplacement");
            lblESMatch = CreateLabel(resources, "lblESMatch");
            txtESRegExpReplacement = CreateTextBox(resources, "txtESRegExpReplacement", txtESRegExpReplacement_TextChanged);
            txtESRegExp = CreateTextBox(resources, "txtESRegExp", txtESRegExp_TextChanged);
            lblESRegExp = CreateLabel(resources, "lblESRegExp");
            ddlESRegExp = CreateDropDownList(resources, "ddlESRegExp", ddlESRegExp_SelectedIndexChanged);
            ddlESPluralization = CreateDropDownList(resources, "ddlESPluralization", ddlESPluralization_SelectedIndexChanged);
            lblESPluralization = CreateLabel(resources, "lblESPluralization");
            txtESAddSuffix = CreateTextBox(resources, "txtESAddSuffix", txtESAddSuffix_TextChanged);
            lblESAddSuffix = CreateLabel(resources, "lblESAddSuffix");
            txtESAddPrefix = CreateTextBox(resources, "txtESAddPrefix", txtESAddPrefix_TextChanged);
            lblESAddPrefix = CreateLabel(resources, "lblESAddPrefix");
            txtESRemoveSuffixes = CreateTextBox(resources, "txtESRemoveSuffixes", txtESRemoveSuffixes_TextChanged);
            lblESRemoveSuffix = CreateLabel(resources, "lblESRemoveSuffix");
            txtESRemovePrefixes = CreateTextBox(resources, "txtESRemovePrefixes", txtESRemovePrefixes_TextChanged);
            lblESRemovePrefix = CreateLabel(resources, "lblESRemovePrefix");
            chkESRemoveUnderscore = CreateCheckBox(resources, "chkESRemoveUnderscore", true, chkESRemoveUnderscore_CheckedChanged);
            chkESProperCase = CreateCheckBox(resources, "chkESProperCase", true, chkESProperCase_CheckedChanged);
            chkESFullyQualifiedName = CreateCheckBox(resources, "chkESFullyQualifiedName", false, chkESFullyQualifiedName_CheckedChanged);

            // Entity type rules
            lblETRegExpReplacement = CreateLabel(resources, "lblETRegExpReplacement");
            lblETMatch = CreateLabel(resources, "lblETMatch");
            txtETRegExpReplacement = CreateTextBox(resources, "txtETRegExpReplacement", txtETRegExpReplacement_TextChanged);
            txtETRegExp = CreateTextBox(resources, "txtETRegExp", txtETRegExp_TextChanged);
            lblETRegExp = CreateLabel(resources, "lblETRegExp");
            ddlETRegExp = CreateDropDownList(resources, "ddlETRegExp", ddlETRegExp_SelectedIndexChanged);
            ddlETPluralization = CreateDropDownList(resources, "ddlETPluralization", ddlETPluralization_SelectedIndexChanged);
            lblETPluralization = CreateLabel(resources, "lblETPluralization");
            txtETAddSuffix = CreateTextBox(resources, "txtETAddSuffix", txtETAddSuffix_TextChanged);
            lblETAddSuffix = CreateLabel(resources, "lblETAddSuffix");
            txtETAddPrefix = CreateTextBox(resources, "txtETAddPrefix", txtETAddPrefix_TextChanged);
            lblETAddPrefix = CreateLabel(resources, "lblETAddPrefix");
            txtETRemoveSuffixes = CreateTextBox(resources, "txtETRemoveSuffixes", txtETRemoveSuffixes_TextChanged);
            lblETRemoveSuffix = CreateLabel(resources, "lblETRemoveSuffix");
            txtETRemovePrefixes = CreateTextBox(resources, "txtETRemovePrefixes", txtETRemovePrefixes_TextChanged);
            lblETRemovePrefix = CreateLabel(resources, "lblETRemovePrefix");
            chkETRemoveUnderscore = CreateCheckBox(resources, "chkETRemoveUnderscore", true, chkETRemoveUnderscore_CheckedChanged);
            chkETProperCase = CreateCheckBox(resources, "chkETProperCase", true, chkETProperCase_CheckedChanged);
            chkETFullyQualifiedName = CreateCheckBox(resources, "chkETFullyQualifiedName", false, chkETFullyQualifiedName_CheckedChanged);

            // Scalar property rules
            chkRemoveLeadingEntityName = CreateCheckBox(resources, "chkRemoveLeadingEntityName", false, chkRemoveLeadingEntityName_CheckedChanged);
            lblPRRegExpReplacement = CreateLabel(resources, "lblPRRegExpReplacement");
            lblPRMatch = CreateLabel(resources, "lblPRMatch");
            txtPRRegExpReplacement = CreateTextBox(resources, "txtPRRegExpReplacement", txtPRRegExpReplacement_TextChanged);
            txtPRRegExp = CreateTextBox(resources, "txtPRRegExp", txtPRRegExp_TextChanged);
            lblPRRegExp = CreateLabel(resources, "lblPRRegExp");
            ddlPRRegExp = CreateDropDownList(resources, "ddlPRRegExp", ddlPRRegExp_SelectedIndexChanged);
            chkCapitalizeEnding = CreateCheckBox(resources, "chkCapitalizeEnding", false, chkCapitalizeEnding_CheckedChanged);
            txtPRAddSuffix = CreateTextBox(resources, "txtPRAddSuffix", txtPRAddSuffix_TextChanged);
            lblPRAddSuffix = CreateLabel(resources, "lblPRAddSuffix");
            txtPRAddPrefix = CreateTextBox(resources, "txtPRAddPrefix", txtPRAddPrefix_TextChanged);
            lblPRAddPrefix = CreateLabel(resources, "lblPRAddPrefix");
            txtPRRemoveSuffixes = CreateTextBox(resources, "txtPRRemoveSuffixes", txtPRRemoveSuffixes_TextChanged);
            lblPRRemoveSuffix = CreateLabel(resources, "lblPRRemoveSuffix");
            txtPRRemovePrefixes = CreateTextBox(resources, "txtPRRemovePrefixes", txtPRRemovePrefixes_TextChanged);
            lblPRRemovePrefix = CreateLabel(resources, "lblPRRemovePrefix");
            chkPRRemoveUnderscore = CreateCheckBox(resources, "chkPRRemoveUnderscore", true, chkPRRemoveUnderscore_CheckedChanged);
            chkPRProperCase = CreateCheckBox(resources, "chkPRProperCase", true, chkPRProperCase_CheckedChanged);

            // Stored procedure rules
            lblSPRegExpReplacement = CreateLabel(resources, "lblSPRegExpReplacement");
            lblSPMatch = CreateLabel(resources, "lblSPMatch");
            txtSPRegExpReplacement = CreateTextBox(resources, "txtSPRegExpReplacement", txtSPRegExpReplacement_TextChanged);
            txtSPRegExp = CreateTextBox(resources, "txtSPRegExp", txtSPRegExp_TextChanged);
            lblSPRegExp = CreateLabel(resources, "lblSPRegExp");
            ddlSPRegExp = CreateDropDownList(resources, "ddlSPRegExp", ddlSPRegExp_SelectedIndexChanged);
            ddlSPPluralization = CreateDropDownList(resources, "ddlSPPluralization", ddlSPPluralization_SelectedIndexChanged);
            lblSPPluralization = CreateLabel(resources, "lblSPPluralization");
            txtSPAddSuffix = CreateTextBox(resources, "txtSPAddSuffix", txtSPAddSuffix_TextChanged);
            lblSPAddSuffix = CreateLabel(resources, "lblSPAddSuffix");
            txtSPAddPrefix = CreateTextBox(resources, "txtSPAddPrefix", txtSPAddPrefix_TextChanged);
            lblSPAddPrefix = CreateLabel(resources, "lblSPAddPrefix");
            txtSPRemoveSuffixes = CreateTextBox(resources, "txtSPRemoveSuffixes", txtSPRemoveSuffixes_TextChanged);
            lblSPRemoveSuffix = CreateLabel(resources, "lblSPRemoveSuffix");
            txtSPRemovePrefixes = CreateTextBox(resources, "txtSPRemovePrefixes", txtSPRemovePrefixes_TextChanged);
            lblSPRemovePrefix = CreateLabel(resources, "lblSPRemovePrefix");
            chkSPRemoveUnderscore = CreateCheckBox(resources, "chkSPRemoveUnderscore", true, chkSPRemoveUnderscore_CheckedChanged);
            chkSPProperCase = CreateCheckBox(resources, "chkSPProperCase", true, chkSPProperCase_CheckedChanged);
            chkSPFullyQualifiedName = CreateCheckBox(resources, "chkSPFullyQualifiedName", false, chkSPFullyQualifiedName_CheckedChanged);

            // Dialog buttons and version
            chkSavePreferences = CreateCheckBox(resources, "chkSavePreferences", true, null);
            btnCancel = CreateButton(resources, "btnCancel", DialogResult.Cancel, null);
            btnOK = CreateButton(resources, "btnOK", DialogResult.OK, btnOK_Click);
            lblVersionNumber = CreateLabel(resources, "lblVersionNumber");
            lblVersionNumber.ForeColor = SystemColors.ActiveCaption;

            // Rule tabs
            tabNameRules.Controls.Add(tabEntitySet);
            tabNameRules.Controls.Add(tabEntityType);
            tabNameRules.Controls.Add(tabScalarProperty);
            tabNameRules.Controls.Add(tabStoredProc);
            resources.ApplyResources(tabNameRules, "tabNameRules");
            tabNameRules.Name = "tabNameRules";
            tabNameRules.SelectedIndex = 0;

            SetUpTabPage(resources, tabEntitySet, "tabEntitySet", new Control[]
            {
                chkESFullyQualifiedName, lblESRegExpReplacement, lblESMatch, txtESRegExpReplacement, txtESRegExp,
                lblESRegExp, ddlESRegExp, ddlESPluralization, lblESPluralization, txtESAddSuffix, lblESAddSuffix,
                txtESAddPrefix, lblESAddPrefix, txtESRemoveSuffixes, lblESRemoveSuffix, txtESRemovePrefixes,
                lblESRemovePrefix, chkESRemoveUnderscore, chkESProperCase
            });

            SetUpTabPage(resources, tabEntityType, "tabEntityType", new Control[]
            {
                chkETFullyQualifiedName, lblETRegExpReplacement, lblETMatch, txtETRegExpReplacement, txtETRegExp,
                lblETRegExp, ddlETRegExp, ddlETPluralization, lblETPluralization, txtETAddSuffix, lblETAddSuffix,
                txtETAddPrefix, lblETAddPrefix, txtETRemoveSuffixes, lblETRemoveSuffix, txtETRemovePrefixes,
                lblETRemovePrefix, chkETRemoveUnderscore, chkETProperCase
            });

            SetUpTabPage(resources, tabScalarProperty, "tabScalarProperty", new Control[]
            {
                chkRemoveLeadingEntityName, lblPRRegExpReplacement, lblPRMatch, txtPRRegExpReplacement, txtPRRegExp,
                lblPRRegExp, ddlPRRegExp, chkCapitalizeEnding, txtPRAddSuffix, lblPRAddSuffix,
                txtPRAddPrefix, lblPRAddPrefix, txtPRRemoveSuffixes, lblPRRemoveSuffix, txtPRRemovePrefixes,
                lblPRRemovePrefix, chkPRRemoveUnderscore, chkPRProperCase
            });

            SetUpTabPage(resources, tabStoredProc, "tabStoredProc", new Control[]
            {
                chkSPFullyQualifiedName, lblSPRegExpReplacement, lblSPMatch, txtSPRegExpReplacement, txtSPRegExp,
                lblSPRegExp, ddlSPRegExp, ddlSPPluralization, lblSPPluralization, txtSPAddSuffix, lblSPAddSuffix,
                txtSPAddPrefix, lblSPAddPrefix, txtSPRemoveSuffixes, lblSPRemoveSuffix, txtSPRemovePrefixes,
                lblSPRemovePrefix, chkSPRemoveUnderscore, chkSPProperCase
            });

            // Preview
            lblProcedures = CreateLabel(resources, "lblProcedures");
            lblProperties = CreateLabel(resources, "lblProperties");
            lblEntityTypes = CreateLabel(resources, "lblEntityTypes");
            lblEntitySets = CreateLabel(resources, "lblEntitySets");
            lblBecomes = CreateLabel(resources, "lblBecomes");
            lblExample = CreateLabel(resources, "lblExample");
            txtSPName = CreatePreviewTextBox(resources, "txtSPName");
            txtPRName = CreatePreviewTextBox(resources, "txtPRName");
            txtESName = CreatePreviewTextBox(resources, "txtESName");
            txtETName = CreatePreviewTextBox(resources, "txtETName");
            ddlStoredProcedureNames = CreateSampleComboBox(resources, "ddlStoredProcedureNames", ddlStoredProcedureNames_SelectedIndexChanged, ddlStoredProcedureNames_TextChanged);
            ddlEntityMemberNames = CreateSampleComboBox(resources, "ddlEntityMemberNames", ddlEntityMemberNames_SelectedIndexChanged, ddlEntityMemberNames_TextChanged);
            ddlEntityTypeNames = CreateSampleComboBox(resources, "ddlEntityTypeNames", ddlEntityTypeNames_SelectedIndexChanged, ddlEntityTypeNames_TextChanged);
            ddlEntitySetNames = CreateSampleComboBox(resources, "ddlEntitySetNames", ddlEntitySetNames_SelectedIndexChanged, ddlEntitySetNames_TextChanged);

            resources.ApplyResources(gbPreview, "gbPreview");
            gbPreview.Controls.AddRange(new Control[]
            {
                lblProcedures, lblProperties, lblEntityTypes, lblEntitySets, lblBecomes, lblExample,
                txtSPName, txtPRName, txtESName, txtETName,
                ddlStoredProcedureNames, ddlEntityMemberNames, ddlEntityTypeNames, ddlEntitySetNames
            });
            gbPreview.Name = "gbPreview";
            gbPreview.TabStop = false;

            // Name base and custom name tool
            lblBaseName = CreateLabel(resources, "lblBaseName");
            rdoCurrentName = CreateRadioButton(resources, "rdoCurrentName", rdoCurrentName_CheckedChanged);
            rdoDBName = CreateRadioButton(resources, "rdoDBName", rdoDBName_CheckedChanged);
            chkUseCustomNameTool = CreateCheckBox(resources, "chkUseCustomNameTool", false, chkUseCustomNameTool_CheckedChanged);
            btnChooseCustomNameTool = CreateButton(resources, "btnChooseCustomNameTool", DialogResult.None, btnChooseCustomNameTool_Click);
            btnCustomNameToolSettings = CreateButton(resources, "btnCustomNameToolSettings", DialogResult.None, btnCustomNameToolSettings_Click);

            // Form
            AcceptButton = btnOK;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            Controls.Add(btnCustomNameToolSettings);
            Controls.Add(btnChooseCustomNameTool);
            Controls.Add(chkUseCustomNameTool);
            Controls.Add(rdoDBName);
            Controls.Add(rdoCurrentName);
            Controls.Add(lblBaseName);
            Controls.Add(gbPreview);
            Controls.Add(tabNameRules);
            Controls.Add(lblVersionNumber);
            Controls.Add(chkSavePreferences);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "NamingPreferences";
            Load += NamingPreferences_Load;

            tabNameRules.ResumeLayout(false);
            tabEntitySet.ResumeLayout(false);
            tabEntitySet.PerformLayout();
            tabEntityType.ResumeLayout(false);
            tabEntityType.PerformLayout();
            tabScalarProperty.ResumeLayout(false);
            tabScalarProperty.PerformLayout();
            tabStoredProc.ResumeLayout(false);
            tabStoredProc.PerformLayout();
            gbPreview.ResumeLayout(false);
            gbPreview.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
