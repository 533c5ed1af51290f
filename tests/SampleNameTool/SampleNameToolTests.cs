/*
 * Runs the sample dictionary plug-in the way the add-in reaches it: selected in a model's saved
 * .namePrefs, installed as the static external tool, and called through NameTools.MemberName. The
 * dictionary file is written before the first call and deleted at the end. The editor test edits
 * the dictionary through the plug-in's dialog, driven from an Application.Idle handler, and
 * expects the new name both on disk and in the next rename.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BrinoTia;
using IxroTro;
using Xunit;
using DictionaryNameTool = SampleNameTool.DictionaryNameTool;

namespace Tests.SampleNameTool
{
    /// <summary>
    /// The sample plug-in through the add-in's own path: chosen in a model's .namePrefs and called
    /// by NameTools.MemberName; found by CustomNameToolSelector's scan of the add-in's folder.
    /// Forms: run under xvfb-run.
    /// </summary>
    public class SampleNameToolTests
    {
        [Fact]
        public void SelectedSampleNamesFromItsDictionary()
        {
            // The dictionary is read once per process, on the sample's first call.
            string dictionaryFile = typeof(DictionaryNameTool).Assembly.Location + ".dictionary";
            // The dictionary holds one entity set replacement and one pluralization pair, the only
            // entries the assertions use.
            File.WriteAllText(dictionaryFile,
                "<DictionaryFile><EntitySetNames><NameEntry><Name>tbl_customer</Name><NewName>Clients</NewName></NameEntry></EntitySetNames>"
                + "<Pluralizations><PluralizationEntry><Singular>Octopus</Singular><Plural>Octopodes</Plural></PluralizationEntry></Pluralizations></DictionaryFile>");
            // The model file itself is never created; only its .namePrefs file is written.
            string model = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".edmx");
            NamePreferences prefs = NamePreferences.GetPreferences(model);
            prefs.UseExternalNameTool = true;
            prefs.ExternalNameTool = typeof(DictionaryNameTool).AssemblyQualifiedName;
            prefs.Save(null);
            try
            {
                // Reloading from disk checks that the selection was saved, not just set in memory.
                prefs = NamePreferences.GetPreferences(model);
                NameTools.ExternalNameToolName = prefs.ExternalNameTool;

                // The dictionary entry replaces tbl_customer whole, so none of the usual prefix or
                // casing rules show.
                Assert.Equal("Clients", NameTools.MemberName("tbl_customer", prefs.EntitySetPrefs, NameContextEnum.EntitySet));

                // The editor, on the dictionary's one entity set entry: a replacement typed into its
                // NewName cell is kept on OK and used by the next rename.
                EventHandler edit = null;
                edit = (sender, e) =>
                {
                    Form editor = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DictionaryEditor" && f.Visible);
                    if (editor != null)
                    {
                        Application.Idle -= edit;
                        // Find with true searches nested controls; indexing [0] throws if the
                        // control is absent.
                        DataGridView grid = (DataGridView)editor.Controls.Find("grdEntitySets", true)[0];
                        grid.CurrentCell = grid.Rows[0].Cells["NewName"];
                        grid.BeginEdit(true);
                        grid.EditingControl.Text = "Customers";
                        // EndEdit commits the typed text to the cell before OK is clicked.
                        grid.EndEdit();
                        ((Button)editor.Controls.Find("btnOK", true)[0]).PerformClick();
                    }
                };
                Application.Idle += edit;
                new DictionaryNameTool().ShowSettingsDialog();

                Assert.Contains("<NewName>Customers</NewName>", File.ReadAllText(dictionaryFile));
                // The new name is used without reloading the file, so OK also updates the
                // dictionary held in memory.
                Assert.Equal("Customers", NameTools.MemberName("tbl_customer", prefs.EntitySetPrefs, NameContextEnum.EntitySet));
                // The dictionary's plural is used for octopus in place of the built-in
                // pluralization.
                Assert.Equal("Octopodes", NameTools.MemberName("octopus", prefs.EntitySetPrefs, NameContextEnum.EntitySet));
            }
            finally
            {
                // Clearing the static tool keeps later tests on the built-in rules.
                NameTools.ExternalNameToolName = null;
                File.Delete(model + ".namePrefs");
                File.Delete(dictionaryFile);
            }
        }

        [Fact]
        public void SelectorListsTheSample()
        {
            using (CustomNameToolSelector selector = new CustomNameToolSelector())
            {
                // Show is called so the selector's list is filled before it is read.
                selector.Show();
                ListBox types = (ListBox)selector.Controls.Find("lstTypes", true)[0];

                Assert.Contains(typeof(DictionaryNameTool).AssemblyQualifiedName, types.Items.Cast<string>());
                selector.Close();
            }
        }
    }
}
