/*
 * Declares a disposable CPU monitor that exposes a high-load flag and a wait handle for low usage.
 */
using System;
using System.Threading;

namespace TalbeVia.Server.DataLayer.PerfCounters
{
    public interface ICPUMonitor : IDisposable
    {
        bool IsHighLoad { get;}
        WaitHandle LowUsageGate { get; }
    }
}
