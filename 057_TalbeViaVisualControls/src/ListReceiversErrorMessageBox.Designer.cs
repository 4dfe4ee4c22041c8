namespace TalbeVia.VisualControls
{
    partial class ListReceiversErrorMessageBox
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
            this.simpleButtonOk = new DevExpress.XtraEditors.SimpleButton();
            this.picWarning = new System.Windows.Forms.PictureBox();
            this.gridDeniedReceivers = new DevExpress.XtraGrid.GridControl();
            this.bsDeniedReceivers = new System.Windows.Forms.BindingSource(this.components);
            this.gridViewDeniedReceivers = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colReceiver = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colReceiverType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lblMessage = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.picWarning)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridDeniedReceivers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsDeniedReceivers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewDeniedReceivers)).BeginInit();
            this.SuspendLayout();
            // 
            // simpleButtonOk
            // 
            this.simpleButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButtonOk.Location = new System.Drawing.Point(395, 210);
            this.simpleButtonOk.Name = "simpleButtonOk";
            this.simpleButtonOk.Size = new System.Drawing.Size(75, 23);
            this.simpleButtonOk.TabIndex = 0;
            this.simpleButtonOk.Text = "OK";
            // 
            // picWarning
            // 
            this.picWarning.Location = new System.Drawing.Point(13, 9);
            this.picWarning.Margin = new System.Windows.Forms.Padding(0);
            this.picWarning.Name = "picWarning";
            this.picWarning.Size = new System.Drawing.Size(32, 32);
            this.picWarning.TabIndex = 4;
            this.picWarning.TabStop = false;
            // 
            // gridDeniedReceivers
            // 
            this.gridDeniedReceivers.Cursor = System.Windows.Forms.Cursors.Default;
            this.gridDeniedReceivers.DataSource = this.bsDeniedReceivers;
            this.gridDeniedReceivers.Location = new System.Drawing.Point(54, 56);
            this.gridDeniedReceivers.MainView = this.gridViewDeniedReceivers;
            this.gridDeniedReceivers.Name = "gridDeniedReceivers";
            this.gridDeniedReceivers.Size = new System.Drawing.Size(415, 143);
            this.gridDeniedReceivers.TabIndex = 5;
            this.gridDeniedReceivers.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewDeniedReceivers});
            // 
            // bsDeniedReceivers
            // 
            this.bsDeniedReceivers.DataSource = typeof(TalbeVia.VisualControls.ListReceiversErrorMessageBox.DeniedReceiverInfo);
            // 
            // gridViewDeniedReceivers
            // 
            this.gridViewDeniedReceivers.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colReceiver,
            this.colReceiverType});
            this.gridViewDeniedReceivers.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridViewDeniedReceivers.GridControl = this.gridDeniedReceivers;
            this.gridViewDeniedReceivers.Name = "gridViewDeniedReceivers";
            this.gridViewDeniedReceivers.OptionsCustomization.AllowColumnMoving = false;
            this.gridViewDeniedReceivers.OptionsCustomization.AllowFilter = false;
            this.gridViewDeniedReceivers.OptionsCustomization.AllowGroup = false;
            this.gridViewDeniedReceivers.OptionsCustomization.AllowQuickHideColumns = false;
            this.gridViewDeniedReceivers.OptionsCustomization.AllowSort = false;
            this.gridViewDeniedReceivers.OptionsMenu.EnableColumnMenu = false;
            this.gridViewDeniedReceivers.OptionsMenu.EnableFooterMenu = false;
            this.gridViewDeniedReceivers.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridViewDeniedReceivers.OptionsMenu.ShowAddNewSummaryItem = DevExpress.Utils.DefaultBoolean.False;
            this.gridViewDeniedReceivers.OptionsMenu.ShowAutoFilterRowItem = false;
            this.gridViewDeniedReceivers.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
            this.gridViewDeniedReceivers.OptionsMenu.ShowGroupSortSummaryItems = false;
            this.gridViewDeniedReceivers.OptionsMenu.ShowSplitItem = false;
            this.gridViewDeniedReceivers.OptionsView.ShowDetailButtons = false;
            this.gridViewDeniedReceivers.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.gridViewDeniedReceivers.OptionsView.ShowGroupPanel = false;
            this.gridViewDeniedReceivers.OptionsView.ShowIndicator = false;
            // 
            // colReceiver
            // 
            this.colReceiver.FieldName = "Receiver";
            this.colReceiver.Name = "colReceiver";
            this.colReceiver.OptionsColumn.AllowEdit = false;
            this.colReceiver.OptionsColumn.AllowFocus = false;
            this.colReceiver.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.colReceiver.OptionsColumn.AllowIncrementalSearch = false;
            this.colReceiver.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.colReceiver.OptionsColumn.AllowMove = false;
            this.colReceiver.OptionsColumn.AllowShowHide = false;
            this.colReceiver.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colReceiver.OptionsColumn.ReadOnly = true;
            this.colReceiver.OptionsColumn.ShowInCustomizationForm = false;
            this.colReceiver.OptionsColumn.ShowInExpressionEditor = false;
            this.colReceiver.OptionsColumn.TabStop = false;
            this.colReceiver.OptionsEditForm.UseEditorColRowSpan = false;
            this.colReceiver.Visible = true;
            this.colReceiver.VisibleIndex = 0;
            // 
            // colReceiverType
            // 
            this.colReceiverType.FieldName = "ReceiverType";
            this.colReceiverType.Name = "colReceiverType";
            this.colReceiverType.OptionsColumn.AllowEdit = false;
            this.colReceiverType.OptionsColumn.AllowFocus = false;
            this.colReceiverType.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.colReceiverType.OptionsColumn.AllowIncrementalSearch = false;
            this.colReceiverType.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.colReceiverType.OptionsColumn.AllowMove = false;
            this.colReceiverType.OptionsColumn.AllowShowHide = false;
            this.colReceiverType.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colReceiverType.OptionsColumn.Printable = DevExpress.Utils.DefaultBoolean.False;
            this.colReceiverType.OptionsColumn.ReadOnly = true;
            this.colReceiverType.OptionsColumn.ShowInCustomizationForm = false;
            this.colReceiverType.OptionsColumn.ShowInExpressionEditor = false;
            this.colReceiverType.OptionsColumn.TabStop = false;
            this.colReceiverType.OptionsEditForm.UseEditorColRowSpan = false;
            this.colReceiverType.Visible = true;
            this.colReceiverType.VisibleIndex = 1;
            // 
            // lblMessage
            // 
            this.lblMessage.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.lblMessage.Appearance.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblMessage.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
            this.lblMessage.LineVisible = true;
            this.lblMessage.Location = new System.Drawing.Point(51, 9);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(74, 16);
            this.lblMessage.TabIndex = 6;
            this.lblMessage.Text = "lblMessage";
            // 
            // ListReceiversErrorMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(482, 245);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.gridDeniedReceivers);
            this.Controls.Add(this.picWarning);
            this.Controls.Add(this.simpleButtonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ListReceiversErrorMessageBox";
            this.Text = "Sending message";
            this.Load += new System.EventHandler(this.ListReceiversErrorMessageBoxLoad);
            ((System.ComponentModel.ISupportInitialize)(this.picWarning)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridDeniedReceivers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsDeniedReceivers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewDeniedReceivers)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton simpleButtonOk;
        private System.Windows.Forms.PictureBox picWarning;
        private DevExpress.XtraGrid.GridControl gridDeniedReceivers;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewDeniedReceivers;
        private System.Windows.Forms.BindingSource bsDeniedReceivers;
        private DevExpress.XtraGrid.Columns.GridColumn colReceiver;
        private DevExpress.XtraGrid.Columns.GridColumn colReceiverType;
        private DevExpress.XtraEditors.LabelControl lblMessage;
    }
}
