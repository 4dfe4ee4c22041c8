/*
 * Build takes a discovery source, a change-tracking service and a query builder. BeforeStop is a
 * separate call that takes no arguments.
 */
using TalbeVia.Common.Interfaces.Discovery;
using TalbeVia.Server.DataLayer.Interfaces.ChangeTracking;

namespace TalbeVia.Server.DataLayer.Interfaces.Plugins
{
   public interface IPluginsBuilder
   {
      void Build(IDiscovery discovery, IChangeTrackingService changeTrackingService, IQueryBuilder queryBuilder);
      void BeforeStop();
   }
}
