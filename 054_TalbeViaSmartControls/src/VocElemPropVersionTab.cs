/*
 * Shows the versions of a vocabulary entry in a grid on a tab, with buttons and a context menu to
 * view a version, merge versions, open a version's history and reload the list. The host sets
 * DisplayedObject; DisplayData binds that object's "VERSIONS" list to the grid, sets which actions
 * are enabled, and logs the first view of the list. InitializeBars fetches the menu items and
 * wires their handlers. RefreshMenuItemsVisible sets those items, so InitializeBars is expected to
 * run before any data is displayed or reloaded. Merge and refresh reload the list through
 * LoadGeneric and then recompute which actions are enabled.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Utils;
using log4net;

namespace TalbeVia.SmartControls
{
    /// <summary>
    ///   Вкладка для отображения версий элемента справочника.
    /// </summary>
    public class VocElemPropVersionTab
        : DocumentView, IExportableListOwner
    {
        #region Fields

        /// <summary>
        ///   Адаптер для экспорта содержимого вкладки в быстрый отчет.
        /// </summary>
        private readonly SmartFormExportListAdapter _smartFormExportListAdapter;

        /// <summary>
        ///   Элемент меню <c>"Просмотреть"</c>.
        /// </summary>
        private IBarItem _contextReview;

        /// <summary>
        ///   Элемент меню <c>"Объединить"</c>.
        /// </summary>
        private IBarItem _contextMergeVersions;

        /// <summary>
        ///   Элемент меню <c>"История выбранной версии"</c>.
        /// </summary>
        private IBarItem _contextOperations;

        /// <summary>
        ///   Элемент меню <c>"Обновить"</c>.
        /// </summary>
        private IBarItem _contextRefresh;

        /// <summary>
        ///   Контекстное меню.
        /// </summary>
        private PopupMenu _menu;

        /// <summary>
        ///   Был ли отображено содержимое вкладки.
        /// </summary>
        private bool _firstDisplayDataCompleted;

        /// <summary>
        ///   Имя элемента меню <c>"Просмотреть"</c>.
        /// </summary>
        private const string ContextReviewName = "contextVersionsReview";

        /// <summary>
        ///   Имя элемента меню <c>"Объединить"</c>.
        /// </summary>
        private const string ContextMergeVersionsName = "contextVersionsMergeVersions";

        /// <summary>
        ///   Имя элемента меню <c>"История выбранной версии"</c>.
        /// </summary>
        private const string ContextOperationsName = "contextVersionsOperations";

        /// <summary>
        ///   Имя элемента меню <c>"Обновить"</c>.
        /// </summary>
        private const string ContextRefreshName = "contextVersionsRefresh";

        #endregion Fields


        /// <summary>
        ///   Создает новый экземпляр типа VocElemPropVersionTab.
        /// </summary>
        public VocElemPropVersionTab()
        {
            // The designer code sets CurrentSchemaName to null, so the schema name has to be
            // assigned after InitializeComponent, not before it.
            InitializeComponent();
            gridVersions.HasBlank = true;
            this.gridVersions.CurrentSchemaName = "VOCABULARY";

            // The grid also serves as this tab's blank view, and the blank mode is switched on for
            // both the grid and the tab.
            HasBlank = true;
            BlankView = gridVersions;

            this.gridVersions.AllowGrouping = true;
            
            // The export adapter is created once per instance and released in Dispose.
            _smartFormExportListAdapter = new SmartFormExportListAdapter(base.FindForm(), this);            
        }


        #region Overriden Protected Methods

        protected override void Dispose(bool disposing)
        {
            // Managed parts (the designer container and the export adapter) are released only when
            // called with disposing set to true; the base class is always disposed last.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                _smartFormExportListAdapter.Dispose();
            }
            base.Dispose(disposing);
        }


        protected override void DisplayData()
        {
            if (DisplayedList != null)
                gridVersions.DisplayedObject = DisplayedList;

        	// This assignment always replaces the DisplayedList binding above, so the grid ends up
        	// showing the "VERSIONS" list of the displayed object. The cast throws if
        	// DisplayedObject does not implement IObjectListContainer.
        	gridVersions.DisplayedObject =
        		((IObjectListContainer) DisplayedObject)[ListName];
			HasBlank = true;

            base.DisplayData();

            // The grid only takes focus when the base class reports that data was actually shown.
            if (DataDisplayed)
                this.gridVersions.Focus();

            EnableButtonReview();
            // This runs after EnableButtonReview and sets btnReview again from the total row
            // count, so it decides the final state. With 3 rows and nothing selected, the button
            // ends up enabled.
            RefreshMenuItemsVisible();

            // Фиксируем просмотр данного списка версий в истории, только по первому разу.
            if (DisplayedList != null && !_firstDisplayDataCompleted)
            {
                LogVersionListAction();
                _firstDisplayDataCompleted = true;
            }
        }


        protected override string LoadMode
        {
            get
            {
                // Each read of the property writes a debug log line.
                log.Debug("Свойство LoadMode, get");
                return "ListItem";
            }
        }


        protected override LoadSchema LoadSchema
        {
            get 
			{ 
                // Before a list is attached, the entity name falls back to "VOCABULARY". The
                // schema loads the "VERSIONS" list with four columns in the default attribute
                // group.
                var entityName = DisplayedList == null ? "VOCABULARY" : DisplayedList.ItemEntity.Name;
				return new LoadSchema(entityName, GroupAttributes.Default, null, new string[]{"VERSIONS"}, 
				                      new GroupAttributes[]{GroupAttributes.Default}, new string[][]{new string[] {"VersionN", "Name", "LastEditDateTime", "Creator"}});
			}
        }


        protected override Control ListDataControl
        {
            get { return pnlHolder; }
        }


        protected override string NoElementsText
        {
            // The getter always returns this resource key, whatever value the setter passes to the
            // base.
            get { return "lblNoVersion"; }

            set { base.NoElementsText = value; }
        }


        protected override string ListName
        {
            // This name must match the list name in LoadSchema. DisplayData, MergeVersions and
            // Refresh use it to index the displayed object.
            get { return "VERSIONS"; }
        }


        #endregion Overriden Protected Methods


        #region Overriden Public Methods and Properties

        public override IDocumentViewDocument SelectedObject
        {
            get { return gridVersions.SelectedObject; }
        }

        #endregion Methods and Properties


        #region Bar Manager

        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);
            // Each item and the popup menu are looked up by name and used directly. Calling this
            // method twice would attach every handler a second time.
            _menu = manager.GetBarPopupMenu(this.PetitionerID, "popupMenuVersionsVoc");

            _menu.BeforePopup += OnPopupMenuBeforePopup;

            _contextReview = manager.FindBarItem(this.PetitionerID, ContextReviewName);
            _contextReview.ItemClick += this.btnReview_Click;
            _contextRefresh = manager.FindBarItem(this.PetitionerID, ContextRefreshName);
            // The lambda calls this class's parameterless Refresh, which hides Control.Refresh.
            // The versions list is therefore reloaded and logged, not just repainted.
            _contextRefresh.ItemClick += (sender, arts) => this.Refresh();
            _contextMergeVersions = manager.FindBarItem(PetitionerID, ContextMergeVersionsName);
            _contextMergeVersions.ItemClick += (sender, args) => MergeVersions();
            _contextOperations = manager.FindBarItem(this.PetitionerID, ContextOperationsName);
            _contextOperations.ItemClick += (sender, arts) => this.ShowOperations();

            // Attaches the menu to the grid. OnPopupMenuBeforePopup can still cancel it, depending
            // on where the cursor is.
            manager.SetBarPopupMenu(gridVersions, _menu);
        }


        #endregion


		#region Send Notification

		private void EnableButtonReview()
		{
            // Enabled only while at least one row is selected.
            this.btnReview.Enabled = gridVersions.SelectedCount != 0;
		}

        #endregion Send Notification


        #region Operation Helper Methods

        /// <summary>
        ///   Обновляет меню действий формы в соответствии с данными списка версий.
        /// </summary>
        private void RefreshMenuItemsVisible()
        {
            var count = gridVersions.Count;
            // Worked example: with 1 version, review is enabled while merge and history are
            // disabled; with 2 or more, all four are enabled.
            _contextReview.Enabled = count > 0;
            this.btnReview.Enabled = count > 0;
            _contextMergeVersions.Enabled = count >= 2;
            _contextOperations.Enabled = count >= 2;
        }

        #endregion


        #region Logging Helper Methods

        /// <summary>
        ///   Фиксирует в истории действие, связанное с просмотром списка версий.
        /// </summary>
        private void LogVersionListAction()
        {
            // A null operation type means nothing is configured to log this action for the entity,
            // so no history record is written.
            var operTypeID = VocabulariesLists.GetActionOperTypeIDForLogging(DisplayedList.ItemEntity, "VERSIONLIST");
            if (operTypeID != null)
            {
                var operTypeName = VocabulariesLists.Instance.GetOperTypeNameByID((int)operTypeID);
                // The record is attached to the displayed entry, not to a single version, and uses
                // the resource message for a completed operation.
                Operation.Create(DisplayedObject as BusinessObject, operTypeName, GuidHelper.GetGuid(2), null,
                                 TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgOperationCompleted"));
            }
        }

        #endregion


        #region Event Handlers

        private void btnReview_Click(object sender, EventArgs e)
        {
            var securable = SelectedObject as ISecurableObject;
            // Rights default to true, so only objects that implement ISecurableObject are checked
            // for the "VIEW" action.
            bool rights = true;
            if (securable != null)
            {
                rights = securable.HasActionRightClient("VIEW");
            }
            if (rights)
            {
                BaseView.WindowManager.OpenCard(SelectedObject as IBusinessObject);
            }
            else
            {
                // The warning names the entity caption of the selected object.
                ResourceMessageBox.ShowWarningFormat(this.ParentForm, MessageBoxButtons.OK, "errNoRightsVocView",
                    ((SelectedObject as IViewableObject).Entity.Caption));
            }
        }


        /// <summary>
        ///   Выполняет слияние версии.
        /// </summary>
        private void MergeVersions()
        {
            // Если отменили, то выходим.
            if (ResourceMessageBox.ShowQuestion(this, "wrnMergeVocabularyVersionsConfirmation",
                                                MessageBoxButtons.YesNo) != DialogResult.Yes) return;

            try
            {
                // If DisplayedObject is not a VersionedVocabularyEntry, the call below throws. The
                // general handler then shows the generic merge error.
                var vocEntry = DisplayedObject as VersionedVocabularyEntry;
                vocEntry.MergeVersions();
                // After the merge, the list is reloaded and the action states are recomputed,
                // since the version count has changed.
                vocEntry[ListName].LoadGeneric(GroupAttributes.BusinessClient);
                RefreshMenuItemsVisible();
            }
            catch (AccessDeniedException exc)
            {
                // The access-denied handler has to stay ahead of the general one, or it would
                // never be reached.
                log.Error("MergeVersions()", exc);
                ResourceMessageBox.ShowError(this, "errMergeVocabularyVersionsAccessDenied");
            }
            catch (Exception ex)
            {
                log.Error("MergeVersions()", ex);
                ResourceMessageBox.ShowErrorFormat(this, "errMergeVocabularyVersions");
            }
        }

        /// <summary>
        ///   Выполняет обновление списка версий.
        /// </summary>
        private void Refresh()
        {
            // Unlike MergeVersions, a wrong object type is only logged and the refresh is skipped.
            var vocEntry = DisplayedObject as VersionedVocabularyEntry;
            if (vocEntry == null)
            {
                log.Error("Refresh() DisplayedObject должен иметь тип VersionedVocabularyEntry");
                return;
            }
            vocEntry[ListName].LoadGeneric(GroupAttributes.BusinessClient);
            RefreshMenuItemsVisible();
            // Each manual refresh writes a history record, in addition to the first-display
            // record.
            LogVersionListAction();
        }

        /// <summary>
        ///   Запускает окно истории выбранной версии элемента справочника.
        /// </summary>
        private void ShowOperations()
        {
            // Opens the history of the grid's selected version, not of the entry as a whole.
            BaseView.WindowManager.OpenHistory(SelectedObject as IBusinessObject);
        }

        /// <summary>
        ///   Изменяет видимость пунктов в контекстном меню.
        /// </summary>
        private void OnPopupMenuBeforePopup(object sender, CancelEventArgs e)
        {
            // The screen position of the cursor is converted into grid coordinates so the grid can
            // hit-test what lies under it.
            var pt = gridVersions.Grid.GridControl.PointToClient(Cursor.Position);
            var hitInfo = gridVersions.Grid.CalcHitInfo(pt);
            // The menu opens only over a row, a row cell or the empty area below the rows.
            // Anywhere else, such as over headers, it is cancelled.
            if (!hitInfo.InRow && !hitInfo.InRowCell && hitInfo.HitTest != GridHitTest.EmptyRow)
            {
                e.Cancel = true;
            }
        }
        #endregion Event Handlers

        #region IExportableListOwner Members

        IExportableListAdapter IExportableListOwner.ExportableListAdapter
        {
            // Export goes through the grid's own adapter, not the _smartFormExportListAdapter
            // field.
            get { return this.gridVersions.GetExportableAdapter(); }
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VocElemPropVersionTab));
            pnlHolder = new Panel();
            btnReview = new DevExpress.XtraEditors.SimpleButton();
            lblVersionList = new Label();
            gridVersions = new ObjectListGridView();
            pnlHolder.SuspendLayout();
            SuspendLayout();
            // 
            // pnlHolder
            // 
            pnlHolder.Controls.Add(btnReview);
            pnlHolder.Controls.Add(lblVersionList);
            pnlHolder.Controls.Add(gridVersions);
            pnlHolder.Dock = DockStyle.Fill;
            pnlHolder.Location = new Point(0, 0);
            pnlHolder.Name = "pnlHolder";
            pnlHolder.Size = new Size(380, 480);
            pnlHolder.TabIndex = 0;
            // 
            // btnReview
            // 
            btnReview.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnReview.Location = new Point(270, 452);
            btnReview.Name = "btnReview";
            btnReview.Size = new Size(103, 23);
            btnReview.TabIndex = 2;
            btnReview.Text = "btnReview";
            btnReview.Click += btnReview_Click;
            // 
            // lblVersionList
            // 
            lblVersionList.AutoSize = true;
            lblVersionList.Location = new Point(6, 6);
            lblVersionList.Name = "lblVersionList";
            lblVersionList.Size = new Size(68, 13);
            lblVersionList.TabIndex = 1;
            lblVersionList.Text = "lblVersionList";
            // 
            // gridVersions
            // 
            gridVersions.AllowFiltering = true;
            gridVersions.AllowGrouping = true;
            gridVersions.AllowSorting = true;
            gridVersions.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            gridVersions.BlankView = null;
            gridVersions.ConfigurationNode = null;
            gridVersions.CurrentLoadModeName = "DefaultAttributesClient";
            gridVersions.CurrentSchemaName = null;
            gridVersions.DelaySelection = true;
            gridVersions.DisplayedObject = null;
            gridVersions.Editable = false;
            gridVersions.ExtensionColumn = "Extension";
            gridVersions.FileMode = false;
            gridVersions.HasBlank = false;
            gridVersions.Location = new Point(4, 24);
            gridVersions.Name = "gridVersions";
            gridVersions.NameColumn = "Name";
            gridVersions.ObjectType = null;
            gridVersions.RowFilter = "";
            gridVersions.Size = new Size(370, 422);
            gridVersions.TabIndex = 0;
            // 
            // VocElemPropVersionTab
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pnlHolder);
            Name = "VocElemPropVersionTab";
            Size = new Size(380, 480);
            Controls.SetChildIndex(pnlHolder, 0);
            pnlHolder.ResumeLayout(false);
            pnlHolder.PerformLayout();
            ResumeLayout(false);

		}
		private Panel pnlHolder;
		private Label lblVersionList;
		private ObjectListGridView gridVersions;
        private DevExpress.XtraEditors.SimpleButton btnReview;

        #endregion
        /// <summary>
        /// One static logger is shared by all instances and named after this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
