namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Тип данных
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Целочисленный
        /// </summary>
        Integer = 1,

        /// <summary>
        /// Строковый
        /// </summary>
        String = 2,

        /// <summary>
        /// Дата
        /// </summary>
        Date = 3,

        /// <summary>
        /// Время
        /// </summary>
        Time = 4,

        /// <summary>
        /// Многострочный текст
        /// </summary>
        MultiLineString = 5,

        /// <summary>
        /// Справочник
        /// </summary>
        Dictionary = 6,

        /// <summary>
        /// Числовой
        /// </summary>
        Float = 7,

        /// <summary>
        /// Дата-время
        /// </summary>
        DateTime = 8,

        /// <summary>
        /// Привязка, значение берётся текстом (TLDLblEditBtn); value not given by any source; next free value.
        /// </summary>
        Binding = 9,
    }
}
