using System;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
	/// <summary>
	/// Объект пула, который может быть занят асинхронной операцией
	/// </summary>
	public interface IPoolableAsyncObject
	{
		/// <summary>
		/// true - объект занят; onFree будет вызван с объектом, когда операция завершится
		/// </summary>
		bool IsBusy(Action<object> onFree);
	}
}
