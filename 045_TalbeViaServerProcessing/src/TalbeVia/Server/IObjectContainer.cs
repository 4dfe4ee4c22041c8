/*
 * Bundles the server services that requests and processors reach through their Container property:
 * the data manager, processor and business-request managers, authentication, change tracking, user
 * data provider and batch processor factory, each exposed through a getter only.
 */
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.ChangeTracking;
using TalbeVia.Server.Processing.Batches;

namespace TalbeVia.Server
{
    public interface IObjectContainer
    {
        TalbeVia.Server.DataLayer.IDataManagerEx DataManager { get; }
        TalbeVia.Server.Processing.IProcessorManager ProcessorManager { get; }
        TalbeVia.Server.DataLayer.IAuthentication Authentication { get; }
        TalbeVia.Server.Processing.IBusinessRequestManager BusinessRequestManager { get; }
        TalbeVia.Server.DataLayer.Interfaces.ChangeTracking.IChangeTrackingService ChangeTrackingService { get; }
        TalbeVia.Server.DataLayer.Interfaces.IUserDataProvider UserDataProvider { get; }
        TalbeVia.Server.Processing.Batches.IBatchProcessorFactory BatchProcessorFactory { get; }
    }
}
