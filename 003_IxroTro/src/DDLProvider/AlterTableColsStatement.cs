/*
 * Builds the script text that changes an existing table's columns, using three lists: columns to
 * drop, columns to alter and columns to add. GetDDLCode first writes an optional block comment. It
 * then writes, in this order, one drop statement that names every dropped column, one alter column
 * statement per changed column followed by that column's check and default additions, and one add
 * statement listing each added column's full definition. A group is skipped when its list is
 * empty, so with all three lists empty the result is just the comment or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxroTro.DDLProvider
{
    class AlterTableColsStatement: DDLStatement
    {
        /// <summary>
        /// The lists start empty, so a new object renders nothing for any group until columns are
        /// added.
        /// </summary>
        List<TableColumn> _addColumns = new List<TableColumn>();
        List<TableColumn> _dropColumns = new List<TableColumn>();
        List<TableColumn> _changedColumns = new List<TableColumn>();

        public List<TableColumn> AddColumns
        {
            get { return _addColumns; }
            set { _addColumns = value; }
        }

        public List<TableColumn> DropColumns
        {
            get { return _dropColumns; }
            set { _dropColumns = value; }
        }

        public List<TableColumn> ChangedColumns
        {
            get { return _changedColumns; }
            set { _changedColumns = value; }
        }

        public override string GetDDLCode()
        {
            // Prefix shared by every statement below, built from the schema-qualified table name
            // and a trailing space.
            string s = "Alter Table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) + " ";
            StringBuilder sb = new StringBuilder();
            if (!String.IsNullOrEmpty(this.CommentText))
            {
                sb.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
            }

            if (_dropColumns.Count > 0)
            {
                // All dropped columns go into one statement with commas between them; dropped
                // columns contribute only their escaped names.
                sb.Append(s + " drop column ");
                string cs = "";
                foreach (TableColumn tc in _dropColumns)
                {
                    sb.Append(cs + NameTools.EscapeName(tc.Name));
                    cs = ", ";
                }
                sb.AppendLine(";");
            }

            if (_changedColumns.Count > 0)
            {
                // Every changed column gets its own alter column statement.
                string cs = " alter column ";
                foreach (TableColumn tc in _changedColumns)
                {
                    sb.AppendLine(s + cs + NameTools.EscapeName(tc.Name) + " "  + tc.DataType + ";");
                }

                // Checks and defaults are added as separate statements after all type changes, and
                // only for changed columns that carry them.
                foreach (TableColumn tc in _changedColumns.Where(cc => cc.CheckConstraint != null))
                {
                    sb.AppendLine(s + " add check (" + tc.CheckConstraint.GetDDLCode() + ");");
                    cs = ", ";
                }

                foreach (TableColumn tc in _changedColumns.Where(cc => !String.IsNullOrEmpty(cc.DefaultValue)))
                {
                    // The default statement names its target column with a for clause, because it
                    // is not attached to a column definition.
                    sb.AppendLine(s + " add default " + tc.DefaultValue + " for " + NameTools.EscapeName(tc.Name) + ";");
                    cs = ", ";
                }
            }

            if (_addColumns.Count > 0)
            {
                sb.Append(s + " add ");
                string cs = "";
                foreach (TableColumn tc in _addColumns)
                {
                    // Each added column is written in full, with type, default and check, through
                    // TableColumn.GetDDLCode.
                    sb.Append(cs + tc.GetDDLCode());
                    cs = ", ";
                }
                sb.AppendLine(";");
            }

            return sb.ToString();
        }
    }
}
