/*
 * Passes ICallLogger's enter, leave and error notifications to the matching data-manager counters
 * of an IPerformanceMonitor. The elapsed ticks from LeaveMethod are forwarded unchanged.
 */
using TalbeVia.Server.DataLayer.Interfaces;


namespace TalbeVia.Server.DataLayer.PerfCounters
{
    /// <summary>
    /// Logs to performance monitor.
    /// </summary>
    public sealed class DataMethodLogger : ICallLogger
    {
        readonly IPerformanceMonitor _monitor;


        public DataMethodLogger(IPerformanceMonitor monitor)
        {
            _monitor = monitor;
        }


        public void EnterMethod()
        {
            _monitor.EnterDataManagerMethod();
        }


        public void LeaveMethod(long ticks)
        {
            _monitor.LeaveDataManagerMethod(ticks);
        }


        public void MethodError()
        {
            _monitor.DataManagerMethodError();
        }
    }
}
