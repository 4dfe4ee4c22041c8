/*
 * Shows the rows of a DataTable as a tree in a DevExpress TreeList, linking rows through key and
 * parent columns, and lets the user select nodes and sort them by the displayed text. Callers set
 * DataSource, KeyFieldName, ParentFieldName and ObjectType, then call Initialize, which loads
 * icons, builds the tree and sorts it ascending. A selection assigned through SelectedElements
 * before the tree exists is held as key values, applied by AddNode while the tree is built, then
 * discarded. A double-click on a node raises ElementSelected, and a plain right-click opens a menu
 * whose two check items switch between ascending and descending order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using log4net;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls
{
    public partial class SelectElementTree : XtraUserControl
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These resource names are used both to fetch icons from the FormsGroup set and as keys in
        /// imageList. The sort names fetch the menu captions.
        /// </summary>
        private const string NodeImage = "Folder";
        private const string NodeWithSelectedElementsImage = "Folder2";
        private const string DepartmentImage = "Node1";
        private const string SortingAsc = "SortAscending";
        private const string SortingDesc = "SortDescending";

        public event EventHandler ElementSelected;

        /// <summary>
        /// The pending-selection set is created before InitializeComponent. DisplayedFieldName
        /// defaults to the field the designer binds the single tree column to.
        /// </summary>
        public SelectElementTree()
        {
            _selectedElements = new HashSet<long>();
            InitializeComponent();

            DisplayedFieldName = "Name";
        }

        #region Public methods

        public void Initialize()
        {
            // Department trees load only the department icon. Other object types load the plain
            // and the selected-elements folder icons.
            if (ObjectType == "DEPARTMENT")
            {
                imageList.Images.Add(DepartmentImage,
                    TalbeViaResourceManager.Instance.GetIcon("FormsGroup", DepartmentImage));
            }
            else
            {
                imageList.Images.Add(NodeImage,
                    TalbeViaResourceManager.Instance.GetIcon("FormsGroup", NodeImage));
                imageList.Images.Add(NodeWithSelectedElementsImage,
                    TalbeViaResourceManager.Instance.GetIcon("FormsGroup", NodeWithSelectedElementsImage));
            }

            treeList.SelectImageList = imageList;
            FormTree();

            barCheckItemSortAsc.Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", SortingAsc);
            barCheckItemSortDesc.Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", SortingDesc);
            barCheckItemSortAsc.Checked = true;
            Sort(true);
        }

        #endregion

        #region Public properties

        public DataTable DataSource { get; set; }

        public string DisplayedFieldName { get; set; }

        public string KeyFieldName
        {
            get { return treeList.KeyFieldName; }
            set { treeList.KeyFieldName = value; }
        }

        public string ObjectType { get; set; }

        public string ParentFieldName
        {
            get { return treeList.ParentFieldName; }
            set { treeList.ParentFieldName = value; }
        }

        /// <summary>
        /// Returns the DataRow stored as each selected node's Tag and skips nodes without one.
        /// Returns an empty array when nothing is selected.
        /// </summary>
        public DataRow[] SelectedElements
        {
            get
            {
                if (treeList.Selection.Count == 0)
                    return new DataRow[0];
                var result = new List<DataRow>(treeList.Selection.Count);
                DataRow tag;
                foreach (TreeListNode selectedNode in treeList.Selection)
                {
                    tag = selectedNode.Tag as DataRow;
                    if (tag != null)
                    {
                        result.Add(tag);
                    }
                }
                return result.ToArray();
            }
            set
            {
                if (_selectedElements.Any())
                    _selectedElements.Clear();

                // Before Initialize has built any nodes, only key values are stored, and with
                // single selection just the first row is kept. FormTree applies them through
                // AddNode.
                if (treeList.Nodes.Count == 0)
                {
                    if (!treeList.OptionsSelection.MultiSelect && value.Length > 0)
                        _selectedElements.Add(value[0].AsLong(KeyFieldName));
                    else
                        foreach (var row in value)
                            _selectedElements.Add(row.AsLong(KeyFieldName));
                    return;
                }

                if (treeList.Selection.Count > 0)
                    treeList.Selection.Clear();

                TreeListNode node;
                // Rows without a matching node are skipped. In single-selection mode the first
                // matching row is selected and focused, and the rest are ignored.
                foreach (var row in value)
                {
                    node = FindNodeById(treeList.Nodes, row[KeyFieldName]);
                    if (node == null)
                        continue;
                    treeList.Selection.Add(node);
                    if (!treeList.OptionsSelection.MultiSelect)
                    {
                        treeList.FocusedNode = node;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Private properties

        private readonly HashSet<long> _selectedElements;

        #endregion

        #region Private methods

        private void TreeListMouseUp(object sender, MouseEventArgs e)
        {
            // The menu opens only for a right-click with no modifier keys while the tree is in its
            // Regular state.
            if (e.Button == MouseButtons.Right && ModifierKeys == Keys.None &&
                treeList.State == TreeListState.Regular)
                popupMenu.ShowPopup(MousePosition);
        }

        private void PopupMenuSortAscItemClick(object sender, ItemClickEventArgs e)
        {
            if (SetCheckedPopupItems(barCheckItemSortAsc, barCheckItemSortDesc))
                Sort(true);
        }

        private void PopupMenuSortDescItemClick(object sender, ItemClickEventArgs e)
        {
            if (SetCheckedPopupItems(barCheckItemSortDesc, barCheckItemSortAsc))
                Sort(false);
        }

        private void TreeListCustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            // Only the focused node is painted here. The cell is cleared to the window colour and
            // the highlight is drawn only as wide as the measured text plus one pixel. Handled
            // then stops the default drawing.
            if (e.Node == treeList.FocusedNode)
            {
                e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                var focusedRect = new Rectangle(e.EditViewInfo.ContentRect.Left, e.EditViewInfo.ContentRect.Top,
                    Convert.ToInt32(e.Graphics.MeasureString(e.CellText, e.Appearance.Font).Width + 1),
                    e.EditViewInfo.ContentRect.Height);
                e.Graphics.FillRectangle(SystemBrushes.Highlight, focusedRect);
                e.Graphics.DrawString(e.CellText, e.Appearance.Font, SystemBrushes.HighlightText, focusedRect);
                e.Handled = true;
            }
        }

        private void TreeListDoubleClick(object sender, EventArgs e)
        {
            // The arguments are treated as mouse arguments so the click point can be hit-tested,
            // and a double-click on empty space raises nothing. Handlers receive the original
            // sender and arguments, not the node.
            var mEventArgs = CommonUtils.Cast<MouseEventArgs>(e);
            var hitInfo = treeList.CalcHitInfo(mEventArgs.Location);
            if (hitInfo.Node == null)
                return;
            if (ElementSelected != null)
                ElementSelected(sender, e);
        }

        /// <summary>
        /// Makes the two check items behave like a radio pair. If the clicked item reads unchecked
        /// here, it was already the active one, so it is checked again and false prevents a
        /// redundant sort. Otherwise the other item is unchecked and true lets the caller sort.
        /// </summary>
        private bool SetCheckedPopupItems(BarCheckItem itemClicked, BarCheckItem secondItem)
        {
            if (!itemClicked.Checked)
            {
                itemClicked.Checked = true;
                return false;
            }
            if (secondItem.Checked)
                secondItem.Checked = false;
            return true;
        }

        private void Sort(bool asc)
        {
            treeList.BeginSort();
            // Only the first sort column's order changes, and nothing changes if the tree has
            // none. BeginSort and EndSort make the change a single re-sort.
            var column = treeList.GetSortColumn(0);
            if (column != null) column.SortOrder = asc ? System.Windows.Forms.SortOrder.Ascending : System.Windows.Forms.SortOrder.Descending;
            treeList.EndSort();
        }

        private void FormTree()
        {
            var elements = new Dictionary<long, DataRow>();
            // Keys are read as long. A duplicate key makes Dictionary.Add throw before any node is
            // built.
            foreach (DataRow row in DataSource.Rows)
                elements.Add(row.AsLong(KeyFieldName), row);

            FormTree(elements);
            // By this point the pending selection has been applied to nodes, so it is cleared.
            // Later SelectedElements assignments go straight to the nodes.
            _selectedElements.Clear();
            treeList.ExpandAll();
        }

        /// <summary>
        /// Each pass adds rows whose parent is empty, zero or Guid.Empty or whose parent node already exists,
        /// then recurses on the rows left. Example: for rows A (root), C (parent B) and B (parent
        /// A) in that order, pass one adds A and B, and pass two adds C.
        /// </summary>
        private void FormTree(Dictionary<long, DataRow> list)
        {
            if (!list.Any())
                return;
            var inserted = new List<long>();
            foreach (var el in list)
            {
                var parentId = el.Value[ParentFieldName];
                if (parentId == DBNull.Value || CommonUtils.ObjectsEqual(parentId, Guid.Empty) ||
                    el.Value.AsLong(ParentFieldName) == 0)
                    AddNode(el, null, inserted);
                else
                {
                    var parentNode = FindNodeById(treeList.Nodes, el.Value[ParentFieldName]);
                    if (parentNode != null)
                        AddNode(el, parentNode, inserted);
                }
            }

            // Inserted keys are removed after the loop, because removing entries from a dictionary
            // while enumerating it throws.
            inserted.ForEach(x => list.Remove(x));
            // A pass that places nothing means the remaining rows' parents are absent from the
            // table or form a cycle. Their keys are logged and those rows are left out of the
            // tree, which stops the recursion.
            if (inserted.Count == 0)
            {
                log.WarnFormat("FormTree: при формировании дерева подразделений не найдены родительские подразделения для подразделений {0}", list.Keys.LogList(100));
                return;
            }
            FormTree(list);
        }

        private void AddNode(KeyValuePair<long, DataRow> element, TreeListNode parent, List<long> insertedIds)
        {
            // The node shows the display field and carries the whole DataRow as its Tag, which
            // SelectedElements and FindNodeById read back.
            var node = treeList.AppendNode(new object[] {element.Value[DisplayedFieldName]}, parent, element.Value);
            if (_selectedElements != null && _selectedElements.Contains(element.Key))
            {
                treeList.Selection.Add(node);
                if (!treeList.OptionsSelection.MultiSelect)
                    treeList.FocusedNode = node;
            }
            insertedIds.Add(element.Key);
        }

        /// <summary>
        /// Searches the whole subtree depth-first, comparing each node's key with
        /// CommonUtils.ObjectsEqual. The first match wins, and null means no node has that key.
        /// Each call can visit every node, so building a tree of n rows can take on the order of n
        /// squared comparisons.
        /// </summary>
        private TreeListNode FindNodeById(TreeListNodes nodes, object id)
        {
            DataRow tag;
            foreach (TreeListNode node in nodes)
            {
                tag = (DataRow) node.Tag;
                if (CommonUtils.ObjectsEqual(tag[KeyFieldName], id))
                    return node;
                var child = FindNodeById(node.Nodes, id);
                if (child != null)
                    return child;
            }
            return null;
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

    }
}
