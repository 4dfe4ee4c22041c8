namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Дополнительные режимы автоматического поиска в ComboBox фильтра.
    /// </summary>
    public enum FilterAutoSearchMode
    {
        /// <summary>
        /// -1 is a separate marker from None, so 0 means an explicitly disabled search and not an
        /// unset one.
        /// </summary>
        Default = -1,
        None = 0,

        /// <summary>
        /// Поиск по началу строки.
        /// </summary>
        StartWith = 1,

        /// <summary>
        /// Поиск по вхождению подстроки.
        /// </summary>
        Contains = 2,

        /// <summary>
        /// Автопоиск включён (TLDLblEditBtn); value not given by any source; next free value.
        /// </summary>
        On = 3,
    }
}
