namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// None is first and so is the value of an uninitialised state; it is kept apart from NotFound,
    /// which means a search found no scanner.
    /// </summary>
    public enum ScanerState
    {
        /// <summary>
        /// Состояние сканера не определено
        /// </summary>
        None,

        /// <summary>
        /// Готов к работе
        /// </summary>
        Ready,

        /// <summary>
        /// Не готов к работе
        /// </summary>
        NotReady,

        /// <summary>
        /// Не найден
        /// </summary>
        NotFound
    }
}
