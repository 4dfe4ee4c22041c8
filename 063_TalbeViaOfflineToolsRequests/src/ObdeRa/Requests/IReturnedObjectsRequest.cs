/*
 * Requests exposing a settable ObjectDataRequest array, matching IDataManager's objectsToReturn
 * parameters.
 */
using TalbeVia.Offline.Common;

namespace ObdeRa.Requests
{
    public interface IReturnedObjectsRequest
    {
        ObjectDataRequest[] ObjectsToReturn { get; set; }
    }
}
