using System.Windows.Forms;

using System.CodeDom;
using System.CodeDom.Compiler;
using System.Data.Linq;
using System.Data.Linq.Mapping;

using EnvDTE;
using EnvDTE80;
using VSLangProj;

namespace DradeTec
{
    internal static class TreeViewExtensions
    {
        /// <summary>
        /// Copies this node's checked state to its direct children only; grandchildren are not
        /// changed.
        /// </summary>
        public static void CheckUncheckChildren(this TreeNode node)
        {
            var parentChecked = node.Checked;
            foreach (TreeNode n in node.Nodes)
            {
                n.Checked = parentChecked;
            }
        }
    }
}
