namespace TalbeVia.Repository
{
    using System;

    /// <summary>
    /// Тип данных атрибута репозитория. Основные значения - те, что знает DataTypesConverter;
    /// остальные имена - синонимы, под которыми те же типы читаются в разных частях системы.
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

        // не определённый тип: выводится из описания атрибута
        Default = Unknown,
        NotDefined = Unknown,
        Null = Unknown,
        None = Unknown,

        INT = Integer,
        Int32 = Integer,
        Int64 = Integer,
        STR = String,
        Enum = ENUM,
        enumType = ENUM,
        Blob = BLOB,
        Binary = BINARY,
        Guid = GUID,
        UID = GUID,
        Uid = GUID,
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
        Asc = Ascending,
        Desc = Descending,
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
        StartsTheLine,
        NotIsNull = IsNotNull,
    }

    /// <summary>
    /// Способ объединения подограничений группы.
    /// </summary>
    public enum ConstraintGroups
    {
        And = 0,
        Or,
        AND = And,
        OR = Or,
    }

    /// <summary>
    /// Режим предварительной загрузки дочернего списка.
    /// </summary>
    public enum PreloadMode
    {
        None = 0,
        Prior,
        DoNotUse,
    }

    /// <summary>
    /// Информация об использовании сущности или метода.
    /// </summary>
    public enum MemberUsage
    {
        Default = 0,
        NotDefined,
    }

    /// <summary>
    /// Категория объекта системы.
    /// </summary>
    public enum ObjectCategory
    {
        Catalog = 0,
    }

    /// <summary>
    /// Для чего сгенерирован репозиторий.
    /// </summary>
    public enum GenerationRepositoryEnum
    {
        Unknown = 0,
        GenerationClient,
    }
}
