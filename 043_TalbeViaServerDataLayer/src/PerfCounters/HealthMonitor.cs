/*
 * Throttles background requests while the CPU monitor reports high load. RegisterRequest returns
 * null at once for foreground requests and for any request under normal load. A background request
 * under high load waits, up to a timeout, for either the CPU monitor's low-usage handle or a slot
 * in a counting semaphore. The wait time is reported to the performance monitor. Only a semaphore
 * slot produces a GateWrapper, and the slot stays taken until that wrapper is disposed. Disposing
 * the monitor disposes the semaphore and makes later RegisterRequest calls throw.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.Server.DataLayer.PerfCounters
{
    public class HealthMonitor : IHealthMonitor, IDisposable
    {
        /// <summary>
        /// Maximum time to wait for underlying OS events. Should not be too high, else client will timeout. 
        /// Should not be too low, else performance would degrade when server under high load.
        /// </summary>
        static readonly TimeSpan _defaultWaitTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("HMRequestMaxTimeout", TimeSpan.FromSeconds(10));



        private static readonly ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType); 

        private ICPUMonitor _cpuMonitor;
        private IPerformanceMonitor _performanceMonitor;
        private TimeSpan _safeWaitTimeout;
        private Semaphore _gate;
        private WaitHandle[] _handles;

        public HealthMonitor(ICPUMonitor cpuMonitor, IPerformanceMonitor performanceMonitor)
            : this(cpuMonitor, performanceMonitor, _defaultWaitTimeout, 3 * Environment.ProcessorCount)
        {
        }

        public HealthMonitor(ICPUMonitor cpuMonitor, IPerformanceMonitor performanceMonitor, TimeSpan waitTimeout, int gateSize)
        {

            // A gate size below 1 is raised to 1, so the semaphore always has at least one slot.
            if (gateSize < 1)
                gateSize = 1;

            _cpuMonitor = cpuMonitor;
            _performanceMonitor = performanceMonitor;
            _safeWaitTimeout = waitTimeout;
            _gate = new Semaphore(gateSize, gateSize);
            // The order matters. WaitAny returns the index of the signalled handle, and when both
            // are signalled it returns the lowest index, so low CPU usage wins and no slot is
            // taken.
            _handles  = new WaitHandle[]{ _cpuMonitor. LowUsageGate, _gate};
        }


        public bool IsHighCPULoadMode
        {
            get
            {
                return _cpuMonitor.IsHighLoad;
            }
        }

        public IDisposable RegisterRequest(bool background)
        {
            if (_gate == null)
                throw new AlreadyDisposedException(log);

            if (!_cpuMonitor.IsHighLoad)
                return null;

            if (!background)
                return null;

            _performanceMonitor.WaitRegisterRequest();
            
            var stopwatch = Stopwatch.StartNew();

            // Returns 0 for low usage, 1 when a semaphore slot was acquired, or
            // WaitHandle.WaitTimeout when neither arrives in time.
            int waitResult = WaitHandle.WaitAny(_handles, _safeWaitTimeout);
            
            stopwatch.Stop();
            _performanceMonitor.LeaveRegisterRequest(stopwatch.ElapsedTicks);
            
            if (waitResult == 0) //Waithandle - idle CPU, we ignore
                return null;

            if (waitResult == 1) //gate
                return new GateWrapper(_gate);

            
            //Timeout
            return null;
        }

        sealed class GateWrapper : IDisposable
        {
            Semaphore _gate;

            public GateWrapper(Semaphore gate)
            {
                _gate = gate;
            }

            public void Dispose()
            {
                // After the first Dispose the reference is cleared, so later calls do nothing and
                // release the slot only once.
                if (_gate == null)
                    return;

                try
                {
                    // If the monitor has already disposed the semaphore, the release fails with
                    // ObjectDisposedException, which is ignored.
                    _gate.Release();
                }
                catch (ObjectDisposedException)
                {

                }

                _gate = null;
            }
        }

        public void Dispose()
        {
            // Clearing _gate makes repeated Dispose calls return early, and it makes
            // RegisterRequest throw AlreadyDisposedException.
            if (_gate == null)
                return;

            _gate.Dispose(); 
            _gate = null;
        }
    }
}
