/*
 * Counts server activity. For server methods, data manager methods, external methods and request
 * registration, an Enter or Wait call is followed by a Leave call that carries elapsed ticks; the
 * first three areas also have an Error call. Sessions, cache hits and misses, sent rows and high
 * CPU are counted by single calls. GetMethodLogger hands out an ICallLogger with the same enter,
 * leave and error calls for one method, and its counter name is supplied as a delegate rather than
 * a string.
 */
using System;

using TalbeVia.CommonTypes.Streaming;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
   public interface IPerformanceMonitor : IDisposable, IStreamingMonitor
   {
      void Init();
      void EnterServerMethod();
      void LeaveServerMethod(long execTicks);
      void ServerMethodError();
      void OpenSession();
      void CloseSession();
      void CacheUse(bool hit);
      void SendRows(long count);
      void EnterDataManagerMethod();
      void LeaveDataManagerMethod(long execTicks);
      void DataManagerMethodError();
      void EnterExternalMethod();
      void LeaveExternalMethod(long execTicks);
      void ExternalMethodError();
      void WaitRegisterRequest();
      void LeaveRegisterRequest(long elapsedTicks);
      void DetectHighCPU();

      ICallLogger GetMethodLogger(string methodName, Func<string> getCounterName);

      /// <summary>
      /// The manager of the per-method counters (see GetMethodLogger).
      /// </summary>
      IPerformanceMonitor GetPerfCounterManager();
   }
}
