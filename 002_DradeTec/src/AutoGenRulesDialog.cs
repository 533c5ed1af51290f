/*
 * Edits a list of default constraint strings, one per line, in a modal dialog. The caller fills
 * AutoGenConstraints before showing it. Load puts the list into the text box. OK rebuilds the list
 * from the text box, or stores the single marker "_none" when the constraints box is unchecked,
 * and Load turns that marker back into an unchecked box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DradeTec
{
  internal class AutoGenRulesDialog : Form
  {
    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(AutoGenRulesDialog));
      this.label1 = new System.Windows.Forms.Label();
      this.chkIdentity = new System.Windows.Forms.CheckBox();
      this.chkComputed = new System.Windows.Forms.CheckBox();
      this.chkTimestamp = new System.Windows.Forms.CheckBox();
      this.chkConstraints = new System.Windows.Forms.CheckBox();
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnOK = new System.Windows.Forms.Button();
      this.txtDefaultConstraints = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // chkIdentity
      // 
      resources.ApplyResources(this.chkIdentity, "chkIdentity");
      this.chkIdentity.Checked = true;
      this.chkIdentity.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkIdentity.Name = "chkIdentity";
      this.chkIdentity.UseVisualStyleBackColor = true;
      // 
      // chkComputed
      // 
      resources.ApplyResources(this.chkComputed, "chkComputed");
      this.chkComputed.Checked = true;
      this.chkComputed.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkComputed.Name = "chkComputed";
      this.chkComputed.UseVisualStyleBackColor = true;
      // 
      // chkTimestamp
      // 
      resources.ApplyResources(this.chkTimestamp, "chkTimestamp");
      this.chkTimestamp.Checked = true;
      this.chkTimestamp.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkTimestamp.Name = "chkTimestamp";
      this.chkTimestamp.UseVisualStyleBackColor = true;
      // 
      // chkConstraints
      // 
      resources.ApplyResources(this.chkConstraints, "chkConstraints");
      this.chkConstraints.Checked = true;
      this.chkConstraints.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkConstraints.Name = "chkConstraints";
      this.chkConstraints.UseVisualStyleBackColor = true;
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
      // txtDefaultConstraints
      // 
      resources.ApplyResources(this.txtDefaultConstraints, "txtDefaultConstraints");
      this.txtDefaultConstraints.Name = "txtDefaultConstraints";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.ForeColor = System.Drawing.SystemColors.ActiveCaption;
      this.label2.Name = "label2";
      // 
      // AutoGenRulesDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.Controls.Add(this.label2);
      this.Controls.Add(this.txtDefaultConstraints);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.chkConstraints);
      this.Controls.Add(this.chkTimestamp);
      this.Controls.Add(this.chkComputed);
      this.Controls.Add(this.chkIdentity);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AutoGenRulesDialog";
      this.Load += new System.EventHandler(this.AutoGenRulesDialog_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    /// <summary>
    /// The setter appends to the existing list rather than replacing it, so two assignments before
    /// showing combine. After OK the getter returns the list built in btnOK_Click.
    /// </summary>
    public List<string> AutoGenConstraints
    {
      get
      {
        return _autoGenConstraints;
      }
      set
      {
        _autoGenConstraints.AddRange(value);
      }
    }
    private List<string> _autoGenConstraints = new List<string>();

    public AutoGenRulesDialog()
    {
      InitializeComponent();
    }

    /// <summary>
    /// A list holding only "_none" shows as an unchecked box with empty text. ["a","b"] shows as
    /// two lines.
    /// </summary>
    private void AutoGenRulesDialog_Load(object sender, EventArgs e)
    {
      if (this._autoGenConstraints.Count > 0)
        this.txtDefaultConstraints.Text = String.Join("\r\n", this._autoGenConstraints.ToArray());

      if (this._autoGenConstraints.Count == 1 && this._autoGenConstraints.Contains("_none"))
      {
        this.chkConstraints.Checked = false;
        this.txtDefaultConstraints.Text = "";
      }

      UIFont.SetUIFont(this);
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
      string[] splitter = new string[] { "\r\n" };
      // A fresh list drops earlier entries. "a\r\n\r\nb" becomes ["a","b"], and an empty box with
      // the checkbox on gives an empty list, not "_none".
      this._autoGenConstraints = new List<string>();

      if (this.chkConstraints.Checked)
        this._autoGenConstraints.AddRange(this.txtDefaultConstraints.Text.Split(splitter, StringSplitOptions.RemoveEmptyEntries));
      else
        this._autoGenConstraints.Add("_none");
    }

    private IContainer components;
    private Label label1;
    private CheckBox chkIdentity;
    private CheckBox chkComputed;
    private CheckBox chkTimestamp;
    private CheckBox chkConstraints;
    private Button btnCancel;
    private Button btnOK;
    private TextBox txtDefaultConstraints;
    private Label label2;
  }
 }
