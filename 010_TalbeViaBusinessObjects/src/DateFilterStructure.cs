/*
 * Holds a date-range filter: an on/off flag, a period kind, start and end dates, and a day count.
 * It turns the filter into a repository constraint on an entity's date attribute. Relative periods
 * are turned into dates counted from today by TranslatePeriodToDates. This runs when the filter is
 * constructed, when settings are loaded and again on each TranslateToConstraint call, so a stored
 * "last 30 days" follows the current date. SaveSettings and GetSettings keep the state in the user
 * configuration under a node name. Any state that cannot produce bounds disables the filter and
 * makes TranslateToConstraint return null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using log4net;

using TalbeVia.Repository;
using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects
{
    public class DateFilterStructure : IFilterStructure
    {
        private bool enabled;
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        private DateFilterType period;
        public DateFilterType Period
        {
            get { return period; }
            set { period = value; }
        }

        private DateTime startDate;
        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        private DateTime endDate;
        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }

        private int daysCount;
        public int DaysCount
        {
            get { return daysCount; }
            set { daysCount = value; }
        }


        /// <summary>
        /// The dates are computed right away, but the filter starts disabled, so
        /// TranslateToConstraint returns null until Enabled is set.
        /// </summary>
        public DateFilterStructure(DateFilterType period)
        {
            Period = period;
            TranslatePeriodToDates(Period);
            DaysCount = 0;
            Enabled = false;
        }

        /// <summary>
        /// Returns null, meaning no date restriction, in three cases: the filter is disabled, the
        /// period is WithoutLimit, or no date attribute exists. The last two also switch the filter
        /// off.
        /// </summary>
        public IConstraint TranslateToConstraint(IEntity entity)
        {
            if (!Enabled)
            {
                log.WarnFormat("TranslateToConstraint: Ограничение по дате отключено! Возвращаем пустой констрейнт!");
                return null;
            }
            if (Period == DateFilterType.WithoutLimit)
            {
                log.WarnFormat("TranslateToConstraint: Задан тип ограничения по дате \"Без ограничений\"! Возвращаем пустой констрейнт!");
                Enabled = false;
                return null;
            }
            // Relative periods are recomputed here. Kinds that TranslatePeriodToDates does not
            // handle, such as CustomDaysPeriod, keep the dates loaded by GetSettings.
            TranslatePeriodToDates(Period);
            // Both bounds open means there is nothing to filter on. This also catches a
            // translation that failed and was reset by ClearFilter, and a custom period whose
            // stored dates were both missing.
            if (startDate == DateTime.MinValue && endDate == DateTime.MaxValue)
            {
                log.ErrorFormat("TranslateToConstraint: Возникла ошибка при попытке построить констрейнт для фильтра типа \"Ограничение по дате\"!");
                Enabled = false;
                Period = DateFilterType.WithoutLimit;
                return null;
            }
            var constraint = BuildConstraint(entity, StartDate, EndDate);
            if (constraint == null)
            {
                Enabled = false;
            }

            return constraint;
        }

        /// <summary>
        /// Builds attribute &gt;= startDate AND attribute &lt;= endTime + 1 day. End dates are
        /// midnight values, so the extra day takes in the whole last day; e.g. 31 Mar gives the
        /// bound 1 Apr 00:00. An endTime of DateTime.MaxValue is an open end and adds no upper bound.
        /// </summary>
        public static IConstraint BuildConstraint(IEntity entity, DateTime startDate, DateTime endTime)
        {
            var dateAttribute = GetDateFilterAttribute(entity);
            if (dateAttribute == null)
            {
                log.ErrorFormat("TranslateToConstraint: Не могу построить констрейнт для ограничения по дате. Не найден атрибут {0} для сущности {1}!", "CreateDateTime", entity.Name);
                return null;
            }

            var groupConstraint = new GroupConstraint(ConstraintGroups.And);
            // The start bound is always added, even when it is DateTime.MinValue; only the upper
            // bound is optional.
            var startDateConstraint = new AttributeConstraint(ConstraintOperations.NotLess, dateAttribute, startDate, true, _dateFilterAsConstants);
            startDateConstraint.WriteDefaults = true;
            groupConstraint.AddSubConstraint(startDateConstraint);

            // MaxValue has no next day, so AddDays(1) would throw.
            if (endTime != DateTime.MaxValue)
            {
                var endDateConstraint = new AttributeConstraint(ConstraintOperations.NotGreat, dateAttribute, endTime.AddDays(1) /*закладываем последний день в период с запасом*/, true, _dateFilterAsConstants);
                endDateConstraint.WriteDefaults = true;
                groupConstraint.AddSubConstraint(endDateConstraint);
            }

            return groupConstraint;
        }

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Read once per process from the application settings, with true as the default, and
        /// passed to every date constraint.
        /// </summary>
        private static bool _dateFilterAsConstants = AppSettingsHelper.GetAppSettingsBool("DateFilterAsConstants", true);

        /// <summary>
        /// Описание маппинга сущности и атрибута для поиска.
        /// </summary>
        private static IDictionary<string, string> _dateAttributeMap = BuildAttributeMap();

        /// <summary>
        /// Entities that descend from DOCUMENT filter on RegistrationDate; every other entity falls
        /// back to CreateDateTime in GetDateFilterAttribute.
        /// </summary>
        private static IDictionary<string, string> BuildAttributeMap()
        {
            var map = new Dictionary<string, string>();
            map.Add("DOCUMENT", "RegistrationDate");
            return map;
        }

        /// <summary>
        /// Получает атрибут для построения констрейнта
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        internal static IAttribute GetDateFilterAttribute(IEntity entity)
        {
            foreach (var pair in _dateAttributeMap)
            {
                if (entity.IsSuccessorOf(pair.Key))
                {
                    return entity.GetAttribute(pair.Value);
                }
            }

            // BuildConstraint treats a null result as "no date attribute", logs it and returns no
            // constraint.
            return entity.GetAttribute("CreateDateTime");
        }

        /// <summary>
        /// A failure part-way through is only logged, so the values already written stay in the
        /// configuration.
        /// </summary>
        public void SaveSettings(string nodeName)
        {
            try
            {
                ConfigurationHelper.UserConfig.SetConfigurationBool(nodeName, "IsAppliedDateFilter", Enabled);
                ConfigurationHelper.UserConfig.SetConfigurationInt(nodeName, "DatePeriod", (int)Period);
                ConfigurationHelper.UserConfig.SetConfigurationString(nodeName, "StartDate", CommonUtils.DateToString(StartDate));
                ConfigurationHelper.UserConfig.SetConfigurationString(nodeName, "EndDate", CommonUtils.DateToString(EndDate));
                ConfigurationHelper.UserConfig.SetConfigurationInt(nodeName, "DaysCount", DaysCount);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при сохранении настроек параметров ограничения по дате: ", ex);
            }
        }
        /// <summary>
        /// With no stored values and needToApplyDateFilterByDefault true, this gives an enabled
        /// Last30Days filter. With false, it gives a disabled, open filter.
        /// </summary>
        public void GetSettings(string nodeName, bool needToApplyDateFilterByDefault)
        {
            try
            {
                var defaultPeriodType = needToApplyDateFilterByDefault ? DateFilterType.Last30Days : DateFilterType.WithoutLimit; 
                Enabled = ConfigurationHelper.UserConfig.GetConfigurationBool(nodeName, "IsAppliedDateFilter", needToApplyDateFilterByDefault);
                if (!Enabled)
                {
                    Period = DateFilterType.WithoutLimit;
                    StartDate = DateTime.MinValue;
                    EndDate = DateTime.MaxValue;
                    DaysCount = 0;
                    return;
                }

                Period = (DateFilterType)ConfigurationHelper.UserConfig.GetConfigurationInt(nodeName, "DatePeriod", (int)defaultPeriodType);
                // For any period except the three custom kinds, stored dates are ignored and
                // recomputed from today.
                if (Period != DateFilterType.CustomDaysCount && Period != DateFilterType.CustomDaysPeriod && Period != DateFilterType.CustomYearsPeriod)
                {
                    TranslatePeriodToDates(Period);
                    return;
                }

                string date = ConfigurationHelper.UserConfig.GetConfigurationString(nodeName, "StartDate", string.Empty);
                // A missing start or end falls back to the open bound. If both are missing,
                // TranslateToConstraint disables the filter.
                StartDate = !string.IsNullOrEmpty(date) ? CommonUtils.StringToDate(date) : DateTime.MinValue;
                date = ConfigurationHelper.UserConfig.GetConfigurationString(nodeName, "EndDate", string.Empty);
                EndDate = !string.IsNullOrEmpty(date) ? CommonUtils.StringToDate(date) : DateTime.MaxValue;
                DaysCount = ConfigurationHelper.UserConfig.GetConfigurationInt(nodeName, "DaysCount", 0);                
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при чтении настроек параметров ограничения по дате: ", ex);
            }
        }

        /// <summary>
        /// End dates are whole days at midnight, and BuildConstraint adds a day to include them.
        /// Period kinds with no case here leave StartDate and EndDate unchanged.
        /// </summary>
        private void TranslatePeriodToDates(DateFilterType type)
        {
            try
            {
                switch (type)
                {
                    case DateFilterType.WithoutLimit:
                        StartDate = DateTime.MinValue;
                        EndDate = DateTime.MaxValue;
                        break;
                    case DateFilterType.Last7Days:
                        // Today plus the six days before it gives seven days in all; for example,
                        // today on the 10th gives the range 4th to 10th.
                        StartDate = DateTime.Today.AddDays(-6);
                        EndDate = DateTime.Today;
                        break;
                    case DateFilterType.Last30Days:
                        StartDate = DateTime.Today.AddDays(-29);
                        EndDate = DateTime.Today;
                        break;
                    case DateFilterType.Last90Days:
                        StartDate = DateTime.Today.AddDays(-89);
                        EndDate = DateTime.Today;
                        break;
                    case DateFilterType.Last365Days:
                        StartDate = DateTime.Today.AddDays(-364);
                        EndDate = DateTime.Today;
                        break;
                    case DateFilterType.CurrentWeek:
                        // DayOfWeek counts Sunday as 0, and the week here runs Monday to Sunday.
                        // For a Wednesday (3), the start is today − 3 + 1, which is Monday, and
                        // the end is today + 4, which is Sunday. On a Sunday the range is today −
                        // 6 to today.
                        int dayOfWeek = (int)DateTime.Today.DayOfWeek;
                        StartDate = dayOfWeek != 0 ? DateTime.Today.AddDays(-dayOfWeek).AddDays(1) : DateTime.Today.AddDays(-6);
                        EndDate = dayOfWeek != 0 ? DateTime.Today.AddDays(7 - dayOfWeek) : DateTime.Today;
                        break;
                    case DateFilterType.CurrentMonth:
                        // For 15 February, the start is 15 − 15 + 1, which is the 1st. The end is
                        // 15 March minus 15 days, which is the last day of February. AddMonths
                        // clamps to the month end: from 31 January it gives 29 February 2024, and
                        // minus 29 days that is 31 January.
                        StartDate = DateTime.Today.AddDays(-DateTime.Today.Day + 1);
                        var end = DateTime.Today.AddMonths(1);
                        EndDate = end.AddDays(-end.Day);
                        break;
                    case DateFilterType.CurrentQuarter:
                        switch (DateTime.Today.Month)
                        {
                            case 1:
                            case 2:
                            case 3:
                                StartDate = new DateTime(DateTime.Today.Year, 1, 1);
                                // Each quarter ends the day before the next quarter starts. The
                                // fourth quarter uses 31 December directly, because its next
                                // quarter falls in the following year.
                                EndDate = new DateTime(DateTime.Today.Year, 4, 1).AddDays(-1);
                                break;
                            case 4:
                            case 5:
                            case 6:
                                StartDate = new DateTime(DateTime.Today.Year, 4, 1);
                                EndDate = new DateTime(DateTime.Today.Year, 7, 1).AddDays(-1);
                                break;
                            case 7:
                            case 8:
                            case 9:
                                StartDate = new DateTime(DateTime.Today.Year, 7, 1);
                                EndDate = new DateTime(DateTime.Today.Year, 10, 1).AddDays(-1);
                                break;
                            case 10:
                            case 11:
                            case 12:
                                StartDate = new DateTime(DateTime.Today.Year, 10, 1);
                                EndDate = new DateTime(DateTime.Today.Year, 12, 31);
                                break;
                        }
                        break;
                    case DateFilterType.CurrentYear:
                        StartDate = new DateTime(DateTime.Today.Year, 1, 1);
                        EndDate = new DateTime(DateTime.Today.Year, 12, 31);
                        break;
                    case DateFilterType.CustomDaysCount:
                        // DaysCount counts today, so a count of 10 gives today − 9 to today.
                        StartDate = DateTime.Today - new TimeSpan(DaysCount - 1, 0, 0, 0);
                        EndDate = DateTime.Today;
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error("Произошла ошибка при попытке применить ограничение по дате, проверьте корректность входных данных. Ошибка в трансляции: ", ex);
                // An exception here, for example a date that would fall before DateTime.MinValue,
                // leaves the filter cleared and disabled instead of half-set.
                ClearFilter();
            }
        }

        /// <summary>
        /// The result is an open, disabled filter; TranslateToConstraint returns null for it until
        /// it is enabled with a concrete period again.
        /// </summary>
        public void ClearFilter()
        {
            Period = DateFilterType.WithoutLimit;
            StartDate = DateTime.MinValue;
            EndDate = DateTime.MaxValue;
            DaysCount = 0;
            Enabled = false;
        }
    }
}
