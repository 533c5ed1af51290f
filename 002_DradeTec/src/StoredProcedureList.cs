/*
 * Shows the database procedures and functions that are not already on the ignore list, lets the
 * user check the ones to keep, and hands the choice back through Procedures. The caller must set
 * Procedures and Preferences before the form loads, because the Load handler reads both without a
 * null check. Load filters, sorts by ObjectType then ProcedureName, binds and checks every item.
 * On OK, Procedures is replaced by the checked items, and unchecked names may be appended to the
 * shared IgnoreStoredProcs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DradeTec
{
    internal partial class StoredProcedureList : Form
    {
        /// <summary>
        /// Input before Load, output after OK: btnOK_Click swaps in a new list, so the caller reads
        /// this property back rather than keeping its own reference.
        /// </summary>
        private List<DBProcedure> _procedures;
        /// <summary>
        /// Shared with the caller; btnOK_Click adds names to its IgnoreStoredProcs in place.
        /// </summary>
        private SyncPreferences _preferences;

        public StoredProcedureList()
        {
            InitializeComponent();
        }

        internal List<DBProcedure> Procedures
        {
            get { return this._procedures; }
            set { this._procedures = value; }
        }

        internal SyncPreferences Preferences
        {
            get { return this._preferences; }
            set { this._preferences = value; }
        }

        private void StoredProcedureList_Load(object sender, EventArgs e)
        {
            try
            {
                // Filters out functions and procedures which are already in the 'ignore list'; 
                // sort the procedures and functions seperately.
                var procedures = from proc in this._procedures
                                    where !this._preferences.IgnoreStoredProcs.Contains(
                                        proc.QualifiedName)
                                    orderby proc.ObjectType, proc.ProcedureName
                                    select proc;

                // Binding DBProcedure objects means Items and CheckedItems yield them directly,
                // which is why the other handlers can cast items back to DBProcedure.
                this.clbProcedureList.DataSource = procedures.ToList();
                this.clbProcedureList.DisplayMember = "DisplayName";
                this.clbProcedureList.ValueMember = "QualifiedName";
                // Every item starts checked, matching the initial Checked state of chkAll.
                for (var i = 0; i < this.clbProcedureList.Items.Count; i++)
                {
                    this.clbProcedureList.SetItemChecked(i, true);
                }

                // Can only add new persisted settings to the ignore list if the settings 
                // are being saved.

                this.chkAddToIgnoreList.Enabled = this._preferences.SavePreferences;
                this.chkAddToIgnoreList.Checked = this._preferences.SavePreferences;

                UIFont.SetUIFont(this);
            }
            catch (Exception ex)
            {
                // The error is shown, not rethrown, so the form stays open with whatever had been
                // set up before the failure.
                MessageBox.Show("An unexpected error occured when loading the stored " +
                    "procedure list." + Environment.NewLine + ex.Message, 
                    AddinSettings.Settings.AppName);
            }            
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this._procedures = new List<DBProcedure>();

            // Collects the checked procedures.
            foreach (DBProcedure proc in this.clbProcedureList.CheckedItems)
            {
                this._procedures.Add(proc);
            }

            // SavePreferences is checked again here, not only through the disabled checkbox.
            if (this._preferences.SavePreferences && this.chkAddToIgnoreList.Checked)
            {
                for (var i = 0; i < this.clbProcedureList.Items.Count; i++)
                {
                    var proc = (DBProcedure)this.clbProcedureList.Items[i];
                    // The Contains test keeps each qualified name from being added to the ignore
                    // list more than once.
                    if (!this.clbProcedureList.GetItemChecked(i) && 
                        !this._preferences.IgnoreStoredProcs.Contains(
                            proc.QualifiedName))
                    {
                        this._preferences.IgnoreStoredProcs.Add(proc.QualifiedName);
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites any individual checks, setting all items to the state of chkAll.
        /// </summary>
        private void chkAll_CheckedChanged(object sender, EventArgs e)
        {
            bool value = this.chkAll.Checked;
            for (var i = 0; i < this.clbProcedureList.Items.Count; i++)
            {
                this.clbProcedureList.SetItemChecked(i, value);
            }
        }

        private void txtFind_TextChanged(object sender, EventArgs e)
        {
            int idx = 0;
            var text = this.txtFind.Text;
            foreach (DBProcedure proc in this.clbProcedureList.Items)
            {
                // Selects the first match, ignoring case; empty text matches the first item, and
                // with no match the selection stays unchanged.
                if (proc.ProcedureName.StartsWith(
                    text, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.clbProcedureList.SelectedIndex = idx;
                    break;
                }
                idx++;
            }
        }
    }
}
