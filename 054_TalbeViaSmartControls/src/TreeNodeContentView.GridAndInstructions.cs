/*
 * Shows and updates the main content area of a tree-based object browser. The area is one of four
 * views (plain grid, tree, grouped grid, folder list), and only the visible one is refreshed.
 * Filter text, row selection and search all go through the plain grid wrapper. Vocabulary entries
 * can be opened or closed after confirmation and a rights check. Instruction commands act on the
 * grid's full selection and pass the work to the window manager or to the Instruction objects,
 * then patch or reload the affected rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.Security.Client;
using log4net;
using UIExtensions = TalbeVia.SmartControls.Interfaces.UIExtensions;
using static TalbeVia.BusinessObjects.Instruction;
using static TalbeVia.BusinessObjects.Instruction.DocumentOperationResult;

namespace TalbeVia.SmartControls {
    public sealed partial class TreeNodeContentView : DragDropView, ITreeNodeContentView {
        /// <summary>
        /// Shows or hides the grid's group-by panel; the value lives only in the grid options, so
        /// nothing else tracks it.
        /// </summary>
        public bool ExtraGroupAreaVisible {
            get {
                return grid.Grid.OptionsView.ShowGroupPanel;
            }
            set {
                grid.Grid.OptionsView.ShowGroupPanel = value;
            }
        }

        public ITreeView TreeView {
            get { return _treeView; }
            set {
                // The equality guard keeps the back-reference from being reassigned on redundant
                // sets; the value must not be null, because its NodeContentView is set to this
                // view.
                if (_treeView != value) {
                    _treeView = value;
                    _treeView.NodeContentView = this;
                }
            }
        }

        /// <summary>
        /// Отображает содержимое предварительно выбранного объекта
        /// </summary>
        public void DisplayFolderContent(ListViewItem[] items) {
            // The other three views are hidden and DisplayedObject is cleared, so later refreshes
            // and commands do not act on the object shown before the folder list.
            grid.Hide();
            tree.Hide();
            groupedGrid.Hide();
            DisplayedObject = null;

            // BeginUpdate/EndUpdate wrap the clear and refill so the list view repaints once
            // instead of once per added item.
            listView.BeginUpdate();
            listView.Clear();
            listView.Items.AddRange(items);
            listView.EndUpdate();
            listView.Show();
        }

        private void foldersListView_DoubleClick(object sender, EventArgs e) {
            if (_treeView != null && listView.FocusedItem != null) {
                // The item's Tag is turned into a string and used as the key for focusing the
                // matching tree node.
                _treeView.FocusNodeByInfo(listView.FocusedItem.Tag.ToString());
            }
        }

        public void ApplyStringFilter(string rowFilter) {
            string filter = "";
            // The grid source may be a DataTable or a DataView; both are checked for an "Actual"
            // column, and when one is found only rows marked '+' are kept.
            if (grid.Grid.DataSource is DataTable) {
                if ((grid.Grid.DataSource as DataTable).Columns.Contains("Actual")) {
                    filter = "Actual = '+' ";
                }
            }
            else if (grid.Grid.DataSource is DataView) {
                if ((grid.Grid.DataSource as DataView).Table.Columns.Contains("Actual")) {
                    filter = "Actual = '+' ";
                }
            }

            if (rowFilter != "") {
                // Example: with an Actual column and rowFilter "Name LIKE 'A%'", the result is
                // "Actual = '+'  AND (Name LIKE 'A%')"; without the column it is just the caller's
                // text. An empty rowFilter leaves only the Actual condition, or nothing.
                if (!filter.Equals(""))
                    filter += " AND (" + rowFilter + ")";
                else
                    filter += rowFilter;
            }

            grid.ApplyStringFilter(filter);
            // Only the caller's part of the filter is stored, not the combined text with the
            // Actual condition.
            RowFilter = rowFilter;
        }

        private void ApplyCurrentFilter() {
            // Reads the filter currently set on the data source back into RowFilter and applies it
            // again, so a reload keeps the rows the user had filtered.
            if (grid.Grid.DataSource is DataTable) {
                RowFilter = (grid.Grid.DataSource as DataTable).DefaultView.RowFilter;
            }
            else if (grid.Grid.DataSource is DataView) {
                RowFilter = (grid.Grid.DataSource as DataView).RowFilter;
            }

            grid.ApplyStringFilter(RowFilter);
        }

        /// <summary>
        /// Очищает строковый фильтр
        /// </summary>
        public void ClearStringFilter() {
            // Only the stored text is cleared; the grid keeps its filter until it is applied
            // again.
            RowFilter = string.Empty;
        }

        /// <summary>
        /// Проверка возможности создания объекта
        /// </summary>
        public void EnsureVocabularyCreate() { }

        /// <summary>
        /// Удалить выбранную строку из грида
        /// </summary>
        public void DeleteSelectedDataRow() {
            DataRow row = grid.FocusedRow;
            // Delete marks the row as deleted and AcceptChanges then removes it from the table, so
            // no pending change is left for a later save.
            row.Delete();
            row.AcceptChanges();
        }

        /// <summary>
        /// Удалить строку из грида
        /// </summary>
        public void DeleteDataRowsById(IEnumerable<long> objIDs) {
          grid.DeleteRows(objIDs);
        }

        public void SelectFocusedRow() {
            // IsValidRowHandle prevents a select call when no row is focused, for example on an
            // empty grid.
            if (grid.gridView.IsValidRowHandle(grid.gridView.FocusedRowHandle))
                grid.gridView.SelectRow(grid.gridView.FocusedRowHandle);
        }

        public List<ColumnProperties> GetColumnProperties() {
            var result = new List<ColumnProperties>();
            for (int i = 0; i < grid.gridView.Columns.Count; i++) {
                // AllowChange mirrors whether the column may appear in the customization form, so
                // hidden system columns are reported as fixed.
                var colProperty = new ColumnProperties {
                                                         Visible = grid.gridView.Columns[i].Visible,
                                                         AllowChange = grid.gridView.Columns[i].CanShowInCustomizationForm,
                                                         Caption = grid.gridView.Columns[i].Caption,
                                                         FieldName = grid.gridView.Columns[i].FieldName
                                                       };
                result.Add(colProperty);
            }
            return result;
        }

        /// <summary>
        /// текущие выделенные элеменыт
        /// </summary>
        public DataTable GetSelectedTable() {
            var rows = grid.SelectedRows;
            // Returns null, not an empty table, when nothing is selected.
            if (rows == null || rows.Count == 0)
                return null;

            // Clone copies only the schema of the source table; each selected row's values are
            // then added through ItemArray as new rows, so the result does not share rows with the
            // grid.
            DataTable result = rows[0].Table.Clone();
            foreach (var row in rows) {
                result.Rows.Add(row.ItemArray);
            }
            return result;
        }

        public void RefreshStringHeight(double height) {
            // Example: a default height of 17 and a factor of 1.5 give 25.5, which Convert.ToInt32
            // rounds to the even value 26.
            grid.Grid.RowHeight = Convert.ToInt32(grid.DefaultRowHeight*height);
        }

        public void RefreshSort(object[] sortParams) {
            // sortParams[0] is the field name and sortParams[1] the sort order; any existing sort
            // is replaced by this single column.
            var gridColumnSortInfoArray = new[] { // match column to field name   
              new GridColumnSortInfo(grid.Grid.Columns[sortParams[0].ToString()], (ColumnSortOrder)sortParams[1]) };
            grid.Grid.SortInfo.ClearAndAddRange(gridColumnSortInfoArray);
        }

        public void RefreshAutoAllocation() {
            grid.Grid.BestFitColumns();
        }

        public void RefreshGridItems(params long[] ids) {}

        public void RefreshEntireGrid() {
            // A full refresh without force, so a document-search folder is not reloaded.
            RefreshGrid(false);
        }

        /// <summary>
        /// Обновляет список объектов в Grid, либо полностью либо частично (для отображения объектов Storable)
        /// </summary>
        /// <param name="entityName">Название сущности, для которой была необходимость перезагрузки</param>
        /// <param name="ids">Указатели на конкретные объекты</param>
        public void RefreshGrid(string entityName, params long[] ids) {
            // A partial reload is used only for fewer than 20 ids on a visible grid. Example: 5
            // ids reload just those rows, while 20 ids or a null array reload the whole view. In a
            // document-search folder a small set reloads nothing.
            if (ids != null && ids.Length < 20 && grid.Visible) {
                // если объект найден то обновим его в таблице
                if (!grid.IsDocSearchFolder) grid.ReloadObjects(false, entityName, ids);
            }
            else {
                // обновим все
                RefreshGrid(false);
            }
        }

        /// <summary>
        /// Обновление списка
        /// </summary>
        public void RefreshGrid(bool forceRefresh) {
          try {
            if (grid.Visible) {
              try {
                // Document-search folders reload only when forced.
                if (!grid.IsDocSearchFolder || forceRefresh) grid.Reload();
              }
              catch (Exception exc) {
                log.Error("Возникла ошибка при поптыке обновить грид: ", exc);
                // A reload failure is reported as a filter SQL text error, but execution goes on,
                // so the current filter is still reapplied and the groups collapsed.
                ResourceMessageBox.ShowError(this, "errIncorrectFilterSQLText");
              }
              ApplyCurrentFilter();
              // Groups are collapsed after every reload so the grouped grid starts from a compact
              // state.
              if (grid.Grid.GroupCount > 0) grid.Grid.CollapseAllGroups();
            } else {
              // When the plain grid is hidden, the tree reloads itself and the grouped grid is
              // rebuilt from DisplayedObject; the folder list is not refreshed here.
              if (tree.Visible)
                tree.Reload();
              else {
                if (groupedGrid.Visible)
                  DisplayGroupedGrid(DisplayedObject as IObjectList);
              }
            }
          } catch (Exception exc) {
            // Any failure outside the grid reload, including in the tree or grouped grid, is
            // logged and shown instead of being thrown to the caller.
            log.Error("RefreshGrid: ", exc);
            ResourceMessageBox.ShowError(this, exc.Message);
          }
        }

        /// <summary>
        /// Поиск значения в заданной колонке
        /// </summary>
        /// <param name="indexFrom">ряд начала поиска</param>
        /// <param name="searchText">текст поиска</param>
        /// <param name="columnName">имя колонки</param>
        /// <returns>следующий номер ряда от очередного найденного значения</returns>
        public int SearchTextFrom(int indexFrom, string searchText, string columnName) {
            // The search compares display text as a prefix, starting at indexFrom. The first match
            // is focused and selected and its index returned; 0 is returned when nothing matches.
            grid.Grid.ClearSelection();
            for (int i = indexFrom; i < grid.Grid.RowCount; i++) {
                if (grid.Grid.GetRowCellDisplayText(i, columnName).StartsWith(searchText)) {
                    grid.Grid.FocusedRowHandle = i;
                    grid.Grid.SelectRow(i);
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Поиск по всем колонкам
        /// </summary>
        public void SearchTextInAll(int indexFrom, string searchText) {
            grid.Grid.ClearSelection();
            // Every row from indexFrom onward is checked. The break only leaves the column loop,
            // so each matching row gets selected and focus ends on the last match.
            for (int i = indexFrom; i < grid.Grid.RowCount; i++) {
                for (int j = 0; j < grid.Grid.Columns.Count; j++) {
                    if (grid.Grid.GetRowCellDisplayText(i, grid.Grid.Columns[j].FieldName).StartsWith(searchText)) {
                        grid.Grid.FocusedRowHandle = i;
                        grid.Grid.SelectRow(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Вызов переименования объекта
        /// </summary>
        public void ChangeTreeObject(object sender, ItemClickEventArgs e) {
            tree.RenameObject(sender, e);
        }

        /// <summary>
        /// Создать дерево
        /// </summary>
        public void CreateTreeObject(IStorableBusinessObject obj) {
            tree.CreateObject(obj);
        }

      /// <summary>
      /// Установить фокус
      /// </summary>
      public void SetFocus() {
          // Reselects the focused row only when an object is selected, so the grid shows the
          // selection highlight again.
          if (SelectedObject != null) grid.Grid.SelectRow(grid.Grid.FocusedRowHandle);
        }

        #region Справочники
        private bool SelectedObjectIsNotClosed() {
            // Returns false when the object has no StateID attribute, and otherwise true unless
            // StateID equals 5.
            var storable = SelectedObject as IStorable;
            if (storable == null || !storable.Attributes.Contains("StateID"))
                return false;
            return storable.Attributes.GetInt("StateID") != 5;
        }

        private bool IsClosedObjectsShowing() {
            // The plain grid's correspondent panel takes priority when both are visible; the
            // grouped grid is checked only otherwise.
            if (grid.Visible && grid.CorrespondentPanelVisible)
                return grid.CorrespondentFilter == CorrespondentFilter.Closed;

            return groupedGrid.Visible
              && groupedGrid.Grid.CorrespondentPanelVisible
              && groupedGrid.Grid.CorrespondentFilter == CorrespondentFilter.Closed;
        }

        private bool SelectedObjectIsLocked() {
            var storable = SelectedObject as IStorable;
            if (storable == null || !storable.Attributes.Contains("StateID"))
                return false;
            // Returns true only when StateID equals 3; objects without that attribute count as not
            // locked.
            return storable.Attributes.GetInt("StateID") == 3;
        }

        private void SetVocabularyStatusClose() {
            SetOpenClosedState(5m, "qstCloseVocabularyItem");
        }

        private void SetVocabularyStatusOpen() {
            SetOpenClosedState(1m, "qstOpenVocabularyItem");
        }

        private void SetOpenClosedState(decimal state, string questionResource) {
            // The steps run in order: confirm with the user, check the right on the displayed
            // list, load the full attributes, set State, save, then refresh the row. Leaving any
            // step early leaves the object unchanged.
            var vocItem = SelectedObject as IStorable;
            if (vocItem == null)
                return;

            if (!AskForConfirmation(vocItem, questionResource))
                return;

            // проверим доступ к операции над текущим списком
            var list = DisplayedObject as IModifiableList;
            if (list == null)
                return;
            // The state chooses both the right and the message key. Example: 1m checks "OPEN" and,
            // if that is denied, shows "errNoRightsVocOpen"; any other value checks "CLOSE".
            if (!VocabulariesLists.HasRightOnList(list.ItemObjectType, state == 1m ? "OPEN" : "CLOSE")) {
                ResourceMessageBox.ShowError(this, TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errNoRightsVoc" + (state == 1m ? "Open" : "Close")));
                return;
            }
                        
            if (vocItem.Attributes.Contains("State")) {
                // A brief object holds only part of its attributes, so the main group is loaded
                // before State is set and the save writes a complete object.
                if (vocItem.State == ObjectState.Brief) vocItem.LoadGeneric(GroupAttributes.Main);
                vocItem.Attributes["State"] = state;

                try {
                    vocItem.SaveObject();
                } catch (AccessDeniedException exc) {
                    log.Error("SetOpenClosedState()", exc);
                    // Restore undoes the State change in memory, so the shown object matches what
                    // is stored after a failed save.
                    vocItem.Restore();
                    ResourceMessageBox.ShowError(this, TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errNoRightsVoc" + (state == 1m ? "Open" : "Close")));
                    return;
                } catch (Exception exc) {
                  log.Error("SetOpenClosedState()", exc);
                    vocItem.Restore();
                    ResourceMessageBox.ShowError(this, TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errUnableToSaveVocabularyEntry"));
                    return;
                }
            }

            // Only the changed object's row is reloaded, through the partial path of RefreshGrid.
            // This also runs when the object has no State attribute and nothing was saved.
            RefreshGrid(null, new[] {SelectedObject.ID});
        }

        private bool AskForConfirmation(IStorable obj, string questionResource) {
            // The object's Name is filled into the question text; only an explicit Yes confirms.
            string name = obj.Attributes.GetString("Name");
            return ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, questionResource, name) == DialogResult.Yes;
        }

        private void ButtonVocExportXml_ItemClick(object sender, ItemClickEventArgs e) {
            // DisplayedObject is cast straight to SimpleObjectList here, so this handler expects a
            // simple list to be displayed.
            WindowManager.OpenVocExportXmlDialog(this, SelectedObject, ((SimpleObjectList)DisplayedObject).Name, IsTreeVisible);
        }
        #endregion

        #region Поручения

        public void InstructionSendPerson(long user, IWindowInfo windowInfo) {
            bool needRefresh = false;
            IViewableObject[] objects = Grid.FullSelection;
            List<long> refreshDrafts = new List<long>();
            // Each selected instruction gets the given initiator and its own dialog before
            // sending. An exception for one item is logged and shown, and the loop goes on with
            // the rest.
            foreach (IViewableObject item in objects) {
                var instruction = item as Instruction;
                instruction.SetInitiator(user);
                var dialog = WindowManager.CreateCustomDialog();
                try {
                    var res = instruction.Send(dialog, windowInfo);

                    if (res.Successful) {
                        // A failed document operation still counts as a sent instruction, but the user is warned.
                        if (res.DocumentOperationState == DocumentOperationStateType.Error) {
                            MessageBoxButtons buttons;
                            buttons = MessageBoxButtons.OK;
                            ResourceMessageBox.ShowWarning(this, buttons, "wrnDocOperationAdd");
                        }
                        needRefresh = true;
                        // Ids from every successful send are collected, so the drafts are
                        // refreshed once after the loop instead of once per instruction.
                        refreshDrafts.AddRange(instruction.GetRefreshIds());

                    }
                }
                catch (Exception ex) {
                    log.Error("cmdInstrSend:", ex);
                    ResourceMessageBox.ShowError(this, ex.Message);
                }
            }
            if (needRefresh) {
                RefreshDrafts(refreshDrafts.ToArray());
            }
        }

        public void InstructionSend() {
            bool needRefresh = false;
            IViewableObject[] objects = Grid.FullSelection;
            List<long> refreshDrafts = new List<long>();
            foreach (IViewableObject item in objects) {
                var instruction = item as Instruction;
                var dialog = WindowManager.CreateCustomDialog();
                try {
                    // Same flow as InstructionSendPerson, but the initiator is left as it is and
                    // the window info is built from this view.
                    var res = instruction.Send(dialog, new WindowInfo(this));
                    if (res.Successful) {
                        if (res.DocumentOperationState == DocumentOperationStateType.Error) {
                            MessageBoxButtons buttons;
                            buttons = MessageBoxButtons.OK;
                            ResourceMessageBox.ShowWarning(this, buttons, "wrnDocOperationAdd");
                        }
                        needRefresh = true;
                        refreshDrafts.AddRange(instruction.GetRefreshIds());
                    }
                }
                catch (SecurityClientException sce) {
                    // Security errors go to the security helper's own display instead of the
                    // generic error box.
                    SecurityHelper.ShowError(sce, this);
                }
                catch (Exception ex) {
                    log.Error("cmdInstrSend:", ex);
                    ResourceMessageBox.ShowError(this, ex.Message);
                }
            }
            if (needRefresh) {
                RefreshDrafts(refreshDrafts.ToArray());
            }
        }

        public void InstructionOpen(object sender, ItemClickEventArgs e) {
            IViewableObject[] objects = Grid.FullSelection;
            foreach (var item in objects) {
                var instruction = item as Instruction;
                // An instruction with Default binding is switched to Brief before it is opened.
                if (instruction != null && instruction.DocumentBinding == DocumentBindingMode.Default) //нет брифа или связанного Документа
                    instruction.DocumentBinding = DocumentBindingMode.Brief; //опепрация с бриффом                
                if (instruction != null) {
                    // Without the tree, each instruction opens in a card and sets its base folder;
                    // with the tree, the rename handler runs once per selected instruction
                    // instead.
                    if (!IsTreeVisible) {
                        WindowManager.OpenCard(instruction);
                        WindowManager.SelectedInstructionSetBaseFolder(instruction);
                    } else {
                        ChangeTreeObject(sender, e);
                    }
                }
            }
        }

        public void InstructionRead() {
            var selectedInstructions = new List<Instruction>();
            bool changeViewFlagState, countWasChanged;
            IViewableObject[] objects = Grid.FullSelection;
            foreach (var viewableObject in objects) {
                var inst = viewableObject as Instruction;
                if (inst != null)
                    selectedInstructions.Add(inst);
            }
            // Marks every selected instruction as read. The returned flag decides whether the
            // unread count event fires, while the rows are patched in any case and RefreshData
            // repaints them.
            changeViewFlagState = WindowManager.ChangeInstructionsReaded(selectedInstructions, true, out countWasChanged);
            UpdateViewFlagCell(selectedInstructions);
            if (changeViewFlagState) {
                FireUnreadInstructionsCountChanged();
            }
            grid.Grid.RefreshData();
        }

        public bool InstructionChangeReaded() {
            bool countWasChanged;
            var selectedInstrs = new List<Instruction>();
            foreach (var viewableObject in Grid.FullSelection) {
                var inst = viewableObject as Instruction;
                if (inst != null) {
                    selectedInstrs.Add(inst);
                }
            }
            // Passes null instead of true or false. The count event fires every time, and the
            // return value is the window manager's count-changed flag.
            WindowManager.ChangeInstructionsReaded(selectedInstrs, null, out countWasChanged);
            UpdateViewFlagCell(selectedInstrs);
            FireUnreadInstructionsCountChanged();
            return countWasChanged;
        }

        private void UpdateUnreadInstructionStates(object sender, EventArgs e) {
            // The update is posted to the data source's synchronization context, so the grid rows
            // are changed on that context's thread and not on the caller's. The sender is passed
            // along as the post state.
            SessionContext.CurrentContext.DataSource.SyncronizationContext.Post(delegate(object state) {
                var instr = state as Instruction;
                if (instr != null)
                    UpdateViewFlagCell(new Instruction[] { instr });
            }, sender);
        }

        private void UpdateViewFlagCell(IEnumerable<Instruction> instructions) {
            // Only rows already in the grid are patched, found by instruction ID. ReadDate is
            // copied only when it is non-null, so an existing date is not cleared.
            if (grid.Grid.DataSource!=null)
                foreach (var instruction in instructions) {
                    DataRow row = grid.GetRowByID(instruction.ID);
                    if (row != null) {
                        row["ViewFlag"] = instruction.Attributes["ViewFlag"];
                        if (instruction.Attributes["ReadDate"] != null)
                            row["ReadDate"] = instruction.Attributes["ReadDate"];
                        // AcceptChanges keeps these display-only edits from showing up as pending
                        // changes on the row.
                        row.AcceptChanges();
                    }
                }
        }

        public void RefreshFocusedRow() {
            int rowHandle;
            // The first selected row is used; without a selection the focused row is used.
            // Example: nothing focused gives handle -1, which is moved to 0.
            int[] selRows = grid.Grid.GetSelectedRows();
            if (selRows.Length > 0) {
                rowHandle = selRows[0];
            } else {
                rowHandle = grid.Grid.FocusedRowHandle;
                if (rowHandle < 0) rowHandle = 0;
            }

            if (rowHandle <= grid.Grid.RowCount - 1) {
                DataRow row = grid.Grid.GetDataRow(rowHandle);
                // The row is reloaded by the value in its first primary-key column; rows from
                // tables without a primary key are skipped.
                if (row != null && row.Table.PrimaryKey.Length > 0) {
                    long objId = row.AsLong(row.Table.PrimaryKey[0].ColumnName);
                    grid.ReloadObjects(true, null, new long[] { objId });
                }
            }
            // The selection is cleared and the same handle reselected and focused, so after the
            // reload only the refreshed row stays selected.
            grid.Grid.ClearSelection();
            if (rowHandle <= grid.Grid.RowCount - 1) {
                grid.Grid.SelectRow(rowHandle);
                grid.Grid.FocusedRowHandle = rowHandle;
            }
        }

        public void InstructionUnRead() {
            var selectedInstructions = new List<Instruction>();
            bool changeViewFlagState, countWasChanged;
            IViewableObject[] objects = Grid.FullSelection;
            foreach (var viewableObject in objects) {
                var inst = viewableObject as Instruction;
                if (inst != null) selectedInstructions.Add(inst);
            }
            // Mirror of InstructionRead, marking the selection as unread.
            changeViewFlagState = WindowManager.ChangeInstructionsReaded(selectedInstructions, false, out countWasChanged);
            UpdateViewFlagCell(selectedInstructions);
            if (changeViewFlagState) {
                FireUnreadInstructionsCountChanged();
            }
            grid.Grid.RefreshData();
        }

        /// <summary>
        /// Two passes over the selection. The first locks every instruction and stops at the first
        /// failed lock, before any replacement is made. Instructions locked before that failure
        /// are unlocked again. The second pass works only on instructions in State 2 or 3; the
        /// instructions it opens no replacement for are unlocked after it.
        /// </summary>
        public void InstructionReplace() {
            var instructions = new List<Instruction>();
            IViewableObject[] objects = Grid.FullSelection;
            //заблокируем все объекты
            foreach (var viewableObject in objects) {
                var inst = viewableObject as Instruction;
                if (inst != null)
                    if (inst.LockInstruction() < 0) {
                        ResourceMessageBox.ShowError(this, "errInstructionReplaceLock");
                        foreach (var locked in instructions)
                            locked.UnLockInstruction();
                        return;
                    } else {
                        instructions.Add(inst);
                    }
            }
            foreach (var viewableObject in objects) {
                var inst = viewableObject as Instruction;
                if (inst != null) {
                    inst.LoadGeneric(GroupAttributes.Main);
                    int state = inst.Attributes.GetInt("State");
                    // The first instruction not in State 2 or 3 shows a warning naming its state
                    // and ends the pass. Instructions later in the selection are then only
                    // unlocked by the final loop.
                    if (state != 2 && state != 3) {
                        string sStateName = inst.Attributes.GetString("StateName");
                        ResourceMessageBox.ShowWarningFormat(this, MessageBoxButtons.OK, "wrnImpossibleReplaceInstructionBecauseOfState",
                          sStateName);
                        break;
                    }
                    Instruction instr;
                    instr = inst.ReplaceInstruction(InstructionEditType.Replace);
                    // The replacement is locked as well. If that fails the pass stops and the
                    // original stays in the list, so the final loop unlocks it.
                    if (instr.LockInstruction() < 0) {
                        ResourceMessageBox.ShowError(this, "errInstructionReplaceLock");
                        break;
                    }
                    if (instr.DocumentBinding == DocumentBindingMode.Default)
                        instr.DocumentBinding = DocumentBindingMode.Brief;
                    WindowManager.OpenNewInstruction(instr, null);
                    // The opened replacement keeps the lock of the instruction it replaces.
                    instructions.Remove(inst);
                }
            }
            foreach (var locked in instructions)
                locked.UnLockInstruction();
        }

        public void InstructionDelete() {            
                if (ResourceMessageBox.ShowQuestion(this, "textDeleteInstruction", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                    IViewableObject[] objects = Grid.FullSelection;
                    // The window manager deletes the selected instructions and returns the draft
                    // ids to refresh.
                    var refreshDrafts = WindowManager.DeleteInstructionlist(this.FindForm(), objects);
                    if (refreshDrafts.Count >= 0) RefreshDrafts(refreshDrafts.ToArray());
                }
        }

        public DataRow InstructionFindById(Guid id) {
            DataRow row = null;
            var selected = Grid.FullSelection;
            // Looks the id up in the rows of the list selected in the tree; null is returned when
            // that selection is not a SimpleObjectList or has no matching row.
            if (_treeView.SelectedObject is SimpleObjectList) {
                var list = _treeView.SelectedObject as SimpleObjectList;
                row = list._GetContent().Rows.FindEx(id);
        }
            return row;
        }

        public bool InstructionTakeForWork() {
            bool countWasChanged = false;
            IViewableObject[] objects = Grid.FullSelection;
            var instructions = new List<Instruction>();
            foreach (var viewableObject in objects) {
                // Every selected object is cast to Instruction. An instruction whose take-for-work
                // result is non-negative is reloaded and counted as a change.
                var inst = viewableObject.Cast<Instruction>();
                if (inst.InstructionTakeForWork() >= 0) {
                    inst.Load();
                    countWasChanged = true;
                }
                instructions.Add(inst);
            }
            // All selected instructions are refreshed together, including those whose
            // take-for-work call failed.
            UIExtensions.RefreshInstructions(WindowManager, instructions);
            return countWasChanged;
        }

        #endregion
    }
}
