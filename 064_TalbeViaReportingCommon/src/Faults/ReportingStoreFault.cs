using System;

namespace TalbeVia.Reporting.Common.Faults
{
    /// <summary>
    /// Ошибка сервера при работе с хранилищем шаблонов.
    /// </summary>
    [Serializable]
    public class ReportingStoreFault : ReportingFault
    {
    }
}
