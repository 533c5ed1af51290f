using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Linq;
using AddinHost;
using BrinoTia;
using EnvDTE;
using EnvDTE80;
using IxroTro;
using Xunit;

namespace Tests.Naming
{
    /// <summary>
    /// The naming engine through the two rename jobs (their classes called directly, behind the
    /// StrongName gate, on the stand-in Visual Studio; the naming dialog answered with OK), then its
    /// rules and the custom name tool through MemberName. Forms: run under xvfb-run.
    /// </summary>
    public class NameToolsTests
    {
        [Fact]
        public void RenameJobsNameSetsTypesAndMembersByTheDefaultAndSavedPreferences()
        {
            // A unique temporary folder receives copies of every sample, so the jobs rewrite
            // copies and leave the samples unchanged.
            string folder = Path.Combine(Path.GetTempPath(), "nametools-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Path.Combine(SourceFolder(), "../../stubs/VisualStudio/samples")))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            try
            {
                // Under the default preferences the table dbo.order gets set member Orders and
                // type Order.
                RunWithDialogAccepted(Path.Combine(folder, "Shop.dbml"), DBMLNamingConventions.RenameEntities);
                XNamespace dbml = "http://schemas.microsoft.com/linqtosql/dbml/2007";
                XElement order = XDocument.Load(Path.Combine(folder, "Shop.dbml")).Descendants(dbml + "Table").Single(t => (string)t.Attribute("Name") == "dbo.order");
                Assert.Equal("Orders", (string)order.Attribute("Member"));
                Assert.Equal("Order", (string)order.Element(dbml + "Type").Attribute("Name"));
                // "Date" is a VB keyword, which the default preferences do not allow.
                Assert.Equal(new[] { "Id", "CustomerId", "Date_" }, order.Descendants(dbml + "Column").Select(c => (string)c.Attribute("Member")));

                RunWithDialogAccepted(Path.Combine(folder, "Shop.edmx"), EDMXNamingConventions.RenameEntities);
                XNamespace edm = "http://schemas.microsoft.com/ado/2008/09/edm";
                XDocument edmx = XDocument.Load(Path.Combine(folder, "Shop.edmx"));
                XElement schema = edmx.Descendants(edm + "Schema").Single();
                // The EDMX job pluralizes the entity set name to Customers.
                Assert.Equal("Customers", (string)schema.Descendants(edm + "EntitySet").Single().Attribute("Name"));
                Assert.Equal(new[] { "Id", "Name" }, schema.Element(edm + "EntityType").Elements(edm + "Property").Select(p => (string)p.Attribute("Name")));
                // The mapping names the renamed type in its own form, here without IsTypeOf.
                XNamespace map = "http://schemas.microsoft.com/ado/2008/09/mapping/cs";
                // The expected TypeName is built from whatever name the type now has, so only the
                // mapping's agreement with the type is checked.
                Assert.Equal("ShopModel." + (string)schema.Element(edm + "EntityType").Attribute("Name"), (string)edmx.Descendants(map + "EntityTypeMapping").Single().Attribute("TypeName"));

                // Saved choices survive the reload: None on sets and types, "Database names", and the
                // type's own "fully qualified" box deciding the type name.
                NamePreferences saved = NamePreferences.GetDefaultPreferences(Path.Combine(folder, "Shop.dbml.namePrefs"));
                // Save(null) stores these changes where the next run of the job reads them, as the
                // later GetPreferences call confirms.
                saved.EntitySetPrefs.Pluralization = PluralizationType.None;
                saved.EntityTypePrefs.Pluralization = PluralizationType.None;
                saved.EntityTypePrefs.FullyQualifiedName = true;
                saved.Save(null);
                RunWithDialogAccepted(Path.Combine(folder, "Shop.dbml"), DBMLNamingConventions.RenameEntities);
                order = XDocument.Load(Path.Combine(folder, "Shop.dbml")).Descendants(dbml + "Table").Single(t => (string)t.Attribute("Name") == "dbo.order");
                // With no pluralization the set member stays Order, while the fully qualified type
                // name folds the schema in as DboOrder.
                Assert.Equal("Order DboOrder", (string)order.Attribute("Member") + " " + (string)order.Element(dbml + "Type").Attribute("Name"));
                saved = NamePreferences.GetPreferences(Path.Combine(folder, "Shop.dbml"));
                // The three values are joined into one string so a single assertion covers the
                // name base and both pluralization settings.
                Assert.Equal("DBObject None None", saved.NameBase + " " + saved.EntitySetPrefs.Pluralization + " " + saved.EntityTypePrefs.Pluralization);
            }
            finally
            {
                // Recursive delete also removes the .namePrefs files the jobs wrote.
                Directory.Delete(folder, true);
            }
        }

        private static string SourceFolder([CallerFilePath] string file = "")
        {
            return Path.GetDirectoryName(file);
        }

        private static void RunWithDialogAccepted(string model, Action<DTE2, Document> job)
        {
            StandDte dte = new StandDte(Path.GetDirectoryName(model));
            StandWindow window = dte.OpenWindow(model);
            // Declared null first so the lambda can refer to itself when it unsubscribes.
            EventHandler accept = null;
            accept = (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is DradeTec.NamingPreferences);
                if (dialog != null && dialog.Visible)
                {
                    // Unhooking before the click makes the handler act once, even though Idle
                    // keeps firing while the job runs.
                    Application.Idle -= accept;
                    ((Button)dialog.AcceptButton).PerformClick();
                }
            };
            Application.Idle += accept;
            job((DTE2)dte.Proxy, (Document)window.Document.Proxy);
            // All panes' text is joined, so the message may appear in any pane.
            Assert.Contains("Completed updating entity/member names.", string.Concat(dte.ToolWindows.OutputWindow.OutputWindowPanes.Items.Cast<StandOutputWindowPane>().Select(p => p.Text)));
        }

