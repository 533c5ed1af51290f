/*
 * Renders a create table statement: an optional comment, the qualified table name, each column's
 * full definition, then an optional primary key constraint, all inside one pair of parentheses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarbelioEDMXTools;

namespace IxroTro.DDLProvider
{
    class CreateTableStatement : DDLStatement
    {
        private List<TableColumn> _columns = new List<TableColumn>();
        private List<TableColumn> _primaryKeyMembers = new List<TableColumn>();

        public List<TableColumn> Columns
        {
            get { return _columns; }
            set { _columns = value; }
        }

        public List<TableColumn> PrimaryKeyMembers
        {
            get { return _primaryKeyMembers; }
            set
            {
                // Assigning null stores an empty list instead, so GetDDLCode can always read
                // Count.
                _primaryKeyMembers = value;
                if (_primaryKeyMembers == null)
                {
                    _primaryKeyMembers = new List<TableColumn>();
                }
            }
        }

        public override string GetDDLCode()
        {
            StringBuilder sb = new StringBuilder();
            if (!String.IsNullOrEmpty(this.CommentText))
            {
                sb.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
            }

            sb.Append("Create Table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) + " (");
            string cs = "";
            foreach (TableColumn tc in _columns)
            {
                sb.Append(cs + tc.GetDDLCode());
                cs = ", ";
            }

            if (_primaryKeyMembers.Count > 0)
            {
                // When any column was written, cs is already a comma, so the constraint follows
                // the last column. The constraint name is PK_ plus the unqualified table name; for
                // example, table Orders gives PK_Orders.
                sb.Append(cs + " constraint " + NameTools.EscapeName("PK_" + this.TableName) + " primary key (");
                // Reset so that the first key column has no leading comma.
                cs = "";
                foreach (TableColumn tc in _primaryKeyMembers)
                {
                    sb.Append(cs + NameTools.EscapeName(tc.Name));
                    cs = ", ";
                }
                sb.Append(")");
            }

            sb.Append(");");
            return sb.ToString();
        }
    }
}
