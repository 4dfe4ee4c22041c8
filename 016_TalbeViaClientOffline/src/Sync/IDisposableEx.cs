/*
 * Adds StartDispose, an IsDisposing flag and a WaitHandle to IDisposable.
 */
using System;
using System.Threading;

namespace TalbeVia.Client.Offline.Sync
{
    public interface IDisposableEx : IDisposable
    {
        void StartDispose();
        bool IsDisposing { get; }
        WaitHandle DisposingHandle { get; }
    }
}
