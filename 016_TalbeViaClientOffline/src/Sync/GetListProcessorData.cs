/*
 * Serializable parameter set for a list request. It carries the named-list flag, owning object,
 * list name, attribute group, member names, constraint, paging values and a request tag, and gives
 * a readable text form.
 */
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using System;

namespace TalbeVia.Client.Offline.Sync
{
	[Serializable]
    public class GetListProcessorData
    {
        public bool IsNamedList { get; set; }

        public string ObjectType { get; set; }
        
		public CompoundKey ObjectID { get; set; }
        
		public string ListName { get; set; }
        
		public GroupAttributes Group { get; set; }
        
		public string[] Members { get; set; }
        
		public string Constraint { get; set; }

        public int Skip { get; set; }
        
		public int Count { get; set; }

        public int ChunkLength { get; set; }

        public RequestTag Tag { get; set; }

        public override string ToString()
        {
            // A single-part ObjectID prints as its long value from CommonUtils.ConvertToLong, a
            // multi-part one uses its own ToString, and a null one prints as <null>. A null or
            // empty Constraint prints as empty text, and Skip, Count and ChunkLength are left out.
            return string.Format("ObjectId={0}  IsNamedList={1} ObjectType={2} ListName={3} Group={4} Members={5} Constraint={6}  Tag={7}",
                                ObjectID != null ? (ObjectID.Length == 1 ? CommonUtils.ConvertToLong(ObjectID).ToString() : ObjectID.ToString()) : "<null>",
                                IsNamedList, ObjectType, ListName, Group,
                                Members.GetText(),
                                !string.IsNullOrEmpty(Constraint) ? Constraint : string.Empty,
                                Tag);
        }
    }
}
