/*
 * An async result that starts its load on request and reports through an AsyncLoadEventArgs
 * handler with a caller-supplied state object.
 */
using System;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;

namespace TalbeVia.SmartControls.AsyncLoad
{
    public interface IAsyncLoadRequest : IAsyncResultEx
    {
        void StartLoad(EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);
    }
}
