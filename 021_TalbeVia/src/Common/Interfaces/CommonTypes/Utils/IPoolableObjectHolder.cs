using System;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
	/// <summary>
	/// Объект, взятый из пула; Dispose возвращает его в пул
	/// </summary>
	public interface IPoolableObjectHolder<T> : IDisposable
		where T : class
	{
		T Object { get; }
	}
}
