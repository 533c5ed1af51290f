/*
 * Builds a database change script by queueing statement objects on one DDL provider, then writing
 * the provider's rendered SQL to a timestamped file. Callers add statements one at a time through
 * the Drop, Add and Change methods, which turn DBML Column or SSDL Property elements into
 * TableColumn values. The provider keeps the statements in CodeStatements in the order they were
 * added. SaveDDL comes last and writes whatever has been queued. DropColumn and
 * GetTablesWithDroppedPK read the queue back, so what they do depends on earlier calls.
 */
namespace IxroTro
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;
    using DDLProvider;

    internal class ModelToDDL
    {
        /// <summary>
        /// The single provider whose CodeStatements list collects every statement for this
        /// instance. It is created in the constructor and never replaced.
        /// </summary>
        private readonly GarbelioSQLDDLProvider _ddlProvider;

        public ModelToDDL()
        {
            this._ddlProvider = new GarbelioSQLDDLProvider();
            // Script header text. The generation time and tool version are taken when this
            // instance is created, not when SaveDDL runs.
            this._ddlProvider.CommentText =
                "\r\n *** Generated " + DateTime.Now.ToString("dd MMM yyyy HH:mm:ss") + " by Garbelio DBML/EDMX Tools version " + VersionChecker.GetVersionNumber() + "\r\n " +
                "*** Please read and verify the actions performed by this script before applying to your database. \r\n";
        }

        public string SaveDDL(string baseFileName)
        {
            // The name is the base name, an underscore, a two-digit-year date and a time to the
            // second, then ".ddl.sql". Saves made in different seconds therefore get different
            // file names.
            string saveFileName =
                baseFileName + "_" + DateTime.Now.ToString("yyMMdd_HHmmss") + ".ddl.sql";

            // StreamWriter creates or overwrites the file, and the whole script is taken from the
            // provider as one string.
            StreamWriter sw = new StreamWriter(saveFileName);
            sw.Write(this._ddlProvider.GetSQLDDL());
            sw.Flush();
            sw.Close();

            return saveFileName;
        }

        public List<string> GetTablesWithDroppedPK()
        {
            // The test matches the exact runtime type, so statements of classes derived from
            // DropTablePKStatement are not counted. A table appears once for each queued PK drop.
            List<string> tables =
                (from stmt in _ddlProvider.CodeStatements
                 where stmt.GetType() == typeof(DropTablePKStatement)
                 select NameTools.QualifyTableName(stmt.SchemaName, stmt.TableName)).ToList();

            return tables;
        }

        public GarbelioSQLDDLProvider DDLProvider
        {
            get
            {
                return _ddlProvider;
            }
            private set { }
        }

        public void DropTable(string schemaName, string tableName, string commentText)
        {
            DropTableStatement td = new DropTableStatement { SchemaName = schemaName, TableName = tableName, CommentText = commentText };
            this._ddlProvider.CodeStatements.Add(td);
        }

        public bool DropColumn(string schemaName, string tableName, XmlElement column, string commentText)
        {
            // A column drop is queued only when no DropTableStatement for the same schema and
            // table is already queued. DropTable must therefore come first for the suppression to
            // apply. A false return means nothing was queued.
            if (_ddlProvider.CodeStatements.Where(cs => cs.GetType() == typeof(DropTableStatement) && cs.SchemaName == schemaName && cs.TableName == tableName).Count() == 0)
            {
                AlterTableColsStatement td = new AlterTableColsStatement { SchemaName = schemaName, TableName = tableName, CommentText = commentText };
                td.DropColumns.Add(DBMLColumnToDDLColumn(column));
                this._ddlProvider.CodeStatements.Add(td);
                return true;
            }
            else
            {
                return false;
            }
        }

        public void AddDBMLTable(string schemaName, string tableName, XmlElement typeElement, XmlNamespaceManager nsm, string commentText)
        {
            // The statement is queued before its columns are filled. The columns are added to this
            // same object, so they still reach the script.
            CreateTableStatement ctd = new CreateTableStatement { SchemaName = schemaName, TableName = tableName, CommentText = commentText };
            this._ddlProvider.CodeStatements.Add(ctd);

            foreach (XmlElement column in typeElement.SelectNodes("dbml:Column", nsm))
            {
                TableColumn ddlColumn = DBMLColumnToDDLColumn(column);
                ctd.Columns.Add(ddlColumn);
                if (column.GetAttribute("IsPrimaryKey").Equals("true", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The same TableColumn instance goes into both Columns and PrimaryKeyMembers,
                    // so a key column is shared by reference rather than copied.
                    ctd.PrimaryKeyMembers.Add(ddlColumn);
                }
            }
        }

        public void AddSSDLTable(string schemaName, string tableName, XmlElement typeElement, XmlNamespaceManager nsm, string commentText)
        {
            CreateTableStatement ctd = new CreateTableStatement { SchemaName = schemaName, TableName = tableName, CommentText = commentText };
            this._ddlProvider.CodeStatements.Add(ctd);

            foreach (XmlElement column in typeElement.SelectNodes("ssdl:Property", nsm))
            {
                TableColumn ddlColumn = SSDLColumnToDDLColumn(column);
                ctd.Columns.Add(ddlColumn);
            }

            // This loop runs after every Property has been converted, because each key reference
            // is looked up by Name in ctd.Columns.
            foreach (XmlElement keyMember in typeElement.SelectNodes("ssdl:Key/ssdl:PropertyRef", nsm))
            {
                ctd.PrimaryKeyMembers.Add(
                    ctd.Columns.Where(c => c.Name == keyMember.GetAttribute("Name")).SingleOrDefault()
                    );
            }
        }

        public void ChangeColumn(string schemaName, string tableName, XmlElement column, string commentText, bool autoGenChanged)
        {
            AlterTableColsStatement td = new AlterTableColsStatement { SchemaName = schemaName, TableName = tableName, CommentText = commentText };
            TableColumn ddlColumn = DBMLColumnToDDLColumn(column);
            if (!autoGenChanged)
            {
                // When autogeneration did not change, the default produced by
                // DBMLColumnToDDLColumn is removed, so the column change adds no default.
                ddlColumn.DefaultValue = null;
            }
            td.ChangedColumns.Add(ddlColumn);
            this._ddlProvider.CodeStatements.Add(td);
        }

        public void AddColumn(string schemaName, string tableName, XmlElement column, string commentText)
        {
            AlterTableColsStatement td = new AlterTableColsStatement { SchemaName = schemaName, TableName = tableName, CommentText = commentText };
            td.AddColumns.Add(DBMLColumnToDDLColumn(column));
            this._ddlProvider.CodeStatements.Add(td);
        }

        public void DropPK(string schemaName, string tableName, string commentText)
        {
            DropTablePKStatement td = new DropTablePKStatement { SchemaName = schemaName, TableName = tableName, CommentText = commentText };
            this._ddlProvider.CodeStatements.Add(td);
        }

        public void AddPK(string schemaName, string tableName, XmlNodeList columns, string commentText)
        {
            AddPKStatement td = new AddPKStatement { SchemaName = schemaName, TableName = tableName, CommentText = commentText };

            foreach (XmlElement pk in columns)
            {
                // Each node is read as a DBML Column element, so its DbType and IsDbGenerated
                // attributes also shape the key member.
                td.PrimaryKeyMembers.Add(DBMLColumnToDDLColumn(pk));
            }

            this._ddlProvider.CodeStatements.Add(td);
        }

        public void DropFK(string schemaName, string tableName, string constraintName, string commentText)
        {
            DropForeignKeyStatement td = new DropForeignKeyStatement
            {
                SchemaName = schemaName,
                TableName = tableName,
                ConstraintName = constraintName,
                CommentText = commentText
            };

            this._ddlProvider.CodeStatements.Add(td);
        }

        public void AddFK(string schemaName, string tableName, string constraintName, string referencedTableSchema, string referencedTableName, List<string> parentColumns, List<string> referencedColumns, string commentText)
        {
            AddForeignKeyStatement td = new AddForeignKeyStatement
            {
                SchemaName = schemaName,
                TableName = tableName,
                ConstraintName = constraintName,
                ReferencedTableSchema = referencedTableSchema,
                ReferencedTableName = referencedTableName,
                ParentColumns = parentColumns,
                ReferencedColumns = referencedColumns,
                CommentText = commentText
            };

            this._ddlProvider.CodeStatements.Add(td);
        }

        internal void AddIndex(string schemaName, string fkTableName, List<string> memberColumns, string commentText)
        {
            // Index members carry only a name, with no data type or default.
            List<TableColumn> Columns = new List<TableColumn>();
            foreach (string c in memberColumns)
            {
                Columns.Add(new TableColumn()
                {
                    Name = c
                });
            }

            AddIndexStatement td = new AddIndexStatement
            {
                SchemaName = schemaName,
                TableName = fkTableName,
                Columns = Columns,
                CommentText = commentText
            };

            this._ddlProvider.CodeStatements.Add(td);
        }

        private TableColumn DBMLColumnToDDLColumn(XmlElement column)
        {
            // DataType is the DbType attribute exactly as written. A generated column gets a
            // default only for the two type prefixes below. For example, a generated "DateTime2"
            // column matches the case-insensitive "datetime" prefix and gets getdate(), while a
            // generated int column gets no default.
            TableColumn ddlColumn = new TableColumn { Name = column.GetAttribute("Name"), DataType = column.GetAttribute("DbType") };
            if (column.GetAttribute("IsDbGenerated").Equals("true", StringComparison.InvariantCultureIgnoreCase))
            {
                if (ddlColumn.DataType.StartsWith("uniqueidentifier", StringComparison.InvariantCultureIgnoreCase))
                {
                    ddlColumn.DefaultValue = "newsequentialid()";
                }
                else if (ddlColumn.DataType.StartsWith("datetime", StringComparison.InvariantCultureIgnoreCase))
                {
                    ddlColumn.DefaultValue = "getdate()";
                }
            }
            return ddlColumn;
        }

        private TableColumn SSDLColumnToDDLColumn(XmlElement column)
        {
            TableColumn ddlColumn = new TableColumn { Name = column.GetAttribute("Name") };
            string dataType = column.GetAttribute("Type");
            // The column counts as nullable unless the attribute reads "false" in any casing. A
            // missing attribute reads as empty, which counts as nullable.
            bool nullable = column.GetAttribute("Nullable").ToLower() != "false";

            int maxLength = 0;
            // A missing MaxLength parses to 0 and adds no length, and "Max" adds "(max)", so
            // "nvarchar" with MaxLength 50 becomes "nvarchar(50)".
            int.TryParse(column.GetAttribute("MaxLength"), out maxLength);

            string generatedType = column.GetAttribute("StoreGeneratedPattern");


            // Type "nvarchar", MaxLength "50", Nullable "false" and StoreGeneratedPattern
            // "Identity" give "nvarchar(50) not null identity". The suffixes are appended in this
            // order: length, then not null, then identity.
            if (maxLength > 0)
            {
                dataType = dataType + "(" + maxLength.ToString() + ")";
            }
            else if (column.GetAttribute("MaxLength").Equals("max", StringComparison.InvariantCultureIgnoreCase))
            {
                dataType = dataType + "(max)";
            }

            if (!nullable)
            {
                dataType += " not null";
            }

            if (generatedType.Equals("identity", StringComparison.InvariantCultureIgnoreCase))
            {
                dataType += " identity";
            }

            ddlColumn.DataType = dataType;
            return ddlColumn;
        }

        internal void AddSchema(string schemaName, string commentText)
        {
            // Queued like every other statement; where it lands relative to table statements
            // depends on when the caller makes this call.
            CreateSchemaStatement td = new CreateSchemaStatement { SchemaName = schemaName, CommentText = commentText };
            this._ddlProvider.CodeStatements.Add(td);
        }
    }
}
