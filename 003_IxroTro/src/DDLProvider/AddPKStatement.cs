/*
 * Renders an Alter Table statement that adds a primary key constraint named "PK_" plus the table
 * name.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace IxroTro.DDLProvider
{
  class AddPKStatement : DDLStatement
  {
    private List<TableColumn> _primaryKeyMembers = new List<TableColumn>();
    public List<TableColumn> PrimaryKeyMembers
    {
      get
      {
        return _primaryKeyMembers;
      }
      set
      {
        _primaryKeyMembers = value;
        // A null assignment becomes an empty list, so GetDDLCode can always enumerate the members.
        if (_primaryKeyMembers == null) _primaryKeyMembers = new List<TableColumn>();
      }
    }

    public override string GetDDLCode()
    {
      var lines = new StringBuilder();

      if (!string.IsNullOrEmpty(this.CommentText))
      {
        lines.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
      }

      lines.
        Append("Alter Table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) +
        " add constraint " + NameTools.EscapeName("PK_" + this.TableName) + " primary key (");

      // With no members, the output is "primary key ();".
      if (_primaryKeyMembers.Count > 0)
      {
        var delim = "";
        foreach (var pkm in _primaryKeyMembers)
        {
          lines.Append(delim + NameTools.EscapeName(pkm.Name));
          delim = ", ";
        }
      }

      // Unlike the other statements, this one ends with a line break.
      lines.AppendLine(");");

      return lines.ToString();
    }
  }
}
