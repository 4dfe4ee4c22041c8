#region Using directives

using System;
using System.Text;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;

using TalbeVia.Common.Interfaces;

#endregion

namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Отвечает за локализацию колонок TreeList, надписи в этих колонках
	/// </summary>
	class TreeListLocalizer : LocalizerBase<TreeList>
	{
		/// <summary>
		/// Метод для обработки интересного объекта
		/// </summary>
		/// <param name="treeList">контрол - строго указанного типа</param>
		protected override LocalizationProcessingFlags Process(TreeList treeList)
		{
			log.Debug("Метод ProcessTreeList, вход, дерево " + treeList.Name);

			foreach (TreeListColumn treeListColumn in treeList.Columns)
			{
				// Columns with an empty caption keep it as is, so hidden or caption-less columns
				// never pick up a resource string.
				if (!String.IsNullOrEmpty(treeListColumn.Caption))
				{
					// The column name is the resource key and the current caption is the fallback,
					// so a missing key leaves the caption unchanged.
					treeListColumn.Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", treeListColumn.Name, treeListColumn.Caption);
				}
			}

			log.Debug("Метод ProcessTreeList, выход");
			// Stop keeps the tree from being handed on to further localizers once its columns are
			// done.
			return LocalizationProcessingFlags.Stop;
		}
	}
}