        [Fact]
        public void RulesRegExModesAndKeywords()
        {
            NamePreference pref = NamePreference.Default;
            // The split yields " vw_" with a leading space and "tbl_"; the uppercase TBL_ input is
            // still stripped, then the rest is proper-cased and singularized: OrderDetails to
            // OrderDetail.
            pref.RemovePrefixes = " vw_,tbl_".Split(',').ToList();
            pref.Pluralization = PluralizationType.Singularize;
            Assert.Equal("OrderDetail", NameTools.MemberName("TBL_ORDER_DETAILS", pref, NameContextEnum.EntityType));

            pref.RegEx = "^(?i:tbl)_";
            pref.RegExReplacement = "x_";
            pref.RegExUsage = RegExUsage.InsteadOfRules;
            // InsteadOfRules applies only the regex, so "tbl_" becomes "x_" and no casing or
            // singularizing follows.
            Assert.Equal("x_order_details", NameTools.MemberName("tbl_order_details", pref, NameContextEnum.EntityType));
            pref.RegExUsage = RegExUsage.BeforeRules;
            // BeforeRules runs the regex first; "x_" is not a listed prefix, so it survives and
            // the rules case it into XOrderDetail.
            Assert.Equal("XOrderDetail", NameTools.MemberName("tbl_order_details", pref, NameContextEnum.EntityType));
            pref.RegEx = "Detail$";
            pref.RegExReplacement = "Line";
            pref.RegExUsage = RegExUsage.AfterRules;
            // AfterRules: the rules give OrderDetail, then "Detail$" becomes "Line".
            Assert.Equal("OrderLine", NameTools.MemberName("tbl_order_details", pref, NameContextEnum.EntityType));

            NamePreference property = NamePreference.Default;
            property.DualLetterEndingToUpper = true;
            // The parent name Customer is dropped from customer_id and the two-letter ending id
            // becomes ID.
            Assert.Equal("ID", NameTools.MemberName("customer_id", property, "Customer", NameContextEnum.Property));
            property.ProperCase = false;
            // With proper casing off, the C# keyword is kept lower case and gets a trailing
            // underscore, the same escape seen for Date_.
            Assert.Equal("foreach_", NameTools.MemberName("foreach", property, NameContextEnum.Property));
            property.AllowCSKeywords = true;
            Assert.Equal("foreach", NameTools.MemberName("foreach", property, NameContextEnum.Property));
        }

        [Fact]
        public void CustomNameToolReplacesNamesAndPlurals()
        {
            NamePreference pref = NamePreference.Default;
            pref.Pluralization = PluralizationType.Pluralize;
            NameTools.ExternalNameToolName = typeof(ShoutingNameTool).AssemblyQualifiedName;
            try
            {
                // The tool's BeforeRenaming returns "fixed" with skipRules set, so no
                // pluralization runs; AfterRenaming uppercases it and adds no "!" because the
                // original name is fixed_name.
                Assert.Equal("FIXED", NameTools.MemberName("fixed_name", pref, NameContextEnum.ESName));
                // The tool's ToPlural gives OrderHeaderz, and the uppercase result shows
                // AfterRenaming saw the EntitySet context here as well.
                Assert.Equal("ORDERHEADERZ!", NameTools.MemberName("order_header", pref, NameContextEnum.TableSetName));
            }
            finally
            {
                NameTools.ExternalNameToolName = null;
            }
            // With the static name cleared, the built-in rules pluralize to OrderHeaders.
            Assert.Equal("OrderHeaders", NameTools.MemberName("order_header", pref, NameContextEnum.EntitySet));
        }

        public class ShoutingNameTool : EntityNameTool
        {
            public override string BeforeRenaming(string name, NameContextEnum nameContext, out bool skipRules, string parentName)
            {
                // Only names starting with "fixed" skip the rules, and those are all replaced by
                // the same word.
                skipRules = name.StartsWith("fixed");
                return skipRules ? "fixed" : name;
            }

            public override string AfterRenaming(string originalName, string name, NameContextEnum nameContext, string parentName)
            {
                // Only the EntitySet context is shouted; the "!" marks names that went through the
                // rules.
                return nameContext == NameContextEnum.EntitySet ? name.ToUpperInvariant() + (originalName == "fixed_name" ? "" : "!") : name;
            }

            public override string ToPlural(string word, string suggestion, string text, NameContextEnum nameContext, string parentName)
            {
                return word + "z";
            }

            public override string ToSingular(string word, string suggestion, string text, NameContextEnum nameContext, string parentName)
            {
                return word;
            }

            public override bool HasSettingsDialog()
            {
                return false;
            }

            public override void ShowSettingsDialog()
            {
            }
        }
    }
}
