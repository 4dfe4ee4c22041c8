/*
 * Keeps a grid view's focused row and selection across model reloads, grouping, filtering, sorting
 * and deletions. View events feed the Save methods, which store the focused and selected object
 * keys in a GridViewSelectionContext keyed by object list, displayed group and parent vocabulary.
 * Model-change and operation-end events call RestoreFocusAndSelection, which reads those keys back
 * and applies them to the rows now shown. The flags _allowProcessEvent, _waitChangedEvent and the
 * _process markers suppress saving during a restore, reload, grouping or filtering, so the view's
 * own focus changes don't overwrite stored state. ConnectToList must be called before saving can
 * take effect, and a GUID subscription on the focused object keeps its stored key current.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Subscribers;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.CommonTypes;
using log4net;

namespace TalbeVia.SmartControls
{
    public class SelectionFocusStorePresenter : ISelectionFocusStorePresenter, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IListWithFocusView _view;

        private IObjectList _objectList;
        /// <summary>
        /// Stores focus and selection per object list, group key and parent vocabulary.
        /// </summary>
        internal readonly GridViewSelectionContext _selectionFocusContext = new GridViewSelectionContext();

        /// <summary>
        /// Cleared while this presenter moves focus or selection itself, so the view events this
        /// raises are ignored. It is always reset in a finally block.
        /// </summary>
        private bool _allowProcessEvent = true;

        /// <summary>
        /// Map from row key to position, taken at the previous restore. It is used to find a
        /// neighbouring row when the focused row has disappeared.
        /// </summary>
        private Dictionary<CompoundKey, int> _rowsMap;
        private bool _processRestoreDataAndFocus;
        private bool _processGrouping;
        private bool _processFiltering;
        /// <summary>
        /// Set between ModelChanging and ModelChanged, or when focus changes on an empty list.
        /// While it is set, nothing is saved or restored.
        /// </summary>
        private bool _waitChangedEvent;
        /// <summary>
        /// Key of an object added before it appeared in the view. It is applied on the next
        /// ModelChanged if the object is listed by then.
        /// </summary>
        private CompoundKey _lastAddedObject;

        /// <summary>
        /// Holds the GUID-change subscription for the currently focused object. It is disposed and
        /// replaced whenever focus is rewritten.
        /// </summary>
        private readonly DisposableList _guidSubscription;

        /// <summary>
        /// Model, container and other view events are subscribed here. Focus, selection and
        /// operation events go through SubscribeEvents so that Dispose(true) can remove them as a
        /// group.
        /// </summary>
        public SelectionFocusStorePresenter(IListWithFocusView view)
        {
            _lastAddedObject = null;
            _waitChangedEvent = false;
            _processFiltering = false;
            _processRestoreDataAndFocus = false;
            _view = view;
            _view.ModelChanging += OnViewModelChanging;
            _view.ModelChanged += OnViewModelChanged;
            _view.DisplayedListContainerChanged += OnViewModelChanged;
            _view.AddedObjectToModel += OnViewAddedObjectToModel;
            _view.DisplayedGroupChanged += OnViewDisplayedGroupChanged;
            _guidSubscription = new DisposableList();
            _view.OnStanaloneListSubstitution += OnRewriteKey;
            SubscribeEvents();
        }

        #region Обработка событий

        private void OnViewDisplayedGroupChanged(object sender, DisplayedGroupChangedEventArgs e)
        {
            // When the displayed group changes, the stored state for the new group is restored.
            // AfterFiltering mode makes a missing focused row fall back to the first row.
            var newKey = e.NewGroupkey as CompoundKey;
            var prevousKey = e.PreviosGroupKey as CompoundKey;
            if (newKey != prevousKey)
            {
                RestoreFocusAndSelection(RestoreMode.AfterFiltering);
            }
        }

        private void SubscribeEvents()
        {
            _view.FocusRowChanged += OnViewFocusRowChanged;
            _view.SelectionRowChanged += OnViewSelectionRowChanged;
            _view.StartOperation += OnViewStartOperation;
            _view.EndOperation += OnViewEndOperation;
        }

        private void UnsubscribeEvents()
        {
            _view.FocusRowChanged -= OnViewFocusRowChanged;
            _view.SelectionRowChanged -= OnViewSelectionRowChanged;
            _view.StartOperation -= OnViewStartOperation;
            _view.EndOperation -= OnViewEndOperation;
        }

        private void OnViewAddedObjectToModel(object sender, ListModifyEventArgs e)
        {
            // The added object becomes the stored focus and the sole stored selection before the
            // view is touched.
            RewriteFocus(e.ObjectKey);

            var keys = new List<BusinessObjectKey>
                {
                    new BusinessObjectKey(_objectList.ItemObjectType, e.ObjectKey)
                };

            _selectionFocusContext.SaveSelection(_objectList, keys, _view.DisplayedGroupKey, _view.ParentVocabulary);
            // Events raised by the FocusRow and SelectRows calls below must not save state again.
            _allowProcessEvent = false;
            try
            {
                if (_view.ContainsInList(e.ObjectKey))
                {
                    _view.FocusRow(e.ObjectKey);
                    _view.SelectRows(new[] { e.ObjectKey }, true);
                }
                else
                {
                    // The object is not visible yet, so it is remembered until OnViewModelChanged
                    // can apply it after the model reloads.
                    _lastAddedObject = e.ObjectKey;
                }
            }
            finally
            {
                _allowProcessEvent = true;
            }
        }

        private void OnViewStartOperation(object sender, GridViewOperationEventArgs e)
        {
            if (_allowProcessEvent == false)
                return;
            // Only grouping and filtering have start handlers; sorting is handled only when it
            // ends.
            switch (e.CurrentOperation)
            {
                case EventOperation.RowGrouping:
                    OnViewStartGroupping(sender, e);
                    break;
                case EventOperation.Filtering:
                    OnViewStartFiltering(sender, e);
                    break;
            }
        }

        private void OnViewEndOperation(object sender, GridViewOperationEventArgs e)
        {
            if (_allowProcessEvent == false)
                return;
            switch (e.CurrentOperation)
            {
                case EventOperation.Filtering:
                    OnViewEndFiltering(sender, e);
                    break;
                case EventOperation.RowGrouping:
                    OnViewEndGroupping(sender, e);
                    break;
                case EventOperation.Sorting:
                    OnViewEndSorting(sender, e);
                    break;
            }
        }

        private void OnViewEndFiltering(object sender, EventArgs e)
        {
            // Restore first, then save what the view now shows. The save is skipped while the
            // filter row is visible or groups are changing, so an unfinished filter edit doesn't
            // replace the stored state.
            _processFiltering = false;
            RestoreFocusAndSelection(RestoreMode.AfterFiltering);
            if (_view.CurrentState != GridWithFocusViewState.FilterRowVisible && _view.IsProcessChangingGroups == false)
            {
                SaveFocusAndSelection();
            }
        }

        private void OnViewStartFiltering(object sender, EventArgs e)
        {
            _processFiltering = true;
        }

        private void OnViewEndGroupping(object sender, EventArgs e)
        {
            _processGrouping = false;
            RestoreFocusAndSelection();
        }

        private void OnViewStartGroupping(object sender, EventArgs e)
        {
            _processGrouping = true;
        }

        private void OnViewEndSorting(object sender, EventArgs e)
        {
            // Sorting is ignored while the list is loading or has no LoadState.
            if (_objectList != null && _objectList.LoadState!=null && _objectList.LoadState.IsLoading == false)
            {
                RestoreFocusAndSelection(RestoreMode.AfterSorting);
            }
        }

        private void OnViewSelectionRowChanged(object sender, EventArgs e)
        {
            if (_allowProcessEvent == false)
                return;
            // Selection is saved only when no restore, grouping or filtering is under way and a
            // connected list is not loading.
            if (_processRestoreDataAndFocus || _processGrouping || _processFiltering || _objectList == null)
            {
                return;
            }
            if (_objectList.LoadState.IsLoading )
            {
                return;
            }
            SaveSelection();
        }

        private void OnViewFocusRowChanged(object sender, EventArgs e)
        {
            if (_allowProcessEvent == false)
                return;
            if (_processRestoreDataAndFocus || _processGrouping || _processFiltering || _objectList == null)
            {
                return;
            }

            // An empty list puts the presenter into the waiting state, which blocks saving until
            // ModelChanged clears the flag.
            if (_objectList.Count <= 0)
            {
                _waitChangedEvent = true;
            }

            // Focus moves are not stored while the filter row is in input mode.
            if (_objectList.LoadState.IsLoading || _view.CurrentState == GridWithFocusViewState.FilterRowInputMode)
            {
                return;
            }

            SaveFocus();
        }

        #endregion

        #region Методы обработки событий

        private void SaveSelection()
        {
            // The selected view keys are wrapped as BusinessObjectKey with the list's item type
            // before being stored.
            if (_objectList == null || _waitChangedEvent) return;
            var selectedRowsKeys = _view.SelectedRowsKeys;
            if (selectedRowsKeys != null)
            {
                var selectedObjectListKeys = selectedRowsKeys
                    .Select(key => new BusinessObjectKey(_objectList.ItemObjectType, key))
                    .ToList();
                _selectionFocusContext.SaveSelection(
                    _objectList, selectedObjectListKeys, _view.DisplayedGroupKey, _view.ParentVocabulary);
            }
        }

        private void SaveFocus()
        {
            // Skipped while the view reports that the focused row is still changing.
            if (_objectList == null || _waitChangedEvent || 
                _view.CurrentState == GridWithFocusViewState.FocusedRowIsChanging) return;

            var focusedObjKey = _selectionFocusContext
                                   .GetFocusedObjectKey(_objectList, _view.DisplayedGroupKey, _view.ParentVocabulary);
            // With the filter row visible and no stored focus, the view's current focus is not
            // adopted.
            if (focusedObjKey == null && _view.CurrentState == GridWithFocusViewState.FilterRowVisible)
                return;
            var vewKey = _view.FocusedObjectKey;
            RewriteFocus(vewKey);
        }

        /// <summary>
        /// Null keys are ignored. Otherwise the key is stored as focus, and the GUID subscription
        /// moves to the new object if it is IViewable, so a later key change can be rewritten in
        /// the store.
        /// </summary>
        private void RewriteFocus(CompoundKey focusedObjKey)
        {
            if (focusedObjKey != null)
            {
                _selectionFocusContext.SaveFocus(
                    _objectList,
                    new BusinessObjectKey(_objectList.ItemObjectType, focusedObjKey),
                    _view.DisplayedGroupKey, _view.ParentVocabulary);

                _guidSubscription.Dispose();
                var vy = _objectList[focusedObjKey] as IViewable;
                if (vy != null)
                {
                    _guidSubscription.Add(
                        new GuidChangedSubscription(vy, SelectedObjectOnGuidChanged));
                }
            }
        }

        private void SaveFocusAndSelection()
        {
            SaveFocus();
            SaveSelection();
        }

        private void OnRewriteKey(object sender, StandAloneListSubstitutionEventArgs eArgs)
        {
            // Moves the stored state from the original list to the standalone list that replaces
            // it.
            _selectionFocusContext.RewriteKey(
                eArgs.OriginalList, eArgs.StandAloneList, _view.ParentVocabulary);
        }

        /// <summary>
        /// Runs when the focused object's GUID changes. If the stored object already has the new
        /// key, nothing is done. Otherwise the stored keys are rewritten from old to new and the
        /// subscription is renewed on the same viewable.
        /// </summary>
        internal void SelectedObjectOnGuidChanged(object sender, GuidChangedEventArgs e)
        {
            var objectData = 
                _selectionFocusContext.RetrieveObject(_objectList, _view.DisplayedGroupKey, _view.ParentVocabulary);
            if (objectData != null && objectData.ModelKey == e.NewGuid)
                return;
            _guidSubscription.Dispose();
            RewriteChangedObject(e.OldGuid, e.NewGuid);
            _guidSubscription.Add(
                new GuidChangedSubscription(e.Viewable, SelectedObjectOnGuidChanged));
        }

        public IDocumentViewDocument GetSelectedObject()
        {
            // Returns null when no list is connected or the list has no content.
            if (_objectList == null || _objectList._GetContent() == null || _view == null)
                return null;
            return _selectionFocusContext.RetrieveObject(_objectList, _view.DisplayedGroupKey, _view.ParentVocabulary);
        }

        #endregion

        #region Методы восстановления выделенного объекта

        private void RewriteChangedObject(CompoundKey oldKey, CompoundKey newKey)
        {
            // Keys are rewritten under DisplayedList, the same list whose keys were saved.
            _selectionFocusContext
                .Rewrite(DisplayedList,
                         new BusinessObjectKey(DisplayedList.ItemObjectType, oldKey),
                         new BusinessObjectKey(DisplayedList.ItemObjectType, newKey),
                         _view.DisplayedGroupKey, _view.ParentVocabulary);
        }


        /// <summary>
        /// Reads the stored focused key and selection for the current list and group, and applies
        /// them to rows present in the view now. afterDisplayData is passed only to the SelectRows
        /// call used when nothing was focused.
        /// </summary>
        private void RestoreFocusAndSelection(RestoreMode mode = RestoreMode.Default, bool afterDisplayData = false)
        {
            bool isFocused = false; //** признак, был ли установлен фокус при восстановлении ***//
            // Nothing is restored while waiting for ModelChanged.
            if (_waitChangedEvent) return;
            log.DebugFormat("RestoreFocusAndSelection. mode={0}. Starting...", mode);
            _allowProcessEvent = false;
            try
            {
                var focused = _selectionFocusContext.GetFocusedObjectKey(_objectList, _view.DisplayedGroupKey, _view.ParentVocabulary);
                object selectedObjects = _selectionFocusContext.GetSelectedObjectsKeys(_objectList, _view.DisplayedGroupKey, _view.ParentVocabulary);
                // если была сортировка, фокус есть, но сохранилась не правильная выбранная область с предыдущей кнопкой выбора в таблице,
                // то перевыделить фокус поможет лишь это условие.
                // поскольку в таблице нет прямой возможности детекта события кнопки сортировки, то детектируем его с места косвенной проверки
                if (mode == RestoreMode.AfterSorting && _view.CurrentState != GridWithFocusViewState.FilterRowVisible &&
                    (selectedObjects is ICollection<CompoundKey>) && (selectedObjects as ICollection<CompoundKey>).Count > 1 &&
                    focused != null)
                    selectedObjects = new List<CompoundKey>() { focused };
                log.DebugFormat("RestoreFocusAndSelection. mode={0}, focused={1}, selection={2}", mode, focused, Delayed.ToString(()=>
                    {
                        var selected = selectedObjects as ICollection<CompoundKey>;
                        if (selected == null || selected.Count == 0)
                            return null;
                        if (selected.Count == 1)
                            return selected.First();
                        return string.Join(",", selected.Select(i => i.ToString()).ToArray());
                    }));
                {
                    // rowsMap holds the current row positions. _rowsMap holds the previous ones;
                    // it is seeded with the current map on first use and replaced at the end.
                    var rowsMap = _view.GetRowsMap();
                    if (_rowsMap == null)
                        _rowsMap = rowsMap;
                    if (focused != null)
                    {
                        // Only stored selections that are still present in the view are selected
                        // again.
                        var selectedForSelect = new List<CompoundKey>();
                        if (selectedObjects is ICollection<CompoundKey>)
                        {
                            selectedForSelect.AddRange(
                                (selectedObjects as ICollection<CompoundKey>).Where(rowsMap.ContainsKey));
                        }
                        _view.SelectRows(selectedForSelect, true, false);
                        if (rowsMap.ContainsKey(focused))
                        {
                            _view.FocusRow(focused);
                            isFocused = true;
                        } 
                        else if (mode != RestoreMode.AfterFiltering)
                        {
                            // The focused row has vanished, so the search walks forward from its
                            // old position in the previous map and focuses the first later row
                            // still shown. For example, from old position 4, with position 5 gone
                            // and 6 present, the row at 6 gets focus. A key absent from the old
                            // map starts the search at position 1.
                            int position;
                            _rowsMap.TryGetValue(focused, out position);
                            position++;
                            while (_rowsMap.ContainsValue(position))
                            {
                                var prevViewKey = _rowsMap.First(x => x.Value == position).Key;
                                if (rowsMap.ContainsKey(prevViewKey))
                                {
                                    _view.FocusRow(prevViewKey);
                                    isFocused = true;
                                    break;
                                }
                                position++;
                            }
                            
                            // If no later row survives, focus goes to the last row.
                            if (isFocused == false)
                            {
                                _view.FocusLastRow();   
                            }
                        }
                        else
                        {
                            // After filtering, a vanished focused row is replaced by the first
                            // row.
                            _view.FocusFirstRow();                            
                        }

                        // If nothing ended up selected, the focused row is selected.
                        if (_view.SelectedRowsKeys != null && _view.SelectedRowsKeys.Count == 0 
                            && _view.FocusedObjectKey != null)
                        {
                            _view.SelectRows(new[] { _view.FocusedObjectKey }, false);
                        }
                    }
                    else
                    {
                        // With no stored focus, the first row is focused and selected.
                        _view.FocusFirstRow();
                        _view.SelectRows(new[] { _view.FocusedObjectKey }, true, afterDisplayData);
                    }
                    // The current map becomes the previous one for the next restore.
                    _rowsMap = rowsMap;
                }
            }
            finally
            {
                _allowProcessEvent = true;
            }
        }

        /// <summary>
        /// Chooses how a vanished focused row is replaced. AfterFiltering focuses the first row,
        /// while the other modes search forward. AfterSorting also reduces a multi-row selection to
        /// the focused row.
        /// </summary>
        private enum RestoreMode
        {
            Default,
            AfterSorting,
            AfterFiltering
        }

        #endregion

        #region Базовые события

        private void OnViewModelChanging(object sender, EventArgs e)
        {
            // Only a connected list enters the waiting state; a ModelChanging before ConnectToList
            // is ignored.
            if (_objectList != null)
            {
                _waitChangedEvent = true;
            }
        }

        private void OnViewModelChanged(object sender, EventArgs e)
        {
            // _processRestoreDataAndFocus blocks the view's events from saving during the restore.
            // The restored state is then saved back, and the flag is cleared.
            _waitChangedEvent = false;
            _processRestoreDataAndFocus = true;
            
            // Понятие добавляемого в этот момент объекта появилось для того чтобы 
            // корректно обрабатывать события при создании объекта на месте, а не через фильтр, 
            // когда вызов _view.AddedObjectToModel(id) происходит до ожидания события ModelChanged 
            if (_lastAddedObject != null && _view.ContainsInList(_lastAddedObject))
            {
                RewriteFocus(_lastAddedObject);
            }
            // The pending added key is cleared whether or not it was found.
            _lastAddedObject = null;
            RestoreFocusAndSelection();
            SaveFocusAndSelection();
            _processRestoreDataAndFocus = false;
        }

        /// <summary>
        /// Сохраненный список объектов.
        /// </summary>
        public IObjectList DisplayedList
        {
            get
            {
                return _objectList;
            }
        }

        /// <summary>
        /// Only swaps the list reference. Focus and selection are not restored until the next model
        /// change or refresh.
        /// </summary>
        public void ConnectToList(IObjectList list)
        {
            _objectList = list;
        }

        public void RefreshFocusAndSelection(bool afterDisplayData)
        {
            // Restores only when the list has content.
            if (DisplayedList._GetContent() != null)
            {
                _processRestoreDataAndFocus = true;
                if (afterDisplayData)
                {
                    // After data is displayed, the previous map is reset to the current rows, so
                    // the forward search uses current positions.
                    _rowsMap = _view.GetRowsMap();
                }
                RestoreFocusAndSelection(RestoreMode.Default, afterDisplayData);
                _processRestoreDataAndFocus = false;
            }
        }

        public void DisconectList()
        {
            // Clears the list and the previous row map, and ends any wait for ModelChanged.
            _objectList = null;
            _rowsMap = null;
            _waitChangedEvent = false;
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeEvents();
            }
            _view.ModelChanging -= OnViewModelChanging;
            _view.ModelChanged -= OnViewModelChanged;
            _view.DisplayedListContainerChanged -= OnViewModelChanged;
            _guidSubscription.Dispose();
        }

        #endregion

        /// <summary>
        /// Удалить не закомиченные удаления из списка
        /// </summary>
        public void DeleteRows(IEnumerable<long> objIDs)
        {
            // Rows are deleted in the view by ID, and IDs without a row are skipped. Stored focus
            // and selection are then reapplied, and the resulting focus is saved.
            foreach (long delete in objIDs)
            {
                var row = _view.GetRowByID(delete);
                if (row != null)
                {
                    row.Delete();
                }
            }
            RefreshFocusAndSelection(false);
            SaveFocus();
        }

        #endregion
    }
}
