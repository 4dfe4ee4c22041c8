using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer.PerfCounters
{
    /// <summary>
    /// Sends call events to the performance monitor's external-method counters; ServerMethodLogger
    /// is the same shape for server methods.
    /// </summary>
    public sealed class ExternalMethodLogger : ICallLogger
    {
        readonly IPerformanceMonitor _monitor;

        public ExternalMethodLogger(IPerformanceMonitor monitor)
        {
            _monitor = monitor;
        }

        #region Реализация ICallLogger

        /// <summary>
        /// Регистрирует вход в данный метод.
        /// </summary>
        public void EnterMethod()
        {
            _monitor.EnterExternalMethod();
        }

        /// <summary>
        /// Регистрирует выход из метода.
        /// </summary>
        /// <param name="ticks">Таймшильды (более грубо — разность моментов входа и выхода).</param>
        public void LeaveMethod(long ticks)
        {
            _monitor.LeaveExternalMethod(ticks);
        }

        /// <summary>
        /// Регитрирует исключение, возбужденное при выполнении метода.
        /// </summary>
        public void MethodError()
        {
            _monitor.ExternalMethodError();
        }

        #endregion
    }
}
