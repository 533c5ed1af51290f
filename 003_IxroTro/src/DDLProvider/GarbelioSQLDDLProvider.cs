/*
 * Collects DDL statements and writes them out as one script in a fixed order. The order is: drops
 * first, then column changes, schemas, tables, keys, indexes and foreign keys, then functions and
 * procedures, then comments. Within each group, statements keep their list order. Each statement
 * except comments is followed by a "go" batch separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxroTro.DDLProvider
{

  class GarbelioSQLDDLProvider
  {

    private List<DDLStatement> _codeStatements = new List<DDLStatement>();
    public List<DDLStatement> CodeStatements
    {
      get
      {
        return this._codeStatements;
      }
      set
      {
        _codeStatements = value;
      }
    }

    public string CommentText { get; set; }

    public string GetSQLDDL()
    {
      var ddl = new StringBuilder();

      if (!string.IsNullOrEmpty(this.CommentText))
      {
        ddl.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
      }

      // Most groups match the exact runtime type. A subclass of a listed type, or any unlisted
      // type, is never written.
      foreach (var st in CodeStatements.Where(st => st.GetType() == typeof(DropForeignKeyStatement)))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

      // Foreign keys are dropped before primary keys and tables, because SQL Server refuses to
      // drop a key or table that a foreign key still references.
      foreach (var st in CodeStatements.Where(st => st.GetType() == typeof(DropTablePKStatement)))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

      foreach (var st in CodeStatements.Where(st => st.GetType() == typeof(DropViewStatement)))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

      foreach (var st in CodeStatements.Where(st => st.GetType() == typeof(DropTableStatement)))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

      // drop procedures etc.
      foreach (var st in CodeStatements.Where(st => st is DropProcedureStatement))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

      foreach (var st in CodeStatements.Where(st => st is DropFunctionStatement))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

        //create missing fields
      foreach (var st in CodeStatements.Where(st => st.GetType() == typeof(AlterTableColsStatement)))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

      foreach (var st in CodeStatements.Where(st => st.GetType() == typeof(CreateSchemaStatement)))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

      foreach (var st in CodeStatements.Where(st => st.GetType() == typeof(CreateTableStatement)))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

      // Primary keys are created before foreign keys, because a foreign key must reference an
      // existing key.
      foreach (var st in CodeStatements.Where(st => st.GetType() == typeof(AddPKStatement)))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

      foreach (var st in CodeStatements.Where(st => st.GetType() == typeof(AddIndexStatement)))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

      foreach (var st in CodeStatements.Where(st => st.GetType() == typeof(AddForeignKeyStatement)))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

      // procedures etc.

      foreach (var st in CodeStatements.Where(st => st.GetType() == typeof(CreateFunctionStatement)))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

      foreach (var st in CodeStatements.Where(st => st.GetType() == typeof(CreateProcedureStatement)))
      {
        ddl.AppendLine(st.GetDDLCode());
        ddl.AppendLine("go");
      }

      //general comment
      foreach (var st in CodeStatements.Where(st => st is DDLComment))
      {
        ddl.AppendLine(st.GetDDLCode());
      }
      

      return ddl.ToString();
    }
  }
}
