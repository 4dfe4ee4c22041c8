using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer.PerfCounters
{
    /// <summary>
    /// Sends call events to the performance monitor's server-method counters; mirrors
    /// ExternalMethodLogger for server methods.
    /// </summary>
    public sealed class ServerMethodLogger : ICallLogger
    {
        readonly IPerformanceMonitor _monitor;

        public ServerMethodLogger(IPerformanceMonitor monitor)
        {
            _monitor = monitor;
        }

        #region Реализация ICallLogger

        /// <summary>
        /// Регистрирует вход в данный метод.
        /// </summary>
        public void EnterMethod()
        {
            _monitor.EnterServerMethod();
        }

        /// <summary>
        /// Регистрирует выход из метода.
        /// </summary>
        /// <param name="ticks">Таймшильды (более грубо — разность моментов входа и выхода).</param>
        public void LeaveMethod(long ticks)
        {
            _monitor.LeaveServerMethod(ticks);
        }

        /// <summary>
        /// Регитрирует исключение, возбужденное при выполнении метода.
        /// </summary>
        public void MethodError()
        {
            _monitor.ServerMethodError();
        }

        #endregion
    }
}
