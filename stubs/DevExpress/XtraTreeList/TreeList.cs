// Stand-in for the DevExpress library: the tree list, shown by a TreeView (node text: the visible columns' values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
	public enum ScrollVisibility { Never, Always, Auto }
	public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }
	public enum HitInfoType { None, Empty, Cell, Column, Button, StateImage, SelectImage, Row, RowIndicator, Indicator, ColumnEdge }
	public enum TreeListState { Regular, Editing, NodePressed, ColumnDragging, Sorting }

	/// <summary>
	/// These view options are stored but nothing in this stub reads them, so they don't change how
	/// the TreeView draws the tree, unlike DevExpress, where they show or hide the indicator, grid
	/// lines, column headers, root lines and expand buttons.
	/// </summary>
	public class TreeListOptionsView
	{
		public bool ShowIndicator { get; set; } = true;
		public bool ShowVertLines { get; set; } = true;
		public bool ShowHorzLines { get; set; } = true;
		public bool ShowColumns { get; set; } = true;
		public bool ShowFocusedFrame { get; set; } = true;
		public bool AutoWidth { get; set; } = true;
		public bool ShowRoot { get; set; } = true;
		public bool ShowButtons { get; set; } = true;
	}

	public class TreeListOptionsMenu
	{
		public bool EnableColumnMenu { get; set; } = true;
		public bool EnableFooterMenu { get; set; } = true;
	}

	public class TreeListOptionsBehavior
	{
		public bool Editable { get; set; } = true;
		public bool ShowEditorOnMouseUp { get; set; }
		public bool MoveOnEdit { get; set; } = true;
		public bool AllowExpandOnDblClick { get; set; } = true;
		public bool KeepSelectedOnClick { get; set; } = true;
		public bool ShowToolTips { get; set; } = true;
	}

	public class TreeListOptionsSelection
	{
		public bool MultiSelect { get; set; }
		public bool EnableAppearanceFocusedRow { get; set; } = true;
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool InvertSelection { get; set; }
	}

	public class TreeListAppearanceCollection
	{
		public AppearanceObject FocusedCell { get; } = new AppearanceObject();
		public AppearanceObject FocusedRow { get; } = new AppearanceObject();
		public AppearanceObject SelectedRow { get; } = new AppearanceObject();
		public AppearanceObject Row { get; } = new AppearanceObject();
		public AppearanceObject Empty { get; } = new AppearanceObject();
		public AppearanceObject HorzLine { get; } = new AppearanceObject();
		public AppearanceObject VertLine { get; } = new AppearanceObject();
	}

	/// <summary>The selected nodes.</summary>
	public class TreeListMultiSelection : CollectionBase
	{
		private readonly TreeList _treeList;

		internal TreeListMultiSelection(TreeList treeList) { _treeList = treeList; }

		public TreeListNode this[int index] { get { return (TreeListNode)InnerList[index]; } }
		public bool Contains(TreeListNode node) { return InnerList.Contains(node); }
		public void Add(TreeListNode node) { if (node != null && !InnerList.Contains(node)) { if (!_treeList.OptionsSelection.MultiSelect) InnerList.Clear(); InnerList.Add(node); _treeList.RaiseSelectionChanged(); } }
		public void Add(IEnumerable nodes) { foreach (TreeListNode n in nodes) Add(n); }
		public void Remove(TreeListNode node) { if (InnerList.Contains(node)) { InnerList.Remove(node); _treeList.RaiseSelectionChanged(); } }
		public new void Clear() { if (InnerList.Count == 0) return; InnerList.Clear(); _treeList.RaiseSelectionChanged(); }
		public void Set(TreeListNode node) { InnerList.Clear(); Add(node); }
		internal void Drop(TreeListNode node) { InnerList.Remove(node); }
	}

	/// <summary>Tree of nodes with columns; loads a data source by KeyFieldName/ParentFieldName; raises focus, selection, expand and value events.</summary>
	public class TreeList : Control, ISupportInitialize, DevExpress.XtraPrinting.IPrintable
	{
		private readonly TreeView _view = new TreeView { Dock = DockStyle.Fill, HideSelection = false, BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };
		private TreeListNode _focusedNode;
		private int _nextId;
		private int _updateCount;
		private object _dataSource;
		private TreeListViewInfo _viewInfo;
		private object _stateImageList, _selectImageList;

		public TreeList()
		{
			Nodes = new TreeListNodes(this);
			Columns = new TreeListColumnCollection(this);
			Selection = new TreeListMultiSelection(this);
			NodesIterator = new TreeListNodesIterator(this);
			Controls.Add(_view);
			_view.AfterSelect += (s, e) => { if (e.Node != null) FocusedNode = (TreeListNode)e.Node.Tag; };
			_view.AfterExpand += (s, e) => ((TreeListNode)e.Node.Tag).Expanded = true;
			_view.AfterCollapse += (s, e) => ((TreeListNode)e.Node.Tag).Expanded = false;
			_view.AfterCheck += (s, e) =>
			{
				var node = (TreeListNode)e.Node.Tag;
				node.Checked = e.Node.Checked;
				AfterCheckNode?.Invoke(this, new NodeEventArgs(node));
			};
			_view.ItemDrag += (s, e) => OnItemDrag(e);
			_view.DrawNode += OnDrawNode;
			_view.NodeMouseClick += (s, e) => { if (e.Button == MouseButtons.Right) _view.SelectedNode = e.Node; };
			_view.MouseDown += (s, e) => OnMouseDown(e);
			_view.MouseUp += (s, e) => OnMouseUp(e);
			_view.MouseMove += (s, e) => OnMouseMove(e);
			_view.MouseClick += (s, e) => OnMouseClick(e);
			_view.Click += (s, e) => OnClick(e);
			_view.DoubleClick += (s, e) => OnDoubleClick(e);
			_view.AfterLabelEdit += (s, e) => OnAfterLabelEdit(e);
			_view.KeyDown += (s, e) => OnKeyDown(e);
			_view.KeyUp += (s, e) => OnKeyUp(e);
			_view.KeyPress += (s, e) => OnKeyPress(e);
			_view.GotFocus += (s, e) => OnGotFocus(e);
			_view.LostFocus += (s, e) => OnLostFocus(e);
			_view.DragEnter += (s, e) => OnDragEnter(e);
			_view.DragOver += (s, e) => OnDragOver(e);
			_view.DragDrop += (s, e) => OnDragDrop(e);
			_view.DragLeave += (s, e) => OnDragLeave(e);
		}

		public event FocusedNodeChangedEventHandler FocusedNodeChanged;
		public event NodeEventHandler AfterFocusNode;
		public event NodeEventHandler AfterExpand;
		public event NodeEventHandler AfterCollapse;
		public event NodeEventHandler AfterCheckNode;
		public event EventHandler SelectionChanged;
		public event CellValueChangedEventHandler CellValueChanged;
		private CustomDrawNodeCellEventHandler _customDrawNodeCell;

		/// <summary>Raised when a node's cell is painted (the tree then draws its nodes itself).</summary>
		public event CustomDrawNodeCellEventHandler CustomDrawNodeCell
		{
			add { _customDrawNodeCell += value; _view.DrawMode = TreeViewDrawMode.OwnerDrawText; }
			remove { _customDrawNodeCell -= value; if (_customDrawNodeCell == null) _view.DrawMode = TreeViewDrawMode.Normal; }
		}
		public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
		public event GetStateImageEventHandler GetStateImage;
		public event CancelEventHandler ShowingEditor;
		public event EventHandler HiddenEditor;
		public event EventHandler NodesReloaded;
		public event ItemDragEventHandler ItemDrag;

		public TreeListNodes Nodes { get; }
		public TreeListColumnCollection Columns { get; }
		public TreeListMultiSelection Selection { get; }
		public TreeListNodesIterator NodesIterator { get; }
		public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
		public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
		public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
		public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();
		public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
		public ShowButtonModeEnum ShowButtonMode { get; set; }
		public bool BestFitVisibleOnly { get; set; }
		/// <summary>
		/// This stub always reports Regular, even while a label edit is open, unlike DevExpress,
		/// whose State reflects what the control is currently doing, such as editing.
		/// </summary>
		public TreeListState State { get { return TreeListState.Regular; } }
		public int TreeLevelWidth { get { return _view.Indent; } set { _view.Indent = value; } }
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
		public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
		public BorderStyles BorderStyle { get; set; }
		public ScrollVisibility VertScrollVisibility { get; set; } = ScrollVisibility.Auto;
		public string KeyFieldName { get; set; } = "ID";
		public string ParentFieldName { get; set; } = "ParentID";
		/// <summary>
		/// DataMember is stored but never read here, so the rows always come straight from
		/// DataSource, unlike DevExpress, where it picks the list within the source to bind to.
		/// </summary>
		public string DataMember { get; set; }
		private ToolTipController _toolTipController;

		public ToolTipController ToolTipController
		{
			get { return _toolTipController; }
			set { _toolTipController = value; value?.Attach(_view); }
		}
		public TreeListColumn FocusedColumn { get; set; }

		public object StateImageList { get { return _stateImageList; } set { _stateImageList = value; _view.StateImageList = ToImageList(value); } }
		public object SelectImageList { get { return _selectImageList; } set { _selectImageList = value; _view.ImageList = ToImageList(value); } }

		public TreeListViewInfo ViewInfo { get { return _viewInfo ?? (_viewInfo = CreateViewInfo()); } }

		public override bool Focused { get { return _view.Focused || base.Focused; } }

		/// <summary>Rows of a DataTable/DataView/list; nodes are built by KeyFieldName and ParentFieldName.</summary>
		public object DataSource
		{
			get { return _dataSource; }
			set { _dataSource = value; LoadDataSource(); }
		}

		public TreeListNode FocusedNode
		{
			get { return _focusedNode; }
			set
			{
				if (_focusedNode == value) return;
				var old = _focusedNode;
				_focusedNode = value;
				if (value?.ViewNode != null && _view.SelectedNode != value.ViewNode) _view.SelectedNode = value.ViewNode;
				if (value != null && !OptionsSelection.MultiSelect) Selection.Set(value);
				else if (value != null && !Selection.Contains(value) && (ModifierKeys & (Keys.Control | Keys.Shift)) == 0) { Selection.Clear(); Selection.Add(value); }
				else if (value != null) Selection.Add(value);
				FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, value));
				if (value != null) AfterFocusNode?.Invoke(this, new NodeEventArgs(value));
			}
		}

		public int AllNodesCount { get { int count = 0; NodesIterator.DoOperation(n => count++); return count; } }

		protected virtual TreeListViewInfo CreateViewInfo() { return new TreeListViewInfo(this); }

		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode) { return AppendNode(nodeData, parentNode, null); }

		public TreeListNode AppendNode(object nodeData, int parentNodeId) { return AppendNode(nodeData, FindNodeByID(parentNodeId)); }

		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
		{
			var owner = parentNode == null ? Nodes : parentNode.Nodes;
			var node = new TreeListNode(_nextId++, owner) { Tag = tag };
			var values = nodeData as object[];
			if (values != null)
				for (int i = 0; i < values.Length && i < Columns.Count; i++) node.SetValue(Columns[i], values[i]);
			else if (nodeData is DataRow)
				foreach (TreeListColumn c in Columns) { var row = (DataRow)nodeData; if (row.Table.Columns.Contains(c.FieldName)) node.SetValue(c, row[c.FieldName]); }
			owner.InsertInternal(-1, node);
			AttachView(node);
			return node;
		}

		public void DeleteNode(TreeListNode node)
		{
			if (node == null || node.Owner == null) return;
			foreach (TreeListNode child in new List<TreeListNode>(node.Nodes.Cast<TreeListNode>())) DeleteNode(child);
			bool wasFocused = _focusedNode == node;
			node.Owner.RemoveInternal(node);
			node.ViewNode?.Remove();
			node.ViewNode = null;
			Selection.Drop(node);
			if (wasFocused) FocusedNode = _view.SelectedNode != null ? (TreeListNode)_view.SelectedNode.Tag : null;
		}

		/// <summary>Deletes every selected node (with its children).</summary>
		public void DeleteSelectedNodes()
		{
			BeginUpdate();
			foreach (TreeListNode node in Selection.Cast<TreeListNode>().ToList()) DeleteNode(node);
			EndUpdate();
		}

		/// <summary>Sizes each visible column to its widest caption or cell text.</summary>
		public void BestFitColumns()
		{
			foreach (TreeListColumn column in VisibleColumns())
			{
				int width = TextRenderer.MeasureText(column.Caption ?? string.Empty, Font).Width;
				NodesIterator.DoOperation(n => width = Math.Max(width, TextRenderer.MeasureText(n.GetDisplayText(column) ?? string.Empty, Font).Width));
				column.Width = Math.Max(column.MinWidth, width + 8);
			}
		}

		public void ClearNodes()
		{
			BeginUpdate();
			Nodes.Clear();
			_view.Nodes.Clear();
			EndUpdate();
			FocusedNode = null;
		}

		/// <summary>Moves a node under another parent (null: to the root).</summary>
		public TreeListNode MoveNode(TreeListNode sourceNode, TreeListNode destinationNode) { return MoveNode(sourceNode, destinationNode, false); }

		/// <summary>
		/// The modifySource flag is ignored and no data field changes, unlike DevExpress, where it
		/// controls whether the source node's parent value in the data source is updated by the
		/// move.
		/// </summary>
		public TreeListNode MoveNode(TreeListNode sourceNode, TreeListNode destinationNode, bool modifySource)
		{
			if (sourceNode == null || sourceNode == destinationNode || (destinationNode != null && destinationNode.HasAsParent(sourceNode))) return sourceNode;
			sourceNode.Owner.RemoveInternal(sourceNode);
			sourceNode.ViewNode?.Remove();
			(destinationNode == null ? Nodes : destinationNode.Nodes).InsertInternal(-1, sourceNode);
			AttachView(sourceNode);
			return sourceNode;
		}

		public void SetNodeIndex(TreeListNode node, int index)
		{
			var owner = node.Owner;
			owner.RemoveInternal(node);
			owner.InsertInternal(index, node);
			var viewOwner = node.ViewNode?.Parent != null ? node.ViewNode.Parent.Nodes : _view.Nodes;
			if (node.ViewNode != null) { node.ViewNode.Remove(); viewOwner.Insert(Math.Min(owner.IndexOf(node), viewOwner.Count), node.ViewNode); }
		}


		public TreeListNode FindNodeByID(int id)
		{
			TreeListNode found = null;
			NodesIterator.DoOperation(n => { if (found == null && n.Id == id) found = n; });
			return found;
		}

		public TreeListNode FindNodeByFieldValue(string fieldName, object value)
		{
			TreeListNode found = null;
			NodesIterator.DoOperation(n => { if (found == null && Equals(n.GetValue(fieldName), value)) found = n; });
			return found;
		}


		public void ExpandAll() { _view.BeginUpdate(); foreach (TreeListNode n in Nodes) n.ExpandAll(); _view.EndUpdate(); }

		public void CollapseAll() { _view.BeginUpdate(); NodesIterator.DoOperation(n => n.Expanded = false); _view.EndUpdate(); }

		public void BeginUpdate() { _updateCount++; _view.BeginUpdate(); }

		public void EndUpdate() { if (_updateCount > 0) { _updateCount--; _view.EndUpdate(); } }

		public void BeginUnboundLoad() { BeginUpdate(); }

		public void EndUnboundLoad() { EndUpdate(); }

		public void BeginSort() { BeginUpdate(); }

		/// <summary>
		/// Sorting happens only here, once, by the first column with a sort order, comparing raw
		/// values; DevExpress instead re-sorts whenever a column's SortOrder changes and orders by
		/// every sorted column in SortIndex order.
		/// </summary>
		public void EndSort() { EndUpdate(); SortNodes(); }


		public void ForceInitialize() { RefreshAll(); }

		public void SetFocusedNode(TreeListNode node) { FocusedNode = node; }

		/// <summary>Lets the user show or hide columns.</summary>
		public void ColumnsCustomization()
		{
			var menu = new ContextMenuStrip();
			foreach (TreeListColumn c in Columns)
			{
				var column = c;
				menu.Items.Add(new ToolStripMenuItem(column.GetCaption(), null, (s, e) => column.Visible = !column.Visible) { Checked = column.Visible });
			}
			// A plain check menu toggles each column's visibility in place, unlike DevExpress,
			// which opens its Customization Form listing the hidden columns for dragging back.
			menu.Show(this, new Point(0, 0));
		}

		/// <summary>Writes the columns' visibility, order, width and sort to an XML file.</summary>
		public void SaveLayoutToXml(string path)
		{
			// Only each column's field name, visible index, width and sort order are written, in a
			// format of this stub's own, unlike DevExpress, whose saved layout holds far more of
			// the control's settings.
			new System.Xml.Linq.XElement("TreeList", Columns.Cast<TreeListColumn>().Select(c => new System.Xml.Linq.XElement("Column",
				new System.Xml.Linq.XAttribute("FieldName", c.FieldName ?? string.Empty), new System.Xml.Linq.XAttribute("VisibleIndex", c.VisibleIndex),
				new System.Xml.Linq.XAttribute("Width", c.Width), new System.Xml.Linq.XAttribute("SortOrder", c.SortOrder)))).Save(path);
		}

		public void RestoreLayoutFromXml(string path)
		{
			if (!System.IO.File.Exists(path)) return;
			BeginUpdate();
			foreach (var e in System.Xml.Linq.XElement.Load(path).Elements("Column"))
			{
				var column = Columns.ColumnByFieldName((string)e.Attribute("FieldName"));
				if (column == null) continue;
				column.VisibleIndex = (int)e.Attribute("VisibleIndex");
				column.Width = (int)e.Attribute("Width");
				SortOrder order;
				if (Enum.TryParse((string)e.Attribute("SortOrder"), out order)) column.SortOrder = order;
			}
			EndUpdate();
			RefreshAll();
		}

		/// <summary>
		/// The body is empty because label edits are applied as soon as they end, unlike
		/// DevExpress, where PostEditor saves the open in-place editor's value to the focused cell.
		/// </summary>
		public void PostEditor() { }

		/// <summary>Focus moves over the nodes the user sees (visible, all parents expanded), in tree order.</summary>
		public void MoveFirst() { var nodes = ShownNodes(); if (nodes.Count > 0) FocusedNode = nodes[0]; }
		public void MoveLast() { var nodes = ShownNodes(); if (nodes.Count > 0) FocusedNode = nodes[nodes.Count - 1]; }
		public void MoveNext() { var nodes = ShownNodes(); int i = nodes.IndexOf(FocusedNode); if (i + 1 < nodes.Count) FocusedNode = nodes[i + 1]; }
		public void MovePrev() { var nodes = ShownNodes(); int i = nodes.IndexOf(FocusedNode); if (i > 0) FocusedNode = nodes[i - 1]; }

		private List<TreeListNode> ShownNodes()
		{
			var nodes = new List<TreeListNode>();
			NodesIterator.DoOperation(n => { if (n.IsVisible) nodes.Add(n); });
			return nodes;
		}

		/// <summary>Starts editing the focused node's value in the focused (or first visible) column, when the tree is editable.</summary>
		public void ShowEditor()
		{
			if (!OptionsBehavior.Editable || _focusedNode?.ViewNode == null) return;
			var e = new CancelEventArgs();
			ShowingEditor?.Invoke(this, e);
			if (e.Cancel) return;
			// Editing reuses the TreeView's label edit on the whole node text, unlike DevExpress,
			// which opens the column's in-place editor inside the cell.
			_view.LabelEdit = true;
			_focusedNode.ViewNode.Text = _focusedNode.GetDisplayText(FocusedColumn ?? VisibleColumns().FirstOrDefault());
			_focusedNode.ViewNode.BeginEdit();
		}

		private void OnAfterLabelEdit(NodeLabelEditEventArgs e)
		{
			_view.LabelEdit = false;
			var node = (TreeListNode)e.Node.Tag;
			var column = FocusedColumn ?? VisibleColumns().FirstOrDefault();
			e.CancelEdit = true;
			if (e.Label != null && column != null) node.SetValue(column, e.Label);
			RefreshNode(node, false);
			HiddenEditor?.Invoke(this, EventArgs.Empty);
		}





		public TreeListColumn GetSortColumn(int index) { return Columns.Cast<TreeListColumn>().Where(c => c.SortOrder != SortOrder.None).Skip(index).FirstOrDefault(); }

		public object GetDataRecordByNode(TreeListNode node) { return node?.Tag; }

		/// <summary>The node and column under a point of the control.</summary>
		public TreeListHitInfo CalcHitInfo(Point point)
		{
			var hit = ViewInfo.GetHitTest(point);
			return new TreeListHitInfo(hit.Node, hit.Column, hit.HitInfoType);
		}

		internal TreeListHitTest HitTestView(Point point)
		{
			var info = _view.HitTest(point);
			if (info.Node == null) return new TreeListHitTest { HitInfoType = HitInfoType.Empty };
			HitInfoType type = info.Location == TreeViewHitTestLocations.PlusMinus ? HitInfoType.Button
				: info.Location == TreeViewHitTestLocations.StateImage ? HitInfoType.StateImage
				: info.Location == TreeViewHitTestLocations.Image ? HitInfoType.SelectImage : HitInfoType.Cell;
			// The column reported is always the first visible one, whatever part of the row was
			// hit, unlike DevExpress, which reports the column under the point.
			return new TreeListHitTest { Node = (TreeListNode)info.Node.Tag, Column = VisibleColumns().FirstOrDefault(), HitInfoType = type };
		}

		/// <summary>
		/// The options argument is ignored, so every export uses this stub's default table output,
		/// unlike DevExpress, where the options shape the exported file.
		/// </summary>
		public void Export(DevExpress.XtraPrinting.ExportTarget target, string path, DevExpress.XtraPrinting.ExportOptionsBase options) { DevExpress.XtraPrinting.TableExport.Export(this, target, path); }

		public void ExportToXls(string path) { DevExpress.XtraPrinting.TableExport.Export(this, DevExpress.XtraPrinting.ExportTarget.Xls, path); }

		string[] DevExpress.XtraPrinting.IPrintable.GetPrintHeaders() { return VisibleColumns().Select(c => c.GetCaption()).ToArray(); }

		/// <summary>All nodes in tree order; the first column is indented by level.</summary>
		IEnumerable<string[]> DevExpress.XtraPrinting.IPrintable.GetPrintRows()
		{
			var columns = VisibleColumns().ToList();
			var rows = new List<string[]>();
			NodesIterator.DoOperation(n => { if (n.Visible) rows.Add(columns.Select((c, i) => (i == 0 ? new string(' ', n.Level * 4) : string.Empty) + n.GetDisplayText(c)).ToArray()); });
			return rows;
		}

		void ISupportInitialize.BeginInit() { BeginUpdate(); }
		void ISupportInitialize.EndInit() { EndUpdate(); RefreshAll(); }

		internal void RaiseAfterExpandCollapse(TreeListNode node, bool expanded) { (expanded ? AfterExpand : AfterCollapse)?.Invoke(this, new NodeEventArgs(node)); }

		internal void RaiseSelectionChanged() { SelectionChanged?.Invoke(this, EventArgs.Empty); }

		internal void RaiseCellValueChanged(TreeListNode node, TreeListColumn column, object value) { CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(column, node, value)); }

		protected virtual void OnItemDrag(ItemDragEventArgs e) { ItemDrag?.Invoke(this, e); }

		/// <summary>Shows a node's current text, images, check state and colours.</summary>
		internal void RefreshNode(TreeListNode node, bool visibility)
		{
			var view = node.ViewNode;
			if (visibility) { if (view != null && !node.Visible) { view.Remove(); node.ViewNode = null; } else if (view == null && node.Visible) AttachView(node); return; }
			if (view == null) return;
			view.Text = NodeText(node);
			view.Checked = node.Checked;
			var state = new GetStateImageEventArgs(node, -1);
			GetStateImage?.Invoke(this, state);
			view.StateImageIndex = state.NodeImageIndex;
			view.ImageIndex = node.ImageIndex;
			view.SelectedImageIndex = node.SelectImageIndex >= 0 ? node.SelectImageIndex : node.ImageIndex;
			var column = VisibleColumns().FirstOrDefault();
			if (column == null) return;
			var appearance = new AppearanceObject();
			// The style event is raised once per refresh and only for the first visible column,
			// and its colours apply to the whole TreeView node, unlike DevExpress, which raises it
			// for each cell as it paints.
			NodeCellStyle?.Invoke(this, new GetCustomNodeCellStyleEventArgs(node, column, appearance));
			view.ForeColor = appearance.Options.UseForeColor ? appearance.ForeColor : Color.Empty;
			view.BackColor = appearance.Options.UseBackColor ? appearance.BackColor : Color.Empty;
			if (appearance.Options.UseFont) view.NodeFont = appearance.Font;
		}

		private void OnDrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			var node = e.Node.Tag as TreeListNode;
			var column = VisibleColumns().FirstOrDefault();
			if (node == null || column == null || _customDrawNodeCell == null || e.Bounds.IsEmpty) { e.DrawDefault = true; return; }
			bool selected = (e.State & TreeNodeStates.Selected) != 0;
			var appearance = new AppearanceObject
			{
				BackColor = selected ? SystemColors.Highlight : e.Node.BackColor.IsEmpty ? _view.BackColor : e.Node.BackColor,
				ForeColor = selected ? SystemColors.HighlightText : e.Node.ForeColor.IsEmpty ? _view.ForeColor : e.Node.ForeColor,
				Font = e.Node.NodeFont ?? _view.Font
			};
			var bounds = new Rectangle(e.Bounds.X, e.Bounds.Y, Math.Max(e.Bounds.Width, _view.ClientSize.Width - e.Bounds.X), e.Bounds.Height);
			// Only one cell per node is drawn, spanning the row and holding the joined text of all
			// visible columns, while the event names the first visible column; DevExpress raises
			// this event for each visible column's cell on its own.
			var args = new CustomDrawNodeCellEventArgs(node, column, appearance, e.Node.Text, e.Graphics, bounds);
			_customDrawNodeCell(this, args);
			if (args.Handled) return;
			using (var brush = new SolidBrush(appearance.BackColor)) e.Graphics.FillRectangle(brush, bounds);
			TextRenderer.DrawText(e.Graphics, args.CellText, appearance.Font, bounds, appearance.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}

		internal void RefreshAll() { NodesIterator.DoOperation(n => RefreshNode(n, false)); }

		internal IEnumerable<TreeListColumn> VisibleColumns() { return Columns.Cast<TreeListColumn>().Where(c => c.Visible).OrderBy(c => c.VisibleIndex); }

		private string NodeText(TreeListNode node)
		{
			return string.Join("   ", VisibleColumns().Select(c => node.GetDisplayText(c)).Where(t => !string.IsNullOrEmpty(t)));
		}

		private void AttachView(TreeListNode node)
		{
			if (!node.Visible) return;
			var viewNode = node.ViewNode ?? new TreeNode { Tag = node };
			node.ViewNode = viewNode;
			var parentView = node.ParentNode?.ViewNode;
			var target = parentView != null ? parentView.Nodes : _view.Nodes;
			if (node.ParentNode != null && parentView == null) return;
			if (viewNode.TreeView == null) target.Insert(Math.Min(node.Owner.IndexOf(node), target.Count), viewNode);
			RefreshNode(node, false);
			foreach (TreeListNode child in node.Nodes) AttachView(child);
			if (node.Expanded) viewNode.Expand();
		}

		private void SortNodes()
		{
			var column = GetSortColumn(0);
			if (column == null) return;
			int sign = column.SortOrder == SortOrder.Descending ? -1 : 1;
			Action<TreeListNodes> sort = null;
			sort = nodes =>
			{
				var list = nodes.Cast<TreeListNode>().ToList();
				list.Sort((a, b) => sign * Comparer.Default.Compare(a.GetValue(column), b.GetValue(column)));
				for (int i = 0; i < list.Count; i++) SetNodeIndex(list[i], i);
				foreach (var n in list) sort(n.Nodes);
			};
			sort(Nodes);
		}

		/// <summary>Builds the nodes from the rows: each row goes under the row whose key is its parent value.</summary>
		private void LoadDataSource()
		{
			BeginUpdate();
			try
			{
				Nodes.Clear();
				_view.Nodes.Clear();
				var rows = Rows(_dataSource).ToList();
				if (rows.Count > 0 && Columns.Count == 0)
					foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(rows[0])) Columns.AddField(p.Name).Visible = true;
				var byKey = new Dictionary<object, TreeListNode>();
				var pending = new List<KeyValuePair<object, TreeListNode>>();
				foreach (var row in rows)
				{
					var props = TypeDescriptor.GetProperties(row);
					var node = new TreeListNode(_nextId++, Nodes) { Tag = row };
					foreach (TreeListColumn c in Columns) { var p = props.Find(c.FieldName, true); if (p != null) node.SetValue(c, p.GetValue(row)); }
					var keyProp = props.Find(KeyFieldName, true);
					var parentProp = props.Find(ParentFieldName, true);
					if (keyProp != null) { var key = keyProp.GetValue(row); if (key != null && !byKey.ContainsKey(key)) byKey[key] = node; }
					pending.Add(new KeyValuePair<object, TreeListNode>(parentProp?.GetValue(row), node));
				}
				foreach (var pair in pending)
				{
					TreeListNode parent;
					var owner = pair.Key != null && byKey.TryGetValue(pair.Key, out parent) && parent != pair.Value ? parent.Nodes : Nodes;
					owner.InsertInternal(-1, pair.Value);
				}
				foreach (TreeListNode n in Nodes) AttachView(n);
			}
			finally { EndUpdate(); }
			NodesReloaded?.Invoke(this, EventArgs.Empty);
		}

		private IEnumerable<object> Rows(object source)
		{
			if (source == null) yield break;
			var list = source as IListSource;
			IEnumerable items = list != null ? list.GetList() : source as IEnumerable;
			if (items == null) yield break;
			foreach (var item in items) yield return item;
		}

		private static ImageList ToImageList(object images)
		{
			var list = images as ImageList;
			if (list != null) return list;
			var collection = images as ImageCollection;
			if (collection == null) return null;
			var result = new ImageList { ImageSize = collection.ImageSize, ColorDepth = ColorDepth.Depth32Bit };
			foreach (Image image in collection.Images) result.Images.Add(image);
			return result;
		}
	}

	/// <summary>The cell a tool tip belongs to.</summary>
	public class TreeListCellToolTipInfo
	{
		public TreeListCellToolTipInfo(TreeListNode node, TreeListColumn column, object cellInfo) { Node = node; Column = column; }
		public TreeListNode Node { get; }
		public TreeListColumn Column { get; }
	}

	public class TreeListHitInfo
	{
		public TreeListHitInfo(TreeListNode node, TreeListColumn column, HitInfoType hitInfoType) { Node = node; Column = column; HitInfoType = hitInfoType; }
		public TreeListNode Node { get; }
		public TreeListColumn Column { get; }
		public HitInfoType HitInfoType { get; }
	}

	public class NodeEventArgs : EventArgs
	{
		public NodeEventArgs(TreeListNode node) { Node = node; }
		public TreeListNode Node { get; }
	}
	public delegate void NodeEventHandler(object sender, NodeEventArgs e);

	public class FocusedNodeChangedEventArgs : NodeEventArgs
	{
		public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
		public TreeListNode OldNode { get; }
	}
	public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

	public class CellValueChangedEventArgs : NodeEventArgs
	{
		public CellValueChangedEventArgs(TreeListColumn column, TreeListNode node, object value) : base(node) { Column = column; Value = value; }
		public TreeListColumn Column { get; }
		public object Value { get; }
	}
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	public class GetStateImageEventArgs : NodeEventArgs
	{
		public GetStateImageEventArgs(TreeListNode node, int imageIndex) : base(node) { NodeImageIndex = imageIndex; }
		public int NodeImageIndex { get; set; }
	}
	public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);

	public class GetCustomNodeCellStyleEventArgs : NodeEventArgs
	{
		public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance) : base(node) { Column = column; Appearance = appearance; }
		public TreeListColumn Column { get; }
		public AppearanceObject Appearance { get; }
	}
	public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);

	/// <summary>Raised for a cell before it is shown; the handler may change its text and appearance.</summary>
	/// <summary>Bounds of a cell's content.</summary>
	public class CellEditViewInfo
	{
		internal CellEditViewInfo(Rectangle contentRect) { ContentRect = contentRect; }
		public Rectangle ContentRect { get; }
	}

	public class CustomDrawNodeCellEventArgs : NodeEventArgs
	{
		public CustomDrawNodeCellEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance, string cellText, Graphics graphics, Rectangle bounds) : base(node)
		{
			Column = column; Appearance = appearance; CellText = cellText; Graphics = graphics; Bounds = bounds; EditViewInfo = new CellEditViewInfo(bounds);
		}
		public TreeListColumn Column { get; }
		public Graphics Graphics { get; }
		public Rectangle Bounds { get; }
		public CellEditViewInfo EditViewInfo { get; }
		public AppearanceObject Appearance { get; }
		public string CellText { get; set; }
		public object CellValue { get { return Node.GetValue(Column); } }
		public bool Handled { get; set; }
	}
	public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);
}

