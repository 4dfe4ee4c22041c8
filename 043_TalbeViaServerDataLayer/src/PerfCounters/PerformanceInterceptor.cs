/*
 * Unity call handler that reports each intercepted call to a shared logger that counts all calls.
 * When PerformanceCounters is set, it also reports to a per-method logger. Both receive entry,
 * elapsed stopwatch ticks and errors; for Task-returning methods, exit and error are reported from
 * a continuation when the task completes.
 */
using System.Diagnostics;
using TalbeVia.Server.DataLayer.Interfaces;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace TalbeVia.Server.DataLayer.PerfCounters
{
    public class PerformanceInterceptor : ICallHandler
    {
        private ICallLogger _monitor;

        public PerformanceInterceptor(ICallLogger monitor)
            {
            _monitor = monitor;
            }

        /// <summary>
        /// Counter manager for per-method counters; when set, each call of a method without
        /// PerfMethodAttribute (those are counted by their own policy) also feeds its method's counters.
        /// </summary>
        public IPerformanceMonitor PerformanceCounters { get; set; }

        public IMethodReturn Invoke(IMethodInvocation input, Microsoft.Practices.Unity.InterceptionExtension.GetNextHandlerDelegate getNext)
            {
            ICallLogger methodLogger = GetMethodLogger(input.MethodBase);
            _monitor.EnterMethod();
            // The per-method logger is null when PerformanceCounters is unset or the method
            // carries PerfMethodAttribute, so every use of it is guarded.
            if (null != methodLogger)
                methodLogger.EnterMethod();
            var sw = Stopwatch.StartNew();
            IMethodReturn result = getNext()(input, getNext );
            var task = result.ReturnValue as System.Threading.Tasks.Task;
            if ( null != task )
            {
                // One continuation updates both loggers, running synchronously on the thread that
                // completes the task. Faulted tasks count as errors; cancelled ones do not.
                task.ContinueWith( t => { LeaveTask( t, sw, _monitor ); if ( null != methodLogger ) LeaveTask( t, sw, methodLogger ); }, System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously );
            }
            else
            {
                sw.Stop();
                _monitor.LeaveMethod( sw.ElapsedTicks );
                if ( null != methodLogger )
                    methodLogger.LeaveMethod( sw.ElapsedTicks );
                if ( null != result.Exception )
                {
                    _monitor.MethodError();
                    if ( null != methodLogger )
                        methodLogger.MethodError();
                }
            }

            return result;
            }

        private void LeaveTask( System.Threading.Tasks.Task task, Stopwatch sw, ICallLogger logger )
        {
            sw.Stop();
            logger.LeaveMethod( sw.ElapsedTicks );
            if ( task.IsFaulted )
            {
                logger.MethodError();
            }
        }

        private ICallLogger GetMethodLogger( System.Reflection.MethodBase method )
        {
            if ( null == PerformanceCounters || method.IsDefined( typeof(PerfMethodAttribute), true ) )
                return null;
            // No name factory is passed here, unlike in MethodInstanceInterceptor, so the monitor
            // gets only the method name.
            return PerformanceCounters.GetMethodLogger( method.Name, null );
        }

        public int Order { get; set; }
    }
}
