namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Список типов отображаемого контента
    /// Значения как бы устанавливаются в бд
    /// Не указанные значения не допустимы
    /// </summary>
    public enum ContentType
    {
        /// <summary>
        /// Контент неопределен
        /// </summary>
        None = 0,
        /// <summary>
        /// Обычные документы
        /// </summary>
        Documents = 1,
        /// <summary>
        /// Поручения
        /// </summary>
        Instruction = 2,
        /// <summary>
        /// Папки
        /// </summary>
        Folders = 3
    }
}
