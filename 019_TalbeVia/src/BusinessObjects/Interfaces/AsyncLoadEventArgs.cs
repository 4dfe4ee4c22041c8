using System;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Аргумент событий ILoadable.
	/// Глава 5.1.1.3
	/// </summary>
	/// <remarks>
	/// Документировано
	/// </remarks>
	public class AsyncLoadEventArgs : EventArgs
	{
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="isOwner">Флаг "загрузил ли объект данные сам"</param>
        /// <param name="state">Объект состояния</param>
        /// <param name="e">Ошибка</param>
		public AsyncLoadEventArgs(bool isOwner, object state, Exception e)
		{
			// Success is derived from Error, so passing a null exception is what marks the load as
			// successful.
			IsOwner = isOwner;
			State = state;
			Error = e;
		}

        /// <summary>
        /// Флаг "загрузил ли объект данные сам"
        /// </summary>
        /// <remarks>
        /// Документировано
        /// </remarks>
	    public bool IsOwner { get; private set; }

        /// <summary>
        /// Объект состояния
        /// </summary>
        /// <remarks>
        /// Документировано
        /// </remarks>
        public object State { get; private set; }

        /// <summary>
        /// Флаг "завершено ли без ошибки"
        /// </summary>
        /// <remarks>
        /// Документировано
        /// </remarks>
		public bool Success { get { return this.Error == null; } }

        /// <summary>
        /// Ошибка
        /// </summary>
        /// <remarks>
        /// Документировано
        /// </remarks>
		public Exception Error { get; private set; }
	}
}
