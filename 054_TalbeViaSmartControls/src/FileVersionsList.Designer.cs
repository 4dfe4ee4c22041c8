namespace TalbeVia.SmartControls
{
  partial class FileVersionsList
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

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.pnlChosenFile = new System.Windows.Forms.Panel();
      this.txtEditFileChosenValue = new DevExpress.XtraEditors.TextEdit();
      this.lblFileVersions = new System.Windows.Forms.Label();
      this.pnlHolder = new System.Windows.Forms.Panel();
      this.grid = new TalbeVia.SmartControls.ObjectListGridView();
      this.pnlChosenFile.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.txtEditFileChosenValue.Properties)).BeginInit();
      this.pnlHolder.SuspendLayout();
      this.SuspendLayout();
      // 
      // lblNoElements
      // 
      this.lblNoElements.Size = new System.Drawing.Size(657, 421);
      // 
      // pnlChosenFile
      // 
      this.pnlChosenFile.Controls.Add(this.txtEditFileChosenValue);
      this.pnlChosenFile.Controls.Add(this.lblFileVersions);
      this.pnlChosenFile.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlChosenFile.Location = new System.Drawing.Point(0, 0);
      this.pnlChosenFile.Name = "pnlChosenFile";
      this.pnlChosenFile.Size = new System.Drawing.Size(657, 27);
      this.pnlChosenFile.TabIndex = 101;
      // 
      // txtEditFileChosenValue
      // 
      this.txtEditFileChosenValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.txtEditFileChosenValue.EditValue = "txtEditFileChosenValue";
      this.txtEditFileChosenValue.Location = new System.Drawing.Point(118, 5);
      this.txtEditFileChosenValue.Name = "txtEditFileChosenValue";
      this.txtEditFileChosenValue.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.txtEditFileChosenValue.Properties.ReadOnly = true;
      this.txtEditFileChosenValue.Size = new System.Drawing.Size(528, 18);
      this.txtEditFileChosenValue.TabIndex = 5;
      this.txtEditFileChosenValue.TabStop = false;
      // 
      // lblFileVersions
      // 
      this.lblFileVersions.Location = new System.Drawing.Point(0, 5);
      this.lblFileVersions.Name = "lblFileVersions";
      this.lblFileVersions.Size = new System.Drawing.Size(106, 18);
      this.lblFileVersions.TabIndex = 3;
      this.lblFileVersions.Text = "lblFileVersions";
      this.lblFileVersions.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // pnlHolder
      // 
      this.pnlHolder.Controls.Add(this.grid);
      this.pnlHolder.Controls.Add(this.pnlChosenFile);
      this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlHolder.Location = new System.Drawing.Point(0, 0);
      this.pnlHolder.Name = "pnlHolder";
      this.pnlHolder.Size = new System.Drawing.Size(657, 421);
      this.pnlHolder.TabIndex = 102;
      // 
      // grid
      // 
      this.grid.AllowCustomizeColumns = true;
      this.grid.AllowDrop = true;
      this.grid.AllowFiltering = true;
      this.grid.AllowFindPanel = false;
      this.grid.AllowGrouping = false;
      this.grid.AllowMultipleSelection = true;
      this.grid.AllowSelectGroupRow = true;
      this.grid.AllowSorting = true;
      this.grid.BlankView = null;
      this.grid.ColumnSettingsConfigNodeName = null;
      this.grid.ConfigurationNode = null;
      this.grid.ConfigurationNodePrefix = null;
      this.grid.CurrentLoadModeName = "ListItemClient";
      this.grid.CurrentSchemaName = null;
      this.grid.DelaySelection = false;
      this.grid.DisabledGroupBox = false;
      this.grid.DisplayedObject = null;
      this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
      this.grid.Editable = false;
      this.grid.ExtensionColumn = "Extension";
      this.grid.FileMode = true;
      this.grid.HasBlank = true;
      this.grid.Location = new System.Drawing.Point(0, 27);
      this.grid.Name = "grid";
      this.grid.NameColumn = "Name";
      this.grid.NeedApplyFilters = true;
      this.grid.NeedRestoreFocus = true;
      this.grid.ObjectType = null;
      this.grid.RowFilter = "";
      this.grid.ShowDeletedInstructions = true;
      this.grid.ShowLogicalDeleted = false;
      this.grid.Size = new System.Drawing.Size(657, 394);
      this.grid.StatusBarVisible = true;
      this.grid.TabIndex = 10;
      this.grid.UseFilterParameterPanel = false;
      // 
      // FileVersionsList
      // 
      this.Controls.Add(this.pnlHolder);
      this.Name = "FileVersionsList";
      this.Size = new System.Drawing.Size(657, 421);
      this.Controls.SetChildIndex(this.lblNoElements, 0);
      this.Controls.SetChildIndex(this.pnlHolder, 0);
      this.pnlChosenFile.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.txtEditFileChosenValue.Properties)).EndInit();
      this.pnlHolder.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    private System.Windows.Forms.Panel pnlChosenFile;
    private System.Windows.Forms.Panel pnlHolder;
    private DevExpress.XtraEditors.TextEdit txtEditFileChosenValue;
    private System.Windows.Forms.Label lblFileVersions;
    private ObjectListGridView grid;
  }
}
