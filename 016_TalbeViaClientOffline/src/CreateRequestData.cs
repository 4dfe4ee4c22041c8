/*
 * Holds the values needed to create one request as a plain property bag with no logic or checks;
 * the arrays and byte content are kept by reference exactly as assigned.
 */
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Client.Offline
{
    public class CreateRequestData
    {
        public RequestSubType SubType { get; set; }
        public RequestSource Source { get; set; }
        public RequestTag Tag { get; set; }
        public BusinessObjectKey MainObjectId { get; set; }
        public BusinessObjectKey[] Contains { get; set; }
        public BusinessObjectKey[] Depends { get; set; }
        public bool PinFiles { get; set; }
        public long[] Files { get; set; }
        public byte[] Content { get; set; }
        public int Priority { get; set; }
        public LocalRequestState State { get; set; }
    }
}
