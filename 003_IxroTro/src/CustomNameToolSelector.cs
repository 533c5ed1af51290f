/*
 * Shows a dialog that lets the user pick an entity name tool from the types found in the DLLs
 * beside the executing assembly. On Load, LoadNameToolTypes scans each DLL with reflection-only
 * loads. While it scans, a temporary resolve handler is attached so that dependencies also load
 * reflection-only. The matching assembly-qualified type names become the list's data source.
 * ExternalNameTool works both ways: callers set it to preselect an entry, and OK or a double-click
 * sets it from the selection.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using BrinoTia;
using System.IO;
using System.Linq;

namespace IxroTro
{
  public partial class CustomNameToolSelector : Form
  {
    public CustomNameToolSelector()
    {
      InitializeComponent();
    }

    #region props
    public string ExternalNameTool { get; set; }
    #endregion

    private void LoadNameToolTypes()
    {

      var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
      var addinPath = System.IO.Path.GetDirectoryName(executingAssembly.Location);
      // The whole assembly-qualified name is used as the prefix, including version, culture and
      // key token. So only types whose direct base type matches that full identity are listed;
      // deeper subclasses are not.
      var baseTypeName = typeof(EntityNameTool).
        AssemblyQualifiedName;

      ResolveEventHandler reh = null;

      try
      {
        // Dependencies of a reflection-only assembly are not resolved automatically, so this
        // handler supplies them while the scan runs.
        reh = new ResolveEventHandler(CurrentDomain_ReflectionOnlyAssemblyResolve);
        AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += reh;

        var names = new System.Collections.Generic.List<string>();
        // Any DLL that fails to load or to enumerate its types is skipped silently. It adds no
        // names and does not stop the scan.
        foreach (string s in new DirectoryInfo(addinPath).GetFiles("*.dll").Select(fi => fi.FullName))
        {
          if (!string.IsNullOrEmpty(s) && File.Exists(s))
          {
            try
            {
              var assembly = Assembly.ReflectionOnlyLoadFrom(s);
              try
              {
                names.
                    AddRange(assembly.GetTypes().
                        Where(t => t.BaseType != null && t.BaseType.AssemblyQualifiedName != null && t.BaseType.AssemblyQualifiedName.StartsWith(baseTypeName, StringComparison.InvariantCultureIgnoreCase)).Select(fn => fn.AssemblyQualifiedName).ToList());
              }
              catch
              { }

            }
            catch
            { }
          }
        }

        // Binding replaces the list contents with the collected names; with no matches the list is
        // simply empty.
        lstTypes.DataSource = names;

        if (!string.IsNullOrEmpty(this.ExternalNameTool))
        {
          try
          {
            // This preselects the caller's current tool. A name that is not in the list raises
            // nothing visible, because any exception is swallowed.
            lstTypes.SelectedItem = this.ExternalNameTool;
          }
          catch
          { }
        }
      }
      finally
      {
        if (reh != null)
        {
          // The handler is detached in finally so it does not stay attached to the AppDomain after
          // the scan, even if the scan throws.
          AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= reh;
          reh = null;
        }
      }

    }

    private Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
    {
      // Resolves a requested dependency by its display name into the reflection-only context.
      return System.Reflection.Assembly.ReflectionOnlyLoad(args.Name);
    }

    private void CustomNameToolSelector_Load(object sender, EventArgs e)
    {
      LoadNameToolTypes();
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
      SelectNameTool();
    }

    private void SelectNameTool()
    {
      // When nothing is selected this stores null.
      this.ExternalNameTool = (string)lstTypes.SelectedItem;
    }

    private void lstTypes_DoubleClick(object sender, EventArgs e)
    {
      // A double-click on empty space does nothing. Only a double-click with a selection accepts
      // the dialog and closes it.
      if (lstTypes.SelectedItem != null)
      {
        SelectNameTool();
        DialogResult = DialogResult.OK;
        this.Close();
      }
    }
  }
}
