using System;

namespace TalbeVia.CommonTypes.Utils
{
    /// <summary>
    /// Правила сравнения значений и признания значения пустым (CommonUtils.CompareByValue, IsNullValue).
    /// Синонимы равны одному и тому же флагу.
    /// </summary>
    [Flags]
    public enum ValueCompareOptions
    {
        /// <summary> DBNull считается null </summary>
        ConvertDbNull = 0x1,
        /// <summary> Пустая строка считается null </summary>
        EmptyStringIsNull = 0x2,
        /// <summary> Строка из пробелов считается null </summary>
        TreatWhitespaceAsNull = 0x4,
        /// <summary> Пустая таблица считается null </summary>
        EmptyTableIsNull = 0x8,
        /// <summary> Пустая коллекция считается null </summary>
        EmptyCollectionIsNull = 0x10,
        NullOrVoid = EmptyTableIsNull | EmptyCollectionIsNull,
        /// <summary> Нулевое число считается null </summary>
        IgnoreZero = 0x20,
        /// <summary> DateTime.MinValue считается null </summary>
        IgnoreMinDate = 0x40,
        /// <summary> Строки сравниваются без учёта регистра </summary>
        StringCaseInvariant = 0x80,
        /// <summary> Даты сравниваются с точностью до миллисекунд </summary>
        PreciseMs = 0x100,
        /// <summary> Неравные по Equals значения сравниваются поэлементно </summary>
        DeepCompare = 0x200,
        IgnoreDatetimeKind = 0x400,
        CompareStringsAsValues = 0x800,
        CompareAsFValues = 0x1000,
        CompareTimeSpansGreaterAsNull = 0x2000,
        NonEmptyString = 0x4000,
        SuppressNormalization = 0x8000,
        ExcludeFuzzySearch = 0x10000,
        SqlDefault = ConvertDbNull | StringCaseInvariant
    }
}
