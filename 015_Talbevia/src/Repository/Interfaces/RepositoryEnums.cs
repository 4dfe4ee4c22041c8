namespace TalbeVia.Repository
{
    using System;

    /// <summary>
    /// Тип данных атрибута репозитория.
    /// </summary>
    public enum DataTypes
    {
        Unknown = 0,
        Integer,
        String,
        Date,
        Time,
        DateTime,
        Text,
        Float,
        ByteArray,
        BINARY,
        LONGTEXT,
        BLOB,
        GUID,
        ENUM,
        Table,
        Double,
        Bool,
        Object,
        DataSet,
        Cursor,
        Unicode,
        Int,
        Long,
        ID,
        HiRef,
        Dat,
        Flt,
        Chr,
        Str32,
        Str2000,
        LocalizedString,
        OLEString,
        Numeric,
        Money,
        Lob,
        Image,
        Complex,
        // ссылка на объект (значение - GUID), XML-текст, метка времени (сервер заполняет сам), сущность
        Reference,
        Xml,
        TimeStamp,
        Entity,
        // массив байт, пароль, файл
        Array,
        Password,
        File,
        // строки и BLOB из таблицы по номеру, одна или несколько; даты "с" и "по" диапазона; GUID; цифрограмма
        StringTableNum,
        StringsTableNum,
        DateFrom,
        DateTo,
        GuidXL,
        BLOBTableNum,
        BLOBsTableNum,
        Cifrogram,
    }

    /// <summary>
    /// Параметры преобразования типов данных в типы .NET.
    /// </summary>
    [Flags]
    public enum DataTypesOptions
    {
        Default = 0,
        /// <summary>Integer отображается в decimal, а не в Int64.</summary>
        IntAsDecimal = 1,
        PreferNativeTypes = 2,
        BackwardsCompatible = 4,
        AllowSpecialDate = 8,
    }

    /// <summary>
    /// Роль стороны (клиент или сервер) при заполнении атрибута; имена совпадают с текстами
    /// AttributeRoleConstants.
    /// </summary>
    public enum AttributeRoleValue
    {
        Any = 0,
        Client,
        ClientUseOnly,
        Server,
        Unused,
        ServerCheck,
    }

    /// <summary>
    /// Порядок сортировки по атрибуту.
    /// </summary>
    public enum SortModes
    {
        None = 0,
        Ascending,
        Descending,
    }

    /// <summary>
    /// Операция сравнения атрибутного ограничения.
    /// </summary>
    public enum ConstraintOperations
    {
        Equal = 0,
        NotEqual,
        Less,
        NotLess,
        Great,
        NotGreat,
        Like,
        NotLike,
        IsNull,
        IsNotNull,
        In,
        InQuery,
        Contains,
        StartsWith,
        ContainsInSet,
        CONTAINS_LIKE,
        NOT_CONTAINS_LIKE,
        EG,
        EG_NOT,
        // сложное ограничение (группа условий), не сводится к одной операции
        Complex,
        // ключ не входит в список значений
        NotIn,
    }

    /// <summary>
    /// Способ объединения подограничений группы.
    /// </summary>
    public enum ConstraintGroups
    {
        And = 0,
        Or,
    }

    /// <summary>
    /// Режим предварительной загрузки дочернего списка.
    /// </summary>
    public enum PreloadMode
    {
        None = 0,
        Prior,
        DoNotUse,
        Preload,
        PreloadOrderBy,
        AlwaysLazy,
        FromIDs,
        Never,
        Not,
        Forbidden,
        Yes,
        ListEntries,
        ListEntryValues,
        ListEntryProperties,

        // режим не задан
        Default = None,
        // список не загружается
        Suppress = DoNotUse,
    }

    /// <summary>
    /// Информация об использовании сущности или метода.
    /// </summary>
    public enum MemberUsage
    {
        Default = 0,
        NotDefined,
        Full,
        Predefined,
        AllData,
    }

    /// <summary>
    /// Категория объекта системы.
    /// </summary>
    public enum ObjectCategory
    {
        Catalog = 0,
        Enumeration,
        Tree,
        Child,
        Reference,
        Files,
        Hierarchy,
        Lookup,
        // линейный и иерархический справочники (подбор элемента управления в дизайнере карточек)
        VOCABULARY_LINEAR,
        VOCABULARY_HIERARCHICAL,
        // категория не задана
        None = -1,
    }
}

namespace TalbeVia.CommonConstants.System
{
    /// <summary>
    /// Поколение репозитория: по нему выбирается способ построения запросов и загрузки модулей.
    /// </summary>
    public enum GenerationRepositoryEnum
    {
        Unknown = 0,
        oldgeneration,
        newgeneration,
        both,
        GenerationClient,
        ForView,
        ForLujkov,
        DBGeneration,
        MetaObjectGeneration,
    }
}
