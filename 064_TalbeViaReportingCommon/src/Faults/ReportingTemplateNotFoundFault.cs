using System;

namespace TalbeVia.Reporting.Common.Faults
{
    /// <summary>
    /// Ошибка, сгененрированная в случае возможной ренегации прав анонимного доступа
    /// к каталогу sysvol на контроллере домена при загрузке шаблонов печати.
    /// </summary>
    [Serializable]
    public class ReportingTemplateNotFoundFault : ReportingFault
    {
    }
}
