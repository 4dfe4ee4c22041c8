/*
 * Data-contract result of sending mail: a list of sent mail IDs and a list of other mail IDs the
 * send changed, both read through lazily created lists.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes.ServerTypes
{
    [DataContract]
    public class SendMailResult
    {
        private List<long> _mailIDs;
        private List<long> _changedMailIDs;

        [DataMember]
        public List<long> MailIDs
        {
            // Yields an empty list instead of null, including after null is assigned.
            get
            {
                if (_mailIDs == null)
                {
                    _mailIDs = new List<long>();
                }

                return _mailIDs;
            }
            set { _mailIDs = value; }
        }

        [DataMember]
        public List<long> ChangedMailIDs
        {
            // Same lazy rule as MailIDs.
            get
            {
                if (_changedMailIDs == null)
                {
                    _changedMailIDs = new List<long>();
                }

                return _changedMailIDs;
            }
            set { _changedMailIDs = value; }
        }
    }
}
