/*
 * Runs the data manager's change-log shrink on a periodic timer. Start reads the period from
 * application settings, creates a task instance holding the data manager, and passes its Execute
 * method to TimerUtils.StartPeriodicTask as the periodic callback.
 */
using System;
using System.Reflection;
using log4net;
using TalbeVia.Server.Constants;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Server.DataLayer;

namespace TalbeVia.Server.Processing.Tasks
{
    /// <summary>
    /// Периодически обрезает журнал изменений.
    /// По умолчанию период 1 час, overlap 1 час.
    /// Период указывается в HH:mm:ss
    /// </summary>
    public class ShrinkChangeLogTask
    {
        private const string ServiceName = "ShrinkChangeLog";
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly TimeSpan DefaultPeriod = TimeSpan.FromHours(1);

        private static readonly TimeSpan MinimalPeriod = TimeSpan.FromHours(1);

        private static readonly TimeSpan DefaultOverlap = TimeSpan.FromHours(1);

        private IDataManagerEx _dataManager;
        private IDataManagerEx DataManager
        {
            get
            {
                return _dataManager;
            }
        }

        /// <summary>
        /// Запуск периодического задания
        /// </summary>
        public static IPeriodicTimerTask Start(IDataManagerEx dataManager)
        {
            TimeSpan period = AppSettingsHelper.GetAppSettingsTimeSpan("ShrinkChangeLogPeriod", DefaultPeriod);
            // A zero or negative setting disables the task, so no timer is created and the caller
            // gets null.
            if ( period <= TimeSpan.Zero )
            {
                return null;
            }
            // The minimum equals the one-hour default, so any positive period below an hour, such
            // as 00:15:00, is raised to 01:00:00.
            if ( period  < MinimalPeriod )
            {
                period = MinimalPeriod;
            }

            log.InfoFormat( "Период задания: {0} с", period);

            ShrinkChangeLogTask task = new ShrinkChangeLogTask(dataManager);
            IPeriodicTimerTask timerTask = TimerUtils.StartPeriodicTask(period, task.Execute);

            return timerTask;
        }

        public ShrinkChangeLogTask(IDataManagerEx dataManager)
        {
            _dataManager = dataManager;
        }

        /// <summary>
        /// Each run only delegates to ShrinkChangeLog, and no state is kept between runs.
        /// </summary>
        public void Execute()
        {
            _dataManager.ShrinkChangeLog();
        }
    }
}
