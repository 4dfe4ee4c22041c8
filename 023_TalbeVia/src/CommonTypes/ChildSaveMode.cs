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
        /// Вместе с объектом обрабатываются его дочерние списки (кроме исключённых)
        /// </summary>
        Recursive,
        /// <summary>
        /// Частично: только изменения
        /// </summary>
        Partial = ChangesOnly
    }
}
