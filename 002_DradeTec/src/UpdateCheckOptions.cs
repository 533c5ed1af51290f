/*
 * Shows a dialog that collects LINQ to SQL UpdateCheck settings: a mode from three radio buttons,
 * whether to apply it to primary-key and non-key members, and which SQL column type names it
 * covers. On load, the type list is filled from a fixed set of names, and most of them start
 * checked. The public properties are written only in the OK click handler. After Cancel they keep
 * their prior values, and ApplyToTypes stays null unless OK was pressed before.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.Linq.Mapping;

namespace DradeTec
{
    internal partial class UpdateCheckOptions : Form
    {
        public UpdateCheck UpdateCheckMode { get; set; }
        public bool ApplyToScalar { get; set; }
        public bool ApplyToPK { get; set; }
        public List<String> ApplyToTypes { get; set; }

        public UpdateCheckOptions()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (rdoUpdateCheckAlways.Checked)
            {
                UpdateCheckMode = UpdateCheck.Always;
            }
            else if (rdoUpdateCheckNever.Checked)
            {
                UpdateCheckMode = UpdateCheck.Never;
            }
            else
            {
                // Any state where neither Always nor Never is checked lands here, so WhenChanged
                // is the fallback mode.
                UpdateCheckMode = UpdateCheck.WhenChanged;
            }

            ApplyToScalar = chkNonPKMembers.Checked;
            ApplyToPK = chkApplyToPK.Checked;

            // A fresh list is built on each click, so pressing OK a second time replaces the
            // earlier selection rather than appending to it.
            ApplyToTypes = new List<string>();

            // CheckedItems holds the bound strings from PopulateTypeList, so each cast to String
            // succeeds and the selection keeps the list's order.
            foreach (String item in clbColumnTypes.CheckedItems)
            {
                ApplyToTypes.Add(item);
            }
        }

        private void UpdateCheckOptions_Load(object sender, EventArgs e)
        {
            PopulateTypeList();
        }

        private void PopulateTypeList()
        {
            List<String> types = new List<string>();

            types.Add("bigint");
            types.Add("binary");
            types.Add("bit");
            types.Add("char");
            types.Add("date");
            types.Add("datetime");
            types.Add("datetime2");
            types.Add("datetimeoffset");
            types.Add("decimal");
            types.Add("float");
            types.Add("geography");
            types.Add("geometry");
            types.Add("hierarchyid");
            types.Add("image");
            types.Add("int");
            types.Add("money");
            types.Add("nchar");
            types.Add("ntext");
            types.Add("numeric");
            types.Add("nvarchar");
            types.Add("real");
            types.Add("rowversion");
            types.Add("smalldatetime");
            types.Add("smallint");
            types.Add("smallmoney");
            types.Add("sql_variant");
            types.Add("sysname");
            types.Add("text");
            types.Add("time");
            types.Add("timestamp");
            types.Add("tinyint");
            types.Add("uniqueidentifier");
            types.Add("varbinary");
            types.Add("varchar");
            types.Add("xml");

            // Binding the list fills Items in the same order as types, which the index loop below
            // relies on.
            clbColumnTypes.DataSource = types;

            for (int i = 0; i < clbColumnTypes.Items.Count; i++)
            {
                // The seven types listed below start unchecked; every other type, for example int
                // or nvarchar, starts checked.
                switch ((string)clbColumnTypes.Items[i])
                {
                    case "text":
                    case "ntext":
                    case "xml":
                    case "image":
                    case "sql_variant":
                    case "binary":
                    case "varbinary":
                        clbColumnTypes.SetItemChecked(i, false);
                        break;
                    default:
                        clbColumnTypes.SetItemChecked(i, true);
                        break;
                }
            }
        }
    }
}
