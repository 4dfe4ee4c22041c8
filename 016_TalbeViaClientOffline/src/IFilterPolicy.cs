/*
 * A single predicate over an object's key and type and its container's key, type and list name.
 */
using TalbeVia.CommonTypes;

namespace TalbeVia.Client.Offline
{
    public interface IFilterPolicy
    {
        bool IsOfflineRequest(CompoundKey objectID, string objectType, CompoundKey containerID, string containerType, string listName);
    }
}
