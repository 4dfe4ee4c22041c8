/*
 * Declares a holder for a process with an exit event and status, an Id, a stop call, and poolable
 * ITalbeViaService32Channel holders.
 */
using System;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Server.DataLayer.x86
{
    public interface IProcessHolder
    {
        event EventHandler Exited;
       
        int Id { get; }
        bool HasExited { get; }

        void StopProcess();

        IPoolableObjectHolder<ITalbeViaService32Channel> Get();
    }
}
