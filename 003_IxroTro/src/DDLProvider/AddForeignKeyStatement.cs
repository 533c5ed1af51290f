/*
 * Renders a T-SQL statement that adds a named foreign key. The result has the form: Alter Table
 * [s].[t] add constraint [fk] foreign key ([a], [b]) references [rs].[rt] ([x], [y]);
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace IxroTro.DDLProvider
{
  class AddForeignKeyStatement : DDLStatement
  {
    public string ConstraintName { get; set; }
    public string ReferencedTableSchema {get;set;}
    public string ReferencedTableName { get; set; }
    public List<string> ParentColumns { get; set; }
    public List<string> ReferencedColumns {get;set;}

    public override string GetDDLCode()
    {
      var lines = new StringBuilder();

      if (!string.IsNullOrEmpty(this.CommentText))
      {
        lines.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
      }

      lines.
        Append("Alter Table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) +
        " add constraint " + NameTools.EscapeName(this.ConstraintName) + " foreign key (");

      // The delimiter starts empty so no comma appears before the first column.
      var delim = "";

      foreach (var pc in this.ParentColumns)
      {
        lines.Append(delim + NameTools.EscapeName(pc));
        delim = ", ";
      }

      lines.
        Append(") references " + NameTools.QualifyTableName(this.ReferencedTableSchema, this.ReferencedTableName) +
        " (");

      delim = "";
      // Referenced columns are written in list order and pair by position with ParentColumns;
      // their counts are not compared here.
      foreach (var rc in this.ReferencedColumns)
      {
        lines.Append(delim + NameTools.EscapeName(rc));
        delim = ", ";
      }

      lines.Append(");");

      return lines.ToString();
    }
  }
}
