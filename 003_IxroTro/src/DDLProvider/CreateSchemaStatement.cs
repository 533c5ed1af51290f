/*
 * Emits an optional comment block, then one create schema statement for the escaped schema name.
 */
using System;
using System.Linq;
using System.Text;

namespace IxroTro.DDLProvider
{
    class CreateSchemaStatement : DDLStatement
    {
        public override string GetDDLCode()
        {
            StringBuilder sb = new StringBuilder();
            if (!String.IsNullOrEmpty(this.CommentText))
            {
                sb.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
            }
            // Only SchemaName is used here; the table name plays no part.
            sb.Append("create schema " + NameTools.EscapeName(this.SchemaName) + ";");
            return sb.ToString();
        }
    }
}
