// Stand-in for the DevExpress library: tree list nodes, node collections and node iteration.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace DevExpress.XtraTreeList.Nodes
{
	/// <summary>A row of a tree list: cell values by column, child nodes, expanded/checked state.</summary>
	public class TreeListNode
	{
		private readonly Dictionary<object, object> _values = new Dictionary<object, object>();
		private bool _expanded;
		private bool _visible = true;
		private CheckState _checkState;
		private int _imageIndex = -1, _selectImageIndex = -1;

		public TreeListNode(int id, TreeListNodes owner)
		{
			Id = id;
			Owner = owner;
			Nodes = new TreeListNodes(owner.TreeList, this);
		}

		public int Id { get; }
		public TreeListNodes Owner { get; internal set; }
		public TreeListNodes Nodes { get; }
		public TreeList TreeList { get { return Owner.TreeList; } }
		public TreeListNode ParentNode { get { return Owner.ParentNode; } }
		public object Tag { get; set; }
		public bool HasChildren { get { return Nodes.Count > 0; } }
		public int Level { get { return ParentNode == null ? 0 : ParentNode.Level + 1; } }
		public bool Focused { get { return TreeList.FocusedNode == this; } }
		public bool Selected { get { return TreeList.Selection.Contains(this); } set { if (value) TreeList.Selection.Add(this); else TreeList.Selection.Remove(this); } }
		public TreeListNode FirstNode { get { return Nodes.FirstNode; } }
		public TreeListNode NextNode { get { int i = Owner.IndexOf(this); return i + 1 < Owner.Count ? Owner[i + 1] : null; } }
		public TreeListNode PrevNode { get { int i = Owner.IndexOf(this); return i > 0 ? Owner[i - 1] : null; } }

		/// <summary>The TreeView node that shows this node.</summary>
		internal TreeNode ViewNode { get; set; }

		public bool Expanded
		{
			get { return _expanded; }
			set
			{
				if (_expanded == value) return;
				_expanded = value;
				if (ViewNode != null) { if (value) ViewNode.Expand(); else ViewNode.Collapse(); }
				TreeList.RaiseAfterExpandCollapse(this, value);
			}
		}

		public bool Visible { get { return _visible; } set { _visible = value; TreeList.RefreshNode(this, true); } }

		public CheckState CheckState { get { return _checkState; } set { _checkState = value; TreeList.RefreshNode(this, false); } }
		public bool Checked { get { return _checkState == CheckState.Checked; } set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; } }

		public int ImageIndex { get { return _imageIndex; } set { _imageIndex = value; TreeList.RefreshNode(this, false); } }
		public int SelectImageIndex { get { return _selectImageIndex; } set { _selectImageIndex = value; TreeList.RefreshNode(this, false); } }

		public object this[object columnId] { get { return GetValue(columnId); } set { SetValue(columnId, value); } }

		public object GetValue(object columnId)
		{
			object value;
			return _values.TryGetValue(Key(columnId), out value) ? value : null;
		}

		/// <summary>
		/// Cell values stay only in this node's own table, and the bound row kept in Tag is never
		/// updated, unlike DevExpress, where setting a cell of a bound node writes the value back
		/// to the data source.
		/// </summary>
		public void SetValue(object columnId, object value)
		{
			object key = Key(columnId);
			object old = GetValue(key);
			_values[key] = value;
			TreeList.RefreshNode(this, false);
			if (!Equals(old, value)) TreeList.RaiseCellValueChanged(this, TreeList.Columns.ColumnByFieldName(key as string), value);
		}

		public string GetDisplayText(object columnId)
		{
			var column = columnId as TreeListColumn ?? (columnId is int ? TreeList.Columns[(int)columnId] : TreeList.Columns.ColumnByFieldName(columnId as string));
			object value = GetValue(columnId);
			return column != null ? column.Format.GetDisplayText(value) : Convert.ToString(value);
		}

		public bool IsVisible { get { return _visible && (ParentNode == null || (ParentNode.Expanded && ParentNode.IsVisible)); } }

		public void ExpandAll() { Expanded = true; foreach (TreeListNode child in Nodes) child.ExpandAll(); }

		public void Collapse() { Expanded = false; }

		public void Remove() { Owner.Remove(this); }

		/// <summary>True when the node lies under the given node.</summary>
		public bool HasAsParent(TreeListNode node)
		{
			for (var p = ParentNode; p != null; p = p.ParentNode) if (p == node) return true;
			return false;
		}

		/// <summary>Values are kept under the column's field name.</summary>
		private object Key(object columnId)
		{
			var column = columnId as TreeListColumn;
			if (column != null) return column.FieldName;
			if (columnId is int && Owner != null && (int)columnId < TreeList.Columns.Count) return TreeList.Columns[(int)columnId].FieldName;
			return columnId ?? string.Empty;
		}
	}

	/// <summary>Child nodes of a node, or the root nodes of a tree list.</summary>
	public class TreeListNodes : IEnumerable
	{
		private readonly List<TreeListNode> _nodes = new List<TreeListNode>();

		public TreeListNodes(TreeList treeList) : this(treeList, null) { }

		internal TreeListNodes(TreeList treeList, TreeListNode parent) { TreeList = treeList; ParentNode = parent; }

		public TreeList TreeList { get; }
		public TreeListNode ParentNode { get; }
		public int Count { get { return _nodes.Count; } }
		public TreeListNode this[int index] { get { return _nodes[index]; } }
		public TreeListNode FirstNode { get { return _nodes.Count > 0 ? _nodes[0] : null; } }

		public TreeListNode Add(object nodeData) { return TreeList.AppendNode(nodeData, ParentNode); }
		public TreeListNode Add(object[] nodeData) { return TreeList.AppendNode(nodeData, ParentNode); }

		public int IndexOf(TreeListNode node) { return _nodes.IndexOf(node); }
		public bool Contains(TreeListNode node) { return _nodes.Contains(node); }

		public void Remove(TreeListNode node) { TreeList.DeleteNode(node); }

		public void Clear() { foreach (var n in _nodes.ToArray()) TreeList.DeleteNode(n); }

		public IEnumerator GetEnumerator() { return _nodes.GetEnumerator(); }

		internal void InsertInternal(int index, TreeListNode node) { node.Owner = this; _nodes.Insert(index < 0 || index > _nodes.Count ? _nodes.Count : index, node); }

		internal void RemoveInternal(TreeListNode node) { _nodes.Remove(node); }
	}

	/// <summary>Walks nodes and applies an operation to each.</summary>
	public class TreeListNodesIterator
	{
		private readonly TreeList _treeList;

		public TreeListNodesIterator(TreeList treeList) { _treeList = treeList; }

		public void DoOperation(TreeListOperation operation) { DoLocalOperation(operation, _treeList.Nodes); }

		public void DoOperation(Action<TreeListNode> operation) { Walk(_treeList.Nodes, operation); }

		public void DoLocalOperation(TreeListOperation operation, TreeListNodes nodes)
		{
			Walk(nodes, operation.Execute);
		}

		private static void Walk(TreeListNodes nodes, Action<TreeListNode> action)
		{
			foreach (TreeListNode node in new List<TreeListNode>(Cast(nodes)))
			{
				action(node);
				Walk(node.Nodes, action);
			}
		}

		private static IEnumerable<TreeListNode> Cast(TreeListNodes nodes) { foreach (TreeListNode n in nodes) yield return n; }
	}
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
	using DevExpress.XtraTreeList.Nodes;

	/// <summary>An operation applied to nodes by the iterator.</summary>
	public abstract class TreeListOperation
	{
		public abstract void Execute(TreeListNode node);
	}
}
