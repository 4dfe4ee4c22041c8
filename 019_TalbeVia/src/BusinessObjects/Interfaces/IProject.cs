using System.Collections.Generic;

using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Проект
	/// </summary>
	/// <typeparam name="T"> Тип проекта. Можно быть только уведомлением или инструкцией </typeparam>
	public interface IProject<T> : IMessage
		where T : IMessage
	{
		/// <summary>
		/// Ответственный
		/// </summary>
		IBusinessObject ResponsibleExecutor{ get; }

		/// <summary>
		/// Главное сообщение
		/// </summary>
		T MainMessage { get; }

		/// <summary>
		/// Получатели проекта
		/// </summary>
		IEnumerable<IBusinessObject> Receivers { get;}

		/// <summary>
		/// Проект является цепочкой?
		/// </summary>
		bool IsChain
		{
			// Shows whether the project is sent as a chain of receivers instead of to all of them
			// at once.
			get;
			set;
		}

		/// <summary>
		/// Есть ли ответственный исполнитель
		/// </summary>
		bool HasResponsibleExecutor
		{
			// Paired with ResponsibleExecutor; when false there is no executor to report to.
			get;
			set;
		}

		/// <summary>
		/// Нужно ли отчитываться перед ответственным исполнителем
		/// </summary>
		bool ReportToExecutive
		{
			// Hides the same-named member that comes in through instruction types; has meaning
			// only when HasResponsibleExecutor is true.
			get;
			set;
		}

		/// <summary>
		/// Получатель
		/// </summary>
		IIdentifiableBusinessObject Receiver
		{
			// Single receiver slot, apart from the Receivers collection that AddReceiver and
			// RemoveReceiver maintain.
			get;
			set;
		}

		///<summary>
		/// Добавить лич. сообщение
		///</summary>
		///<param name="member">Адресат</param>
		T AddPersonalMessage(IBusinessObject member);

		///<summary>
		/// Добавить получателя
		///</summary>
		///<param name="member">Получатель</param>
		void AddReceiver(IBusinessObject member);

		///<summary>
		/// Удалить получателя
		///</summary>
		///<param name="member">Получатель</param>
		void RemoveReceiver(IBusinessObject member);

		/// <summary>
		/// Список сообщений
		/// </summary>
		IEnumerable<T> MessageList { get; }
	}
}
