/*
 * Lets the user rename a DBML view and choose which entities it shows, by building a checkable
 * tree from a DBML XML document. The caller sets DBMLFile, NameSpaceManager and DBMLView before
 * showing the form, because the Load handler reads all three to fill the name box and the tree.
 * Find-box typing selects the best-matching table node and can bulk-check every match. OK writes
 * the name and the checked entity names back into the DBMLView; Cancel leaves it untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace IxroTro
{
    /// <summary>
    /// Modal dialog whose buttons carry DialogResult values, so it closes by itself after
    /// btnOK_Click runs.
    /// </summary>
    internal class DBMLViewSettings : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblViewName;
        private System.Windows.Forms.TextBox txtViewName;
        private System.Windows.Forms.ImageList ilsTree;
        private System.Windows.Forms.TreeView tvwDBML;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblEntitiesOfInterest;
        private System.Windows.Forms.TextBox txtFind;
        private System.Windows.Forms.Label lblFind;
        private System.Windows.Forms.CheckBox chkSelectMatches;

        /// <summary>
        /// Source DBML document; PopulateDBMLTree reads its root Class attribute and its Table
        /// elements.
        /// </summary>
        private System.Xml.XmlDocument _dbmlFile;
        /// <summary>
        /// Must map the "dbml" prefix, since every XPath query here uses it.
        /// </summary>
        private System.Xml.XmlNamespaceManager _nsm;
        /// <summary>
        /// Read on Load for the initial name and check states, and overwritten only by btnOK_Click.
        /// </summary>
        private DBMLView _dbmlView;

        /// <summary>
        /// Disposes the designer container, which owns the image list, then lets the base form
        /// dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DBMLViewSettings));
            this.lblViewName = new System.Windows.Forms.Label();
            this.txtViewName = new System.Windows.Forms.TextBox();
            this.ilsTree = new System.Windows.Forms.ImageList(this.components);
            this.tvwDBML = new System.Windows.Forms.TreeView();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblEntitiesOfInterest = new System.Windows.Forms.Label();
            this.txtFind = new System.Windows.Forms.TextBox();
            this.lblFind = new System.Windows.Forms.Label();
            this.chkSelectMatches = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblViewName
            // 
            resources.ApplyResources(this.lblViewName, "lblViewName");
            this.lblViewName.Name = "lblViewName";
            // 
            // txtViewName
            // 
            resources.ApplyResources(this.txtViewName, "txtViewName");
            this.txtViewName.Name = "txtViewName";
            // 
            // ilsTree
            // 
            this.ilsTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilsTree.ImageStream")));
            this.ilsTree.TransparentColor = System.Drawing.Color.Transparent;
            this.ilsTree.Images.SetKeyName(0, "BLANK");
            this.ilsTree.Images.SetKeyName(1, "DC");
            this.ilsTree.Images.SetKeyName(2, "TABLE");
            this.ilsTree.Images.SetKeyName(3, "COL");
            this.ilsTree.Images.SetKeyName(4, "COLPK");
            this.ilsTree.Images.SetKeyName(5, "REL");
            this.ilsTree.Images.SetKeyName(6, "REL11");
            this.ilsTree.Images.SetKeyName(7, "REL1M");
            this.ilsTree.Images.SetKeyName(8, "IDXW");
            this.ilsTree.Images.SetKeyName(9, "IDX");
            this.ilsTree.Images.SetKeyName(10, "IDXMEMBER");
            // 
            // tvwDBML
            // 
            resources.ApplyResources(this.tvwDBML, "tvwDBML");
            this.tvwDBML.CheckBoxes = true;
            this.tvwDBML.HideSelection = false;
            this.tvwDBML.ImageList = this.ilsTree;
            this.tvwDBML.Name = "tvwDBML";
            this.tvwDBML.ShowNodeToolTips = true;
            this.tvwDBML.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvwDBML_AfterCheck);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblEntitiesOfInterest
            // 
            resources.ApplyResources(this.lblEntitiesOfInterest, "lblEntitiesOfInterest");
            this.lblEntitiesOfInterest.Name = "lblEntitiesOfInterest";
            // 
            // txtFind
            // 
            resources.ApplyResources(this.txtFind, "txtFind");
            this.txtFind.Name = "txtFind";
            this.txtFind.TextChanged += new System.EventHandler(this.txtFind_TextChanged);
            // 
            // lblFind
            // 
            resources.ApplyResources(this.lblFind, "lblFind");
            this.lblFind.Name = "lblFind";
            // 
            // chkSelectMatches
            // 
            resources.ApplyResources(this.chkSelectMatches, "chkSelectMatches");
            this.chkSelectMatches.Name = "chkSelectMatches";
            this.chkSelectMatches.UseVisualStyleBackColor = true;
            this.chkSelectMatches.CheckedChanged += new System.EventHandler(this.chkSelectMatches_CheckedChanged);
            // 
            // DBMLViewSettings
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.chkSelectMatches);
            this.Controls.Add(this.txtFind);
            this.Controls.Add(this.lblFind);
            this.Controls.Add(this.lblEntitiesOfInterest);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tvwDBML);
            this.Controls.Add(this.txtViewName);
            this.Controls.Add(this.lblViewName);
            this.Name = "DBMLViewSettings";
            this.Load += new System.EventHandler(this.DBMLViewSettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Must be assigned before the form loads, otherwise PopulateDBMLTree dereferences null.
        /// </summary>
        public System.Xml.XmlDocument DBMLFile
        {
            get { return _dbmlFile; }
            set { _dbmlFile = value; }
        }

        public System.Xml.XmlNamespaceManager NameSpaceManager
        {
            get { return _nsm; }
            set { _nsm = value; }
        }



        /// <summary>
        /// The dbml view that needs updating.
        /// </summary>
        public DBMLView DBMLView
        {
            get { return _dbmlView; }
            set { _dbmlView = value; }
        }

        public DBMLViewSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one root node for the data context with one child per Table. Each child is named
        /// by the type name and labelled "TypeName (TableName)". Nested dbml:Type elements under
        /// that type become grandchildren. A node starts checked when its name is already in
        /// EntitiesOfInterest.
        /// </summary>
        private void PopulateDBMLTree()
        {
            tvwDBML.Nodes.Clear();
            String contextClass = _dbmlFile.DocumentElement.GetAttribute("Class");
            TreeNode dataContextTN = new TreeNode()
            {
                Name = contextClass,
                ToolTipText = contextClass,
                Text = contextClass,
                ImageKey = NodeTypeCodes.DataContext,
                SelectedImageKey = NodeTypeCodes.DataContext
            };
            tvwDBML.Nodes.Add(dataContextTN);

            // Keyed by the table's Name attribute so the children come out alphabetically by
            // table; SortedList.Add throws ArgumentException if two tables share that name.
            var tableNodes = new SortedList<String, TreeNode>();
            foreach (XmlElement el in _dbmlFile.DocumentElement.SelectNodes("dbml:Table", _nsm))
            {
                XmlElement e = (XmlElement)el.SelectSingleNode("dbml:Type", _nsm);

                String entityName = e.GetAttribute("Name");
                String entityMember = el.GetAttribute("Name");

                TreeNode entityTN = new TreeNode()
                {
                    Name = entityName,
                    Text = entityName + " (" + entityMember + ")",

                    
                    Checked = _dbmlView.EntitiesOfInterest.Contains(entityName),
                    ImageKey = NodeTypeCodes.Table,
                    SelectedImageKey = NodeTypeCodes.Table
                };
                // Only the table-level type is keyed; the inner loop below looks just one level
                // deeper, at dbml:Type elements directly under this type.
                tableNodes.Add(entityMember,entityTN);

                foreach (XmlElement ent in e.SelectNodes("dbml:Type", _nsm))
                {
                    String associtedEntityName = ent.GetAttribute("Name");
                    TreeNode associatedEntityTN = new TreeNode()
                    {
                        Name = associtedEntityName,
                        Text = associtedEntityName,
                        Checked = _dbmlView.EntitiesOfInterest.Contains(associtedEntityName),
                        ImageKey = NodeTypeCodes.Table,
                        SelectedImageKey = NodeTypeCodes.Table
                    };

                    entityTN.Nodes.Add(associatedEntityTN);
                }
            }
            // Added in one batch after the loop so the sorted order, not document order, decides
            // the display order.
            dataContextTN.Nodes.AddRange(tableNodes.Values.ToArray());
            dataContextTN.Expand();
        }

        /// <summary>
        /// Runs when the form is shown, which is why the three properties must already be set.
        /// </summary>
        private void DBMLViewSettings_Load(object sender, EventArgs e)
        {
            this.txtViewName.Text = _dbmlView.ViewName;
            PopulateDBMLTree();
            UIFont.SetUIFont(this);
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            _dbmlView.ViewName = this.txtViewName.Text;
            // Replaces the whole list, so an entity that is unchecked here drops out of the view.
            _dbmlView.EntitiesOfInterest = GetSelectedEntities(tvwDBML.Nodes);
        }

        /// <summary>
        /// Walks the tree depth-first and collects the Name of every checked node that has the
        /// table image, at any depth. The root has a different image key, so it is never collected.
        /// No duplicates are removed.
        /// </summary>
        private List<String> GetSelectedEntities(TreeNodeCollection nodes)
        {
            List<String> l = new List<string>();
            foreach (TreeNode n in nodes)
            {
                if (n.ImageKey == NodeTypeCodes.Table && n.Checked)
                    l.Add(n.Name);

                l.AddRange(GetSelectedEntities(n.Nodes));
            }
            return l;
        }

        private void tvwDBML_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only the root has no parent; checks on table nodes do not cascade.
            if (e.Node.Parent == null)
            {
                //this node is the data context node. Cascade to child nodes
                e.Node.CheckUncheckChildren();
            }
        }

        /// <summary>
        /// Selects the best match among the root's direct children only; nested type nodes are not
        /// searched. The checkbox is offered only when the trimmed text is non-empty and something
        /// matched. Hiding it also unchecks it, so a later visible tick starts fresh. An empty
        /// search matches every node at index 0, which selects the first table.
        /// </summary>
        private void txtFind_TextChanged(object sender, EventArgs e)
        {
            String searchString = txtFind.Text.Trim();
            // Assumes the tree already has its root, which the Load handler guarantees.
            TreeNode node = FindFirstTreeNode(tvwDBML.Nodes[0].Nodes, searchString);
            if (node != null)
            {
                tvwDBML.SelectedNode = node;
                if (searchString.Length > 0)
                {
                    chkSelectMatches.Visible = true;
                }
                else
                {
                    chkSelectMatches.Visible = false;
                    chkSelectMatches.Checked = false;
                }
            }
            else
            {
                chkSelectMatches.Visible = false;
                chkSelectMatches.Checked = false;
            }
        }

        /// <summary>
        /// Picks the match whose search text starts earliest in the label. For "prod", "Product
        /// (Products)" scores 0 and "OrderProduct (OrderProducts)" scores 5, so Product wins.
        /// OrderBy is stable, so ties keep tree order.
        /// </summary>
        private TreeNode FindFirstTreeNode(TreeNodeCollection nodes, String searchString)
        {
            List<KeyValuePair<int, TreeNode>> numMatches = FindTreeNodes(nodes, searchString);


            if (numMatches.Count > 0)
            {
                return numMatches.OrderBy(kvp => kvp.Key).Select(n => n.Value).FirstOrDefault();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Case-insensitive substring search over one level of nodes, pairing each match with the
        /// position where the text occurs in its label.
        /// </summary>
        private List<KeyValuePair<int,TreeNode>> FindTreeNodes(TreeNodeCollection nodes, String searchString)
        {
            searchString = searchString.ToLowerInvariant();

            List<KeyValuePair<int, TreeNode>> numMatches = new List<KeyValuePair<int, TreeNode>>();
            foreach (TreeNode node in nodes)
            {
                String nodeText = node.Text.ToLowerInvariant();

                if (nodeText.Contains(searchString))
                {
                    numMatches.Add(new KeyValuePair<int, TreeNode>(nodeText.IndexOf(searchString), node));
                }
            }
            return numMatches;
        }

        /// <summary>
        /// Only ever checks matches; unticking the box leaves existing checks alone. These nodes
        /// have a parent, so checking them does not trigger the root cascade in tvwDBML_AfterCheck.
        /// </summary>
        private void chkSelectMatches_CheckedChanged(object sender, EventArgs e)
        {
            String searchString = txtFind.Text.Trim();
            if (chkSelectMatches.Checked && searchString.Length > 0)
            {
                List<KeyValuePair<int, TreeNode>> matches = FindTreeNodes(tvwDBML.Nodes[0].Nodes, searchString);
                foreach (var kvp in matches)
                {
                    kvp.Value.Checked = true;
                }
            }
        }
    }
}
