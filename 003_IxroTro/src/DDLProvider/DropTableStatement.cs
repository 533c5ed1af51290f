/*
 * Renders a Drop Table statement for the schema-qualified table name.
 */
using System;
using System.Text;

namespace IxroTro.DDLProvider
{
  class DropTableStatement : DDLStatement
  {
    public override string GetDDLCode()
    {
      var lines = new StringBuilder();

      if (!string.IsNullOrEmpty(this.CommentText))
      {
        lines.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
      }

      lines.
        Append("Drop Table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) + ";");

      return lines.ToString();
    }
  }
}
