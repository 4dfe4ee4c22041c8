namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Тип класса
    /// </summary>
    public enum ControlClassType
    {
        /// <summary>
        /// Поле ввода
        /// </summary>
        TLDLblEdit,

        /// <summary>
        /// Поле даты
        /// </summary>
        TLDLblEditDate,

        /// <summary>
        /// Выпадающий список
        /// </summary>
        TLDLblComboBox,

        /// <summary>
        /// Поле ввода с кнопкой
        /// </summary>
        TLDLblEditBtn,

        /// <summary>
        /// Поле даты-время
        /// </summary>
        TLDLblDateTimeEdit,
    }
}
