/*
 * Dialog that lets the user pick which database tables to create. It shows the tables not on the
 * preference ignore list, all pre-checked. On OK it flags the checked ones and may add the
 * unchecked ones to the ignore list. Tables and Preferences must be set before the form loads,
 * since Load reads both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace DradeTec
{
	internal partial class TableList : Form
	{
		private List<DBTable> _tables;
		private SyncPreferences _preferences;

		public List<DBTable> Tables
		{
			get { return _tables; }
			set { _tables = value; }
		}

		public SyncPreferences Preferences
		{
			get { return _preferences; }
			set { _preferences = value; }
		}

		public TableList()
		{
			InitializeComponent();
		}

		private void TableList_Load(object sender, EventArgs e)
		{
			// Sorted by DBType, then TableName. txtFind and the OK handler walk the items in this
			// same order.
			List<DBTable> tablesList = _tables
											.Where(tb => !_preferences.IgnoreTables.Contains(tb.QualifiedTableName))
											.OrderBy(tb => tb.DBType).ThenBy(tb => tb.TableName)
											.ToList();

			clbTableList.DataSource = tablesList;
			clbTableList.DisplayMember = "DisplayName";
			clbTableList.ValueMember = "QualifiedTableName";

			for (int i = 0; i < clbTableList.Items.Count; i++)
			{
				clbTableList.SetItemChecked(i, true);	
			}

			// The ignore-list option is available only when preferences are saved.
			chkAddToIgnoreList.Enabled = _preferences.SavePreferences;
			chkAddToIgnoreList.Checked = _preferences.SavePreferences;
			UIFont.SetUIFont(this);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Sets the Create bit for the checked tables
			foreach (DBTable dbTable in clbTableList.CheckedItems)
			{
				dbTable.Create = true;	
			}

			// Mark all un-checked tables to be ignored from now on
			if (_preferences.SavePreferences && chkAddToIgnoreList.Checked)
			{
				for (int i = 0; i < clbTableList.Items.Count; i++)
				{
					DBTable tb = (DBTable)clbTableList.Items[i];
					// An unchecked table already in IgnoreTables is not added a second time.
					if (!clbTableList.GetItemChecked(i) && !_preferences.IgnoreTables.Contains(tb.QualifiedTableName))
					{
						_preferences.IgnoreTables.Add(tb.QualifiedTableName);
					}
				}
			}
		}

		private void chkAll_CheckedChanged(object sender, EventArgs e)
		{
			bool isChecked = chkAll.Checked;

			for (int i = 0; i < clbTableList.Items.Count; i++)
			{
				clbTableList.SetItemChecked(i, isChecked);
			}
		}

		private void txtFind_TextChanged(object sender, EventArgs e)
		{
			int i = 0;
			string find = txtFind.Text;
			foreach (DBTable tb in clbTableList.Items)
			{
				// Selects the first table whose name starts with the typed text, ignoring case. An
				// empty box matches the first item, and no match leaves the selection unchanged.
				if (tb.TableName.StartsWith(find, StringComparison.InvariantCultureIgnoreCase))
				{
					clbTableList.SelectedIndex = i;
					break;
				}
				i++;
			}
		}

	}
}
