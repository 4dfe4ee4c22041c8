using System;
using log4net;
using log4net.Appender;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Обслуживание журнала log4net
	/// </summary>
	public static class LogHelper
	{
		private static readonly TimeSpan FlushPeriod = TimeSpan.FromSeconds(10);

		/// <summary>
		/// Периодически сбрасывает буферизующие приложения журнала, чтобы записи не задерживались в
		/// памяти; Dispose задачи останавливает сброс.
		/// </summary>
		public static IPeriodicTimerTask CreateFlushLogTask()
		{
			return TimerUtils.StartPeriodicTask(FlushPeriod, FlushLog);
		}

		/// <summary>
		/// Сбрасывает буферизующие приложения журнала сейчас (например, перед выходом из процесса).
		/// </summary>
		public static void Flush()
		{
			FlushLog();
		}

		private static void FlushLog()
		{
			foreach (var appender in LogManager.GetRepository().GetAppenders())
			{
				var buffering = appender as BufferingAppenderSkeleton;
				if (buffering != null)
					buffering.Flush();
			}
		}
	}
}
