/*
 * Renders an Alter Table ... drop constraint statement for the named constraint, with the table
 * name schema-qualified and both names escaped.
 */
using System;
using System.Text;
namespace IxroTro.DDLProvider
{
  class DropForeignKeyStatement : DDLStatement
  {
    public string ConstraintName { get; set; }
    public override string GetDDLCode()
    {
      var lines = new StringBuilder();

      if (!string.IsNullOrEmpty(this.CommentText))
      {
        lines.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
      }

      lines.
        Append("Alter Table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) +
        " drop constraint " + NameTools.EscapeName(this.ConstraintName) + ";");

      return lines.ToString();
    }
  }
}
