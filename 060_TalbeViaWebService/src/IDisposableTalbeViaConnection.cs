using System;
using TalbeVia.Client.Core;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Web.BusinessLogic;

namespace TalbeVia.WebService
{
    /// <summary>
    /// Derives from ITalbeViaConnection, which the base-constructor call shows to be a class.
    /// </summary>
    public class IDisposableTalbeViaConnection: ITalbeViaConnection, IDisposable
    {
        public IDisposableTalbeViaConnection(IPoolableObjectHolder<CoreServiceClient> poolable, Guid sessionId)
            : base(poolable.Object, sessionId)
        {
            // Kept so Dispose can return the client taken from the pool.
            _poolable = poolable;
        }

        /// <summary>
        /// Executes application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // The null check and reset make repeated Dispose calls harmless, so the client goes
            // back to the pool only once.
            if (_poolable != null)
            {
                _poolable.Dispose();//disposing returns it to the pool
                _poolable = null;
            }
        }

        /// <summary>
        /// Used for returning service object back to the pool of services
        /// </summary>
        private IPoolableObjectHolder<CoreServiceClient> _poolable;
    }
}
