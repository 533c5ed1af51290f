/*
 * Runs the add-in inside a scripted Visual Studio automation host. A shared HostFixture copies the
 * sample models into a fresh temp folder and starts one AddinSession on the dbml copy, and every
 * test reuses that session through xUnit's class fixture. Tests switch the active window with
 * Activate, then either call Exec and QueryStatus by command name or call the cleanup and DDL jobs
 * directly with the session's DTE proxy. Modal dialogs are answered by AnswerDialog, which must be
 * registered before the call that shows the dialog. Results are checked by reloading the written
 * files as XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AddinHost;
using EnvDTE;
using EnvDTE80;
using IxroTro;
using Extensibility;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The add-in loaded as the example host loads it (ext_cm_CommandLine), over a copy of the
    /// stand-in's samples. One session for all: Connect keeps the host's objects in statics.
    /// </summary>
    public class HostFixture : IDisposable
    {
        public HostFixture()
        {
            // A GUID-named folder keeps each run apart, and because the tests write into the
            // copies, the sample files themselves are not changed.
            Folder = Path.Combine(Path.GetTempPath(), "hosttests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the base directory one level at a time until it reaches the directory
            // holding stubs/VisualStudio/samples, so the tests find the samples from any output
            // folder depth.
            while (!Directory.Exists(Path.Combine(dir, "stubs", "VisualStudio", "samples")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            // Only top-level files are copied, because Directory.GetFiles without a search option
            // does not recurse.
            foreach (string file in Directory.GetFiles(Path.Combine(dir, "stubs", "VisualStudio", "samples")))
            {
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
            }
            Dbml = Path.Combine(Folder, "Shop.dbml");
            Edmx = Path.Combine(Folder, "Shop.edmx");
            // The session opens on the dbml copy in command-line connect mode, and all later tests
            // work in this one session, switching models with Activate.
            Session = AddinSession.Start(Dbml, ext_ConnectMode.ext_cm_CommandLine);
        }

        public string Folder { get; private set; }
        public string Dbml { get; private set; }
        public string Edmx { get; private set; }
        public AddinSession Session { get; private set; }

        public void Dispose()
        {
            // Deletes the folder recursively, including the copies and every file that the tests
            // or the add-in wrote there, such as .views and .ddl.sql files.
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Each test receives the same HostFixture instance, so the active window and the files written
    /// in Folder by one test are still there for the next, and xUnit does not fix the order of the
    /// tests.
    /// </summary>
    public class AddinHostTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture _host;

        public AddinHostTests(HostFixture host)
        {
            _host = host;
        }

        [Fact]
        public void ChangeUpdateCheck_SetsUpdateCheckOnTheChosenColumnTypes()
        {
            // Activate must come first because the command acts on the active model window, and
            // the dialog answer is queued before Exec because Exec blocks until the modal dialog
            // closes.
            _host.Session.Activate(_host.Dbml);
            // The options dialog is answered with its defaults: Always, on non-key columns of the checked types.
            AnswerDialog("UpdateCheckOptions", dialog => { });

            bool handled;
            _host.Session.Exec("GarbelioExtChangeUpdateCheck", null, out handled);

            XNamespace ns = "http://schemas.microsoft.com/linqtosql/dbml/2007";
            // Keys join the Name of the Column's parent with the column Name, for example
            // customer.customer_name, and a column without an UpdateCheck attribute maps to null
            // because the string cast of a missing attribute yields null.
            var columns = XDocument.Load(_host.Dbml).Descendants(ns + "Column").ToDictionary(c => (string)c.Parent.Attribute("Name") + "." + (string)c.Attribute("Name"), c => (string)c.Attribute("UpdateCheck"));
            Assert.True(handled);
            Assert.Equal("Always", columns["customer.customer_name"]);
            Assert.Equal("Never", columns["customer.notes"]);
            // The key column stays without the attribute while notes is written as Never, so the
            // command treats key and non-key columns differently.
            Assert.Null(columns["customer.customer_id"]);
        }

        [Fact]
        public void QueryStatus_ShowsModelCommandsOnlyWhileTheirModelWindowIsActive()
        {
            _host.Session.Activate(_host.Dbml);
            // With the dbml window active, the dbml command reports enabled and supported and the
            // edmx command reports invisible, and the next block checks the reverse.
            Assert.Equal(vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported, _host.Session.QueryStatus("GarbelioExtChangeUpdateCheck"));
            Assert.Equal(vsCommandStatus.vsCommandStatusInvisible, _host.Session.QueryStatus("GarbelioExtRenameEDMXEntities"));

            _host.Session.Activate(_host.Edmx);
            Assert.Equal(vsCommandStatus.vsCommandStatusInvisible, _host.Session.QueryStatus("GarbelioExtChangeUpdateCheck"));
            Assert.Equal(vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported, _host.Session.QueryStatus("GarbelioExtRenameEDMXEntities"));
        }

        [Fact]
        public void ViewDropdown_ListsTheDefaultViewOfTheDiagramLayout()
        {
            // Activating the edmx first turns the dbml activation into a real window switch,
            // whichever window an earlier test left active.
            _host.Session.Activate(_host.Edmx);
            _host.Session.Activate(_host.Dbml);

            bool handled;
            // The id with the _1 suffix returns the dropdown's item list, and the plain id returns
            // the selected item.
            object names = _host.Session.Exec("DBMLView_1", null, out handled);
            object selected = _host.Session.Exec("DBMLView", null, out handled);

            Assert.Equal(new[] { "(Default)" }, names);
            Assert.Equal("(Default)", selected);
            // The default view keeps its own copy of the designer's layout.
            Assert.Equal(File.ReadAllText(_host.Dbml + ".layout"), File.ReadAllText(_host.Dbml + ".views_def.layout"));
        }

        [Fact]
        public void ViewsFile_ThatCannotBeParsedIsNotSavedOverWhenItsWindowLosesFocus()
        {
            // The test works on its own copy so that the broken views file cannot affect the
            // shared Shop.dbml.
            string dbml = Path.Combine(_host.Folder, "Broken.dbml");
            File.Copy(_host.Dbml, dbml);
            // The XML stops before its closing tags, so it cannot be parsed.
            string views = "<?xml version=\"1.0\"?>\r\n<DBMLViews><Views><DBMLView><ViewName>Orders</ViewName>";
            File.WriteAllText(dbml + ".views", views);

            _host.Session.Activate(dbml);
            // Switching to the edmx takes focus from Broken.dbml's window, and the assertion then
            // requires the unparsable text to be unchanged on disk.
            _host.Session.Activate(_host.Edmx);

            Assert.Equal(views, File.ReadAllText(dbml + ".views"));
        }

        /// <summary>
        /// A copy of the sample model with a store entity set, orphan, that nothing maps. Its type is
        /// the customer type's copy, with the given columns ("name type") added.
        /// </summary>
        private string ModelWithOrphanStoreSet(string fileName, params string[] columns)
        {
            string edmx = Path.Combine(_host.Folder, fileName);
            XDocument model = XDocument.Load(_host.Edmx);
            // The first EntitySet named customer in document order is taken as the store set, and
            // storeSet.Parent.Parent is its Schema, whose first EntityType serves as the template.
            XElement storeSet = model.Descendants().First(e => e.Name.LocalName == "EntitySet" && (string)e.Attribute("Name") == "customer");
            XElement storeType = model.Descendants().First(e => e.Name.LocalName == "EntityType" && e.Parent == storeSet.Parent.Parent);
            // The new set points at ShopModel.Store.orphan, the name the copied type receives
            // below, and no mapping fragment refers to it.
            storeSet.AddAfterSelf(new XElement(storeSet.Name, new XAttribute("Name", "orphan"), new XAttribute("EntityType", "ShopModel.Store.orphan"), new XAttribute("Schema", "dbo")));
            // The XElement copy constructor clones the whole type with its key and properties, so
            // orphan has the template's columns plus the added ones.
            XElement orphanType = new XElement(storeType);
            orphanType.SetAttributeValue("Name", "orphan");
            // Each column string is split on its space, so "since date" becomes a Property with
            // Name since and Type date.
            orphanType.Add(columns.Select(c => new XElement(storeType.Name.Namespace + "Property", new XAttribute("Name", c.Split(' ')[0]), new XAttribute("Type", c.Split(' ')[1]))));
            storeType.AddAfterSelf(orphanType);
            model.Save(edmx);
            return edmx;
        }

        /// <summary>Runs the cleanup job on the model, answering its dialog by checking the orphan store set and pressing the button.</summary>
        private void CleanupWithOrphanChecked(string edmx, string button)
        {
            // The answer is queued before CleanupEDMX because the job shows the inconsistency
            // dialog modally and does not return until it closes.
            _host.Session.Activate(edmx);
            // Nodes[0] is the tree's root, and its children are looked up by key, so the orphan
            // node is expected to be keyed by the set name.
            AnswerDialog("EDMXInconsistencyEditor", dialog =>
            {
                ((TreeView)dialog.Controls.Find("tvwSSDL", true)[0]).Nodes[0].Nodes["orphan"].Checked = true;
                ((Button)dialog.Controls.Find(button, true)[0]).PerformClick();
            });
            // The session's DTE proxy is cast to DTE2 so that the job receives the active document
            // directly, without going through a command.
            DTE2 dte = (DTE2)_host.Session.Dte.Proxy;
            EDMXCleanup.CleanupEDMX(dte, dte.ActiveDocument);
        }

        [Fact]
        public void EDMXCleanup_RemovesTheCheckedUnmappedStoreEntitySet()
        {
            string edmx = ModelWithOrphanStoreSet("Cleanup.edmx");
            CleanupWithOrphanChecked(edmx, "btnRemoveSSDL");

            // Collects the names of every EntitySet and EntityType in the saved model, in both the
            // store part and the conceptual part.
            var names = XDocument.Load(edmx).Descendants().Where(e => e.Name.LocalName == "EntitySet" || e.Name.LocalName == "EntityType").Select(e => (string)e.Attribute("Name")).ToList();
            Assert.DoesNotContain("orphan", names);
            // Four customer names remain, the set and the type in each of the two parts, which
            // shows that only the orphan set and type were removed.
            Assert.Equal(4, names.Count(n => n == "customer"));
        }

        [Fact]
        public void EDMXCleanup_BuildsAConceptualTypeThatTheMappingMatchesForTheCheckedStoreEntitySet()
        {
            // A column named like its table, and a date column.
            string edmx = ModelWithOrphanStoreSet("Create.edmx", "orphan nvarchar", "since date");
            CleanupWithOrphanChecked(edmx, "btnCreateCSDL");

            XNamespace edm = "http://schemas.microsoft.com/ado/2008/09/edm", map = "http://schemas.microsoft.com/ado/2008/09/mapping/cs";
            XDocument model = XDocument.Load(edmx);
            // The only conceptual type not named customer is the one the job built, and its
            // properties are mapped from name to type.
            var properties = model.Descendants(edm + "EntityType").Single(t => (string)t.Attribute("Name") != "customer").Elements(edm + "Property").ToDictionary(p => (string)p.Attribute("Name"), p => (string)p.Attribute("Type"));
            // mapped goes from store column name to conceptual property name within the orphan
            // fragment, and comparing its values with the property names instead of fixed names
            // lets a column such as orphan be renamed while every property must still be mapped
            // exactly once.
            var mapped = model.Descendants(map + "MappingFragment").Single(f => (string)f.Attribute("StoreEntitySet") == "orphan").Elements(map + "ScalarProperty").ToDictionary(p => (string)p.Attribute("ColumnName"), p => (string)p.Attribute("Name"));
            Assert.Equal(properties.Keys.OrderBy(n => n), mapped.Values.OrderBy(n => n));
            // The store type date must come out as DateTime on the conceptual side.
            Assert.Equal("DateTime", properties[mapped["since"]]);
        }

        /// <summary>Adds the elements written in xml, in the namespace of parent, to parent.</summary>
        private static void AddXml(XElement parent, string xml)
        {
            // The wrapper's default namespace gives every parsed child the namespace of parent,
            // and only the children are added, so the wrapper element x is dropped.
            parent.Add(XElement.Parse("<x xmlns='" + parent.Name.NamespaceName + "'>" + xml + "</x>").Elements());
        }

        [Fact]
        public void EDMXCleanup_BuildsAssociationsWhoseMappingsAndConstraintsNameExistingRolesPropertiesAndColumns()
        {
            string edmx = Path.Combine(_host.Folder, "Links.edmx");
            XDocument model = XDocument.Load(_host.Edmx);
            // In document order schemas[0] is the store schema and schemas[1] the conceptual one,
            // and the lookups by ShopModel.Store and ShopModel names below rely on that order.
            XElement[] schemas = model.Descendants().Where(e => e.Name.LocalName == "Schema").ToArray();
            // Unmapped store sets: a key named like its table, part of the key of the other table.
            AddXml(schemas[0].Elements().First(), "<EntitySet Name='Currency' EntityType='ShopModel.Store.Currency' /><EntitySet Name='Rate' EntityType='ShopModel.Store.Rate' />"
                + "<AssociationSet Name='FK_Rate_Currency' Association='ShopModel.Store.FK_Rate_Currency'><End Role='Currency' EntitySet='Currency' /><End Role='Rate' EntitySet='Rate' /></AssociationSet>");
            AddXml(schemas[0], "<EntityType Name='Currency'><Key><PropertyRef Name='Currency' /></Key><Property Name='Currency' Type='nchar' Nullable='false' /><Property Name='Name' Type='nvarchar' /></EntityType>"
                + "<EntityType Name='Rate'><Key><PropertyRef Name='Currency' /><PropertyRef Name='Day' /></Key><Property Name='Currency' Type='nchar' Nullable='false' /><Property Name='Day' Type='date' Nullable='false' /></EntityType>"
                + "<Association Name='FK_Rate_Currency'><End Role='Currency' Type='ShopModel.Store.Currency' Multiplicity='1' /><End Role='Rate' Type='ShopModel.Store.Rate' Multiplicity='*' />"
                + "<ReferentialConstraint><Principal Role='Currency'><PropertyRef Name='Currency' /></Principal><Dependent Role='Rate'><PropertyRef Name='Currency' /></Dependent></ReferentialConstraint></Association>");
            // Unmapped conceptual sets: Employee * : Manager 0..1, customer 1 : 0..1 detail seen from detail, detail 1 : 0..1 note seen from detail.
            AddXml(schemas[1].Elements().First(), "<EntitySet Name='Employees' EntityType='ShopModel.Employee' /><EntitySet Name='details' EntityType='ShopModel.detail' /><EntitySet Name='notes' EntityType='ShopModel.note' />"
                + "<AssociationSet Name='EmployeeManager' Association='ShopModel.EmployeeManager'><End Role='Employee' EntitySet='Employees' /><End Role='Manager' EntitySet='Employees' /></AssociationSet>"
                + "<AssociationSet Name='customer_detail' Association='ShopModel.customer_detail'><End Role='customer' EntitySet='customer' /><End Role='detail' EntitySet='details' /></AssociationSet>"
                + "<AssociationSet Name='detail_note' Association='ShopModel.detail_note'><End Role='detail' EntitySet='details' /><End Role='note' EntitySet='notes' /></AssociationSet>");
            AddXml(schemas[1], "<EntityType Name='Employee'><Key><PropertyRef Name='Id' /></Key><Property Name='Id' Type='Int32' Nullable='false' /></EntityType>"
                + "<EntityType Name='detail'><Key><PropertyRef Name='customer_id' /></Key><Property Name='customer_id' Type='Int32' Nullable='false' /><Property Name='since' Type='DateTimeOffset' /><Property Name='at' Type='Time' /></EntityType>"
                + "<EntityType Name='note'><Key><PropertyRef Name='customer_id' /></Key><Property Name='customer_id' Type='Int32' Nullable='false' /></EntityType>"
                + "<Association Name='EmployeeManager'><End Role='Employee' Type='ShopModel.Employee' Multiplicity='*' /><End Role='Manager' Type='ShopModel.Employee' Multiplicity='0..1' /></Association>"
                + "<Association Name='customer_detail'><End Role='customer' Type='ShopModel.customer' Multiplicity='1' /><End Role='detail' Type='ShopModel.detail' Multiplicity='0..1' /></Association>"
                + "<Association Name='detail_note'><End Role='detail' Type='ShopModel.detail' Multiplicity='1' /><End Role='note' Type='ShopModel.note' Multiplicity='0..1' /></Association>");
            model.Save(edmx);

            _host.Session.Activate(edmx);
            AnswerDialog("EDMXInconsistencyEditor", dialog =>
            {
                // Both trees are answered in one pass: every child under each root is checked, the
                // store side's button creates conceptual types and the conceptual side's button
                // creates store types, and then OK closes the dialog.
                foreach (string[] side in new[] { new[] { "tvwSSDL", "btnCreateCSDL" }, new[] { "tvwCSDL", "btnCreateSSDL" } })
                {
                    foreach (TreeNode node in ((TreeView)dialog.Controls.Find(side[0], true)[0]).Nodes[0].Nodes)
                        node.Checked = true;
                    ((Button)dialog.Controls.Find(side[1], true)[0]).PerformClick();
                }
            });
            DTE2 dte = (DTE2)_host.Session.Dte.Proxy;
            EDMXCleanup.CleanupEDMX(dte, dte.ActiveDocument);

            // The written model loads, and its entity set mappings resolve.
            Assert.Empty(new GarbelioEDMXTools.EDMXFile(edmx).ModelErrors);
            // Reloads the saved file so the checks below see what the job wrote, not the in-memory
            // model built above.
            model = XDocument.Load(edmx);
            schemas = model.Descendants().Where(e => e.Name.LocalName == "Schema").ToArray();
            // typeOf strips the namespace qualifier, so ShopModel.Store.Currency looks up the
            // EntityType named Currency in the given schema.
            Func<XElement, string, XElement> typeOf = (schema, name) => schema.Elements().Single(t => t.Name.LocalName == "EntityType" && (string)t.Attribute("Name") == name.Substring(name.LastIndexOf('.') + 1));
            Func<XElement, string[]> members = type => type.Elements().Where(p => p.Name.LocalName == "Property").Select(p => (string)p.Attribute("Name")).ToArray();
            // end finds the End with the given Role, and Single fails if that role is missing or
            // repeated.
            Func<XElement, string, XElement> end = (association, role) => association.Elements().Single(e => e.Name.LocalName == "End" && (string)e.Attribute("Role") == role);
            // Each constraint names roles of its association and properties of their types.
            foreach (XElement schema in schemas)
            {
                // The elements whose parent is a ReferentialConstraint are its Principal and
                // Dependent, and side.Parent.Parent is the Association that declares their roles.
                foreach (XElement side in schema.Descendants().Where(e => e.Parent.Name.LocalName == "ReferentialConstraint"))
                {
                    XElement type = typeOf(schema, (string)end(side.Parent.Parent, (string)side.Attribute("Role")).Attribute("Type"));
                    // Assert.Subset requires every PropertyRef name in the constraint side to be a
                    // property of that role's type.
                    Assert.Subset(new HashSet<string>(members(type)), new HashSet<string>(side.Elements().Select(p => (string)p.Attribute("Name"))));
                }
            }
            // The "1" end is the principal.
            Assert.Equal("customer", (string)schemas[0].Elements().Single(a => (string)a.Attribute("Name") == "customer_detail").Descendants().Single(p => p.Name.LocalName == "Principal").Attribute("Role"));
            // Each association set mapping names the ends of its association, their key properties and columns of its store set.
            foreach (XElement mapping in model.Descendants().Where(e => e.Name.LocalName == "AssociationSetMapping"))
            {
                // The association is found in the conceptual schema by prefixing ShopModel. to its
                // Name and matching the mapping's TypeName.
                XElement association = schemas[1].Elements().Single(a => a.Name.LocalName == "Association" && "ShopModel." + (string)a.Attribute("Name") == (string)mapping.Attribute("TypeName"));
                // The mapping's store set gives the store type, and the ColumnName values must be
                // among that type's properties.
                string storeType = (string)schemas[0].Descendants().Single(s => s.Name.LocalName == "EntitySet" && (string)s.Attribute("Name") == (string)mapping.Attribute("StoreEntitySet")).Attribute("EntityType");
                XElement[] ends = mapping.Elements().Where(e => e.Name.LocalName == "EndProperty").ToArray();
                // The EndProperty names must be exactly the association's roles, compared after
                // sorting.
                Assert.Equal(association.Elements().Where(e => e.Name.LocalName == "End").Select(e => (string)e.Attribute("Role")).OrderBy(r => r), ends.Select(e => (string)e.Attribute("Name")).OrderBy(n => n));
                foreach (XElement property in ends.Elements())
                {
                    // property.Parent is the EndProperty, whose Name is the role that selects the
                    // conceptual end type.
                    Assert.Contains((string)property.Attribute("Name"), members(typeOf(schemas[1], (string)end(association, (string)property.Parent.Attribute("Name")).Attribute("Type"))));
                    Assert.Contains((string)property.Attribute("ColumnName"), members(typeOf(schemas[0], storeType)));
                }
            }
            // The store types of DateTimeOffset and Time.
            Assert.Equal(new[] { "datetimeoffset", "time" }, typeOf(schemas[0], "detail").Elements().Skip(2).Select(p => (string)p.Attribute("Type")));
        }

        [Fact]
        public void EDMXGenerateDDLNew_WritesTheStoreModelAsACreateScript()
        {
            // Uses the shared Shop.edmx, so the script lands in the shared folder, where Single
            // requires exactly one file matching Shop.edmx_*.ddl.sql.
            _host.Session.Activate(_host.Edmx);
            DTE2 dte = (DTE2)_host.Session.Dte.Proxy;
            SSDLToDDL.GenerateDDL(dte, dte.ActiveDocument, true);

            string ddl = File.ReadAllText(Directory.GetFiles(_host.Folder, "Shop.edmx_*.ddl.sql").Single());
            // The expected text keeps the double space before the constraint clause exactly as it
            // appears in the generated script.
            Assert.Contains("Create Table dbo.customer (customer_id int not null identity, customer_name nvarchar(100) not null,  constraint PK_customer primary key (customer_id));", ddl);
        }

        /// <summary>
        /// Answers the modal dialog of the given form type once it shows: runs the action on it,
        /// then presses its OK button.
        /// </summary>
        private static void AnswerDialog(string formTypeName, Action<Form> action)
        {
            // The handler is declared as null first so that the lambda can refer to itself and
            // unsubscribe.
            EventHandler answer = null;
            answer = (sender, e) =>
            {
                // Application.Idle fires on the UI thread whenever its message loop goes idle,
                // including the modal dialog's own loop, and forms are matched by type name only,
                // so the first open form of that type is used.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == formTypeName);
                // Idle also fires before the dialog exists or while it is hidden, and those calls
                // simply wait for a later one.
                if (dialog != null && dialog.Visible)
                {
                    // Unsubscribing before the action runs makes the dialog be answered once, even
                    // if the action or the click raises more idle events.
                    Application.Idle -= answer;
                    action(dialog);
                    ((Button)dialog.AcceptButton).PerformClick();
                }
            };
            Application.Idle += answer;
        }
    }
}
