namespace TalbeVia.BusinessObjects.Instructions
{
    /// <summary>
    /// Виды стопок старого построителя дерева поручений (LegacyTreeListDataSourceCreator): столбец SheafType
    /// таблицы SHEAFS, атрибут SheafTypeID поручения и тип строки дерева. Отчеты - SheafTypes.ReportSheafType,
    /// стопка - MailSheafType.Sheaf.
    /// </summary>
    public enum SheafType
    {
        // Код не задаёт значений этим видам: новые, после известных типов связки (SheafTypes до 15).
        ConsequentialSheaf = 16,
        Sheaves = 17,
        Redirect = 18,
        Redirects = 19,
        RedirectWithConsecutiveSheaf = 20,
        RedirectsReport = 21,
        ReportsRedirects = 22,
        Regular = 23,
    }
}
