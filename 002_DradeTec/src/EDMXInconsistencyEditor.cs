/*
 * Offers a dialog for repairing an EDMX model whose storage (SSDL) and conceptual (CSDL) layers
 * are out of step. When the form loads, each layer's entity sets that have no EntitySetMapping are
 * listed in a checkbox tree. The buttons pass the checked names to builder or cleanup classes,
 * which edit the shared XmlDocument in place. After each edit only the tree that was acted on is
 * rebuilt. The caller must set EDMXFile, NameSpaceManager (with the edmx, ssdl, edm and map
 * prefixes) and Output before the form is shown, because Load reads the document and writes counts
 * to Output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using System.Data.Linq.Mapping;

namespace DradeTec
{
    class EDMXInconsistencyEditor : Form
    {
        /// <summary>
        /// The image keys also serve as node-kind tags. GetSelectedSetNames uses them to tell the
        /// root node from entity-set nodes.
        /// </summary>
        private static class TreeImageKeys
        {
            public const string Root = "ROOT";
            public const string UnmappedEntitySet = "ESUM";
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.SplitContainer splMain;
        private System.Windows.Forms.Label lblInstruction;
        private System.Windows.Forms.Label lblStorageLayer;
        private System.Windows.Forms.TreeView tvwSSDL;
        private System.Windows.Forms.Label lblConceptualLayer;
        private System.Windows.Forms.TreeView tvwCSDL;
        private System.Windows.Forms.Button btnRemoveSSDL;
        private System.Windows.Forms.Button btnCreateCSDL;
        private System.Windows.Forms.Button btnRemoveCSDL;
        private System.Windows.Forms.Button btnCreateSSDL;

        /// <summary>
        /// This document is edited directly by the create and remove actions. The form keeps no
        /// copy to roll back to on Cancel.
        /// </summary>
        private XmlDocument _edmxFile;
        private XmlNamespaceManager _nsm;
        private OutputWindowPane _output;

        public EDMXInconsistencyEditor()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK and Cancel close the dialog only through their DialogResult and
        /// AcceptButton/CancelButton settings; they run no code of their own. The four action
        /// buttons and both AfterCheck events are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EDMXInconsistencyEditor));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.splMain = new System.Windows.Forms.SplitContainer();
            this.btnRemoveSSDL = new System.Windows.Forms.Button();
            this.btnCreateCSDL = new System.Windows.Forms.Button();
            this.lblStorageLayer = new System.Windows.Forms.Label();
            this.tvwSSDL = new System.Windows.Forms.TreeView();
            this.btnRemoveCSDL = new System.Windows.Forms.Button();
            this.btnCreateSSDL = new System.Windows.Forms.Button();
            this.lblConceptualLayer = new System.Windows.Forms.Label();
            this.tvwCSDL = new System.Windows.Forms.TreeView();
            this.lblInstruction = new System.Windows.Forms.Label();
            this.splMain.Panel1.SuspendLayout();
            this.splMain.Panel2.SuspendLayout();
            this.splMain.SuspendLayout();
            this.SuspendLayout();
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
            // 
            // splMain
            // 
            resources.ApplyResources(this.splMain, "splMain");
            this.splMain.Name = "splMain";
            // 
            // splMain.Panel1
            // 
            this.splMain.Panel1.Controls.Add(this.btnRemoveSSDL);
            this.splMain.Panel1.Controls.Add(this.btnCreateCSDL);
            this.splMain.Panel1.Controls.Add(this.lblStorageLayer);
            this.splMain.Panel1.Controls.Add(this.tvwSSDL);
            // 
            // splMain.Panel2
            // 
            this.splMain.Panel2.Controls.Add(this.btnRemoveCSDL);
            this.splMain.Panel2.Controls.Add(this.btnCreateSSDL);
            this.splMain.Panel2.Controls.Add(this.lblConceptualLayer);
            this.splMain.Panel2.Controls.Add(this.tvwCSDL);
            // 
            // btnRemoveSSDL
            // 
            resources.ApplyResources(this.btnRemoveSSDL, "btnRemoveSSDL");
            this.btnRemoveSSDL.Name = "btnRemoveSSDL";
            this.btnRemoveSSDL.UseVisualStyleBackColor = true;
            this.btnRemoveSSDL.Click += new System.EventHandler(this.btnRemoveSSDL_Click);
            // 
            // btnCreateCSDL
            // 
            resources.ApplyResources(this.btnCreateCSDL, "btnCreateCSDL");
            this.btnCreateCSDL.Name = "btnCreateCSDL";
            this.btnCreateCSDL.UseVisualStyleBackColor = true;
            this.btnCreateCSDL.Click += new System.EventHandler(this.btnCreateCSDL_Click);
            // 
            // lblStorageLayer
            // 
            resources.ApplyResources(this.lblStorageLayer, "lblStorageLayer");
            this.lblStorageLayer.Name = "lblStorageLayer";
            // 
            // tvwSSDL
            // 
            resources.ApplyResources(this.tvwSSDL, "tvwSSDL");
            this.tvwSSDL.CheckBoxes = true;
            this.tvwSSDL.Name = "tvwSSDL";
            this.tvwSSDL.ShowNodeToolTips = true;
            this.tvwSSDL.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvwSSDL_AfterCheck);
            // 
            // btnRemoveCSDL
            // 
            resources.ApplyResources(this.btnRemoveCSDL, "btnRemoveCSDL");
            this.btnRemoveCSDL.Name = "btnRemoveCSDL";
            this.btnRemoveCSDL.UseVisualStyleBackColor = true;
            this.btnRemoveCSDL.Click += new System.EventHandler(this.btnRemoveCSDL_Click);
            // 
            // btnCreateSSDL
            // 
            resources.ApplyResources(this.btnCreateSSDL, "btnCreateSSDL");
            this.btnCreateSSDL.Name = "btnCreateSSDL";
            this.btnCreateSSDL.UseVisualStyleBackColor = true;
            this.btnCreateSSDL.Click += new System.EventHandler(this.btnCreateSSDL_Click);
            // 
            // lblConceptualLayer
            // 
            resources.ApplyResources(this.lblConceptualLayer, "lblConceptualLayer");
            this.lblConceptualLayer.Name = "lblConceptualLayer";
            // 
            // tvwCSDL
            // 
            resources.ApplyResources(this.tvwCSDL, "tvwCSDL");
            this.tvwCSDL.CheckBoxes = true;
            this.tvwCSDL.Name = "tvwCSDL";
            this.tvwCSDL.ShowNodeToolTips = true;
            this.tvwCSDL.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvwCSDL_AfterCheck);
            // 
            // lblInstruction
            // 
            resources.ApplyResources(this.lblInstruction, "lblInstruction");
            this.lblInstruction.Name = "lblInstruction";
            // 
            // EDMXInconsistencyEditor
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.lblInstruction);
            this.Controls.Add(this.splMain);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "EDMXInconsistencyEditor";
            this.Load += new System.EventHandler(this.EDMXInconsistencyEditor_Load);
            this.splMain.Panel1.ResumeLayout(false);
            this.splMain.Panel1.PerformLayout();
            this.splMain.Panel2.ResumeLayout(false);
            this.splMain.Panel2.PerformLayout();
            this.splMain.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public XmlDocument EDMXFile
        {
            get { return _edmxFile; }
            set { _edmxFile = value; }
        }

        public XmlNamespaceManager NameSpaceManager
        {
            get { return _nsm; }
            set { _nsm = value; }
        }

        public OutputWindowPane Output
        {
            get { return _output; }
            set { _output = value; }
        }

        private void EDMXInconsistencyEditor_Load(object sender, EventArgs e)
        {
            // Both trees are filled before the font is applied, so the new font also covers the
            // nodes just added.
            this.PopulateTreeviews();
            UIFont.SetUIFont(this);
        }

        private void PopulateTreeviews()
        {
            this.PopulateSSDLTree();
            this.PopulateCSDLTree();
        }

        /// <summary>
        /// The root node is labeled with the storage schema namespace, and each child is a storage
        /// entity set that no mapping fragment references through StoreEntitySet. Sets that
        /// EDMXUtils identifies as junction tables are left out of the tree but counted in the log
        /// line. The storage schema and its Namespace attribute must exist, or the InnerText read
        /// throws.
        /// </summary>
        private void PopulateSSDLTree()
        {
            this.tvwSSDL.Nodes.Clear();

            XmlElement edmxRoot = _edmxFile.DocumentElement;

            //first, locate unmapped entitysets in the storage model (ssdl)
            string nameSpaceStorage = edmxRoot.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema/@Namespace", _nsm).InnerText;
            TreeNode rootNode = new TreeNode(nameSpaceStorage);
            rootNode.Name = nameSpaceStorage;
            rootNode.ImageKey = TreeImageKeys.Root;
            rootNode.SelectedImageKey = rootNode.ImageKey;
            this.tvwSSDL.Nodes.Add(rootNode);
            int unmappedEntities = 0;
            int junctionTables = 0;
            foreach (XmlElement ee in edmxRoot.SelectNodes("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityContainer/ssdl:EntitySet", _nsm))
            {
                string entitySetName = ee.GetAttribute("Name");
                string type = ee.GetAttribute("EntityType");
                // This strips the namespace and the dot that follows it. With namespace
                // "Model.Store" and EntityType "Model.Store.Orders", it gives "Orders".
                if (type.StartsWith(nameSpaceStorage))
                {
                    type = type.Substring(nameSpaceStorage.Length + 1);
                }
                XmlElement me = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping[map:EntityTypeMapping/map:MappingFragment/@StoreEntitySet='" + entitySetName + "']", _nsm);
                if (me == null)
                {
                    if (!EDMXUtils.IsJunctionTable(_edmxFile, _nsm, type))
                    {
                        // The type is shown in parentheses only when it differs from the set name,
                        // as in "OrderSet (Orders)". Node.Name always holds the bare set name,
                        // which is the value that is later returned for selection.
                        string t = entitySetName;
                        if (entitySetName != type)
                        {
                            t = t + " (" + type + ")";
                        }
                        TreeNode childNode = new TreeNode(t);
                        childNode.Name = entitySetName;
                        childNode.ImageKey = TreeImageKeys.UnmappedEntitySet;
                        childNode.SelectedImageKey = childNode.ImageKey;
                        childNode.ToolTipText = "Unmapped storage entity set: " + entitySetName;
                        rootNode.Nodes.Add(childNode);
                        unmappedEntities++;
                    }
                    else 
                    {
                        junctionTables ++;
                    }
                }
            }
            this._output.OutputString("Found " + unmappedEntities.ToString() + " unmapped SSDL entity sets. (" + junctionTables.ToString() + " many-to-many junction tables)\r\n");
            // When nothing is unmapped, checkboxes are switched off so that the placeholder root
            // cannot be checked.
            if (rootNode.Nodes.Count == 0)
            {
                rootNode.Text = "[No unmapped SSDL entity sets]";
                this.tvwSSDL.CheckBoxes = false;
            }
            rootNode.Expand();
        }

        /// <summary>
        /// Mirrors PopulateSSDLTree for the conceptual layer, with two differences. A set counts as
        /// unmapped when no EntitySetMapping has a Name equal to it, and no junction-table filter
        /// is applied.
        /// </summary>
        private void PopulateCSDLTree()
        {
            this.tvwCSDL.Nodes.Clear();

            XmlElement edmxRoot = _edmxFile.DocumentElement;

            //first, locate missing entitysets in the conceptual model (csdl)
            string nameSpaceStorage = edmxRoot.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema/@Namespace", _nsm).InnerText;
            TreeNode rootNode = new TreeNode(nameSpaceStorage);
            rootNode.Name = nameSpaceStorage;
            rootNode.ImageKey = TreeImageKeys.Root;
            rootNode.SelectedImageKey = rootNode.ImageKey;
            this.tvwCSDL.Nodes.Add(rootNode);
            int unmappedEntities = 0;
            foreach (XmlElement ee in edmxRoot.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:EntitySet", _nsm))
            {
                string entitySetName = ee.GetAttribute("Name");
                XmlElement me = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping[@Name='" + entitySetName + "']", _nsm);
                if (me == null)
                {
                    TreeNode childNode = new TreeNode(entitySetName);
                    childNode.Name = entitySetName;
                    childNode.ImageKey = TreeImageKeys.UnmappedEntitySet;
                    childNode.SelectedImageKey = childNode.ImageKey;
                    childNode.ToolTipText = "Unmapped class model entity set: " + entitySetName;
                    rootNode.Nodes.Add(childNode);
                    unmappedEntities++;
                }
            }
            this._output.OutputString("Found " + unmappedEntities.ToString() + " unmapped CSDL entity sets.\r\n");
            if (rootNode.Nodes.Count == 0)
            {
                rootNode.Text = "[No unmapped CSDL entity sets]";
                this.tvwCSDL.CheckBoxes = false;
            }
            rootNode.Expand();
        }

        /// <summary>
        /// Sets created from the SSDL tree should now have a mapping, so only the SSDL tree is
        /// refreshed. The CSDL tree is left as it was. Exceptions are written to Output in full,
        /// and the user is shown only a short notice.
        /// </summary>
        private void btnCreateCSDL_Click(object sender, EventArgs e)
        {
            try
            {
                if (CreateCSDL(this.tvwSSDL.Nodes))
                {
                    PopulateSSDLTree();
                }
            }
            catch (System.Exception exception)
            {
                _output.OutputString("Creating CSDL failed due to exception " + exception.ToString() + "\r\n");
                MessageBox.Show("Creating CSDL failed. See log output for details.", AddinSettings.Settings.AppName);
            }
        }

        /// <summary>
        /// Removes the checked storage sets and refreshes the SSDL tree, but only when something
        /// was checked.
        /// </summary>
        private void btnRemoveSSDL_Click(object sender, EventArgs e)
        {
            try
            {
                if (RemoveSSDL(this.tvwSSDL.Nodes))
                {
                    PopulateSSDLTree();
                }
            }
            catch (System.Exception exception)
            {
                _output.OutputString("Removing SSDL failed due to exception " + exception.ToString() + "\r\n");
                MessageBox.Show("Removing SSDL failed. See log output for details.", AddinSettings.Settings.AppName);
            }
        }

        /// <summary>
        /// Builds storage sets for the checked conceptual sets, then refreshes only the CSDL tree.
        /// </summary>
        private void btnCreateSSDL_Click(object sender, EventArgs e)
        {
            try
            {
                if (CreateSSDL(this.tvwCSDL.Nodes))
                {
                    PopulateCSDLTree();
                }
            }
            catch (System.Exception exception)
            {
                _output.OutputString("Creating SSDL failed due to exception " + exception.ToString() + "\r\n");
                MessageBox.Show("Creating SSDL failed. See log output for details.", AddinSettings.Settings.AppName);
            }
        }

        /// <summary>
        /// Removes the checked conceptual sets, then refreshes only the CSDL tree.
        /// </summary>
        private void btnRemoveCSDL_Click(object sender, EventArgs e)
        {
            try
            {
                if (RemoveCSDL(this.tvwCSDL.Nodes))
                {
                    PopulateCSDLTree();
                }
            }
            catch (System.Exception exception)
            {
                _output.OutputString("Removing CSDL failed due to exception " + exception.ToString() + "\r\n");
                MessageBox.Show("Removing CSDL failed. See log output for details.", AddinSettings.Settings.AppName);
            }
        }

        /// <summary>
        /// Returns false when nothing is checked, so the caller skips the refresh. Sets are added
        /// before associations are rebuilt for the same names, and any diagnostic text from either
        /// step is written to Output.
        /// </summary>
        private bool CreateCSDL(TreeNodeCollection nodes)
        {
            List<string> selectedSets = GetSelectedSetNames(nodes);
            if (selectedSets.Count > 0)
            {
                string dbgData = null;
                CSDLBuilder csdlBldr = new CSDLBuilder(_edmxFile, _nsm);
                csdlBldr.AddSets(selectedSets, out dbgData);
                if (dbgData != null)
                    _output.OutputString(dbgData);
                csdlBldr.RebuildAssociations(selectedSets, out dbgData);
                if (dbgData != null)
                    _output.OutputString(dbgData);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same sequence as CreateCSDL, but SSDLBuilder adds storage sets for the checked
        /// conceptual names.
        /// </summary>
        private bool CreateSSDL(TreeNodeCollection nodes)
        {
            List<string> selectedSets = GetSelectedSetNames(nodes);
            if (selectedSets.Count > 0)
            {
                string dbgData = null;
                SSDLBuilder ssdlBldr = new SSDLBuilder(_edmxFile, _nsm);
                ssdlBldr.AddSets(selectedSets, out dbgData);
                if (dbgData != null)
                    _output.OutputString(dbgData);
                ssdlBldr.RebuildAssociations(selectedSets, out dbgData);
                if (dbgData != null)
                    _output.OutputString(dbgData);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The checked names go to CSDLCleanup in one call. A true result only means at least one
        /// name was checked.
        /// </summary>
        private bool RemoveCSDL(TreeNodeCollection nodes)
        {
            List<string> selectedSets = GetSelectedSetNames(nodes);
            if (selectedSets.Count > 0)
            {
                CSDLCleanup cleaner = new CSDLCleanup(_edmxFile, _nsm);
                string dbg = null;
                cleaner.RemoveCSDL(selectedSets, out dbg);
                if (dbg != null)
                    _output.OutputString(dbg);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Storage-side counterpart of RemoveCSDL, using SSDLCleanup.
        /// </summary>
        private bool RemoveSSDL(TreeNodeCollection nodes)
        {
            List<string> selectedSets = GetSelectedSetNames(nodes);
            if (selectedSets.Count > 0)
            {
                SSDLCleanup cleaner = new SSDLCleanup(_edmxFile, _nsm);
                string dbg = null;
                cleaner.RemoveSSDL(selectedSets, out dbg);
                if (dbg != null)
                    _output.OutputString(dbg);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks the tree depth-first and recurses into every node's children, whether or not the
        /// parent is checked. Checked nodes tagged Root or with no key are skipped, and only
        /// UnmappedEntitySet nodes give a name. For example, a checked root with two checked
        /// children returns just the two child names.
        /// </summary>
        private List<string> GetSelectedSetNames(TreeNodeCollection nodes)
        {
            List<string> result = new List<string>();
            foreach (TreeNode node in nodes)
            {
                if (node.Checked)
                {
                    switch (node.ImageKey)
                    {
                        case TreeImageKeys.Root:
                        case null:
                            //root node - ignore
                            break;
                        case TreeImageKeys.UnmappedEntitySet:
                            result.Add(node.Name);
                            break;
                    }
                }
                result.AddRange(GetSelectedSetNames(node.Nodes));
            }
            return result;
        }

        /// <summary>
        /// Only checking or unchecking the root is passed on to CheckUncheckChildren. Changes on
        /// child nodes have no effect on the root.
        /// </summary>
        private void tvwSSDL_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Parent == null) //root node. Propagate to all child elements
                TreeViewExtensions.CheckUncheckChildren(e.Node);
        }

        /// <summary>
        /// Same root-only handling for the conceptual tree.
        /// </summary>
        private void tvwCSDL_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Parent == null) //root node. Propagate to all child elements
                TreeViewExtensions.CheckUncheckChildren(e.Node);
        }
    }
}
