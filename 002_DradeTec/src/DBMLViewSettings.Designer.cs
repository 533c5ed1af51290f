namespace DradeTec
{
    partial class DBMLViewSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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

    }
}
