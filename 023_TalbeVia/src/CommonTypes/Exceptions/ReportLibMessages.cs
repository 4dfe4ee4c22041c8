/*
 * Holds Russian user-facing errors for report creation: wrong template path, template not found,
 * unknown error, insufficient rights, and a run aborted by the user. Because they are const,
 * callers get compile-time copies.
 */
namespace TalbeVia.CommonTypes.Exceptions
{
    public class ReportLibMessages
    {
        public const string errIncorrectPathReportTemplateLib = "Ошибка формирования отчета: путь к шаблонам отчетов задан неверно";
        public const string errFindReportTemplateLib = "Ошибка формирования отчета: не найден шаблон отчета";
        public const string errUnknownCreateReportLib = "Ошибка формирования отчета: неизвестная ошибка";
        public const string errCreateReportCheckRightsLib = "Ошибка формирования отчета: недостаточно прав";
        public const string errCreateReportAbortedLib = "Ошибка формирования отчета: выполнение отчета было прервано пользователем";
    }
}
