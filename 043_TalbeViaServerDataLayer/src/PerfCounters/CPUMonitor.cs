/*
 * Samples the process's processor time on a background thread started by the constructor, turns
 * each interval into a percentage of all cores, and keeps an exponentially smoothed value next to
 * the raw one. The smoothed value feeds a hysteresis check that flips the high-load flag. On
 * entering high load the gate is reset and the performance monitor is told once, and on leaving it
 * the gate is set again. Dispose signals the stop event, waits for the loop to end and releases
 * both handles.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Server.DataLayer.PerfCounters
{
    public sealed class CPUMonitor: ICPUMonitor, IDisposable
    {
        /// <summary>
        /// Weight of the newest sample in the moving average. The constructor keeps it between 0
        /// and 0.5 by never letting the smoothing time fall below the sample interval.
        /// </summary>
        private readonly double smoothFactor;
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static int _defaultCpuHigh = AppSettingsHelper.GetAppSettingsInt("CPUHighLevel", 60);
        private static int _defaultCpuLow = AppSettingsHelper.GetAppSettingsInt("CPULowLevel", 40);
        private static TimeSpan _defaultTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("CPUMonitorTime", TimeSpan.FromMilliseconds(500));
        private static TimeSpan _smoothTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("CPUMonitorSmoothTime", TimeSpan.FromSeconds(3));

        private readonly Thread _thread;
        private TimeSpan _timeout;
        /// <summary>
        /// Signalled by Dispose to end the sampling loop, then set to null so a repeated Dispose
        /// returns early.
        /// </summary>
        private ManualResetEvent _stop = new ManualResetEvent( false );

        private int _cpu;
        private int _smoothCpu;

        private int _highLevel;
        private int _lowLevel;
        private bool _highLoad;

        /// <summary>
        /// Starts signalled, meaning normal load; only the sampling loop resets and sets it.
        /// </summary>
        private readonly ManualResetEvent _lowUsageGate = new ManualResetEvent( true );
        private IPerformanceMonitor _performanceMonitor;

        public CPUMonitor(IPerformanceMonitor performanceMonitor)
            : this(_defaultTimeout, _smoothTimeout, _defaultCpuHigh, _defaultCpuLow, performanceMonitor)
        {
        }

        internal CPUMonitor( TimeSpan timeout, TimeSpan smoothTimeout, int highLevel, int lowLevel, IPerformanceMonitor performanceMonitor )
        {
            // A null monitor falls back to the shared instance, so the loop can call DetectHighCPU
            // without a null check.
            _performanceMonitor = performanceMonitor ?? PerformanceMonitor.Instance;
            _timeout = timeout;
            if ( smoothTimeout < timeout )
            {
                smoothTimeout = timeout;
            }
            // Example: a 500 ms interval and 3 s smoothing give 500 / 3500, about 0.143; a
            // smoothing time clamped to the interval gives exactly 0.5.
            smoothFactor = timeout.TotalMilliseconds / ( timeout.TotalMilliseconds + smoothTimeout.TotalMilliseconds );

            _highLevel = highLevel;
            _lowLevel = lowLevel;
            log.InfoFormat("ctor. timeout={0}, smoothing time={1}, high level={2}, low level={3}", timeout, smoothTimeout, highLevel, lowLevel);
            // Created before the thread starts because Check reads it at once; its construction
            // time is the baseline of the first sample.
            _cpuData = new CpuAccessor();
            _thread = new Thread( Check );
            _thread.Priority = ThreadPriority.AboveNormal;
            _thread.Start();
        }

        private CpuAccessor _cpuData;

        private void Check()
        {
            // WaitOne returns false on timeout, so the body runs once per interval, and returns
            // true once Dispose sets the stop event, which ends the loop.
            while ( !_stop.WaitOne( _timeout ) )
            {
                var sample = _cpuData.GetTimes();
                int currentCpu = sample.GetCpuUsage();
                // Exponential moving average truncated to int, starting from 0: with factor 1/7, a
                // previous 40 and a current 80 give 11.43 + 34.29 = 45.
                _smoothCpu = (int)( smoothFactor * currentCpu + ( 1 - smoothFactor ) * _smoothCpu );
                bool oldHighLoad = IsHighLoad;
                _highLoad = DetectHighCondition(oldHighLoad, _smoothCpu, _highLevel, _lowLevel);
                Interlocked.Exchange( ref _cpu, currentCpu );
                log.DebugFormat("Check. CPU={0}, Smoothed CPU={1}, high CPU mode={2}", _cpu, _smoothCpu, _highLoad);
                if ( oldHighLoad != IsHighLoad )
                {
                    // The monitor is notified only on the change into high load, not on every
                    // sample while it lasts.
                    if ( IsHighLoad )
                    {
                        log.Warn("Check. High CPU load condition detected");
                        _lowUsageGate.Reset();
                        _performanceMonitor.DetectHighCPU();
                    }
                    else
                    {
                        log.Warn("Check. Normal CPU mode restored");
                        _lowUsageGate.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Hysteresis: outside high mode the value must reach the high level to switch on, and
        /// inside it the value must drop below the low level to switch off. With 60/40, 59 keeps
        /// normal mode, 60 enters high mode and 45 keeps it. A high level outside 1..100 turns
        /// detection off.
        /// </summary>
        internal static bool DetectHighCondition( bool currentMode, int cpu, int highCpuLevel, int lowCpuLevel )
        {
            if ( highCpuLevel <= 0 || highCpuLevel > 100 )
            {
                return false;
            }
            if ( currentMode )
            {
                return cpu >= lowCpuLevel;
            }
            return cpu >= highCpuLevel;
        }

        /// <summary>
        /// Reports process CPU usage
        /// </summary>
        public int CpuUsage
        {
            get
            {
                return _cpu;
            }
        }

        /// <summary>
        /// Reports process CPU usage, smoothed across several samples. The smoothing time is one of the construction parameters
        /// </summary>
        public int SmoothCpuUsage
        {
            get
            {
                return _smoothCpu;
            }
        }

        /// <summary>
        /// This handle is become non-signalled when high CPU condition is detected and becomes signalled again after CPU decreases
        /// The duration of high condition is one of the construction parameters
        /// </summary>
        public WaitHandle LowUsageGate
        {
            get
            {
                return _lowUsageGate;
            }
        }

        /// <summary>
        /// True if the high CPU condition is detected
        /// </summary>
        public bool IsHighLoad
        {
            get
            {
                return _highLoad;
            }
        }

        /// <summary>
        /// Cleans up resources. Puts the high CPU conditions to "false"
        /// </summary>
        public void Dispose()
        {
            if ( null == _stop )
            {
                return;
            }
            _stop.Set();
            _thread.Join();
            _stop.Dispose();
            _lowUsageGate.Dispose();
            _stop = null;
        }

        /// <summary>
        /// CPU measurement class
        /// </summary>
        class CpuAccessor
        {
            public struct Sample
            {
                public TimeSpan Elapsed { get; set; }
                public TimeSpan UserTime { get; set; }

                /// <summary>
                /// Returns the interval's processor time as a percentage of all cores: 1000 ms of
                /// processor time over 500 ms with 4 cores gives 100000 / 2000 = 50. A zero
                /// interval returns 0 instead of dividing by zero.
                /// </summary>
                public int GetCpuUsage()
                {
                    TimeSpan elapsed = Elapsed;
                    if ( 0 == elapsed.Ticks )
                    {
                        return 0;
                    }
                    TimeSpan user = UserTime;
                    return (int)( user.Ticks * 100 / ( Elapsed.Ticks * Environment.ProcessorCount ) );
                }
            }

            public CpuAccessor()
            {
                sampleTime = DateTime.UtcNow;
                user = Process.GetCurrentProcess().TotalProcessorTime;
            }

            // returns elapsed/CPU
            public Sample GetTimes()
            {
                // Each call measures from the previous call, or from construction on the first
                // call, and then moves the baseline forward, so samples never overlap.
                DateTime dt = DateTime.UtcNow;
                TimeSpan usert = Process.GetCurrentProcess().TotalProcessorTime;

                Sample result = new Sample
                {
                    Elapsed = dt.Subtract( sampleTime ),
                    UserTime = usert.Subtract( user ) 
                };
                sampleTime = dt;
                user = usert;
                return result;
            }

            // CPU times
            private TimeSpan user;
            private DateTime sampleTime;
        }
    }
}
