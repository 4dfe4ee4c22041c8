namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Представляет аргумент события объекта, что объект был удален
    /// </summary>
    /// <remarks>
    /// Документировано
    /// </remarks>
    public class ObjectDeletedEventArgs : IdentifiableEventArgs
	{
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="source">Источник события</param>
        public ObjectDeletedEventArgs(IMultiKeyObject source)
            : base(source)
        { }

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="source">Источник события</param>
		public ObjectDeletedEventArgs(IIdentifiable source)
            : base(source)
		{ }

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="sourceID">Глобальный идентификатор объекта - источника события</param>
		public ObjectDeletedEventArgs(CommonTypes.CompoundKey sourceID)
            : base(sourceID)
		{ }
	}
}
