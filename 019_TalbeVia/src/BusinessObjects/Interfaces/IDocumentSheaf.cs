using System;

using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Определяет связь документа.
	/// </summary>
	public interface IDocumentSheaf : IRegularBusinessObject, IStorableBusinessObject
	{
		/// <summary>
		/// Документ-потомок.
		/// </summary>
		IDocument ChildDocument { get; set; }

		/// <summary>
		/// Документ-прародитель.
		/// </summary>
		IDocument ParentDocument { get; set; }

		/// <summary>
		/// Устанавливает или возвращает тип связи.
		/// </summary>
		IBusinessObject Type { get; set; }

		/// <summary>
		/// Комментарий к типу связи
		/// </summary>
		string Comment { get; set; }

		/// <summary>
		/// Конвертация линка
		/// </summary>
		void InvertDirection();
	}
}
