using System.Collections.Generic;
using System.Threading;

using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Описывает параметры загрузки коллекции объектов
	/// </summary>
	public interface ILoadOptions
	{
		/// <summary>
		/// Условие отбора объектов
		/// </summary>
		IConstraint Constraint { get; }

		/// <summary>
		/// Механизмы POST-обработки результата (список механизмов можно найти в 
		/// классе LoadExtras)
		/// </summary>
		ICollection<string> AdditionalMembers { get; }

		/// <summary>
		/// Синхронная или ассинхронная обработка
		/// </summary>
		bool IsSync { get; }

		/// <summary>
		/// Объединять ли данные с сервера с имеющимися у объекта. Если false,
		/// все старые объекты будут утеряны.
		/// </summary>
		bool MergeData { get; }

		/// <summary>
		/// Начальный индекс заменяемых элементов (если не задан, замена перезаписывает
		/// всю коллекцию)
		/// </summary>
		int StartIndex { get; }

		/// <summary>
		/// Количество заменяемых элементов. (если не задан, замена перезаписывает
		/// всю коллекцию).
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Маркер отмены загрузки
		/// </summary>
		CancellationToken CancellationToken { get; }

		/// <summary>
		/// Прочие параметры обработки запроса на сервере (для клиента)
		/// </summary>
		IDictionary<string, object> Extras { get; }

		/// <summary> Разрешено ли использовать потоковый метод замены набора данных в таблице
		/// объектов</summary>
        /// <remarks> Список методов (mtoMethods) может содержать дополнительный параметр "FastReplace".
        /// Если же этот параметр установлен в false, то для загрузки данных в таблицу объектов
        /// всегда будет применяться медленный метод, использующий <see cref="DataSet"/>.
        /// Если этот параметр установлен в true, то этот метод будет попытаться передавать выбранный
        /// из подключения <see cref="IDataReader"/> прямо в таблицу объектов. При невозможности
        /// выполнения такой операции, будет выполнен штатный метод.
        /// По умолчанию параметр установлен в true. </remarks>
		bool FastReplaceAllowed { get; }
	}
}
