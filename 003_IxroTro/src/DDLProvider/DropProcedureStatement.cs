/*
 * Renders Drop Procedure and Drop Function statements. Both schema-qualify the routine's own name
 * through QualifyTableName and ignore TableName.
 */
using System;
using System.Text;

namespace IxroTro.DDLProvider
{
  class DropProcedureStatement : DDLStatement
  {
    public string ProcedureName { get; set; }

    public override string GetDDLCode()
    {
      var lines = new StringBuilder();

      if (!string.IsNullOrEmpty(this.CommentText))
      {
        lines.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
      }

      lines.
        Append("Drop Procedure " + NameTools.QualifyTableName(this.SchemaName, this.ProcedureName) + ";");

      return lines.ToString();
    }
  }


  /// <summary>
  /// Mirrors DropProcedureStatement. The provider emits these after procedure drops.
  /// </summary>
  class DropFunctionStatement : DDLStatement
  {
    public string FunctionName { get; set; }

    public override string GetDDLCode()
    {
      var lines = new StringBuilder();

      if (!string.IsNullOrEmpty(this.CommentText))
      {
        lines.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
      }

      lines.
        Append("Drop Function " + NameTools.QualifyTableName(this.SchemaName, this.FunctionName) + ";");

      return lines.ToString();
    }
  }


}
