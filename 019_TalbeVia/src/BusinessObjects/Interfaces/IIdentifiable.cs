using System;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
	/// Обеспечивает единообразный способ нахождения, десериализации и работы с объектами.
	/// Каждый объект имеет уникальный числовой идентификатор, однозначно определяющий объект в общем списке
	/// объектов <see cref="ObjectType"/>.
	/// </summary>
	/// <code>
	/// //Загружаем журнал в контекст по его идентификатору
	/// List&lt;IJournal&gt; journals = mgr.FindObjects( newCriteria1("ID", OperType.EQ, 1024), null);
	///
	/// //Журнал получен
	/// IJournal journalRef = journals[0];
	///
	/// //Получить документы, зарегистрированные в этом журнале
	/// IList&lt;IDocument&gt; docs = journalRef.Documents;
	///
	/// //Получить реферат документа ...
	/// </code>
	public interface IIdentifiable
    {
		/// <summary>
		/// Глобальный уникальный идентификатор объекта
		/// </summary>
		Guid UID { get; }
    }   
}