namespace DevExpress.XtraTreeList.Columns
{
	public enum FixedStyle { None, Left, Right }

	public class TreeListOptionsColumn
	{
		public bool ReadOnly { get; set; }
		public bool AllowFocus { get; set; } = true;
		public bool AllowEdit { get; set; } = true;
		public bool AllowSort { get; set; } = true;
		public bool AllowSize { get; set; } = true;
		public bool AllowMove { get; set; } = true;
		public bool ShowInCustomizationForm { get; set; } = true;
		public bool AllowMoveToCustomizationForm { get; set; } = true;
	}

	/// <summary>A column of a tree list: caption and the field whose value it shows.</summary>
	public class TreeListColumn : Component
	{
		private bool _visible;
		private int _visibleIndex = -1;
		private string _caption = string.Empty;

		public TreeList TreeList { get; internal set; }
		public string Name { get; set; }
		public string FieldName { get; set; } = string.Empty;
		public int Width { get; set; } = 75;
		public int MinWidth { get; set; }
		public FixedStyle Fixed { get; set; }
		public RepositoryItem ColumnEdit { get; set; }
		public FormatInfo Format { get; } = new FormatInfo();
		/// <summary>
		/// Setting SortOrder does not sort anything here until EndSort runs, unlike DevExpress,
		/// where changing a column's sort order re-sorts the nodes at once.
		/// </summary>
		public SortOrder SortOrder { get; set; }
		public int SortIndex { get; set; } = -1;
		public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
		public object Tag { get; set; }
		public string Caption { get { return _caption; } set { _caption = value; } }

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; if (value && _visibleIndex < 0) _visibleIndex = TreeList == null ? 0 : TreeList.Columns.Cast<TreeListColumn>().Count(c => c.Visible) - 1; if (!value) _visibleIndex = -1; TreeList?.RefreshAll(); }
		}

		public int VisibleIndex
		{
			get { return _visibleIndex; }
			set { _visibleIndex = value; _visible = value >= 0; TreeList?.RefreshAll(); }
		}

		public string GetCaption() { return string.IsNullOrEmpty(Caption) ? FieldName : Caption; }

		/// <summary>Widens the column to its longest text.</summary>
		public void BestFit()
		{
			if (TreeList == null) return;
			int width = TextRenderer.MeasureText(GetCaption(), TreeList.Font).Width;
			TreeList.NodesIterator.DoOperation(n => width = Math.Max(width, TextRenderer.MeasureText(n.GetDisplayText(this), TreeList.Font).Width));
			Width = width + 8;
		}

		public override string ToString() { return GetCaption(); }
	}

	public class TreeListColumnCollection : CollectionBase
	{
		private readonly TreeList _treeList;

		public TreeListColumnCollection(TreeList treeList) { _treeList = treeList; }

		public TreeListColumn this[int index] { get { return (TreeListColumn)List[index]; } }
		public TreeListColumn this[string fieldName] { get { return ColumnByFieldName(fieldName); } }

		public TreeListColumn Add() { var c = new TreeListColumn(); List.Add(c); return c; }
		public int Add(TreeListColumn column) { return List.Add(column); }
		public void AddRange(TreeListColumn[] columns) { foreach (var c in columns) List.Add(c); }
		public TreeListColumn AddField(string fieldName) { var c = new TreeListColumn { FieldName = fieldName, Caption = fieldName }; List.Add(c); return c; }
		public int IndexOf(TreeListColumn column) { return List.IndexOf(column); }
		public void Remove(TreeListColumn column) { List.Remove(column); }

		public TreeListColumn ColumnByFieldName(string fieldName) { return InnerList.Cast<TreeListColumn>().FirstOrDefault(c => c.FieldName == fieldName); }
		public TreeListColumn ColumnByName(string name) { return InnerList.Cast<TreeListColumn>().FirstOrDefault(c => c.Name == name); }

		protected override void OnInsertComplete(int index, object value) { ((TreeListColumn)value).TreeList = _treeList; }
	}
}

namespace DevExpress.XtraTreeList.ViewInfo
{
	using DevExpress.XtraTreeList.Columns;
	using DevExpress.XtraTreeList.Nodes;

	public class TreeListPaintAppearance
	{
		public DevExpress.Utils.AppearanceObject FocusedRow { get; } = new DevExpress.Utils.AppearanceObject();
		public DevExpress.Utils.AppearanceObject HideSelectionRow { get; } = new DevExpress.Utils.AppearanceObject();
	}

	public class TreeListHitTest
	{
		public TreeListNode Node { get; set; }
		public TreeListColumn Column { get; set; }
		public HitInfoType HitInfoType { get; set; }
	}

	/// <summary>Layout information of a tree list: answers which node lies under a point.</summary>
	public class TreeListViewInfo
	{
		public TreeListViewInfo(TreeList treeList) { TreeList = treeList; }

		public TreeList TreeList { get; }
		public TreeListPaintAppearance PaintAppearance { get; } = new TreeListPaintAppearance();

		public virtual TreeListHitTest GetHitTest(Point pt) { return TreeList.HitTestView(pt); }
	}
}
