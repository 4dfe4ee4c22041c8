using System;

namespace TalbeVia.BusinessObjects.Interfaces.Data
{
	/// <summary>
	/// Представляет аргумрент события объекта, имеющего GUID
	/// </summary>
    /// <remarks>
    /// Документировано
    /// </remarks>
    [Serializable]
	public class AsyncEventArgs : IdentifiableEventArgs
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="source">Источник события</param>
		public AsyncEventArgs(IAsyncResultEx source)
			: base((IIdentifiable)source)
		{
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="sourceID">Глобальный идентификатор объекта - источника события</param>
		public AsyncEventArgs(long sourceID)
			: base((CommonTypes.CompoundKey)sourceID)
		{
		}

        /// <summary>
        /// Источник события.
        /// </summary>
        /// <remarks>
		/// Документировано.
        /// </remarks>
		public IAsyncResultEx AsyncResult
		{
            // Null when the event was built from a bare ID or the source is not an IAsyncResultEx.
            get { return this.Source as IAsyncResultEx; }
		}
	}
}
