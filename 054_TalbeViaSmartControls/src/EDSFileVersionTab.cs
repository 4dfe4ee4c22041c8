/*
 * Shows the electronic signatures of a file version in two grids: the upper one lists the
 * version's own signatures and the lower one lists external signatures. The lower grid appears in
 * a split layout only when external signatures exist and the security context is enabled. Connect
 * loads the version in "EDS" mode, and DisplayData then checks the version signature once and
 * binds both lists. One popup menu serves both grids; its BeforePopup handler records in
 * ContextEds which grid was clicked, and the view, file-open and export paths read that flag. The
 * print button sends both lists, plus a temporary copy of the file for text and word-processor
 * formats, to a report.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Security.Client;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Utils;
using System.Reflection;
using System.IO;
using log4net;

namespace TalbeVia.SmartControls
{
    public class EDSFileVersionTab : DocumentView, IExportableListOwner
    {
        /// <summary>
        /// One logger for the type, used by the print and file-open error paths.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string EDSPopupMenu = "popupMenuEDSFile";
        private const string ViewContext = "contextEDSView";
        private const string FileOpenContext = "contextEDSFileOpen";
        private PopupMenu PopupMenuEDS;
        private IBarItem ContextView;
        private IBarItem ContextFileOpen;
        /// <summary>
        /// True when the last popup opened over the upper grid and false when it fell through to
        /// the external grid; it starts as false before any popup has been shown.
        /// </summary>
        private bool ContextEds;
        private readonly SmartFormExportListAdapter _smartFormExportListAdapter;

        /// <summary>
        /// Makes the version signature check run once per tab instance, on the first DisplayData.
        /// </summary>
        private bool _signaturesChecked;

        #region Заголовок таблицы
        private global::TalbeVia.SmartControls.EDSGrid gridEDS;
        private DevExpress.XtraEditors.PanelControl panelTop;
        #endregion

        private TalbeVia.SmartControls.ExternalEDSGrid externalGridEDS;
        private DevExpress.XtraEditors.PanelControl panelBottom;
        private DevExpress.XtraEditors.PanelControl panelFotter;
        private DevExpress.XtraEditors.SimpleButton btnPrint;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private DevExpress.XtraEditors.SplitContainerControl splitterControl;
        private Label lblEDS;
        private Label lblExtEDS;
        #region Basic table handling

        protected override Control ListDataControl
        {
            get { return panelTop; }
        }
        protected override string ListName
        {
            get { return "ESIGNS"; }
        }

        /// <summary>
        /// The getter returns the fixed resource key no matter what was set; DisplayData looks that
        /// key up in the FormsGroup resources for the empty-grid stub.
        /// </summary>
        protected override string NoElementsText
        {
            get
            {
                return "lblNoFileVersionEDS";
            }
            set
            {
                base.NoElementsText = value;
            }
        }

        /// <summary>
        /// The upper grid hides its file and version columns and shows a blank stub, while the
        /// external grid shows the file column.
        /// </summary>
        public EDSFileVersionTab()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            gridEDS.ShowFile = false;
            gridEDS.ShowVersion = false;
            gridEDS.HasBlank = true;
            gridEDS.CurrentSchemaName = "OBJECTESIGN";
            externalGridEDS.ShowFile = true;
            externalGridEDS.ShowVersion = false;

            HasBlank = true;
            BlankView = gridEDS;

            _smartFormExportListAdapter = new SmartFormExportListAdapter(FindForm(), this);
        }

        /// <summary>
        /// The export adapter is disposed together with the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                _smartFormExportListAdapter.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The signature data is loaded in "EDS" mode before the base connect receives the object.
        /// </summary>
        protected override void Connect(IDocumentViewDocument displayedObject)
        {
            FileVersion ob = CommonUtils.Cast<FileVersion>(displayedObject);
            ob.Load("EDS");
            base.Connect(displayedObject);
        }

        protected override void DisplayData()
        {

            FileVersion ob = CommonUtils.Cast<FileVersion>(DisplayedObject);

            // The flag is set before the call, so a security error thrown by the check is shown
            // once and not repeated on later displays.
            if (!_signaturesChecked)
            {
                _signaturesChecked = true;
                try
                {
                    ob.CheckVersionSignature();
                }
                catch (TalbeVia.Security.Client.SecurityClientException ex)
                {
                    SecurityHelper.ShowError(ex, this, null);
                }
            }

            // Both lists come from the same container by name: "ESIGNS" (ListName) for the upper
            // grid and "EXTERNALSIGNATURES" for the lower one.
            IObjectListContainer objList = CommonUtils.Cast<IObjectListContainer>(DisplayedObject);
            var objList2 = objList[ListName];
            gridEDS.DisplayedObject = objList2;

            var objList3 = objList["EXTERNALSIGNATURES"];
            if (objList3.Count > 0 && SecurityContext.Current.Enabled)
            {
                externalGridEDS.DisplayedObject = objList3;

                // panelTop moves from the tab into Panel1 of the hidden splitter, whose Panel2
                // already holds the external grid; the splitter is then shown and the upper
                // caption made visible.
                Controls.Remove(panelTop);
                splitterControl.Visible = true;
                splitterControl.Panel1.Controls.Add(panelTop);
                lblEDS.Visible = true;
            }

            HasBlank = true;
            // The stub text is set before base.DisplayData so that an empty list shows the
            // resolved message.
            gridEDS.NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);
            base.DisplayData();
            if (DataDisplayed)
            {
                gridEDS.Focus();
            }
        }

        protected override string LoadMode
        {
            get { return "EDS"; }
        }

        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);
            ContextView = Manager.GetBarItem(PetitionerID, ViewContext);
            ContextView.ItemClick += new ItemClickEventHandler(ContextView_ItemClick);
            ContextFileOpen = Manager.GetBarItem(PetitionerID, FileOpenContext);
            ContextFileOpen.ItemClick += new ItemClickEventHandler(ContextFileOpen_ItemClick);
            PopupMenuEDS = Manager.GetBarPopupMenu(PetitionerID, EDSPopupMenu);
            PopupMenuEDS.BeforePopup += new System.ComponentModel.CancelEventHandler(PopupMenuEDS_BeforePopup);

            Manager.SetBarPopupMenu(gridEDS, PopupMenuEDS);
            Manager.SetBarPopupMenu(externalGridEDS, PopupMenuEDS);
        }

        /// <summary>
        /// Hit-tests the cursor against the upper grid first and, when nothing is hit there,
        /// against the external grid, so ContextEds names the grid under the cursor. The menu is
        /// cancelled unless the point is in a row, a row cell or the empty-row area. View and
        /// file-open are enabled only when exactly one row is selected in that grid; for example, a
        /// right-click on an external row with two rows selected opens the menu with both items
        /// disabled.
        /// </summary>
        void PopupMenuEDS_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            System.Drawing.Point pt = gridEDS.PointToClient(Cursor.Position);
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hit = gridEDS.Grid.CalcHitInfo(pt);
            ContextEds = true;

            ObjectListGridView _gridEDS = gridEDS;
            if (hit.HitTest == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.None)
            {
                pt = externalGridEDS.PointToClient(Cursor.Position);
                hit = externalGridEDS.Grid.CalcHitInfo(pt);
                ContextEds = false;

                _gridEDS = externalGridEDS;
            }

            if (!hit.InRow && !hit.InRowCell && hit.HitTest != DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.EmptyRow)
            {
                e.Cancel = true;
            }

            if (!e.Cancel)
            {
                bool allRightsOk = _gridEDS.SelectedCount == 1;

                ContextView.Enabled = allRightsOk;
                ContextFileOpen.Enabled = allRightsOk;
            }
        }

        private void PrintSignatures()
        {
            IFileSource fileSrc = CommonUtils.Cast<IFileSource>(DisplayedObject);
            // View rights are checked before any file is fetched; a refusal ends printing with a
            // message.
            if (!fileSrc.CheckViewFileRights())
            {
                ResourceMessageBox.ShowError(this, "errFileOpenViewRights");
                return;
            }

            IBusinessObject docVerOpened = CommonUtils.Cast<IBusinessObject>(DisplayedObject);
            string fileName = string.Empty;

            //открытый файл должен быть в одном из этих форматов
            string ext = docVerOpened.Attributes.GetString("Extension");
            // A temporary copy is made only for txt, doc, docx and rtf; for any other extension
            // fileName stays empty and the report gets no file.
            if (string.Equals(ext, "txt", StringComparison.OrdinalIgnoreCase)
                || string.Equals(ext, "doc", StringComparison.OrdinalIgnoreCase)
                || string.Equals(ext, "docx", StringComparison.OrdinalIgnoreCase)
                || string.Equals(ext, "rtf", StringComparison.OrdinalIgnoreCase))
            {

                try
                {
                    fileName = fileSrc.SaveAsTempFile();
                }
                catch (DocumentFileException ex)
                {
                    // The failure reason picks the message; after any failure the error is logged
                    // and nothing is printed.
                    switch (ex.ReasonCode)
                    {
                        case DocumentFileException.ErrorReason.NoViewRights:
                            ResourceMessageBox.ShowError(this, "errFileOpenViewRights");
                            break;
                        case DocumentFileException.ErrorReason.DocServer:
                            ResourceMessageBox.ShowErrorFormat(this, "errDocServerFileNotFound", fileSrc.FullName);
                            break;
                        default:
                            ResourceMessageBox.ShowError(this, "errFileOpenError");
                            break;
                    }
                    log.Error("Метод ContextPrint_ItemClick", ex);
                    return;
                }
                catch (Exception ex)
                {
                    ResourceMessageBox.ShowError(this, "errFileOpenError");
                    log.Error("Метод ContextPrint_ItemClick", ex);
                    return;
                }
            }

            // The last argument is false for the version's own signatures and true for the
            // external ones.
            IList<IDataRow> signatures = EDSHelper.GetSignaturesForPrint(gridEDS.DisplayedList, false, false);
            IList<IDataRow> externalSignatures = EDSHelper.GetSignaturesForPrint(externalGridEDS.DisplayedList, false, true);

            bool deleteFile = false;

            try
            {
                // The report sets deleteFile to say whether the temporary copy may be removed
                // afterwards.
                EDSSignInfo.PrintEdsFastReport(signatures, externalSignatures, docVerOpened.Attributes.GetLong("DocumentID"),
                    docVerOpened.Attributes.GetString("DocName"), fileName, docVerOpened, this, out deleteFile);
            }
            finally
            {
                // Deletion runs even if the report throws, but only for a copy that was actually
                // made, that the report allowed to be removed, and that still exists.
                if (!string.IsNullOrEmpty(fileName))
                {
                    if (deleteFile && File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
            }

        }

        void ContextView_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The focused row comes from the grid recorded by the last popup, and the same flag
            // tells OpenOperInfo which kind of signature it is.
            System.Data.DataRow persSign = ContextEds ?
                gridEDS.Grid.GetDataRow(gridEDS.Grid.FocusedRowHandle)
                : externalGridEDS.Grid.GetDataRow(externalGridEDS.Grid.FocusedRowHandle);
            BaseView.WindowManager.OpenOperInfo(persSign, ContextEds);
        }

        void ContextFileOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {

                // Opens the displayed version itself, together with the document reached through
                // the parent file's DocumentID reference.
                FileVersion fileSrc = CommonUtils.Cast<FileVersion>(DisplayedObject);
                IDocumentFile docFile = fileSrc.GetParentFile(GroupAttributes.DocumentLinks | GroupAttributes.Info);
                var doc = CommonUtils.Cast<Document>(docFile.GetReference("DocumentID"));

                BaseView.WindowManager.OpenFiles(this, new List<IFileSource> { fileSrc}, doc, null);
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no message.
                log.Error("Ошибка при попытке отркыть файл документа", ex);
            }
        }

        /// <summary>
        /// Left empty; the popup items are enabled in PopupMenuEDS_BeforePopup instead.
        /// </summary>
        protected override void UpdateBarItemsStatusUnsafe()
        {
        }
        #endregion

        private void btnPrint_Click(object sender, EventArgs e)
        {
            PrintSignatures();
        }

        /// <summary>
        /// Формирует конфигурационный узел для таблицы подписей
        /// </summary>
        public override void MakeConfigNode(string ParentObjectType, string ParentID)
        {
            // Only the upper grid gets a node; for example, type "DOC" and ID "15" give
            // "DOC_ESIGNS_15".
            gridEDS.ConfigurationNode = ParentObjectType + '_' + ListName + '_' + ParentID;
        }

        IExportableListAdapter IExportableListOwner.ExportableListAdapter
        {
            get
            {
                // Uses the grid from the last popup; because ContextEds starts as false, an export
                // before any popup takes the external grid.
                return ContextEds ? gridEDS.GetExportableAdapter() : externalGridEDS.GetExportableAdapter();
            }
        }
        #region Component Designer generated code
        /// <summary>
        /// Lays out panelTop holding the upper grid and its caption, a hidden vertical splitter
        /// whose Panel2 holds the external grid, and a footer with the print button docked to the
        /// bottom; the SetChildIndex calls set the docking order of these parts.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridEDS = new EDSGrid();
            this.panelTop = new DevExpress.XtraEditors.PanelControl();
            this.externalGridEDS = new TalbeVia.SmartControls.ExternalEDSGrid();
            this.panelBottom = new DevExpress.XtraEditors.PanelControl();
            this.panelFotter = new DevExpress.XtraEditors.PanelControl();
            this.btnPrint = new DevExpress.XtraEditors.SimpleButton();
            this.lblEDS = new System.Windows.Forms.Label();
            this.lblExtEDS = new System.Windows.Forms.Label();
            this.splitterControl = new DevExpress.XtraEditors.SplitContainerControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitterControl)).BeginInit();
            this.splitterControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelTop)).BeginInit();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelFotter)).BeginInit();
            this.panelFotter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelBottom)).BeginInit();
            this.panelBottom.SuspendLayout();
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
            this.splitterControl.Panel1.Text = "Panel1";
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
            this.gridEDS.AllowSorting = true;
            this.gridEDS.ConfigurationNode = null;
            this.gridEDS.DelaySelection = true;
            this.gridEDS.DisplayedObject = null;
            this.gridEDS.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridEDS.ExtensionColumn = "Extension";
            this.gridEDS.FileMode = false;
            this.gridEDS.Location = new System.Drawing.Point(0, 0);
            this.gridEDS.Name = "gridEDS";
            this.gridEDS.NameColumn = "Name";
            this.gridEDS.RowFilter = "";
            this.gridEDS.Size = new System.Drawing.Size(384, 416);
            this.gridEDS.TabIndex = 0;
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
            this.panelFotter.Controls.Add(this.btnPrint);
            this.panelFotter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelFotter.Location = new System.Drawing.Point(0, 376);
            this.panelFotter.Name = "panelFotter";
            this.panelFotter.Size = new System.Drawing.Size(384, 40);
            this.panelFotter.TabIndex = 3;
            // 
            // EDSDocumentTab
            // 
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.splitterControl);
            this.Controls.Add(this.panelFotter);
            this.Name = "EDSDocumentTab";
            this.Size = new System.Drawing.Size(384, 416);
            this.Controls.SetChildIndex(this.panelFotter, 0);
            this.Controls.SetChildIndex(this.splitterControl, 0);
            ((System.ComponentModel.ISupportInitialize)(this.splitterControl)).EndInit();
            this.splitterControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelTop)).EndInit();
            this.panelTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelFotter)).EndInit();
            this.panelFotter.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelBottom)).EndInit();
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
