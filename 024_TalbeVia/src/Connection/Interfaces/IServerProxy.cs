/*
 * Merges several service interfaces into one server proxy contract. It adds pool-based
 * initialization, closing, and an open-state flag.
 */
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Discovery;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using Talbevia.Client.CommonTypes.Connection;

namespace TalbeVia.Connection.Interfaces
{
    public interface IServerProxy: IDorvaDorExtension, IDorvaDor,
        ICoreService, IRepositoryServer, IAuthorization, IDiscovery
    {
        /// <summary>
        /// Takes the object pool of IDorvaDor instances the proxy works with.
        /// </summary>
        void Init(IObjectPool<IDorvaDor> pool);
        void Close();
        bool IsServerOpen { get; }
    }
}
