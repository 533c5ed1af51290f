/*
 * Renders a Create Index statement whose index name is built from the table name and the column
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxroTro.DDLProvider
{
  class AddIndexStatement : DDLStatement
  {
    private List<TableColumn> _columns = new List<TableColumn>();
    public List<TableColumn> Columns
    {
      get
      {
        return _columns;
      }
      set
      {
        _columns = value;
      }
    }

    public override string GetDDLCode()
    {
      var lines = new StringBuilder();

      if (!string.IsNullOrEmpty(this.CommentText))
      {
        lines.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
      }

      // The name is "IX_" + table + columns joined by "_", with no separator after the table.
      // Table Orders with columns CustomerId and OrderDate gives IX_OrdersCustomerId_OrderDate.
      lines.
        Append("Create Index " + NameTools.EscapeName("IX_" + TableName +
          string.Join("_", _columns.Select(cn => cn.Name).ToArray())) +
        " on " + NameTools.QualifyTableName(this.SchemaName, this.TableName) + " (");

      var delim = "";
      // With no columns, the statement ends in "();".
      foreach (string s in _columns.Select(cn => cn.Name))
      {
        lines.Append(delim + NameTools.EscapeName(s));
        delim = ", ";
      }

      lines.Append(");");

      return lines.ToString();
    }
  }
}
