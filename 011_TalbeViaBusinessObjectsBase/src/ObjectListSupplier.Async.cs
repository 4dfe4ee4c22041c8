using System;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Base
{
	public abstract partial class ObjectListSupplier
	{
		/// <summary>
		/// Запускает загрузку данных объекта: <paramref name="load"/> получает обработчик ответа, который
		/// передает данные в <paramref name="processData"/> и затем сообщает вызывающему о завершении.
		/// </summary>
		/// <param name="sync">Синхронная ли загрузка (передается самим <paramref name="load"/> источнику данных).</param>
		/// <param name="load">Запрос к источнику данных.</param>
		/// <param name="processData">Разбор полученных данных.</param>
		/// <param name="asyncCallback">Обработчик по завершении.</param>
		/// <param name="asyncState">Состояние, передаваемое обработчику.</param>
		protected void LoadAsync(bool sync, Action<DataSetCallback> load, DataSetCallback processData,
			EventHandler<AsyncLoadEventArgs> asyncCallback = null, object asyncState = null)
		{
			log.DebugFormat("LoadAsync. sync={0}, Supplier hash={1}", sync, GetHashCode());
			load((result, exception, options) =>
			{
				processData(result, exception, options);
				CallAsync(asyncCallback, asyncState, exception, true);
			});
		}
	}
}
