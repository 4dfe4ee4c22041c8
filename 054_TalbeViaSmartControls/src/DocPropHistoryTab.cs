/*
 * A history tab that lists the operations logged for the displayed business object in a grid.
 * DisplayData sets the header label from the object's type, takes the list named by ListName from
 * the object, loads it if it has no content and binds it to the grid. When the tab becomes
 * visible, the list is reloaded directly; if that fails, one retry is queued for the next
 * DisplayedObjectChanged. Grid selection changes drive two handlers: one copies the focused row's
 * Text into the read-only memo, and one enables the signature-check button. That button and item
 * activation both open the signature check result for the selected Operation.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;

using TalbeVia.Common;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Client.CommonTypes;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.SmartControls.Utils;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls;
using TalbeVia.CommonConstants;
using TalbeVia.Security.Client;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Таб истории. Отображает историю объекта.
    /// </summary>
    public partial class DocPropHistoryTab : DocumentView, INewArchitecture, IExportableListOwner, ICustomConfigurationAwareView
    {
        #region protected

        /// <summary>
        /// Идентификатор загружаемой схемы.
        /// </summary>
        protected override LoadSchema LoadSchema
        {
			get
            {
                // A new schema is built on each read. It asks for object type INSTRUCTIONFOLDER
                // with the default client attribute group and the LOGS list.
                LoadSchema schema =
                    new LoadSchema("INSTRUCTIONFOLDER",
                                      GroupAttributes.DefaultAttributesClient,
                                       new string[]{"LOGS"}, null, null, null);
                return schema;
            }
        }

        /// <summary>
        /// Режим загрузки для списка.
        /// </summary>
        protected override string LoadMode
		{
            get
            {
                log.Debug("Свойство LoadMode, get");
				return "History";
			}
		}

        /// <summary>
        /// Контрол для отображения списка.
        /// </summary>
        protected override Control ListDataControl
        {
            get
            {
                log.Debug("Свойство ControlsPanel, get");
                // The panel holds the grid, memo, labels and button, and the designer creates it
                // hidden.
                return pnlHolder;
            }
        }

        /// <summary>
        /// Название списка, используемого в качестве источника данных для таблицы.
        /// </summary>
		protected override string ListName
		{
			get
			{
                // ALLLOGS is used only when the object has that attribute and
                // ShowVocVersionHistory is false. For example, a vocabulary entry with ALLLOGS
                // gives ALLLOGS, but LOGS once ShowVocVersionHistory is set. The result also names
                // the configuration node and the panel helper.
                IBusinessObject displayedObject = DisplayedObject as IBusinessObject;
                if (!ShowVocVersionHistory && displayedObject != null && displayedObject.Attributes.Contains("ALLLOGS"))
					return "ALLLOGS";
				else
					return "LOGS";
			}
		}

        /// <summary>
        /// Показывать историю выбранной версии словарной статьи.
        /// </summary>
        public bool ShowVocVersionHistory { get; set; }
		
        /// <summary>
        /// Ключ ресурса текста, отображаемого при отсутствии записей истории.
        /// </summary>
        protected override string NoElementsText
        {
            get
            {
                // The getter returns this fixed key whatever was assigned. DisplayData resolves it
                // from the FormsGroup resources for the grid's empty stub.
                return "lblNoHistory";
            }
            set
            {
                base.NoElementsText = value;
            }
        }

        #endregion

        #region public

        /// <summary>
		/// Конструктор.
		/// </summary>
        public DocPropHistoryTab()
        {
            log.Debug("Конструктор, вход");

            InitializeComponent();

            // Called before any object is displayed, so the button starts in a state based on the
            // grid's initial selection and the security context.
            EnableButtonCheckSignature();

            //этот метод задает свойство DisplayedObject в NULL             
            DisplayedObject = null;                       

            // This is a second handler on the same event. The designer already wires
            // grid_SelectedObjectChanged for the button, and this one fills the memo.
            grid.SelectedObjectChanged += OnSelectedObjectChanged;

            // The grid and this view are both marked as having a blank, and the grid serves as the
            // blank view.
            grid.HasBlank = true;
            HasBlank = true;
            BlankView = grid;

            grid.CurrentSchemaName = "OPERATION";            
            // The adapter is owned by this tab and released in Dispose.
            _smartFormExportListAdapter = new SmartFormExportListAdapter(FindForm(), this);

            // Custom painting for the read-only event memo.
            txtEvent.Paint += WinFormsUtils.TransparentTextEditPaint;
            log.Debug("Конструктор, выход");
        }

        protected override void Dispose(bool disposing)
        {
            // The adapter is disposed before the base teardown, and DisplayedObject is cleared
            // only after it.
            if(disposing)
            {
                log.Debug("Dispose");
                _smartFormExportListAdapter.Dispose();
            }
            base.Dispose(disposing);
            if (disposing) 
            {
                DisplayedObject = null;
                log.Debug("Dispose, return");
            }
        }

        /// <summary>
        /// Создание специфических пунктов меню в всплывающих меню. Подписка их обработчиков на команды.
        /// Данный метод вызывается в конце метода Initialize контрола.
        /// </summary>
        /// <param name="manager">Менеджер баров.</param>
        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);
            // The history popup menu is looked up for this view's PetitionerID and attached to the
            // grid as its context menu.
            PopupMenu popupMenu = Manager.GetBarPopupMenu(PetitionerID, "popupMenuDocPropHistory");
            Manager.SetBarPopupMenuToGrid(grid, popupMenu);
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Реализация отображения выбранного объекта.
        /// </summary>
        protected override void DisplayData()
		{
            log.Debug("Метод DisplayData, вход");

            // The order of checks matters because the first match sets the label. A common-class
            // instruction folder is tested before the plain type checks. If no type matches, the
            // label keeps its previous text.
            if (InstructionFolder.IsFolderOfClass(DisplayedObject, InstructionConstants.FolderClass.Common))
			    lblDocEvents.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup",
                                                            DocPropHistoryTab.InstructionFolderEvents);
			else if (DisplayedObject is Journal)
				lblDocEvents.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup",
                                                            DocPropHistoryTab.JournalEvents);
			else if( DisplayedObject is DocumentProjectFolder)
				lblDocEvents.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup",
                                                            DocPropHistoryTab.DocumentFolderEvents);
			else if(DisplayedObject is DocumentFile)
				lblDocEvents.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup",
                                                            DocPropHistoryTab.DocumentFileEvents);
			else if (DisplayedObject is DocumentCopy)
				lblDocEvents.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup",
                                                            DocPropHistoryTab.DocumentCopyEvents);
			else if (DisplayedObject is Instruction)
				lblDocEvents.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup",
                                                            DocPropHistoryTab.InstructionEvents);
			else if (DisplayedObject is VocabularyEntry) {
				if (ShowVocVersionHistory)
					lblDocEvents.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup",
                                                            DocPropHistoryTab.VocabularyVersionEntryEvents);
				else
					lblDocEvents.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup",
                                                            DocPropHistoryTab.VocabularyEntryEvents);
			}
			else if (DisplayedObject is VocabularyTreeNode)
				lblDocEvents.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup",
                                                            DocPropHistoryTab.VocabularyEvents);
			else if (DisplayedObject is TaskInfo)
				lblDocEvents.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup",
                                                            DocPropHistoryTab.TaskEvents);

			// Only objects that expose named lists get a data source. For any other object, the
			// grid keeps whatever it was bound to before.
			IObjectListContainer con = DisplayedObject as IObjectListContainer;
			if (con != null)
			{
				IObjectList list = con[ListName];
				// An empty content means the list was never fetched, so the owner loads it with
				// the Standart attribute group before the same list instance is bound.
				if (list._GetContent() == null)
					((ILoadable)DisplayedObject).LoadGeneric(GroupAttributes.Standart, ListName);
			    
                grid.DisplayedObject = list;
            }
            HasBlank = true;
            // The stub text is resolved on every display, so it follows the current resource
            // language.
            grid.NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);
			base.DisplayData();
			
			// Focus is moved to the grid only after the base reports that data was actually
			// displayed.
			if (DataDisplayed) ((Control)grid).Focus();

            // Rechecked because the displayed object type and the grid selection may have changed.
            EnableButtonCheckSignature();

			log.Debug("Метод DisplayData, выход");
		}

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // On becoming visible, the list is refreshed. If the current object cannot supply it
            // yet, the refresh is retried once when the displayed object changes.
            if (Visible && !TryUpdateOperationsListAndRefreshGrid())
                    DisplayedObjectChanged += DocPropHistoryTabDisplayedObjectChanged;
        }
        
        private bool TryUpdateOperationsListAndRefreshGrid()
        {
            var containter = DisplayedObject as IObjectListSupplier;
            if(containter == null)
                return false;
            // GetListDirect may return null when the list is not available. In that case the grid
            // is left untouched and the caller may subscribe for a retry.
            var ops = containter.GetListDirect(ListName);
            if (ops != null)
            {
                ops.LoadGeneric();
                // Clearing the source first forces the grid to rebind even when GetListDirect
                // returns the same list instance.
                grid.DisplayedObject = null;
                grid.DisplayedObject = ops;
                return true;
            }

            return false;
        }
	    
        private void DocPropHistoryTabDisplayedObjectChanged(object sender, EventArgs e)
        {
            TryUpdateOperationsListAndRefreshGrid();
            // The handler removes itself after one attempt, whether or not the refresh succeeded.
            DisplayedObjectChanged -= DocPropHistoryTabDisplayedObjectChanged;
        }

        private void OnSelectedObjectChanged(object sender, EventArgs e)
        {
            // The memo is cleared when no row is focused or the row's table has no Text column.
            // Otherwise the memo shows that column's value.
            DataRow dr = grid.FocusedRow;
            if (dr == null)
            {
                txtEvent.Text = "";
                return;
            }
			if (!dr.Table.Columns.Contains("Text"))
            {
				txtEvent.Text = "";
			    return;
            }
			txtEvent.Text = dr["Text"].ToString();
        }

        private void buttonCheckSignature_Click(object sender, EventArgs e)
        {
            CheckSignature();
        }

        private void grid_ItemActivate(object sender, EventArgs e)
        {
            CheckSignature();
        }
        
        protected override void ObjectChanged(IList<IDataMember> members)
        {
            // The IsDisplaying guard stops a change raised during DisplayData from starting
            // another display inside it.
            base.ObjectChanged(members);
            if(!IsDisplaying) 
                this.DisplayData();
        }

        private void grid_SelectedObjectChanged(object sender, System.EventArgs e)
        {
            EnableButtonCheckSignature();
        }

        private void EnableButtonCheckSignature()
        {
            // Vocabulary entries and vocabulary nodes never allow a signature check. For other
            // objects, the button needs at least one selected row and an enabled security context.
            // For example, a document with two selected rows and security on gets an enabled
            // button.
            if (DisplayedObject is VocabularyEntry || DisplayedObject is VocabularyTreeNode)
            {
                buttonCheckSignature.Enabled = false;
                return;
            }

            if (grid.SelectedCount == 0 || !SecurityContext.Current.Enabled)
            {
                buttonCheckSignature.Enabled = false;
                return;
            }
            else buttonCheckSignature.Enabled = true;
        }

        private void CheckSignature()
        {
            // Only an Operation row can be checked. Any other selection, or none, does nothing.
            Operation op = grid.SelectedObject as Operation;
            if (op == null)
                return;

            // The object kind passed to the result window is DOCUMENT or DOCUMENTFILE, chosen in
            // this order. Every other type passes null.
            if (DisplayedObject is Document)
            {
                BaseView.WindowManager.OpenEDSCheckResult(op, "DOCUMENT");
            }
            else if (DisplayedObject is DocumentFile)
            {
                BaseView.WindowManager.OpenEDSCheckResult(op, "DOCUMENTFILE");
            }
            else
                BaseView.WindowManager.OpenEDSCheckResult(op, null);
        }

        #endregion

        public override void MakeConfigNode(String parentObjectType, String parentID)
        {
            // The node name is built from the parent type and the current list name. For example,
            // DOCUMENT with LOGS gives DOCUMENT_LOGS; parentID is not used.
            grid.ConfigurationNode = parentObjectType + '_' + ListName;
        }

        #region IExportableListOwner Members

        IExportableListAdapter IExportableListOwner.ExportableListAdapter
        {
            // Export goes through the grid's own adapter, not the adapter field created in the
            // constructor.
            get { return grid.GetExportableAdapter(); }
        }

        #endregion

        void ICustomConfigurationAwareView.RegisterConfigurationHelper(string parentObjectType)
        {
            // The helper is added to ToDispose so that it is released together with the view.
            ToDispose.Add(new GridViewShowPanelConfigurationHelper(grid.Grid, parentObjectType, ListName));
        }

        #region Fields

        private readonly SmartFormExportListAdapter _smartFormExportListAdapter;

        /// <summary>
        /// A single shared logger for all instances, named after the declaring type.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
