/*
 * Drives the instructions tab, which shows instructions either in a grid or in a tree list, chosen
 * by _controller.CurrentViewType, and keeps the toolbar buttons, popup menu and selection
 * notifications in step with whichever view is active. Tree list handlers draw sheaf-type state
 * images, gray or italic continuation rows, bold unviewed rows and a version icon, and they report
 * focus changes to _controller after raising FireSelectedObjectChanged. The expand-all and
 * collapse-all actions raise the SettingExpandState flag so that RememberExpandedNodes runs once
 * for the whole change instead of once per node. A per-ID instruction cache holds change
 * subscriptions and lazily loaded relation objects, and object-changed and GUID-changed events
 * reset the cached relation object.
 */
namespace TalbeVia.SmartControls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Windows.Forms;

    using DevExpress.Utils;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Layout;
    using DevExpress.XtraTab;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Columns;
    using DevExpress.XtraTreeList.Nodes;
    using DevExpress.XtraTreeList.Nodes.Operations;
    using DevExpress.XtraTreeList.ViewInfo;

    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.Base;
    using TalbeVia.BusinessObjects.Instructions;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.Subscribers;
    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.GuiBase;
    using TalbeVia.BusinessObjects.Events;
    using TalbeVia.Repository;
    using TalbeVia.SmartControls.Interfaces;

    using log4net;

    /// <summary>
    /// Панель, отображающая список поручений.
    /// </summary>
    public sealed partial class InstructionsTab : DocumentView, IInstructionsListView, INewArchitecture, IExportableListOwner, ISmartFormElement, IView
    {
        /// <summary>
        /// Builds a new LoadSchema on every read from the "DOCUMENT" name, the
        /// GroupAttributes.DocInstructions group and one related list, "INSTRUCTIONS". Each caller
        /// gets its own instance, so a change made to one result is not seen by the next read.
        /// </summary>
        protected override BusinessObjects.Base.LoadSchema LoadSchema
        {
            get
            {
                LoadSchema schema = new LoadSchema(
                    "DOCUMENT",
                    GroupAttributes.DocInstructions,
                    new[] 
                    { 
                        "INSTRUCTIONS" 
                    });

                return schema;
            }
        }

        /// <summary>
        /// быдляк для нормального отображения грида при открытии, если список поручений был не активен,
        /// и потом открыли его.
        /// </summary>
        protected override bool DataDisplayed
        {
            // Always false, whatever the current state, so this view never reports its data as
            // already displayed.
            get { return false; }
        }

        /// <summary>
        /// Процедура запоминает конфигурацию закладки. 
        /// Она состоит из имени типа объекта и имени списка.
        /// </summary>
        public override void MakeConfigNode(string parentObjectType, string parentID)
        {
            // The key joins the parent type and ListName with an underscore. For example,
            // "DOCUMENT" with ListName "INSTRUCTIONS" gives "DOCUMENT_INSTRUCTIONS". parentID
            // plays no part, so every object of one type shares one grid configuration.
            this.grid.ConfigurationNode = parentObjectType + "_" + ListName;
        }

        /// <summary>
        /// Returns null when nothing is selected. Otherwise it returns a new table with the schema
        /// of the first selected row's table and one copied row per selected row. The copies are
        /// filled from ItemArray, so editing the result does not touch the grid's rows, and every
        /// selected row must fit the schema of rows[0].
        /// </summary>
        public DataTable GetSelectedTable()
        {
            List<DataRow> rows = grid.SelectedRows;

            if (rows == null
                || rows.Count == 0)
            {
                return null;
            }
            
            DataTable dt = rows[0].Table.Clone();
            foreach (DataRow row in rows)
            {
                dt.Rows.Add(row.ItemArray);
            }
            return dt;
        }

        public void DeleteDataRowsById(IEnumerable<long> objIDs)
        {
            // Deletion is delegated entirely to the grid, which removes the rows matching the
            // given IDs.
            grid.DeleteRows(objIDs); 
        }

        /// <summary>
        /// Produces one ColumnProperties per grid view column, in column order. AllowChange mirrors
        /// CanShowInCustomizationForm, so a column hidden from the customization form is reported
        /// as not changeable. Tree list columns are not included.
        /// </summary>
        public List<ColumnProperties> GetColumnProperties()
        {
            List<ColumnProperties> props = new List<ColumnProperties>();

            for (int i = 0; i < grid.gridView.Columns.Count; i++)
            {
                ColumnProperties columnProps = new ColumnProperties();
                columnProps.Visible = grid.gridView.Columns[i].Visible;
                columnProps.AllowChange = grid.gridView.Columns[i].CanShowInCustomizationForm;
                columnProps.Caption = grid.gridView.Columns[i].Caption;
                columnProps.FieldName = grid.gridView.Columns[i].FieldName;
                props.Add(columnProps);
            }

            return props;
        }

        /// <summary>
        /// Проверяет, можно ли восстановить из архива выбранные в таблице поручения.
        /// </summary>
        private bool CanGroupRestoreFromArchive()
        {
            // A hidden grid makes group restore unavailable, whatever the selection.
            if (!grid.Visible)
                return false;

            List<DataRow> rows = grid.SelectedRows;
            if (rows == null || rows.Count() == 0)
            {
                return false;
            }
                       
            // Rows are scanned in selection order, and the first row that is in the Read state
            // with neither UseControl nor ReportFlag set to "+" decides the result through the
            // receiver check. Later rows are never examined. For example, with the selection
            // [closed row, open read row], the answer is the receiver check of the second row. If
            // no row qualifies, the result is false.
            foreach (DataRow row in rows)
            {
                bool isRestoreStatus = row.AsInt("State") == ((int)InstructionState.Read);
                bool isReportStatus = row.AsString("UseControl") == "+"; // BIT_CONTROL
                bool isClosed = row.AsString("ReportFlag") == "+"; // BIT_GO_CONTROL

                if (isRestoreStatus && !isReportStatus  && !isClosed)
                {
                    bool isMeAbleToChangeStatus = Instruction.CheckIsCurrentUserOrReplacerReceiver(row);
                    return isMeAbleToChangeStatus;
                }
            }

            return false;
        }

        private void SetPrintingButtonsEnabled(bool enabled)
        {
            // All three print buttons are always switched together.
            _buttonPrint.Enabled = enabled;
            _buttonPrintLandscape.Enabled = enabled;
            _buttonPrintPortrait.Enabled = enabled;
        }

        /// <summary>
        /// For every data column X that has a companion column "XResName", this builds an image
        /// combo editor that maps each value of X to an image. Existing column editors and
        /// repository items are cleared first, so repeated calls do not pile up editors. It expects
        /// treeList.DataSource to be a DataTable and every such X to have a matching tree list
        /// column.
        /// </summary>
        private void SetupTreeImages()
        {
            Dictionary<string, string> resNames = new Dictionary<string, string>();
            for (int i = treeList.Columns.Count - 1; i >= 0; i--)//Columns
            {
                treeList.Columns[i].ColumnEdit = null;
            }

            treeList.RepositoryItems.Clear();
            DataTable dt = treeList.DataSource as DataTable;
            int j = dt.Columns.Count - 1;

            for (; j >= 0; j--)
            {
                string fieldName = dt.Columns[j].ColumnName;
                string resNameFieldName = fieldName + "ResName";
                int pos = dt.Columns.IndexOf(resNameFieldName);

                if (pos != -1)
                {
                    resNames.Clear();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow row = dt.Rows[i];

                        // Rows whose ID is zero or negative contribute no image mapping.
                        if (row.AsLong("ID") <= 0) continue;

                        string resName = CommonUtils.ConvertTo<string>(row.ItemArray[pos]);
                        // For an ENUM-typed ResName attribute, the stored value is an integer
                        // index into EnumValues. For example, a stored value of "2" is replaced by
                        // EnumValues[2].StringValue before being used as the resource name.
                        if (DisplayedList.ItemEntity.GetAttribute(resNameFieldName).Type == DataTypes.ENUM)
                        {
                            IAttribute attribute = DisplayedList.ItemEntity.GetAttribute(resNameFieldName);
                            resName = attribute.EnumValues[CommonUtils.ConvertTo<int>(resName)].StringValue;
                        }

                        if (resName != null)
                        {
                            string fieldValue = CommonUtils.ConvertTo<string>(row[fieldName]);

                            // Rows are keyed by the string form of the X value, and the first row
                            // seen for a value wins. Later rows with the same value but a
                            // different resource name are ignored.
                            if (!resNames.ContainsKey(fieldValue))
                                resNames.Add(fieldValue, resName);
                        }
                    }

                    RepositoryItemImageComboBox repositoryItem = CreateTreeRepositoryItem(resNames);

                    // The editor is attached to the tree column of the same name and registered
                    // with the tree list, so the cells of that column render through it.
                    treeList.Columns[fieldName].ColumnEdit = repositoryItem;
                    treeList.RepositoryItems.Add(repositoryItem);
                }
            }
        }

        /// <summary>
        /// Создает репозиторий картинок и строковых представлений для инициализации RepositoryItemImageComboBox
        /// </summary>
        /// <param name="resNames">словарь, содержащий значения полей и строки представлений</param>
        /// <returns>Репозиторий поля дерева</returns>
        private RepositoryItemImageComboBox CreateTreeRepositoryItem(Dictionary<string, string> resNames)
        {
            // Each dictionary entry becomes one item whose description and value are both the
            // field value string. BeginInit and EndInit bracket the setup so the item is
            // configured as a batch.
            log.Debug("Метод CreateRepositoryItem, вход");
            RepositoryItemImageComboBox repositoryItem = new RepositoryItemImageComboBox();
            repositoryItem.BeginInit();

            repositoryItem.AutoHeight = false;
            repositoryItem.GlyphAlignment = HorzAlignment.Center;
            repositoryItem.Name = "repositoryItem";

            foreach (KeyValuePair<string, string> kvp in resNames)
            {
                // The index is looked up in the "FormsGroup" image group by resource name and is
                // used against ImageManager.Instance.SmallImageList, which is assigned to
                // SmallImages below. Both must therefore come from the same ImageManager.
                int imageIndex = ImageManager.Instance["FormsGroup", (string)kvp.Value];
                ImageComboBoxItem imagecomboItem = new ImageComboBoxItem(kvp.Key, kvp.Key, imageIndex);
                if (!repositoryItem.Items.Contains(imagecomboItem))
                {
                    repositoryItem.Items.Add(imagecomboItem);
                }
            }

            repositoryItem.SmallImages = ImageManager.Instance.SmallImageList;
            repositoryItem.EndInit();
            log.Debug("Метод CreateRepositoryItem, выход");
            return repositoryItem;
        }

        /// <summary>
        /// A null name throws, while a name with no matching column is silently ignored. A hidden
        /// column is also removed from the customization form, so the user cannot show it again
        /// from there.
        /// </summary>
        private void HideTreeListColumn(string fieldName)
        {
            if (fieldName == null)
            {
                throw new ArgumentNullException("fieldName");
            }

            TreeListColumn column = treeList.Columns[fieldName];
            if (column == null)
            {
                return;
            }

            column.Visible = false;
            column.OptionsColumn.ShowInCustomizationForm = false;
        }

        private void HideTreeListColumns(IEnumerable<string> fieldNames)
        {
            // Each name is handled independently, so unknown names in the sequence are skipped and
            // do not stop the rest.
            foreach (string fieldName in fieldNames)
            {
                HideTreeListColumn(fieldName);
            }
        }

        private void TreeList_GetStateImage(object sender, GetStateImageEventArgs e)
        {
            // The default resource is kept when the sheaf-type field is DBNull or parses to zero
            // or less. Only positive IDs are mapped through _sheafTypeToImageResource.
            var sheafTypeResourceName = DefaultSheafTypeResourceName;
            object obj = e.Node[_treeListViewModel.SheafTypeIdFieldName];
            if (!Convert.IsDBNull(obj))
            {
                // The sheaf-type value is stored as a string in the node, so it is cast to string
                // and parsed rather than converted directly.
                var typeId = int.Parse((string)obj);
                if (typeId > 0)
                {
                    sheafTypeResourceName = _sheafTypeToImageResource[typeId];
                }
            }

            // The final image index comes from the "BusinessObjectsGroup" image group.
            e.NodeImageIndex = ImageManager.Instance["BusinessObjectsGroup", sheafTypeResourceName];
        }

        private void TreeList_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
        {
            var flags =
                    (TreeListDataSourceCreatorBase.SpecialFlags)(e.Node[_treeListViewModel.SpecialFlagsFieldName]);
            // Gray text for continuation instructions is applied before the group check, so group
            // nodes can get it too.
            if ((flags & TreeListDataSourceCreatorBase.SpecialFlags.InstructionContinue) != 0)
            {
                e.Appearance.ForeColor = SystemColors.GrayText;
            }

            // Group nodes stop here and never get the italic or bold styling.
            if (IsGroupNode(e.Node))
            {
                return;
            }

            if (e.Column.FieldName == _treeListViewModel.HeadFieldName
                && (flags & TreeListDataSourceCreatorBase.SpecialFlags.HeadContinue) != 0)
            {
                // Italic is applied only to the head column, and only when the HeadContinue flag
                // is set.
                e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Italic);
            }

            // The viewer field must hold a bool, because it is unboxed directly. Nodes the user
            // has not viewed are drawn bold.
            bool isViewed = (bool)(e.Node[_treeListViewModel.IsUserAViewerFieldName]);
            if (!isViewed)
            {
                e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Bold);
            }
        }

        private void TreeList_CustomDrawCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            // Every VersionCount cell is marked as handled, so its number is never drawn as text.
            // Only counts above zero get the icon.
            if (e.Column.FieldName == "VersionCount")
            {
                long versCount = CommonUtils.ConvertTo<long>(e.CellValue);
                if (versCount > 0L)
                {
                    Rectangle rect = new Rectangle(0, 0, 16, 16);
                    Rectangle cellRect = e.Bounds;
                    // The 16x16 icon sits at the cell's left edge and is centered vertically. For
                    // example, with bounds Y=100 and Height=20, the image top is 100 + (20 - 16) /
                    // 2 = 102.
                    rect.Offset(cellRect.X, e.Bounds.Y + (e.Bounds.Height - rect.Height) / 2);
                    e.Graphics.DrawImage(VersionCountImage, rect);
                }
                e.Handled = true;
            }
        }
        
        private void treeList_NodesReloaded(Object sender, EventArgs e)
        {
            // The selection-changed notification is raised here only when the reload leaves no
            // focused node. When a node is focused, this handler does nothing.
            if (treeList.FocusedNode == null)
            {
                FireSelectedObjectChanged();
            }
        }

        private void TreeList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // Focus changes made while SettingSelection is true are ignored entirely. Neither the
            // notification nor the controller call happens.
            if (SettingSelection)
            {
                return;
            }

            // The notification is raised before FocusedId is updated, so listeners that read
            // FocusedId during it still see the previous ID. A null node raises the notification
            // but skips the controller call.
            FireSelectedObjectChanged();
            if (e.Node == null)
            {
                return;
            }
            long instrId = CommonUtils.ConvertTo<long>(e.Node[_treeListViewModel.IdFieldName]);
            FocusedId = instrId;

            _controller.ProcessFocusChanging(instrId, IsGroupNode(e.Node));
        }

        private void TreeListOnAfterExpand(object sender, NodeEventArgs nodeEventArgs)
        {
            // Bulk expand and collapse set SettingExpandState so this handler skips them, and they
            // call RememberExpandedNodes once at the end instead.
            if (SettingExpandState)
            {
                return;
            }
            RememberExpandedNodes();
        }

        private void TreeListOnAfterCollapse(object sender, NodeEventArgs nodeEventArgs)
        {
            if (SettingExpandState)
            {
                // Same guard as the expand handler, so a bulk collapse is remembered once instead
                // of per node.
                return;
            }
            RememberExpandedNodes();
        }

        private bool IsGroupNode(TreeListNode node)
        {
            int rowType = CommonUtils.ConvertTo<int>(node[_treeListViewModel.SheafTypeIdFieldName]);
            // Sheaf types 1, 2 and 3 count as group nodes. Any other converted value, including 0,
            // counts as an ordinary instruction node.
            return (rowType == 2) || (rowType == 1) || (rowType == 3);
        }

        private void UpdateIsUserAViewerInTreeListData()
        {
            // BeginUpdate and EndUpdate sit in try/finally, so drawing resumes even if a lookup
            // throws partway through the nodes.
            treeList.BeginUpdate();
            try
            {
                treeList.NodesIterator.DoOperation(node =>
                {
                    long instructionId = CommonUtils.ConvertTo<long>(node.GetValue(_treeListViewModel.IdFieldName));
                    // Nodes with a negative ID are skipped, and so are instructions the object
                    // manager cannot find. Those nodes keep their previous IsUserAViewer value.
                    if (instructionId < 0)
                    {
                        return;
                    }

                    IBusinessObject businessObject = ((IBusinessObjectFactory)ObjectManager.Instance).FindBusinessObject(
                        new CompoundKey(new[] { instructionId }), "INSTRUCTION");
                    if (businessObject == null)
                    {
                        return;
                    }

                    var instruction = businessObject as Instruction;
                    // The node's field is overwritten with the current IsUserAViewer of the loaded
                    // instruction object. This is the field that TreeList_NodeCellStyle uses to
                    // decide on bold.
                    node.SetValue(_treeListViewModel.IsUserAViewerFieldName, instruction.IsUserAViewer);
                });
            }
            finally
            {
                treeList.EndUpdate();
            }
        }

        private void Grid_ValidateBold(object sender, ValidateBoldEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            try
            {
                // A row is bold when it has not been viewed. If the check throws, the exception is
                // only logged, and isBold keeps whatever value the event arrived with.
                e.isBold = !BusinessObject.IsObjectRowViewed(e.row, e.objectType);
            }
            catch (Exception ex)
            {
                log.Warn("Исключение при попытке проверить что пользователь просматривал поручение", ex);
            }
        }

        private void InstructionsTab_DisplayedObjectChanged(object sender, EventArgs e)
        {
        }

        private void CollapseAllNodes()
        {
            // The flag is raised before any node changes and cleared only after EndUpdate, so the
            // per-node expand and collapse handlers stay silent. The state is then saved once by
            // RememberExpandedNodes.
            SettingExpandState = true;
            treeList.BeginUpdate();
            treeList.NodesIterator.DoOperation(node => { node.Expanded = false; });
            treeList.EndUpdate();
            SettingExpandState = false;
            RememberExpandedNodes();
        }

        private void ExpandAllNodes()
        {
            // Mirrors CollapseAllNodes with Expanded set to true. The suppression flag and the
            // single final save work the same way.
            SettingExpandState = true;
            treeList.BeginUpdate();
            treeList.NodesIterator.DoOperation(node => { node.Expanded = true; });
            treeList.EndUpdate();
            SettingExpandState = false;
            RememberExpandedNodes();
        }

        private void CollapseSelectedNodes()
        {
            // Unlike CollapseAllNodes, this does not raise SettingExpandState, so the AfterExpand
            // and AfterCollapse handlers are not suppressed while the nodes change. The final
            // RememberExpandedNodes call records the end state.
            treeList.BeginUpdate();
            SetSelectedNodesExpandedState(false);
            treeList.EndUpdate();
            RememberExpandedNodes();
        }

        private void ExpandSelectedNodes()
        {
            treeList.BeginUpdate();
            SetSelectedNodesExpandedState(true);
            treeList.EndUpdate();
            RememberExpandedNodes();
        }

        private void SetSelectedNodesExpandedState(bool state)
        {
            // Each selected ID is mapped to its tree node. IDs with no node are skipped, and every
            // other node has its whole subtree set before the node itself.
            foreach (var instructionId in FullSelectionIds)
            {
                var node = FindTreeListNodeById(instructionId);
                if (node == null)
                {
                    continue;
                }
                SetChildNodesExpandedState(node, state);
                node.Expanded = state;
            }
        }

        private void SetChildNodesExpandedState(TreeListNode node, bool state)
        {
            // Walks the children depth-first through FirstNode and NextNode, so the recursion is
            // as deep as the subtree below the node.
            var child = node.FirstNode;
            while (child != null)
            {
                child.Expanded = state;
                SetChildNodesExpandedState(child, state);
                child = child.NextNode;
            }
        }

        private void SetExpandCollaseButtonVisibility(bool visibility)
        {
            var buttons = new[] { _buttonExpand, _buttonCollapse, _buttonExpandAll, _buttonCollapseAll };
            foreach (var button in buttons)
            {
                // Visibility and Enabled are tied together, so a hidden button is also disabled
                // and its shortcut cannot fire it.
                button.Visibility = visibility ? BarItemVisibility.Always : BarItemVisibility.Never;
                button.Enabled = visibility;
            }
        }

        private TreeListNode FindTreeListNodeById(long id)
        {
            // Searches the tree by the value of the "ID" field. Returns null when no node matches.
            return treeList.FindNodeByFieldValue("ID", id);
        }

        //Обработчики кликов меню
        private void InstructionMarkAsRead()
        {
            try
            {
                // Only Instruction objects in the grid's full selection are changed, because
                // OfType drops anything else. Any exception is logged and shown to the user
                // instead of being propagated.
                var list = grid.FullSelection.OfType<Instruction>();
                foreach (var instruction in list)
                {
                    instruction.IsUserAViewer = true;
                }
                UpdateBarItemsStatusUnsafe();
            }
            catch (Exception ex)
            {
                log.Error("InstructionMarkAsRead: ", ex);
                ResourceMessageBox.ShowError(this, ex.Message);
            }
        }

        private void InstructionMarkAsUnread()
        {
            try
            {
                // Same flow as InstructionMarkAsRead, but it sets IsUserAViewer to false.
                var list = grid.FullSelection.OfType<Instruction>();
                foreach (var instruction in list)
                {
                    instruction.IsUserAViewer = false;
                }

                UpdateBarItemsStatusUnsafe();
            }
            catch (Exception ex)
            {
                log.Error("InstructionMarkAsUnread: ", ex);
                ResourceMessageBox.ShowError(this, ex.Message);
            }
        }

        private void InstructionChangeReaded()
        {
            // A null selection does nothing. Negative IDs in the selection are skipped before the
            // instructions are fetched from _controller.
            if (FullSelectionIds == null)
            {
                return;
            }

            var instructions = new List<Instruction>();
            foreach (var id in FullSelectionIds)
            {
                if (id >= 0)
                {
                    instructions.Add(_controller.GetInstructionByID(id));
                }
            }

            bool isViewed;
            // The read state is changed through the window manager for the whole list at once. The
            // bar items are then updated and the grid is refreshed so the new state appears.
            BaseView.WindowManager.ChangeInstructionsReaded(instructions, null, out isViewed);
            UpdateBarItemsStatusUnsafe();
            RefreshGrid();
        }

        private void InstructionProperties()
        {
            // SelectedObject is passed through an "as" cast, so a selection that is not an
            // IBusinessObject reaches OpenProperties as null.
            BaseView.WindowManager.OpenProperties(SelectedObject as IBusinessObject);
        }

        private void InstructionCreateReport()
        {
            BaseView.WindowManager.CreateNewReport(SelectedObject as Instruction);
        }

        private void InstructionTakeReport()
        {
            BaseView.WindowManager.TakeReport(SelectedObject as Instruction);
            // The grid is refreshed after the report is taken, so the list reflects any change
            // made by the window manager.
            RefreshGrid();
        }

        private void InstructionForwardAsReport(object sender, ItemClickEventArgs e)
        {
            BaseView.WindowManager.ForwardInstruction(e.Item, SelectedObject as Instruction, true, true);
        }

        private void OpenInstructionEds(object sender, ItemClickEventArgs e)
        {
            // Opens the same properties window as InstructionProperties, but directly on the
            // "tabPageEDS" tab.
            BaseView.WindowManager.OpenPropertiesOnTab(SelectedObject as IBusinessObject, "tabPageEDS");
        }

        private void SwitchPopupMenuContext()
        {
            // BeginUpdate and EndUpdate batch the handler swap and the menu binding.
            _popupMenuInstruction.BeginUpdate();

            switch (_controller.CurrentViewType)
            {
                case ViewTypes.Grid:
                    // The other view's BeforePopup handler is removed before this view's handler
                    // is added. Removing a handler that is not subscribed is a no-op for C#
                    // events.
                    _popupMenuInstruction.BeforePopup -= OnTreeListBeforePopup;
                    _popupMenuInstruction.BeforePopup += grid.PopupMenu_BeforePopup;
                    Manager.SetBarPopupMenu(grid, _popupMenuInstruction);
                    break;
                case ViewTypes.TreeList:
                    _popupMenuInstruction.BeforePopup -= grid.PopupMenu_BeforePopup;
                    _popupMenuInstruction.BeforePopup += OnTreeListBeforePopup;
                    Manager.SetBarPopupMenu(treeList, _popupMenuInstruction);
                    // In tree view, the menu is also bound to NoElementsStub, so it stays
                    // available when the tree has no rows.
                    Manager.SetBarPopupMenu(NoElementsStub, _popupMenuInstruction);
                    break;
            }

            // The expand and collapse buttons are shown only for the tree view. Any other view
            // type hides and disables them.
            SetExpandCollaseButtonVisibility(_controller.CurrentViewType == ViewTypes.TreeList);
            _popupMenuInstruction.EndUpdate();
        }

        private bool UserHasDisplayAllInstructionRights()
        {
            // if current document is null return false
            if (DisplayedDocument == null)
            {
                return false;
            }
            // The right is computed once and kept in a nullable field, so later calls do not query
            // DisplayedDocument again until something resets the field. With no document, the
            // method returns false and caches nothing.
            if (!_userHasDisplayAllInstructionsRight.HasValue)
            {
                _userHasDisplayAllInstructionsRight = (bool)DisplayedDocument.CheckDisplayAllInstructionsRight();
            }
            return _userHasDisplayAllInstructionsRight.Value;
        }

        private bool UserHasDisplayProjectInstructionRights()
        {
            // if current document is null return false
            if (DisplayedDocument == null)
            {
                return false;
            }
            // Uses the same lazy caching as UserHasDisplayAllInstructionRights, but for the
            // project-instructions right.
            if (!_userHasDisplayProjectInstructionsRight.HasValue)
            {
                _userHasDisplayProjectInstructionsRight = (bool)DisplayedDocument.CheckDisplayProjectInstructionsRight();
            }
            return _userHasDisplayProjectInstructionsRight.Value;
        }

        private Instruction GetInstructionRelationObjectCached(Instruction instruction)
        {
            var id = instruction.ID;
            // Makes sure a cache entry exists before it is read. Creating the entry also
            // subscribes to the instruction's change events.
            if (!_cachedInstructionData.ContainsKey(id))
            {
                AssureInstructionEventsSubscriptions(new[] { instruction });
            }
            var cacheEntry = _cachedInstructionData[id];
            // Once the relation object is loaded, the cached value is returned, even if it is
            // null. ClearInstructionCache resets the flag, so the next call loads it again.
            if (cacheEntry.RelationObjectLoaded)
            {
                return cacheEntry.RelationObject;
            }

            // SetRelationObject fills instruction.RelationObject, and the cache entry then
            // remembers that result.
            instruction.SetRelationObject();
            cacheEntry.RelationObjectLoaded = true;
            cacheEntry.RelationObject = instruction.RelationObject;
            return instruction.RelationObject;
        }

        private void AssureInstructionEventsSubscriptions(IEnumerable<IInstruction> instructionsToCache)
        {
            // An instruction needs a new entry when its ID has no entry yet, or when the entry
            // holds a different object instance for that ID. The comparison is by reference,
            // because != on an interface type cannot use an overloaded operator.
            var instructionsToSubscribe = (from instruction in instructionsToCache
                                           where !_cachedInstructionData.Keys.Contains(instruction.ID)
                                                 || _cachedInstructionData[instruction.ID].Instruction != instruction
                                           select instruction).ToList();

            // ToList has already run, so if the same new instruction appears twice in the input,
            // both copies pass the filter. The second pass then disposes the first pass's
            // subscriptions and replaces its entry.
            foreach (var instruction in instructionsToSubscribe)
            {
                var documentSubscriptions = new DisposableList();
                documentSubscriptions.Add(new ObjectChangedSubscription(instruction, InstructionObjectChanged));
                var cachedInstructionEntry = new InstructionCacheEntry(instruction, documentSubscriptions);

                var id = instruction.ID;
                InstructionCacheEntry existingEntry;
                if (_cachedInstructionData.TryGetValue(id, out existingEntry))
                {
                    // The old entry's subscriptions are disposed before it is replaced, so the
                    // stale instance stops calling InstructionObjectChanged.
                    existingEntry.Subscriptions.Dispose();
                    _cachedInstructionData[id] = cachedInstructionEntry;
                }
                else
                {
                    _cachedInstructionData.Add(id, cachedInstructionEntry);
                }
            }
        }

        private void ClearInstructionCache(long instructionId)
        {
            InstructionCacheEntry instructionCacheEntry;
            // Unknown IDs are ignored. For a known ID, the entry and its subscriptions stay in
            // place, and only the relation object is forgotten so it is loaded again on the next
            // request.
            if (_cachedInstructionData.TryGetValue(instructionId, out instructionCacheEntry))
            {
                instructionCacheEntry.RelationObjectLoaded = false;
                instructionCacheEntry.RelationObject = null;
            }
        }

        #region Control events
        private void _instructionTypeToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // Only the tree list gets these tooltips. For any other control, e.Info is left
            // untouched.
            if (e.SelectedControl != treeList)
                return;

            TreeListHitInfo hitInfo = treeList.CalcHitInfo(e.ControlMousePosition);
            string toolTip = null;
            switch (hitInfo.HitInfoType)
            {
                case HitInfoType.Indicator:
                    // On the row indicator, a DBNull sheaf type gives no tooltip. Otherwise the
                    // parsed ID selects a resource key, which is read from the
                    // "BusinessObjectsGroup" group.
                    object obj = hitInfo.Node[_treeListViewModel.SheafTypeIdFieldName];
                    if (Convert.IsDBNull(obj))
                        return;

                    string loc_id = _sheafTypeToToolTipResource[int.Parse((string)obj)];
                    toolTip = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", loc_id);
                    break;
                case HitInfoType.Cell:
                    if (hitInfo.Column == null)
                        break;

                    // For a cell in the StateName column, the cell's own text becomes the tooltip.
                    // Any other column gives no tooltip.
                    if (hitInfo.Column.FieldName == "StateName")
                        toolTip = CommonUtils.ConvertTo<string>(hitInfo.Node["StateName"]) ?? string.Empty;

                    break;
            }

            // A null or empty text leaves e.Info unset, so no tooltip is shown.
            if (string.IsNullOrEmpty(toolTip)) return;

            // The info object carries the node and the column, which the tooltip controller uses
            // to tell one hover target from another.
            var info = new TreeListCellToolTipInfo(hitInfo.Node, hitInfo.Column, null);
            e.Info = new ToolTipControlInfo(info, toolTip);
        }

        private void SplitterControlOnSplitterMoved(Object sender, EventArgs e)
        {
            // The position is stored only while both panels are visible. Auto mode stores nothing.
            if (splitterControl.PanelVisibility != SplitPanelVisibility.Both)
            {
                return;
            }
            switch (PreviewMode)
            {
                case InstructionListPreviewMode.Auto:
                    break;
                case InstructionListPreviewMode.Bottom:
                    // Bottom and Right previews keep separate remembered positions, in the Y and X
                    // parts of _splitterPos.
                    _splitterPos.Y = splitterControl.SplitterPosition;
                    break;
                case InstructionListPreviewMode.Right:
                    _splitterPos.X = splitterControl.SplitterPosition;
                    break;
            }
        }

        private void grid_SelectionChanged(object sender, EventArgs e)
        {
            // Bar item states are updated before listeners hear of the new selection.
            UpdateBarItemsStatusUnsafe();
            FireSelectedObjectChanged();
        }

        
        private void treeList_SelectionChanged(object sender, EventArgs e)
        {
            // Same order as grid_SelectionChanged, so both views notify their listeners the same
            // way.
            UpdateBarItemsStatusUnsafe();
            FireSelectedObjectChanged();
        }

        #endregion

        protected override void ObjectChanged(IList<IDataMember> members)
        {
            // When an object is displayed, the grid and its configuration node are passed to
            // GridSettingsManager.SetGridSettings before the base class handles the change.
            if (DisplayedObject != null)
            {
                GridSettingsManager.SetGridSettings(grid.ConfigurationNode, grid.Grid);
            }
            base.ObjectChanged(members);
        }

        private void InstructionObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            // Any change to a subscribed instruction drops its cached relation object.
            var instruction = e.Source as IInstruction;
            ClearInstructionCache(instruction.ID);
        }

        private void ObjectGuidChanged(object sender, ObjectGuidChangedEventArgs e)
        {
            // The GUID change is handled only when the sender is an instruction. The old and new
            // UIDs are converted to long IDs.
            if (sender is IInstruction)
            {
                var oldId = CommonUtils.ConvertTo<long>(e.OldUid);
                var newId = CommonUtils.ConvertTo<long>(e.NewUid);
                long result;
                // Only the first mapping recorded for an old ID is kept. Later changes from the
                // same old ID are ignored.
                if (!_changedIdSubstitutions.TryGetValue(oldId, out result))
                {
                    _changedIdSubstitutions.Add(oldId, newId);
                }

                // The cache is cleared under the old ID. The entry itself stays keyed by the old
                // ID.
                ClearInstructionCache(oldId);
            }
        }
    }
}
