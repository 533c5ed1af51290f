using System.Collections.Generic;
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

        /// <summary>
        /// Clears the tree and gives it one root node showing loadingText, with a group node for
        /// each name below it. The returned map finds each node by its Name: "{root}", or the
        /// group name in lower case and braces, such as "{tables}".
        /// </summary>
        public static Dictionary<string, TreeNode> InitializeTree(this TreeView treeView, string loadingText, string[] groupNames)
        {
            treeView.Nodes.Clear();
            TreeNode root = treeView.Nodes.Add("{root}", loadingText);
            Dictionary<string, TreeNode> nodeMap = new Dictionary<string, TreeNode>();
            nodeMap.Add(root.Name, root);
            root.AddNodes(nodeMap, groupNames);
            root.Expand();
            return nodeMap;
        }

        /// <summary>
        /// Adds a group node for each name below this node and enters it in the map under its Name,
        /// the group name in lower case and braces.
        /// </summary>
        public static void AddNodes(this TreeNode node, Dictionary<string, TreeNode> nodeMap, string[] groupNames)
        {
            foreach (string groupName in groupNames)
            {
                TreeNode groupNode = node.Nodes.Add("{" + groupName.ToLower() + "}", groupName);
                nodeMap.Add(groupNode.Name, groupNode);
            }
        }
    }
}
