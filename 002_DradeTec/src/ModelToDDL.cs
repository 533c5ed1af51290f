/*
 * Collects schema-change actions as statement objects in one SQL DDL provider, then renders them
 * into a timestamped .ddl.sql script. Callers call the Add, Drop and Change methods one by one,
 * and each appends to the provider's CodeStatements list in call order, which is the order the
 * provider receives them. Column details come from model XML: DBML Column elements (Name, DbType,
 * IsDbGenerated, IsPrimaryKey) or SSDL Property elements (Name, Type, Nullable, MaxLength,
 * StoreGeneratedPattern). Some methods read back statements already queued, so the order of calls
 * affects their results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradeTec.DDLProvider;
using System.Xml;
using System.IO;

namespace DradeTec
{
	internal class ModelToDDL
	{
		private GarbelioSQLDDLProvider _ddlProvider;

		public ModelToDDL()
		{
			_ddlProvider = new GarbelioSQLDDLProvider();
			// The header text records the creation time and the tool's version. Both are fixed
			// when this instance is built, not when the script is saved.
			_ddlProvider.CommentText = "\r\n *** Generated " + DateTime.Now.ToString("dd MMM yyyy HH:mm:ss") + " by Garbelio DBML/EDMX Tools version " + VersionChecker.GetVersionNumber() + "\r\n *** Please read and verify the actions performed by this script before applying to your database. \r\n";
		}

		public string SaveDDL(string baseFileName)
		{
			// The suffix is the year without century and without a leading zero ('y'), then month,
			// day and time, so a base name 'model' gives model_<y><MM><dd>_<HHmmss>.ddl.sql. Two
			// saves within the same second target the same name, and StreamWriter overwrites that
			// file.
			string targetFileName = baseFileName + "_" + DateTime.Now.ToString("yMMdd_HHmmss") + ".ddl.sql";

			StreamWriter sw = new StreamWriter(targetFileName);
			sw.Write(_ddlProvider.GetSQLDDL());
			sw.Flush();
			sw.Close();

			return targetFileName;
		}

		public List<string> GetTablesWithDroppedPK()
		{
			// Matches the exact DropTablePKStatement type only and returns schema-qualified names
			// in queue order. A table whose key was dropped twice appears twice.
			List<string> result = this._ddlProvider.CodeStatements
									.Where(stmt => stmt.GetType() == typeof(DropTablePKStatement))
									.Select(stmt => NameTools.QualifyTableName(stmt.SchemaName, stmt.TableName))
									.ToList();

			return result;
		}

		public GarbelioSQLDDLProvider DDLProvider
		{
			get { return _ddlProvider; }
			private set { }
		}

		public void DropTable(string schemaName, string tableName, string commentText)
		{
			_ddlProvider.CodeStatements.Add(new DropTableStatement() { SchemaName = schemaName, TableName = tableName, CommentText = commentText });	
		}

		public bool DropColumn(string schemaName, string tableName, XmlElement column, string commentText)
		{			
			// Skips the column drop when a DropTableStatement for the same schema and table is
			// already queued, since dropping the table removes its columns. Names compare
			// case-sensitively, and DropTable must be called before DropColumn for this check to
			// see it. The return value tells whether a statement was added.
			if (
					_ddlProvider.CodeStatements
						.Where(cs => cs.GetType() == typeof(DropTableStatement) && cs.SchemaName == schemaName && cs.TableName == tableName)
						.Count() == 0
				)
			{
				AlterTableColsStatement stmt =	new AlterTableColsStatement()
													{ 
														SchemaName = schemaName, 
														TableName = tableName, 
														CommentText = commentText 
													};
				stmt.DropColumns.Add(DBMLColumnToDDLColumn(column));

				_ddlProvider.CodeStatements.Add(stmt);
				return true;
			}

			return false;
		}

		public void AddDBMLTable(string schemaName, string tableName, XmlElement typeElement, XmlNamespaceManager nsm, string commentText)
		{
			CreateTableStatement cts = new CreateTableStatement() { SchemaName = schemaName, TableName = tableName, CommentText = commentText };
			_ddlProvider.CodeStatements.Add(cts);

			TableColumn tc;
			// IsPrimaryKey is compared case-insensitively, so 'True' also marks a key member. The
			// key keeps the column order of the DBML.
			foreach (XmlElement column in typeElement.SelectNodes("dbml:Column", nsm))
			{
				tc = DBMLColumnToDDLColumn(column);
				cts.Columns.Add(tc);

				if (column.GetAttribute("IsPrimaryKey").Equals("true", StringComparison.InvariantCultureIgnoreCase))
				{
					cts.PrimaryKeyMembers.Add(tc);
				}
			}	
		}

		public void AddSSDLTable(string schemaName, string tableName, XmlElement typeElement, XmlNamespaceManager nsm, string commentText)
		{
			CreateTableStatement cts = new CreateTableStatement() { SchemaName = schemaName, TableName = tableName, CommentText = commentText };
			_ddlProvider.CodeStatements.Add(cts);

			TableColumn tc;
			foreach (XmlElement column in typeElement.SelectNodes("ssdl:Property", nsm))
			{
				tc = SSDLColumnToDDLColumn(column);
				cts.Columns.Add(tc);
			}
			
			foreach (XmlElement keyMember in typeElement.SelectNodes("ssdl:Key/ssdl:PropertyRef", nsm))
			{
				// Each PropertyRef is matched by exact name to a column read above. A name with no
				// match adds null, and two properties with the same name make SingleOrDefault
				// throw.
				cts.PrimaryKeyMembers.Add(cts.Columns.Where(c => c.Name == keyMember.GetAttribute("Name")).SingleOrDefault());
			}			
		}


		public void ChangeColumn(string schemaName, string tableName, XmlElement column, string commentText, bool autoGenChanged)
		{
			AlterTableColsStatement stmt = new AlterTableColsStatement() 
												{ 
													SchemaName = schemaName, 
													TableName = tableName, 
													CommentText = commentText
												};

			TableColumn tc = DBMLColumnToDDLColumn(column);
			// Unless the auto-generation setting changed, the default derived from IsDbGenerated
			// is cleared, so the change statement carries only the name and type.
			if (!autoGenChanged)
			{
				tc.DefaultValue = null;
			}
			
			stmt.ChangedColumns.Add(tc);
			_ddlProvider.CodeStatements.Add(stmt);
		}

		public void AddColumn(string schemaName, string tableName, XmlElement column, string commentText)
		{
			AlterTableColsStatement stmt = new AlterTableColsStatement()
												{
													SchemaName = schemaName,
													TableName = tableName,
													CommentText = commentText
												};
			stmt.AddColumns.Add(DBMLColumnToDDLColumn(column));
			_ddlProvider.CodeStatements.Add(stmt);
		}

		public void DropPK(string schemaName, string tableName, string commentText)
		{
			DropTablePKStatement stmt = new DropTablePKStatement()
			{
				SchemaName = schemaName,
				TableName = tableName,
				CommentText = commentText
			};
			_ddlProvider.CodeStatements.Add(stmt);
		}

		public void AddPK(string schemaName, string tableName, XmlNodeList columns, string commentText)
		{
			AddPKStatement stmt = new AddPKStatement() 
									{ 
										SchemaName = schemaName, 
										TableName = tableName, 
										CommentText = commentText 
									};

			// Each element is converted as a DBML column, so it needs Name and DbType attributes.
			// An empty list queues a key with no members.
			foreach (XmlElement pkColumn in columns)
			{
				stmt.PrimaryKeyMembers.Add(DBMLColumnToDDLColumn(pkColumn));
			}

			_ddlProvider.CodeStatements.Add(stmt);
		}

		public void DropFK(string schemaName, string tableName, string constraintName, string commentText)
		{
			DropForeignKeyStatement stmt =	new DropForeignKeyStatement()
												{
													SchemaName = schemaName, 
													TableName = tableName, 
													ConstraintName = constraintName, 
													CommentText = commentText 
												};

			_ddlProvider.CodeStatements.Add(stmt);
		}

		public void AddFK(string schemaName, string tableName, string constraintName, string referencedTableSchema, string referencedTableName, List<string> parentColumns, List<string> referencedColumns, string commentText)
		{
			AddForeignKeyStatement stmt =	new AddForeignKeyStatement()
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

			_ddlProvider.CodeStatements.Add(stmt);
		}

		internal void AddIndex(string schemaName, string fkTableName, List<string> memberColumns, string commentText)
		{
			List<TableColumn> columns = new List<TableColumn>();

			foreach (string s in memberColumns)
			{
				// Index columns carry only a name; their type and default stay unset.
				columns.Add(new TableColumn() { Name = s });
			}

			AddIndexStatement stmt = new AddIndexStatement() { SchemaName = schemaName, TableName = fkTableName, Columns = columns, CommentText = commentText };
			_ddlProvider.CodeStatements.Add(stmt);
		}

		private TableColumn DBMLColumnToDDLColumn(XmlElement column)
		{
			TableColumn tc = new TableColumn()
								{
									Name = column.GetAttribute("Name"),
									DataType = column.GetAttribute("DbType")
								};
			
			// Only DbGenerated columns get a default, chosen by type prefix. 'UniqueIdentifier NOT
			// NULL' gets newsequentialid(), and any type starting with datetime (datetime2 too)
			// gets getdate(). Others, such as an int identity, get none.
			if (column.GetAttribute("IsDbGenerated").Equals("true", StringComparison.InvariantCultureIgnoreCase))
			{
				if (tc.DataType.StartsWith("uniqueidentifier", StringComparison.InvariantCultureIgnoreCase))
				{
					tc.DefaultValue = "newsequentialid()";
				}
				else if (tc.DataType.StartsWith("datetime", StringComparison.InvariantCultureIgnoreCase))
				{
					tc.DefaultValue = "getdate()";
				}
			}

			return tc;
		}
		private TableColumn SSDLColumnToDDLColumn(XmlElement column)
		{
			TableColumn tc = new TableColumn()
			{
				Name = column.GetAttribute("Name")
			};

			string dataType = column.GetAttribute("Type");
			// Only the literal 'false', in any case, makes the column not nullable. A missing
			// attribute counts as nullable.
			bool nullable = (column.GetAttribute("Nullable").ToLower() != "false");
			int maxLength = 0;
			// A missing MaxLength leaves 0, so no length suffix is added; "Max" adds "(max)".
			Int32.TryParse(column.GetAttribute("MaxLength"), out maxLength);
			string pattern = column.GetAttribute("StoreGeneratedPattern");

			// For example, Type 'nvarchar' with MaxLength '50' and Nullable 'false' builds
			// 'nvarchar(50) not null'. An int key with Nullable 'false' and StoreGeneratedPattern
			// 'Identity' builds 'int not null identity'.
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
				dataType = dataType + " not null";
			}
			if (pattern.Equals("identity", StringComparison.InvariantCultureIgnoreCase))
			{
				dataType = dataType + " identity";
			}

			tc.DataType = dataType;

			return tc;
		}

		internal void AddSchema(string schemaName, string commentText)
		{
			CreateSchemaStatement stmt = new CreateSchemaStatement()
											{
												SchemaName = schemaName,
												CommentText = commentText
											};
			_ddlProvider.CodeStatements.Add(stmt);
		}
	}

}
