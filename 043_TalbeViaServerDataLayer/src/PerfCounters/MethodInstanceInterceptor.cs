/*
 * Unity call handler that reports each intercepted call to a per-method logger from the
 * performance monitor: entry before the call, elapsed stopwatch ticks after it, and an error mark
 * on failure. For Task-returning methods the exit is reported from a continuation when the task
 * completes, so the timing covers the asynchronous work. The first method resolved is cached with
 * its logger.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Practices.Unity.InterceptionExtension;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer.PerfCounters
{
    public class MethodInstanceInterceptor : ICallHandler
    {
        private int _order;

        private IPerformanceMonitor _monitor;

        public MethodInstanceInterceptor(IPerformanceMonitor monitor)
            {
            _monitor = monitor;
            }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
            {
            var logger = GetMethodLogger( input );
            logger.EnterMethod();
            var sw = Stopwatch.StartNew();
            IMethodReturn result = getNext()(input, getNext);
            // Calls returning a Task are timed to task completion. A cancelled task is not counted
            // as an error, because only IsFaulted is checked.
            var task = result.ReturnValue as System.Threading.Tasks.Task;
            if ( null != task )
            {
                task.ContinueWith( t => LeaveTask( t, sw, logger), System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously );
            }
            else
            {
                sw.Stop();
                logger.LeaveMethod( sw.ElapsedTicks );
                if ( null != result.Exception )
                {
                    logger.MethodError();
                }
            }

            return result;
            }

        private ICallLogger GetMethodLogger( IMethodInvocation input )
        {
            MethodBase mb = input.MethodBase;
            if ( mb == _cachedMethod )
            {
                return _cachedlogger;
            }
            // The counter name is passed as a delegate, so the attribute lookup in GetCounterName
            // runs only if the monitor invokes it.
            ICallLogger logger = _monitor.GetMethodLogger( mb.Name, () => GetCounterName(mb) );
            // Only the first method seen is stored; calls to other methods fetch their logger from
            // the monitor every time. The lock keeps two threads from storing a mismatched method
            // and logger pair.
            if ( null == _cachedMethod )
            {
                lock ( this )
                {
                    if ( null == _cachedMethod )
                    {
                        _cachedlogger = logger;
                        _cachedMethod = mb;
                    }
                }
            }
            return logger;
        }

        private static string GetCounterName( MethodBase methodBase )
        {
            var attr = (PerfMethodAttribute)methodBase.GetCustomAttributes( typeof(PerfMethodAttribute), true ).FirstOrDefault();
            if ( null == attr )
            {
                return methodBase.Name;
            }
            return attr.MethodName;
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

        public int Order
        {
            get
            {
                return _order;
            }

            set
            {
                _order = value;
            }
        }

        private ICallLogger _cachedlogger;

        private MethodBase _cachedMethod;
    }
}
