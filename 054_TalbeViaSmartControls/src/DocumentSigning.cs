/*
 * A user control that lets the user pick a workflow operation and check files of the displayed
 * document, then signs the checked files with that operation. On load it fills the operation combo
 * from the OPERTYPES vocabulary, applies any preset operation, and sets the grid captions.
 * DisplayData builds a FileViewModel row for each row of the document's FILES list and checks
 * every row. Sign collects the checked files, checks view rights, and runs the pre-sign prompts in
 * MaySignFiles, which locks each file version. It then calls Document.Sign and releases the locks
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using TalbeVia.SmartControls.Interfaces;
using log4net;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using static TalbeVia.BusinessObjects.CustomDialogTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.GuiBase;
using TalbeVia.CommonTypes.Utils;
using static TalbeVia.BusinessObjects.BusinessLayerContextProvider;

namespace TalbeVia.SmartControls
{
    public class DocumentSigning : ProcessorView
    {
        #region Fields

        #region Common

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Событие - при изменении сделанного выбора по строкам.
        /// </summary>
        public event DevExpress.Data.SelectionChangedEventHandler FileSelectionChanged;

        #endregion

		#region Properties

        #region Common

        /// <summary>
        /// Operation preset for this view. The Load handler passes it to SetOperation; Guid.Empty
        /// leaves the operation combo editable.
        /// </summary>
        protected Guid DocOperationID { get; set; }

        /// <summary>
        /// Количество отмеченных файлов.
        /// </summary>
        public int Count
        {
            // In CheckBoxRowSelect mode the selected rows are the checked ones, so this is the
            // number of checked files.
            get { return this.filesView.SelectedRowsCount; }
        }

        protected override Control DataControl
        {
            get { return pnlHolder; }
        }

        /// <summary>
        /// Отображаемый документ.
        /// </summary>
        private Document DisplayedDocument
        {
            // Returns null and logs a warning when DisplayedObject is null or not a Document, so
            // every caller checks for null before use.
            get
            {
                if (!(DisplayedObject is Document))
                {
                    log.Warn("Свойство DisplayedDocument, отображаемый объект отсутствует или не является документом");
                    return null;
                }
                return DisplayedObject as Document;
            }
        }

        public bool HasSelectedFiles
        {
            get
            {
                return Count > 0;
            }
        }

        protected override String LoadMode
        {
            get { return "AllAttributes"; }
        }

        #endregion

		#endregion
		
		#region Constructor

        public DocumentSigning()
        {
            InitializeComponent();
           
            // Starts empty so the field is never null; FillFilesView replaces it with a new list
            // on each display.
            _files = new List<FileViewModel>();
        }
        #endregion

        #region Methods

        #region Main

        /// <summary>
        /// Detaches the SelectionChanged handler attached in InitializeComponent before base
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                filesView.SelectionChanged -= filesView_SelectionChanged;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Lays out the operation label and combo in a top row and the file grid from y=32, filling
        /// the panel. The grid uses checkbox multi-select and is not editable. The method also
        /// hooks the Load and SelectionChanged handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHolder = new System.Windows.Forms.Panel();
            this.filesGridControl = new DevExpress.XtraGrid.GridControl();
            this.filesView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colFileName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStatus = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lblAction = new System.Windows.Forms.Label();
            this.cboOperations = new DevExpress.XtraEditors.ComboBoxEdit();
            this.FileName = new System.Windows.Forms.ColumnHeader();
            this.FileStatus = new System.Windows.Forms.ColumnHeader();
            this.pnlHolder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.filesGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filesView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboOperations.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(450, 250);
            // 
            // pnlHolder
            // 
            this.pnlHolder.Controls.Add(this.filesGridControl);
            this.pnlHolder.Controls.Add(this.lblAction);
            this.pnlHolder.Controls.Add(this.cboOperations);
            this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new System.Drawing.Size(450, 250);
            this.pnlHolder.TabIndex = 1;
            // 
            // filesGridControl
            // 
            this.filesGridControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.filesGridControl.Cursor = System.Windows.Forms.Cursors.Default;
            this.filesGridControl.Location = new System.Drawing.Point(0, 32);
            this.filesGridControl.MainView = this.filesView;
            this.filesGridControl.Name = "filesGridControl";
            this.filesGridControl.Size = new System.Drawing.Size(447, 215);
            this.filesGridControl.TabIndex = 30;
            this.filesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.filesView});
            // 
            // filesView
            // 
            this.filesView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colFileName,
            this.colStatus});
            this.filesView.GridControl = this.filesGridControl;
            this.filesView.Name = "filesView";
            this.filesView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
            this.filesView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
            this.filesView.OptionsBehavior.Editable = false;
            this.filesView.OptionsCustomization.AllowColumnMoving = false;
            this.filesView.OptionsCustomization.AllowFilter = false;
            this.filesView.OptionsCustomization.AllowGroup = false;
            this.filesView.OptionsCustomization.AllowQuickHideColumns = false;
            this.filesView.OptionsFilter.AllowColumnMRUFilterList = false;
            this.filesView.OptionsFilter.AllowFilterEditor = false;
            this.filesView.OptionsFilter.AllowFilterIncrementalSearch = false;
            this.filesView.OptionsFilter.AllowMRUFilterList = false;
            this.filesView.OptionsFilter.AllowMultiSelectInCheckedFilterPopup = false;
            this.filesView.OptionsFilter.FilterEditorUseMenuForOperandsAndOperators = false;
            this.filesView.OptionsFilter.ShowAllTableValuesInCheckedFilterPopup = false;
            this.filesView.OptionsMenu.EnableColumnMenu = false;
            this.filesView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.filesView.OptionsSelection.MultiSelect = true;
            this.filesView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            this.filesView.OptionsView.ShowGroupPanel = false;
            this.filesView.SelectionChanged += filesView_SelectionChanged;
            // 
            // colFileName
            // 
            this.colFileName.Caption = "gridColumn2";
            this.colFileName.FieldName = "FileName";
            this.colFileName.Name = "colFileName";
            this.colFileName.Visible = true;
            this.colFileName.VisibleIndex = 1;
            // 
            // colStatus
            // 
            this.colStatus.Caption = "gridColumn3";
            this.colStatus.FieldName = "Status";
            this.colStatus.Name = "colStatus";
            this.colStatus.Visible = true;
            this.colStatus.VisibleIndex = 2;
            // 
            // lblAction
            // 
            this.lblAction.Location = new System.Drawing.Point(8, 0);
            this.lblAction.Name = "lblAction";
            this.lblAction.Size = new System.Drawing.Size(60, 22);
            this.lblAction.TabIndex = 29;
            this.lblAction.Text = "lblAction";
            this.lblAction.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboOperations
            // 
            this.cboOperations.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboOperations.EditValue = "";
            this.cboOperations.Location = new System.Drawing.Point(100, 0);
            this.cboOperations.Name = "cboOperations";
            this.cboOperations.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboOperations.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboOperations.Size = new System.Drawing.Size(340, 20);
            this.cboOperations.TabIndex = 1;
            // 
            // FileName
            // 
            this.FileName.Text = "ColumnHeader";
            // 
            // FileStatus
            // 
            this.FileStatus.Text = "valign";
            // 
            // DocumentSigning
            // 
            this.Controls.Add(this.pnlHolder);
            this.Name = "DocumentSigning";
            this.Size = new System.Drawing.Size(450, 250);
            this.Load += new System.EventHandler(this.DocumentSigning_Load);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            this.pnlHolder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.filesGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filesView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboOperations.Properties)).EndInit();
            this.ResumeLayout(false);

        }

       /// <summary>
       /// Fills the operation combo with the rows of OPERTYPES whose IsWorkflow is '+', sorted by
       /// DisplayName. Each item is a DictionaryEntryEx keyed by ID with DisplayName as its value.
       /// A missing table, or one without ID or DisplayName columns, is logged and leaves the combo
       /// as it was.
       /// </summary>
       private void InitOperationsList()
       {
           DataTable operations = VocabulariesLists.Instance["OPERTYPES"]._GetContent();
           if (operations == null)
           {
               log.Error("Метод InitOperationsList, не найдена таблица операций");
               return;
           }
           if (!operations.Columns.Contains("ID") || !operations.Columns.Contains("DisplayName"))
           {
               log.Error("Метод InitOperationsList, некорректная таблица операций");
               return;
           }
           DataView dvOperations = operations.DefaultView;
           dvOperations.RowFilter = "IsWorkflow='+'";
           dvOperations.Sort = "DisplayName";

           cboOperations.Properties.Items.Clear();
           foreach (DataRowView dataRow in dvOperations)
           {
               DictionaryEntryEx item = new DictionaryEntryEx(dataRow["ID"], dataRow["DisplayName"]);
               cboOperations.Properties.Items.Add(item);
           }
           // Preselects the alphabetically first workflow operation; SetOperation may replace this
           // choice right after.
           cboOperations.SelectedIndex = 0;
       }
        /// <summary>
        /// Takes the column captions from resources and sets a 40-pixel minimum width on both
        /// columns. BeginUpdate/EndUpdate group these changes into one grid update.
        /// </summary>
        private void InitFilesList()
        {
            filesView.Images = ImageManager.Instance.SmallImages;
            filesView.BeginUpdate();
            colFileName.Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colFileName", "colFileName");
            colFileName.MinWidth = 40;
            colStatus.Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colStatus", "colStatus");
            colStatus.MinWidth = 40;
            filesView.EndUpdate();
        }
        
        #endregion
        #region FillData

        /// <summary>
        /// With no document nothing is filled. Otherwise the grid is filled before base.DisplayData
        /// runs.
        /// </summary>
        protected override void DisplayData()
        {
            if (DisplayedDocument == null)
            {
                return;
            }

            FillFilesView();

            base.DisplayData();
        }

        /// <summary>
        /// Rebuilds the grid from the document's FILES table. Each failed check (no document, no
        /// list, no table, or a missing Extension, Name or NameStatus column) is logged and leaves
        /// the grid unchanged.
        /// </summary>
        private void FillFilesView()
        {
            if (DisplayedDocument == null)
            {
                log.Error("Метод FillFilesView, отображаемый документ отсутствует");
                return;
            }
            IObjectList files = DisplayedDocument["FILES"];
            if (files == null)
            {
                log.Error("Метод FillFilesView, список файлов отсутствует");
                return;
            }
            DataTable filesTable = files._GetContent();
            if (filesTable == null)
            {
                log.Error("Метод FillFilesView, таблица файлов отсутствует");
                return;
            }
            if (!(filesTable.Columns.Contains("Extension") && filesTable.Columns.Contains("Name") && filesTable.Columns.Contains("NameStatus")))
            {
                log.Error("Метод FillFilesView, таблица файлов некорректна");
                return;
            }
            // Инициализация списка иконок
            var imagesRepository = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            imagesRepository.SmallImages = ImageManager.Instance.SmallImages;
            imagesRepository.AutoHeight = false;
            imagesRepository.GlyphAlignment = DevExpress.Utils.HorzAlignment.Near;
            imagesRepository.Name = "repositoryItem";

            FileViewModel fileModel;
            ImageComboBoxItem item;
            _files = new List<FileViewModel>();

            foreach (DataRow row in filesTable.Rows)
            {

                fileModel = new FileViewModel(row, DisplayedDocument);
                _files.Add(fileModel);

                item = new ImageComboBoxItem(fileModel.FileName,fileModel.IconId);
                // Items already in the editor are not added again.
                if (!imagesRepository.Items.Contains(item))
                    imagesRepository.Items.Add(item);
            }

            this.filesGridControl.DataSource = _files;
            this.filesGridControl.RepositoryItems.Add(imagesRepository);
            this.colFileName.ColumnEdit = imagesRepository;

            // Every file starts checked, so Sign covers all files unless the user unchecks some.
            filesView.SelectAll();
        }
        #endregion

        /// <summary>
        /// Guid.Empty selects the first operation and leaves the combo editable with the Window
        /// background. Any other id is turned into an Int64 and compared with each item key, also
        /// converted to Int64. The first match is selected, then the combo becomes read-only with
        /// the Control background; this happens even when nothing matches, and the earlier
        /// selection then stays. It needs the items from InitOperationsList, which the Load handler
        /// fills first.
        /// </summary>
        public void SetOperation(Guid operID)
        {
            DocOperationID = operID;
            DevExpress.XtraEditors.Repository.RepositoryItemComboBox oper = cboOperations.Properties;
            if (operID == Guid.Empty)
            {
                cboOperations.SelectedIndex = 0;
                oper.ReadOnly = false;
                oper.Appearance.BackColor = SystemColors.Window;
                return;
            }

            Int64 value = operID.GetSearchValue().ConvertToLong();
            foreach (DictionaryEntryEx opTypeItem in oper.Items)
            {
                Int64 conv = opTypeItem.Key.ConvertTo<Int64>();
                if (conv.Equals(value))
                {
                    cboOperations.SelectedItem = opTypeItem;
                    break;
                }
            }
           
            oper.ReadOnly = true;
            oper.Appearance.BackColor = SystemColors.Control;
        }

       	
        #region Actions
        /// <summary>
        /// Returns false with no checked files, no document, no chosen operation, or an operation
        /// key of 0 or less. Otherwise returns true only if MaySignFiles agrees and Document.Sign
        /// succeeds.
        /// </summary>
        public bool Sign(IWin32Window owner, ICustomDialog customDialog)
        {
			if (!HasSelectedFiles || DisplayedDocument == null)
			{
				return false;
			}
            
			DictionaryEntryEx Value = cboOperations.EditValue as DictionaryEntryEx;
			if (Value == null)
			{
                log.Error("Метод Sign, операция не выбрана");
				return false;
			}
			int operTypeID = Value.Key.ConvertTo<Int32>();

            if (operTypeID <= 0)
            {
                log.Error("Метод Sign, идентификатор операции пуст");
                return false;
            }
			List<IFileSource> sources = new List<IFileSource>();
            var selectedRows = filesView.GetSelectedRows();
			// Checked rows that are not FileViewModel, or that have no File, are silently skipped.
			for (int i = 0; i < selectedRows.Length; i++)
			{
                FileViewModel curModel = filesView.GetRow(selectedRows[i]) as FileViewModel;
				if (curModel == null)
				{
					continue;
				}
				IFileSource file = curModel.File;
				if (file == null)
				{
					continue;
				}
				IObjectListContainer transformed = file.Cast<IObjectListContainer>();
				// The RIGHTS load fills the file's RIGHTOBJECTS list before CheckViewFileRights
				// reads it.
				transformed["RIGHTOBJECTS"].Load("RIGHTS");
				// The first file without view rights aborts with an error naming the operation.
				// Nothing has been locked yet at this point, so there is nothing to release.
				if (!file.CheckViewFileRights())
				{
                    string message = string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errESignNoViewRight"), Value.Value);
                    ResourceMessageBox.ShowError(this.FindForm(), message);
					return false;
				}
				sources.Add(file);
			}
			// MaySignFiles locks versions, so the finally block releases them whether the prompts
			// decline, signing fails, or an exception is thrown.
			try
			{
				if (!MaySignFiles(owner, sources, operTypeID, Value.ToString(), customDialog))
				{
					return false;
				}
				// Document.Sign takes the operation name looked up from its numeric id, not the
				// combo text.
				if (!this.DisplayedDocument.Sign(VocabulariesLists.Instance.GetOperTypeNameByID(operTypeID), sources))
				{
				    ResourceMessageBox.ShowError(this, "errDocSignFailed");
					return false;
				}
			}
			finally
			{
				UnlockFiles(sources);
            }

            return true;
        }

        /// <summary>
        /// Makes one pass over the files, then shows up to three prompts in order; any refusal
        /// returns false. Each source resolves to a FileVersion: either the source itself or, for a
        /// DocumentFile, its DefaultVersion. Any other type makes the cast throw. Per version it
        /// records unviewed versions by UID, takes a lock, counts locks not held by the current
        /// user, and notes files the current user already signed with this operation.
        /// </summary>
        private bool MaySignFiles(IWin32Window owner, IEnumerable<IFileSource> files, int operTypeID, string docOperTypeName, ICustomDialog customDialog)
        {
            Dictionary<Guid, FileVersion> notViewedFile = new Dictionary<Guid, FileVersion>();
            System.Text.StringBuilder buffer = new System.Text.StringBuilder();
            int lockedFilesCount = 0;
            IObjectList docEsigns = (DisplayedDocument == null ? null : DisplayedDocument["DOCUMENTESIGNS"]);
            DataTable eSigns = (docEsigns == null ? null : docEsigns._GetContent());
            if (eSigns != null)
            {
                // If the signatures table lacks Object, UserSID or OperTypeID, it is treated as
                // absent and the already-signed check is skipped.
                if (!(eSigns.Columns.Contains("Object") && eSigns.Columns.Contains("UserSID") && eSigns.Columns.Contains("OperTypeID")))
                {
                    //таблица электронных подписей некорректна
                    eSigns = null;
                }
            }
            
            foreach (IFileSource source in files)
            {
                FileVersion version = source as FileVersion;
                if (version == null)
                {
                   DocumentFile dFile = (DocumentFile)source;
                    version = dFile.DefaultVersion;
                }
                else
                {
                    log.InfoFormat("MaySignFiles: На подпись пришла версия, но по идее, это должен быть файл");
                }
                if (!version.IsUserAViewer)
                {
                    // Dictionary.Add throws if two sources resolve to the same version UID.
                    notViewedFile.Add(version.UID, version);
                }
                // The lock is taken on every version, viewed or not; IsMyLock false afterwards
                // means someone else holds it.
                version.LockObject();
                if (!version.IsMyLock)
                {
                    lockedFilesCount++;
                }
                if (eSigns != null)
                {
                    foreach (DataRow esign in eSigns.Rows)
                    {
                        // A match needs the same object key, the same operation type and the
                        // current user's SID. A file is listed once, at its first matching row.
                        if (GuidHelper.GetGuid(esign["Object"]) == source.ModelKey && esign["OperTypeID"].ConvertTo<Int64>() == operTypeID && ObjectManager.Instance.CurrentUser.SID.Equals(esign["UserSID"]))
                        {
                            buffer.AppendLine(source.FullName);
                            break;
                        }
                    }
                }
            }
            if (notViewedFile.Count > 0)
            {
                DocOperDialogResult res = customDialog.ShowDialog(DialogType.NotAllSignedFilesViewed, notViewedFile.Values.ToList(), docOperTypeName, string.Empty);
                // Results other than ViewLastVersions and Cancel fall through, and signing goes on with the
                // unviewed files.
                switch (res.DocOperationType)
                {
                    case DocOperationResultType.ViewLastVersions:
                        // The returned Guids are used as keys into notViewedFile, so each must be
                        // one of the UIDs passed to the dialog. The chosen versions are opened,
                        // and signing stops so the user starts it again after viewing.
                        List<Guid> userIds = (List<Guid>) res.Value;
                        foreach (Guid userId in userIds)
                        {

                            notViewedFile[userId].View(owner, BusinessContext.Application.ProcessAdapterFactory);
                        }
                        //Остановить дальнейшее выполнение операции
                        return false;
                    case DocOperationResultType.Cancel:
                        log.Debug("выполнение ДПО над документом: просмотрены не все файлы");
                        return false;
                }
            }
            if (lockedFilesCount > 0)
            {
                // OK continues signing despite versions locked by others; Cancel stops it.
                string message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnDocSignFileIsEdit");
                if (ResourceMessageBox.ShowWarning(this, System.Windows.Forms.MessageBoxButtons.OKCancel, message) == DialogResult.Cancel)
                {
                    return false;
                }
            }
            if (buffer.Length > 0)
            {
                // Any answer other than Yes stops signing when the user already signed some of
                // these files with this operation.
                if (ResourceMessageBox.ShowQuestionFormat(this, System.Windows.Forms.MessageBoxButtons.YesNo, "wrnSignedFiles", docOperTypeName) != System.Windows.Forms.DialogResult.Yes)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Resolves each version the same way as MaySignFiles and unlocks only locks held by the
        /// current user, so locks held by others stay in place.
        /// </summary>
        private void UnlockFiles(System.Collections.Generic.IEnumerable<IFileSource> sources)
        {
            foreach (IFileSource source in sources)
            {
                FileVersion version = source as FileVersion;
                if (version == null)
                {
                   DocumentFile dFile = (DocumentFile)source;
                    version = dFile.DefaultVersion;
                }
                if (version.IsMyLock)
                {
                    version.UnlockObject();
                }
            }
        }

        #endregion


        #endregion
        
        #region EventHandlers

        /// <summary>
        /// Re-raises the grid's selection change with this control as the sender.
        /// </summary>
        private void filesView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            if (FileSelectionChanged != null)
            {
                FileSelectionChanged(this, e);
            }
        }

        /// <summary>
        /// The DesignMode check keeps vocabulary and resource access out of the designer. The
        /// operation list must be filled before SetOperation, which searches its items.
        /// </summary>
        private void DocumentSigning_Load(object sender, EventArgs e)
        {
            if (!DesignMode)
            {
                InitOperationsList();
                SetOperation(this.DocOperationID);
                InitFilesList();
            }
        }

        #endregion

        #region Components

        private Panel pnlHolder;
        private ColumnHeader FileName;
        private ColumnHeader FileStatus;
        private Label lblAction;
        private DevExpress.XtraGrid.GridControl filesGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView filesView;
        private DevExpress.XtraGrid.Columns.GridColumn colFileName;
        private DevExpress.XtraGrid.Columns.GridColumn colStatus;
        private DevExpress.XtraEditors.ComboBoxEdit cboOperations;
        /// <summary>
        /// The grid's data source, one FileViewModel per row of the FILES table.
        /// </summary>
        private List<FileViewModel> _files;


        #endregion
    }
}
