using System;

namespace TalbeVia.BusinessObjects.Interfaces.Data
{
	/// <summary>
	/// Вспомогательный класс для интерфейса IAsyncResultEx.
	/// </summary>
	/// <remarks>
	/// Документирован
	/// </remarks>
	public static class AsyncResultExtender
	{
		/// <summary>
		/// Ожидает завершения операции.
		/// Блокирует текущий поток до окончания ожидания или до истечения времени ожидания.
		/// </summary>
		/// <param name="result">Объект типа IAsyncResultEx.</param>
		/// <returns>
		/// Если время ожидания истекло до окончания выполнения операции, возвращается false.
		/// </returns>
		/// <remarks>
		/// Документирован
		/// </remarks>
		public static bool WaitForComplete(this IAsyncResultEx result)
		{
			// Fixed thirty-minute limit; returns false if the operation is still running after
			// that.
			return result.WaitForComplete(TimeSpan.FromMinutes(30.0));
		}

		/// <summary>
		/// Подписывается на завершение асинхронной операции.
		/// Если операция уже завершена, то событие finished не вызывается.
		/// </summary>
		/// <param name="result">Объект типа IAsyncResultEx.</param>
		/// <param name="finished">Длбавляемый обработчик, который будет вызван
		/// после завершения операции.
		/// Обработчик будет вызван из рабочего потока.
		/// </param>
		/// <returns>
		/// Возвращается признак была ли выполнена подписка. Если операция уже завершена,
		/// подписка не выполняется и возвращается таже значение False.
		/// </returns>
		/// <remarks>
		/// Документирован
		/// </remarks>
		public static bool SubscribeIfNotCompleted(this IAsyncResultEx result, AsyncEventHandler finished)
		{
			// No pre-finish handler is attached in this overload.
			return SubscribeIfNotCompleted(result, finished, null);
		}

		/// <summary>
		/// Подписывается на завершение асинхронной операции с возможностью
		/// передачи общего обработчика предварительного события завершения.
		/// Если операция уже завершена, то событие finished не вызывается.
		/// </summary>
		/// <param name="result">Объект типа IAsyncResultEx.</param>
		/// <param name="finished">Длбавляемый обработчик, который будет вызван
		/// после завершения операции.
		/// Обработчик будет вызван из рабочего потока.
		/// </param>
		/// <param name="preFinished">Добавляемый обработчик, который будет вызван
		/// до завершения операции. Он может быть использиван для "финализации"
		/// объектов, которые не "дружат" с потоками.
		/// Обработчик будет вызван из рабочего потока.
		/// Может быть null.
		/// Такой обработчик не документируется для пользователя.
		/// Он используется для внутренних целей, например закрытия
		/// TransactionManager и рвзвращения в пул ADO-connection.
		/// Если такое закрытие производить в основном обработчике, то
		/// перед его исполнением сработают механизмы ожидения завершения всех подключённых обработчиков,
		/// которые заблокируют вызов обработчиков пользователя (что во-первых не нужно, а
		/// во-вторых приводит к задержке вывода данных на экран).
		/// </param>
		/// <returns>
		/// Возвращается признак была ли выполнена подписка. Если операция уже завершена,
		/// подписка не выполняется и возвращается таже значение False.
		/// </returns>
		/// <remarks>
		/// Документирован
		/// </remarks>
		public static bool SubscribeIfNotCompleted(this IAsyncResultEx result, AsyncEventHandler finished, AsyncEventHandler preFinished)
		{
			// The three trailing nulls leave the remaining options of the full overload unset;
			// false means the operation had already finished and nothing was subscribed.
			return result.SubscribeIfNotCompleted(finished, preFinished, null, null, null);
		}
	}
}
