using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Windows.Forms;
using System.Text;

namespace DradeTec.DDLProvider {
  // describes schema elements for which we will generate ddl code
  // typically, these are add/remove/modify tables or column changes
  // this entire structure is a bit over-engineered
  // at the moment, it consists of a long list of string fragments in CodeStatements
  // which are then just arranged and printed in an appropriate order by GetSQLDDL.
  // it would probably be simpler just to use a StringBuilder rather than this fancy class.
  // it's the domain object for ddl code rather than a stringbuilder with a list of strings (per-schema, presumably)
  internal class GarbelioSQLDDLProvider {
    private List<DDLStatement> _codeStatements = new List<DDLStatement>();
    public List<DDLStatement> CodeStatements {
      get {
        return _codeStatements;
      }
      set {
        _codeStatements = value;
      }
    }

    public string CommentText { get; set; }

    /// <summary>
    /// Statements are emitted grouped by exact type in a fixed order, not insertion order, each
    /// followed by "go" as a batch separator.
    /// </summary>
    public string GetSQLDDL() {
      var sb = new StringBuilder();
      if (!string.IsNullOrEmpty(CommentText)) {
        sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
      }

      // Foreign keys are dropped first so the keys and tables they reference can be dropped after
      // them.
      var dropForeignKeys = from st in _codeStatements
       where st.GetType() == typeof(DropForeignKeyStatement)
       select st;
      foreach (var c in dropForeignKeys) {
        sb.AppendLine(c.GetDDLCode());
        sb.AppendLine("go");
      }

      var dropPKs = from st in _codeStatements
       where st.GetType() == typeof(DropTablePKStatement)
       select st;
      foreach (var c in dropPKs) {
        sb.AppendLine(c.GetDDLCode());
        sb.AppendLine("go");
      }

      var dropTables = from st in _codeStatements
       where st.GetType() == typeof(DropTableStatement)
       select st;
      foreach (var c in dropTables) {
        sb.AppendLine(c.GetDDLCode());
        sb.AppendLine("go");
      }

      // Column changes run after drops and before creates, so an altered table no longer has a
      // dropped key in the way.
      var alterTables = from st in _codeStatements
       where st.GetType() == typeof(AlterTableColsStatement)
       select st;
      foreach (var c in alterTables) {
        sb.AppendLine(c.GetDDLCode());
        sb.AppendLine("go");
      }

      // Schemas are created before tables so a new table can be placed in a new schema in the same
      // script.
      var createSchemas = from st in _codeStatements
       where st.GetType() == typeof(CreateSchemaStatement)
       select st;
      foreach (var c in createSchemas) {
        sb.AppendLine(c.GetDDLCode());
        sb.AppendLine("go");
      }

      var createTables = from st in _codeStatements
       where st.GetType() == typeof(CreateTableStatement)
       select st;
      foreach (var c in createTables) {
        sb.AppendLine(c.GetDDLCode());
        sb.AppendLine("go");
      }

      // Primary keys and indexes come after all tables exist, and foreign keys last so every
      // referenced key is already in place.
      var addPKs = from st in _codeStatements
       where st.GetType() == typeof(AddPKStatement)
       select st;
      foreach (var c in addPKs) {
        sb.AppendLine(c.GetDDLCode());
        sb.AppendLine("go");
      }

      var addIndexes = from st in _codeStatements
       where st.GetType() == typeof(AddIndexStatement)
       select st;
      foreach (var c in addIndexes) {
        sb.AppendLine(c.GetDDLCode());
        sb.AppendLine("go");
      }

      var addFKs = from st in _codeStatements
       where st.GetType() == typeof(AddForeignKeyStatement)
       select st;
      foreach (var c in addFKs) {
        sb.AppendLine(c.GetDDLCode());
        sb.AppendLine("go");
      }
      return sb.ToString();
    }
  }
}
