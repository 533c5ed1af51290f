using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using AddinHost;
using EnvDTE;
using EnvDTE80;
using IxroTro;
using Xunit;

namespace Tests.Forms
{
    /// <summary>
    /// The add-in's forms under Mono: the complex type extractor and the model comparer run from
    /// their job classes on the stand-in Visual Studio, the other dialogs open with their resources.
    /// </summary>
    public class FormsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "formstests-" + Guid.NewGuid().ToString("N"));

        public FormsTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string CopySample(string folder, string name)
        {
            string copy = Path.Combine(_folder, name);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder, name), copy);
            return copy;
        }

        /// <summary>Runs the answer once, on the first idle moment at which a form of the type shows (the last opened).</summary>
        internal static void Answer<T>(Action<T> answer) where T : Form
        {
            EventHandler idle = null;
            idle = (sender, e) =>
            {
                T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);
                if (form != null)
                {
                    Application.Idle -= idle;
                    answer(form);
                }
            };
            Application.Idle += idle;
        }

        private static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void ComplexTypeExtractor_MovesThePropertiesTwoEntityTypesShareIntoOneComplexType()
        {
            string edmx = CopySample("Forms", "Contacts.edmx");
            string[] offered = null;
            Answer<ComplexTypeExtractorDialog>(dialog =>
            {
                CheckedListBox types = Find<CheckedListBox>(dialog, "clbEntityTypes");
                types.SetItemChecked(0, true);
                types.SetItemChecked(1, true);
                CheckedListBox properties = Find<CheckedListBox>(dialog, "clbProperties");
                offered = properties.Items.Cast<string>().ToArray();
                for (int i = 0; i < properties.Items.Count; i++)
                {
                    properties.SetItemChecked(i, true);
                }
                Find<TextBox>(dialog, "txtComplexTypeName").Text = "Address";
                ((Button)dialog.AcceptButton).PerformClick();
            });

            StandDte dte = new StandDte(_folder);
            ComplexTypeExtractor.ShowComplexTypeExtractor((DTE2)dte.Proxy, (Document)dte.OpenWindow(edmx).Document.Proxy);

            // Name has another length in each type and the keys are left out: Street and City are shared.
            Assert.Equal(new[] { "Street", "City" }, offered);
            XNamespace edm = "http://schemas.microsoft.com/ado/2008/09/edm", map = "http://schemas.microsoft.com/ado/2008/09/mapping/cs";
            XDocument model = XDocument.Load(edmx);
            Assert.Equal(new[] { "Street", "City" }, model.Descendants(edm + "ComplexType").Single(c => (string)c.Attribute("Name") == "Address").Elements(edm + "Property").Select(p => (string)p.Attribute("Name")));
            Assert.Equal(new[] { "Customer: CustomerId Name Address=ContactsModel.Address", "Supplier: SupplierId Name Address=ContactsModel.Address" },
                model.Descendants(edm + "EntityType").Select(t => (string)t.Attribute("Name") + ":" + string.Concat(t.Elements(edm + "Property").Select(p => " " + (string)p.Attribute("Name") + ((string)p.Attribute("Type") == "ContactsModel.Address" ? "=ContactsModel.Address" : "")))));
            Assert.Equal(new[] { "Address Street>Street City>City", "Address Street>Street City>City" },
                model.Descendants(map + "ComplexProperty").Select(c => (string)c.Attribute("Name") + string.Concat(c.Elements(map + "ScalarProperty").Select(s => " " + (string)s.Attribute("Name") + ">" + (string)s.Attribute("ColumnName")))));
        }

        /// <summary>
        /// Opens the model comparer on the model against the seed catalog, runs the action once the
        /// database, storage and conceptual trees have all loaded (OK is enabled then), and cancels
        /// it. False when they do not load within a minute. configure, if given, sets the options first.
        /// </summary>
        private bool CompareWithDatabase(string edmx, Action<EDMXModelComparerDialog> loaded, Action<EDMXCompareOptions> configure = null)
        {
            string connectString = "Data Source=" + Environment.GetEnvironmentVariable("BACKEND_SQL_SERVER") + ";Initial Catalog=Sample;User ID=sa;Password=sa;Pooling=false";
            using (SqlConnection connection = new SqlConnection(connectString))
            {
                connection.Open();
            }
            EDMXCompareOptions options = EDMXCompareOptions.LoadOptions(edmx);
            options.ConnectString = connectString;
            if (configure != null)
            {
                configure(options);
            }
            using (FileStream file = File.Create(edmx + ".compareOptions"))
            {
                new XmlSerializer(typeof(EDMXCompareOptions)).Serialize(file, options);
            }

            bool done = false;
            Answer<EDMXModelComparerDialog>(dialog =>
            {
                Button ok = Find<Button>(dialog, "btnOK");
                DateTime until = DateTime.Now.AddSeconds(60);
                System.Windows.Forms.Timer poll = new System.Windows.Forms.Timer { Interval = 200 };
                poll.Tick += (sender, e) =>
                {
                    if (ok.Enabled || DateTime.Now > until)
                    {
                        poll.Stop();
                        done = ok.Enabled;
                        if (done)
                        {
                            loaded(dialog);
                        }
                        else
                        {
                            // An error's message box would keep the dialog open.
                            Application.OpenForms.Cast<Form>().Where(f => f != dialog).ToList().ForEach(f => f.Close());
                        }
                        dialog.CancelButton.PerformClick();
                    }
                };
                poll.Start();
            });

            StandDte dte = new StandDte(_folder);
            EDMXModelComparer.ShowModelComparer((DTE2)dte.Proxy, (Document)dte.OpenWindow(edmx).Document.Proxy);
            return done;
        }

        [Fact]
        public void ModelComparer_OpensOnTheModelAndLoadsTheDatabaseAndBothModelTrees()
        {
            string edmx = CopySample("Catalog", "Catalog.edmx");
            string databaseNode = null;

            Assert.True(CompareWithDatabase(edmx, dialog => databaseNode = Find<TreeView>(dialog, "tvwDatabase").Nodes[0].Text));
            Assert.StartsWith("Sample", databaseNode);

            // A conceptual subtype with no mapping is not shown while "Entities not in SSDL" is off.
            File.WriteAllText(edmx, File.ReadAllText(edmx).Replace("<EntityContainer Name=\"SampleEntities\"", VipCustomer));
            TreeNode[] missing = null;
            Assert.True(CompareWithDatabase(edmx, dialog => missing = Find<TreeView>(dialog, "tvwCSDL").Nodes.Find("{missing}", true), options => options.CSDL.EntitiesNotInSSDL = false));
            Assert.Empty(missing);
        }

        private const string VipCustomer = "<EntityType Name=\"VipCustomer\" BaseType=\"SampleModel.Customer\"><Property Name=\"Level\" Type=\"Int32\" Nullable=\"false\" /></EntityType><EntityContainer Name=\"SampleEntities\"";

        [Fact]
        public void ModelComparer_ReportsAPrimaryKeyColumnThatTheStorageModelDoesNotKey()
        {
            // The storage model keys Customer on Name; the database's primary key is CustomerID, and the table has no alternate key.
            string edmx = CopySample("Catalog", "Catalog.edmx");
            File.WriteAllText(edmx, File.ReadAllText(edmx).Replace("<PropertyRef Name=\"CustomerID\" />", "<PropertyRef Name=\"Name\" />"));
            TreeNode[] changed = null;
            Assert.True(CompareWithDatabase(edmx, dialog => changed = Find<TreeView>(dialog, "tvwDatabase").Nodes.Find("{tables}", true).Single().Nodes["{changed}"].Nodes.Find("CustomerID", true)));
            Assert.NotEmpty(changed);
        }

        [Fact]
        public void ModelComparer_ScriptsEachChangedColumnInAStatementOfItsOwn()
        {
            // The storage model gives Name, and an Email column, other lengths than the database has.
            string edmx = CopySample("Catalog", "Catalog.edmx");
            File.WriteAllText(edmx, File.ReadAllText(edmx).Replace("<Property Name=\"Name\" Type=\"nvarchar\" Nullable=\"false\" MaxLength=\"100\" />",
                "<Property Name=\"Name\" Type=\"nvarchar\" Nullable=\"false\" MaxLength=\"50\" /><Property Name=\"Email\" Type=\"varchar\" MaxLength=\"100\" />"));

            Assert.True(CompareWithDatabase(edmx, dialog =>
            {
                Find<TreeView>(dialog, "tvwDatabase").Nodes[0].Checked = true;
                Find<Button>(dialog, "btnDBUpdateDB").PerformClick();
            }));

            // T-SQL's alter column takes one column.
            string ddl = File.ReadAllText(Directory.GetFiles(_folder, "Catalog.edmx*.sql").Single());
            Assert.Contains("Alter Table dbo.Customer  alter column Name nvarchar(50) NOT NULL;", ddl);
            Assert.Contains("Alter Table dbo.Customer  alter column Email varchar(100);", ddl);
            // The Order table, ticked under "Missing in storage model", is dropped.
            Assert.Contains("Drop Table Sales.[Order];", ddl);
        }

        [Fact]
        public void ModelComparer_UpdatesEachModelFromTheOther()
        {
            // Customers was made table per hierarchy, and its subtype has no mapping; the option is table per type.
            string edmx = CopySample("Catalog", "Catalog.edmx");
            File.WriteAllText(edmx, File.ReadAllText(edmx).Replace("<EntityContainer Name=\"SampleEntities\"", VipCustomer)
                .Replace("EntityType=\"SampleModel.Customer\" />", "EntityType=\"SampleModel.Customer\" garbelio:InheritanceStrategy=\"TablePerHierarchy\" xmlns:garbelio=\"http://schemas.example/edmxtools\" />"));
            string[] tables = null;
            Assert.True(CompareWithDatabase(edmx, dialog =>
            {
                Find<TreeView>(dialog, "tvwCSDL").Nodes.Find("{missing}", true).Single().Checked = true;
                // A message box tells that the set keeps its strategy while it has mappings.
                Answer<Form>(box => box.Close());
                Find<Button>(dialog, "btnCSDLUpdateSSDL").PerformClick();
                tables = dialog.EDMXFile.StorageModel.EntitySets.Select(s => s.Name + ":" + string.Join(",", s.EntityType.MemberProperties.Select(m => m.Name))).ToArray();
            }));
            Assert.Equal(new[] { "Customer:CustomerID,Name,Level,discriminator" }, tables);

            // The store foreign key Order(*) -> Customer(1) has no conceptual association.
            string shop = CopySample("EDMX", "Shop4.edmx");
            string[] navigation = null;
            Assert.True(CompareWithDatabase(shop, dialog =>
            {
                Find<TreeView>(dialog, "tvwSSDL").Nodes.Find("{conceptual model differences}", true).Single().Checked = true;
                Find<Button>(dialog, "btnSSDLUpdateCSDL").PerformClick();
                navigation = dialog.EDMXFile.ConceptualModel.EntityTypes.SelectMany(t => t.NavigationProperties.Select(n => t.Name + "." + n.Name)).ToArray();
            }));
            Assert.Equal(new[] { "Customer.Orders", "Order.Customer" }, navigation);
        }

        [Fact]
        public void ModelComparer_KeepsAnAssociationThatTheOtherModelCannotReplace()
        {
            // FK_Order_Customer stands in both models and they differ; CustomerId is mapped to no column, so neither side can be re-created from the other.
            foreach (string button in new[] { "btnSSDLUpdateCSDL", "btnSSDLUpdateSSDL" })
            {
                File.Delete(Path.Combine(_folder, "Shop4.edmx"));
                string shop = CopySample("EDMX", "Shop4.edmx");
                File.WriteAllText(shop, File.ReadAllText(shop).Replace("<ScalarProperty Name=\"CustomerId\" ColumnName=\"CustomerId\" />", "")
                    .Replace("<EntitySet Name=\"Orders\" EntityType=\"Self.Order\" />", "<EntitySet Name=\"Orders\" EntityType=\"Self.Order\" /><AssociationSet Name=\"FK_Order_Customer\" Association=\"ShopModel.FK_Order_Customer\"><End Role=\"Customer\" EntitySet=\"Customers\" /><End Role=\"Order\" EntitySet=\"Orders\" /></AssociationSet>")
                    .Replace("<Property Name=\"CustomerId\" Type=\"Int32\" Nullable=\"false\" />", "<Property Name=\"CustomerId\" Type=\"Int32\" Nullable=\"false\" /><NavigationProperty Name=\"Customer\" Relationship=\"ShopModel.FK_Order_Customer\" FromRole=\"Order\" ToRole=\"Customer\" />")
                    .Replace("</Schema>\n    </edmx:ConceptualModels>", "<Association Name=\"FK_Order_Customer\"><End Role=\"Customer\" Type=\"ShopModel.Customer\" Multiplicity=\"1\" /><End Role=\"Order\" Type=\"ShopModel.Order\" Multiplicity=\"*\" /><ReferentialConstraint><Principal Role=\"Customer\"><PropertyRef Name=\"CustomerId\" /></Principal><Dependent Role=\"Order\"><PropertyRef Name=\"CustomerId\" /></Dependent></ReferentialConstraint></Association></Schema></edmx:ConceptualModels>"));
                List<string> log = new List<string>();
                string[] associations = null;
                Assert.True(CompareWithDatabase(shop, dialog =>
                {
                    dialog.LogUpdate += (sender, e) => log.Add(e.LogLine);
                    Find<TreeView>(dialog, "tvwSSDL").Nodes.Find("{associations}", true).Single().Nodes.Find("FK_Order_Customer", true).Single().Checked = true;
                    // An error's message box would keep the dialog open.
                    EventHandler closeBoxes = (sender, e) => Application.OpenForms.Cast<Form>().Where(f => f != dialog).ToList().ForEach(f => f.Close());
                    Application.Idle += closeBoxes;
                    Find<Button>(dialog, button).PerformClick();
                    Application.Idle -= closeBoxes;
                    associations = dialog.EDMXFile.ConceptualModel.AssociationSets.Select(a => a.Name + ":" + string.Join(",", dialog.EDMXFile.ConceptualModel.EntityTypes.SelectMany(t => t.NavigationProperties.Select(n => t.Name + "." + n.Name))))
                        .Concat(dialog.EDMXFile.StorageModel.AssociationSets.Select(a => a.Name + ":" + string.Join(",", a.Keys.Select(k => k.Item1.Name + ">" + k.Item2.Name)))).ToArray();
                }));
                Assert.Equal(new[] { "FK_Order_Customer:Order.Customer", "FK_Order_Customer:CustomerId>CustomerId" }, associations);
                Assert.DoesNotContain(log, line => line.StartsWith("An unexpected error"));
            }
        }

        [Fact]
        public void ModelComparer_ASecondComparisonStartedWhileOneRunsLeavesItsGuardSet()
        {
            using (EDMXModelComparerDialog dialog = new EDMXModelComparerDialog())
            {
                foreach (string[] comparison in new[] { new[] { "CompareCSDLToSSDL", "_comparingSchemaToSchema" }, new[] { "CompareDBSchemaToModel", "_comparingSchemaToModel" } })
                {
                    // The first comparison is running: its guard is set when the second one starts.
                    FieldInfo running = typeof(EDMXModelComparerDialog).GetField(comparison[1], BindingFlags.NonPublic | BindingFlags.Instance);
                    running.SetValue(dialog, true);
                    typeof(EDMXModelComparerDialog).GetMethod(comparison[0], BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null });
                    Assert.True((bool)running.GetValue(dialog), comparison[0]);
                }
            }
        }

        [Fact]
        public void ModelComparer_ScriptsTheDefaultOfAChangedColumnForItsEscapedName()
        {
            // A table of this test's own, whose column name needs brackets; the storage model gives the column a default.
            string connectString = "Data Source=" + Environment.GetEnvironmentVariable("BACKEND_SQL_SERVER") + ";Initial Catalog=Sample;User ID=sa;Password=sa;Pooling=false";
            Runtime.UpdateDBSchemaTests.Execute(connectString, "create table dbo.Shipment ([Order Date] varchar(20) null)");
            try
            {
                string edmx = CopySample("Catalog", "Catalog.edmx");
                File.WriteAllText(edmx, File.ReadAllText(edmx)
                    .Replace("Schema=\"dbo\" />", "Schema=\"dbo\" /><EntitySet Name=\"Shipment\" EntityType=\"SampleModel.Store.Shipment\" store:Type=\"Tables\" Schema=\"dbo\" />")
                    .Replace("</Schema>\n    </edmx:StorageModels>", "<EntityType Name=\"Shipment\"><Property Name=\"Order Date\" Type=\"varchar\" MaxLength=\"20\" DefaultValue=\"soon\" /></EntityType></Schema></edmx:StorageModels>"));

                Assert.True(CompareWithDatabase(edmx, dialog =>
                {
                    Find<TreeView>(dialog, "tvwDatabase").Nodes[0].Checked = true;
                    Find<Button>(dialog, "btnDBUpdateDB").PerformClick();
                }));
                Assert.Contains("Alter Table dbo.Shipment  add default 'soon' for [Order Date];", File.ReadAllText(Directory.GetFiles(_folder, "Catalog.edmx*.sql").Single()));
            }
            finally
            {
                Runtime.UpdateDBSchemaTests.Execute(connectString, "drop table dbo.Shipment");
            }
        }

        /// <summary>
        /// The dialogs that the jobs show open with their resources: none lays two of its visible
        /// controls on one spot, and each lies inside its parent. The named resource sets are found.
        /// </summary>
        [Fact]
        public void Dialogs_OpenWithTheirResourcesAndLayOutTheirControls()
        {
            Type[] dialogs = typeof(Connect).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Form)) && !t.IsAbstract).ToArray();
            List<string> faults = new List<string>();
            foreach (Type type in dialogs)
            {
                using (Form form = (Form)Activator.CreateInstance(type, true))
                {
                    form.CreateControl();
                    foreach (Control parent in All(form).Where(c => c.Controls.Count > 1))
                    {
                        var visible = parent.Controls.Cast<Control>().Where(c => c.Dock == DockStyle.None && !(parent is TabControl)).ToList();
                        faults.AddRange(visible.GroupBy(c => c.Location).Where(g => g.Count() > 1).Select(g => type.Name + ": " + string.Join(", ", g.Select(c => c.Name)) + " at " + g.Key));
                        // A tab page takes its size from its tab control when it is shown.
                        Size room = parent is TabPage ? parent.Parent.DisplayRectangle.Size : parent.ClientSize;
                        faults.AddRange(visible.Where(c => c.Right > room.Width + 1 || c.Bottom > room.Height + 1).Select(c => type.Name + ": " + c.Name + " outside " + parent.Name));
                    }
                }
            }
            Assert.True(dialogs.Length >= 18, dialogs.Length + " dialogs");
            Assert.Equal(new string[0], faults);

            Assert.Equal(new Size(16, 16), buttonImages.complexType.Size);
            Assert.Equal("Extras", new ResourceManager("IxroTro.CommandBar", typeof(Connect).Assembly).GetString("deTools"));
            Assert.NotNull(DradeTec.Properties.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, false));
        }

        private static IEnumerable<Control> All(Control control)
        {
            return new[] { control }.Concat(control.Controls.Cast<Control>().SelectMany(All));
        }
    }
}
