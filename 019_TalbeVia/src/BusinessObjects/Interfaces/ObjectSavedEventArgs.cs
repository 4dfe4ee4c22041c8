namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Представляет аргумент события объекта, что объект был сохранён
    /// </summary>
    /// <remarks>
    /// Документировано
    /// </remarks>
    public class ObjectSavedEventArgs : IdentifiableEventArgs
	{
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="source">Источник события</param>
        public ObjectSavedEventArgs(IMultiKeyObject source)
            : base(source)
        { }

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="source">Источник события</param>
		public ObjectSavedEventArgs(IIdentifiable source)
            : base(source)
		{ }

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="sourceID">Глобальный идентификатор объекта - источника события</param>
		public ObjectSavedEventArgs(CommonTypes.CompoundKey sourceID)
            : base(sourceID)
		{ }
	}
}
