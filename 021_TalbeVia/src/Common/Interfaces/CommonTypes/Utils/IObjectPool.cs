using System;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
	/// <summary>
	/// Пул объектов: Get выдаёт свободный объект (создавая новый или ожидая возврата), Return возвращает его в пул
	/// </summary>
	public interface IObjectPool<T> : IDisposable
		where T : class
	{
		T Get();

		void Return(T obj);
	}
}
