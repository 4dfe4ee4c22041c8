namespace TalbeVia.BusinessObjects.Base {
    /// <summary>
    /// Тип операции сохранения бизнес-объекта
    /// </summary>
    public enum SaveOperationType {
        /// <summary>
        /// Неопределенный тип операции
        /// </summary>
        Undefined,
        /// <summary>
        /// Создание нового объекта
        /// </summary>
        Create,
        /// <summary>
        /// Изменение существующего объекта
        /// </summary>
        Update,
        /// <summary>
        /// Удаление существующего объекта
        /// </summary>
        Delete,
        /// <summary>
        /// Нет необходимости в каких-либо действиях
        /// </summary>
        Unchanged,

        /// <summary>
        /// Объект-роль не изменился, но необходимо сделать пересчет флагов состояния
        /// </summary>
        RootUnchanged,

        /// <summary>
        /// Регистрация (перерегистрация) документа.
        /// </summary>
        Register
    }
}
