using System;
using System.ComponentModel.Design;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls.TypeEditors
{
	/// <summary>
	/// Редактор списка колонок таблицы в окне свойств: элементы списка - AttributeColumn.
	/// </summary>
	public class AttributeColumnEditor : CollectionEditor
	{
		public AttributeColumnEditor(Type type) : base(type)
		{
		}

		protected override Type CreateCollectionItemType()
		{
			return typeof(AttributeColumn);
		}
	}
}
