/*
 * Data-contract result of a mail operation: the mail's ID plus the IDs of other mails the
 * operation changed.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes.ServerTypes
{
    [DataContract]
    public class OperMailResult
    {
        private List<long> _changedMailId;

        [DataMember]
        public long MailID { get; set; }

        [DataMember]
        public List<long> ChangedMailID
        {
            // Never returns null; a missing or null list is replaced by an empty one.
            get
            {
                if (_changedMailId == null)
                {
                    _changedMailId = new List<long>();
                }

                return _changedMailId;
            }
            set
            {
                _changedMailId = value;
            }
        }
    }
}
