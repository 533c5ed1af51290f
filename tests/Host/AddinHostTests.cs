using System;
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
            Folder = Path.Combine(Path.GetTempPath(), "hosttests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "VisualStudio", "samples")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            foreach (string file in Directory.GetFiles(Path.Combine(dir, "stubs", "VisualStudio", "samples")))
            {
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
            }
            Dbml = Path.Combine(Folder, "Shop.dbml");
            Edmx = Path.Combine(Folder, "Shop.edmx");
            Session = AddinSession.Start(Dbml, ext_ConnectMode.ext_cm_CommandLine);
        }

        public string Folder { get; private set; }
        public string Dbml { get; private set; }
        public string Edmx { get; private set; }
        public AddinSession Session { get; private set; }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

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
            _host.Session.Activate(_host.Dbml);
            // The options dialog is answered with its defaults: Always, on non-key columns of the checked types.
            AnswerDialog("UpdateCheckOptions", dialog => { });

            bool handled;
            _host.Session.Exec("GarbelioExtChangeUpdateCheck", null, out handled);

            XNamespace ns = "http://schemas.microsoft.com/linqtosql/dbml/2007";
            var columns = XDocument.Load(_host.Dbml).Descendants(ns + "Column").ToDictionary(c => (string)c.Parent.Attribute("Name") + "." + (string)c.Attribute("Name"), c => (string)c.Attribute("UpdateCheck"));
            Assert.True(handled);
            Assert.Equal("Always", columns["customer.customer_name"]);
            Assert.Equal("Never", columns["customer.notes"]);
            Assert.Null(columns["customer.customer_id"]);
        }

        [Fact]
        public void QueryStatus_ShowsModelCommandsOnlyWhileTheirModelWindowIsActive()
        {
            _host.Session.Activate(_host.Dbml);
            Assert.Equal(vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported, _host.Session.QueryStatus("GarbelioExtChangeUpdateCheck"));
            Assert.Equal(vsCommandStatus.vsCommandStatusInvisible, _host.Session.QueryStatus("GarbelioExtRenameEDMXEntities"));

            _host.Session.Activate(_host.Edmx);
            Assert.Equal(vsCommandStatus.vsCommandStatusInvisible, _host.Session.QueryStatus("GarbelioExtChangeUpdateCheck"));
            Assert.Equal(vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported, _host.Session.QueryStatus("GarbelioExtRenameEDMXEntities"));
        }

        [Fact]
        public void ViewDropdown_ListsTheDefaultViewOfTheDiagramLayout()
        {
            _host.Session.Activate(_host.Edmx);
            _host.Session.Activate(_host.Dbml);

            bool handled;
            object names = _host.Session.Exec("DBMLView_1", null, out handled);
            object selected = _host.Session.Exec("DBMLView", null, out handled);

            Assert.Equal(new[] { "(Default)" }, names);
            Assert.Equal("(Default)", selected);
            // The default view keeps its own copy of the designer's layout.
            Assert.Equal(File.ReadAllText(_host.Dbml + ".layout"), File.ReadAllText(_host.Dbml + ".views_def.layout"));
        }

        /// <summary>
        /// A copy of the sample model with a store entity set, orphan, that nothing maps. Its type is
        /// the customer type's copy, with the given columns ("name type") added.
        /// </summary>
        private string ModelWithOrphanStoreSet(string fileName, params string[] columns)
        {
            string edmx = Path.Combine(_host.Folder, fileName);
            XDocument model = XDocument.Load(_host.Edmx);
            XElement storeSet = model.Descendants().First(e => e.Name.LocalName == "EntitySet" && (string)e.Attribute("Name") == "customer");
            XElement storeType = model.Descendants().First(e => e.Name.LocalName == "EntityType" && e.Parent == storeSet.Parent.Parent);
            storeSet.AddAfterSelf(new XElement(storeSet.Name, new XAttribute("Name", "orphan"), new XAttribute("EntityType", "ShopModel.Store.orphan"), new XAttribute("Schema", "dbo")));
            XElement orphanType = new XElement(storeType);
            orphanType.SetAttributeValue("Name", "orphan");
            orphanType.Add(columns.Select(c => new XElement(storeType.Name.Namespace + "Property", new XAttribute("Name", c.Split(' ')[0]), new XAttribute("Type", c.Split(' ')[1]))));
            storeType.AddAfterSelf(orphanType);
            model.Save(edmx);
            return edmx;
        }

        /// <summary>Runs the cleanup job on the model, answering its dialog by checking the orphan store set and pressing the button.</summary>
        private void CleanupWithOrphanChecked(string edmx, string button)
        {
            _host.Session.Activate(edmx);
            AnswerDialog("EDMXInconsistencyEditor", dialog =>
            {
                ((TreeView)dialog.Controls.Find("tvwSSDL", true)[0]).Nodes[0].Nodes["orphan"].Checked = true;
                ((Button)dialog.Controls.Find(button, true)[0]).PerformClick();
            });
            DTE2 dte = (DTE2)_host.Session.Dte.Proxy;
            EDMXCleanup.CleanupEDMX(dte, dte.ActiveDocument);
        }

        [Fact]
        public void EDMXCleanup_RemovesTheCheckedUnmappedStoreEntitySet()
        {
            string edmx = ModelWithOrphanStoreSet("Cleanup.edmx");
            CleanupWithOrphanChecked(edmx, "btnRemoveSSDL");

            var names = XDocument.Load(edmx).Descendants().Where(e => e.Name.LocalName == "EntitySet" || e.Name.LocalName == "EntityType").Select(e => (string)e.Attribute("Name")).ToList();
            Assert.DoesNotContain("orphan", names);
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
            var properties = model.Descendants(edm + "EntityType").Single(t => (string)t.Attribute("Name") != "customer").Elements(edm + "Property").ToDictionary(p => (string)p.Attribute("Name"), p => (string)p.Attribute("Type"));
            var mapped = model.Descendants(map + "MappingFragment").Single(f => (string)f.Attribute("StoreEntitySet") == "orphan").Elements(map + "ScalarProperty").ToDictionary(p => (string)p.Attribute("ColumnName"), p => (string)p.Attribute("Name"));
            Assert.Equal(properties.Keys.OrderBy(n => n), mapped.Values.OrderBy(n => n));
            Assert.Equal("DateTime", properties[mapped["since"]]);
        }

        [Fact]
        public void EDMXGenerateDDLNew_WritesTheStoreModelAsACreateScript()
        {
            _host.Session.Activate(_host.Edmx);
            DTE2 dte = (DTE2)_host.Session.Dte.Proxy;
            SSDLToDDL.GenerateDDL(dte, dte.ActiveDocument, true);

            string ddl = File.ReadAllText(Directory.GetFiles(_host.Folder, "Shop.edmx_*.ddl.sql").Single());
            Assert.Contains("Create Table dbo.customer (customer_id int not null identity, customer_name nvarchar(100) not null,  constraint PK_customer primary key (customer_id));", ddl);
        }

        /// <summary>
        /// Answers the modal dialog of the given form type once it shows: runs the action on it,
        /// then presses its OK button.
        /// </summary>
        private static void AnswerDialog(string formTypeName, Action<Form> action)
        {
            EventHandler answer = null;
            answer = (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == formTypeName);
                if (dialog != null && dialog.Visible)
                {
                    Application.Idle -= answer;
                    action(dialog);
                    ((Button)dialog.AcceptButton).PerformClick();
                }
            };
            Application.Idle += answer;
        }
    }
}
