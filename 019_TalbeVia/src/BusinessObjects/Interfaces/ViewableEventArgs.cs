using System;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Представляет аргумрент события объекта, имеющего графическое отображение
	/// </summary>
    /// <remarks>
    /// Документировано
    /// </remarks>
    [Serializable]
	public class ViewableEventArgs : IdentifiableEventArgs
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="source">Источник события</param>
		public ViewableEventArgs(IViewable source)
			: base((IMultiKeyObject)source)
		{
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="sourceID">Глобальный идентификатор объекта - источника события</param>
		public ViewableEventArgs(long sourceID)
			: base((CommonTypes.CompoundKey)sourceID)
		{
		}

        /// <summary>
        /// Источник события.
        /// </summary>
        /// <remarks>
		/// Документировано.
        /// </remarks>
		public IViewable Viewable
		{
			get { return this.Source as IViewable; }
		}
	}
}
