/*
 * Drops a table's primary key without knowing the constraint's name. The generated batch looks the
 * name up in the catalog and runs the drop as dynamic SQL.
 */
using System;
using System.Text;

namespace IxroTro.DDLProvider
{
  class DropTablePKStatement : DDLStatement
  {
    public override string GetDDLCode()
    {
      var lines = new StringBuilder();

      if (!string.IsNullOrEmpty(this.CommentText))
      {
        lines.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
      }

      lines.AppendLine("declare @dropStatement nvarchar(2048);");
      // If no primary key row matches, the variable stays null and the guard below skips
      // execution, so the batch is a no-op on tables without a key.
      lines.AppendLine("select @dropStatement = N'alter table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) + " drop constraint [' + si.name + '];'");
      lines.AppendLine("from sys.objects as so");
      lines.AppendLine("inner join sys.schemas as ss on ss.schema_id = so.schema_id");
      lines.AppendLine("inner join sys.indexes as si on si.object_id = so.object_id");
      // The names are compared as string literals via SQ here, while identifiers in the drop text
      // are bracket-escaped.
      lines.AppendLine("where so.name = " + NameTools.SQ(TableName));
      lines.AppendLine("  and ss.name = " + NameTools.SQ(SchemaName));
      lines.AppendLine("  and si.is_primary_key = 1;");
      lines.AppendLine("if @dropStatement is not null");
      lines.AppendLine("begin");
      lines.AppendLine("  execute sp_executesql @dropStatement;");
      lines.AppendLine("end");

      return lines.ToString();
    }
  }
}
