/*
 * Receives the session context, data manager, object manager and repository manager in one
 * Initialize call.
 */
using Talbevia.Client.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces.Data;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface IBusinessLayerContextProvider
    {
        void Initialize(ISessionContext currentContext, IDataManager dataSource, IObjectManagerEx objectManager, IClientRepositoryManager manager);
    }
}
