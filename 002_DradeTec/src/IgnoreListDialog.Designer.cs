namespace DradeTec
{
	partial class IgnoreListDialog
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IgnoreListDialog));
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.lblExclusionDescription = new System.Windows.Forms.Label();
			this.tabIgnoreList = new System.Windows.Forms.TabControl();
			this.tabModel = new System.Windows.Forms.TabPage();
			this.txtFindInModel = new System.Windows.Forms.TextBox();
			this.lblFind = new System.Windows.Forms.Label();
			this.tvwDBML = new System.Windows.Forms.TreeView();
			this.ilsTree = new System.Windows.Forms.ImageList(this.components);
			this.tabDatabase = new System.Windows.Forms.TabPage();
			this.txtFindInDatabase = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tvwDB = new System.Windows.Forms.TreeView();
			this.tabIgnoreList.SuspendLayout();
			this.tabModel.SuspendLayout();
			this.tabDatabase.SuspendLayout();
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
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblExclusionDescription
			// 
			resources.ApplyResources(this.lblExclusionDescription, "lblExclusionDescription");
			this.lblExclusionDescription.Name = "lblExclusionDescription";
			// 
			// tabIgnoreList
			// 
			resources.ApplyResources(this.tabIgnoreList, "tabIgnoreList");
			this.tabIgnoreList.Controls.Add(this.tabModel);
			this.tabIgnoreList.Controls.Add(this.tabDatabase);
			this.tabIgnoreList.Name = "tabIgnoreList";
			this.tabIgnoreList.SelectedIndex = 0;
			this.tabIgnoreList.SelectedIndexChanged += new System.EventHandler(this.tabIgnoreList_SelectedIndexChanged);
			// 
			// tabModel
			// 
			this.tabModel.Controls.Add(this.txtFindInModel);
			this.tabModel.Controls.Add(this.lblFind);
			this.tabModel.Controls.Add(this.tvwDBML);
			resources.ApplyResources(this.tabModel, "tabModel");
			this.tabModel.Name = "tabModel";
			this.tabModel.UseVisualStyleBackColor = true;
			// 
			// txtFindInModel
			// 
			resources.ApplyResources(this.txtFindInModel, "txtFindInModel");
			this.txtFindInModel.Name = "txtFindInModel";
			this.txtFindInModel.TextChanged += new System.EventHandler(this.txtFindInModel_TextChanged);
			// 
			// lblFind
			// 
			resources.ApplyResources(this.lblFind, "lblFind");
			this.lblFind.Name = "lblFind";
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
			this.ilsTree.Images.SetKeyName(11, "FK");
			this.ilsTree.Images.SetKeyName(12, "FKR");
			this.ilsTree.Images.SetKeyName(13, "SP");
			// 
			// tabDatabase
			// 
			this.tabDatabase.Controls.Add(this.txtFindInDatabase);
			this.tabDatabase.Controls.Add(this.label1);
			this.tabDatabase.Controls.Add(this.tvwDB);
			resources.ApplyResources(this.tabDatabase, "tabDatabase");
			this.tabDatabase.Name = "tabDatabase";
			this.tabDatabase.UseVisualStyleBackColor = true;
			// 
			// txtFindInDatabase
			// 
			resources.ApplyResources(this.txtFindInDatabase, "txtFindInDatabase");
			this.txtFindInDatabase.Name = "txtFindInDatabase";
			this.txtFindInDatabase.TextChanged += new System.EventHandler(this.txtFindInDatabase_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// tvwDB
			// 
			resources.ApplyResources(this.tvwDB, "tvwDB");
			this.tvwDB.CheckBoxes = true;
			this.tvwDB.HideSelection = false;
			this.tvwDB.ImageList = this.ilsTree;
			this.tvwDB.Name = "tvwDB";
			this.tvwDB.ShowNodeToolTips = true;
			this.tvwDB.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvwDB_AfterCheck);
			this.tvwDB.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvwDB_BeforeExpand);
			// 
			// IgnoreListDialog
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.tabIgnoreList);
			this.Controls.Add(this.lblExclusionDescription);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Name = "IgnoreListDialog";
			this.Load += new System.EventHandler(this.IgnoreListDialog_Load);
			this.tabIgnoreList.ResumeLayout(false);
			this.tabModel.ResumeLayout(false);
			this.tabModel.PerformLayout();
			this.tabDatabase.ResumeLayout(false);
			this.tabDatabase.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label lblExclusionDescription;
		private System.Windows.Forms.TabControl tabIgnoreList;
		private System.Windows.Forms.TabPage tabModel;
		private System.Windows.Forms.TabPage tabDatabase;
		private System.Windows.Forms.TreeView tvwDBML;
		private System.Windows.Forms.TreeView tvwDB;
		private System.Windows.Forms.ImageList ilsTree;
		private System.Windows.Forms.TextBox txtFindInModel;
		private System.Windows.Forms.Label lblFind;
		private System.Windows.Forms.TextBox txtFindInDatabase;
		private System.Windows.Forms.Label label1;
	}
}
