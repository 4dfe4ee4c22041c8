using System;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Текущее состояние загрузки объекта или коллекции объектов
	/// </summary>
	public interface ILoadState
	{
		/// <summary>
		/// Загружен ли объект в настоящий момент
		/// </summary>
		bool IsLoading { get; }

		/// <summary>
		/// Группа, до которой был уже ранее загружен данный объект (ранее активная группа)
		/// </summary>
		GroupAttributes LoadedGroup { get; }


		/// <summary>
		/// Подписывается на событие AsyncCallback, которое бросит заданный объект, переходя
		/// из состояния IsLoading. Как только внутри события мы попытаемся получить доступ к текущей
		/// загрузке, объект уже окажется в состоянии неактивности. Данный метод предоставляет гарантию
		/// своевременного выполнения события.
		/// Метод является потокобезопасным.
		/// </summary>
		/// <param name="asyncCallback">Объект для обратного вызова</param>
		/// <param name="asyncState">Контекст вызова</param>
		/// <returns>Завершилась ли загрузка к текущему моменту (т.е. вызов
		/// события не будет выполнен)</returns>
		bool SubscribeOnComplete( EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState );

		/// <summary>
		/// Ожидает выполнения текущего запроса в течение отведенного времени
		/// </summary>
		/// <param name="timeout">Время ожидания</param>
		/// <param name="context">Контекст синхронизации для процессора сообщений</param>
		/// <returns></returns>
		bool WaitForComplete(
			TimeSpan timeout,
			ISynchronizationContext context
		);
	}
}
