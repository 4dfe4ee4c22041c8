/*
 * Request execution contracts. An IRequestProcessor runs or checks a RequestData over a
 * connection, giving an ExecuteStatus plus a SyncMethodResult through out. An IRequestMonitor
 * exposes timing spans and a parameterless Execute.
 */
using System;
using TalbeVia.Common.Interfaces;

namespace TalbeVia.Client.Offline.Sync
{
    public enum ExecuteStatus
    {
        Waiting,
        WaitingForFiles,
        Completed
    }

    public interface IRequestProcessor
    {
        ExecuteStatus Execute(RequestData request, Talbevia.Client.CommonTypes.IAsyncAccessServer connection, out SyncMethodResult result);
        ExecuteStatus Check(RequestData request, Talbevia.Client.CommonTypes.IAsyncAccessServer connection, out SyncMethodResult result);
    }

    public interface IRequestMonitor : IDisposableEx
    {
        TimeSpan TimeToExecuteRequest { get; }
        TimeSpan ExecutionPeriod { get; }
        TimeSpan TimeToCompleteRequest { get; }
        void Execute();
    }
}
