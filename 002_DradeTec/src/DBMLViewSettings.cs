/*
 * Edits a DBMLView's name and its list of entities of interest through a checkable tree built from
 * a DBML XML document. On load the form copies the view name into the text box and fills the tree
 * from DBMLFile, using NameSpaceManager to resolve the "dbml" prefix in every query. A type node
 * starts checked when its name is already in EntitiesOfInterest. OK writes the name and every
 * checked table-image node back to the view. The find box selects the best-matching table node,
 * and the select-matches box checks all matches. DBMLFile, NameSpaceManager and DBMLView must be
 * set before the form loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace DradeTec
{
    internal partial class DBMLViewSettings : Form
    {
        private XmlDocument _dbmlFile;
        private XmlNamespaceManager _nsm;
        private DBMLView _dbmlView;

        public XmlDocument DBMLFile { get { return _dbmlFile; } set { _dbmlFile = value; } }
        public XmlNamespaceManager NameSpaceManager { get { return _nsm; } set { _nsm = value; } }
        public DBMLView DBMLView { get { return _dbmlView; } set { _dbmlView = value; } }

        public DBMLViewSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one root node named by the root element's Class attribute, with a child per
        /// dbml:Table named by its dbml:Type's Name. Each Type nested inside that Type becomes a
        /// grandchild node.
        /// </summary>
        private void PopulateDBMLTree()
        {
            tvwDBML.Nodes.Clear();
            string cls = _dbmlFile.DocumentElement.GetAttribute("Class");
            TreeNode contextNode = new TreeNode()
            {
                Name = cls,
                ToolTipText = cls,
                Text = cls,
                ImageKey = NodeTypeCodes.DataContext,
                SelectedImageKey = NodeTypeCodes.DataContext
            };
            tvwDBML.Nodes.Add(contextNode);
            // Keyed by the table's Name attribute, not the class name, so tables "Orders" and
            // "Customers" list Customers first whatever their classes are called; a repeated table
            // Name makes SortedList.Add throw.
            SortedList<string, TreeNode> tables = new SortedList<string, TreeNode>();
            foreach (XmlElement tableNode in _dbmlFile.DocumentElement.SelectNodes("dbml:Table", _nsm))
            {
                XmlElement typeNode = (XmlElement)tableNode.SelectSingleNode("dbml:Type", _nsm);
                string cname = typeNode.GetAttribute("Name");
                string name = tableNode.GetAttribute("Name");
                TreeNode tnf = new TreeNode()
                {
                    Name = cname,
                    Text = cname + " (" + name + ")",
                    Checked = this._dbmlView.EntitiesOfInterest.Contains(cname),
                    ImageKey = NodeTypeCodes.Table,
                    SelectedImageKey = NodeTypeCodes.Table
                };
                tables.Add(name, tnf);
                foreach (XmlElement typeNode1 in typeNode.SelectNodes("dbml:Type", _nsm))
                {
                    string cname1 = typeNode1.GetAttribute("Name");
                    TreeNode tn1 = new TreeNode()
                    {
                        Name = cname1,
                        Text = cname1,
                        Checked = this._dbmlView.EntitiesOfInterest.Contains(cname1),
                        ImageKey = NodeTypeCodes.Table,
                        SelectedImageKey = NodeTypeCodes.Table
                    };
                    tnf.Nodes.Add(tn1);
                }
            }
            // Added only after the loop so the tables appear in the SortedList's key order.
            contextNode.Nodes.AddRange(tables.Values.ToArray());
            contextNode.Expand();
        }

        private void DBMLViewSettings_Load(object sender, EventArgs e)
        {
            this.txtViewName.Text = _dbmlView.ViewName;
            this.PopulateDBMLTree();
            UIFont.SetUIFont(this);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this._dbmlView.ViewName = this.txtViewName.Text;
            // Replaces the whole list rather than merging, so unchecked entities drop out.
            this._dbmlView.EntitiesOfInterest = GetSelectedEntities(this.tvwDBML.Nodes);
        }

        /// <summary>
        /// Recurses depth-first and collects the Name of each checked node whose ImageKey is the
        /// table code. Nested type nodes are included, and the root is skipped. A name present
        /// twice in the tree is added twice.
        /// </summary>
        private List<string> GetSelectedEntities(TreeNodeCollection nodes)
        {
            List<string> selectedEntities = new List<string>();
            foreach (TreeNode tn in nodes)
            {
                if (tn.ImageKey == NodeTypeCodes.Table && tn.Checked)
                {
                    selectedEntities.Add(tn.Name);
                }
                selectedEntities.AddRange(GetSelectedEntities(tn.Nodes));
            }
            return selectedEntities;
        }

        private void tvwDBML_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only a change on the root node is passed down to the children; checking a table node
            // leaves its nested types as they are.
            if (e.Node.Parent == null)
            {
                e.Node.CheckUncheckChildren();
            }
        }

        private void txtFind_TextChanged(object sender, EventArgs e)
        {
            string searchString = txtFind.Text.Trim();
            // Searches only the root's direct children, the table nodes, so nested types are never
            // found; the root must exist, which the load handler ensures.
            TreeNode foundNode = FindFirstTreeNode(tvwDBML.Nodes[0].Nodes, searchString);
            if (foundNode != null)
            {
                tvwDBML.SelectedNode = foundNode;
                // An empty search still matches every node because Contains("") is true at index
                // 0, so the first table is selected while the checkbox stays hidden.
                if (searchString.Length > 0)
                {
                    this.chkSelectMatches.Visible = true;
                }
                else
                {
                    this.chkSelectMatches.Visible = false;
                    this.chkSelectMatches.Checked = false;
                }
            }
            else
            {
                chkSelectMatches.Visible = false;
                chkSelectMatches.Checked = false;
            }
        }

        private TreeNode FindFirstTreeNode(TreeNodeCollection nodes, string searchString)
        {
            List<KeyValuePair<int, TreeNode>> tns = FindTreeNodes(nodes, searchString);
            if (tns.Count > 0)
            {
                // Picks the node whose match starts earliest in its text. For "ord", "Order
                // (Orders)" at index 0 beats "CustomerOrder (X)" at index 8. OrderBy is stable, so
                // ties keep tree order.
                return tns.OrderBy(kvp => kvp.Key).Select(n => n.Value).FirstOrDefault();
            }
            return null;
        }

        private List<KeyValuePair<int, TreeNode>> FindTreeNodes(TreeNodeCollection nodes, string searchString)
        {
            // Lowercasing both sides makes the match case-insensitive; the key stored is the match
            // position.
            searchString = searchString.ToLowerInvariant();
            List<KeyValuePair<int, TreeNode>> nodesFound = new List<KeyValuePair<int, TreeNode>>();
            foreach (TreeNode tn in nodes)
            {
                string entry = tn.Text.ToLowerInvariant();
                if (entry.Contains(searchString))
                {
                    nodesFound.Add(new KeyValuePair<int, TreeNode>(entry.IndexOf(searchString), tn));
                }
            }
            return nodesFound;
        }

        private void chkSelectMatches_CheckedChanged(object sender, EventArgs e)
        {
            string searchString = txtFind.Text.Trim();
            // Only ever checks nodes; clearing the box leaves them checked. These nodes have a
            // parent, so AfterCheck does not cascade from them.
            if (chkSelectMatches.Checked && searchString.Length > 0)
            {
                List<KeyValuePair<int, TreeNode>> tns = FindTreeNodes(tvwDBML.Nodes[0].Nodes, searchString);
                foreach (KeyValuePair<int, TreeNode> tnKeyValue in tns)
                {
                    tnKeyValue.Value.Checked = true;
                }
            }
        }
    }
}
