/*
 * Builds a calendar helper from the CALENDARDATES rows of a vocabulary list, turning each flagged
 * row into an exclusive day that is either a holiday or a working day. Instance does not build
 * one; it returns the calendar held by the object manager.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using System.Data;
using Talbevia.Client.CommonTypes.ServerTypes.Exceptions;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Класс для работы с календарем
    /// </summary>
    public  class Calendar
    {
        /// <summary>
        /// vocabularyListEx must implement IObjectListContainer, or the cast throws.
        /// </summary>
        internal static  TalbeVia.Client.Core.Utils.CalendarHelper InitializeCalendarHelper(IVocabularyList vocabularyListEx)
        {
            IObjectList allExclusiveDaysOL=((IObjectListContainer)vocabularyListEx)["CALENDARDATES"];
            ((ILoadable)allExclusiveDaysOL).EnsureMode(GroupAttributes.OwnContent);
            var exclusiveDays=new List<Client.Core.Utils.ExclusiveDay>();
            DateTime d;
            Client.Core.Utils.ExclusiveDayType t;

            Client.Core.Utils.ExclusiveDay exclusiveDay;
            foreach (DataRow row in allExclusiveDaysOL._GetContent().Rows)
            {
                // Each row needs a non-null ExclusiveDate, since unboxing DBNull to DateTime
                // throws.
                d = (DateTime)row["ExclusiveDate"];
                var flag = row["DayFlag"].ToString();
                // A "V" flag gives a holiday and an "R" flag gives a working day. Any other flag,
                // empty included, skips the row, so a row flagged "X" adds no exclusive day.
                switch (flag)
                {
                    case "V":
                        t=Client.Core.Utils.ExclusiveDayType.Holiday;
                        break;
                    case "R":
                        t = Client.Core.Utils.ExclusiveDayType.Weekday;
                        break;
                    default:
                         continue;
                }
                exclusiveDay = new Client.Core.Utils.ExclusiveDay(d, t);
                exclusiveDays.Add(exclusiveDay);
            }
            return new TalbeVia.Client.Core.Utils.CalendarHelper(exclusiveDays);
        }


        /// <summary>
        /// Возвращает настроенный календарь, который будет использоваться.
        /// </summary>
        public static Client.Core.Utils.CalendarHelper Instance
        {
            get
            {
                return ObjectManager.Instance.Calendar;
            }
        }


    }
}
