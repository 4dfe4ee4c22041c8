namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Options for parsing and holded information.
    /// </summary>
    public enum ParseDataOptions
    {
        /// <summary>
        /// Default behavior. Either atributes and target list changes are accepted.
        /// New items are inserted at the end of the target list. 
        /// </summary>
        Default = 0,

        /// <summary>
        /// In merge mode only members that are found in source message are accepted,
        /// target list is not changed at all except modification of existing objects.
        /// </summary>
        Merge = 1,

        /// <summary>
        /// In replace mode the target list is reset, all object will be reloaded.
        /// Use with common sense, as there are no need to wipe a full list if you
        /// are going to request only one object.
        /// Old object references pointing to the target list are invalid.
        /// </summary>
        Replace = 2,

        /// <summary>
        /// Import mode same as default mode, but new objects are not inserted at the
        /// end of the list, instead they are spread over the list, keeping their 
        /// positions according to received data.
        /// </summary>
        Import = 3,

        /// <summary>
        /// Ignore mode. Message is not parsed at all.
        /// </summary>
        Ignore = 4,

        /// <summary>
        /// In fast replace mode old object references pointing to the target list are valid.
        /// Only attributes of the known objects are reloaded. Previous custom filter settings
        /// are lost.
        /// </summary>
        FastReplace = 5,

        /// <summary>
        /// Полное слияние: дочерние таблицы заменяются полученными.
        /// </summary>
        FullMerge = 6,

        /// <summary>
        /// Часть данных, полученная при разбиении результата запроса.
        /// </summary>
        Chunk = 7,

        /// <summary>
        /// Данные не разбираются.
        /// </summary>
        NoParse = 8,



        /// <summary>
        /// Действие не задано: выбирается по виду данных.
        /// </summary>
        Undefined = 9,

        /// <summary>
        /// Данные для чтения и изменения.
        /// </summary>
        ReadWrite = 10,

        /// <summary>
        /// Данные только для чтения.
        /// </summary>
        ReadOnly = 11,

        /// <summary>
        /// Данные добавляются к имеющимся.
        /// </summary>
        Append = 12,

        /// <summary>
        /// Обновление имеющихся данных.
        /// </summary>
        Refresh = 13,

        /// <summary>
        /// При добавлении добавляются и зависимые связи.
        /// </summary>
        AddDependantRelationsOnAdd = 14,


        /// <summary>
        /// Разбираются атрибуты по умолчанию. Отдельный разряд: сочетается с Additional.
        /// </summary>
        Defaults = 0x10,

        /// <summary>
        /// Разбираются дополнительные атрибуты. Отдельный разряд: сочетается с Defaults.
        /// </summary>
        Additional = 0x20,

        /// <summary>
        /// Разбираются связи (связки) документа.
        /// </summary>
        Sheafs = 0x40,

        /// <summary>
        /// Разбираются списки объекта.
        /// </summary>
        Lists = 0x80,

        /// <summary>
        /// Полная замена данных списка.
        /// </summary>
        Total = 0x100,

        /// <summary>
        /// Принимаются данные во всех режимах загрузки.
        /// </summary>
        ReceiveAllModes = 0x200
    }
}
