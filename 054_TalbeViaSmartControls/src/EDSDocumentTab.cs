/*
 * Shows the displayed document's signatures in one grid and, when there are any and security is
 * enabled, its versions' external signatures in a second grid under a splitter. DisplayData pulls
 * both lists from the document's object-list container, applies the "all versions" checkbox and
 * moves panels into the splitter. The sign button opens a signing dialog and, on success, drops
 * the cached signature list and reloads with a dedicated load mode. One popup menu serves both
 * grids: BeforePopup records which grid was hit in ContextEds, and the item handlers and the
 * export adapter read that flag to pick a grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.VisualControls;
using TalbeVia.GuiBase;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using TalbeVia.SecurityTypes;
using TalbeVia.Security.Client;
using TalbeVia.SmartControls.Extenders;
using TalbeVia.SmartControls.Interfaces;
using log4net;

namespace TalbeVia.SmartControls
{
	public sealed class EDSDocumentTab : DocumentView, IExportableListOwner
	{
		private static readonly log4net.ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	    /// <summary>
	    /// Identifiers of bar items and of the popup menu, looked up through PetitionerID in
	    /// InitializeBars.
	    /// </summary>
	    private const string EDSPopupMenu     = "popupMenuEDSDoc";
        private const string ViewContext      = "contextEDSView";
        private const string FileContext      = "contextEDSFile";
        private const string FileOpenContext  = "contextEDSFileOpen";
        private const string FilePropertiesContext = "contextFileProperties";

	    private PopupMenu PopupMenuEDS;

        private IBarItem ContextView;
        private IBarItem ContextFile;
        private IBarItem ContextFileOpen;
        private IBarItem ContextFileProperties;
	    /// <summary>
	    /// True when the last popup opened over gridEDS, false when it opened over externalGridEDS.
	    /// Set only in PopupMenuEDS_BeforePopup; it stays false until then, so the export adapter
	    /// starts on the external grid.
	    /// </summary>
	    private bool ContextEds;
        private readonly Utils.SmartFormExportListAdapter _smartFormExportListAdapter;

        private EDSGrid gridEDS;
        private PanelControl panelTop;
        private ExternalEDSGrid externalGridEDS;
        private PanelControl panelBottom;
        private PanelControl panelFotter;
        private CheckEdit checkEditAllEDS;
        private SimpleButton btnSignDocument;
        private SimpleButton btnPrint;
        private SplitContainerControl splitterControl;
        private Label lblEDS;
        private Label lblExtEDS;

		public EDSDocumentTab()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // These settings override the designer defaults from InitializeComponent, which leave
            // ShowFile, ShowVersion and HasBlank false and the schema null.
            gridEDS.ShowFile    = true;
            gridEDS.ShowVersion = true;
            gridEDS.HasBlank    = true;
            gridEDS.CurrentSchemaName = "OBJECTESIGN";
            HasBlank                  = true;
            BlankView                 = gridEDS;
            useReloadMode             = false;
            btnSignDocument.Enabled   = SecurityContext.Current.Enabled;
            // Restores the persisted "all versions" choice under the same section and key that
            // checkEditAllEDS_CheckedChanged writes.
            checkEditAllEDS.Checked   = ConfigurationHelper.UserConfig.GetConfigurationBool("EDSDocGrid", "EDSAllVersion", false);
            _smartFormExportListAdapter = new Utils.SmartFormExportListAdapter(FindForm(), this);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
			    // The grid field is cleared before base disposal; the export adapter is disposed
			    // here because this tab created it.
			    gridEDS = null;
				_smartFormExportListAdapter.Dispose();
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Chooses between the two LoadMode values. It is set to true only around the Reload call
        /// in btnSignDocument_Click.
        /// </summary>
        bool useReloadMode;

		/// <summary>
		/// Makes CheckDocumentSignature run only on the first DisplayData. btnSignDocument_Click
		/// resets it after a new signature, so the next display checks again.
		/// </summary>
		private bool _signaturesChecked = false;
		protected override void DisplayData()
		{
			Document doc = DisplayedObject as Document;
		    if (!_signaturesChecked) // Если первый раз показываем вкладку ЭЦП для документа
		    {
                _signaturesChecked = true;
                doc.CheckDocumentSignature(false);
            }
		    // The list names used here also serve as keys into the document's container;
		    // "DOCUMENTESIGNS" matches ListName.
		    IObjectListContainer containter = CommonUtils.Cast<IObjectListContainer>(DisplayedObject);
            gridEDS.DisplayedObject = containter["DOCUMENTESIGNS"];

		    gridEDS.LatestOnly         = !checkEditAllEDS.Checked;
		    externalGridEDS.LatestOnly = !checkEditAllEDS.Checked;

		    // The external grid is filled only when the list is non-empty and security is enabled.
		    // Otherwise the splitter stays hidden and panelTop stays docked directly in the tab.
		    IObjectList extEds = containter["VersionsExternalSignatures"];
		    if (extEds.Count > 0 && SecurityContext.Current.Enabled)
		    {
		        externalGridEDS.DisplayedObject = extEds;
		        // panelTop is moved from the tab into the splitter's top half; panelBottom with
		        // the external grid is already in the bottom half. Nothing shown moves it back.
		        Controls.Remove(panelTop);
		        splitterControl.Visible = true;
		        splitterControl.Panel1.Controls.Add(panelTop);
		        lblEDS.Visible = true;
		    }

		    // Printing needs at least one row in either grid; the print routine gathers rows from
		    // both lists.
		    btnPrint.Enabled = gridEDS.Count > 0 || externalGridEDS.Count > 0;
		    
		    
		    HasBlank = true;
			base.DisplayData();

            if (DataDisplayed) gridEDS.Focus();
		}

        /// <summary>
        /// "ReloadEDS" is returned only while btnSignDocument_Click reloads after signing; every
        /// other load uses "EDS".
        /// </summary>
        protected override string LoadMode
		{
			get
			{
			    if (useReloadMode) return "ReloadEDS";
                return "EDS";
			}
		}

		private void checkEditAllEDS_CheckedChanged(object sender, System.EventArgs e)
		{
			// The checkbox means "show all versions", so each grid's LatestOnly is its inverse.
			// The choice is saved at once, so the next tab opens with it.
			gridEDS.LatestOnly = !checkEditAllEDS.Checked;
			externalGridEDS.LatestOnly = !checkEditAllEDS.Checked;
			ConfigurationHelper.UserConfig.SetConfigurationBool("EDSDocGrid", "EDSAllVersion", checkEditAllEDS.Checked);
		}

		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			PrintSignatures();
		}

        private void PrintSignatures()
        {
            bool cancel;
		    IBusinessObject mainDocument = DisplayedDocument;
            // The last argument separates the lists: false for the document's own signatures, true
            // for external ones. The checkbox state is passed so the printout covers the same
            // versions the grids show.
            IList<IDataRow> eds =Utils.EDSHelper.GetDocumentSignaturesForPrint(DisplayedList, DisplayedDocument,
                checkEditAllEDS.Checked, false);
            IList<IDataRow> extEds = Utils.EDSHelper.GetDocumentSignaturesForPrint(externalGridEDS.DisplayedList,
                DisplayedDocument,
                checkEditAllEDS.Checked, true);
		    // Passes the document's ID and Name attributes along with both row lists. The cancel
		    // result is not used afterwards.
		    EDSSignInfo.PrintEdsFastReport(eds, extEds,
					  mainDocument.Attributes.GetLong("ID"),
					  mainDocument.Attributes["Name"].ToString(),
					  null,
                      mainDocument, this, out cancel);
        }

		private void btnSignDocument_Click(object sender, System.EventArgs e)
		{
            log.Info("btnSignDocument_Click");
            // The handler does nothing unless the displayed object is a Document.
            if (!(DisplayedObject is IBusinessObject) || !(DisplayedObject is Document))
                return;
		    // A document with Count 0 gets the "no files" message instead of the signing dialog.
		    if ((DisplayedObject as Document).Count == 0)
		    {
                ResourceMessageBox.Show(this, "strDocHasNoFiles");
		        return;
		    }
            
            if (BaseView.WindowManager.OpenDocSign(this, DisplayedObject as IBusinessObject, GuidHelper.ConvertToLong(Guid.Empty)) == DialogResult.OK) 
            {
                // After a successful signing, the grid is detached from the old list and the
                // signature check is re-armed. The old list is invalidated inside
                // BeginUpdate/EndUpdate so the reload fetches fresh signatures.
                IObjectList old = gridEDS.DisplayedList;
                gridEDS.DisplayedObject = null;
                _signaturesChecked = false;
                (DisplayedObject as IViewableObject).BeginUpdate();
                ObjectList.Invalidate(old);
                (DisplayedObject as IViewableObject).EndUpdate();

                // The flag is raised only for this Reload, so LoadMode returns "ReloadEDS" here
                // and "EDS" on every later load.
                useReloadMode = true;
                Reload();
                useReloadMode = false;
            } 
		}
        /// <summary>
        /// Every call looks up the bar items and popup again and adds event handlers. The same
        /// popup menu is attached to both grids, so BeforePopup must work out which grid was
        /// clicked.
        /// </summary>
        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);

            ContextView = Manager.GetBarItem(PetitionerID, ViewContext);
            ContextFile = Manager.GetBarItem(PetitionerID, FileContext);
            ContextFileOpen = Manager.GetBarItem(PetitionerID, FileOpenContext);
            ContextFileProperties = Manager.GetBarItem(PetitionerID, FilePropertiesContext);
            PopupMenuEDS = Manager.GetBarPopupMenu(PetitionerID, EDSPopupMenu);

            ContextView.ItemClick += ContextView_ItemClick;
            ContextFile.ItemClick += ContextFile_ItemClick;
            ContextFileOpen.ItemClick += ContextFileOpen_ItemClick;
            ContextFileProperties.ItemClick += ContextFileProperties_ItemClick;

            Manager.SetBarPopupMenu(externalGridEDS, PopupMenuEDS);
            Manager.SetBarPopupMenu(gridEDS, PopupMenuEDS);
            PopupMenuEDS.BeforePopup += PopupMenuEDS_BeforePopup;
        }

        void PopupMenuEDS_BeforePopup(object sender, CancelEventArgs e)
        {
            // gridEDS is hit-tested at the cursor first. If the point hits nothing there, the
            // external grid is tested instead, and ContextEds and grid are switched to it.
            Point p = gridEDS.PointToClient(Cursor.Position);
            GridHitInfo info = gridEDS.Grid.CalcHitInfo(p);
            ContextEds = true;
            var grid = (ObjectListGridView)gridEDS;

            if (info.HitTest == GridHitTest.None)
            {
                p = externalGridEDS.PointToClient(Cursor.Position);
                info = externalGridEDS.Grid.CalcHitInfo(p);
                ContextEds = false;
                grid = externalGridEDS;
            }
            // The menu opens only over a row, a row cell or the row indicator; clicks on empty
            // space or headers cancel it.
            if (!info.InRow && !info.InRowCell && info.HitTest != GridHitTest.RowIndicator)
            {
                e.Cancel = true;
            }

            if (!e.Cancel)
            {
                // All four items act on one focused row, so they are enabled only when exactly one
                // row is selected.
                bool oneSelected = grid.SelectedCount == 1;

                ContextView.Enabled = oneSelected;
                ContextFile.Enabled = oneSelected;
                ContextFileOpen.Enabled = oneSelected;
                ContextFileProperties.Enabled = oneSelected;
            }
        }

        void ContextFileProperties_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Reads the focused row of the grid the popup opened on. Its "Object" column holds the
            // version ID, which is looked up in the document's "VERSIONS" list and opened on the
            // general properties tab.
            DataRow rowCurr = ContextEds ? gridEDS.Grid.GetDataRow(gridEDS.Grid.FocusedRowHandle) : externalGridEDS.Grid.GetDataRow(externalGridEDS.Grid.FocusedRowHandle);
            Guid objectID = GuidHelper.GetGuid(rowCurr["Object"]);
            IBusinessObject def = (((ObjectListContainer)DisplayedDocument)["VERSIONS"])[objectID];

            BaseView.WindowManager.OpenPropertiesOnTab(def, "tabPageGeneral");
        }

        void ContextFileOpen_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
             DataRow rowCurr = ContextEds ? gridEDS.Grid.GetDataRow(gridEDS.Grid.FocusedRowHandle) : externalGridEDS.Grid.GetDataRow(externalGridEDS.Grid.FocusedRowHandle);
            Guid objectID = GuidHelper.GetGuid(rowCurr["Object"]);
            IBusinessObject version = (((ObjectListContainer) DisplayedDocument)["VERSIONS"])[objectID];
            // A row whose ID has no match in "VERSIONS" is logged and reported, with no further
            // steps.
            if (version == null)
            {
                log.WarnFormat("ContextFileOpen_ItemClick. Версия для объекта {0} не была найдена.", objectID);
                ResourceMessageBox.ShowError(this, "errFileOpenError");
                return;
            }

            string errorFileName = string.Empty;
            string appFileName = string.Empty;

            IFileSource fileSource = CommonUtils.Cast<IFileSource>(version);
            // View rights are checked before HasContent is read, because reading content can also
            // fail with a rights error.
            if (!fileSource.CheckViewFileRights())
            {
                ResourceMessageBox.ShowError(this, "errFileOpenViewRights", fileSource.FullName);
                return;
            }

            // Errors are collected in two names and shown only at the end. errorFileName means no
            // content or an unexpected failure; appFileName means content existed but viewing
            // returned an error.
            bool hasContent = false;
            try
            {
                hasContent = fileSource.HasContent;
                if(!hasContent)
                    errorFileName = fileSource.FullName;
            }
            catch (DocumentFileException dex)
            {
                // The rights and document-server reasons show their own message and return at
                // once. Any other reason falls through to the "no content" message below.
                switch (dex.ReasonCode)
                {
                    case DocumentFileException.ErrorReason.NoViewRights:
                        ResourceMessageBox.ShowError(this, "errFileOpenViewRights");
                        log.ErrorFormat("Метод ContextFileOpen_ItemClick, Нет прав на просмотр файла:{0}", fileSource.FullName);
                        return;
                    case DocumentFileException.ErrorReason.DocServer:
                        log.ErrorFormat("Метод ContextFileOpen_ItemClick, Ошибка DocServer:{0}", fileSource.FullName);
                        ResourceMessageBox.ShowErrorFormat(this, "errDocServerFileNotFound",fileSource.FullName);
                        return;
                    default:
                        log.Error("Метод ContextPrint_ItemClick", dex);
                        errorFileName = fileSource.FullName;
					    break;
				}
			}
			catch (Exception ex)
			{
				log.Error("Метод ContextFileOpen_ItemClick", ex);
				errorFileName = fileSource.FullName;
			}
            // The file is viewed only when content was confirmed; the result's problems are shown,
            // and an Error result also marks a failed application launch.
            if (hasContent)
            {
                OperationResult processResult = fileSource.View(FindForm(),
                  BusinessObjects.BusinessLayerContextProvider.BusinessContext.Application.ProcessAdapterFactory);
                processResult.DisplayProblems(this);
                if (processResult.InfoType == MessageType.Error)
                {
                    appFileName = fileSource.FullName;
                }
            }
            if (!string.IsNullOrEmpty(errorFileName))
            {
                ResourceMessageBox.ShowErrorFormat(this, "errFileHasNoContent", errorFileName);
            }
            if (!string.IsNullOrEmpty(appFileName))
            {
                ResourceMessageBox.ShowErrorFormat(this, "errFailedLaunchApp", appFileName);
            }
        }

        /// <summary>
        /// Same lookup as ContextFileProperties_ItemClick, but it opens the properties window on
        /// its signature tab.
        /// </summary>
        void ContextFile_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DataRow rowCurr = ContextEds ? gridEDS.Grid.GetDataRow(gridEDS.Grid.FocusedRowHandle) : externalGridEDS.Grid.GetDataRow(externalGridEDS.Grid.FocusedRowHandle);
            Guid objectID = GuidHelper.GetGuid(rowCurr["Object"]);
            IBusinessObject def = (((ObjectListContainer)DisplayedDocument)["VERSIONS"])[objectID];

            BaseView.WindowManager.OpenPropertiesOnTab(def, "tabPageEDS");
        }

        void ContextView_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DataRow rowView = ContextEds ? gridEDS.Grid.GetDataRow(gridEDS.Grid.FocusedRowHandle) : externalGridEDS.Grid.GetDataRow(externalGridEDS.Grid.FocusedRowHandle);
            // ContextEds is passed along so the caller can tell whether the row comes from the
            // document's signatures or from the external grid.
            BaseView.WindowManager.OpenOperInfo(rowView, ContextEds);
        }

        protected override void UpdateBarItemsStatusUnsafe()
        {
        }

        public override void MakeConfigNode(string ParentObjectType, string ParentID)
        {
            // For ParentObjectType "Document" and ParentID "42", the node becomes
            // "Document_DOCUMENTESIGNS_42"; only gridEDS gets a configuration node.
            gridEDS.ConfigurationNode = ParentObjectType + '_' + ListName + '_' + ParentID;
        }

        IExportableListAdapter IExportableListOwner.ExportableListAdapter
        {
            get
            {
                // Export follows the grid where the popup last opened.
                if (ContextEds)
                {
                    return gridEDS.GetExportableAdapter();
                }
                else
                {
                    return externalGridEDS.GetExportableAdapter();
                }
            }
        }

        protected override Control ListDataControl
        {
            // panelTop holds gridEDS and its label; DisplayData may move it into the splitter's
            // top half.
            get { return panelTop; }
        }

        protected override string ListName
        {
            get 
            { 
                return "DOCUMENTESIGNS"; 
            }
        }

        /// <summary>
        /// Designer layout: the splitter starts hidden with panelBottom in its second panel,
        /// panelTop fills the tab, and the footer holding both buttons and the checkbox docks at
        /// the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            gridEDS = new EDSGrid();
            panelTop = new PanelControl();
            externalGridEDS = new ExternalEDSGrid();
            panelBottom = new PanelControl();
            panelFotter = new PanelControl();
            checkEditAllEDS = new CheckEdit();
            btnSignDocument = new SimpleButton();
            btnPrint = new SimpleButton();
            splitterControl = new SplitContainerControl();
            lblEDS = new Label();
            lblExtEDS = new Label();
            ((ISupportInitialize)panelTop).BeginInit();
            panelTop.SuspendLayout();
            ((ISupportInitialize)panelBottom).BeginInit();
            panelBottom.SuspendLayout();
            ((ISupportInitialize)splitterControl).BeginInit();
            splitterControl.SuspendLayout();
            ((ISupportInitialize)panelFotter).BeginInit();
            panelFotter.SuspendLayout();
            ((ISupportInitialize)checkEditAllEDS.Properties).BeginInit();
            SuspendLayout();
            //
            // lblEDS
            //
            lblEDS.Dock = DockStyle.Top;
            lblEDS.Location = new Point(6, 14);
            lblEDS.Name = "lblEDS";
            lblEDS.Padding = new Padding(7);
            lblEDS.Size = new Size(120, 30);
            lblEDS.TabIndex = 32;
            lblEDS.Text = "lblEDS";
            lblEDS.TextAlign = ContentAlignment.MiddleLeft;
            lblEDS.Visible = false;
            //
            // lblExtEDS
            //
            lblExtEDS.Dock = DockStyle.Top;
            lblExtEDS.Location = new Point(6, 14);
            lblExtEDS.Name = "lblExtEDS";
            lblExtEDS.Padding = new Padding(7);
            lblExtEDS.Size = new Size(120, 30);
            lblExtEDS.TabIndex = 32;
            lblExtEDS.Text = "lblExtEDS";
            lblExtEDS.TextAlign = ContentAlignment.MiddleLeft;
            //
            // splitterControl
            //
            splitterControl.Dock = DockStyle.Fill;
            splitterControl.Horizontal = false;
            splitterControl.Location = new Point(0, 0);
            splitterControl.Name = "splitterControl";
            splitterControl.Panel1.Text = "Panel1";
            splitterControl.Panel2.Controls.Add(panelBottom);
            splitterControl.Panel2.Text = "Panel2";
            splitterControl.Size = new Size(496, 392);
            splitterControl.SplitterPosition = 216;
            splitterControl.TabIndex = 2;
            splitterControl.Text = "splitterControl";
            splitterControl.Visible = false;
            //
            // gridEDS
            //
            gridEDS.AllowFiltering = false;
            gridEDS.AllowGrouping = false;
            gridEDS.AllowMultipleSelection = false;
            gridEDS.AllowSorting = true;
            gridEDS.BlankView = null;
            gridEDS.ConfigurationNode = null;
            gridEDS.CurrentLoadModeName = "DefaultAttributesClient";
            gridEDS.CurrentSchemaName = null;
            gridEDS.DelaySelection = true;
            gridEDS.DisabledGroupBox = true;
            gridEDS.DisplayedObject = null;
            gridEDS.Dock = DockStyle.Fill;
            gridEDS.Editable = false;
            gridEDS.ExtensionColumn = "Extension";
            gridEDS.FileMode = false;
            gridEDS.HasBlank = false;
            gridEDS.LatestOnly = false;
            gridEDS.Location = new Point(0, 0);
            gridEDS.Name = "gridEDS";
            gridEDS.NameColumn = "Name";
            gridEDS.ObjectType = null;
            gridEDS.RowFilter = "";
            gridEDS.ShowFile = false;
            gridEDS.ShowVersion = false;
            gridEDS.Size = new Size(384, 376);
            gridEDS.TabIndex = 0;
            gridEDS.UseFilterParameterPanel = false;
            //
            // panelTop
            //
            panelTop.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelTop.Controls.Add(gridEDS);
            panelTop.Controls.Add(lblEDS);
            panelTop.Dock = DockStyle.Fill;
            panelTop.Location = new Point(0, 0);
            panelTop.Name = "panelTop";
            panelTop.Size = new Size(384, 376);
            panelTop.TabIndex = 1;
            //
            // externalGridEDS
            //
            externalGridEDS.AllowFiltering = false;
            externalGridEDS.AllowGrouping = false;
            externalGridEDS.AllowSorting = true;
            externalGridEDS.ConfigurationNode = null;
            externalGridEDS.DelaySelection = true;
            externalGridEDS.DisplayedObject = null;
            externalGridEDS.Dock = DockStyle.Fill;
            externalGridEDS.ExtensionColumn = "Extension";
            externalGridEDS.FileMode = false;
            externalGridEDS.Location = new Point(0, 0);
            externalGridEDS.Name = "externalGridEDS";
            externalGridEDS.NameColumn = "Name";
            externalGridEDS.RowFilter = "";
            externalGridEDS.Size = new Size(384, 416);
            externalGridEDS.TabIndex = 0;
            //
            // panelBottom
            //
            panelBottom.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelBottom.Controls.Add(externalGridEDS);
            panelBottom.Controls.Add(lblExtEDS);
            panelBottom.Dock = DockStyle.Fill;
            panelBottom.Location = new Point(0, 0);
            panelBottom.Name = "panelBottom";
            panelBottom.Size = new Size(384, 416);
            panelBottom.TabIndex = 2;
            //
            // panelFotter
            //
            panelFotter.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelFotter.Controls.Add(btnSignDocument);
            panelFotter.Controls.Add(btnPrint);
            panelFotter.Controls.Add(checkEditAllEDS);
            panelFotter.Dock = DockStyle.Bottom;
            panelFotter.Location = new Point(0, 376);
            panelFotter.Name = "panelFotter";
            panelFotter.Size = new Size(384, 40);
            panelFotter.TabIndex = 3;
            //
            // checkEditAllEDS
            //
            checkEditAllEDS.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            checkEditAllEDS.Location = new Point(6, 10);
            checkEditAllEDS.Name = "checkEditAllEDS";
            checkEditAllEDS.Properties.Caption = "checkEditAllEDS";
            checkEditAllEDS.Size = new Size(230, 19);
            checkEditAllEDS.TabIndex = 7;
            checkEditAllEDS.CheckedChanged += checkEditAllEDS_CheckedChanged;
            //
            // btnPrint
            //
            btnPrint.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnPrint.Location = new Point(100, 6);
            btnPrint.Name = "btnPrint";
            btnPrint.Size = new Size(136, 23);
            btnPrint.TabIndex = 0;
            btnPrint.Text = "btnPrint";
            btnPrint.Click += btnPrint_Click;
            //
            // btnSignDocument
            //
            btnSignDocument.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnSignDocument.Location = new Point(242, 6);
            btnSignDocument.Name = "btnSignDocument";
            btnSignDocument.Size = new Size(136, 23);
            btnSignDocument.TabIndex = 0;
            btnSignDocument.Text = "btnSignDocument";
            btnSignDocument.Click += btnSignDocument_Click;
            //
            // EDSDocumentTab
            //
            Controls.Add(panelTop);
            Controls.Add(splitterControl);
            Controls.Add(panelFotter);
            Name = "EDSDocumentTab";
            Size = new Size(384, 416);
            Controls.SetChildIndex(panelFotter, 0);
            Controls.SetChildIndex(splitterControl, 0);
            ((ISupportInitialize)splitterControl).EndInit();
            splitterControl.ResumeLayout(false);
            ((ISupportInitialize)panelTop).EndInit();
            panelTop.ResumeLayout(false);
            ((ISupportInitialize)panelBottom).EndInit();
            panelBottom.ResumeLayout(false);
            ((ISupportInitialize)panelFotter).EndInit();
            panelFotter.ResumeLayout(false);
            ((ISupportInitialize)checkEditAllEDS.Properties).EndInit();
            ResumeLayout(false);
        }
	}
}
