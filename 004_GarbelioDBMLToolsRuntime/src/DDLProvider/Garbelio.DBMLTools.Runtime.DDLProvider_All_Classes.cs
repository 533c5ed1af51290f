/*
 * Builds SQL Server DDL text from statement objects that are filled in first and rendered
 * afterwards by calling GetDDLCode; nothing here runs against a database. Table-level statements
 * call TableColumn.GetDDLCode to render column definitions. That method in turn renders an
 * optional chain of ColumnConstraint nodes for a check clause. Identifiers go through NameTools
 * escaping and schema qualification, while data types, default values and constraint values are
 * inserted as given. Each statement can begin with a block comment taken from CommentText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Garbelio.DBMLTools.Runtime.DDLProvider
{
    internal abstract class DDLStatement : DDLCodeElement
    {
        public string SchemaName { get; set; }
        public string TableName { get; set; }
        public string CommentText { get; set; }

        protected DDLStatement() : base() { }

    }
    internal class DropTableStatement : DDLStatement
    {
        public override string GetDDLCode()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(CommentText))
            {
                sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
            }
            sb.Append("Drop Table " + NameTools.QualifyTableName(SchemaName, TableName) + ";");
            return sb.ToString();
        }


    }
    /// <summary>
    /// Renders one ALTER TABLE ... drop constraint command for the constraint named in
    /// ConstraintName on the target table.
    /// </summary>
    internal class DropForeignKeyStatement : DDLStatement
    {
        public string ConstraintName { get; set; }

        public override string GetDDLCode()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(CommentText))
            {
                sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
            }
            sb.Append("Alter Table " + NameTools.QualifyTableName(SchemaName, TableName) + " drop constraint " + NameTools.EscapeName(ConstraintName) + ";");
            return sb.ToString();
        }

    }
    /// <summary>
    /// ParentColumns and ReferencedColumns are paired by position, so both must be set and listed
    /// in the same order; each is written as a comma-separated list of escaped names.
    /// </summary>
    internal class AddForeignKeyStatement : DDLStatement
    {
        public string ConstraintName { get; set; }
        public string ReferencedTableSchema { set; get; }
        public string ReferencedTableName { get; set; }
        public List<string> ParentColumns { get; set; }
        public List<string> ReferencedColumns { get; set; }

        public override string GetDDLCode()
        {

            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(CommentText))
            {
                sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
            }
            sb.Append("Alter Table " + NameTools.QualifyTableName(SchemaName, TableName) + " add constraint " + NameTools.EscapeName(ConstraintName) + " foreign key (");
            // sep is empty for the first column and ", " afterwards, so columns A and B give "A,
            // B" (each escaped) with no leading comma; the same pattern is used throughout this
            // file.
            var sep = "";
            foreach (var c in ParentColumns)
            {
                sb.Append(sep + NameTools.EscapeName(c));
                sep = ", ";
            }
            sb.Append(") references " + NameTools.QualifyTableName(ReferencedTableSchema, ReferencedTableName) + " (");
            sep = "";
            foreach (var c in ReferencedColumns)
            {
                sb.Append(sep + NameTools.EscapeName(c));
                sep = ", ";
            }
            sb.Append(");");
            return sb.ToString();
        }
    }
    /// <summary>
    /// Emits a multi-statement T-SQL batch. A cursor first drops every foreign key that references
    /// this table's primary key, and then the primary key itself is dropped. The foreign keys go
    /// first because SQL Server will not drop a primary key while foreign keys depend on it.
    /// </summary>
    internal class DropTablePKStatement : DDLStatement
    {
        public override string GetDDLCode()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(CommentText))
            {
                sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
            }
            sb.AppendLine("declare @dropStatement nvarchar(2048);");
            sb.AppendLine("declare drop_statements cursor for");
            // Each cursor row is a complete drop command built as text from catalog names in
            // brackets, and sp_executesql runs them one by one.
            sb.AppendLine("select 'alter table [' + pss.name + '].[' + pso.name + '] drop constraint [' + sfk.name + '];'");
            sb.AppendLine("from sys.objects as so");
            sb.AppendLine("inner join sys.schemas as ss on ss.schema_id = so.schema_id");
            sb.AppendLine("inner join sys.foreign_keys as sfk on sfk.referenced_object_id = so.object_id");
            // Matching sfk.key_index_id to the primary key index keeps only foreign keys that
            // point at the primary key, not at other unique indexes of the table.
            sb.AppendLine("inner join sys.indexes as si on si.object_id = so.object_id and si.index_id = sfk.key_index_id and si.is_primary_key=1");
            sb.AppendLine("inner join sys.objects as pso on pso.object_id = sfk.parent_object_id");
            sb.AppendLine("inner join sys.schemas as pss on pss.schema_id = pso.schema_id");
            // Schema and table names enter this query as quoted string literals compared with
            // catalog names, not as identifiers.
            sb.AppendLine("where so.name = " + DBTools.SQ(TableName));
            sb.AppendLine("  and ss.name = " + DBTools.SQ(SchemaName) + ";");
            sb.AppendLine("open drop_statements;");
            sb.AppendLine("fetch next from drop_statements into @dropStatement;");
            sb.AppendLine("while @@fetch_status = 0 ");
            sb.AppendLine("begin");
            sb.AppendLine("  execute sp_executesql @dropstatement;");
            sb.AppendLine("  fetch next from drop_statements into @dropStatement;");
            sb.AppendLine("end");
            sb.AppendLine("close drop_statements;");
            sb.AppendLine("deallocate drop_statements;");
            // The primary key's name is read from sys.indexes at run time, so the drop works
            // whatever the constraint is called.
            sb.AppendLine("select @dropStatement = N'alter table " + NameTools.QualifyTableName(SchemaName, TableName) + " drop constraint [' + si.name + '];'");
            sb.AppendLine("from sys.objects as so");
            sb.AppendLine("inner join sys.schemas as ss on ss.schema_id = so.schema_id");
            sb.AppendLine("inner join sys.indexes as si on si.object_id = so.object_id");
            sb.AppendLine("where so.name = " + NameTools.SQ(TableName));
            sb.AppendLine("  and ss.name = " + NameTools.SQ(SchemaName));
            sb.AppendLine("  and si.is_primary_key = 1;");
            // A table with no primary key has no foreign keys referencing one, so the cursor
            // assigned nothing, the lookup finds no row, @dropStatement is still null and no drop
            // runs.
            sb.AppendLine("if @dropStatement is not null");
            sb.AppendLine("begin");
            sb.AppendLine("  execute sp_executesql @dropStatement;");
            sb.AppendLine("end");

            return sb.ToString();
        }

    }
    /// <summary>
    /// The constraint is always named "PK_" plus the table name, the same name CreateTableStatement
    /// gives its inline key.
    /// </summary>
    internal class AddPKStatement : DDLStatement
    {
        private List<TableColumn> _primaryKeyMembers = new List<TableColumn>();
        public List<TableColumn> PrimaryKeyMembers
        {
            get { return _primaryKeyMembers; }
            set
            {
                _primaryKeyMembers = value;
                // A null assignment becomes an empty list so GetDDLCode can read Count without a
                // null check.
                if (_primaryKeyMembers == null)
                {
                    _primaryKeyMembers = new List<TableColumn>();
                }
            }
        }

        public override string GetDDLCode()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(CommentText))
            {
                sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
            }
            sb.Append("Alter Table " + NameTools.QualifyTableName(SchemaName, TableName) + " add constraint " + NameTools.EscapeName("PK_" + TableName) + " primary key (");

            // With no members the parentheses are written empty.
            if (_primaryKeyMembers.Count > 0)
            {
                var sep = "";
                foreach (TableColumn c in _primaryKeyMembers)
                {
                    sb.Append(sep + NameTools.EscapeName(c.Name));
                    sep = ", ";
                }
            }

            // AppendLine leaves a trailing line break, unlike the other statements, which end with
            // Append.
            sb.AppendLine(");");

            return sb.ToString();
        }
    }
    /// <summary>
    /// The index name joins the table name directly with the column names, which are separated by
    /// "_": table Orders with columns CustomerId and Date gives IX_OrdersCustomerId_Date before
    /// escaping.
    /// </summary>
    internal class AddIndexStatement : DDLStatement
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
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(CommentText))
            {
                sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
            }
            sb.Append("Create Index " + NameTools.EscapeName("IX_" + TableName + string.Join("_", (from cn in _columns select cn.Name).ToArray())) + " on " + NameTools.QualifyTableName(SchemaName, TableName) + " (");
            var sep = "";
            foreach (var cc in ( from cn in _columns select cn.Name ))
            {
                sb.Append(sep + NameTools.EscapeName(cc));
                sep = ", ";
            }
            sb.Append(");");
            return sb.ToString();
        }
    }
    /// <summary>
    /// Writes up to three groups in a fixed order: drops, then type changes, then additions. Each
    /// group is a separate ALTER TABLE command on its own line, and empty lists are skipped.
    /// </summary>
    internal class AlterTableColsStatement : DDLStatement
    {
        private List<TableColumn> _addColumns = new List<TableColumn>();
        private List<TableColumn> _dropColumns = new List<TableColumn>();
        private List<TableColumn> _changedColumns = new List<TableColumn>();

        public List<TableColumn> AddColumns
        {
            get { return _addColumns; }
            set { _addColumns = value; }
        }

        public List<TableColumn> DropColumns
        {
            get { return _dropColumns; }
            set { _dropColumns = value; }
        }

        public List<TableColumn> ChangedColumns
        {
            get { return _changedColumns; }
            set { _changedColumns = value; }
        }

        public override string GetDDLCode()
        {
            StringBuilder sb;
            var alterTableStatement = "Alter Table " + NameTools.QualifyTableName(SchemaName, TableName) + " ";            

            sb = new StringBuilder();
            if (!string.IsNullOrEmpty(CommentText))
            {
                sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
            }

            // All dropped columns share one command, for example "drop column A, B" with escaped
            // names.
            if (_dropColumns.Count > 0)
            {
                sb.Append(alterTableStatement + " drop column ");
                var sep = "";
                foreach (TableColumn c in _dropColumns)
                {
                    sb.Append(sep + NameTools.EscapeName(c.Name));
                    sep = ", ";
                }
                sb.AppendLine(";");
            }

            if (_changedColumns.Count > 0)
            {
                foreach (TableColumn c in _changedColumns)
                {
                    // ALTER COLUMN takes only the type text from DataType. Defaults and checks
                    // cannot be part of it, so the next two loops add them as separate commands.
                    sb.AppendLine(alterTableStatement + " alter column " + NameTools.EscapeName(c.Name) + " " + c.DataType + ";");
                }

                // Each changed column with a CheckConstraint gets its own unnamed check
                // constraint.
                foreach (TableColumn c in from cc in _changedColumns where cc.CheckConstraint != null select cc)
                {
                    sb.AppendLine(alterTableStatement + " add check (" + c.CheckConstraint.GetDDLCode() + ");");
                }

                foreach (TableColumn c in from cc in _changedColumns where !string.IsNullOrEmpty(cc.DefaultValue) select cc)
                {
                    // DefaultValue is inserted as raw SQL text.
                    sb.AppendLine(alterTableStatement + " add default " + c.DefaultValue + " for " + NameTools.EscapeName(c.Name) + ";");
                }
            }

            if (_addColumns.Count > 0)
            {
                // Added columns use the full TableColumn definition, including any default and
                // check, and all of them go in a single add command.
                sb.Append(alterTableStatement + " add ");
                var sep = "";
                foreach (TableColumn c in _addColumns)
                {
                    sb.Append(sep + c.GetDDLCode());
                    sep = ", ";
                }
                sb.AppendLine(";");
            }

            return sb.ToString();
        }
    }
    /// <summary>
    /// Only SchemaName is used; the table name plays no part.
    /// </summary>
    internal class CreateSchemaStatement : DDLStatement
    {
        public override string GetDDLCode()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(CommentText))
            {
                sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
            }
            sb.Append("create schema " + NameTools.EscapeName(SchemaName) + ";");
            return sb.ToString();
        }

    }
    /// <summary>
    /// Writes the column definitions and then, if there are key members, an inline primary key
    /// constraint named "PK_" plus the table name.
    /// </summary>
    internal class CreateTableStatement : DDLStatement
    {
        private List<TableColumn> _columns = new List<TableColumn>();
        private List<TableColumn> _primaryKeyMembers = new List<TableColumn>();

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

        public List<TableColumn> PrimaryKeyMembers
        {
            get { return _primaryKeyMembers; }
            set
            {
                _primaryKeyMembers = value;
                if (_primaryKeyMembers == null)
                {
                    _primaryKeyMembers = new List<TableColumn>();
                }
            }
        }

        public override string GetDDLCode()
        {

            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(CommentText))
            {
                sb.AppendLine("/*" + CommentText.Replace("*/", "* /") + "*/");
            }
            sb.Append("Create Table " + NameTools.QualifyTableName(SchemaName, TableName) + " (");
            var sep = "";
            foreach (TableColumn c in _columns)
            {
                sb.Append(sep + c.GetDDLCode());
                sep = ", ";
            }

            if (_primaryKeyMembers.Count > 0)
            {
                // sep is ", " here if any column was written, so the constraint follows the last
                // column after a comma. For example, columns Id int and Name varchar(50) with key
                // Id give "(Id int, Name varchar(50),  constraint PK_T primary key (Id));" with
                // the names escaped.
                sb.Append(sep + " constraint " + NameTools.EscapeName("PK_" + TableName) + " primary key (");
                sep = "";
                foreach (TableColumn c in _primaryKeyMembers)
                {
                    sb.Append(sep + NameTools.EscapeName(c.Name));
                    sep = ", ";
                }
                sb.Append(")");
            }

            sb.Append(");");

            return sb.ToString();
        }
    }
    /// <summary>
    /// Renders "name type", then " default value" and " check (...)" when they are present.
    /// DataType and DefaultValue are copied in as raw text.
    /// </summary>
    internal class TableColumn : DDLCodeElement
    {
        public string Name { get; set; }
        public string DataType { get; set; }
        public string DefaultValue { get; set; }
        public ColumnConstraint CheckConstraint { get; set; }

        public override string GetDDLCode()
        {
            var s = new StringBuilder();
            s.Append(NameTools.EscapeName(Name) + " " + DataType);
            if (!string.IsNullOrEmpty(DefaultValue))
            {
                s.Append(" default " + DefaultValue);
            }
            if (CheckConstraint != null)
            {
                s.Append(" check (" + CheckConstraint.GetDDLCode() + ")");
            }

            return s.ToString();
        }
    }
    /// <summary>
    /// Holds a type name and renders it unchanged.
    /// </summary>
    internal class DDLDataType : DDLCodeElement
    {
        public DDLDataType() : base() { }
        public DDLDataType(string typeName) : base()
        {
            Name = typeName;
        }

        public string Name { get; set; }

        public override string GetDDLCode()
        {
            return Name; 
        }
    }
    /// <summary>
    /// One comparison in a chain. Each node writes column, operator and value, then joins the next
    /// node using the text in NextConstraintOperator. For example, Age &gt;= 0 followed by "and"
    /// Age &lt; 150 renders as Age&gt;=0 and Age&lt;150, with Age escaped.
    /// </summary>
    internal class ColumnConstraint
    {
        public TableColumn AppliesTo { get; set; }
        public ConstraintMemberOperator Operator { get; set; }
        public string ConstraintValue { get; set; }
        public ColumnConstraint NextConstraint { get; set; }
        public string NextConstraintOperator { get; set; }

        public string GetDDLCode()
        {
            var sb = new StringBuilder();
            // AppliesTo is a TableColumn; its escaped name is rendered.
            sb.Append(NameTools.EscapeName(AppliesTo.Name));
            // Comparison operators are written without spaces, In and NotIn open a parenthesis
            // that is closed after the value, and any other operator value throws
            // NotImplementedException.
            switch (Operator)
            {
                case ConstraintMemberOperator.Equals:
                    sb.Append("=");
                    break;
                case ConstraintMemberOperator.GreaterThan:
                    sb.Append(">");
                    break;
                case ConstraintMemberOperator.GreaterThanOrEqual:
                    sb.Append(">=");
                    break;
                case ConstraintMemberOperator.LessThan:
                    sb.Append("<");
                    break;
                case ConstraintMemberOperator.LessThanOrEqual:
                    sb.Append("<=");
                    break;
                case ConstraintMemberOperator.Not:
                    sb.Append("!=");
                    break;
                case ConstraintMemberOperator.In:
                    sb.Append(" in (");
                    break;
                case ConstraintMemberOperator.NotIn:
                    sb.Append(" not in (");
                    break;
                default:
                    throw new NotImplementedException();
            }
            // ConstraintValue is inserted raw, so string values must already be quoted and In
            // lists already separated by commas.
            sb.Append(ConstraintValue);
            if (Operator == ConstraintMemberOperator.In || Operator == ConstraintMemberOperator.NotIn)
            {
                sb.Append(")");
            }

            if (NextConstraint != null)
            {
                // The recursion stops at the first node whose NextConstraint is null; AppliesTo
                // must be set on every node in the chain.
                sb.Append(" " + NextConstraintOperator + " " + NextConstraint.GetDDLCode());
            }
            return sb.ToString();
        }
    }

}
