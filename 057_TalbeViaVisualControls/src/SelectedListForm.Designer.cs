using TalbeVia.GuiBase;

namespace TalbeVia.VisualControls
{
    partial class SelectedListForm
    {
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonOK = new TalbeViaButton();
            this.buttonCancel = new TalbeViaButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.gridEnabledElements = new DevExpress.XtraGrid.GridControl();
            this.gViewAvailableItems = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.listViewEnabledElements = new System.Windows.Forms.ListView();
            this.treeViewEnabledElements = new DevExpress.XtraTreeList.TreeList();
            this.treeListColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.gCtlSelectedItems = new DevExpress.XtraGrid.GridControl();
            this.gViewSelectedItems = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.buttonRemoveElement = new TalbeViaButton();
            this.buttonSelectElement = new TalbeViaButton();
            this.buttonSelectAll = new TalbeViaButton();
            this.buttonRemoveAll = new TalbeViaButton();
            this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barCheckItemSortAsc = new DevExpress.XtraBars.BarCheckItem();
            this.barCheckItemSortDesc = new DevExpress.XtraBars.BarCheckItem();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barMenuMain = new DevExpress.XtraBars.Bar();
            this.barButtonVocItemCreate = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonOpen = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxSelectTypeList = new System.Windows.Forms.ComboBox();
            this.panelOkCancel = new DevExpress.XtraEditors.PanelControl();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridEnabledElements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gViewAvailableItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeViewEnabledElements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gCtlSelectedItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gViewSelectedItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelOkCancel)).BeginInit();
            this.panelOkCancel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Action = null;
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.ConfirmationQuestion = null;
            this.buttonOK.ControllerType = "";
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(508, 16);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.SaveBackGroundImageString = null;
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Table = null;
            this.buttonOK.Text = "Выбрать";
            this.buttonOK.WebVisibility = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Action = null;
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.ConfirmationQuestion = null;
            this.buttonCancel.ControllerType = "";
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(589, 16);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.SaveBackGroundImageString = null;
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Table = null;
            this.buttonCancel.Text = "Отмена";
            this.buttonCancel.WebVisibility = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 75);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.gridEnabledElements);
            this.splitContainer1.Panel1.Controls.Add(this.listViewEnabledElements);
            this.splitContainer1.Panel1.Controls.Add(this.treeViewEnabledElements);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.gCtlSelectedItems);
            this.splitContainer1.Panel2.Controls.Add(this.buttonRemoveElement);
            this.splitContainer1.Panel2.Controls.Add(this.buttonSelectElement);
            this.splitContainer1.Panel2.Controls.Add(this.buttonSelectAll);
            this.splitContainer1.Panel2.Controls.Add(this.buttonRemoveAll);
            this.splitContainer1.Size = new System.Drawing.Size(676, 397);
            this.splitContainer1.SplitterDistance = 284;
            this.splitContainer1.TabIndex = 2;
            // 
            // gridEnabledElements
            // 
            this.gridEnabledElements.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridEnabledElements.Location = new System.Drawing.Point(0, 0);
            this.gridEnabledElements.MainView = this.gViewAvailableItems;
            this.gridEnabledElements.MinimumSize = new System.Drawing.Size(200, 0);
            this.gridEnabledElements.Name = "gridEnabledElements";
            this.gridEnabledElements.Size = new System.Drawing.Size(284, 397);
            this.gridEnabledElements.TabIndex = 8;
            this.gridEnabledElements.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gViewAvailableItems});
            this.gridEnabledElements.DoubleClick += new System.EventHandler(this.gridEnabledElements_DoubleClick);
            // 
            // gViewAvailableItems
            // 
            this.gViewAvailableItems.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gViewAvailableItems.GridControl = this.gridEnabledElements;
            this.gViewAvailableItems.Name = "gViewAvailableItems";
            this.gViewAvailableItems.OptionsBehavior.Editable = false;
            this.gViewAvailableItems.OptionsFind.AllowFindPanel = false;
            this.gViewAvailableItems.OptionsFind.AlwaysVisible = true;
            this.gViewAvailableItems.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gViewAvailableItems.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gViewAvailableItems.OptionsSelection.UseIndicatorForSelection = false;
            this.gViewAvailableItems.OptionsView.ShowColumnHeaders = false;
            this.gViewAvailableItems.OptionsView.ShowGroupPanel = false;
            this.gViewAvailableItems.OptionsView.ShowIndicator = false;
            this.gViewAvailableItems.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView1_FocusedRowChanged);
            // 
            // listViewEnabledElements
            // 
            this.listViewEnabledElements.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewEnabledElements.GridLines = true;
            this.listViewEnabledElements.HideSelection = false;
            this.listViewEnabledElements.Location = new System.Drawing.Point(0, 0);
            this.listViewEnabledElements.MultiSelect = false;
            this.listViewEnabledElements.Name = "listViewEnabledElements";
            this.listViewEnabledElements.ShowGroups = false;
            this.listViewEnabledElements.Size = new System.Drawing.Size(284, 397);
            this.listViewEnabledElements.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listViewEnabledElements.TabIndex = 5;
            this.listViewEnabledElements.UseCompatibleStateImageBehavior = false;
            this.listViewEnabledElements.View = System.Windows.Forms.View.List;
            this.listViewEnabledElements.Visible = false;
            this.listViewEnabledElements.SelectedIndexChanged += new System.EventHandler(this.listViewEnabledElements_SelectedIndexChanged);
            this.listViewEnabledElements.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listViewEnabledElements_MouseDoubleClick);
            // 
            // treeViewEnabledElements
            // 
            this.treeViewEnabledElements.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn});
            this.treeViewEnabledElements.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewEnabledElements.Location = new System.Drawing.Point(0, 0);
            this.treeViewEnabledElements.Name = "treeViewEnabledElements";
            this.treeViewEnabledElements.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.treeViewEnabledElements.OptionsSelection.InvertSelection = true;
            this.treeViewEnabledElements.OptionsView.ShowColumns = false;
            this.treeViewEnabledElements.OptionsView.ShowHorzLines = false;
            this.treeViewEnabledElements.OptionsView.ShowIndicator = false;
            this.treeViewEnabledElements.OptionsView.ShowVertLines = false;
            this.treeViewEnabledElements.Size = new System.Drawing.Size(284, 397);
            this.treeViewEnabledElements.TabIndex = 0;
            this.treeViewEnabledElements.AfterFocusNode += new DevExpress.XtraTreeList.NodeEventHandler(this.treeViewEnabledElements_AfterSelect);
            this.treeViewEnabledElements.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.treeViewEnabledElements_CustomDrawNodeCell);
            this.treeViewEnabledElements.DoubleClick += new System.EventHandler(this.TreeViewElementMouseDoubleClick);
            this.treeViewEnabledElements.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewEnabledElements_MouseUp);
            // 
            // treeListColumn
            // 
            this.treeListColumn.Caption = "treeListColumn";
            this.treeListColumn.FieldName = "Name";
            this.treeListColumn.Name = "treeListColumn";
            this.treeListColumn.OptionsColumn.AllowEdit = false;
            this.treeListColumn.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.treeListColumn.Visible = true;
            this.treeListColumn.VisibleIndex = 0;
            // 
            // gCtlSelectedItems
            // 
            this.gCtlSelectedItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gCtlSelectedItems.Location = new System.Drawing.Point(102, 0);
            this.gCtlSelectedItems.MainView = this.gViewSelectedItems;
            this.gCtlSelectedItems.MinimumSize = new System.Drawing.Size(200, 0);
            this.gCtlSelectedItems.Name = "gCtlSelectedItems";
            this.gCtlSelectedItems.Size = new System.Drawing.Size(287, 397);
            this.gCtlSelectedItems.TabIndex = 12;
            this.gCtlSelectedItems.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gViewSelectedItems});
            this.gCtlSelectedItems.DoubleClick += new System.EventHandler(this.gCtlSelectedItems_DoubleClick);
            // 
            // gViewSelectedItems
            // 
            this.gViewSelectedItems.GridControl = this.gCtlSelectedItems;
            this.gViewSelectedItems.Name = "gViewSelectedItems";
            this.gViewSelectedItems.OptionsBehavior.Editable = false;
            this.gViewSelectedItems.OptionsFind.AllowFindPanel = false;
            this.gViewSelectedItems.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gViewSelectedItems.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gViewSelectedItems.OptionsSelection.MultiSelect = true;
            this.gViewSelectedItems.OptionsSelection.UseIndicatorForSelection = false;
            this.gViewSelectedItems.OptionsView.ShowColumnHeaders = false;
            this.gViewSelectedItems.OptionsView.ShowGroupPanel = false;
            this.gViewSelectedItems.OptionsView.ShowIndicator = false;
            // 
            // buttonRemoveElement
            // 
            this.buttonRemoveElement.Action = null;
            this.buttonRemoveElement.ConfirmationQuestion = null;
            this.buttonRemoveElement.ControllerType = "";
            this.buttonRemoveElement.Enabled = false;
            this.buttonRemoveElement.Location = new System.Drawing.Point(11, 228);
            this.buttonRemoveElement.Name = "buttonRemoveElement";
            this.buttonRemoveElement.SaveBackGroundImageString = null;
            this.buttonRemoveElement.Size = new System.Drawing.Size(75, 23);
            this.buttonRemoveElement.TabIndex = 10;
            this.buttonRemoveElement.Table = null;
            this.buttonRemoveElement.Text = "<";
            this.buttonRemoveElement.WebVisibility = true;
            this.buttonRemoveElement.Click += new System.EventHandler(this.buttonRemoveElement_Click);
            // 
            // buttonSelectElement
            // 
            this.buttonSelectElement.Action = null;
            this.buttonSelectElement.ConfirmationQuestion = null;
            this.buttonSelectElement.ControllerType = "";
            this.buttonSelectElement.Enabled = false;
            this.buttonSelectElement.Location = new System.Drawing.Point(11, 188);
            this.buttonSelectElement.Name = "buttonSelectElement";
            this.buttonSelectElement.SaveBackGroundImageString = null;
            this.buttonSelectElement.Size = new System.Drawing.Size(75, 23);
            this.buttonSelectElement.TabIndex = 9;
            this.buttonSelectElement.Table = null;
            this.buttonSelectElement.Text = ">";
            this.buttonSelectElement.WebVisibility = true;
            this.buttonSelectElement.Click += new System.EventHandler(this.buttonSelectElement_Click);
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.Action = null;
            this.buttonSelectAll.ConfirmationQuestion = null;
            this.buttonSelectAll.ControllerType = "";
            this.buttonSelectAll.Enabled = false;
            this.buttonSelectAll.Location = new System.Drawing.Point(11, 147);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.SaveBackGroundImageString = null;
            this.buttonSelectAll.Size = new System.Drawing.Size(75, 23);
            this.buttonSelectAll.TabIndex = 8;
            this.buttonSelectAll.Table = null;
            this.buttonSelectAll.Text = "> >";
            this.buttonSelectAll.WebVisibility = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // buttonRemoveAll
            // 
            this.buttonRemoveAll.Action = null;
            this.buttonRemoveAll.ConfirmationQuestion = null;
            this.buttonRemoveAll.ControllerType = "";
            this.buttonRemoveAll.Enabled = false;
            this.buttonRemoveAll.Location = new System.Drawing.Point(11, 268);
            this.buttonRemoveAll.Name = "buttonRemoveAll";
            this.buttonRemoveAll.SaveBackGroundImageString = null;
            this.buttonRemoveAll.Size = new System.Drawing.Size(75, 23);
            this.buttonRemoveAll.TabIndex = 11;
            this.buttonRemoveAll.Table = null;
            this.buttonRemoveAll.Text = "< <";
            this.buttonRemoveAll.WebVisibility = true;
            this.buttonRemoveAll.Click += new System.EventHandler(this.buttonRemoveAll_Click);
            // 
            // popupMenu
            // 
            this.popupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemSortAsc),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemSortDesc)});
            this.popupMenu.Manager = this.barManager1;
            this.popupMenu.Name = "popupMenu";
            // 
            // barCheckItemSortAsc
            // 
            this.barCheckItemSortAsc.Caption = "barCheckItemSortAsc";
            this.barCheckItemSortAsc.Id = 1;
            this.barCheckItemSortAsc.Name = "barCheckItemSortAsc";
            this.barCheckItemSortAsc.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PopupMenuSortAscItemClick);
            // 
            // barCheckItemSortDesc
            // 
            this.barCheckItemSortDesc.Caption = "barCheckItemSortDesc";
            this.barCheckItemSortDesc.Id = 2;
            this.barCheckItemSortDesc.Name = "barCheckItemSortDesc";
            this.barCheckItemSortDesc.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PopupMenuSortDescItemClick);
            // 
            // barManager1
            // 
            this.barManager1.AllowCustomization = false;
            this.barManager1.AllowMoveBarOnToolbar = false;
            this.barManager1.AllowQuickCustomization = false;
            this.barManager1.AllowShowToolbarsPopup = false;
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.barMenuMain});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonVocItemCreate,
            this.barButtonOpen,
            this.barCheckItemSortAsc,
            this.barCheckItemSortDesc});
            this.barManager1.MaxItemId = 2;
            this.barManager1.ShowFullMenus = true;
            // 
            // barMenuMain
            // 
            this.barMenuMain.BarName = "barMenuMain";
            this.barMenuMain.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.barMenuMain.DockCol = 0;
            this.barMenuMain.DockRow = 0;
            this.barMenuMain.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barMenuMain.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonVocItemCreate),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonOpen)});
            this.barMenuMain.OptionsBar.AllowQuickCustomization = false;
            this.barMenuMain.OptionsBar.DisableClose = true;
            this.barMenuMain.OptionsBar.DisableCustomization = true;
            this.barMenuMain.OptionsBar.DrawDragBorder = false;
            this.barMenuMain.OptionsBar.UseWholeRow = true;
            this.barMenuMain.Text = "barMenuMain";
            // 
            // barButtonVocItemCreate
            // 
            this.barButtonVocItemCreate.Caption = "barButtonVocItemCreate";
            this.barButtonVocItemCreate.Id = 0;
            this.barButtonVocItemCreate.Name = "barButtonVocItemCreate";
            this.barButtonVocItemCreate.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barButtonVocItemCreate.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonVocItemCreate_ItemClick);
            // 
            // barButtonOpen
            // 
            this.barButtonOpen.Caption = "barButtonOpen";
            this.barButtonOpen.Enabled = false;
            this.barButtonOpen.Id = 1;
            this.barButtonOpen.Name = "barButtonOpen";
            this.barButtonOpen.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barButtonOpen.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ButtonOpenSelectedElementItemClick);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(676, 29);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 523);
            this.barDockControlBottom.Size = new System.Drawing.Size(676, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 29);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 494);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(676, 29);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 494);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.comboBoxSelectTypeList);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 29);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(676, 46);
            this.panel1.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(345, 15);
            this.label1.TabIndex = 6;
            this.label1.Text = "Выберите тип элементов для заполнения списка выбора:";
            // 
            // comboBoxSelectTypeList
            // 
            this.comboBoxSelectTypeList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectTypeList.FormattingEnabled = true;
            this.comboBoxSelectTypeList.Location = new System.Drawing.Point(-1, 20);
            this.comboBoxSelectTypeList.Name = "comboBoxSelectTypeList";
            this.comboBoxSelectTypeList.Size = new System.Drawing.Size(396, 21);
            this.comboBoxSelectTypeList.TabIndex = 5;
            this.comboBoxSelectTypeList.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectTypeList_SelectedIndexChanged);
            // 
            // panelOkCancel
            // 
            this.panelOkCancel.Controls.Add(this.buttonOK);
            this.panelOkCancel.Controls.Add(this.buttonCancel);
            this.panelOkCancel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelOkCancel.Location = new System.Drawing.Point(0, 472);
            this.panelOkCancel.Name = "panelOkCancel";
            this.panelOkCancel.Size = new System.Drawing.Size(676, 51);
            this.panelOkCancel.TabIndex = 10;
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // SelectedListForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(676, 523);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panelOkCancel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "SelectedListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Окно для выбора";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SelectedListForm_FormClosing);
            this.Load += new System.EventHandler(this.SelectedListForm_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridEnabledElements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gViewAvailableItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeViewEnabledElements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gCtlSelectedItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gViewSelectedItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelOkCancel)).EndInit();
            this.panelOkCancel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private TalbeViaButton buttonOK;
        private TalbeViaButton buttonCancel;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ListView listViewEnabledElements;
        private DevExpress.XtraTreeList.TreeList treeViewEnabledElements;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn;
        private TalbeViaButton buttonRemoveElement;
        private TalbeViaButton buttonSelectElement;
        private TalbeViaButton buttonSelectAll;
        private TalbeViaButton buttonRemoveAll;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxSelectTypeList;
        private DevExpress.XtraGrid.GridControl gridEnabledElements;
        private DevExpress.XtraGrid.Views.Grid.GridView gViewAvailableItems;
        private DevExpress.XtraGrid.Columns.GridColumn columnID;
        private DevExpress.XtraGrid.Columns.GridColumn columnValue;
        private DevExpress.XtraGrid.GridControl gCtlSelectedItems;
        private DevExpress.XtraGrid.Views.Grid.GridView gViewSelectedItems;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar barMenuMain;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem barButtonVocItemCreate;
        private DevExpress.XtraEditors.PanelControl panelOkCancel;
        private DevExpress.XtraBars.BarButtonItem barButtonOpen;
        private System.Windows.Forms.ImageList imageList;
        private DevExpress.XtraBars.PopupMenu popupMenu;
        private DevExpress.XtraBars.BarCheckItem barCheckItemSortAsc;
        private DevExpress.XtraBars.BarCheckItem barCheckItemSortDesc;
    }
}
