/*
 * Statement classes that each carry a target schema, table and optional comment, and whose
 * GetDDLCode builds one T-SQL fragment as a string. Every fragment starts with the comment text
 * inside a block comment, then the statement itself, with names passed through NameTools.
 * Column-based statements hold TableColumn lists and take full column definitions from
 * TableColumn.GetDDLCode. No fragment ends in a batch separator: GarbelioSQLDDLProvider.GetSQLDDL
 * picks statements by exact type, emits them in a fixed order (drops, then alters, then creates,
 * then keys, indexes and foreign keys) and appends "go" after each.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Windows.Forms;
using System.Text;

namespace DradeTec.DDLProvider {
  // base class for types of ddl statements
  internal abstract class DDLStatement : DDLCodeElement {
    public string SchemaName { get; set; }
    public string TableName { get; set; }
    /// <summary>
    /// Optional; when null or empty, no leading block comment is written.
    /// </summary>
    public string CommentText { get; set; }
  }

  internal class DropTableStatement : DDLStatement {

    public override string GetDDLCode() {
      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrEmpty(CommentText)) {
        sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
      }
      // Ends in ";" with no newline; the caller's AppendLine supplies the line break.
      sb.Append("Drop Table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) + ";");

      return sb.ToString();
    }
  }

  // drops the primary key constraint, looking up its name in SQL Server
  internal class DropTablePKStatement : DDLStatement {

    public override string GetDDLCode() {
      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrEmpty(CommentText)) {
        sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
      }
      // The primary key constraint name is not known when the script is generated, so the script
      // looks it up in the catalog views at run time and runs it as dynamic SQL.
      sb.AppendLine("declare @dropStatement nvarchar(2048);");
      // The table qualification is fixed now, while the constraint name comes from si.name at run
      // time and is bracketed inside the dynamic string.
      sb.AppendLine("select @dropStatement = N'alter table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) + " drop constraint [' + si.name + '];'");
      sb.AppendLine("from sys.objects as so");
      sb.AppendLine("inner join sys.schemas as ss on ss.schema_id = so.schema_id");
      sb.AppendLine("inner join sys.indexes as si on si.object_id = so.object_id");
      // Table and schema names are matched as string literals built by NameTools.SQ, not as
      // qualified identifiers.
      sb.AppendLine("where so.name = " + NameTools.SQ(this.TableName));
      sb.AppendLine("  and ss.name = " + NameTools.SQ(this.SchemaName));
      sb.AppendLine("  and si.is_primary_key = 1;");
      // When the table has no primary key the select assigns nothing, the variable stays null, and
      // the script does nothing.
      sb.AppendLine("if @dropStatement is not null");
      sb.AppendLine("begin");
      sb.AppendLine("  execute sp_executesql @dropStatement;");
      sb.AppendLine("end");

      return sb.ToString();
    }
  }

  internal class AddPKStatement : DDLStatement {

    /// <summary>
    /// The setter below swaps a null assignment for an empty list, so GetDDLCode can read Count
    /// without a null check.
    /// </summary>
    private List<TableColumn> _primaryKeyMembers = new List<TableColumn>();
    public List<TableColumn> PrimaryKeyMembers {
      get {
        return _primaryKeyMembers;
      }
      set {
        _primaryKeyMembers = value;
        if (_primaryKeyMembers == null)
          _primaryKeyMembers = new List<TableColumn>();
      }
    }

    public override string GetDDLCode() {
      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrEmpty(CommentText)) {
        sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
      }
      // The constraint is named "PK_" plus the table name, e.g. table Orders gives PK_Orders, the
      // same name CreateTableStatement uses.
      sb.Append("Alter Table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) + " add constraint " + NameTools.EscapeName("PK_" + this.TableName) + " primary key (");

      // Members are comma-joined in list order; the first gets no separator because add starts
      // empty.
      if (_primaryKeyMembers.Count > 0) {
        string add = "";
        foreach (var pkm in _primaryKeyMembers) {
          sb.Append(add + NameTools.EscapeName(pkm.Name));
          add = ", ";
        }
      }
      sb.AppendLine(");");

      return sb.ToString();
    }
  }

  internal class AddIndexStatement : DDLStatement {

    private List<TableColumn> _columns = new List<TableColumn>();
    public List<TableColumn> Columns {
      get {
        return _columns;
      }
      set {
        _columns = value;
      }
    }

    public override string GetDDLCode() {

      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrEmpty(CommentText)) {
        sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
      }
      // The index name is "IX_", the table name, then the column names joined by "_", with no
      // separator after the table: table Orders with columns CustomerId and Date gives
      // IX_OrdersCustomerId_Date.
      sb.Append("Create Index " + NameTools.EscapeName("IX_" + this.TableName + string.Join("_", this.Columns.Select(cn => cn.Name).ToArray())) + " on " + NameTools.QualifyTableName(this.SchemaName, this.TableName) + " (");
      string add = "";
      // Columns appear in list order, which is the index key order.
      foreach (var c in this.Columns.Select(cn => cn.Name)) {
        sb.Append(add + NameTools.EscapeName(c));
        add = ", ";
      }
      sb.Append(");");

      return sb.ToString();
    }
  }

  internal class AlterTableColsStatement : DDLStatement {
    /// <summary>
    /// Each list becomes its own statements, emitted as drops first, then type changes with their
    /// constraints, then additions.
    /// </summary>
    private List<TableColumn> _addColumns = new List<TableColumn>();
    private List<TableColumn> _dropColumns = new List<TableColumn>();
    private List<TableColumn> _changedColumns = new List<TableColumn>();

    public List<TableColumn> AddColumns {
      get {
        return _addColumns;
      }
      set {
        _addColumns = value;
      }
    }

    public List<TableColumn> DropColumns {
      get {
        return _dropColumns;
      }
      set {
        _dropColumns = value;
      }
    }

    public List<TableColumn> ChangedColumns {
      get {
        return _changedColumns;
      }
      set {
        _changedColumns = value;
      }
    }


    public override string GetDDLCode() {

      // Shared prefix for every statement this method writes; it ends in a space.
      string alterTableStatement = "Alter Table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) +" ";

      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrEmpty(CommentText)) {
        sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
      }

      // All dropped columns go into one statement, e.g. "drop column [a], [b];" for two columns.
      if (_dropColumns.Count > 0) {
        sb.Append(alterTableStatement + " drop column ");
        string seperator = "";
        foreach (var dc in _dropColumns) {
          sb.Append(seperator + NameTools.EscapeName(dc.Name));
          seperator = ", ";
        }
        sb.AppendLine(";");
      }

      if (_changedColumns.Count > 0) {

        string separator;
        // Every column gets its own statement, since alter column takes one column only.
        separator = " alter column ";
        foreach (var dc in _changedColumns) {
          // Only the name and the new data type are written here; defaults and checks of changed
          // columns follow as separate statements.
          sb.AppendLine(alterTableStatement + separator + NameTools.EscapeName(dc.Name) + " " + dc.DataType + ";");
        }
        // Each check becomes its own unnamed "add check" statement, wrapping the expression from
        // ColumnConstraint.GetDDLCode in parentheses.
        foreach (var cc in _changedColumns.Where(cc => cc.CheckConstraint != null)) {
          sb.AppendLine(alterTableStatement + " add check (" + cc.CheckConstraint.GetDDLCode() + ");");
          separator = ", ";
        }

        // Defaults are added with "add default ... for", where the column name is written as it
        // stands, without NameTools.EscapeName.
        foreach (var cc in _changedColumns.Where(cc => !string.IsNullOrEmpty(cc.DefaultValue))) {
          sb.AppendLine(alterTableStatement + " add default " + cc.DefaultValue + " for " + cc.Name + ";");
          separator = ", ";
        }
      }


      // All new columns go into one "add" clause as comma-separated full definitions, including
      // any default and check from TableColumn.GetDDLCode.
      if (_addColumns.Count > 0) {
        sb.Append(alterTableStatement + " add ");
        string separator = "";
        foreach (var ac in _addColumns) {
          sb.Append(separator + ac.GetDDLCode());
          separator = ", ";
        }
        sb.AppendLine(";");
      }

      return sb.ToString();
    }

  }

  internal class CreateSchemaStatement : DDLStatement {

    public override string GetDDLCode() {
      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrEmpty(CommentText)) {
        sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
      }
      // Uses only SchemaName; TableName plays no part.
      sb.Append("create schema " + NameTools.EscapeName(SchemaName) + ";");
      return sb.ToString();
    }
  }

  internal class CreateTableStatement : DDLStatement {

    private List<TableColumn> _columns = new List<TableColumn>();
    private List<TableColumn> _primaryKeyMembers = new List<TableColumn>();
    public List<TableColumn> Columns {
      get {
        return _columns;
      }
      set {
        _columns = value;
      }
    }

    public List<TableColumn> PrimaryKeyMembers {
      get {
        return _primaryKeyMembers;
      }
      set {
        _primaryKeyMembers = value;
        if (_primaryKeyMembers == null)
          _primaryKeyMembers = new List<TableColumn>();
      }
    }

    public override string GetDDLCode() {
      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrEmpty(CommentText)) {
        sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
      }
      // Column definitions come first, then the optional inline primary key.
      sb.Append("Create Table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) + " (");

      // add stays ", " after the last column, so the constraint below is separated from it; with
      // no columns it is still empty and the constraint follows "(" directly.
      string add = "";
      foreach (var c in _columns) {
        sb.Append(add + c.GetDDLCode());
        add = ", ";
      }

      if (_primaryKeyMembers.Count > 0) {
        sb.Append(add + " constraint " + NameTools.EscapeName("PK_" + this.TableName) + " primary key (");
        // Reset so the key's own column list starts without a separator.
        add = "";
        foreach (var pkm in _primaryKeyMembers) {
          sb.Append(add + NameTools.EscapeName(pkm.Name));
          add = ", ";
        }
        sb.Append(")");
      }

      sb.Append(");");

      return sb.ToString();
    }
  }

  internal class AddForeignKeyStatement : DDLStatement {
    /// <summary>
    /// Used as the constraint name exactly as given, passed through NameTools.EscapeName.
    /// </summary>
    public string ConstraintName { get; set; }
    public string ReferencedTableSchema { get; set; }
    public string ReferencedTableName { get; set; }
    /// <summary>
    /// Pairs with ReferencedColumns by position: the first parent column references the first
    /// referenced column.
    /// </summary>
    public List<string> ParentColumns { get; set; }
    public List<string> ReferencedColumns { get; set; }

    public override string GetDDLCode() {
      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrEmpty(CommentText)) {
        sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
      }
      sb.Append("Alter Table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) + " add constraint " + NameTools.EscapeName(this.ConstraintName) + " foreign key (");
      string add = "";
      foreach (var c in ParentColumns) {
        sb.Append(add + NameTools.EscapeName(c));
        add = ", ";
      }
      // The referenced table is qualified with its own schema, which can differ from SchemaName.
      sb.Append(") references " + NameTools.QualifyTableName(this.ReferencedTableSchema, this.ReferencedTableName) + " (");
      add = "";
      foreach (var c in ReferencedColumns) {
        sb.Append(add + NameTools.EscapeName(c));
        add = ", ";
      }
      sb.Append(");");

      return sb.ToString();
    }

  }

  internal class DropForeignKeyStatement : DDLStatement {
    public string ConstraintName { get; set; }

    public override string GetDDLCode() {
      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrEmpty(CommentText)) {
        sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
      }
      // Drops by the name given in ConstraintName, unlike DropTablePKStatement, which looks the
      // name up at run time.
      sb.Append("Alter Table " + NameTools.QualifyTableName(this.SchemaName, this.TableName) + " drop constraint " + NameTools.EscapeName(this.ConstraintName) + ";");
      return sb.ToString();
    }
  }
}
