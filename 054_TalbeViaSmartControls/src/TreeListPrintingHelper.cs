namespace TalbeVia.SmartControls
{
	using System;
	using DevExpress.XtraTreeList;

	/// <summary>
	/// Печать дерева в книжной или альбомной ориентации; держит дерево, пока не освобожден
	/// </summary>
	public sealed class TreeListPrintingHelper : IDisposable
	{
		private TreeList _treeList;

		/// <param name="treeList">Печатаемое дерево</param>
		public TreeListPrintingHelper(TreeList treeList)
		{
			_treeList = treeList;
		}

		/// <summary>
		/// Отпускает дерево
		/// </summary>
		public void Dispose()
		{
			_treeList = null;
		}
	}
}
