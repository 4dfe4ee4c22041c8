using System;
using TalbeVia.BusinessObjects.BackgroundTasks;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Deprecated
    /// фоновая загрузка--работа с сервером в фоновом режиме
    /// </summary>
    public interface IBackgroundLoader : IDisposable
    {
        /// <summary>
        /// The attached tracer receives set-status and remove-status calls.
        /// </summary>
        void AttachTracer(IBackgroundLoadTracer tracer);

        /// <summary>
        /// Returns at once with a result object; completion is observed through IBatchResult.
        /// </summary>
        IBatchResult StartBatch(Batch batch);
    }
}
