/*
 * Abstract base for anything that renders itself as SQL text through its one member, GetDDLCode.
 */
using System.ComponentModel.Design;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Microsoft.VisualStudio.CommandBars;
using EnvDTE;
using EnvDTE80;
using System.Windows.Forms;

namespace DradeTec.DDLProvider {
  internal abstract class DDLCodeElement {
    public abstract string GetDDLCode();

  }
}
