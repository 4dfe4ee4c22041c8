using System;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.Faults
{
    /// <summary>
    /// Содержит информацию об ошибке при выполнении операций с отчетами
    /// </summary>
    [Serializable]
    public sealed class ReportFault
    {

        /// <summary>
        /// Каталог шаблонов не найден
        /// </summary>
        public const string TemplateDirNotFound = "TemplateDirNotFound";

        /// <summary>
        /// Файл шаблона не найден
        /// </summary>
        public const string TemplateFileNotFound = "TemplateFileNotFound";

        /// <summary>
        /// Ошибка при получении параметров отчета
        /// </summary>
        public const string GetReportParamsError = "GetReportParamsError";

        /// <summary>
        /// Ошибка при выполнении отчета
        /// </summary>
        public const string CreateReport = "CreateReport";

        /// <summary>
        /// The codes above are not used here, and nothing from the exception is copied.
        /// </summary>
        public ReportFault(ReportException e)
        {

        }
    }
}
