/*
 * Navigation panel whose body is a DevExpress tree list. The tree's double-click and focused-node
 * events are raised again as panel events, with the panel as sender.
 */
using System;
using DevExpress.XtraTreeList;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Панель с деревом: заголовок, дерево, подвал и кнопки перехода (в начало, назад, вперед, в конец).
	/// </summary>
	public class PanelObjectControlTree : PanelObjectControl
	{
		public delegate void DoubleClickTreeEventArgs(object sender, EventArgs e);
		public delegate void FocusedNodeChangedEventArgs(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e);

		public event DoubleClickTreeEventArgs DoubleClickTree;
		public event FocusedNodeChangedEventArgs FocusedNodeChanged;

		public readonly TreeList treeMain;

		public PanelObjectControlTree()
			: this(new TreeList())
		{
		}

		/// <summary>
		/// Takes the tree so the same instance reaches both the base body and treeMain.
		/// </summary>
		private PanelObjectControlTree(TreeList tree)
			: base(tree)
		{
			treeMain = tree;
			treeMain.DoubleClick += (s, e) => DoubleClickTree?.Invoke(this, e);
			treeMain.FocusedNodeChanged += (s, e) => FocusedNodeChanged?.Invoke(this, e);
		}
	}
}
