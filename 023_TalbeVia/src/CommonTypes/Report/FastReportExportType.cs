namespace TalbeVia.CommonTypes.Report
{
    /// <summary>
    /// Export target of a FastReport report; members are numbered from 0 in the order listed.
    /// </summary>
    public enum FastReportExportType
    {
        /// <summary>
        /// None. Отчет в кэше и не существует.
        /// </summary>
        None,

        /// <summary>
        /// Отчет в Word2000
        /// </summary>
        Word,

        /// <summary>
        /// Отчет в Word2007
        /// </summary>
        Word2007,

        /// <summary>
        /// Отчет в Excel
        /// </summary>
        Excel,

        /// <summary>
        /// Предпросмотр
        /// </summary>
        Preview
    }
}
