/*
 * Lets the user pick one or several AttributeValue entries, from either a flat grid or a tree.
 * Mode flags kept in _loadMode decide which left-hand control is visible, whether the right-hand
 * grid of chosen entries is open, and whether the entity-type combo is shown. The caller builds
 * the form with the five-argument constructor and feeds data through SetEnabledObjects, and
 * optionally SetSelectTypeList and SetSelection. After the dialog closes, it reads the result
 * through GetSelectedID, GetSelectedObjectsIndexes and GetSelectedText. In multi-select mode the
 * arrow buttons move entries between AvailableItems and SelectedItems, and each handler recomputes
 * button availability from the list counts. The type combo filters the full list kept in
 * _enableObjectsList and reloads it through SetEnabledObjects.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.DisplayedData;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.VisualControls.Interfaces;
using log4net;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraBars;
using DevExpress.XtraLayout.Customization;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.Client.CommonTypes;
using TalbeVia.Repository;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Форма для выбора элементов из списка (одного или нескольких, из списка или из дерева)
    /// </summary>
    public partial class SelectedListForm : FormWithBars, ISelectionForm
    {
        #region свойства и методы

        /// <summary>
        /// Список доступных для выбора элементов
        /// </summary>
        private List<AttributeValue> AvailableItems
        {
            // List bound as the data source of the left grid by ConfigureGrid. SetEnabledObjects
            // replaces it with a fresh list. AvailableToSelected and SelectedToAvailable change it
            // in place between BeginDataUpdate and EndDataUpdate, so the bound grid picks up the
            // change.
            get;
            set;
        }

        /// <summary>
        /// Список выбранных элементов
        /// </summary>
        private List<AttributeValue> SelectedItems
        {
            // Bound to gCtlSelectedItems on the first transfer into it. Its order is the order
            // that GetSelectedObjectsIndexes and buttonOK_Click report. In single-select tree
            // mode, buttonOK_Click also adds the focused node's value here.
            get;
            set;
        }

        /// <summary>
        /// Выбранный ID (для TreeView)
        /// </summary>
        private String SelectedID
        {
            // Id string that ConfigureGrid passes to SelectRowInGrid to refocus a row after
            // binding. SetSelection writes it in grid mode, and gridView1_FocusedRowChanged writes
            // it whenever the user moves focus outside a reload.
            get;
            set;
        }

        #region Настройки формы (режим загрузки)

        /// <summary>
        /// Тип загрузки данных
        /// </summary>
        public LoadModeStruct LoadMode
        {
            get
            {
                return _loadMode;
            }
            set
            {
                // The three flag properties below read and write fields of _loadMode directly.
                // Controls change only when RefreshForm, ConfigureGrid or SetEnabledObjects next
                // read the flags.
                _loadMode = value;
            }
        }

        /// <summary>
        /// Загрузка элементов в TreeViewing-режиме или нет
        /// </summary>
        public Boolean LoadTreeViewMode
        {
            // Chooses the tree over the grid on the left. RefreshForm and SetEnabledObjects show
            // one and hide the other, and most handlers branch on this flag.
            get
            {
                return _loadMode.TreeViewMode;
            }
            set
            {
                _loadMode.TreeViewMode = value;
            }
        }

        /// <summary>
        /// Загрузка элементов в MultiSelect-режиме или нет
        /// </summary>
        public Boolean LoadMultiSelectMode
        {
            // When true, RefreshForm opens the right-hand panel and ConfigureGrid turns on grid
            // multi-select. When false, OK takes the focused grid row or tree node.
            get
            {
                return _loadMode.MultiSelectMode;
            }
            set
            {
                _loadMode.MultiSelectMode = value;
            }
        }

        /// <summary>
        /// Загрузка элементов в SelectType-режиме или нет
        /// </summary>
        public Boolean LoadSelectTypeMode
        {
            // When true, panel1 with the type combo is shown (see the constructor and
            // ShowSelectTypeCombo).
            get
            {
                return _loadMode.SelectTypeMode;
            }
            set
            {
                _loadMode.SelectTypeMode = value;
            }
        }
           
        /// <summary>
        /// Комбо с типом сущности в SelectTypeMode
        /// </summary>
        public String SelectedTypeCombo
        {
            get
            {
                // Returns null when nothing is selected or when the selected item is not a
                // SelectTypeStruct.
                if (comboBoxSelectTypeList.SelectedItem is SelectTypeStruct)
                    return (comboBoxSelectTypeList.SelectedItem as SelectTypeStruct).Entity;
                return null;
            }

            set
            {
                // A null value is ignored. Otherwise the entity is looked up only to build a
                // SelectTypeStruct for comparison. The first combo item whose Entity string is
                // equal by == becomes selected, and a changed selection raises
                // comboBoxSelectTypeList_SelectedIndexChanged, which refilters the list. With no
                // match, the selection stays as it was.
                if (value != null)
                {
                    IEntity address = RepositoryRegistrator.Current.GetEntity(value);
                    var select = new SelectTypeStruct(address.Caption, value);
                    foreach (object item in comboBoxSelectTypeList.Items)
                    {
                       if (item is SelectTypeStruct && (item as SelectTypeStruct).Entity == select.Entity)
                       {
                           comboBoxSelectTypeList.SelectedItem = item;
                           break;
                       }
                    }
                }
            }
        }

        #endregion

        #region Свойства для определения выбранного элемента при запуске формы и при выборе в форме
        
        /// <summary>
        /// Получает список выбранных значений (для Grid)
        /// </summary>
        private List<AttributeValue> AvailableGridSelectedItems
        {
            get
            {
                // With no selected rows, the focused row is used instead. Negative handles are
                // dropped, and so are rows that are not AttributeValue. Example: nothing selected
                // and focus on handle 3 gives a one-item list. An empty grid has a negative
                // focused handle and gives an empty list.
                int[] selectedRows = gViewAvailableItems.GetSelectedRows();
                if (selectedRows.Length == 0)
                    selectedRows = new[] { gViewAvailableItems.FocusedRowHandle };
                return
                    selectedRows.
                        Where(
                            rowHandle => rowHandle >= 0).
                        Select(
                            rowHandle => gViewAvailableItems.GetRow(rowHandle)).
                        OfType<AttributeValue>().
                        ToList();
            }
        }

        /// <summary>
        /// Получает список выбранных значений (для SelectedGrid)
        /// </summary>
        private List<AttributeValue> SelectedGridSelectedItems
        {
            get
            {
                // Same fallback as AvailableGridSelectedItems, applied to the right-hand grid; the
                // "<" button moves whatever this returns.
                int[] selectedRows = gViewSelectedItems.GetSelectedRows();
                if (selectedRows.Length == 0)
                    selectedRows = new[] { gViewSelectedItems.FocusedRowHandle };
                return
                    selectedRows.
                        Where(
                        rowHandle => rowHandle >= 0).
                        Select(
                        rowHandle => gViewSelectedItems.GetRow(rowHandle)).
                        OfType<AttributeValue>().
                        ToList();
            }
        }
        #endregion

        #endregion

        #region Поля

        /// <summary>
        /// Иконка узла дерева
        /// </summary>
        private const string NodeImage = "Folder";

        /// <summary>
        /// Иконка узла дерева с выбранными элементами
        /// </summary>
        private const string NodeWithSelectedElementsImage = "Folder2";

        /// <summary>
        /// Иконка подразделения
        /// </summary>
        private const string DepartmentImage = "Node1";

        /// <summary>
        /// Ключ ресурса для сортировки по возрастанию
        /// </summary>
        private const string SortingAsc = "SortAscending";

        /// <summary>
        /// Ключ ресурса для сортировки по убыванию
        /// </summary>
        private const string SortingDesc = "SortDescending";

        /// <summary>
        /// Логирование
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Выбранное значение (текст записи)
        /// </summary>
        private String _selectedText;

        /// <summary>
        /// Количество элементов в дереве
        /// </summary>
        private int _treeNodeCount;


        /// <summary>
        /// Настройки режима загрузки данных в список
        /// </summary>
        private LoadModeStruct _loadMode;

        /// <summary>
        /// Только для просмотра
        /// </summary>
        private Boolean _readOnly;

        /// <summary>
        /// Перезагрузка данных в таблице
        /// </summary>
        private Boolean _reloadingData;

        /// <summary>
        /// Тип открытого словаря - openVocabulary
        /// </summary>
        private Boolean _isElementOpenVocabulary;

        /// <summary>
        /// Метод для создания нового объекта для выпадающей кнопки "Создать", если не задан - отключить кнопку
        /// </summary>
        private CreateNewObjectFunc _createNewObjectFunc;

        /// <summary>
        /// Метод для открытия объекта для открытого словаря, если не задан - отключить кнопку
        /// </summary>
        private OpenObjectFunc _openObjectFunc;

        /// <summary>
        /// Full list from the last SetEnabledObjects call. It starts empty, so filtering by type
        /// before any data arrives yields nothing. comboBoxSelectTypeList_SelectedIndexChanged
        /// filters from it and then restores it.
        /// </summary>
        private IEnumerable<AttributeValue> _enableObjectsList = new AttributeValue[] {};
        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        public SelectedListForm()
        {
            InitializeComponent();

            // In the designer the form stops here, so AvailableItems and SelectedItems stay null;
            // ConfigureGrid checks for that.
            if (WinFormsUtils.DesignModeRight)
                return;

            InitializeForm();

            // Both lists exist from construction on, so SetEnabledObjects and SetSelection can run
            // in any order after the constructor.
            AvailableItems = new List<AttributeValue>();
            SelectedItems = new List<AttributeValue>();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="createNewObjectFunc">Метод для создания нового объекта для выпадающей кнопки "Создать", если не задан - отключить кнопку</param>
        /// <param name="openObjectFunc">Метод для открытия объекта для открытого словаря, если не задан - отключить кнопку</param>
        public SelectedListForm(LoadModeStruct lm, CreateNewObjectFunc createNewObjectFunc, bool readOnly, OpenObjectFunc openObjectFunc, IEntity elementEntity)
            : this()
        {
            InitializeForm();

            _readOnly = readOnly;
            _createNewObjectFunc = createNewObjectFunc;
            _openObjectFunc = openObjectFunc;
            // Without an entity the flag stays false, so CanOpenElement stays false and the grid
            // path never enables the Open item.
            if (elementEntity != null)
                _isElementOpenVocabulary = elementEntity.IsSuccessorOf("OPENVOCABULARY");

            LoadMode = lm;

            // With the type combo, the 46-pixel panel is shown. Without it, the panel collapses to
            // zero height and the split container grows by the same 46 pixels and moves to the
            // top.
            if (LoadMode.SelectTypeMode)
            {
                panel1.Height = 46;
                panel1.Visible = true;
            }
            else
            {
                panel1.Height = 0;
                splitContainer1.Height += 46;
                splitContainer1.Top = 0;
            }

            // The entity name is compared ignoring case. A department list gets only the
            // department icon; any other list gets both folder icons, keyed by the constants
            // above.
            if (elementEntity != null && String.Equals(elementEntity.Name, "DEPARTMENT", StringComparison.OrdinalIgnoreCase))
            {
                imageList.Images.Add(DepartmentImage, TalbeViaResourceManager.Instance.GetIcon("FormsGroup", DepartmentImage));
            }
            else
            {
                imageList.Images.Add(NodeImage, TalbeViaResourceManager.Instance.GetIcon("FormsGroup", NodeImage));
                imageList.Images.Add(NodeWithSelectedElementsImage, TalbeViaResourceManager.Instance.GetIcon("FormsGroup", NodeWithSelectedElementsImage));
            }
            treeViewEnabledElements.SelectImageList = imageList;

            // Ascending starts checked to match the tree's initial ascending sort, applied by
            // Sort(true) in SetEnabledObjectsIntoTree.
            barCheckItemSortAsc.Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", SortingAsc);
            barCheckItemSortAsc.Checked = true;
            barCheckItemSortDesc.Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", SortingDesc);

            // Applies the mode flags to control visibility before any data is loaded.
            RefreshForm();
            // Forces the grid to finish initializing now, before the form is shown.
            if (!LoadMode.MultiSelectMode)
                gridEnabledElements.ForceInitialize(); 
        }

        #endregion

        #region Перегруженные методы ISelectForm

        /// <summary>
        /// Получает ID выбранного элемента
        /// </summary>
        /// <returns>Возвращает ID выбранного элемента</returns>
        public string GetSelectedID()
        {
            AttributeValue currentAttr;
            // Priority order: the focused tree node (tree mode), then the first chosen entry
            // (multi-select), then the first selected or focused grid row. The empty Guid string
            // is returned when none has an id. Example: multi-select with SelectedItems ids 5 and
            // 7 returns "5".
            if (LoadMode.TreeViewMode && treeViewEnabledElements.FocusedNode != null)
            {
                // Tags are always AttributeValue here, because only SetEnabledObjectsIntoTree and
                // BuildTreeNode create nodes. A node whose PhysicalValue is null falls through to
                // the later branches.
                currentAttr = (AttributeValue)treeViewEnabledElements.FocusedNode.Tag;
                if (currentAttr.PhysicalValue != null)
                    return currentAttr.PhysicalValue.ToString();
            }

            if (LoadMode.MultiSelectMode)
            {
                if (SelectedItems.Count == 0 || SelectedItems[0].PhysicalValue == null)
                    return Guid.Empty.ToString();
                return SelectedItems[0].PhysicalValue.ToString();
            }

            List<AttributeValue> range = AvailableGridSelectedItems;
            if (range != null && range.Count > 0 && range[0].PhysicalValue != null)
                return range[0].PhysicalValue.ToString();

            return Guid.Empty.ToString();
        }

        /// <summary>
        /// Получение списка идентификаторов выбранных элементов.
        /// </summary>
        /// <returns>Список объектов выбранных индентификаторов, полученных из сервиса</returns>
        public IList<object> GetSelectedObjectsIndexes()
        {
            // In multi-select, every chosen entry's PhysicalValue is returned in list order, nulls
            // included. Otherwise the grid's selected rows are used, and this path reads only the
            // grid, even in tree mode.
            if (LoadMode.MultiSelectMode)
            {
                return
                    SelectedItems.Select(
                        av => av.PhysicalValue).ToList();
            }

            return
                AvailableGridSelectedItems.Select(
                    av => av.PhysicalValue).ToList();
        }

        /// <summary>
        /// Получает текст выбранного элемента
        /// </summary>
        /// <returns>Текст выбранного элемента</returns>
        public String GetSelectedText()
        {
            // Set only by buttonOK_Click and gridEnabledElements_DoubleClick; null until one of
            // them has run.
            return _selectedText;
        }

        /// <summary>
        /// Установка списка выбираемых значений
        /// </summary>
        public bool SetEnabledObjects(IEnumerable<AttributeValue> objects)
        {
            log.Debug("SetEnabledObjects");
            gViewAvailableItems.BeginDataUpdate();

            // A null argument is treated as an empty list.
            objects = objects ?? new AttributeValue[] { };

            // The previous list is emptied before being replaced, so the grid still bound to it
            // shows nothing until ConfigureGrid rebinds.
            AvailableItems.Clear();
            _enableObjectsList = objects;
            // In multi-select, an empty input disables all four transfer buttons. Non-empty input
            // leaves them for SetSelection or the handlers to enable.
            if (LoadMode.MultiSelectMode && !_enableObjectsList.Any())
            {
                buttonSelectAll.Enabled = false;
                buttonSelectElement.Enabled = false;
                buttonRemoveElement.Enabled = false;
                buttonRemoveAll.Enabled = false;
            }

            gridEnabledElements.Visible = !LoadMode.TreeViewMode;

            log.InfoFormat("SetEnabledObjects. objects.count={0}", Delayed.ToString(() => _enableObjectsList.Count()));
            // In tree mode the nodes are built and false is returned. The grid path rebinds and
            // returns true, so the result tells the caller which control received the data.
            if (LoadMode.TreeViewMode)
            {
                SetEnabledObjectsIntoTree(objects);
                log.Info("SetEnabledObjects, выход для дерева.");
                return false;
            }

            // ToList makes a new list, so later removals from AvailableItems do not change the
            // caller's sequence.
            AvailableItems = objects.ToList();
           
            // Rebinds, sorts, focuses row 0 and then tries to refocus SelectedID.
            ConfigureGrid();
            gViewAvailableItems.EndDataUpdate();
            log.Info("SetEnabledObjects, основной выход.");
            return true;
        }
        #endregion

        #region Private методы

        /// <summary>
        /// Установка списка выбираемых значений для дерева
        /// </summary>
        private void SetEnabledObjectsIntoTree(IEnumerable<AttributeValue> objects)
        {
            // Root nodes come from entries whose ParentId converts to Guid.Empty. BuildTreeNode
            // then scans the whole list again for each node's children. Entries with a null
            // PhysicalValue are skipped, and so are entries whose parent id matches no entry.
            // Example: A (empty parent), B (parent A), C (parent B) give the chain A > B > C.
            log.Debug("SetEnabledObjectsIntoTree, enter");
            treeViewEnabledElements.Nodes.Clear();
            foreach (AttributeValue attr in objects)
            {
                if (attr.PhysicalValue != null)
                {
                    var item = CommonUtils.Cast<TreeViewValue>(attr.DisplayableValue);
                    if (item.ParentId.ConvertTo<Guid>() == Guid.Empty)
                    {
                        var node = treeViewEnabledElements.Nodes.Add(new[] { item.DisplayedValue });
                        node.Tag = attr;
                        BuildTreeNode(node, objects, attr.PhysicalValue.GetGuid());
                    }
                }
            }

            // Every level is expanded, then sorted ascending to match the checked Asc menu item.
            treeViewEnabledElements.ExpandAll();
            Sort(true);
            // Counts every entry passed in, including ones skipped above. The select and remove
            // handlers compare SelectedItems.Count with this number to decide whether everything
            // has been chosen.
            _treeNodeCount = objects.Count();
            log.Debug("SetEnabledObjectsIntoTree, exit");
        }

        /// <summary>
        /// Обновление формы
        /// </summary>
        public void RefreshForm()
        {
            // Only one of the tree and the grid is visible at a time. Without multi-select the
            // right panel is collapsed, and read-only mode disables the Create item.
            treeViewEnabledElements.Visible = LoadMode.TreeViewMode;
            gridEnabledElements.Visible = !LoadMode.TreeViewMode;
            splitContainer1.Panel2Collapsed = !LoadMode.MultiSelectMode;
            panel1.Visible = LoadMode.SelectTypeMode;
            barButtonVocItemCreate.Enabled = (!_readOnly);
        }

        /// <summary>
        /// Показ комбобокса типов сущностей для фильтрации
        /// </summary>
        public void ShowSelectTypeCombo()
        {
            // Unlike the constructor, showing the combo here also shrinks the split container. The
            // 46-pixel change is relative and is applied again on every call.
            if (LoadMode.SelectTypeMode)
            {
                panel1.Height = 46;
                panel1.Visible = true;
                splitContainer1.Height -= 46;
                splitContainer1.Top = 52;
            }
            else
            {
                panel1.Height = 0;
                splitContainer1.Height += 46;
                splitContainer1.Top = 0;
            }
        }

        /// <summary>
        /// Добавление списка типов сущностей для фильтрации
        /// </summary>
        public void SetSelectTypeList(IEnumerable<SelectTypeStruct> addresatTypeList)
        {
            // Remembers the current item, so it can be reselected after the list is rebuilt.
            var cash = (comboBoxSelectTypeList.SelectedItem is SelectTypeStruct) ?
                comboBoxSelectTypeList.SelectedItem as SelectTypeStruct : null;

            comboBoxSelectTypeList.Items.Clear();
            // A null list leaves the combo empty and unselected.
            if (addresatTypeList == null) return;
            comboBoxSelectTypeList.Items.AddRange(addresatTypeList.ToArray());
            if (comboBoxSelectTypeList.Items.Count > 0)
            {
                // With no earlier selection, the first item is chosen. Otherwise the earlier item
                // is reselected only if Contains finds it, using the item's Equals. Either change
                // of selection raises the filtering handler.
                if (cash == null)
                    comboBoxSelectTypeList.SelectedItem = comboBoxSelectTypeList.Items[0];
                else
                    if (comboBoxSelectTypeList.Items.Contains(cash))
                        comboBoxSelectTypeList.SelectedItem = cash;
            }

            if (comboBoxSelectTypeList.Items.Count == 1)
                comboBoxSelectTypeList.Enabled = true;
        }

        /// <summary>
        /// Устанавливает редактируемые элементы и соответственно доступность кнопок панели выбора 
        /// </summary>
        /// <param name="selectId">Полный путь к выбранному элементу</param>
        /// <param name="selectObjects">Выбранные элементы</param>
        public void SetSelection(string selectId, IEnumerable<AttributeValue> selectObjects)
        {
            // OK starts disabled. It is enabled again only when multi-select yields chosen entries
            // or a tree node matching selectId is found.
            buttonOK.Enabled = false;
            if (LoadMode.MultiSelectMode)
            {
                // Preselected objects go through the normal transfer. In grid mode they are also
                // removed from AvailableItems, by Equals.
                AvailableToSelected(selectObjects == null ? new List<AttributeValue>() : selectObjects.ToList());
                if (SelectedItems.Count > 0)
                {
                    buttonOK.Enabled = true;
                    buttonRemoveAll.Enabled = true;
                    buttonRemoveElement.Enabled = true;
                }
                else
                {
                    buttonRemoveAll.Enabled = false;
                    buttonRemoveElement.Enabled = false;
                }
                if (!LoadMode.TreeViewMode)
                {
                    // Grid mode: the select buttons follow whether anything is left to choose. If
                    // SetEnabledObjects has not run yet, AvailableItems is empty and they are
                    // disabled.
                    if (AvailableItems.Count == 0)
                    {
                        buttonSelectElement.Enabled = false;
                        buttonSelectAll.Enabled = false;
                    }
                    else
                    {
                        buttonSelectElement.Enabled = true;
                        buttonSelectAll.Enabled = true;
                    }
                }
                else
                {
                    // Tree mode: the select buttons are disabled only when the chosen count equals
                    // the number of entries that were loaded.
                    if (_treeNodeCount == SelectedItems.Count)
                    {
                        buttonSelectElement.Enabled = false;
                        buttonSelectAll.Enabled = false;
                    }
                    else
                    {
                        buttonSelectElement.Enabled = true;
                        buttonSelectAll.Enabled = true;
                    }
                }
                // SortGrid reads Columns[0], which exists only after the first transfer has
                // populated the right grid's columns.
                if (gViewSelectedItems.Columns.Count > 0)
                    SortGrid(gViewSelectedItems);
            }
            else
            {
                // Single-select tree: the focus is cleared, so OK stays off until a node is
                // matched or clicked.
                if (LoadMode.TreeViewMode)
                    treeViewEnabledElements.FocusedNode = null;
            }

            // "-1" means no preselection. In tree mode each root is searched depth-first, and the
            // first match is focused with OK enabled. In grid mode the id is stored for
            // ConfigureGrid, which runs again on Load, so the row is focused even when this call
            // comes after SetEnabledObjects.
            if (selectId != "-1")
            {
                if (LoadMode.TreeViewMode)
                {
                    foreach (TreeListNode node in treeViewEnabledElements.Nodes)
                    {
                        if (SetSelectNode(selectId, node))
                        {
                            buttonOK.Enabled = true;
                            return;
                        }
                    }
                }
                else
                    SelectedID = selectId;
            }
        }

        /// <summary>
        /// Построение подчиненных узлов дерева
        /// </summary>
        private void BuildTreeNode(TreeListNode node, IEnumerable<AttributeValue> objects, Guid objectId)
        {
            // Attaches as a child every entry whose ParentId equals objectId, then recurses into
            // it. An entry whose ParentId matches several nodes appears under each of them.
            foreach (AttributeValue attr in objects)
            {
                if (attr.PhysicalValue != null)
                {
                    var item = CommonUtils.Cast<TreeViewValue>(attr.DisplayableValue);
                    if (item.ParentId.GetGuid() == objectId)
                    {
                        var newNode = node.Nodes.Add(new[] { item.DisplayedValue });
                        newNode.Tag = attr;
                        BuildTreeNode(newNode, objects, attr.PhysicalValue.GetGuid());
                    }
                }
            }
        }

        /// <summary>
        /// Устанавливает выбранный элемент в дереве
        /// </summary>
        /// <param name="selectID">Полный путь к выбранному элементу</param>
        /// <param name="node">Дерево доступных элементов</param>
        /// <returns>Определяет был ли найден выбранный элемент в дереве</returns>
        private bool SetSelectNode(string selectID, TreeListNode node)
        {
            // Depth-first, exact string comparison of PhysicalValue.ToString() with selectID.
            // Setting FocusedNode raises AfterFocusNode, which in single-select mode enables OK
            // and Open.
            var currentAttr = (AttributeValue)node.Tag;
            if (currentAttr.PhysicalValue != null && currentAttr.PhysicalValue.ToString() == selectID)
            {
                treeViewEnabledElements.FocusedNode = node;
                return true;
            }

            foreach (TreeListNode fnd in node.Nodes)
                if (SetSelectNode(selectID, fnd))
                    return true;

            return false;
        }
        #endregion

        #region Обработчики событий формы элементов управления

        /// <summary>
        /// Обработка нажатия кнопки "ОК"
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // TreeViewElementMouseDoubleClick calls this handler directly, so it checks Enabled
            // itself.
            if (buttonOK.Enabled)
            {
                var res = DialogResult.OK;
                if (LoadMode.MultiSelectMode)
                {
                    // Joins the text of each chosen entry with ";" and strips the last separator.
                    // Example: entries A and B give "A;B". No chosen entries give "" and Cancel.
                    _selectedText = "";
                    if (SelectedItems.Count == 0)
                        res = DialogResult.Cancel;
                    foreach (AttributeValue attr in SelectedItems)
                        _selectedText += attr + ";";

                    if (!String.IsNullOrEmpty(_selectedText))
                        _selectedText = _selectedText.Substring(0, _selectedText.Length - 1);
                }
                else
                {
                    if (LoadMode.TreeViewMode)
                    {
                        if (treeViewEnabledElements.FocusedNode != null)
                        {
                            // Single-select tree: the focused value is added to SelectedItems
                            // once, and the text is taken from the node's first column.
                            if (!SelectedItems.Contains((AttributeValue)treeViewEnabledElements.FocusedNode.Tag))
                                SelectedItems.Add((AttributeValue)treeViewEnabledElements.FocusedNode.Tag);
                            _selectedText = treeViewEnabledElements.FocusedNode.GetDisplayText(0);
                        }
                        else
                            res = DialogResult.Cancel;
                    }
                    else
                    {
                        // Single-select grid: the text of the first selected or focused row is
                        // used; no usable row gives Cancel.
                        List<AttributeValue> range = AvailableGridSelectedItems;
                        if (range != null && range.Count > 0 && range[0].DisplayableValue != null)
                            _selectedText = range[0].DisplayableValue.ToString();
                        else
                            res = DialogResult.Cancel;
                    }
                }
                // Assigning DialogResult closes the modal dialog with that result.
                DialogResult = res;
            }
        }

        /// <summary>
        /// Обработка нажатия кнопки "Отмена"
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Обработка события изменения фокуса в списке, элементов доступных для выбора
        /// </summary>
        private void gridView1_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            try
            {
                // During ConfigureGrid's reload, the programmatic focus on row 0 must not
                // overwrite SelectedID, which SelectRowInGrid still needs.
                if (!_reloadingData)
                {
                    object data = gViewAvailableItems.GetRow(gViewAvailableItems.FocusedRowHandle);

                    if (data is AttributeValue)
                    {
                        var val = (AttributeValue)data;
                        if (val.PhysicalValue != null)
                        {
                            SelectedID = val.PhysicalValue.ConvertTo<String>();
                        }
                    }
                }

                // Multi-select enables OK by the chosen list; single-select enables it by the
                // grid's selection.
                if (LoadMode.MultiSelectMode)
                    buttonOK.Enabled = (SelectedItems.Count > 0);
                else
                    buttonOK.Enabled = (gViewAvailableItems.SelectedRowsCount > 0);

                barButtonOpen.Enabled = CanOpenElement;
            }
            catch (Exception fail)
            {
                // Failures are logged and not rethrown, so focus changes never break the dialog.
                log.Error("SelectedListForm: ", fail);
            }
        }
       
        /// <summary>
        /// Возможно ли открыть карточку элемента
        /// </summary>
        private bool CanOpenElement
        {
            get
            {
                // FocusedObjectId is -1 when there is no focused value, so an empty grid keeps
                // Open disabled.
                return _isElementOpenVocabulary && FocusedObjectId > 0;
            }
        }

        /// <summary>
        /// Обработка нажатия кнопки "Выбрать все" 
        /// </summary>
        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            // In grid mode AvailableItems itself is passed. AddRange copies its contents into
            // SelectedItems before AvailableToSelected clears it. In tree mode every node is
            // walked, and entries already chosen are skipped.
            if (!LoadMode.TreeViewMode)
                AvailableToSelected(AvailableItems);
            else
            {
                foreach (TreeListNode node in treeViewEnabledElements.Nodes)
                {
                    AddTreeNodeToList(node);
                }
            }
            buttonRemoveElement.Enabled = true;
            buttonRemoveAll.Enabled = true;
            buttonSelectAll.Enabled = false;
            buttonSelectElement.Enabled = false;
            buttonOK.Enabled = true;
        }

        /// <summary>
        /// Добавляет выбранный узел и дочерние вршины в выбранный список
        /// </summary>
        /// <param name="node">Узел для добавления</param>
        private void AddTreeNodeToList(TreeListNode node)
        {
            // Pre-order walk: the node first, then each child subtree.
            AvailableNodeToSelected(node);
            foreach (TreeListNode treeListNode in node.Nodes)
            {
                AddTreeNodeToList(treeListNode);
            }
        }

        /// <summary>
        /// Переброс элемента из одного списка в другой (из доступных в выбранные)
        /// </summary>
        private void AvailableToSelected(AttributeValue availableValue)
        {
            AvailableToSelected(new List<AttributeValue> { availableValue });
        }

        /// <summary>
        /// Переброс элемента из одного списка в другой (из доступных в выбранные)
        /// </summary>
        private void AvailableToSelected(IList<AttributeValue> availableValues)
        {
            // An empty list returns before either grid enters a data update.
            if (availableValues.Count == 0)
                return;

            // The focused row is saved before the update and restored after it, so adding entries
            // does not jump the selection.
            int focus = gViewSelectedItems.FocusedRowHandle;

            gViewSelectedItems.BeginDataUpdate();

            // This must run before AvailableItems is cleared below, because select-all passes
            // AvailableItems itself as availableValues.
            SelectedItems.AddRange(availableValues);

           
            // The first transfer binds SelectedItems and creates the columns. Later transfers
            // reuse that binding, and EndDataUpdate refreshes the view.
            if (gViewSelectedItems.Columns.Count == 0)
            {
                gCtlSelectedItems.DataSource = SelectedItems;
                gViewSelectedItems.PopulateColumns();
            }

            gViewSelectedItems.EndDataUpdate();
            gViewSelectedItems.FocusedRowHandle = focus;
            gViewSelectedItems.SelectRow(focus);

            // In tree mode the available side is the tree, which keeps all its nodes, so
            // AvailableItems is not touched.
            if (LoadMode.TreeViewMode)
                return;

            gViewAvailableItems.BeginDataUpdate();

            focus = gViewAvailableItems.FocusedRowHandle;
            // When the counts are equal, the call is taken as moving the whole list, so the list
            // is cleared instead of removing each item.
            if (availableValues.Count == AvailableItems.Count)
            {
                AvailableItems.Clear();
            }
            else
            {
                var range = availableValues.ToArray();
                foreach (AttributeValue value in range)
                    AvailableItems.Remove(value);
            }
            // The focus is clamped to the new last row. Example: 5 rows with focus 4, and 2 moved,
            // leaves 3 rows and focus 2. An emptied list gives -1.
            if (focus >= AvailableItems.Count)
                focus = AvailableItems.Count - 1;

            gViewAvailableItems.EndDataUpdate();
            gViewAvailableItems.FocusedRowHandle = focus;
            gViewAvailableItems.SelectRow(focus);
        }

        /// <summary>
        /// Переброс значения из одного списка в другой (из выбранных в доступные)
        /// </summary>
        private void SelectedToAvailable(AttributeValue selectedValue)
        {
            SelectedToAvailable(new List<AttributeValue> { selectedValue });
        }

        /// <summary>
        /// Переброс значения из одного списка в другой (из выбранных в доступные)
        /// </summary>
        private void SelectedToAvailable(List<AttributeValue> selectedValues)
        {
            if (selectedValues.Count == 0)
                return;

            // In grid mode the entries are appended at the end; the custom sort puts them in order
            // on screen. The tree needs no restore.
            if (!LoadMode.TreeViewMode)
            {
                gViewAvailableItems.BeginDataUpdate();
                AvailableItems.AddRange(selectedValues);
                gViewAvailableItems.EndDataUpdate();
            }

            gViewSelectedItems.BeginDataUpdate();

            int focus = gViewSelectedItems.FocusedRowHandle;

            // buttonRemoveAll passes SelectedItems itself. AddRange above has already copied it
            // before it is cleared here.
            if (selectedValues.Count == SelectedItems.Count)
            {
                SelectedItems.Clear();
            }
            else
            {
                var range = selectedValues.ToArray();
                foreach (AttributeValue value in range)
                    SelectedItems.Remove(value);
            }

            gViewSelectedItems.EndDataUpdate();
            gViewSelectedItems.FocusedRowHandle = focus;
            gViewSelectedItems.SelectRow(focus);
        }

        /// <summary>
        /// Обработка нажатия кнопки ">"
        /// </summary>
        private void buttonSelectElement_Click(object sender, EventArgs e)
        {
            // The ">" button only works in multi-select mode.
            if (!LoadMode.MultiSelectMode)
                return;

            if (!LoadMode.TreeViewMode)
            {
                // The selected rows, or the focused row, move across. When the grid is left empty,
                // the select buttons are disabled.
                AvailableToSelected(AvailableGridSelectedItems);
                if (gViewAvailableItems.RowCount == 0)
                {
                    buttonSelectAll.Enabled = false;
                    buttonSelectElement.Enabled = false;
                }
            }
            else if (treeViewEnabledElements.FocusedNode != null)
            {
                // Tree mode moves only the focused node, not its children. A node already chosen
                // is ignored.
                AvailableNodeToSelected(treeViewEnabledElements.FocusedNode);
                if (_treeNodeCount == SelectedItems.Count)
                {
                    buttonSelectAll.Enabled = false;
                    buttonSelectElement.Enabled = false;
                }
            }
            if (SelectedItems.Count > 0)
            {
                buttonRemoveElement.Enabled = true;
                buttonRemoveAll.Enabled = true;
                buttonOK.Enabled = true;
            }
        }

        /// <summary>
        /// Добавляет выбранный узел в выбранный список
        /// </summary>
        /// <param name="node">Узел для добавления</param>
        private void AvailableNodeToSelected(TreeListNode node)
        {
            // Tree nodes stay after being chosen, so the Contains check keeps SelectedItems free
            // of repeats.
            var attr = (AttributeValue)node.Tag;
            if (SelectedItems.Contains(attr))
                return;
            AvailableToSelected(attr);
        }

        /// <summary>
        /// Обработка нажатия кнопки "<"
        /// </summary>
        private void buttonRemoveElement_Click(object sender, EventArgs e)
        {
            // Moves the selected rows of the right grid, or its focused row. OK and the remove
            // buttons then follow whether anything is still chosen.
            SelectedToAvailable(SelectedGridSelectedItems);
            if (SelectedItems.Count > 0)
                buttonOK.Enabled = true;
            else
            {
                buttonOK.Enabled = false;
                buttonRemoveElement.Enabled = false;
                buttonRemoveAll.Enabled = false;
            }
            // The select buttons are enabled again when the grid has rows, or in tree mode when
            // not every entry is chosen.
            if (!LoadMode.TreeViewMode)
            {
                if (gViewAvailableItems.RowCount > 0)
                {
                    buttonSelectAll.Enabled = true;
                    buttonSelectElement.Enabled = true;
                }
            }
            else if (SelectedItems.Count != _treeNodeCount)
            {
                buttonSelectAll.Enabled = true;
                buttonSelectElement.Enabled = true;
            }
        }

        /// <summary>
        /// Обработка нажатия кнопки "<<" напротив списка выбранных элементов
        /// </summary>
        private void buttonRemoveAll_Click(object sender, EventArgs e)
        {
            // Passes SelectedItems itself; SelectedToAvailable copies it before clearing.
            SelectedToAvailable(SelectedItems);
            buttonOK.Enabled = false;
            buttonRemoveElement.Enabled = false;
            buttonRemoveAll.Enabled = false;
            buttonSelectAll.Enabled = true;
            buttonSelectElement.Enabled = true;
        }

        /// <summary>
        /// Обработка выбора типа сущности для фильтрации
        /// </summary>
        private void comboBoxSelectTypeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Empty text means nothing is selected, for example while SetSelectTypeList is
            // clearing the items.
            if (comboBoxSelectTypeList.Text == String.Empty)
                return;

            string entity = CommonUtils.Cast<SelectTypeStruct>(comboBoxSelectTypeList.SelectedItem).Entity;
            var objects = new List<AttributeValue>();
            // Each DisplayableValue is read as an ArrayList. Tree mode compares its third element
            // with the combo's Entity, and grid mode its second, with ToUpper on both sides.
            // Example: a grid entry ["X","ORG"] with Entity "org" becomes AttributeValue(id, "X").
            // Tree matches keep the first two elements.
            foreach (var attr in _enableObjectsList)
            {
                if (attr.PhysicalValue != null)
                {
                    ArrayList list = attr.DisplayableValue as ArrayList;
                    string attrEntity;
                    if (LoadMode.TreeViewMode)
                        attrEntity = list[2].ToString();
                    else
                        attrEntity = list[1].ToString();
                    if (attrEntity.ToUpper() == entity.ToUpper())
                    {
                        if (LoadMode.TreeViewMode)
                        {
                            var tempAL = new ArrayList();
                            tempAL.Add(list[0]);
                            tempAL.Add(list[1]);
                            var tempAttr = new AttributeValue(attr.PhysicalValue, tempAL);
                            objects.Add(tempAttr);
                        }
                        else
                        {
                            var tempAttr = new AttributeValue(attr.PhysicalValue, list[0].ToString());
                            objects.Add(tempAttr);
                        }
                    }
                }
            }

            AvailableItems.Clear();
            treeViewEnabledElements.Nodes.Clear();
            // SetEnabledObjects keeps the filtered list it is given; the full list is put back,
            // so the next type chosen is filtered from all entries again.
            var allObjects = _enableObjectsList;
            SetEnabledObjects(objects);
            _enableObjectsList = allObjects;
        }

        /// <summary>
        /// Событие формы - при загрузке формы, видна после конструктора
        /// </summary>
        private void SelectedListForm_Load(object sender, EventArgs e)
        {
            // Runs again when the form is shown, so a SelectedID stored after SetEnabledObjects
            // still gets its row focused.
            ConfigureGrid();
        }

        /// <summary>
        /// Собственная настройка для фильтра таблицы
        /// </summary>
        /// <param name="sender">Обьект, от которого пришло сообщение</param>
        /// <param name="e">Аргументы события</param>
        private void OnCustomRowFilter(object sender, RowFilterEventArgs e)
        {
            try
            {
                // Filtering is taken over only while find text is present. A row stays visible
                // when its DisplayableValue text contains that text, ignoring case. Example: "ab"
                // keeps "Cabin". Rows outside the source list are left to the grid.
                if (String.IsNullOrEmpty(gViewAvailableItems.FindFilterText) == false)
                {
                    var dataSource = gViewAvailableItems.DataSource as List<AttributeValue>;
                    if (dataSource != null)
                    {
                        if (dataSource.Count > e.ListSourceRow)
                        {
                            var attributeValue = dataSource[e.ListSourceRow];

                            e.Handled = true;
                            var val = attributeValue.DisplayableValue == null
                                          ? string.Empty
                                          : attributeValue.DisplayableValue.ToString();

                            e.Visible = val.IndexOf(gViewAvailableItems.FindFilterText,
                                                    StringComparison.OrdinalIgnoreCase) >= 0;
                        }
                    }
                }
            }
            catch (Exception fail)
            {
                log.Error("OnCustomRowFilter", fail);
            }
        }

        /// <summary>
        /// Событие таблицы - настройка сортировки
        /// </summary>
        private void gridView_CustomColumnSort(Object sender, CustomColumnSortEventArgs e)
        {
            // Null values compare as empty strings; the rest compare as ToString text under the
            // current culture.
            var v1S = e.Value1 == null ? string.Empty : e.Value1.ToString();
            var v2S = e.Value2 == null ? string.Empty : e.Value2.ToString();

            e.Result = String.Compare(v1S, v2S, StringComparison.CurrentCulture);
            e.Handled = true;
        }

        /// <summary>
        /// Закрытие формы
        /// </summary>
        private void SelectedListForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Chosen entries are appended back to AvailableItems when the form closes.
            AvailableItems.AddRange(SelectedItems);
        }

        /// <summary>
        /// Двойное нажатие на список значений
        /// </summary>
        private void gridEnabledElements_DoubleClick(object sender, EventArgs e)
        {
            // An empty grid ignores the double click. Single-select chooses the row and closes the
            // dialog, as OK does. Multi-select acts as ">".
            if (gridEnabledElements.MainView.RowCount > 0)
            {
                var res = DialogResult.OK;
                if (!LoadMode.MultiSelectMode)
                {
                    List<AttributeValue> range = AvailableGridSelectedItems;
                    if (range != null && range.Count > 0 && range[0].DisplayableValue != null)
                        _selectedText = range[0].DisplayableValue.ToString();
                    else
                        res = DialogResult.Cancel;

                    DialogResult = res;
                }
                else
                    buttonSelectElement_Click(sender, e);
            }
        }

        /// <summary>
        /// Двойное нажатие на список выбранных
        /// </summary>
        private void gCtlSelectedItems_DoubleClick(object sender, EventArgs e)
        {
            // Runs "<" only in multi-select mode, and only while the left grid has rows.
            if (gridEnabledElements.MainView.RowCount > 0 && LoadMode.MultiSelectMode)
                buttonRemoveElement_Click(sender, e);
        }

        /// <summary>
        /// Двойное нажатие на дерево - выбор текущего значения
        /// </summary>
        private void TreeViewElementMouseDoubleClick(object sender, EventArgs e)
        {
            // In single-select mode a double click takes the focused node as the OK button does.
            if (!LoadMode.MultiSelectMode)
                buttonOK_Click(sender, e);
            else
                buttonSelectElement_Click(null, null);
        }
     
        /// <summary>
        /// Нажатие на кнопку создания на основе выпадающей кнопки
        /// </summary>
        private void barButtonVocItemCreate_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Without a delegate, the Create item does nothing.
            if (_createNewObjectFunc != null)
                _createNewObjectFunc();
        }

        /// <summary>
        /// Событие выпадающего меню - открытие выбранного элемента в openVocabulary
        /// </summary>
        private void ButtonOpenSelectedElementItemClick(object sender, ItemClickEventArgs e)
        {
            // Tree mode converts the GetSelectedID string to a long. Grid mode uses
            // FocusedObjectId. The id is kept in LastFocusedId, and the returned form is not used.
            if (_openObjectFunc != null)
            {
                if (LoadMode.TreeViewMode)
                    LastFocusedId = GetSelectedID().ConvertTo<long>();
                else
                    LastFocusedId = FocusedObjectId;
                _openObjectFunc(LastFocusedId);
            }
        }
        #endregion

        #region Приватные методы

        /// <summary>
        /// Настройка таблицы
        /// </summary>
        private void ConfigureGrid()
        {
            // Set before the null check, so grid multi-select follows the mode even when the lists
            // are absent.
            gViewAvailableItems.OptionsSelection.MultiSelect = LoadMode.MultiSelectMode;

            if (AvailableItems == null) return;

            // Suppresses SelectedID updates in gridView1_FocusedRowChanged while row 0 is focused
            // below.
            _reloadingData = true;

            gViewAvailableItems.CustomRowFilter += OnCustomRowFilter;

            gViewAvailableItems.GridControl.DataSource = AvailableItems;

            SortGrid(gViewAvailableItems);

            // Row 0 is focused first, so a SelectedID that matches nothing still leaves a
            // selection.
            gViewAvailableItems.ClearSelection();
            gViewAvailableItems.FocusedRowHandle = 0;
            gViewAvailableItems.SelectRow(0);
            _reloadingData = false;

            SelectRowInGrid(SelectedID);
        }

        /// <summary>
        /// Сортировка таблицы
        /// </summary>
        private void SortGrid(DevExpress.XtraGrid.Views.Grid.GridView gridView)
        {
            // The first column sorts ascending through gridView_CustomColumnSort, by text order.
            var col = gridView.Columns[0];

            var info = new GridColumnSortInfo(col, DevExpress.Data.ColumnSortOrder.Ascending);
            info.Column.SortMode = ColumnSortMode.Custom;

            gridView.CustomColumnSort += gridView_CustomColumnSort;
            gridView.SortInfo.Add(info);
        }

        /// <summary>
        /// Установка фокуса на конкретную строку в таблице по ID
        /// </summary>
        private void SelectRowInGrid(string id)
        {
            // An empty id leaves the row 0 selection made by ConfigureGrid.
            if (string.IsNullOrEmpty(id))
                return;

            // Linear scan over the data rows, comparing PhysicalValue with id through
            // ObjectsEqual. The first match is focused, selected and scrolled to the top.
            for (int i = 0; i < gViewAvailableItems.DataRowCount; i++)
            {
                object data = gViewAvailableItems.GetRow(i);
                if (data is AttributeValue)
                {
                    var val = (AttributeValue)data;
                    if (val.PhysicalValue != null && val.PhysicalValue.ObjectsEqual(id))
                    {
                        gViewAvailableItems.ClearSelection();
                        gViewAvailableItems.FocusedRowHandle = i;
                        gViewAvailableItems.SelectRow(i);
                        gViewAvailableItems.TopRowIndex = i;
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Менеджер панелей формы
        /// </summary>
        public override BarManager Manager
        {
            // Hands the designer-created barManager1 to the FormWithBars base.
            get { return barManager1; }
        }

        /// <summary>
        /// Id последнего выбранного в открытом словаре объекта
        /// </summary>
        long LastFocusedId
        {
            // Written only by ButtonOpenSelectedElementItemClick, just before the open delegate is
            // called.
            get;
            set;
        }

        /// <summary>
        /// Id фокусированного объекта
        /// </summary>
        long FocusedObjectId
        {
            get
            {
                // The focused cell's value is cast to AttributeValue. -1 is returned when there is
                // no value or no id.
                if (gViewAvailableItems.FocusedValue != null)
                {
                    var attributeValue = CommonUtils.CastValue<AttributeValue>(gViewAvailableItems.FocusedValue);
                    if (attributeValue.PhysicalValue != null)
                        return attributeValue.PhysicalValue.ConvertToLong();
                }

                return -1;
            }
        }

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the popup menu, the bar manager and the image list created with it.
            // Dropping the open delegate releases the reference the form holds to it.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                _openObjectFunc = null;
                listViewEnabledElements.SelectedIndexChanged -= listViewEnabledElements_SelectedIndexChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Отрисовка выделения фокусированного узла дерева
        /// </summary>
        private void treeViewEnabledElements_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            // Only the focused node is drawn by hand: the cell is filled with the window color,
            // and the highlight covers just the measured text width plus 1 pixel. Handled stops
            // default drawing; other nodes draw normally.
            if (e.Node == treeViewEnabledElements.FocusedNode)
            {
                e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                Rectangle textRect = new Rectangle
                    (e.EditViewInfo.ContentRect.Left,
                    e.EditViewInfo.ContentRect.Top,
                    Convert.ToInt32(e.Graphics.MeasureString(e.CellText, e.Appearance.Font).Width + 1),
                    e.EditViewInfo.ContentRect.Height);
                e.Graphics.FillRectangle(SystemBrushes.Highlight, textRect);
                e.Graphics.DrawString(e.CellText, e.Appearance.Font, SystemBrushes.HighlightText, textRect);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Событие нажатия правой кнопки мыши на дереве
        /// </summary>
        private void treeViewEnabledElements_MouseUp(object sender, MouseEventArgs e)
        {
            // Shows the sort menu at the cursor on a plain right click while the tree is in its
            // regular state.
            if (e.Button == MouseButtons.Right && ModifierKeys == 0 && treeViewEnabledElements.State == TreeListState.Regular)
            {
                popupMenu.ShowPopup(MousePosition);
            }
        }
      
        /// <summary>
        /// Действия при нажатии на одну из кнопок выпадающего меню
        /// </summary>
        bool SetCheckedPopupItems(BarCheckItem itemClicked, BarCheckItem secondItem)
        {
            // When the clicked item reads unchecked, it is checked again and false means no
            // re-sort, so one item always stays checked. Example: Asc checked, click Desc: Desc
            // reads checked, Asc is unchecked, and Sort(false) runs.
            if (!itemClicked.Checked)
            {
                itemClicked.Checked = true;
                return false;

            }

            if (secondItem.Checked)
                secondItem.Checked = false;
            return true;
        }

        /// <summary>
        /// Сортировка дерева
        /// </summary>
        /// <param name="asc">Определяет направление сортировки по возрастанию или по убыванию</param>
        private void Sort(bool asc)
        {
            // Changes the direction of the first sort column, normally treeListColumn. BeginSort
            // and EndSort make the tree re-sort once; with no sort column nothing changes.
            treeViewEnabledElements.BeginSort();
            var test = treeViewEnabledElements.GetSortColumn(0);
            if (test != null)
                test.SortOrder = asc ? System.Windows.Forms.SortOrder.Ascending : System.Windows.Forms.SortOrder.Descending;
            treeViewEnabledElements.EndSort();
        }

        /// <summary>
        /// Событие нажатия на кнопку в выпадающем меню
        /// </summary>
        private void PopupMenuSortAscItemClick(object sender, ItemClickEventArgs e)
        {
            if (SetCheckedPopupItems(barCheckItemSortAsc, barCheckItemSortDesc))
                Sort(true);
        }

        /// <summary>
        /// Событие нажатия на кнопку в выпадающем меню
        /// </summary>
        private void PopupMenuSortDescItemClick(object sender, ItemClickEventArgs e)
        {
            if (SetCheckedPopupItems(barCheckItemSortDesc, barCheckItemSortAsc))
                Sort(false);
        }

        /// <summary>
        /// Событие двойного нажатия мыши в списке для добавления выбранного элемента
        /// </summary>
        private void listViewEnabledElements_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Forwards to ">"; that handler does not read its arguments, so nulls are passed.
            buttonSelectElement_Click(null, null);
        }

        /// <summary>
        /// Событие двойного нажатия мыши в списке для удаления выбранного элемента
        /// </summary>
        private void listViewSelectedElements_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Forwards to "<" with null arguments, which that handler does not read.
            buttonRemoveElement_Click(null, null);
        }

        /// <summary>
        /// Событие выбора элемента
        /// </summary>
        private void treeViewEnabledElements_AfterSelect(object sender, NodeEventArgs e)
        {
            // Single-select only: OK and Open follow whether a node is focused, without consulting
            // CanOpenElement. In multi-select mode both are left unchanged.
            if (!LoadMode.MultiSelectMode)
            {
                if (treeViewEnabledElements.FocusedNode == null)
                {
                    barButtonOpen.Enabled = false;
                    buttonOK.Enabled = false;
                }
                else
                {
                    barButtonOpen.Enabled = true;
                    buttonOK.Enabled = true;
                }
            }
        }

        private void listViewEnabledElements_SelectedIndexChanged(object sender, EventArgs e)
        {
    
        }

        /// <summary>
        /// Делегат для создания нового объекта
        /// </summary>
        public delegate void CreateNewObjectFunc();

        /// <summary>
        /// Делегат для открытия объекта
        /// </summary>
        public delegate IForm OpenObjectFunc(long selectedID);

    }
}
