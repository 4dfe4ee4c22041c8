/*
 * Shows the electronic signatures of the displayed document file in a tab with two grids: gridEDS
 * lists the file's version signatures, and externalGridEDS lists external signatures. DisplayData
 * checks signatures once, then DisplayGridData binds both grids and, only when external signatures
 * exist and the security context is enabled, moves the upper panel into a vertical splitter so
 * both lists are visible. A checkbox switches between latest and all versions and is stored in the
 * user configuration. A shared popup menu records in ContextEds which grid it was opened over; the
 * view command and the export adapter read that flag. The print button builds a report from both
 * grids' rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.BaseTypesCollections;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Configuration;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Utils;
using TalbeVia.Security.Client;
using TalbeVia.BusinessObjects.Interfaces.Queries;

namespace TalbeVia.SmartControls
{
	#region Вкладка ПЭП

	/// <summary>
	/// Вкладка ПЭП
	/// </summary>
	public sealed class EDSFileTab : SpecificListView, IExportableListOwner
	{
		/// <summary>
		/// Logger for this class; it records file-open and print errors.
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
			MethodBase.GetCurrentMethod().DeclaringType);

		#region Константы

		/// <summary>
		/// Bar and label resource keys; InitializeBars resolves the menu and items through the bar
		/// manager by these names.
		/// </summary>
		private const string EDSPopupMenu = "popupMenuEDSFile";
		private const string ViewContext = "contextEDSView";
		private const string FileOpenContext = "contextEDSFileOpen";
		private const string LblNoFileEDS = "lblNoFileEDS";

		#endregion

		#region Конструктор, Dispose

		/// <summary>
		/// Конструктор.
		/// </summary>
		public EDSFileTab()
		{
			// The designer sets gridEDS.ShowVersion to false and CurrentSchemaName to null, so
			// these assignments must come after InitializeComponent.
			InitializeComponent();

			gridEDS.ShowFile = false;
			gridEDS.ShowVersion = true;
			gridEDS.HasBlank = true;
			gridEDS.CurrentSchemaName = "OBJECTESIGN";

			HasBlank = true;
			BlankView = gridEDS;

			// Restores the user's last "all versions" choice; defaults to latest versions only.
			checkEditAllEDS.Checked = ConfigurationHelper.UserConfig.GetConfigurationBool("EDSFileGrid", "EDSAllVersion", false);
            _smartFormExportListAdapter = new SmartFormExportListAdapter(FindForm(), this);
		}

		/// <summary>
		/// Освобождает используемые ресурсы.
		/// </summary>
		/// <param name="disposing">Истина, если необходимо освободить управляемые ресурсы.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
                }
				// The export adapter is created in the constructor, so it is disposed together
				// with the managed components.
				_smartFormExportListAdapter.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Поля

		private readonly SmartFormExportListAdapter _smartFormExportListAdapter;

		private PopupMenu PopupMenuEDS;

		private IBarItem ContextView;
		private IBarItem ContextFileOpen;

		/// <summary>
		/// True when the popup menu was last opened over gridEDS, false when it was opened over
		/// externalGridEDS; it stays false until the menu first opens.
		/// </summary>
		private bool ContextEds;

		/// <summary>
		/// Set once per tab instance so the signature check in DisplayData does not repeat on later
		/// refreshes.
		/// </summary>
		private bool _signaturesChecked;

		#endregion

		#region Компоненты

		private EDSGrid gridEDS;
		private PanelControl panelTop;
		private ExternalEDSGrid externalGridEDS;
		private PanelControl panelBottom;
		private PanelControl panelFotter;
		private CheckEdit checkEditAllEDS;
		private DevExpress.XtraEditors.SimpleButton btnPrint;
		private System.ComponentModel.Container components;
		private DevExpress.XtraEditors.SplitContainerControl splitterControl;
		private Label lblEDS;
		private Label lblExtEDS;
		#endregion

		#region Методы

		/// <summary>
		/// Обновляет содержимое вкладки.
		/// </summary>
		protected override void DisplayData()
		{
			// Runs CheckVersionsSignatures only on the first display; nothing in this class clears
			// the flag.
			if (!_signaturesChecked)
			{
				_signaturesChecked = true;
				DisplayedFile.CheckVersionsSignatures();	//навязанная пакетному расчету проверка ЭП
			}
            DisplayGridData();

			// Both grids take the same filter: an unchecked box means only the latest version's
			// signatures are shown.
			gridEDS.LatestOnly = !checkEditAllEDS.Checked;
			externalGridEDS.LatestOnly = !checkEditAllEDS.Checked;
			HasBlank = true;
			gridEDS.NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);

			base.DisplayData();
            // Focus moves to the version grid only when the base class reports that data was
            // displayed.
            if (DataDisplayed)
            {
                gridEDS.Focus();                
            }
		}

		private void DisplayGridData()
		{
			// With no displayed object, the grids keep their previous data.
			if (DisplayedObject == null) return;
			gridEDS.DisplayedObject = DisplayedFile.VersionsSignatures;
            // The external grid is shown only when there is at least one external signature and
            // security is enabled. In that case panelTop leaves the tab's Fill area and goes into
            // the splitter's upper panel, and the splitter, which holds the external grid below,
            // becomes visible. Otherwise panelTop fills the tab on its own.
            if (DisplayedFile.VersionsExternalSignatures.Count > 0 && SecurityContext.Current.Enabled)
            {
                externalGridEDS.DisplayedObject = DisplayedFile.VersionsExternalSignatures;
                Controls.Remove(panelTop);
                splitterControl.Visible = true;
                splitterControl.Panel1.Controls.Add(panelTop);
                lblEDS.Visible = true;
			}            
		}


		/// <summary>
		/// Applies the new filter to both grids, rebinds them, refreshes the empty-list caption,
		/// then saves the choice for the next session.
		/// </summary>
		private void checkEditAllEDS_CheckedChanged(object sender, EventArgs e)
		{
			gridEDS.LatestOnly = !checkEditAllEDS.Checked;
			externalGridEDS.LatestOnly = !checkEditAllEDS.Checked;
			DisplayGridData();
			gridEDS.NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);
			ConfigurationHelper.UserConfig.SetConfigurationBool("EDSFileGrid", "EDSAllVersion", checkEditAllEDS.Checked);
		}

		#endregion

		#region Свойства

		/// <summary>
		/// Отображаемый элемент.
		/// </summary>
		private DocumentFile DisplayedFile
		{
			// Assumes the displayed object is a DocumentFile; any other type fails the cast.
			get { return (DocumentFile) DisplayedObject; }
		}

		/// <summary>
		/// Используемый режим загрузки.
		/// </summary>
		protected override string LoadMode
		{
			get { return "EDS"; }
		}

		/// <summary>
		/// Список, для которого подготавливается оглавление
		/// </summary>
		protected override Control ListDataControl
		{
			get { return panelTop; }
		}
		/// <summary>
		/// Имя списка, используемое при подборе прав мнд списком
		/// </summary>
		protected override string ListName
		{
			get
			{
				return "ESIGNS";
			}
		}

		/// <summary>
		/// Надпись, заменяющая таблицу, если элементов в ней нет.
		/// </summary>
		protected override string NoElementsText
		{
			get
			{
				return LblNoFileEDS;
			}
			set
			{
				base.NoElementsText = value;
			}
		}

		/// <summary>
		/// Адаптер экспорта активного списка.
		/// </summary>
		IExportableListAdapter IExportableListOwner.ExportableListAdapter
		{
			get
			{
				// Exports the grid that the context menu last targeted; before the first popup
				// this is the external grid.
				if (!ContextEds)
				{
					return externalGridEDS.GetExportableAdapter();
				}
				return gridEDS.GetExportableAdapter();
			}
		}

		#endregion

		#region Методы для работы с SmartForm

		/// <summary>
		/// Иницилизиализация баров
		/// </summary>
		/// <param name="manager">Менеджер баров</param>
		public override void InitializeBars(IBarManagerSafe manager)
		{
			base.InitializeBars(manager);

			// Items are looked up under this control's PetitionerID, so the base InitializeBars
			// must run first to set up Manager.
			ContextView = Manager.GetBarItem(PetitionerID, ViewContext);
			ContextView.ItemClick += ContextView_ItemClick;

			ContextFileOpen = Manager.GetBarItem(PetitionerID, FileOpenContext);
			ContextFileOpen.ItemClick += ContextFileOpen_ItemClick;

			PopupMenuEDS = Manager.GetBarPopupMenu(PetitionerID, EDSPopupMenu);
			// One popup menu serves both grids; BeforePopup decides which grid it applies to.
			Manager.SetBarPopupMenu(gridEDS, PopupMenuEDS);
			Manager.SetBarPopupMenu(externalGridEDS, PopupMenuEDS);
            PopupMenuEDS.BeforePopup += PopupMenuEDS_BeforePopup;
		}

		private void btnPrint_Click(object sender, EventArgs e)
		{
            PrintSignatures();
		}

		private void PopupMenuEDS_BeforePopup(object sender, CancelEventArgs e)
		{
			// Hit-tests gridEDS first. If the cursor is over no part of it, the test is repeated
			// on externalGridEDS and ContextEds is set to false.
			Point p = gridEDS.PointToClient(Cursor.Position);
			GridHitInfo hi = gridEDS.Grid.CalcHitInfo(p);
			ContextEds = true;
			ObjectListGridView grid = gridEDS;
			if (hi.HitTest == GridHitTest.None)
			{
				p = externalGridEDS.PointToClient(Cursor.Position);
				hi = externalGridEDS.Grid.CalcHitInfo(p);
				ContextEds = false;
				grid = externalGridEDS;
			}
			// The menu opens only over a row, a row cell or the empty-row area; any other spot
			// cancels it.
			if (!hi.InRow && !hi.InRowCell && hi.HitTest != GridHitTest.EmptyRow) e.Cancel = true;
            if (!e.Cancel)
            {
                // View and Open are enabled only when exactly one row is selected in the grid
                // under the cursor.
                var state = grid.SelectedCount == 1;
                ContextView.Enabled = state;
                ContextFileOpen.Enabled = state;
            }
		}

        private void PrintSignatures()
        { 
            // A user without view rights gets an error and no report.
            IFileSource file = CommonUtils.Cast<IFileSource>(DisplayedObject);

            if (!file.CheckViewFileRights())
            {
                ResourceMessageBox.ShowError(this, "errFileOpenViewRights");
                return;
            }
            
            IBusinessObject tempFileObject = CommonUtils.Cast<IBusinessObject>(DisplayedObject);
            // Сохраняем текстовый файл для последующего включения в отчет
            string tempFileName = string.Empty;
            string extension = tempFileObject.Attributes.GetString("Extension");
            // Only txt, doc, docx and rtf files are saved to a temporary copy for the report. For
            // other extensions tempFileName stays empty.
            if (string.Equals(extension,"txt",StringComparison.OrdinalIgnoreCase) || 
                string.Equals(extension, "doc", StringComparison.OrdinalIgnoreCase) || 
                string.Equals(extension, "docx", StringComparison.OrdinalIgnoreCase)|| 
                string.Equals(extension, "rtf", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    tempFileName = file.SaveAsTempFile();
                }
                catch (DocumentFileException ex)
                {
                    // Maps the failure reason to a message: no view rights, file not found on the
                    // document server (with the file's full name), or a general open error.
                    // Printing then stops.
                    switch (ex.ReasonCode)
                    {
                        case DocumentFileException.ErrorReason.NoViewRights:
                            ResourceMessageBox.ShowError(this, "errFileOpenViewRights");
                            break;
                        case DocumentFileException.ErrorReason.DocServer:
                            ResourceMessageBox.ShowErrorFormat(this, "errDocServerFileNotFound",
                                file.FullName);
                            break;
                        default:
                            ResourceMessageBox.ShowError(this, "errFileOpenError");
                            break;
                    }
                    log.Error("Метод ContextPrint_ItemClick", ex);
                    return;
                }
                catch (Exception exc)
                {
                    ResourceMessageBox.ShowError(this, "errFileOpenError");
                    log.Error("Метод ContextPrint_ItemClick", exc);
                    return;
                }
            }

            // Подготовка, создание и вывод отчета
            IList<IDataRow> rows;
            IList<IDataRow> xmlRows;
            // Collects print rows from each grid's displayed list. The checkbox decides whether
            // all versions or only the latest are included, and the last argument marks the
            // external list.
            rows = EDSHelper.GetFileSignaturesForPrint(gridEDS.DisplayedList, file, checkEditAllEDS.Checked, false);
            xmlRows = EDSHelper.GetFileSignaturesForPrint(externalGridEDS.DisplayedList, file, checkEditAllEDS.Checked, isExternal:true);
            var isTempFile = false;
            try
            {
                // The report receives the document ID and name from the file's attributes, the
                // temporary file name, and an out flag saying whether that file may be deleted.
                EDSSignInfo.PrintEdsFastReport(rows, xmlRows,
                                               tempFileObject.Attributes.GetLong("DocumentID"),
                                               tempFileObject.Attributes.GetString("DocName"),
                                               tempFileName, 
                                               tempFileObject, this,
                                               out isTempFile);
            }
            finally
            {
                // The temporary file is deleted only when the report set isTempFile and the file
                // still exists.
                if (!string.IsNullOrEmpty(tempFileName))
                {
                    // Удаить файл, если он времморный.
                    if (isTempFile && File.Exists(tempFileName))
                        File.Delete(tempFileName);
                }
            }   
        }
		private void ContextView_ItemClick(object sender, ItemClickEventArgs e)
		{
	        // Takes the focused row of whichever grid the menu was opened over and passes
	        // ContextEds so the window knows which kind of signature it shows.
	        DataRow row = (ContextEds) ? gridEDS.Grid.GetDataRow(gridEDS.Grid.FocusedRowHandle) : externalGridEDS.Grid.GetDataRow(externalGridEDS.Grid.FocusedRowHandle);
			BaseView.WindowManager.OpenOperInfo(row, ContextEds);
		}

		private void ContextFileOpen_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
                // Opens the displayed file in the context of its owning document, resolved through
                // the DocumentID reference. Errors are logged, not shown.
                var doc = CommonUtils.Cast<Document>(DisplayedFile.GetReference("DocumentID"));
                BaseView.WindowManager.OpenFiles(this, new List<IFileSource> {DisplayedFile}, doc);
			}
			catch(Exception ex)
			{
				log.Error("Ошибка при попытке отркыть файл документа", ex);
			}
		}

		/// <summary>
		/// Обновление состояния компонентов.
		/// </summary>
		protected override void UpdateBarItemsStatusUnsafe()
		{
        }
		public override void MakeConfigNode(string ParentObjectType, string ParentID)
		{
			// Builds a per-object grid settings key; for example, type "Document", list "ESIGNS"
			// and ID "42" give "Document_ESIGNS_42".
			gridEDS.ConfigurationNode = ParentObjectType + '_' + ListName + '_' + ParentID;
		}

        #endregion

        #region Инициализация компонентов

		/// <summary>
		/// Designer layout: panelTop (gridEDS with its label) fills the tab, and the hidden
		/// splitter holds panelBottom (the external grid) in its lower panel. The footer holds the
		/// checkbox and print button. SetChildIndex puts the footer and splitter at the front of
		/// the z-order so they dock before panelTop fills the remaining space.
		/// </summary>
		private void InitializeComponent()
        {
			this.gridEDS = new TalbeVia.SmartControls.EDSGrid();
			this.panelTop = new DevExpress.XtraEditors.PanelControl();
			this.externalGridEDS = new TalbeVia.SmartControls.ExternalEDSGrid();
			this.panelBottom = new DevExpress.XtraEditors.PanelControl();
			this.panelFotter = new DevExpress.XtraEditors.PanelControl();
			this.btnPrint = new DevExpress.XtraEditors.SimpleButton();
			this.checkEditAllEDS = new DevExpress.XtraEditors.CheckEdit();
			this.splitterControl = new DevExpress.XtraEditors.SplitContainerControl();
			this.lblEDS = new System.Windows.Forms.Label();
			this.lblExtEDS = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.panelTop)).BeginInit();
			this.panelTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelBottom)).BeginInit();
			this.panelBottom.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitterControl)).BeginInit();
			this.splitterControl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelFotter)).BeginInit();
			this.panelFotter.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.checkEditAllEDS.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lblEDS
			// 
			this.lblEDS.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblEDS.Location = new System.Drawing.Point(6, 14);
			this.lblEDS.Name = "lblEDS";
			this.lblEDS.Padding = new System.Windows.Forms.Padding(7);
			this.lblEDS.Size = new System.Drawing.Size(120, 30);
			this.lblEDS.TabIndex = 32;
			this.lblEDS.Text = "lblEDS";
			this.lblEDS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblEDS.Visible = false;
			// 
			// lblExtEDS
			// 
			this.lblExtEDS.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblExtEDS.Location = new System.Drawing.Point(6, 14);
			this.lblExtEDS.Name = "lblExtEDS";
			this.lblExtEDS.Padding = new System.Windows.Forms.Padding(7);
			this.lblExtEDS.Size = new System.Drawing.Size(120, 30);
			this.lblExtEDS.TabIndex = 32;
			this.lblExtEDS.Text = "lblExtEDS";
			this.lblExtEDS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// splitterControl
			// 
			this.splitterControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitterControl.Horizontal = false;
			this.splitterControl.Location = new System.Drawing.Point(0, 0);
			this.splitterControl.Name = "splitterControl";
			// 
			// splitterControl.Panel1
			// 
			this.splitterControl.Panel1.Text = "Panel1";
			// 
			// splitterControl.Panel2
			// 
			this.splitterControl.Panel2.Controls.Add(this.panelBottom);
			this.splitterControl.Panel2.Text = "Panel2";
			this.splitterControl.Size = new System.Drawing.Size(496, 392);
			this.splitterControl.SplitterPosition = 216;
			this.splitterControl.TabIndex = 2;
			this.splitterControl.Text = "splitterControl";
			this.splitterControl.Visible = false;
			// 
			// gridEDS
			// 
			this.gridEDS.AllowFiltering = false;
			this.gridEDS.AllowGrouping = false;
			this.gridEDS.AllowMultipleSelection = false;
			this.gridEDS.AllowSorting = true;
			this.gridEDS.BlankView = null;
			this.gridEDS.ConfigurationNode = null;
			this.gridEDS.CurrentLoadModeName = "DefaultAttributesClient";
			this.gridEDS.CurrentSchemaName = null;
			this.gridEDS.DelaySelection = true;
			this.gridEDS.DisabledGroupBox = true;
			this.gridEDS.DisplayedObject = null;
			this.gridEDS.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridEDS.Editable = false;
			this.gridEDS.ExtensionColumn = "Extension";
			this.gridEDS.FileMode = false;
			this.gridEDS.HasBlank = false;
			this.gridEDS.LatestOnly = false;
			this.gridEDS.Location = new System.Drawing.Point(2, 2);
			this.gridEDS.Name = "gridEDS";
			this.gridEDS.NameColumn = "Name";
			this.gridEDS.ObjectType = null;
			this.gridEDS.RowFilter = "";
			this.gridEDS.ShowFile = false;
			this.gridEDS.ShowVersion = false;
			this.gridEDS.Size = new System.Drawing.Size(380, 412);
			this.gridEDS.TabIndex = 0;
			this.gridEDS.UseFilterParameterPanel = false;
			// 
			// panelTop
			// 
			this.panelTop.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panelTop.Controls.Add(this.gridEDS);
			this.panelTop.Controls.Add(this.lblEDS);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(384, 416);
			this.panelTop.TabIndex = 1;
			// 
			// externalGridEDS
			// 
			this.externalGridEDS.AllowFiltering = false;
			this.externalGridEDS.AllowGrouping = false;
			this.externalGridEDS.AllowSorting = true;
			this.externalGridEDS.ConfigurationNode = null;
			this.externalGridEDS.DelaySelection = true;
			this.externalGridEDS.DisplayedObject = null;
			this.externalGridEDS.Dock = System.Windows.Forms.DockStyle.Fill;
			this.externalGridEDS.ExtensionColumn = "Extension";
			this.externalGridEDS.FileMode = false;
			this.externalGridEDS.Location = new System.Drawing.Point(0, 0);
			this.externalGridEDS.Name = "externalGridEDS";
			this.externalGridEDS.NameColumn = "Name";
			this.externalGridEDS.RowFilter = "";
			this.externalGridEDS.Size = new System.Drawing.Size(384, 416);
			this.externalGridEDS.TabIndex = 0;
			// 
			// panelBottom
			// 
			this.panelBottom.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panelBottom.Controls.Add(this.externalGridEDS);
			this.panelBottom.Controls.Add(this.lblExtEDS);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBottom.Location = new System.Drawing.Point(0, 0);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(384, 416);
			this.panelBottom.TabIndex = 2;
			// 
			// panelFotter
			// 
			this.panelFotter.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panelFotter.Controls.Add(this.checkEditAllEDS);
			this.panelFotter.Controls.Add(this.btnPrint);
			this.panelFotter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelFotter.Location = new System.Drawing.Point(0, 376);
			this.panelFotter.Name = "panelFotter";
			this.panelFotter.Size = new System.Drawing.Size(384, 40);
			this.panelFotter.TabIndex = 3;
			// 
			// btnPrint
			// 
			this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPrint.Location = new System.Drawing.Point(242, 6);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(136, 23);
			this.btnPrint.TabIndex = 0;
			this.btnPrint.Text = "btnPrint";
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// checkEditAllEDS
			// 
			this.checkEditAllEDS.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.checkEditAllEDS.Location = new System.Drawing.Point(8, 8);
			this.checkEditAllEDS.Name = "checkEditAllEDS";
			this.checkEditAllEDS.Properties.Caption = "checkEditAllEDS";
			this.checkEditAllEDS.Size = new System.Drawing.Size(224, 19);
			this.checkEditAllEDS.TabIndex = 7;
			this.checkEditAllEDS.CheckedChanged += new System.EventHandler(this.checkEditAllEDS_CheckedChanged);
			// 
			// EDSFileTab
			// 
			this.Controls.Add(this.panelTop);
			this.Controls.Add(this.splitterControl);
			this.Controls.Add(this.panelFotter);
			this.Name = "EDSFileTab";
			this.Size = new System.Drawing.Size(384, 416);
			this.Controls.SetChildIndex(this.panelFotter, 0);
			this.Controls.SetChildIndex(this.splitterControl, 0);
			((System.ComponentModel.ISupportInitialize)(this.splitterControl)).EndInit();
			this.splitterControl.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelTop)).EndInit();
			this.panelTop.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelBottom)).EndInit();
			this.panelBottom.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelFotter)).EndInit();
			this.panelFotter.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.checkEditAllEDS.Properties)).EndInit();
			this.ResumeLayout(false);
		}
        #endregion
    }
    #endregion
}
