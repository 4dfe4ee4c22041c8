using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.SmartControls
{
    partial class TalbeViaDocumentControl
    {
        private System.ComponentModel.IContainer components;
        public DevExpress.XtraBars.BarSubItem barMenuFileView;
        public DevExpress.XtraBars.BarButtonItem barButtonFileViewBig;
        public DevExpress.XtraBars.BarButtonItem barButtonFileViewSmall;
        public DevExpress.XtraBars.BarButtonItem barButtonFileViewList;
        public DevExpress.XtraBars.BarButtonItem barButtonFileViewTable;
        public DevExpress.XtraBars.BarButtonItem barButtonFileView;
        public DevExpress.XtraBars.BarButtonItem barButtonFileEdit;
        public DevExpress.XtraBars.BarButtonItem barButtonFileSaveAs;
        public DevExpress.XtraBars.BarButtonItem barButtonFileProperties;
        public DevExpress.XtraBars.BarButtonItem barButtonFileEDS;
        public DevExpress.XtraBars.PopupMenu ShortcutMenuOfFiles;
        public FilesTable filesTable1;
        private DevExpress.XtraEditors.SimpleButton bTaskDocument;
        private TalbeVia.VisualControls.TalbeViaSelectListTextBox ldtbTaskDocument;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.barMenuFileView = new DevExpress.XtraBars.BarSubItem();
            this.barButtonFileViewBig = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonFileViewSmall = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonFileViewList = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonFileViewTable = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonFileView = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonFileEdit = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonFileSaveAs = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonFileProperties = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonFileEDS = new DevExpress.XtraBars.BarButtonItem();
            this.ShortcutMenuOfFiles = new DevExpress.XtraBars.PopupMenu(this.components);
            this.filesTable1 = new FilesTable();
            this.ldtbTaskDocument = new TalbeVia.VisualControls.TalbeViaSelectListTextBox();
            this.bTaskDocument = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.ShortcutMenuOfFiles)).BeginInit();
            this.SuspendLayout();
            // 
            // barMenuFileView
            // 
            this.barMenuFileView.Caption = "barMenuFileView";
            this.barMenuFileView.Id = 51;
            this.barMenuFileView.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(this.barButtonFileViewBig),
                new DevExpress.XtraBars.LinkPersistInfo(this.barButtonFileViewSmall),
                new DevExpress.XtraBars.LinkPersistInfo(this.barButtonFileViewList),
                new DevExpress.XtraBars.LinkPersistInfo(this.barButtonFileViewTable)});
            this.barMenuFileView.Name = "barMenuFileView";
            // 
            // barButtonFileViewBig
            // 
            this.barButtonFileViewBig.Caption = "barButtonFileViewBig";
            this.barButtonFileViewBig.Id = 52;
            this.barButtonFileViewBig.Name = "barButtonFileViewBig";
            this.barButtonFileViewBig.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonViewMode_ItemClick);
            // 
            // barButtonFileViewSmall
            // 
            this.barButtonFileViewSmall.Caption = "barButtonFileViewSmall";
            this.barButtonFileViewSmall.Id = 53;
            this.barButtonFileViewSmall.Name = "barButtonFileViewSmall";
            this.barButtonFileViewSmall.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonViewMode_ItemClick);
            // 
            // barButtonFileViewList
            // 
            this.barButtonFileViewList.Caption = "barButtonFileViewList";
            this.barButtonFileViewList.Id = 54;
            this.barButtonFileViewList.Name = "barButtonFileViewList";
            this.barButtonFileViewList.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonViewMode_ItemClick);
            // 
            // barButtonFileViewTable
            // 
            this.barButtonFileViewTable.Caption = "barButtonFileViewTable";
            this.barButtonFileViewTable.Id = 73;
            this.barButtonFileViewTable.Name = "barButtonFileViewTable";
            this.barButtonFileViewTable.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonViewMode_ItemClick);
            // 
            // filesTable1
            // 
            this.filesTable1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.filesTable1.Location = new System.Drawing.Point(3, 32);
            this.filesTable1.Size = new System.Drawing.Size(510, 117);
            this.filesTable1.TabIndex = 30;
            this.filesTable1.BlankView = null;
            this.filesTable1.DelaySelection = true;
            this.filesTable1.DisplayedObject = null;
            this.filesTable1.FileTableConfigurationNode = "TASKFILEGRIDDISPLAY";
            this.filesTable1.HasBlank = true;
            this.filesTable1.Name = "filesTable1";
            this.filesTable1.TabStop = false;
            this.Controls.Add(this.filesTable1);
            // 
            // barButtonFileView
            // 
            this.barButtonFileView.Caption = "barButtonFileView";
            this.barButtonFileView.Id = 41;
            this.barButtonFileView.Name = "barButtonFileView";
            this.barButtonFileView.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonFileView_ItemClick);
            // 
            // barButtonFileEdit
            // 
            this.barButtonFileEdit.Caption = "barButtonFileEdit";
            this.barButtonFileEdit.Id = 41;
            this.barButtonFileEdit.Name = "barButtonFileEdit";
            this.barButtonFileEdit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonFileEdit_ItemClick);
            // 
            // barButtonFileSaveAs
            // 
            this.barButtonFileSaveAs.Caption = "barButtonFileSaveAs";
            this.barButtonFileSaveAs.Id = 42;
            this.barButtonFileSaveAs.Name = "barButtonFileSaveAs";
            this.barButtonFileSaveAs.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonFileSaveAs_ItemClick);
            // 
            // barButtonFileProperties
            // 
            this.barButtonFileProperties.Caption = "barButtonFileProperties";
            this.barButtonFileProperties.Id = 43;
            this.barButtonFileProperties.Name = "barButtonFileProperties";
            this.barButtonFileProperties.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonFileProperties_ItemClick);
            // 
            // barButtonFileEDS
            // 
            this.barButtonFileEDS.Caption = "barButtonFileEDS";
            this.barButtonFileEDS.Id = 45;
            this.barButtonFileEDS.Name = "barButtonFileEDS";
            this.barButtonFileEDS.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonFileEDS_ItemClick);
            // 
            // ShortcutMenuOfFiles
            // 
            this.ShortcutMenuOfFiles.ItemLinks.Add(this.barMenuFileView);
            this.ShortcutMenuOfFiles.ItemLinks.Add(this.barButtonFileView, true);
            this.ShortcutMenuOfFiles.ItemLinks.Add(this.barButtonFileEdit);
            this.ShortcutMenuOfFiles.ItemLinks.Add(this.barButtonFileSaveAs);
            this.ShortcutMenuOfFiles.ItemLinks.Add(this.barButtonFileProperties, true);
            this.ShortcutMenuOfFiles.ItemLinks.Add(this.barButtonFileEDS);
            this.ShortcutMenuOfFiles.Name = "ShortcutMenuOfFiles";
            this.ShortcutMenuOfFiles.BeforePopup += new System.ComponentModel.CancelEventHandler(this.ShortcutMenuOfFiles_BeforePopup);
            // 
            // ldtbTaskDocument
            // 
            this.ldtbTaskDocument.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ldtbTaskDocument.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.ldtbTaskDocument.Appearance.Options.UseBackColor = true;
            this.ldtbTaskDocument.Attribute = null;
            this.ldtbTaskDocument.Autosearch = false;
            this.ldtbTaskDocument.AutoSearchMode = default(AutoSearchMode);
            this.ldtbTaskDocument.Filter = null;
            this.ldtbTaskDocument.FoundListMaxItems = 0;
            this.ldtbTaskDocument.IsRecognizeNames = true;
            this.ldtbTaskDocument.ListVisualType = default(ListDisplayingType);
            this.ldtbTaskDocument.Location = new System.Drawing.Point(192, 4);
            this.ldtbTaskDocument.MaxLength = 0;
            this.ldtbTaskDocument.Multiselect = false;
            this.ldtbTaskDocument.Name = "ldtbTaskDocument";
            this.ldtbTaskDocument.ReadOnly = false;
            this.ldtbTaskDocument.RequiredAttribute = false;
            this.ldtbTaskDocument.RequiredAttributeName = null;
            this.ldtbTaskDocument.SaveBackGroundImageString = null;
            this.ldtbTaskDocument.SelectedType = null;
            this.ldtbTaskDocument.Size = new System.Drawing.Size(321, 22);
            this.ldtbTaskDocument.SourceChild = null;
            this.ldtbTaskDocument.TabIndex = 29;
            this.ldtbTaskDocument.TextEditable = false;
            this.ldtbTaskDocument.TextLD = "";
            this.ldtbTaskDocument.UseAutoSearchAttributes = false;
            this.ldtbTaskDocument.WebVisibility = true;
            // 
            // bTaskDocument
            // 
            this.bTaskDocument.Location = new System.Drawing.Point(3, 3);
            this.bTaskDocument.Name = "bTaskDocument";
            this.bTaskDocument.Size = new System.Drawing.Size(183, 23);
            this.bTaskDocument.TabIndex = 28;
            this.bTaskDocument.Text = "bTaskDocument";
            this.bTaskDocument.Click += new System.EventHandler(this.bTaskDocument_Click);
            // 
            // TalbeViaDocumentControl
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ldtbTaskDocument);
            this.Controls.Add(this.bTaskDocument);
            this.Name = "TalbeViaDocumentControl";
            this.Size = new System.Drawing.Size(516, 150);
            ((System.ComponentModel.ISupportInitialize)(this.ShortcutMenuOfFiles)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
