/*
 * Computes working-day end dates and counts. Saturday and Sunday are days off unless a supplied
 * ExclusiveDay marks them as working, and any date marked as a holiday is a day off. Exclusive
 * days are looked up by calendar date only, so their time of day is ignored.
 */
using System;
using System.Collections.Generic;

namespace TalbeVia.Client.Core.Utils
{
    public class CalendarHelper
    {
        private readonly Dictionary<DateTime, ExclusiveDay> _dateToExclusiveDayMap = new Dictionary<DateTime, ExclusiveDay>();

        public CalendarHelper()
        {
        }

        /// <summary>
        /// A null sequence leaves the map empty, so only ordinary weekends count as days off.
        /// </summary>
        public CalendarHelper(IEnumerable<ExclusiveDay> exclusiveDays)
        {
            if (exclusiveDays == null)
                return;

            // Dictionary.Add throws ArgumentException when two exclusive days fall on the same
            // date.
            foreach (ExclusiveDay exclusiveDay in exclusiveDays)
                _dateToExclusiveDayMap.Add(exclusiveDay.DateTime.Date, exclusiveDay);
        }

        /// <summary>
        /// Advances one working day per step. Friday with duration 1 gives the following Monday,
        /// and a duration of zero or less returns startDate unchanged.
        /// </summary>
        private DateTime CalculateWeekdaysEndDate(DateTime startDate, int duration)
        {
            DateTime endDate = startDate;
            for (int i = 0; i < duration; i++)
            {
                endDate = GetNextWeekday(endDate);
            }
            return endDate;
        }

        public DateTime GetEndDate(DateTime startDate, int duration, bool weekdaysOnly)
        {
            if (weekdaysOnly)
                return CalculateWeekdaysEndDate(startDate, duration);
            // Without weekdaysOnly the duration is plain calendar days, and the time of day is
            // kept.
            return startDate.AddDays(duration);
        }

        public int GetDaysCount(DateTime startDate, DateTime endDate, bool weekdaysOnly)
        {
            startDate = startDate.Date;
            endDate = endDate.Date;
            if (!weekdaysOnly)
                return (endDate - startDate).Days;

            int result = 0;
            // Counts working days after startDate up to and including endDate; Friday to Monday
            // with no exclusive days gives 1. The result is 0 when endDate is not after startDate,
            // whereas the calendar branch can go negative.
            for(DateTime iter = startDate.AddDays(1); iter <= endDate; iter = iter.AddDays(1))
            {
                if (!IsWeekendOrHoliday(iter))
                    result++;
            }

            return result;
        }

        public bool IsWeekendOrHoliday(DateTime dateTime)
        {
            return (IsWeekend(dateTime) && !IsWorkingWeekend(dateTime)) || IsHoliday(dateTime);
        }

        public bool IsHoliday(DateTime dateTime)
        {
            DateTime date = dateTime.Date;
            return _dateToExclusiveDayMap.ContainsKey(date) && _dateToExclusiveDayMap[date].Type == ExclusiveDayType.Holiday;
        }

        public bool IsWeekend(DateTime dateTime)
        {
            return dateTime.DayOfWeek == DayOfWeek.Saturday || dateTime.DayOfWeek == DayOfWeek.Sunday;
        }

        public bool IsWorkingWeekend(DateTime dateTime)
        {
            DateTime date = dateTime.Date;
            return _dateToExclusiveDayMap.ContainsKey(date) && _dateToExclusiveDayMap[date].Type == ExclusiveDayType.Weekday;
        }

        public DateTime GetNextWeekday(DateTime dateTime)
        {
            // Always moves at least one day forward, then skips any days off.
            DateTime result = dateTime.AddDays(1);
            while (IsWeekendOrHoliday(result))
                result = result.AddDays(1);
            return result;
        }
    }

    public class ExclusiveDay
    {
        public ExclusiveDay(DateTime dateTime, ExclusiveDayType type)
        {
            DateTime = dateTime;
            Type = type;
        }

        public DateTime DateTime { get; set; }

        public ExclusiveDayType Type { get; set; }
    }
}
