/*
 * Tests the catalog readers (columns, foreign keys, indexes, extended properties, tables,
 * procedures) against the Sample database on the server named by BACKEND_SQL_SERVER, then the jobs
 * built on them: DBML sync, DDL generation, comparison and EDMX documentation. Each job test
 * copies a sample model into a fresh temporary folder through CopySample, which records the folder
 * so Dispose can delete it. RunSync writes the sync preferences beside the model, optionally
 * queues an answer for the options dialog, and runs the sync on a StandDte rooted at that folder.
 * Results are read back from the saved model, its .layout file or the .ddl.sql file the job writes
 * beside it.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using AddinHost;
using DradeTec;
using EnvDTE;
using EnvDTE80;
using IxroTro;
using Xunit;

namespace Tests.Catalog
{
    /// <summary>
    /// The catalog readers and the jobs that rest on them, against the seed catalog [Sample] of the
    /// SQL Server stand-in (stubs/SqlServer/seed.sql), found through the BACKEND_SQL_SERVER setting.
    /// </summary>
    public class CatalogTests : IDisposable
    {
        /// <summary>
        /// Every reader call here passes SQL2008, except the one check that a SQL2012 server is
        /// read the same way.
        /// </summary>
        private const DBServerVersion Version = DBServerVersion.SQL2008;
        /// <summary>
        /// Every element name built or looked up in a DBML model needs this namespace; a bare name
        /// such as "Table" would match nothing.
        /// </summary>
        private static readonly XNamespace Dbml = "http://schemas.microsoft.com/linqtosql/dbml/2007";
        /// <summary>
        /// Set by CopySample to the folder of the latest copy; it stays null in tests that copy
        /// nothing.
        /// </summary>
        private string _folder;

        public void Dispose()
        {
            // The reader and procedure tests copy no sample, so they have no folder to remove.
            if (_folder != null)
            {
                // The recursive delete also takes the preferences, layout and DDL files the jobs
                // wrote beside the copied model.
                Directory.Delete(_folder, true);
            }
        }

        /// <summary>Fails at once when the stand-in does not answer, before a job could prompt for a password.</summary>
        private static string ConnectString()
        {
            // Pooling is off, so closing a connection really drops it instead of keeping it in a
            // pool; the documentation test later drops and re-creates a database on this server.
            string connectString = "Data Source=" + Environment.GetEnvironmentVariable("BACKEND_SQL_SERVER") + ";Initial Catalog=Sample;User ID=sa;Password=sa;Pooling=false";
            using (SqlConnection connection = new SqlConnection(connectString))
            {
                // Open throws when the server does not answer, so the test fails here rather than
                // inside a job.
                connection.Open();
            }
            return connectString;
        }

        /// <summary>A copy of a sample model in a folder of its own, which the stand-in Visual Studio takes as the project.</summary>
        private string CopySample(string name)
        {
            // The GUID in "N" format is 32 hex digits without hyphens, which gives each test its
            // own folder.
            _folder = Path.Combine(Path.GetTempPath(), "catalogtests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            string copy = Path.Combine(_folder, name);
            // Samples come from the Catalog folder under the test output directory; the copy keeps
            // the same file name.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Catalog", name), copy);
            return copy;
        }

        [Fact]
        public void Readers_ReadTheSeedTablesWithTheirKeysIndexesAndDescriptions()
        {
            // ConnectString is called first so an unreachable server fails before any reader runs.
            string cs = ConnectString();

            // Columns come back in ordinal order, and each DBTypeDescription carries nullability,
            // identity, primary key and default, as the expected strings show.
            var columns = DBColumn.GetTableColumns(cs, "dbo.Customer", Version);
            Assert.Equal(new[]
            {
                "1 CustomerID int NOT NULL IDENTITY, PK, identity",
                "2 Name nvarchar(100) NOT NULL",
                "3 Email varchar(255)",
                "4 Notes nvarchar(max)",
                "5 Created datetime, default:(getdate())"
            }, columns.Select(c => c.Ordinal + " " + c.ColName + " " + c.DBTypeDescription));
            // Index 1 is Name, which has a description; Email at index 2 has none, and the reader
            // gives null rather than an empty string.
            Assert.Equal("Display name", columns[1].DescriptionText);
            Assert.Null(columns[2].DescriptionText);

            // Asked for dbo.Customer, the reader also returns the key where Customer is the
            // referenced table: its parent is Sales.Order.
            var foreignKeys = DBForeignKey.GetTableForeignKeys(cs, "dbo.Customer", Version);
            Assert.Equal(new[] { "FK_Order_Customer Sales.Order(CustomerID) -> dbo.Customer(CustomerID) NO_ACTION" },
                foreignKeys.Select(k => k.ConstraintName + " " + k.ParentSchema + "." + k.ParentTable + "(" + string.Join(",", k.ParentColumns) + ") -> "
                    + k.ReferencedSchema + "." + k.ReferencedTable + "(" + string.Join(",", k.ReferencedColumns) + ") " + k.DeleteReferentialActionDesc));

            // The table name is passed bracketed because Order is a keyword; the primary key index
            // is listed first.
            Assert.Equal(new[] { "PK_Order True OrderID", "IX_Order_CustomerID False CustomerID" },
                DBIndex.GetTableIndexes(cs, "Sales.[Order]", Version).Select(i => i.IndexName + " " + i.IsPK + " " + string.Join(",", i.Columns.Select(c => c.ColName))));

            // The documentation's read takes the column properties too; the extended-properties classes only the table's.
            Assert.Equal(new[] { " People who order", "Name Display name" },
                DBExtendedProperty.GetTableExtendedProps(cs, "dbo.Customer", "MS_Description", Version).Select(p => p.ColumnName + " " + p.Value).OrderBy(s => s));
            // With a null property name and the extra true argument, only the table's own property
            // comes back, without the column properties.
            Assert.Equal(new object[] { "People who order" },
                DBExtendedProperty.GetTableExtendedProps(cs, "dbo.Customer", null, true, Version).Select(p => p.Value));

            // The result includes views, marked by IsView; CustomerOrders is the only view in the
            // seed.
            var tables = DBTable.GetDBTables(cs, Version, true, true);
            Assert.Equal("People who order", tables.Single(t => t.TableName == "Customer").DescriptionText);
            Assert.Equal(new[] { "CustomerOrders" }, tables.Where(t => t.IsView).Select(t => t.TableName));
            // A 2012 server, as DBTools.ValidateConnectString accepts it, is read through the same catalog views.
            Assert.Equal(tables.Select(t => t.TableName), DBTable.GetDBTables(cs, DBServerVersion.SQL2012, true, true).Select(t => t.TableName));
        }

        [Fact]
        public void Procedures_AreReadWithTheirParametersAndWrittenToTheModelWithTheirResultShape()
        {
            string cs = ConnectString();
            // Single throws if the procedure is missing or listed twice.
            DBProcedure procedure = DBProcedure.GetProcedures(cs, Version).Single(p => p.ProcedureName == "GetCustomerOrders");
            // FullName joins schema, procedure and parameter name.
            Assert.Equal(new[] { "dbo.GetCustomerOrders.@CustomerID int" }, procedure.Parameters.Select(p => p.FullName + " " + p.DBType));
            Assert.False(procedure.IsComposable);
            // A procedure that is not composable has no ReturnType here; its result shape is
            // written as an ElementType below.
            Assert.Null(procedure.ReturnType);
            // decimal(10,0) keeps its precision and binary its length: plain decimal and binary would be decimal(18,0) and binary(1).
            Assert.Equal(new[] { "decimal(10,0)", "binary(16)" }, DBProcedure.GetProcedures(cs, Version).Single(p => p.ProcedureName == "SetOrderHash").Parameters.Select(p => p.DBType));

            XmlDocument model = new XmlDocument();
            // An empty Database root in the DBML namespace is enough for AddToDBML to add a
            // Function to.
            model.LoadXml("<Database xmlns=\"" + Dbml + "\" />");
            XmlNamespaceManager nsm = new XmlNamespaceManager(model.NameTable);
            // XPath 1.0 cannot match default-namespace elements without a prefix, so the "dbml"
            // prefix is mapped for the queries below.
            nsm.AddNamespace("dbml", Dbml.NamespaceName);
            string memberName;
            // The connect string lets the procedure read its result shape from the server;
            // memberName is not checked.
            procedure.AddToDBML(model, nsm, NamePreferences.GetDefaultPreferences("Catalog.dbml.namePrefs"), false, cs, out memberName, null);

            // The model is reparsed as an XDocument only to query it with LINQ to XML.
            XElement function = XDocument.Parse(model.OuterXml).Root.Element(Dbml + "Function");
            Assert.Equal("dbo.GetCustomerOrders", (string)function.Attribute("Name"));
            Assert.Equal(new[] { "CustomerID int" }, function.Elements(Dbml + "Parameter").Select(p => (string)p.Attribute("Name") + " " + (string)p.Attribute("DbType")));
            // The ElementType columns follow the procedure's result set in order: OrderID, Total,
            // then Name.
            Assert.Equal(new[] { "OrderID", "Total", "Name" }, function.Element(Dbml + "ElementType").Elements(Dbml + "Column").Select(c => (string)c.Attribute("Name")));

            // The designer writes result column types in its own case; that is no change.
            XmlElement column = (XmlElement)model.SelectSingleNode("//dbml:Column", nsm);
            // Only the first Column in the model is altered; HasChanged has to compare DbType
            // without regard to case for the assert below to hold.
            column.SetAttribute("DbType", column.GetAttribute("DbType").ToUpper());
            string oldSignature, newSignature, errorMessage;
            // False here means the upper-cased type was not counted as a difference; the out
            // strings are not checked.
            Assert.False(procedure.HasChanged(model, nsm, (XmlElement)model.SelectSingleNode("dbml:Database/dbml:Function", nsm), cs, out oldSignature, out newSignature, out errorMessage));
        }

        /// <summary>Runs the sync job as its command does once past the protection check, without its dialogs, or with answer given to its options dialog.</summary>
        private static void RunSync(string dbml, bool compareOnly, bool generateDDL, string ignoredView = null, Action<SyncOptions> answer = null, bool droppedForeignKeys = true)
        {
            // The preferences file is named after the model with ".syncPrefs" appended, which is
            // where the job reads them.
            SyncPreferences preferences = SyncPreferences.GetDefaultPreferences(dbml + ".syncPrefs");
            preferences.DroppedForeignKeys = droppedForeignKeys;
            preferences.ConnectString = ConnectString();
            // With no answer the dialog is suppressed; with one, the options dialog shows and the
            // answer drives it.
            preferences.SuppressDialog = answer == null;
            // Starts false, so a later true proves the run replaced these preferences.
            preferences.SavePreferences = false;
            // The passes over new tables and views run only when a view to ignore is given, so
            // only the tests that expect new objects get them.
            preferences.NewTables = ignoredView != null;
            preferences.NewViews = ignoredView != null;
            preferences.NewStoredProcedures = false;
            if (ignoredView != null)
                preferences.IgnoreTables.Add(ignoredView);
            // File.Create overwrites, so each RunSync in one test replaces the previous
            // preferences.
            using (FileStream file = File.Create(dbml + ".syncPrefs"))
            {
                new XmlSerializer(typeof(SyncPreferences)).Serialize(file, preferences);
            }
            if (answer != null)
                Forms.FormsTests.Answer(answer);
            // The StandDte is rooted at the model's folder, which it takes as the project.
            StandDte dte = new StandDte(Path.GetDirectoryName(dbml));
            // compareOnly and generateDDL are passed to the job unchanged.
            DBMLSynchronization.SyncDBMLToDatabase((DTE2)dte.Proxy, (Document)dte.OpenWindow(dbml).Document.Proxy, compareOnly, generateDDL);
        }

        [Fact]
        public void Sync_AddsTheDatabasesColumnAndForeignKeyToTheModelAndDropsTheColumnItLacks()
        {
            string dbml = CopySample("Catalog.dbml");
            // Naming rules with SavePreferences off are saved first, so the last assert shows that
            // the reset in the dialog replaced them.
            NamePreferences names = NamePreferences.GetDefaultPreferences(dbml + ".namePrefs");
            names.SavePreferences = false;
            names.Save(null);
            // Reset in the options, answering Yes to reset the naming rules too; the passes over new
            // tables, views and procedures, which would ask more, are turned off before OK.
            SyncOptions options = null;
            // The dialog is captured so it can be disposed after the run.
            RunSync(dbml, false, false, null, dialog =>
            {
                options = dialog;
                // The Yes answer is queued before the click, because the reset shows its message
                // box modally inside PerformClick.
                Forms.FormsTests.Answer<Form>(box => box.DialogResult = DialogResult.Yes);
                ((Button)dialog.Controls.Find("btnReset", true).Single()).PerformClick();
                // These passes would open further prompts that nothing here answers.
                foreach (string name in new[] { "chkNewTables", "chkNewViews", "chkNewProcs" })
                    ((CheckBox)dialog.Controls.Find(name, true).Single()).Checked = false;
                ((Button)dialog.AcceptButton).PerformClick();
            });
            // Mono leaves the message box owned by the options; disposed here, not by a finalizer at unload.
            options.Dispose();

            // types[0] is Customer and types[1] is Order, in the order of the sample file.
            XElement[] types = XDocument.Load(dbml).Root.Elements(Dbml + "Table").Select(t => t.Element(Dbml + "Type")).ToArray();
            // The model now lists every database column in ordinal order, Email included.
            Assert.Equal(new[] { "CustomerID", "Name", "Email", "Notes", "Created" }, types[0].Elements(Dbml + "Column").Select(c => (string)c.Attribute("Name")));
            // Only the text is compared; case is ignored.
            Assert.Equal("VarChar(255)", (string)types[0].Elements(Dbml + "Column").Single(c => (string)c.Attribute("Name") == "Email").Attribute("DbType"), StringComparer.OrdinalIgnoreCase);
            XElement association = types[1].Elements(Dbml + "Association").Single();
            // The new association sits on Order and points to Customer through CustomerID on both
            // ends.
            Assert.Equal("true CustomerID CustomerID Customer", (string)association.Attribute("IsForeignKey") + " " + (string)association.Attribute("ThisKey") + " " + (string)association.Attribute("OtherKey") + " " + (string)association.Attribute("Type"));
            // The run took the dialog's options and naming rules, whose defaults save themselves.
            Assert.True(SyncPreferences.GetPreferences(dbml).SavePreferences);
            Assert.True(NamePreferences.GetPreferences(dbml).SavePreferences);
        }

        [Fact]
        public void Sync_RemovesTheAssociationsOfOtherClassesToTheClassOfADroppedTable()
        {
            string dbml = CopySample("Catalog.dbml");
            XDocument model = XDocument.Load(dbml);
            // dbo.Gone is a table the database lacks, so the sync removes it.
            model.Root.Add(new XElement(Dbml + "Table", new XAttribute("Name", "dbo.Gone"), new XAttribute("Member", "Gones"), new XElement(Dbml + "Type", new XAttribute("Name", "Gone"),
                new XElement(Dbml + "Column", new XAttribute("Name", "CustomerID"), new XAttribute("Type", "System.Int32"), new XAttribute("DbType", "Int NOT NULL"), new XAttribute("IsPrimaryKey", "true")))));
            // The Customer class gets an association whose Type is the class about to be removed.
            model.Root.Element(Dbml + "Table").Element(Dbml + "Type").Add(new XElement(Dbml + "Association", new XAttribute("Name", "Customer_Gone"), new XAttribute("Member", "Gones"), new XAttribute("ThisKey", "CustomerID"), new XAttribute("OtherKey", "CustomerID"), new XAttribute("Type", "Gone")));
            model.Save(dbml);
            // Dropped tables are taken out but dropped foreign keys are not: the class's removal takes its associations.
            RunSync(dbml, false, false, droppedForeignKeys: false);

            // No association anywhere may still point at the Gone class.
            Assert.Empty(XDocument.Load(dbml).Descendants(Dbml + "Association").Where(a => (string)a.Attribute("Type") == "Gone"));
        }

        [Fact]
        public void Sync_PlacesTheShapesOfTheTablesItAddsApartInTheDiagram()
        {
            string dbml = CopySample("Catalog.dbml");
            XDocument model = XDocument.Load(dbml);
            // With every table removed, the sync offers Customer and Order as new tables.
            model.Root.Elements(Dbml + "Table").Remove();
            // Each call saves the table-less model again, so both runs start from the same model
            // while the .layout file from the first run stays.
            Func<decimal[][]> sync = () =>
            {
                model.Save(dbml);
                // The list of new tables offers both, checked.
                Forms.FormsTests.Answer<TableList>(dialog => ((System.Windows.Forms.Button)dialog.AcceptButton).PerformClick());
                // CustomerOrders is on the ignore list, so only the two tables are added.
                RunSync(dbml, false, false, "dbo.CustomerOrders");
                // The layout elements carry no namespace; absoluteBounds is parsed with the
                // invariant culture so a comma decimal separator cannot break it.
                return XDocument.Load(dbml + ".layout").Descendants("classShape")
                    .Select(s => ((string)s.Attribute("absoluteBounds")).Split(',').Select(n => decimal.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToArray();
            };

            // Bounds are "x, y, width, height"; the model had no diagram, so both shapes are new.
            decimal[][] shapes = sync();
            Assert.Equal(2, shapes.Length);
            // Two rectangles are apart when one ends left of, right of, above or below the other;
            // a shape at x 1 with width 2 ends at 3, so one starting at 3 passes.
            Assert.True(shapes[0][0] + shapes[0][2] <= shapes[1][0] || shapes[1][0] + shapes[1][2] <= shapes[0][0]
                || shapes[0][1] + shapes[0][3] <= shapes[1][1] || shapes[1][1] + shapes[1][3] <= shapes[0][1], "the shapes overlap");

            // A diagram wider than high takes the new shapes in a row, each a 1.5 gap past the one before.
            File.WriteAllText(dbml + ".layout", "<ordesignerObjectsDiagram absoluteBounds=\"0, 0, 30, 10\"><DataContextMoniker Name=\"/Dc\" />"
                + "<nestedChildShapes><classShape absoluteBounds=\"0, 0, 20, 1\" /></nestedChildShapes></ordesignerObjectsDiagram>");
            // The second run still offers both tables, so shapes[1] and shapes[2] are the new
            // ones.
            shapes = sync();
            // For instance, with shapes[1] at x 21.5 and width 2, shapes[2] must sit exactly at x
            // 25.
            Assert.Equal(shapes[1][0] + shapes[1][2] + 1.5M, shapes[2][0]);
        }

        [Fact]
        public void GenerateDDL_WritesTheAlterForTheColumnTheDatabaseLacks_AndLeavesTheModelAsItWas()
        {
            string dbml = CopySample("Catalog.dbml");
            // Two keys from Order to Customer that the database lacks.
            XDocument model = XDocument.Load(dbml);
            XElement order = model.Root.Elements(Dbml + "Table").Single(t => (string)t.Attribute("Name") == "Sales.[Order]").Element(Dbml + "Type");
            // The two columns are nullable ints, each with a foreign-key association to Customer's
            // CustomerID.
            foreach (string key in new[] { "BillToID", "ShipToID" })
            {
                order.Add(new XElement(Dbml + "Column", new XAttribute("Name", key), new XAttribute("Type", "System.Int32"), new XAttribute("DbType", "Int"), new XAttribute("CanBeNull", "true")));
                order.Add(new XElement(Dbml + "Association", new XAttribute("Name", "Customer_Order_" + key), new XAttribute("Member", key), new XAttribute("ThisKey", key), new XAttribute("OtherKey", "CustomerID"), new XAttribute("Type", "Customer"), new XAttribute("IsForeignKey", "true")));
            }
            model.Save(dbml);
            // The file text is kept to show that a compare-only run leaves the model as it was.
            string before = File.ReadAllText(dbml);
            // compareOnly and generateDDL are both on: the differences are scripted, not written
            // to the model.
            RunSync(dbml, true, true);

            // The DDL file name starts with the model name and an underscore; Single requires the
            // run to have written exactly one.
            string ddl = File.ReadAllText(Directory.GetFiles(Path.GetDirectoryName(dbml), "Catalog.dbml_*.ddl.sql").Single());
            // The model has a Fax column the database lacks; the brackets around the name may or
            // may not be there.
            Assert.Matches(new Regex(@"Alter Table dbo\.Customer\s+add\s+\[?Fax\]?\s+nvarchar\(20\)", RegexOptions.IgnoreCase), ddl);
            // Constraint names follow the pattern FK, parent table, referenced table, column, and
            // come in the order the associations were added.
            Assert.Equal(new[] { "FK_Order_Customer_BillToID", "FK_Order_Customer_ShipToID" }, Regex.Matches(ddl, @"add constraint (\S+) foreign key").Cast<Match>().Select(m => m.Groups[1].Value));
            // The model file is compared byte for byte as text.
            Assert.Equal(before, File.ReadAllText(dbml));
        }

        [Fact]
        public void Compare_DropsTheTableTheModelLacks_ButNotAViewOnTheIgnoreList()
        {
            string dbml = CopySample("Catalog.dbml");
            XDocument model = XDocument.Load(dbml);
            // Removing Order leaves a database table the model lacks, which the comparison scripts
            // as a drop.
            model.Root.Elements(Dbml + "Table").Single(t => (string)t.Attribute("Name") == "Sales.[Order]").Remove();
            // A column with no name, whose member is a keyword, is given the escaped member name.
            model.Root.Element(Dbml + "Table").Element(Dbml + "Type").Add(new XElement(Dbml + "Column", new XAttribute("Member", "Key"), new XAttribute("Type", "System.Int32"), new XAttribute("DbType", "Int")));
            model.Save(dbml);
            // CustomerOrders is on the ignore list, so the view gets no statement even though the
            // model lacks it.
            RunSync(dbml, true, true, "dbo.CustomerOrders");
            // The saved model gives the column the bracketed Name "[Key]".
            Assert.Equal("[Key]", (string)XDocument.Load(dbml).Descendants(Dbml + "Column").Single(c => (string)c.Attribute("Member") == "Key").Attribute("Name"));

            string ddl = File.ReadAllText(Directory.GetFiles(Path.GetDirectoryName(dbml), "Catalog.dbml_*.ddl.sql").Single());
            Assert.Contains("Drop Table Sales.[Order];", ddl);
            // No statement of any kind may name the ignored view.
            Assert.DoesNotContain("CustomerOrders", ddl);
        }

        [Fact]
        public void EDMXDocumentation_WritesTheTableAndColumnDescriptionsAndIndexes()
        {
            string edmx = CopySample("Catalog.edmx");
            XmlDocument model = new XmlDocument();
            model.Load(edmx);
            EDMXVersionEnum edmxVersion;
            // GetNamespaceManager reports the EDMX version and returns a manager with the model's
            // prefixes, such as the map prefix used below.
            XmlNamespaceManager nsm = EDMXUtils.GetNamespaceManager(model, out edmxVersion);
            nsm.AddNamespace("garbelio", "http://schemas.example/edmxtools");
            DocumentationPreferences preferences = DocumentationPreferences.GetDefaultPreferences(edmx + ".docPrefs");
            preferences.ConnectString = ConnectString();
            // The preference stores the server version as an int.
            preferences.DBServerVersion = (int)Version;

            DTE2 dte = (DTE2)new StandDte(Path.GetDirectoryName(edmx)).Proxy;
            // The output pane and status bar come from the StandDte; the documentation is written
            // into the loaded XmlDocument, not into the file.
            SchemaDocumentation.UpdateEDMXDocumentation(dte, model, nsm, dte.ToolWindows.OutputWindow.OutputWindowPanes.Add("Documentation"), dte.StatusBar, null, preferences);

            XNamespace edm = "http://schemas.microsoft.com/ado/2008/09/edm";
            XElement entity = XDocument.Parse(model.OuterXml).Descendants(edm + "EntityType").Single();
            // The entity summary is "schema.table: description", then "Indexes:" and each index
            // with its columns, one per line.
            Assert.Equal("dbo.Customer: People who order\nIndexes:\nPK_Customer (CustomerID)", (string)entity.Element(edm + "Documentation").Element(edm + "Summary"));
            // Each property summary starts with its schema, table and column; CustomerID gets its
            // primary key index and Name its description.
            Assert.Equal(new[] { "dbo.Customer.CustomerID: PK_Customer (CustomerID)", "dbo.Customer.Name: Display name" },
                entity.Elements(edm + "Property").Select(p => (string)p.Element(edm + "Documentation").Element(edm + "Summary")));

            // A column named escaped, as the DBML sync writes [Order], finds its description too; a database
            // of its own holds that column.
            using (SqlConnection connection = new SqlConnection(preferences.ConnectString))
            {
                connection.Open();
                // The database is dropped first if it exists, so a rerun starts from an empty one.
                new SqlCommand("IF DB_ID(N'CatalogDocs') IS NOT NULL DROP DATABASE [CatalogDocs]; CREATE DATABASE [CatalogDocs];", connection).ExecuteNonQuery();
                connection.ChangeDatabase("CatalogDocs");
                // The extended property hangs on the column named Order in the new database.
                new SqlCommand("CREATE TABLE dbo.Customer (CustomerID int NOT NULL, [Order] int NULL); EXEC sys.sp_addextendedproperty N'MS_Description', N'Place in line', N'SCHEMA', N'dbo', N'TABLE', N'Customer', N'COLUMN', N'Order';", connection).ExecuteNonQuery();
            }
            // The replace only works because the connect string contains "Catalog=Sample" exactly
            // as written.
            preferences.ConnectString = preferences.ConnectString.Replace("Catalog=Sample", "Catalog=CatalogDocs");
            ((XmlElement)model.SelectSingleNode("//map:ScalarProperty[@Name='Name']", nsm)).SetAttribute("ColumnName", "[Order]");
            SchemaDocumentation.UpdateEDMXDocumentation(dte, model, nsm, dte.ToolWindows.OutputWindow.OutputWindowPanes.Add("Documentation"), dte.StatusBar, null, preferences);
            // The summary keeps the brackets in the column name and still finds the description.
            Assert.Equal("dbo.Customer.[Order]: Place in line", (string)XDocument.Parse(model.OuterXml).Descendants(edm + "Property").Single(p => (string)p.Attribute("Name") == "Name").Element(edm + "Documentation").Element(edm + "Summary"));
        }
    }
}
