using System;
using TalbeVia.BusinessObjects;


namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Интерфейс для формы установки настроек даты
    /// </summary>
    public interface IDateFilterSettingForm : IDisposable
    {
        /// <summary>
        /// Start and end dates and the day count go with the chosen period type.
        /// </summary>
        DateFilterType SelectedPeriod { get; set; }
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
        Int32 DaysCount { get; set; }
    }
}
