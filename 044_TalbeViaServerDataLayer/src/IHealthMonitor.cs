/*
 * Reports high CPU load. Request registration returns a handle to dispose.
 */
using System;

namespace TalbeVia.Server.DataLayer
{
   public interface IHealthMonitor : IDisposable
   {
      bool IsHighCPULoadMode { get; }

      IDisposable RegisterRequest(bool background);
   }
}
