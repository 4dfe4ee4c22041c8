using System.Collections.Generic;
using System.ServiceModel;

namespace TalbeVia.Common.Interfaces.Discovery
{
    /// <summary>
    /// Контракт поиска служб: адреса служб, подходящих под критерий. Вызывается без сессии.
    /// </summary>
    [ServiceContract(Namespace = TalbeViaDiscovery.ServiceNamespace)]
    public interface IDiscovery
    {
        [OperationContract]
        IList<EndpointMetadata> Find(FindCriteria criteria);
    }
}
