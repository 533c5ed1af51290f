/*
 * Renders one column definition: the escaped name and the type text, then a default clause when
 * DefaultValue is non-empty, and a check clause wrapping the chained ColumnConstraint when one is
 * set. CreateTableStatement and the add group of AlterTableColsStatement both use this full form.
 */
using System;
using System.Linq;
using System.Text;
using GarbelioEDMXTools;

namespace IxroTro.DDLProvider
{
    class TableColumn : DDLCodeElement
    {
        public string Name { get; set; }
        public string DataType { get; set; }

        public string DefaultValue { get; set; }

        public ColumnConstraint CheckConstraint { get; set; }

        public override string GetDDLCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(NameTools.EscapeName(this.Name) + " " + this.DataType);
            if (!String.IsNullOrEmpty(this.DefaultValue))
            {
                sb.Append(" default " + this.DefaultValue);
            }
            if (this.CheckConstraint != null)
            {
                sb.Append(" check (" + this.CheckConstraint.GetDDLCode() + ")");
            }
            return sb.ToString();
        }
    }
}
