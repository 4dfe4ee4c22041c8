namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Режимы сохранения дочерних объектов
    /// </summary>
    public enum ChildSaveMode
    {
        /// <summary>
        /// Только изменения
        /// </summary>
        ChangesOnly,
        /// <summary>
        /// Полность
        /// </summary>
        Full,
        /// <summary>
        /// Частично: только изменения
        /// </summary>
        Partial = ChangesOnly
    }
}
