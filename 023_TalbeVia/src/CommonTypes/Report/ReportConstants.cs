namespace TalbeVia.CommonTypes.Report
{
    /// <summary>
    /// Names of report configuration sections and of the report parameters that carry export
    /// settings.
    /// </summary>
    public static class ReportConstants
    {
        public const string ParamsSection = "ReportParams";

        public const string ParamsWindowSectionName = "ParamsWindow";

        public const string SettingsSectionName = "Settings";

        /// <summary>
        /// Параметр отчета, несущий тип выгрузки в FastReport.
        /// 1 - Word 2000\2003, 2 - Word 2007, 3 - Excel
        /// </summary>
        public const string ReportTypeParamName = "FRExportType";

        /// <summary>
        /// Признак, указывающий Fast Report на необходимость выгружать отчет с сохранением форматирования.
        /// Off - 1, On - 0
        /// </summary>
        public const string WysiwigParamName = "WYSIWYG";

        /// <summary>
        /// Признак, указывающий на необходимость авторазмещения ячеек в таблицах по размеру текста записи.
        /// Off - 0, On - 1
        /// </summary>
        public const string AutoSizeParamName = "AutoSize";
    }
}
