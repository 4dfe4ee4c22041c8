/*
 * Interval kinds; Default is -1, so WeekdaysOnly is 0 and CalendarDates 1.
 */
namespace TalbeVia.Client.Core.Utils
{
    public enum ExecIntervalType
    {
        /// <summary>
        /// An uninitialized field of this type holds WeekdaysOnly, not Default.
        /// </summary>
        Default = -1,
        WeekdaysOnly,
        CalendarDates
    }
}
