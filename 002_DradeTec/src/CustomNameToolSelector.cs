/*
 * Lets the user pick one class from the DLLs in the application's directory whose direct base type
 * is EntityNameTool, and hands back that class's assembly-qualified name through ExternalNameTool.
 * On form load, LoadNameToolTypes inspects each DLL in reflection-only context and binds the
 * matching names to the list. A temporary resolve handler lets referenced assemblies load the same
 * way, and a name the caller set beforehand is preselected. OK, or a double-click on an item,
 * copies the selection back to ExternalNameTool, which callers read after the dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using BrinoTia;

namespace DradeTec
{
    public partial class CustomNameToolSelector : Form
    {
        public CustomNameToolSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Works as both input and output: set it before showing the dialog to preselect a matching
        /// entry; after OK it holds the chosen assembly-qualified type name, or null if nothing was
        /// selected.
        /// </summary>
        public string ExternalNameTool { get; set; }

        private void LoadNameToolTypes()
        {
            Assembly a = Assembly.GetExecutingAssembly();

            string AssemblyPath = System.IO.Path.GetDirectoryName(a.Location);

            // Each candidate's direct BaseType name is tested with a case-insensitive StartsWith
            // against this full name, so classes that reach EntityNameTool through an intermediate
            // base class are not listed.
            string baseTypeName = typeof(EntityNameTool).AssemblyQualifiedName;

            ResolveEventHandler re = null;

            try
            {
                re = new ResolveEventHandler(CurrentDomain_ReflectionOnlyAssemblyResolve);
                // GetTypes on a reflection-only assembly needs its referenced assemblies, which
                // are not resolved automatically in that context, so this handler loads each one
                // reflection-only by name.
                AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += re;

                List<string> types = new List<string>();

                foreach (string file in new DirectoryInfo(AssemblyPath).GetFiles("*.dll").Select((fi) => fi.FullName))
                {
                    if (!string.IsNullOrEmpty(file) && File.Exists(file))
                    {
                        Assembly asm;

                        try
                        {
                            asm = System.Reflection.Assembly.ReflectionOnlyLoadFrom(file);
                            // A DLL that fails to load or whose types cannot be enumerated is
                            // skipped silently, so one unreadable file does not empty the whole
                            // list.
                            try
                            {
                                types.AddRange((from fn in asm.GetTypes()
                                               where fn.BaseType != null && fn.BaseType.AssemblyQualifiedName.StartsWith(baseTypeName,
                                                   StringComparison.InvariantCultureIgnoreCase)
                                               select fn.AssemblyQualifiedName).ToList());
                            }
                            catch
                            {
                                //ignore. this is a rubbsish assembly
                            }
                        }
                        catch
                        {
                            //ignore. this is a rubbsish assembly
                        }
                    }
                }

                // An empty list is still bound, which leaves the dialog with nothing to select.
                this.lstTypes.DataSource = types;

                if (!string.IsNullOrEmpty(ExternalNameTool))
                {
                    try
                    {
                        // If this assignment throws, the selection left by data binding stays in
                        // place.
                        this.lstTypes.SelectedItem = ExternalNameTool;
                    }
                    catch
                    {
                        //the last type is not in this list
                    }
                }
            }
            finally
            {
                // Detaching in finally keeps the handler off the process-wide AppDomain event once
                // the scan ends, even if the scan throws.
                if (re != null)
                {
                    AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= re;
                    re = null;
                }
            }
        }

        Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // args.Name is the full display name of the referenced assembly being looked for.
            return Assembly.ReflectionOnlyLoad(args.Name);
        }

        private void CustomNameToolSelector_Load(object sender, EventArgs e)
        {
            LoadNameToolTypes();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // btnOK also carries DialogResult.OK, so the form closes after this handler has stored
            // the selection.
            SelectNameTool();
        }

        private void SelectNameTool()
        {
            ExternalNameTool = (string)this.lstTypes.SelectedItem;
        }

        private void lstTypes_DoubleClick(object sender, EventArgs e)
        {
            // A double-click with no selection does nothing, so the dialog cannot close this way
            // with a null result.
            if (this.lstTypes.SelectedItem != null)
            {
                SelectNameTool();
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
        }

    }
}
