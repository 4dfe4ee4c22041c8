/*
 * Callbacks for a request, each given its request ID: acceptance with a Guid, counts per dataset
 * and table, a writer for the data, light data, and completion or cancellation.
 */
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer.Interfaces.Data;

namespace TalbeVia.Server.DataLayer.Interfaces
{
   public interface IServerDataReceiver
   {
      void Canceled(long requestID);
      void Completed(long requestID);
      void RequestAccepted(System.Guid requestGuid, long requestID);
      int TakeCount(long requestID, string dataSetName, string tableName, int count);
      IDataWriter GetDataWriter(long requestID);
      void TakeDataLight(long requestID, System.Collections.Generic.IDictionary<CompoundKey, ILightData> data);
   }
}
