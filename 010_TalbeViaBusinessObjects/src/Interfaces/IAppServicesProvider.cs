/*
 * Holds periodic timer tasks by name, notice group index arrays by string key, and background
 * loading statuses by state id, and raises a Disposed event.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TalbeVia.Common.Interfaces.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
    // AppDomain scoped services provider
    public interface IAppServicesProvider : IDisposable
    {
        int InstanceID { get; }
        IPeriodicTimerTask EnsurePeriodicTask(string taskName, Func<IPeriodicTimerTask> taskFactory);
        IPeriodicTimerTask GetPeriodicTask(string taskName);
        void RegisterPeriodicTask(string taskName, IPeriodicTimerTask task);

        IDictionary<string, int[]> NoticeGroupIndexes { get; }

        /// <summary>
        /// Set and Remove are paired by stateId, so a status is cleared with the same id it was set
        /// with.
        /// </summary>
        void SetBackgoundLoadingStatus(long stateId, string iconResourceId, string description);
        void RemoveBackgoundLoadingStatus(long stateId);

        event EventHandler Disposed;
    }
}
