namespace GarroTor
{
    partial class DocumentOperationForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentOperationForm));
            this.OperationsTreeList = new DevExpress.XtraTreeList.TreeList();
            this.colOperationName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colDocumentID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colDateTime = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colOperTypeID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.repOperationTypeCbx = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);
            this.colStateID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.repStateOperationCbx = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.colComments = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colExecutorName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.OperationsMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.PrintExcelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.operationsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.protocolDataSet = new GarroTor.ProtocolDataSet();
            this.operationsTableAdapter = new GarroTor.ProtocolDataSetTableAdapters.OperationsTableAdapter();
            this.OKButton = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.OperationsTreeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repOperationTypeCbx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repStateOperationCbx)).BeginInit();
            this.OperationsMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.operationsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.protocolDataSet)).BeginInit();
            this.SuspendLayout();
            // 
            // OperationsTreeList
            // 
            this.OperationsTreeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colOperationName,
            this.colDocumentID,
            this.colDateTime,
            this.colOperTypeID,
            this.colStateID,
            this.colComments,
            this.colExecutorName});
            this.OperationsTreeList.ContextMenuStrip = this.OperationsMenu;
            this.OperationsTreeList.DataSource = this.operationsBindingSource;
            this.OperationsTreeList.Dock = System.Windows.Forms.DockStyle.Top;
            this.OperationsTreeList.Location = new System.Drawing.Point(0, 0);
            this.OperationsTreeList.Name = "OperationsTreeList";
            this.OperationsTreeList.OptionsBehavior.Editable = false;
            this.OperationsTreeList.OptionsBehavior.KeepSelectedOnClick = false;
            this.OperationsTreeList.OptionsBehavior.ShowToolTips = false;
            this.OperationsTreeList.OptionsMenu.EnableColumnMenu = false;
            this.OperationsTreeList.OptionsMenu.EnableFooterMenu = false;
            this.OperationsTreeList.OptionsView.ShowIndicator = false;
            this.OperationsTreeList.OptionsView.ShowRoot = false;
            this.OperationsTreeList.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repStateOperationCbx,
            this.repOperationTypeCbx});
            this.OperationsTreeList.ShowButtonMode = DevExpress.XtraTreeList.ShowButtonModeEnum.ShowOnlyInEditor;
            this.OperationsTreeList.Size = new System.Drawing.Size(784, 148);
            this.OperationsTreeList.TabIndex = 0;
            this.OperationsTreeList.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.OperationsTreeList_CustomDrawNodeCell);
            // 
            // colOperationName
            // 
            this.colOperationName.Caption = "Операция";
            this.colOperationName.FieldName = "OperationName";
            this.colOperationName.Name = "colOperationName";
            this.colOperationName.Visible = true;
            this.colOperationName.VisibleIndex = 1;
            this.colOperationName.Width = 110;
            // 
            // colDocumentID
            // 
            this.colDocumentID.Caption = "Идентификатор";
            this.colDocumentID.FieldName = "DocumentID";
            this.colDocumentID.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colDocumentID.Name = "colDocumentID";
            this.colDocumentID.Width = 76;
            // 
            // colDateTime
            // 
            this.colDateTime.Caption = "Дата";
            this.colDateTime.FieldName = "DateTime";
            this.colDateTime.Format.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colDateTime.Name = "colDateTime";
            this.colDateTime.Visible = true;
            this.colDateTime.VisibleIndex = 0;
            this.colDateTime.Width = 111;
            // 
            // colOperTypeID
            // 
            this.colOperTypeID.Caption = "Идентификатор типа операции";
            this.colOperTypeID.ColumnEdit = this.repOperationTypeCbx;
            this.colOperTypeID.FieldName = "OperTypeID";
            this.colOperTypeID.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colOperTypeID.Name = "colOperTypeID";
            this.colOperTypeID.Width = 76;
            // 
            // repOperationTypeCbx
            // 
            this.repOperationTypeCbx.AutoHeight = false;
            this.repOperationTypeCbx.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repOperationTypeCbx.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Сканирование", 1, 138),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Изменение", 2, 89),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Удаление", 3, 135),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Распознавание", 4, 137),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Экспорт", 5, 136)});
            this.repOperationTypeCbx.Name = "repOperationTypeCbx";
            this.repOperationTypeCbx.SmallImages = this.imageCollection1;
            // 
            // imageCollection1
            // 
            this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
            this.imageCollection1.Images.SetKeyName(0, "zoom_out.png");
            this.imageCollection1.Images.SetKeyName(1, "copy.png");
            this.imageCollection1.Images.SetKeyName(2, "cut.png");
            this.imageCollection1.Images.SetKeyName(3, "db-first-2.png");
            this.imageCollection1.Images.SetKeyName(4, "db-last-2.png");
            this.imageCollection1.Images.SetKeyName(5, "db-Next-2.png");
            this.imageCollection1.Images.SetKeyName(6, "db-Previous-2.png");
            this.imageCollection1.Images.SetKeyName(7, "Debug-Breakpoint.png");
            this.imageCollection1.Images.SetKeyName(8, "erase.png");
            this.imageCollection1.Images.SetKeyName(9, "zoom_in.png");
            this.imageCollection1.Images.SetKeyName(10, "new.gif");
            this.imageCollection1.Images.SetKeyName(11, "1.gif");
            this.imageCollection1.Images.SetKeyName(12, "3.gif");
            this.imageCollection1.Images.SetKeyName(13, "high.png");
            this.imageCollection1.Images.SetKeyName(14, "colorscm.png");
            this.imageCollection1.Images.SetKeyName(15, "documents.png");
            this.imageCollection1.Images.SetKeyName(16, "save.png");
            this.imageCollection1.Images.SetKeyName(17, "file_cabcel.png");
            this.imageCollection1.Images.SetKeyName(18, "FlipHorizontalHS.png");
            this.imageCollection1.Images.SetKeyName(19, "FlipVerticalHS.png");
            this.imageCollection1.Images.SetKeyName(20, "layer-rotate.png");
            this.imageCollection1.Images.SetKeyName(21, "layer-rotate-left.png");
            this.imageCollection1.Images.SetKeyName(22, "new.png");
            this.imageCollection1.Images.SetKeyName(23, "PasteHS.png");
            this.imageCollection1.Images.SetKeyName(24, "EditBrightContrastHS.bmp");
            this.imageCollection1.Images.SetKeyName(25, "export.png");
            this.imageCollection1.Images.SetKeyName(26, "flipvertical.png");
            this.imageCollection1.Images.SetKeyName(27, "FlipHorizontal.png");
            this.imageCollection1.Images.SetKeyName(28, "layer-rotate180.png");
            this.imageCollection1.Images.SetKeyName(29, "redo.png");
            this.imageCollection1.Images.SetKeyName(30, "email.png");
            this.imageCollection1.Images.SetKeyName(31, "printer.png");
            this.imageCollection1.Images.SetKeyName(32, "folder.png");
            this.imageCollection1.Images.SetKeyName(33, "RepeatHS.png");
            this.imageCollection1.Images.SetKeyName(34, "Debug-Breakpoint.png");
            this.imageCollection1.Images.SetKeyName(35, "Selection.png");
            this.imageCollection1.Images.SetKeyName(36, "1259084057_image_vertical.png");
            this.imageCollection1.Images.SetKeyName(37, "1259084771_disk_multiple.png");
            this.imageCollection1.Images.SetKeyName(38, "save.png");
            this.imageCollection1.Images.SetKeyName(39, "Undo.png");
            this.imageCollection1.Images.SetKeyName(40, "chkdBox.PNG");
            this.imageCollection1.Images.SetKeyName(41, "unChkdBox.PNG");
            this.imageCollection1.Images.SetKeyName(42, "1259080482_page_white_acrobat.png");
            this.imageCollection1.Images.SetKeyName(43, "word.bmp");
            this.imageCollection1.Images.SetKeyName(44, "1259143483_report_word_min.png");
            this.imageCollection1.Images.SetKeyName(45, "1259568731_document.png");
            this.imageCollection1.Images.SetKeyName(46, "1259568523_documents_stack.png");
            this.imageCollection1.Images.SetKeyName(47, "1259580418_package_utilities.png");
            this.imageCollection1.Images.SetKeyName(48, "layer-rotate180.png");
            this.imageCollection1.Images.SetKeyName(49, "1259679571_page_save.png");
            this.imageCollection1.Images.SetKeyName(50, "1259679443_page_white_acrobat.png");
            this.imageCollection1.Images.SetKeyName(51, "1263542666_magnifier-zoom-fit.png");
            this.imageCollection1.Images.SetKeyName(52, "scan correct angle.png");
            this.imageCollection1.Images.SetKeyName(53, "zoom_out.png");
            this.imageCollection1.Images.SetKeyName(54, "copy.png");
            this.imageCollection1.Images.SetKeyName(55, "cut.png");
            this.imageCollection1.Images.SetKeyName(56, "delete2.png");
            this.imageCollection1.Images.SetKeyName(57, "disk_blue.png");
            this.imageCollection1.Images.SetKeyName(58, "document_add.png");
            this.imageCollection1.Images.SetKeyName(59, "document_delete.png");
            this.imageCollection1.Images.SetKeyName(60, "document_plain.png");
            this.imageCollection1.Images.SetKeyName(61, "documents.png");
            this.imageCollection1.Images.SetKeyName(62, "folder.png");
            this.imageCollection1.Images.SetKeyName(63, "navigate_left2.png");
            this.imageCollection1.Images.SetKeyName(64, "navigate_left.png");
            this.imageCollection1.Images.SetKeyName(65, "navigate_right2.png");
            this.imageCollection1.Images.SetKeyName(66, "navigate_right.png");
            this.imageCollection1.Images.SetKeyName(67, "paste.png");
            this.imageCollection1.Images.SetKeyName(68, "printer2.png");
            this.imageCollection1.Images.SetKeyName(69, "printer.png");
            this.imageCollection1.Images.SetKeyName(70, "redo.png");
            this.imageCollection1.Images.SetKeyName(71, "save_as.png");
            this.imageCollection1.Images.SetKeyName(72, "undo.png");
            this.imageCollection1.Images.SetKeyName(73, "view.png");
            this.imageCollection1.Images.SetKeyName(74, "zoom_in.png");
            this.imageCollection1.Images.SetKeyName(75, "bright_16.png");
            this.imageCollection1.Images.SetKeyName(76, "tiff_save_16.png");
            this.imageCollection1.Images.SetKeyName(77, "adobe_save_16.png");
            this.imageCollection1.Images.SetKeyName(78, "mail_16.png");
            this.imageCollection1.Images.SetKeyName(79, "about.png");
            this.imageCollection1.Images.SetKeyName(80, "angle_16.png");
            this.imageCollection1.Images.SetKeyName(81, "arrow_right_green.png");
            this.imageCollection1.Images.SetKeyName(82, "bright_16.png");
            this.imageCollection1.Images.SetKeyName(83, "colorscm.png");
            this.imageCollection1.Images.SetKeyName(84, "copy.png");
            this.imageCollection1.Images.SetKeyName(85, "cut.png");
            this.imageCollection1.Images.SetKeyName(86, "delete_16.png");
            this.imageCollection1.Images.SetKeyName(87, "disk_blue_error.png");
            this.imageCollection1.Images.SetKeyName(88, "disk_blue_ok.png");
            this.imageCollection1.Images.SetKeyName(89, "disk_blue_warning.png");
            this.imageCollection1.Images.SetKeyName(90, "document_new.png");
            this.imageCollection1.Images.SetKeyName(91, "eraser_16.png");
            this.imageCollection1.Images.SetKeyName(92, "find_text_16.png");
            this.imageCollection1.Images.SetKeyName(93, "fit_to_height.png");
            this.imageCollection1.Images.SetKeyName(94, "fit_to_page.png");
            this.imageCollection1.Images.SetKeyName(95, "fit_to_widht.png");
            this.imageCollection1.Images.SetKeyName(96, "folder_document.png");
            this.imageCollection1.Images.SetKeyName(97, "hand_tool.png");
            this.imageCollection1.Images.SetKeyName(98, "help.png");
            this.imageCollection1.Images.SetKeyName(99, "many_16.png");
            this.imageCollection1.Images.SetKeyName(100, "one_16.png");
            this.imageCollection1.Images.SetKeyName(101, "paperclip_16.png");
            this.imageCollection1.Images.SetKeyName(102, "paste_16.png");
            this.imageCollection1.Images.SetKeyName(103, "printer_16.png");
            this.imageCollection1.Images.SetKeyName(104, "redo_16.png");
            this.imageCollection1.Images.SetKeyName(105, "rotate_180_16_v2.png");
            this.imageCollection1.Images.SetKeyName(106, "rotate_left_16.png");
            this.imageCollection1.Images.SetKeyName(107, "rotate_right16_v3.png");
            this.imageCollection1.Images.SetKeyName(108, "save_16.png");
            this.imageCollection1.Images.SetKeyName(109, "save_as_16.png");
            this.imageCollection1.Images.SetKeyName(110, "scanner_16.png");
            this.imageCollection1.Images.SetKeyName(111, "settings_16.png");
            this.imageCollection1.Images.SetKeyName(112, "undo_16.png");
            this.imageCollection1.Images.SetKeyName(113, "view_16.png");
            this.imageCollection1.Images.SetKeyName(114, "zoom_in_16.png");
            this.imageCollection1.Images.SetKeyName(115, "zoom_out_16.png");
            this.imageCollection1.Images.SetKeyName(116, "exit.png");
            this.imageCollection1.Images.SetKeyName(117, "del_many.png");
            this.imageCollection1.Images.SetKeyName(118, "del_one.png");
            this.imageCollection1.Images.SetKeyName(119, "documentcopy.png");
            this.imageCollection1.Images.SetKeyName(120, "one2.png");
            this.imageCollection1.Images.SetKeyName(121, "rotate3.png");
            this.imageCollection1.Images.SetKeyName(122, "gear3.png");
            this.imageCollection1.Images.SetKeyName(123, "edit.png");
            this.imageCollection1.Images.SetKeyName(124, "help.png");
            this.imageCollection1.Images.SetKeyName(125, "info.png");
            this.imageCollection1.Images.SetKeyName(126, "rescan_one.png");
            this.imageCollection1.Images.SetKeyName(127, "scanner_ref.png");
            this.imageCollection1.Images.SetKeyName(128, "scanner_select.png");
            this.imageCollection1.Images.SetKeyName(129, "rescan_many.png");
            this.imageCollection1.Images.SetKeyName(130, "journal.png");
            this.imageCollection1.Images.SetKeyName(131, "export.png");
            this.imageCollection1.Images.SetKeyName(132, "check.png");
            this.imageCollection1.Images.SetKeyName(133, "uncheck.png");
            this.imageCollection1.Images.SetKeyName(134, "del_file.png");
            this.imageCollection1.Images.SetKeyName(135, "state_delete.png");
            this.imageCollection1.Images.SetKeyName(136, "state_export.png");
            this.imageCollection1.Images.SetKeyName(137, "state_recognize.png");
            this.imageCollection1.Images.SetKeyName(138, "state_scanner.png");
            this.imageCollection1.Images.SetKeyName(139, "cancel.png");
            this.imageCollection1.Images.SetKeyName(140, "error2.png");
            this.imageCollection1.Images.SetKeyName(141, "error.png");
            this.imageCollection1.Images.SetKeyName(142, "ок.png");
            this.imageCollection1.Images.SetKeyName(143, "error3.png");
            // 
            // colStateID
            // 
            this.colStateID.Caption = "Результат";
            this.colStateID.ColumnEdit = this.repStateOperationCbx;
            this.colStateID.FieldName = "StateID";
            this.colStateID.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colStateID.Name = "colStateID";
            this.colStateID.Visible = true;
            this.colStateID.VisibleIndex = 3;
            this.colStateID.Width = 90;
            // 
            // repStateOperationCbx
            // 
            this.repStateOperationCbx.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.repStateOperationCbx.AutoHeight = false;
            this.repStateOperationCbx.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repStateOperationCbx.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Успешно", 1, 142),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Ошибка", 2, 140),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Отменена", 3, 139)});
            this.repStateOperationCbx.Name = "repStateOperationCbx";
            this.repStateOperationCbx.SmallImages = this.imageCollection1;
            // 
            // colComments
            // 
            this.colComments.Caption = "Комментарий";
            this.colComments.FieldName = "Comments";
            this.colComments.Name = "colComments";
            this.colComments.Visible = true;
            this.colComments.VisibleIndex = 4;
            this.colComments.Width = 130;
            // 
            // colExecutorName
            // 
            this.colExecutorName.Caption = "Исполнитель";
            this.colExecutorName.FieldName = "ExecutorName";
            this.colExecutorName.Name = "colExecutorName";
            this.colExecutorName.Visible = true;
            this.colExecutorName.VisibleIndex = 2;
            this.colExecutorName.Width = 110;
            // 
            // OperationsMenu
            // 
            this.OperationsMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.PrintExcelToolStripMenuItem});
            this.OperationsMenu.Name = "OperationsMenu";
            this.OperationsMenu.Size = new System.Drawing.Size(160, 26);
            // 
            // PrintExcelToolStripMenuItem
            // 
            this.PrintExcelToolStripMenuItem.Name = "PrintExcelToolStripMenuItem";
            this.PrintExcelToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.PrintExcelToolStripMenuItem.Text = "Печать в excel";
            this.PrintExcelToolStripMenuItem.Click += new System.EventHandler(this.PrintExcelToolStripMenuItem_Click);
            // 
            // operationsBindingSource
            // 
            this.operationsBindingSource.DataMember = "Operations";
            this.operationsBindingSource.DataSource = this.protocolDataSet;
            // 
            // protocolDataSet
            // 
            this.protocolDataSet.DataSetName = "ProtocolDataSet";
            this.protocolDataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // operationsTableAdapter
            // 
            this.operationsTableAdapter.ClearBeforeFill = true;
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(346, 161);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 43;
            this.OKButton.Text = "Закрыть";
            // 
            // DocumentOperationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 203);
            this.ControlBox = false;
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.OperationsTreeList);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(792, 237);
            this.MinimumSize = new System.Drawing.Size(792, 230);
            this.Name = "DocumentOperationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Журнал операций";
            this.Load += new System.EventHandler(this.DocumentOperationForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.OperationsTreeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repOperationTypeCbx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repStateOperationCbx)).EndInit();
            this.OperationsMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.operationsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.protocolDataSet)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraTreeList.TreeList OperationsTreeList;
        private ProtocolDataSet protocolDataSet;
        private System.Windows.Forms.BindingSource operationsBindingSource;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colDocumentID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colDateTime;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colOperTypeID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colStateID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colComments;
        private GarroTor.ProtocolDataSetTableAdapters.OperationsTableAdapter operationsTableAdapter;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colOperationName;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repStateOperationCbx;
        private DevExpress.Utils.ImageCollection imageCollection1;
        private DevExpress.XtraEditors.SimpleButton OKButton;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repOperationTypeCbx;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colExecutorName;
        private System.Windows.Forms.ContextMenuStrip OperationsMenu;
        private System.Windows.Forms.ToolStripMenuItem PrintExcelToolStripMenuItem;
    }
}
