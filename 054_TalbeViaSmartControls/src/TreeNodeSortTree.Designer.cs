namespace TalbeVia.SmartControls 
{
    partial class TreeNodeSortTree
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
            this.tree = new DevExpress.XtraTreeList.TreeList();
            this.treeColumnName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.cbRedundant = new System.Windows.Forms.CheckBox();
            this.cbChildEmployees = new System.Windows.Forms.CheckBox();
            this.splitMain = new System.Windows.Forms.SplitContainer();
            this.splitChecks = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.tree)).BeginInit();
            this.splitMain.Panel1.SuspendLayout();
            this.splitMain.Panel2.SuspendLayout();
            this.splitMain.SuspendLayout();
            this.splitChecks.Panel1.SuspendLayout();
            this.splitChecks.Panel2.SuspendLayout();
            this.splitChecks.SuspendLayout();
            this.SuspendLayout();
            // 
            // tree
            // 
            this.tree.AllowDrop = true;
            this.tree.Appearance.FocusedCell.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.tree.Appearance.FocusedCell.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.tree.Appearance.FocusedCell.Options.UseBackColor = true;
            this.tree.Appearance.FocusedCell.Options.UseForeColor = true;
            this.tree.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeColumnName});
            this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tree.Location = new System.Drawing.Point(0, 0);
            this.tree.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            this.tree.Name = "tree";
            this.tree.OptionsView.ShowHorzLines = false;
            this.tree.OptionsView.ShowIndicator = false;
            this.tree.OptionsView.ShowVertLines = false;
            this.tree.Size = new System.Drawing.Size(503, 384);
            this.tree.TabIndex = 13;
            this.tree.TreeLevelWidth = 24;            
            this.tree.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.tree_FocusedNodeChanged);
            // 
            // treeColumnName
            // 
            this.treeColumnName.Caption = "Подразделение";
            this.treeColumnName.FieldName = "treeColumnName";
            this.treeColumnName.MinWidth = 70;
            this.treeColumnName.Name = "treeColumnName";
            this.treeColumnName.OptionsColumn.AllowEdit = false;
            this.treeColumnName.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.treeColumnName.OptionsColumn.AllowSize = false;
            this.treeColumnName.OptionsColumn.AllowSort = false;
            this.treeColumnName.OptionsColumn.ReadOnly = true;
            this.treeColumnName.OptionsColumn.ShowInCustomizationForm = false;
            this.treeColumnName.Visible = true;
            this.treeColumnName.VisibleIndex = 0;
            // 
            // cbRedundant
            // 
            this.cbRedundant.AutoSize = true;
            this.cbRedundant.Location = new System.Drawing.Point(6, 0);
            this.cbRedundant.Name = "cbRedundant";
            this.cbRedundant.Size = new System.Drawing.Size(91, 17);
            this.cbRedundant.TabIndex = 1;
            this.cbRedundant.Text = "cbRedundant";
            this.cbRedundant.UseVisualStyleBackColor = true;
            this.cbRedundant.CheckedChanged += new System.EventHandler(this.cbRedundant_CheckedChanged);
            // 
            // cbChildEmployees
            // 
            this.cbChildEmployees.AutoSize = true;
            this.cbChildEmployees.Location = new System.Drawing.Point(6, 0);
            this.cbChildEmployees.Name = "cbChildEmployees";
            this.cbChildEmployees.Size = new System.Drawing.Size(112, 17);
            this.cbChildEmployees.TabIndex = 0;
            this.cbChildEmployees.Text = "cbChildEmployees";
            this.cbChildEmployees.UseVisualStyleBackColor = true;
            this.cbChildEmployees.CheckedChanged += new System.EventHandler(this.cbChildEmployees_CheckedChanged);
            // 
            // splitMain
            // 
            this.splitMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitMain.Location = new System.Drawing.Point(0, 0);
            this.splitMain.Name = "splitMain";
            this.splitMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitMain.Panel1.Controls.Add(this.tree);
            this.splitMain.Panel2.Controls.Add(this.splitChecks);
            this.splitMain.Panel2MinSize = 35;
            this.splitMain.Size = new System.Drawing.Size(503, 421);
            this.splitMain.SplitterDistance = 384;
            this.splitMain.SplitterWidth = 2;
            this.splitMain.TabIndex = 14;
            // 
            // splitChecks
            // 
            this.splitChecks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitChecks.IsSplitterFixed = true;
            this.splitChecks.Location = new System.Drawing.Point(0, 0);
            this.splitChecks.Name = "splitChecks";
            this.splitChecks.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitChecks.Panel1
            // 
            this.splitChecks.Panel1.Controls.Add(this.cbChildEmployees);
            this.splitChecks.Panel1MinSize = 0;
            // 
            // splitChecks.Panel2
            // 
            this.splitChecks.Panel2.Controls.Add(this.cbRedundant);
            this.splitChecks.Panel2MinSize = 0;
            this.splitChecks.Size = new System.Drawing.Size(503, 35);
            this.splitChecks.SplitterDistance = 16;
            this.splitChecks.TabIndex = 2;
            // 
            // TreeNodeSortTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitMain);
            this.Name = "TreeNodeSortTree";
            this.Size = new System.Drawing.Size(503, 421);
            ((System.ComponentModel.ISupportInitialize)(this.tree)).EndInit();
            this.splitMain.Panel1.ResumeLayout(false);
            this.splitMain.Panel2.ResumeLayout(false);
            this.splitMain.ResumeLayout(false);
            this.splitChecks.Panel1.ResumeLayout(false);
            this.splitChecks.Panel1.PerformLayout();
            this.splitChecks.Panel2.ResumeLayout(false);
            this.splitChecks.Panel2.PerformLayout();
            this.splitChecks.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraTreeList.TreeList tree;
        private System.Windows.Forms.CheckBox cbChildEmployees;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeColumnName;
        private System.Windows.Forms.CheckBox cbRedundant;
        private System.Windows.Forms.SplitContainer splitMain;
        private System.Windows.Forms.SplitContainer splitChecks;
    }
}
