namespace DradeTec
{
	partial class TableList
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableList));
			this.lblNewTables = new System.Windows.Forms.Label();
			this.clbTableList = new System.Windows.Forms.CheckedListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblIndicateTables = new System.Windows.Forms.Label();
			this.chkAddToIgnoreList = new System.Windows.Forms.CheckBox();
			this.chkAll = new System.Windows.Forms.CheckBox();
			this.lblFind = new System.Windows.Forms.Label();
			this.txtFind = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lblNewTables
			// 
			resources.ApplyResources(this.lblNewTables, "lblNewTables");
			this.lblNewTables.Name = "lblNewTables";
			// 
			// clbTableList
			// 
			this.clbTableList.FormattingEnabled = true;
			resources.ApplyResources(this.clbTableList, "clbTableList");
			this.clbTableList.Name = "clbTableList";
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// lblIndicateTables
			// 
			resources.ApplyResources(this.lblIndicateTables, "lblIndicateTables");
			this.lblIndicateTables.Name = "lblIndicateTables";
			// 
			// chkAddToIgnoreList
			// 
			resources.ApplyResources(this.chkAddToIgnoreList, "chkAddToIgnoreList");
			this.chkAddToIgnoreList.Name = "chkAddToIgnoreList";
			this.chkAddToIgnoreList.UseVisualStyleBackColor = true;
			// 
			// chkAll
			// 
			resources.ApplyResources(this.chkAll, "chkAll");
			this.chkAll.Checked = true;
			this.chkAll.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAll.Name = "chkAll";
			this.chkAll.UseVisualStyleBackColor = true;
			this.chkAll.CheckedChanged += new System.EventHandler(this.chkAll_CheckedChanged);
			// 
			// lblFind
			// 
			resources.ApplyResources(this.lblFind, "lblFind");
			this.lblFind.Name = "lblFind";
			// 
			// txtFind
			// 
			resources.ApplyResources(this.txtFind, "txtFind");
			this.txtFind.Name = "txtFind";
			this.txtFind.TextChanged += new System.EventHandler(this.txtFind_TextChanged);
			// 
			// TableList
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.txtFind);
			this.Controls.Add(this.lblFind);
			this.Controls.Add(this.chkAll);
			this.Controls.Add(this.chkAddToIgnoreList);
			this.Controls.Add(this.lblIndicateTables);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.clbTableList);
			this.Controls.Add(this.lblNewTables);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TableList";
			this.Load += new System.EventHandler(this.TableList_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label lblNewTables;
		private System.Windows.Forms.CheckedListBox clbTableList;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblIndicateTables;
		private System.Windows.Forms.CheckBox chkAddToIgnoreList;
		private System.Windows.Forms.CheckBox chkAll;
		private System.Windows.Forms.Label lblFind;
		private System.Windows.Forms.TextBox txtFind;
	}
}
