namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Список значений типов фильтрации
    /// Значения как бы устанавливаются в бд
    /// Не указанные значения не допустимы
    /// </summary>
    public enum DateFilterType
    {
        /// <summary>
        /// без ограничения по дате
        /// </summary>
        WithoutLimit = 0,
        /// <summary>
        /// за последние 7 дней
        /// </summary>
        Last7Days = 1,
        /// <summary>
        /// за последние 30 дней
        /// </summary>
        Last30Days = 2,
        /// <summary>
        /// за последние 90 дней
        /// </summary>
        Last90Days = 3,
        /// <summary>
        /// за последние 365 дней
        /// </summary>
        Last365Days = 4,
        /// <summary>
        /// текущая неделя
        /// </summary>
        CurrentWeek = 5,
        /// <summary>
        /// текущий месяц
        /// </summary>
        CurrentMonth = 6,
        /// <summary>
        /// текущий квартал
        /// </summary>
        CurrentQuarter = 7,
        /// <summary>
        /// текущий год
        /// </summary>
        CurrentYear = 8,
        /// <summary>
        /// За последние N дней
        /// </summary>
        CustomDaysCount = 9,
        /// <summary>
        /// От интервала с начала дня и до конца дня
        /// </summary>
        CustomDaysPeriod = 10,
        /// <summary>
        /// От интервала года с 1-го января до 31-го декабря
        /// </summary>
        CustomYearsPeriod = 11
    }
}
