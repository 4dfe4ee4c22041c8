/*
 * A data manager and source chained to a settable next filter.
 */
namespace TalbeVia.Server.DataLayer
{
   public interface IDataRequestFilter :
      IDataManager, IDataSource
   {
      IDataRequestFilter NextFilter { get; set; }
   }
}
