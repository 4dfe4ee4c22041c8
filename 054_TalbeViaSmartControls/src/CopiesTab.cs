/*
 * Shows the copies of the displayed document in a grid on a document-card tab, and drives create,
 * edit, write-off, destroy and delete from toolbar buttons, a grid popup menu, row activation and
 * the Insert key. InitializeBars fetches the bar items that UpdateBarItemsStatusUnsafe enables and
 * disables, so it has to run before RefreshData or DisplayData touch the buttons. Each
 * state-changing action reloads the selected copy, stops if it was deleted, takes an object lock
 * and, for write-off, destroy and delete, checks a user right. It then opens a dialog or deletes
 * through the window manager or the object, unlocks where it locked, and calls RefreshData to
 * reload the DOCCOPIES list and rebind the grid.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Utils;
using TalbeVia.BusinessObjects.Base;

namespace TalbeVia.SmartControls
{
	public sealed class CopiesTab : DocumentView, IExportableListOwner
	{
		/// <summary>
		/// Built in the constructor from FindForm() and this tab, and disposed in Dispose together
		/// with the designer components.
		/// </summary>
		private readonly SmartFormExportListAdapter _smartFormExportListAdapter;
		/// <summary>
		/// Names under which InitializeBars looks up bar items and the popup menu in the bar
		/// manager, keyed by PetitionerID; they must match the names the manager holds.
		/// </summary>
		private const string CreateCopyButton = "barButtonCopiesTabCreateCopy";
		private const string ModifyCopyButton = "barButtonCopiesTabModifyCopy";
		private const string DeleteCopyButton = "barButtonCopiesTabDeleteCopy";
		private const string PrintButton = "barButtonCopiesTabPrint";
		private const string MovingCopiesButton = "barButtonCopiesTabMoving";
		private const string WriteOffButton = "barButtonCopiesTabWriteOff";
		private const string DestroyCopyButton = "barButtonCopiesTabDestroy";
		private const string PropertiesButton = "barButtonCopiesTabProperties";
		private const string HistoryButton = "barButtonCopiesTabHistory";
        private const string RefreshButton = "barButtonCopiesTabRefresh";
		private const string CopiesPopupMenu = "popupMenuCopies";

		/// <summary>
		/// Null until InitializeBars assigns them; UpdateBarItemsStatusUnsafe dereferences the
		/// button fields without null checks.
		/// </summary>
		private IBar barCopies;
		private IBarItem ButtonCopiesTabCreateCopy;
		private IBarItem ButtonCopiesTabModifyCopy;
		private IBarItem ButtonCopiesTabDeleteCopy;
		private IBarItem ButtonCopiesTabPrint;
		private IBarItem ButtonCopiesTabMoving;
		private IBarItem ButtonCopiesTabWriteOff;
		private IBarItem ButtonCopiesTabDestroy;
		private IBarItem ButtonCopiesTabProperties;
		private IBarItem ButtonCopiesTabHistory;
	    private IBarItem ButtonCopiesTabRefresh;
	    private PopupMenu PopupMenuCopies;

		private System.Windows.Forms.Panel pnlHolder;
		private System.ComponentModel.Container components = null;
		private ObjectListGridView grid;
		private Label lblLoadText;

		// Property Name must correspond to value of Document.LoadMode
		protected override string ListName
		{
			// MakeConfigNode also uses this value to build the grid configuration node
			// "DOCUMENTCARD_DOCCOPIES".
			get { return "DOCCOPIES"; }
		}

		public override string MenuCategoryName
		{
			get { return "categoryCopies"; }
		}

		private DocumentCopy SelectedDocCopy
		{
			get 
            { 
                // Returns null when the grid is hidden or has no selection. Every access re-reads
                // the grid, so within one action each use sees the grid's current selection.
                if (grid.Visible && grid.SelectedObject != null)
				    return (DocumentCopy)grid.SelectedObject;

				return null;
			}
		}

        protected override string LoadMode
        {
            get
            {
                log.Debug("Свойство LoadMode, get");
                return "DOCCOPIES";
            }
        }

        protected override bool HasData
        {
            get
            {
                return true;
            }
        }

	    protected override string NoElementsText
	    {
	        // The getter returns a resource key, not display text. DisplayData resolves it in the
	        // "FormsGroup" resource group. A value passed to the setter goes to the base class,
	        // but this getter still returns the same key.
	        get { return "lblNoDocCopies"; }
	        set { base.NoElementsText = value; }
	    }

        public CopiesTab()
		{
            log.Debug("Конструктор CopiesTab");
			InitializeComponent();

            // The loading label covers the grid until DisplayData sees that the base class reports
            // the data as displayed.
            lblLoadText.Visible = true;
            lblLoadText.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblLoadingStub");
            lblLoadText.BringToFront();

            // Both the grid and the tab are marked as having a blank view, and the grid itself
            // serves as the tab's BlankView.
            grid.HasBlank = true;
			grid.CurrentSchemaName = "DOCUMENTCOPY";
			HasBlank = true;
			BlankView = grid;
			// Selection and focus changes both recompute which toolbar buttons are enabled.
			grid.SelectionChanged += new EventHandler(grid_SelectionChanged);
			grid.FocusChanged += new EventHandler(grid_FocusChanged);
			_smartFormExportListAdapter = new SmartFormExportListAdapter(FindForm(), this);
		}

		protected override void Dispose(bool disposing)
		{
			// Managed resources are released only on an explicit dispose. The finalizer path
			// (disposing false) skips them and goes straight to the base.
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

        protected override void DisplayData()
		{
            log.Debug("Метод DisplayData, вход");
            grid.BringToFront();

            if (null != DisplayedList)
            {
                // The second assignment replaces the first. The grid ends up bound to the
                // "DOCCOPIES" entry of the displayed document, which must be an
                // ObjectListContainer or the cast throws.
                grid.DisplayedObject = DisplayedList;
            
                // установка списка в качестве дочернего
			    grid.DisplayedObject = ((ObjectListContainer)DisplayedDocument)["DOCCOPIES"];
            }

		    HasBlank = true;
            grid.NoElementsStub.Dock = DockStyle.Fill;
            // The empty-list stub fills the grid area and shows the localized text for the
            // NoElementsText key.
            grid.NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);

		    base.DisplayData();

            // If the base did not display data, the loading label stays in front of the grid.
            if (DataDisplayed)
            {
                lblLoadText.Visible = false;
                lblLoadText.SendToBack();
                grid.Focus();
            }
            log.Debug("Метод DisplayData, выход");
        }
		
		public void RefreshData()
		{
			// Without a displayed document there is nothing to reload, and the button states are
			// left as they are.
			if (null == DisplayedDocument)
				return;

			DisplayedDocument.LoadGeneric(GroupAttributes.Required, "DOCCOPIES");

			// Clearing the binding first means the next assignment is a real change of value, even
			// when DisplayedList is the same reference as before the reload.
			grid.DisplayedObject = null;
			grid.DisplayedObject = DisplayedList;
 
			// Reloading can change or drop the selected row, so the button states are recomputed.
			UpdateBarItemsStatusUnsafe();
		}

		public override void MakeConfigNode(string ParentObjectType, string ParentID)
		{
            // The parameters are not used; the node depends only on ListName.
            grid.ConfigurationNode = "DOCUMENTCARD" + '_' + ListName;
		}

		protected override void UpdateBarItemsStatusUnsafe()
		{
			// Modify and Delete require exactly one selected row, so selecting two rows disables
			// both. Write-off needs a CREATED copy, Destroy needs any state except DESTROYED, and
			// Properties and History need any selected copy. Create, Print and Moving are not
			// changed here.
			bool isSelected = (grid.Grid.SelectedRowsCount == 1);

			ButtonCopiesTabModifyCopy.Enabled = isSelected;
			ButtonCopiesTabDeleteCopy.Enabled = isSelected;
			ButtonCopiesTabWriteOff.Enabled = SelectedDocCopy != null && SelectedDocCopy.DocCopyState == DocumentCopy.DocCopyStates.CREATED;
			ButtonCopiesTabDestroy.Enabled = SelectedDocCopy != null && SelectedDocCopy.DocCopyState != DocumentCopy.DocCopyStates.DESTROYED;
			ButtonCopiesTabProperties.Enabled = SelectedDocCopy != null;
			ButtonCopiesTabHistory.Enabled = SelectedDocCopy != null;
		}

		public override void FireBarNeeded()
		{
			FireBarNeeded(barCopies);
		}

		public override void FireBarNotNeeded()
		{
			FireBarNotNeeded(barCopies);
		}

		public override void InitializeBars(IBarManagerSafe manager)
		{
            base.InitializeBars(manager);

			barCopies = manager.GetBar(PetitionerID, "barCopiesToolbar");
			ButtonCopiesTabCreateCopy = manager.GetBarItem(PetitionerID, CreateCopyButton);
			ButtonCopiesTabModifyCopy = manager.GetBarItem(PetitionerID, ModifyCopyButton);
			ButtonCopiesTabDeleteCopy = manager.GetBarItem(PetitionerID, DeleteCopyButton);
			ButtonCopiesTabPrint = manager.GetBarItem(PetitionerID, PrintButton);
			// Print and Moving are disabled when the bars are set up and get no click handlers in
			// this class.
			ButtonCopiesTabPrint.Enabled = false;
			ButtonCopiesTabMoving = Manager.GetBarItem(PetitionerID, MovingCopiesButton);
			ButtonCopiesTabMoving.Enabled = false;
			ButtonCopiesTabWriteOff = manager.GetBarItem(PetitionerID, WriteOffButton);
			ButtonCopiesTabDestroy = manager.GetBarItem(PetitionerID, DestroyCopyButton);
			ButtonCopiesTabProperties = manager.GetBarItem(PetitionerID, PropertiesButton);
			ButtonCopiesTabHistory = manager.GetBarItem(PetitionerID, HistoryButton);
		    ButtonCopiesTabRefresh = manager.GetBarItem(PetitionerID, RefreshButton);

			ButtonCopiesTabCreateCopy.ItemClick += ButtonCopiesTabCreateCopy_ItemClick;
			ButtonCopiesTabModifyCopy.ItemClick += ButtonCopiesTabModifyCopy_ItemClick;
			ButtonCopiesTabDestroy.ItemClick += ButtonCopiesTabDestroy_ItemClick;
			ButtonCopiesTabDeleteCopy.ItemClick += ButtonCopiesTabDeleteCopy_ItemClick;
			ButtonCopiesTabWriteOff.ItemClick += ButtonCopiesTabWriteOff_ItemClick;
		    ButtonCopiesTabRefresh.ItemClick += ButtonCopiesTabRefresh_ItemClick;
            ButtonCopiesTabProperties.ItemClick += ButtonCopiesTabProperties_ItemClick;
            ButtonCopiesTabHistory.ItemClick += ButtonCopiesTabHistory_ItemClick;

		    // The popup menu is registered in ToDispose, attached to the grid, and filtered by
		    // cursor position in PopupMenu_BeforePopup.
		    PopupMenuCopies = manager.GetBarPopupMenu(PetitionerID, CopiesPopupMenu);
            ToDispose.Add(PopupMenuCopies);

            manager.SetBarPopupMenuToGrid(grid, PopupMenuCopies);
            PopupMenuCopies.BeforePopup += PopupMenu_BeforePopup;

		}

		private void ButtonCopiesTabCreateCopy_ItemClick(object sender, ItemClickEventArgs e)
		{
			CreateNewDocumentCopy();
		}

		private void ButtonCopiesTabModifyCopy_ItemClick(object sender, ItemClickEventArgs e)
		{
			ModifySelectedDocCopy();
		}

		/// <summary>
		/// Wired to grid.ItemActivate in InitializeComponent, so activating a row follows the same
		/// path as the Modify button.
		/// </summary>
		private void OnSheafsActivate(object sender, EventArgs e)
		{
			ModifySelectedDocCopy();
		}

		private void ButtonCopiesTabWriteOff_ItemClick(object sender, ItemClickEventArgs e)
		{
			WriteOffDocumentCopy();
		}

		private void ButtonCopiesTabDestroy_ItemClick(object sender, ItemClickEventArgs e)
		{
			DestroyDocumentCopy();
		}

		private void ButtonCopiesTabDeleteCopy_ItemClick(object sender, ItemClickEventArgs e)
		{
			DeleteDocumentCopy();
		}

		private void ButtonCopiesTabRefresh_ItemClick(object sender, ItemClickEventArgs e)
		{
			RefreshData();
		}

        private void ButtonCopiesTabProperties_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Properties and History are enabled only while SelectedDocCopy is non-null, so the
            // window manager receives a copy when they are clicked through the toolbar.
            BaseView.WindowManager.OpenProperties(SelectedDocCopy);
        }

        private void ButtonCopiesTabHistory_ItemClick(object sender, ItemClickEventArgs e)
        {
            BaseView.WindowManager.OpenPropertiesOnTab(SelectedDocCopy, "tabPageHistory");
        }

        public void PopupMenu_BeforePopup(object sender, CancelEventArgs e)
        {
            Point pt = grid.PointToClient(Cursor.Position);
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo info = grid.Grid.CalcHitInfo(pt);
            // The menu opens only over a row, a row cell or the VertLastRow hit area. A
            // right-click anywhere else in the grid, such as empty space below the rows, cancels
            // it.
            if (!info.InRow && 
                !info.InRowCell &&
                info.HitTest != DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.VertLastRow)
                e.Cancel = true;
        }

        private void CopiesTab_Load(object sender, EventArgs e)
        {
            // The key handler is attached to the parent form when the tab loads, and only if the
            // tab already has a parent form at that moment.
            if (ParentForm != null)
            {
                ParentForm.KeyDown += ParentForm_KeyDown;
            }
        }

        private void ParentForm_KeyDown(object sender, KeyEventArgs e)
        {
            // The form's KeyDown reaches every tab that subscribed, so hidden tabs ignore it.
            // Insert creates a copy only while the Create button is enabled.
            if (!Visible)
            {
                return;
            }

            if (e.KeyCode == Keys.Insert && ButtonCopiesTabCreateCopy.Enabled)
            {
                CreateNewDocumentCopy();
            }
        }

		private void grid_FocusChanged(object sender, EventArgs e)
		{
			UpdateBarItemsStatus();
		}

		private void grid_SelectionChanged(object sender, EventArgs e)
		{
			UpdateBarItemsStatus();
		}

		private void CreateNewDocumentCopy()
		{
            // Creation needs a modifiable parent list; otherwise an error is logged and no dialog
            // opens.
            IModifiableList parentList = DisplayedList as IModifiableList;
            if (parentList == null)
            {
                log.Error("Родительский список пуст");
                return;
            }

            DialogFormResult<DocumentCopy> result = BaseView.WindowManager.OpenDocCopyEditDialog(this, DisplayedDocument, DisplayedList as IModifiableList, null);
		    
            // Only an OK result reloads the list and selects the new copy returned in FormResult;
            // cancelling leaves the grid untouched.
            if (result.DialogResult == DialogResult.OK)
            {
                RefreshData();
                grid.TrySelectObjectRow(result.FormResult, true); 
            }
		}

		private void ModifySelectedDocCopy()
		{
			if (SelectedDocCopy != null)
			{
				// The copy is reloaded first so that the deletion and state checks use current
				// data rather than what the grid last showed.
				SelectedDocCopy.LoadGeneric();
				if (SelectedDocCopy.State == ObjectState.Deleted)
				{
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errUnableToModifyDeletedDocCopy");
					RefreshData();
					return;
				}
				
				SelectedDocCopy.LockObject();
				// If someone else holds the lock, nothing is unlocked here, because the lock is
				// not ours to release.
				if (!SelectedDocCopy.IsMyLock)
				{
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errUnableToLockDocCopy");
					RefreshData();
					return;
				}

				// The dialog depends on the copy's state: CREATED opens the edit dialog, WRITEDOFF
				// the write-off dialog and DESTROYED the destroy dialog. Any other state opens
				// nothing but still unlocks and refreshes.
				switch (SelectedDocCopy.DocCopyState)
				{
					case DocumentCopy.DocCopyStates.CREATED:
                        BaseView.WindowManager.OpenDocCopyEditDialog(this, DisplayedDocument, DisplayedList as IModifiableList, SelectedDocCopy);
					    break;
				    case DocumentCopy.DocCopyStates.WRITEDOFF:
                        BaseView.WindowManager.OpenDocCopyWriteOffDialog(this, DisplayedDocument, DisplayedList as IModifiableList, SelectedDocCopy);
					    break;
                    case DocumentCopy.DocCopyStates.DESTROYED:
                        BaseView.WindowManager.OpenDocCopyDestroyDialog(this, DisplayedDocument, SelectedDocCopy);
					    break;
				}

                SelectedDocCopy.UnlockObject();
				RefreshData();
			} // if
		}

		private void WriteOffDocumentCopy()
		{
			if (SelectedDocCopy != null)
			{
				SelectedDocCopy.LoadGeneric();
				if (SelectedDocCopy.State == ObjectState.Deleted)
				{
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errUnableToWriteOffDeletedDocCopy");
					RefreshData();
					return;
				}

				SelectedDocCopy.LockObject();
				if (!SelectedDocCopy.IsMyLock)
				{
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errUnableToLockDocCopy");
					RefreshData();
					return;
				}

				// This check runs after the lock is taken, so the early returns here and below
				// must release the lock themselves.
				if (SelectedDocCopy.DocCopyState == DocumentCopy.DocCopyStates.DESTROYED)
				{
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errCheckDocCopyStateForWritingOff");
					SelectedDocCopy.UnlockObject();
					return;
				}

				// The write-off right is checked against the current user; without it the copy is
				// unlocked and no dialog opens.
				bool bHasRight = ObjectManager.Instance.CurrentUser.HasMemberRight((int)Talbevia.Client.CommonTypes.Constants.DocCopyWriteOff);
				if (!bHasRight)
				{
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errCheckDocCopyRightForWritingOff");
					SelectedDocCopy.UnlockObject();
					return;
				}

                BaseView.WindowManager.OpenDocCopyWriteOffDialog(this, DisplayedDocument, DisplayedList as IModifiableList, SelectedDocCopy);
                SelectedDocCopy.UnlockObject();
				RefreshData();
			} // if
		}

        private void DestroyDocumentCopy()
        {
            if (SelectedDocCopy != null)
            {
                SelectedDocCopy.LoadGeneric();
                if (SelectedDocCopy.State == ObjectState.Deleted)
                {
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errUnableToDestroyDeletedDocCopy");
                    RefreshData();
                    return;
                }
				
                SelectedDocCopy.LockObject();
                if (!SelectedDocCopy.IsMyLock)
                {
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errUnableToLockDocCopy");
                    RefreshData();
                    return;
                }

				// There is no state check at this point; the Destroy button is disabled for copies
				// that are already DESTROYED.
				bool bHasRight = ObjectManager.Instance.CurrentUser.HasMemberRight((int)Talbevia.Client.CommonTypes.Constants.DocCopyDestroy);
				if (!bHasRight)
				{
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errCheckDocCopyRightForDestroy");
					SelectedDocCopy.UnlockObject();
					return;
				}

                BaseView.WindowManager.OpenDocCopyDestroyDialog(this, DisplayedDocument, SelectedDocCopy);
				SelectedDocCopy.UnlockObject();
				RefreshData();
			} // if
		}

		private void DeleteDocumentCopy()
		{
			if (SelectedDocCopy == null)
				return;

			// The right is checked before confirmation and before locking, so a refusal needs no
			// unlock.
			bool bHasRight = ObjectManager.Instance.CurrentUser.HasMemberRight((int)Talbevia.Client.CommonTypes.Constants.DocCopyDelete);
			if (!bHasRight)
			{
                ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errCheckDocCopyRightForDelete");
				RefreshData();
				return;
			}

			// The confirmation text is formatted with the copy's Number; answering No changes
			// nothing and skips the refresh.
			if (ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, "qstDeleteDocumentCopy", SelectedDocCopy.Number) == DialogResult.Yes)
			{
				SelectedDocCopy.LoadGeneric();
				// A copy deleted elsewhere since the grid was filled is dropped silently by the
				// refresh.
				if (SelectedDocCopy.State == ObjectState.Deleted)
				{
					RefreshData();
					return;
				}

				SelectedDocCopy.LockObject();
				if (!SelectedDocCopy.IsMyLock)
				{
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errUnableToLockDocCopy");
					RefreshData();
					return;
				}

				try
				{
                    IModifiableList parentList = DisplayedList as IModifiableList;
                    // If the displayed list is not modifiable, nothing is deleted, but the list is
                    // still refreshed.
                    if (parentList != null)
                    {
						
                        // A copy with an empty ParentID is top-level and can be deleted only when
                        // no row in the parent list's content has a ParentID equal to its ID. For
                        // example, with two rows whose ParentID is that copy's ID, it warns,
                        // unlocks and returns without refreshing. A copy with a non-empty ParentID
                        // is deleted directly.
                        if (SelectedDocCopy.ParentID == Guid.Empty)
						{

                            DataRow[] childRows = DataSetUtils.SelectEqual(IObjectListExtender._GetContent(parentList), "ParentID", SelectedDocCopy.ID);
							
							if (childRows.Length > 0)
							{
                                ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errCheckDocCopySheafsForDelete");
								SelectedDocCopy.UnlockObject();
								return;
							}
							SelectedDocCopy.DeleteObject();
						}
						else
						{
							SelectedDocCopy.DeleteObject();
						}
                    }
				}
				catch (DeleteLockedObjectException)
				{
                    ResourceMessageBox.ShowError(this, "errUnableToDeleteDocumentCopy");
				}
				RefreshData();
			}
		}

        IExportableListAdapter IExportableListOwner.ExportableListAdapter
        {
            get
            {
                // The export adapter is taken from the grid on every access.
                return grid.GetExportableAdapter();
            }
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlHolder = new System.Windows.Forms.Panel();
            this.lblLoadText = new System.Windows.Forms.Label();
			this.grid = new TalbeVia.SmartControls.ObjectListGridView();
			this.pnlHolder.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlHolder
			// 
            this.pnlHolder.Controls.Add(this.lblLoadText);
			this.pnlHolder.Controls.Add(this.grid);
			this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlHolder.Location = new System.Drawing.Point(0, 0);
			this.pnlHolder.Name = "pnlHolder";
			this.pnlHolder.Size = new System.Drawing.Size(540, 340);
			this.pnlHolder.TabIndex = 0;
			// 
			// lblLoadText
			// 
            this.lblLoadText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblLoadText.Location = new System.Drawing.Point(0, 0);
            this.lblLoadText.Name = "lblLoadText";
            this.lblLoadText.Size = new System.Drawing.Size(540, 340);
            this.lblLoadText.TabIndex = 1;
            this.lblLoadText.Text = "loadText";
		    this.lblLoadText.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// grid
			// 
			this.grid.AllowFiltering = true;
			this.grid.AllowGrouping = true;
			this.grid.AllowMultipleSelection = true;
			this.grid.AllowSorting = true;
			this.grid.BlankView = null;
			this.grid.ConfigurationNode = null;
			this.grid.CurrentLoadModeName = "DefaultAttributesClient";
			this.grid.CurrentSchemaName = null;
			this.grid.DelaySelection = true;
			this.grid.DisabledGroupBox = false;
			this.grid.DisplayedObject = null;
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.Editable = false;
			this.grid.ExtensionColumn = "Extension";
			this.grid.FileMode = false;
			this.grid.HasBlank = false;
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.Name = "grid";
			this.grid.NameColumn = "Name";
			this.grid.ObjectType = null;
			this.grid.RowFilter = "";
			this.grid.Size = new System.Drawing.Size(496, 196);
			this.grid.TabIndex = 0;
			this.grid.UseFilterParameterPanel = false;
			this.grid.ItemActivate += new EventHandler(OnSheafsActivate);
			// 
			// CopiesTab
			// 
			this.AutoScroll = true;
			this.AutoScrollMinSize = new System.Drawing.Size(540, 340);
			this.Controls.Add(this.pnlHolder);
			this.Name = "CopiesTab";
			this.Size = new System.Drawing.Size(540, 340);
			this.Load += new System.EventHandler(this.CopiesTab_Load);
			this.Controls.SetChildIndex(this.pnlHolder, 0);
			this.pnlHolder.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// One logger shared by all instances, named after the declaring type.
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
