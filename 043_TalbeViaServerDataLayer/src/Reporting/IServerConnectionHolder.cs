/*
 * Declares a disposable holder with an integer Id that hands out poolable IElbeRenChannel holders
 * and can stop a process.
 */
using System;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Reporting.Common;

namespace TalbeVia.Server.DataLayer.Reporting
{
    public interface IServerConnectionHolder : IDisposable
    {
        IPoolableObjectHolder<IElbeRenChannel> Get();
        int Id { get; }

        void StopProcess();
    }       
}
