using System.Collections.Generic;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Base
{
	public abstract partial class ObjectListSupplierEx
	{
		private readonly IList<string> _excludedListsOnAllChildMode = new List<string>();

		/// <summary>
		/// Режим сохранения дочерних списков объекта.
		/// </summary>
		protected virtual ChildSaveMode ChildMode
		{
			get { return ChildSaveMode.ChangesOnly; }
		}

		/// <summary>
		/// Списки, не обрабатываемые вместе с объектом в режиме <see cref="ChildSaveMode.Recursive"/>.
		/// </summary>
		protected virtual IList<string> ExcludedListsOnAllChildMode
		{
			get { return _excludedListsOnAllChildMode; }
		}
	}
}
