/*
 * Request for one object's data: key, type, group attributes and member names.
 */
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.Offline.Common
{
    public class ObjectDataRequest
    {
        public CompoundKey ID { get; set; }
        public string ObjectType { get; set; }
        public GroupAttributes Group { get; set; }
        public string[] Members { get; set; }
    }
}
